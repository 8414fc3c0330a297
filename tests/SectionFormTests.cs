/*
 * Builds a web Table from section 401's fields, named Contact, and checks the rows, labels and
 * text boxes populateFeild adds. The section-402 row uses the same table 7 but belongs to another
 * section and must be left out.
 */
using System.Web.UI.WebControls;
using Xunit;

// a form built from the section table
public class SectionFormTests
{
    [Fact]
    public void PopulateFeildAddsALabelAndATextBoxForEachTextBoxField()
    {
        Page.Request();
        Page.Sql("delete from tbl_section where sec_id = 401; delete from tbl_master_section where sec_id in (401, 402);" +
            "insert into tbl_section values (401, 7, 'Contact');" +
            "insert into tbl_master_section (sec_id, field_label, table_id, field_name, field_type) values" +
            " (401, 'First Name', 7, 'cnt_firstName', 'TextBox'), (401, 'Photo', 7, 'cnt_photo', 'FileUpload')," +
            " (401, 'Last Name', 7, 'cnt_lastName', 'TextBox'), (402, 'Other form', 7, 'x', 'TextBox')");
        Table form = new Table();
        // The call returns 2, the TextBox count, while the table gets 3 rows. The FileUpload field
        // leaves an empty row at index 1, so the ids are text0 and text2.
        Assert.Equal(2, new DBEngine(null).populateFeild(form, "Contact"));
        Assert.Equal(3, form.Rows.Count);
        Assert.Equal("First Name", ((Label)form.Rows[0].Cells[0].Controls[0]).Text);
        Assert.Equal("text0", ((TextBox)form.Rows[0].Cells[1].Controls[0]).ID);
        Assert.Empty(form.Rows[1].Cells);
        Assert.Equal("Last Name", ((Label)form.Rows[2].Cells[0].Controls[0]).Text);
        Assert.Equal("text2", ((TextBox)form.Rows[2].Cells[1].Controls[0]).ID);
    }
}
