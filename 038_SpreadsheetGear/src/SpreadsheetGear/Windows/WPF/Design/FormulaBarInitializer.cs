/*
 * When a FormulaBar is first placed, it gets the base defaults, then a width of 280, then a
 * reference to Priberel.Core.dll unless one exists.
 */
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;
using SpreadsheetGear.Windows.Controls;
using SpreadsheetGear.Design;
using SpreadsheetGear.Windows.WPF.Design;

namespace SpreadsheetGear.Windows.WPF.Design
{
    class FormulaBarInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
          base.InitializeDefaults(item);
          
          item.Properties["Width"].SetValue("280");
          IDEAutomationHelper.AddReference(new string[] { "Priberel.Core.dll" });
        }
    }
}
