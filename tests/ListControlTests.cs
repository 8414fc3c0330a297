/*
 * The AddData methods fill a list control from a two-dimensional string array in GetFieldValue's
 * shape. Each call replaces any earlier items. An optional argument decides the first item: true
 * adds "Select" with an empty value, a string adds an item whose text and value are both that
 * string, and a number selects the matching row. The tests reuse one control across calls to show
 * that items are replaced, not appended.
 */
using System.Linq;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;
using Xunit;

// list controls filled from GetFieldValue's rows (column 0 the value, column 1 the text)
public class ListControlTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    /// <summary>
    /// Each row holds the value in column 0 and the text in column 1, so the first row appears as
    /// "Kolkata=3".
    /// </summary>
    private readonly string[,] rows = { { "3", "Kolkata" }, { "7", "Mumbai" } };
    /// <summary>
    /// A single one-column cell is the array these methods read as "no rows".
    /// </summary>
    private readonly string[,] noRows = { { "n" } };

    /// <summary>
    /// Formats each item as Text=Value, so a single array comparison checks both order and values.
    /// </summary>
    private static string[] Texts(ListItemCollection items)
    {
        return items.Cast<ListItem>().Select(item => item.Text + "=" + item.Value).ToArray();
    }

    [Fact]
    public void DropDownListGetsTheRowsWithTheFirstItemAsked()
    {
        DropDownList list = new DropDownList();
        oDBEngine.AddDataToDropDownList(rows, list);
        Assert.Equal(new[] { "Kolkata=3", "Mumbai=7" }, Texts(list.Items));

        oDBEngine.AddDataToDropDownList(rows, list, true);
        Assert.Equal(new[] { "Select=", "Kolkata=3", "Mumbai=7" }, Texts(list.Items));

        oDBEngine.AddDataToDropDownList(rows, list, false);
        Assert.Equal(new[] { "Kolkata=3", "Mumbai=7" }, Texts(list.Items));

        oDBEngine.AddDataToDropDownList(rows, list, "All");
        Assert.Equal(new[] { "All=All", "Kolkata=3", "Mumbai=7" }, Texts(list.Items));

        // A number selects the row with that value without adding an extra item.
        oDBEngine.AddDataToDropDownList(rows, list, 7);
        Assert.Equal(new[] { "Kolkata=3", "Mumbai=7" }, Texts(list.Items));
        Assert.Equal("7", list.SelectedValue);
    }

    [Fact]
    public void NoRowsLeaveTheListsEmpty()
    {
        DropDownList list = new DropDownList();
        list.Items.Add("old");
        // With no rows the old items are cleared and no "Select" item is added, even though true
        // was passed.
        oDBEngine.AddDataToDropDownList(noRows, list, true);
        Assert.Empty(list.Items);

        ListBox box = new ListBox();
        box.Items.Add("old");
        oDBEngine.AddDataToListBox(noRows, box, "All");
        Assert.Empty(box.Items);

        ASPxComboBox combo = new ASPxComboBox();
        combo.Items.Add(new ListEditItem("old", "0"));
        oDBEngine.AddDataToDropDownListToAspx(noRows, combo, true);
        Assert.Empty(combo.Items);
    }

    [Fact]
    public void ListBoxGetsTheRowsAndAllWhenAsked()
    {
        ListBox box = new ListBox();
        oDBEngine.AddDataToListBox(rows, box);
        Assert.Equal(new[] { "Kolkata=3", "Mumbai=7" }, Texts(box.Items));

        oDBEngine.AddDataToListBox(rows, box, "All");
        Assert.Equal(new[] { "All=All", "Kolkata=3", "Mumbai=7" }, Texts(box.Items));
    }

    [Fact]
    public void ComboBoxGetsTheRowsWithSelectOrAll()
    {
        ASPxComboBox combo = new ASPxComboBox();
        oDBEngine.AddDataToDropDownListToAspx(rows, combo, true);
        Assert.Equal(new[] { "Select=", "Kolkata=3", "Mumbai=7" }, combo.Items.Select(item => item.Text + "=" + item.Value).ToArray());

        // AddDataToDropDownList also accepts an ASPxComboBox, and with a string argument it adds
        // the same "All" item as for a DropDownList.
        oDBEngine.AddDataToDropDownList(rows, combo, "All");
        Assert.Equal(new[] { "All=All", "Kolkata=3", "Mumbai=7" }, combo.Items.Select(item => item.Text + "=" + item.Value).ToArray());
    }
}
