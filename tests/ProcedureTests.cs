/*
 * Exercises the calls that run stored procedures, passing parameters as name/type/value triples,
 * pipe-joined strings or parallel arrays. The constructor clears and reinserts branches 911 to 914
 * as a chain 911→912→913 plus a lone 914. It then defines three SQL functions that read their
 * arguments as $1 and $2, so each test lists its parameters in the functions' declared order.
 */
using System.Data;
using Xunit;

// stored procedures; the procedures that db/ does not need are the test's own
public class ProcedureTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);

    public ProcedureTests()
    {
        Page.Request();
        // Deleting by code prefix and by id range first lets the constructor rerun before every
        // test without clashing with earlier rows.
        Page.Sql("delete from tbl_master_branch where branch_code like 'PR%' or branch_id between 911 and 914;" +
            "insert into tbl_master_branch(branch_id, branch_parentId, branch_code) values (911, 0, 'PR1'), (912, 911, 'PR2'), (913, 912, 'PR3'), (914, 0, 'PR4');" +
            "create or replace function test_addbranch(code varchar, parentid integer) returns void language sql" +
            " as $$ insert into tbl_master_branch(branch_code, branch_parentId) values ($1, $2) $$;" +
            "create or replace function test_newtable(dbname varchar) returns void language sql" +
            " as $$ insert into tbl_master_branch(branch_code) values ('PR-' || $1) $$;" +
            "create or replace function test_branches(parentid integer, code varchar) returns table (branch_code varchar) language sql" +
            " as $$ select b.branch_code from tbl_master_branch b where b.branch_parentId = $1 and b.branch_code like $2 $$");
    }

    [Fact]
    public void ExecuteProcedureAndInsertPhoneCallPassIntAndVarChar()
    {
        // InsertPhoneCall takes the same procedure and triple format as ExecuteProcedure. Their
        // rows are told apart by parent, 911 against 912.
        oDBEngine.ExecuteProcedure("test_addbranch", new[,] { { "@code", "VarChar", "PR5" }, { "@parentid", "Int", "911" } });
        oDBEngine.InsertPhoneCall("test_addbranch", new[,] { { "@code", "VarChar", "PR6" }, { "@parentid", "Int", "912" } });
        // No parameters are passed, yet the assertion below expects a row 'PR-newTable'. So the
        // call is expected to supply newTable as the function's one argument itself.
        oDBEngine.ExecuteProcedure("test_newtable");
        Assert.Equal("911", oDBEngine.GetFieldValue("tbl_master_branch", "branch_parentId", "branch_code='PR5'", 1)[0, 0]);
        Assert.Equal("912", oDBEngine.GetFieldValue("tbl_master_branch", "branch_parentId", "branch_code='PR6'", 1)[0, 0]);
        Assert.Equal(1, oDBEngine.getCount("tbl_master_branch", "branch_code='PR-newTable'"));
    }

    [Fact]
    public void GetDatatableStoredProcedureReturnsTheRows()
    {
        // Only 912 has parent 911 and a code matching PR%, so exactly one row comes back, PR2.
        DataTable rows = oDBEngine.GetDatatable_StoredProcedure("test_branches", new[,] { { "@parentid", "Int", "911" }, { "@code", "VarChar", "PR%" } });
        Assert.Equal("PR2", rows.Rows[0]["branch_code"]);
        Assert.Single(rows.Rows);
    }

    [Fact]
    public void HierarchyProceduresListTheSubTree()
    {
        // Fields are pipe-joined, with the enum values written by name. The subtree of 911 comes
        // back as one comma-joined cell, 911,912,913; 914 has parent 0 and is left out.
        DataSet branches = new GenericStoreProcedure().Procedure_DataSet(new[] { "branchid|" + GenericStoreProcedure.ParamDBType.Int + "|10|911|" + GenericStoreProcedure.ParamType.ExParam }, "Hr_GetBranchSubTree");
        Assert.Equal("911,912,913", branches.Tables[0].Rows[0][0]);

        // Reporting chain: PRE02 reports to 921 and PRE03 to 922, so employee 922's subtree is 922
        // and 923.
        Page.Sql("delete from tbl_master_employee where emp_id between 921 and 923; delete from tbl_trans_employeeCTC where emp_cntId like 'PRE%';" +
            "insert into tbl_master_employee(emp_id, emp_contactId) values (921, 'PRE01'), (922, 'PRE02'), (923, 'PRE03');" +
            "insert into tbl_trans_employeeCTC(emp_cntId, emp_reportTo) values ('PRE01', 0), ('PRE02', 921), ('PRE03', 922)");
        // Names, type codes and values are parallel arrays, matched by index.
        DataSet employees = SQLProcedures.SelectProcedureArrDS("Hr_GetEmployeeSubTree", new[] { "empid" }, new[] { "I" }, new[] { "922" });
        Assert.Equal("922,923", employees.Tables[0].Rows[0][0]);
    }
}
