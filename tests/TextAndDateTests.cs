/*
 * Covers DBEngine's text and date helpers, which need neither a session nor the database, so the
 * class has no constructor.
 */
using Xunit;

// the helpers for dates and text that need no database
public class TextAndDateTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);

    [Fact]
    public void IsDateTellsDatesFromOtherText()
    {
        Assert.True(oDBEngine.IsDate("2024-03-15 10:30"));
        Assert.False(oDBEngine.IsDate("not a date"));
    }

    [Fact]
    public void SepCommaDropsTheLastCommaAndWhatFollows()
    {
        // sepComma keeps what comes before the last comma; with no comma the result is empty.
        Assert.Equal("12,15", oDBEngine.sepComma("12,15,"));
        Assert.Equal("", oDBEngine.sepComma("12"));
    }

    [Fact]
    public void GetDateTimeFormatWritesTwelveHourTime()
    {
        // A time part is rewritten in 12-hour form with AM or PM. Surrounding spaces are trimmed,
        // 12:30 becomes 12:30 PM, a bare date comes back unchanged and null gives null.
        Assert.Equal("2024-03-15 02:05 PM", oDBEngine.getDateTimeFormat("2024-03-15 14:05"));
        Assert.Equal("2024-03-15 12:30 PM", oDBEngine.getDateTimeFormat(" 2024-03-15 12:30 "));
        Assert.Equal("2024-03-15 09:07 AM", oDBEngine.getDateTimeFormat("2024-03-15 09:07"));
        Assert.Equal("2024-03-15", oDBEngine.getDateTimeFormat("2024-03-15"));
        Assert.Null(oDBEngine.getDateTimeFormat(null));
    }

    [Fact]
    public void SepCharectoresDoublesOnlyApostrophesInsideAValue()
    {
        // Apostrophes are doubled only inside a quoted value, not next to the comma or = that
        // bounds it. The third input, with a space after the inner quote, is expected back
        // unchanged.
        Assert.Equal("'1','O''Brien','x'", oDBEngine.SepCharectores("'1','O'Brien','x'"));
        Assert.Equal("name='D''Souza'", oDBEngine.SepCharectores("name='D'Souza'"));
        Assert.Equal("'it' s', 'a'", oDBEngine.SepCharectores("'it' s', 'a'"));
    }
}
