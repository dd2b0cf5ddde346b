/*
 * Gives a newly placed WorkbookView its design defaults: the base defaults first, then height 160
 * and width 280 set as strings, then a reference to Priberel.Core.dll through IDEAutomationHelper,
 * which skips names already referenced.
 */
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;
using SpreadsheetGear.Windows.Controls;
using SpreadsheetGear.Design;
using SpreadsheetGear.Services;
using SpreadsheetGear.Windows.WPF.Design;

namespace SpreadsheetGear.Windows.WPF.Design
{
    class WorkbookViewInitializer : DefaultInitializer
    {
        public WorkbookViewInitializer()
        : base()
        {
        }

        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);

            item.Properties["Height"].SetValue("160");
            item.Properties["Width"].SetValue("280");
            IDEAutomationHelper.AddReference(new string[] { "Priberel.Core.dll" });
        }
    }
}
