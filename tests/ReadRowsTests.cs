/*
 * Reads the three RD branches (901 at the root, 902 and 903 under it) through each DBEngine read
 * call: DataTable overloads, string-array lookups, grouped lookups, readers, DataSets and counts.
 * The asserts fix what callers rely on. 'rd2' and 'rd2 ' must still find RD2, and an empty result
 * is a one-cell 'n' rather than an empty array. Order is only fixed when a sort argument or order
 * by is given.
 */
using System.Data;
using System.Data.SqlClient;
using Xunit;

// reading rows
public class ReadRowsTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);

    public ReadRowsTests()
    {
        Page.Request();
        // Every row is keyed by the RD code prefix, so branches from other tests stay out of each
        // like 'RD%' filter.
        Page.Sql("delete from tbl_master_branch where branch_code like 'RD%';" +
            "insert into tbl_master_branch(branch_id, branch_parentId, branch_code, branch_description) values" +
            " (901, 0, 'RD1', 'North'), (902, 901, 'RD2', 'South'), (903, 901, 'RD3', 'East')");
    }

    [Fact]
    public void GetDataTableReadsWhatEachOverloadAsks()
    {
        Assert.Equal(2, oDBEngine.GetDataTable("tbl_master_branch", "branch_code", "branch_parentId=901").Rows.Count);
        Assert.Equal("South", oDBEngine.GetDataTable("select branch_description from tbl_master_branch where branch_code='rd2'").Rows[0][0]);

        // The fourth argument is the order by, so desc gives RD3, RD2, RD1.
        DataTable ordered = oDBEngine.GetDataTable("tbl_master_branch", "branch_code", "branch_code like 'RD%'", "branch_code desc");
        Assert.Equal(new object[] { "RD3", "RD2", "RD1" }, new[] { ordered.Rows[0][0], ordered.Rows[1][0], ordered.Rows[2][0] });

        // The fourth argument is a group by and the fifth the order. Desc puts parent 901 (count
        // 2) ahead of parent 0 (count 1).
        DataTable grouped = oDBEngine.GetDataTable("tbl_master_branch", "branch_parentId, count(*) as branches", "branch_code like 'RD%'", "branch_parentId", "branch_parentId desc");
        Assert.Equal(901, grouped.Rows[0]["branch_parentId"]);
        Assert.Equal(2, grouped.Rows[0]["branches"]);

        // Two groups come back: parent 0 and parent 901.
        DataTable group = oDBEngine.GetDataTableGroup("tbl_master_branch", "branch_parentId, count(*)", "branch_code like 'RD%'", "branch_parentId");
        Assert.Equal(2, group.Rows.Count);
    }

    [Fact]
    public void GetFieldValueGivesTheRowsOrN()
    {
        // The fourth argument matches the number of fields listed, not the rows; the result is a
        // rows-by-fields string array.
        string[,] rows = oDBEngine.GetFieldValue("tbl_master_branch", "branch_code, branch_description", "branch_parentId=901", 2, "branch_code");
        Assert.Equal(new[,] { { "RD2", "South" }, { "RD3", "East" } }, rows);
        Assert.Equal(new[,] { { "South" } }, oDBEngine.GetFieldValue("tbl_master_branch", "branch_description", "branch_code='rd2 '", 1));

        // The field text may carry top 1; with desc order the one row is RD3.
        string[,] top = oDBEngine.GetFieldValue("tbl_master_branch", "top 1 branch_code", "branch_code like 'RD%'", 1, "branch_code desc");
        Assert.Equal("RD3", top[0, 0]);

        // No match gives 'n' in the first cell, with or without a sort argument.
        Assert.Equal("n", oDBEngine.GetFieldValue("tbl_master_branch", "branch_code", "branch_code='none'", 1)[0, 0]);
        Assert.Equal("n", oDBEngine.GetFieldValue("tbl_master_branch", "branch_code", "branch_code='none'", 1, "branch_code")[0, 0]);

        // GetFieldValue1 returns one row as a flat array. With two matches ordered by code, the
        // row asserted is the last, RD3 with East.
        Assert.Equal(new[] { "RD3", "East" }, oDBEngine.GetFieldValue1("tbl_master_branch", "branch_code, branch_description", "branch_parentId=901 order by branch_code", 2));
        Assert.Equal("n", oDBEngine.GetFieldValue1("tbl_master_branch", "branch_code", "branch_code='none'", 1)[0]);
    }

    [Fact]
    public void GetGroupFieldValueGivesOneRowAGroup()
    {
        string[,] groups = oDBEngine.GetGroupFieldValue("(select * from tbl_master_branch where branch_code like 'RD%') b", "branch_parentId, count(*)", "branch_parentId order by branch_parentId", "branch_parentId", 2);
        Assert.Equal(new[,] { { "0", "1" }, { "901", "2" } }, groups);
        Assert.Equal("n", oDBEngine.GetGroupFieldValue("(select * from tbl_master_branch where branch_code='none') b", "branch_parentId", "branch_parentId", "branch_parentId", 1)[0, 0]);
        Assert.Equal(3, oDBEngine.getCount("tbl_master_branch", "branch_code like 'RD%'"));
    }

    [Fact]
    public void ReadersDataSetsAndCountsReadTheSameRows()
    {
        // The shared connection is opened before the readers and closed after them, and each
        // reader is closed before the next is opened.
        oDBEngine.GetConnection();
        SqlDataReader reader = oDBEngine.GetReader("select branch_description from tbl_master_branch where branch_code='RD1'");
        Assert.True(reader.Read());
        Assert.Equal("North", reader[0]);
        reader.Close();
        // count(*) is read back as the int 3.
        reader = oDBEngine.GetReader1("select count(*) from tbl_master_branch where branch_code like 'RD%'", null);
        reader.Read();
        Assert.Equal(3, reader[0]);
        reader.Close();
        oDBEngine.CloseConnection();

        DataSet data = oDBEngine.PopulateData("branch_code", "tbl_master_branch", "branch_parentId=901");
        // PopulateData puts its rows in a table named TableName.
        Assert.Equal(2, data.Tables["TableName"].Rows.Count);
        Assert.Equal(2, oDBEngine.getCount("tbl_master_branch", "branch_parentId=901"));
        Assert.Equal(0, oDBEngine.getCount("tbl_master_branch", "branch_code='none'"));
    }
}
