/*
 * The constructor logs in a seeded user so the session holds that user's menu tables. PopulateMenu
 * then fills a Menu control for a segment, and getLastActivity walks a menu entry's parents.
 */
using System.Linq;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using Xunit;

// the menu of the user's groups, and the names up a menu's chain
public class MenuTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    private readonly HttpSessionState session;
    /// <summary>
    /// Each level below the top is prefixed with this run of non-breaking spaces, so the tests
    /// strip it before comparing top-level texts.
    /// </summary>
    private const string Indent = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";

    public MenuTests()
    {
        session = Page.Request();
        Page.People();
        oDBEngine.AuthenticateUser("asha", "Secret1");
    }

    [Fact]
    public void PopulateMenuBuildsThreeLevelsOfTheGroupsMenus()
    {
        Menu menu = new Menu();
        menu.Items.Add(new MenuItem("stale"));
        // The stale item is gone afterwards, so PopulateMenu clears the control before filling it.
        oDBEngine.PopulateMenu(menu, "1");
        Assert.Equal(new[] { "Home", "Masters", "Reports" }, menu.Items.Cast<MenuItem>().Select(item => item.Text.Replace(Indent, "")).ToArray());
        // Each item's NavigateUrl wraps its page in javascript:CallPage(...).
        Assert.Equal("javascript:CallPage('Welcome.aspx')", menu.Items[0].NavigateUrl);
        MenuItem contacts = menu.Items[1].ChildItems[0];
        Assert.Equal(Indent + "Contacts", contacts.Text);
        Assert.Equal("javascript:CallPage('management/frmContacts.aspx')", contacts.NavigateUrl);
        Assert.Equal(Indent + "Contact Detail", contacts.ChildItems[0].Text);
    }

    [Fact]
    public void PopulateMenuForAnotherSegmentSwitchesTheSegment()
    {
        Menu menu = new Menu();
        // Populating for segment 4 also writes "4" to userlastsegment.
        oDBEngine.PopulateMenu(menu, "4");
        Assert.Equal(new[] { "Home", "Ledger" }, menu.Items.Cast<MenuItem>().Select(item => item.Text.Replace(Indent, "")).ToArray());
        Assert.Equal("4", session["userlastsegment"]);
    }

    [Fact]
    public void GetLastActivityNamesTheChainOfParents()
    {
        // The names run from the entry itself up through its parents, each followed by a comma.
        // Entry 304 is top-level, so only its own name is returned.
        Assert.Equal("Contact Detail,Contacts,Masters,", oDBEngine.getLastActivity("303", "", 0));
        Assert.Equal("Reports,", oDBEngine.getLastActivity("304", "", 0));
        Assert.Equal(new[] { "201", "202", "203", "206", "207" }, Page.Ids(oDBEngine.getChildUserNotColleague("201", "")));
    }
}
