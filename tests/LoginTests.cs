/*
 * AuthenticateUser checks a login and password and returns "Y" on success, after writing the
 * user's identity, hierarchies, menus, segment and last company and settlement into the session.
 * On refusal it returns a reason and leaves userid unset. ClearAllSession then removes the keys
 * the login wrote. The constructor gives each test a fresh session and the seeded people.
 */
using System.Data;
using System.IO;
using System.Web.SessionState;
using Xunit;

// logging in and out
public class LoginTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    private readonly HttpSessionState session;

    public LoginTests()
    {
        // The session is kept so the tests can read what AuthenticateUser wrote into it.
        session = Page.Request();
        Page.People();
    }

    [Fact]
    public void AUserLogsInAndTheSessionHoldsWhoTheyAre()
    {
        Assert.Equal("Y", oDBEngine.AuthenticateUser("asha", "Secret1"));
        Assert.Equal("201", session["userid"]);
        Assert.Equal("Asha Roy", session["username"]);
        Assert.Equal("EMT0000101", session["usercontactID"]);
        Assert.Equal("101", session["userbranchID"]);
        Assert.Equal("101,102", session["usergoup"]);
        Assert.Equal("1", session["userlastsegment"]);
        Assert.Equal("EM", session["userContactType"]);
        Assert.Equal("ASHA", session["EmployeeID"]);
        Assert.Equal("Y", session["superuser"]);
        Assert.Equal(new[] { "201", "202", "203", "206", "207" }, Page.Ids(session["userchildHierarchy"]));
        // The user's own id comes last in userchildHierarchy.
        Assert.EndsWith(",201", (string)session["userchildHierarchy"]);
        Assert.Equal("101,102,103", session["userbranchHierarchy"]);
        Assert.Equal(6, ((DataTable)session["DataTable_Menu"]).Select("mnu_id >= 301 and mnu_id <= 399").Length);
        Assert.Equal(5, ((DataTable)session["DataTable_MenuAccess"]).Rows.Count);
        Assert.Equal("101", session["ExchangeSegmentID"]);
        Assert.Equal("11", session["usersegid"]);
        Assert.Equal("COR0000101", session["LastCompany"]);
        Assert.Equal("2026-2027", session["LastFinYear"]);
        Assert.Equal("2026123", session["LastSettNo"]);
        Assert.Equal("Summary", session["LedgerView"]);
        Assert.Equal("'COR0000102','COR0000103','COR0000101'", session["userCompanyHierarchy"]);

        // After ClearAllSession each of the listed keys reads as null.
        oDBEngine.ClearAllSession();
        foreach (string key in new[] { "userid", "username", "userpassword", "usercontactID", "userbranchID", "usergoup", "userlastsegment",
            "userContactType", "TimeForTickerDisplay", "EmployeeID", "EntryProfileType", "LastCompany", "LastFinYear", "LastSettNo" })
        {
            Assert.Null(session[key]);
        }
    }

    [Fact]
    public void ASuperuserGetsTheWholeEmployeeAndBranchTree()
    {
        // A separate DBEngine instance writes into the same session the constructor set up.
        Assert.Equal("Y", new DBEngine(null).AuthenticateUser("esha", "Secret5"));
        Assert.Equal("105", session["userchildHierarchy"]);
        // The branch list is ordered "103,102" here, not ascending.
        Assert.Equal("103,102", session["userbranchHierarchy"]);
        Assert.Equal("Y", session["superuser"]);
        Assert.Equal("109", session["ExchangeSegmentID"]);
        Assert.Equal("'COR0000103','COR0000102'", session["userCompanyHierarchy"]);
    }

    [Fact]
    public void AnAccountsSegmentGetsItsLedgerCategory()
    {
        Assert.Equal("Y", oDBEngine.AuthenticateUser("bikash", "Secret2"));
        Assert.Equal("107", session["ExchangeSegmentID"]);
        // A user who is not a superuser gets an empty string, not "N".
        Assert.Equal("", session["superuser"]);
        Assert.Equal("203,202", session["userchildHierarchy"]);
    }

    [Fact]
    public void ASegmentThatNeedsTheLicenceStopsAtIt()
    {
        // The exception comes after the segment keys are written and before the company hierarchy,
        // so a failed login can leave some session keys set.
        Assert.Throws<FileNotFoundException>(() => oDBEngine.AuthenticateUser("chitra", "Secret3"));
        Assert.Equal("108", session["ExchangeSegmentID"]);
        Assert.Equal("15", session["usersegid"]);
        Assert.Null(session["userCompanyHierarchy"]);
    }

    [Fact]
    public void RefusalsSayWhy()
    {
        // The password comparison is case-sensitive, so "secret1" is refused.
        Assert.Equal("Invalid UserID or Password !", oDBEngine.AuthenticateUser("asha", "secret1"));
        Assert.Equal("Invalid UserID or Password !", oDBEngine.AuthenticateUser("dev", "Secret4"));
        // Quotes in the login and password do not produce a match; the pair is refused like any
        // other wrong pair.
        Assert.Equal("Invalid UserID or Password !", oDBEngine.AuthenticateUser("nobody' or '1'='1", "x' or '1'='1"));
        // The refusal names the address of the existing login.
        Assert.Equal("You are Already Logged In From 127.0.0.1", oDBEngine.AuthenticateUser("farid", "Secret6"));
        Assert.Equal("This User Login Is Disabled !", oDBEngine.AuthenticateUser("gita", "Secret7"));
        Assert.Null(session["userid"]);
    }
}
