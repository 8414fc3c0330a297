/*
 * Each test seeds the people tables and compares the comma-separated id lists that DBEngine builds
 * by walking reporting lines, companies and branches. Where the tests check only membership,
 * results go through Page.Ids and are compared with sorted arrays. Where order or a trailing comma
 * matters, the raw string is compared. Methods that take a user id (201…) and those that take an
 * employee id (101…) return ids of their own kind, except getAllEmployeeInHierarchy, which maps a
 * user to employee ids.
 */
using System.Configuration;
using System.Data.SqlClient;
using Xunit;

// who is under whom, which companies and branches are under which, on the tests' people
public class HierarchyTests
{
    public HierarchyTests()
    {
        Page.Request();
        Page.People();
    }

    [Fact]
    public void EmployeeListsFollowTheReportingTree()
    {
        // getUser returns only the reports under employee 101, not 101 itself, and its list has an
        // empty piece, which Page.Ids shows as "".
        Assert.Equal(new[] { "", "102", "103", "106", "107" }, Page.Ids(new DBEngine(null).getUser("101", "")));
        Assert.Equal(new[] { "101", "102", "103", "106", "107" }, Page.Ids(new DBEngine(null).getAllEmployeeInHierarchy("201", "")));
        // getAllEmployeeInHierarchy puts the starting employee last, after the reports.
        Assert.EndsWith(",101", new DBEngine(null).getAllEmployeeInHierarchy("201", ""));
        Assert.Equal(new[] { "101", "102", "103", "106", "107" }, Page.Ids(new DBEngine(null).getChildInternalIdNotColleague("EMT0000101", "")));
        // GeEmployeeHierarchy returns the list exactly in this order, with the starting employee
        // first.
        Assert.Equal("101,102,103,106,107", new DBEngine(null).GeEmployeeHierarchy("101"));
    }

    [Fact]
    public void UserListsMapTheTreeToUsers()
    {
        // Of these user lists, only getChildUser includes 205.
        Assert.Equal(new[] { "201", "202", "203", "205", "206", "207" }, Page.Ids(new DBEngine(null).getChildUser("201", "")));
        // getChildUser_for_report leaves out the starting user 201.
        Assert.Equal(new[] { "", "202", "203", "206", "207" }, Page.Ids(new DBEngine(null).getChildUser_for_report("201", "")));
        Assert.Equal(new[] { "201", "202", "203", "206", "207" }, Page.Ids(new DBEngine(null).getChildUserNotColleague("201", "")));
        Assert.Equal(new[] { "201", "202", "203", "206", "207" }, Page.Ids(new DBEngine(null).getChildUserNotColleagueEmp("201", "")));
        Assert.Equal(new[] { "201", "202", "203", "206", "207" }, Page.Ids(new DBEngine(null).getChildUserNotColleagueEmp("201", "", "101", "All")));
        // Narrowing by company 102 leaves only the starting user.
        Assert.Equal("201", new DBEngine(null).getChildUserNotColleagueEmp("201", "", "102", "All"));
        // the user's own employee (201), and the user of Dev (204), who left while reporting to Asha, then the user again
        Assert.Equal(new[] { "201", "201", "202", "203", "204", "206", "207" }, Page.Ids(new DBEngine(null).getChildUser_for_AllEmployee("201", "")));
    }

    [Fact]
    public void TheColleagueJoinsOnlyTheUnionMode()
    {
        // Passing true adds 105 to the list and puts the starting user last.
        string union = new DBEngine(null).getChildUserNotColleague("201", "", true);
        Assert.Equal(new[] { "105", "201", "202", "203", "206", "207" }, Page.Ids(union));
        Assert.EndsWith(",105,201", union);
    }

    [Fact]
    public void AUserWithNoReportsHasOnlyThemselves()
    {
        Assert.Equal("206", new DBEngine(null).getChildUserNotColleague("206", ""));
        // In union mode a user with no reports still gets a leading entry, giving "0,206" rather
        // than "206".
        Assert.Equal("0,206", new DBEngine(null).getChildUserNotColleague("206", "", true));
        Assert.Equal("", new DBEngine(null).getChildUser_for_report("206", ""));
        Assert.Equal("106", new DBEngine(null).getAllEmployeeInHierarchy("206", ""));
        Assert.Equal("206", new DBEngine(null).getChildUser("206", ""));
    }

    [Fact]
    public void CompanyAndBranchNarrowTheTreeUnlessAll()
    {
        // Company 101 with branch 101 keeps 101, 106 and 107. With branch All, on the next line,
        // company 102 gives "102,101". A company and branch with no employees in common, as in
        // ("101","102"), gives an empty string.
        Assert.Equal(new[] { "101", "106", "107" }, Page.Ids(new DBEngine(null).getAllEmployeeInHierarchy("201", "", "101", "101")));
        Assert.Equal("102,101", new DBEngine(null).getAllEmployeeInHierarchy("201", "", "102", "All"));
        Assert.Equal(new[] { "101", "102", "106", "107" }, Page.Ids(new DBEngine(null).getAllEmployeeInHierarchy("201", "", "All", "101")));
        Assert.Equal("", new DBEngine(null).getAllEmployeeInHierarchy("201", "", "101", "102"));
        Assert.Equal(new[] { "101", "102", "103", "106", "107" }, Page.Ids(new DBEngine(null).getAllEmployeeInHierarchy("201", "", "All", "All")));
        // This getUser overload runs on a connection the caller opens and owns, and the using
        // block closes it after the calls.
        using (SqlConnection connection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            connection.Open();
            // Branch 101 drops employee 103, while branch 102 and All keep it, each with a
            // trailing comma.
            Assert.Equal("103,", new DBEngine(null).getUser("102", "", connection, "103", "All"));
            Assert.Equal("", new DBEngine(null).getUser("102", "", connection, "103", "101"));
            Assert.Equal("103,", new DBEngine(null).getUser("102", "", connection, "103", "102"));
            // getCompany lists the companies under COR0000101, quoted and comma-terminated,
            // without the starting company. GetAllCompanyInHierarchy, below, appends the starting
            // company last with no trailing comma.
            Assert.Equal("'COR0000102','COR0000103',", new DBEngine(null).getCompany("COR0000101", connection, ""));
        }
    }

    [Fact]
    public void ALeftEmployeeShowsOnlyInGetxEmployee()
    {
        // the user's id, then the ids of their reports who left
        Assert.Equal("101,104,", new DBEngine(null).getxEmployee("101", ""));
        // 104 appears in getxEmployee's list but not here.
        Assert.DoesNotContain("104", new DBEngine(null).getAllEmployeeInHierarchy("201", ""));
    }

    [Fact]
    public void CompaniesAndBranchesListTheirTree()
    {
        Assert.Equal("'COR0000102','COR0000103','COR0000101'", new DBEngine(null).GetAllCompanyInHierarchy("101"));
        Assert.Equal("'COR0000103','COR0000102'", new DBEngine(null).GetAllCompanyInHierarchy("102"));
        // An unknown id gives an empty string, not an error.
        Assert.Equal("", new DBEngine(null).GetAllCompanyInHierarchy("999"));
        Assert.Equal("102,103,", new DBEngine(null).getBranch("101", ""));
        // A branch with no branches under it gives an empty string.
        Assert.Equal("", new DBEngine(null).getBranch("103", ""));
    }
}
