// Stand-in for DevExpress's ASPxComboBox (not served here): a combo box that holds its list items.
using System.Collections.ObjectModel;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxComboBox
    {
        private readonly ListEditItemCollection items = new ListEditItemCollection();

        public ListEditItemCollection Items
        {
            get { return items; }
        }
    }

    public class ListEditItemCollection : Collection<ListEditItem>
    {
    }

    public class ListEditItem
    {
        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }

        public object Value { get; private set; }
    }
}
