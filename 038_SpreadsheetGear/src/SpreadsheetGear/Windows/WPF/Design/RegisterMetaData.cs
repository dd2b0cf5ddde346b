/*
 * Supplies the design-time attribute table that links the WPF controls to their design features.
 * FormulaBar and WorkbookView get their initializers and appear in the toolbox, while their
 * internal parts are hidden from it. WorkbookView also gets the context menu provider. A new
 * builder fills and returns a fresh table on every read of the property.
 */
using Microsoft.Windows.Design.Metadata;
using SpreadsheetGear.Windows.Controls;
using Microsoft.Windows.Design.Features;
using SpreadsheetGear.Windows.WPF.Design;
using Microsoft.Windows.Design;

namespace SpreadsheetGear.Windows.WPF.Design
{
    public class RegisterMetaData : IProvideAttributeTable
    {
        public AttributeTable AttributeTable
        {
          get
          {
            AttributeTableBuilder builder = new AttributeTableBuilder();

            // FeatureAttribute names a type the designer creates for the control. Here it is the
            // initializer that sets the default size and adds the assembly reference.
            builder.AddCustomAttributes(typeof(FormulaBar), new FeatureAttribute(typeof(FormulaBarInitializer)));
            builder.AddCustomAttributes(typeof(WorkbookView), new FeatureAttribute(typeof(WorkbookViewInitializer)));
            builder.AddCustomAttributes(typeof(FormulaBar), new ToolboxBrowsableAttribute(true));
            builder.AddCustomAttributes(typeof(WorkbookView), new ToolboxBrowsableAttribute(true));

            // Hide the internal classes used to implement WorkbookView and FormulaBar.
            builder.AddCustomAttributes(typeof(ColumnHeader), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(DropDownButton), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(SheetTab), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(SheetPresenter), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(HorizontalScrollbarsPresenter), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(VerticalScrollbarsPresenter), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(Spinner), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(RowHeader), new ToolboxBrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(SheetTabScrollButton), new ToolboxBrowsableAttribute(false));

            // A second FeatureAttribute on WorkbookView adds CustomContextMenuProvider alongside
            // the initializer registered above.
            builder.AddCustomAttributes(typeof(WorkbookView), new FeatureAttribute(typeof(CustomContextMenuProvider)));

            return builder.CreateTable();
          }
        }
    }
}
