// Stand-in for DevExpress.XtraVerticalGrid.Rows (DevExpress WinForms, not available here): the row collection of a
// PropertyGridControl, its rows (category rows with ChildRows) and their Properties (Caption, FieldName, RowEdit).
using System.Collections.ObjectModel;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class VGridRows : Collection<BaseRow>
    {
    }

    public class BaseRow
    {
        public BaseRow(string caption, string fieldName)
        {
            Properties = new RowProperties { Caption = caption, FieldName = fieldName };
        }

        public VGridRows ChildRows { get; } = new VGridRows();

        public RowProperties Properties { get; }
    }

    public class RowProperties
    {
        public string Caption { get; set; }

        public string FieldName { get; set; }

        public RepositoryItem RowEdit { get; set; }
    }
}
