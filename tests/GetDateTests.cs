/*
 * GetDate returns the server's current time when called without arguments. Given a style number,
 * it returns today's date as a string in that style. Given a DateConvertFrom mode, it converts a
 * browser date string. The tests compare its results with the local clock and with fixed strings.
 */
using System;
using Xunit;

// the server's date, in the styles a page asks for
public class GetDateTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    private const string BrowserDate = "Thu Dec 10 16:05:06 UTC+0530 2026";

    public GetDateTests()
    {
        Page.Request();
    }

    [Fact]
    public void GetDateGivesTheServersDate()
    {
        // A one-minute window either side allows for any drift between the server clock and the
        // test machine.
        Assert.InRange(oDBEngine.GetDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        // Taking today from GetDate itself keeps the style comparisons on the same day even if the
        // run crosses midnight.
        DateTime today = oDBEngine.GetDate().Date;
        Assert.Equal(today.ToString("dd/MM/yyyy"), oDBEngine.GetDate(103));
        Assert.Equal(today.ToString("MM/dd/yyyy"), oDBEngine.GetDate(101));
        Assert.Equal(today.ToString("yyyyMMdd"), oDBEngine.GetDate(112));
        Assert.Equal(today.ToString("dd MMM yyyy"), oDBEngine.GetDate(106));
    }

    [Fact]
    public void GetDateConvertsTheBrowsersUtcString()
    {
        // The UTC+0530 part of the browser string is not applied: 16:05:06 comes back unchanged as
        // the local time.
        Assert.Equal(new DateTime(2026, 12, 10, 16, 5, 6), Convert.ToDateTime(oDBEngine.GetDate(DBEngine.DateConvertFrom.UTCToDateTime, BrowserDate)));
        Assert.Equal(new DateTime(2026, 12, 10), Convert.ToDateTime(oDBEngine.GetDate(DBEngine.DateConvertFrom.UTCToOnlyDate, BrowserDate)));
        Assert.Equal("16:05:06", oDBEngine.GetDate(DBEngine.DateConvertFrom.UTCToOnlyTime, BrowserDate));
        // A blank browser string gives an empty string rather than a date or an exception.
        Assert.Equal("", oDBEngine.GetDate(DBEngine.DateConvertFrom.UTCToDateTime, " "));
    }
}
