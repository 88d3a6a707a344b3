// Stand-in for DevExpress.XtraEditors.Repository (DevExpress WinForms, not available here): the editor settings that a
// PropertyGridControl row takes as its RowEdit.
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
        public bool AutoHeight { get; set; } = true;

        public string Name { get; set; }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskProperties Mask { get; } = new MaskProperties();
    }

    public class RepositoryItemLookUpEdit : RepositoryItemTextEdit
    {
        public TextEditStyles TextEditStyle { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }

        public object DataSource { get; set; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
    }
}
