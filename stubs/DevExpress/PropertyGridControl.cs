// Stand-in for DevExpress.XtraVerticalGrid.PropertyGridControl (DevExpress WinForms, not available here): a Windows
// Forms PropertyGrid whose Rows are built from the selected object's browsable properties, one category row per
// Category with a child row per property (Properties.FieldName = the property's name, Properties.RowEdit = its editor).
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
    public class PropertyGridControl : System.Windows.Forms.PropertyGrid
    {
        public VGridRows Rows { get; } = new VGridRows();

        protected override void OnSelectedObjectsChanged(EventArgs e)
        {
            Rows.Clear();
            if (SelectedObject != null)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(SelectedObject, new Attribute[] { BrowsableAttribute.Yes }))
                {
                    BaseRow category = Rows.FirstOrDefault(r => r.Properties.Caption == property.Category);
                    if (category == null)
                    {
                        category = new BaseRow(property.Category, "");
                        Rows.Add(category);
                    }
                    category.ChildRows.Add(new BaseRow(property.DisplayName, property.Name));
                }
            }
            base.OnSelectedObjectsChanged(e);
        }

        public object GetCellValue(BaseRow row, int recordIndex)
        {
            return TypeDescriptor.GetProperties(SelectedObject)[row.Properties.FieldName].GetValue(SelectedObject);
        }

        public void SetCellValue(BaseRow row, int recordIndex, object value)
        {
            TypeDescriptor.GetProperties(SelectedObject)[row.Properties.FieldName].SetValue(SelectedObject, value);
            Refresh();
        }
    }
}
