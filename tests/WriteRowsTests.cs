/*
 * Writes WR branches through DBEngine's insert, update, delete and copy calls and reads each back
 * with Description. The constructor removes every WR row, so each test starts with none. The calls
 * return the number of rows changed, and 0 when the statement fails or the where is null.
 */
using Xunit;

// writing rows
public class WriteRowsTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);

    public WriteRowsTests()
    {
        Page.Request();
        Page.Sql("delete from tbl_master_branch where branch_code like 'WR%'");
    }

    private string Description(string code)
    {
        // Reads the description of the first matching row, or 'n' when none matches.
        return oDBEngine.GetFieldValue("tbl_master_branch", "branch_description", "branch_code='" + code + "'", 1)[0, 0];
    }

    [Fact]
    public void InsertUpdateAndDeleteARow()
    {
        // The value text holds an unescaped apostrophe, which the insert is expected to double so
        // that D'Souza Road is stored as written.
        Assert.Equal(1, oDBEngine.InsurtFieldValue("tbl_master_branch", "branch_code,branch_description", "'WR1','D'Souza Road'"));
        Assert.Equal("D'Souza Road", Description("WR1"));

        Assert.Equal(1, oDBEngine.SetFieldValue("tbl_master_branch", "branch_description='O'Neil Lane'", "branch_code='WR1'"));
        Assert.Equal("O'Neil Lane", Description("WR1"));
        // A null where is expected to change nothing rather than every row.
        Assert.Equal(0, oDBEngine.SetFieldValue("tbl_master_branch", "branch_description='x'", null));

        Assert.Equal(1, oDBEngine.DeleteValue("tbl_master_branch", "branch_code='WR1'"));
        Assert.Equal("n", Description("WR1"));
    }

    [Fact]
    public void AFailingInsertReturnsZero()
    {
        // An unknown column makes the statement fail; the call must return 0 rather than throw.
        Assert.Equal(0, oDBEngine.InsurtFieldValue("tbl_master_branch", "branch_nosuchcolumn", "'x'"));
        Assert.Equal(0, oDBEngine.SetFieldValue("tbl_master_branch", "branch_nosuchcolumn='x'", "branch_code='WR1'"));
    }

    [Fact]
    public void InsertDataFromAnotherTableCopiesTheRows()
    {
        oDBEngine.InsurtFieldValue("tbl_master_branch", "branch_code,branch_description,branch_parentId", "'WR2','Copied',7");
        // The select list copies WR2's row under code WR3, adding 5000 to its id so the copy gets
        // an id different from WR2's.
        Assert.Equal(1, oDBEngine.InsertDataFromAnotherTable("tbl_master_branch", "tbl_master_branch",
            "branch_id + 5000, branch_parentId, 'WR3', branch_description, branch_cpemail", "branch_code='WR2'"));
        Assert.Equal("Copied", Description("WR3"));

        // Arguments are target, columns, source, select list and where. With a null source, the
        // select list is inserted as literal values.
        Assert.Equal(1, oDBEngine.InsertDataFromAnotherTable("tbl_master_branch", "branch_code,branch_description", null, "'WR4','Literal'", null));
        Assert.Equal("Literal", Description("WR4"));
        Assert.Equal(1, oDBEngine.InsertDataFromAnotherTable("tbl_master_branch", "branch_code,branch_description", "tbl_master_branch", "'WR5',branch_description", "branch_code='WR2'"));
        Assert.Equal("Copied", Description("WR5"));
    }
}
