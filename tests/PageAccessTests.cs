/*
 * Checks, against the people and rights loaded from People.sql, which pages user 201 may open in
 * segment 1. It covers the menu table getAccessPages leaves in the session, the right
 * CheckPageAccessebility gives for a page name, and the PageAccess value
 * Call_CheckPageaccessebility sets from a full URL. xUnit builds a new instance for each test, so
 * every test starts from a fresh session.
 */
using System.Data;
using System.Web.SessionState;
using Xunit;

// which pages the user's groups may open
public class PageAccessTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    private readonly HttpSessionState session;

    public PageAccessTests()
    {
        // Page.Request must come before the session keys are set, because it replaces
        // HttpContext.Current and returns a new, empty session.
        session = Page.Request();
        Page.People();
        session["userid"] = "201";
        session["userlastsegment"] = "1";
    }

    [Fact]
    public void GetAccessPagesLoadsTheGroupsPagesForTheSegment()
    {
        oDBEngine.getAccessPages();
        DataTable pages = (DataTable)session["DataTable_MenuAccess"];
        // Menu 301 must be among the segment's pages and 311 must not.
        Assert.Equal(new[] { "frmMasters.aspx" }, new[] { pages.Select("acc_menuId = 301")[0]["url"] });
        Assert.Empty(pages.Select("acc_menuId = 311"));
    }

    [Fact]
    public void CheckPageAccessebilityGivesTheViewRight()
    {
        Assert.Equal("Modify", oDBEngine.CheckPageAccessebility("frmContacts.aspx"));
        Assert.Equal("All", oDBEngine.CheckPageAccessebility("frmX.aspx"));
        Assert.Equal("N", oDBEngine.CheckPageAccessebility("frmHidden.aspx"));
    }

    [Fact]
    public void CallCheckPageaccessebilitySetsThePagesRight()
    {
        // The host and query string are expected not to matter; only the page name decides the
        // right stored in PageAccess.
        oDBEngine.Call_CheckPageaccessebility("http://localhost/ERP/management/frmReports.aspx?mode=1");
        Assert.Equal("View", session["PageAccess"]);
        oDBEngine.Call_CheckPageaccessebility("http://localhost/ERP/management/frmHidden.aspx");
        Assert.Equal("N", session["PageAccess"]);
        // A planted value shows that SignOff.aspx leaves PageAccess untouched.
        session["PageAccess"] = "kept";
        oDBEngine.Call_CheckPageaccessebility("http://localhost/ERP/SignOff.aspx");
        Assert.Equal("kept", session["PageAccess"]);
    }
}
