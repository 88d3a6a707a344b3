// Stand-in for DevExpress.XtraEditors.Mask (DevExpress WinForms, not available here): a text editor's mask settings.
namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType
    {
        None,
        Numeric
    }

    public class MaskProperties
    {
        public bool BeepOnError { get; set; }

        public string EditMask { get; set; }

        public MaskType MaskType { get; set; }
    }
}
