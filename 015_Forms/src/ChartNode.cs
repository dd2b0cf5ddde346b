/*
 * Base for chart entries in the explorer tree. It denies delete, cut, copy and paste until a
 * subclass overrides them. It reaches the active chart, its page setup and the validator state
 * through the validator that ExplorerNode looks up from the command manager.
 */
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Charts;

internal abstract class ChartNode : ExplorerNode
{
    internal ChartNode(RENNOTIA.Windows.Forms.ExplorerBase explorer) : base(explorer) { }


    // ExplorerNode
    internal virtual bool CanDelete()
    {
        return false;
    }

    internal virtual bool CanCut()
    {
        return false;
    }

    internal virtual bool CanCopy()
    {
        return false;
    }

    internal virtual bool CanPaste()
    {
        return false;
    }

    // Active Helpers.
    internal SpreadsheetGear.Windows.Forms.ChartExplorer Explorer() { return (SpreadsheetGear.Windows.Forms.ChartExplorer)(object)GetExplorer(); }

    internal IChart Chart() { return GetValidator().__n01485efd6a05ab365aec7ee8(); }

    internal bool HasActiveChart() { return GetValidator().ᜱ(); }
    
    internal bool HasValidator() { return GetValidator().__n19d038114b8b41930381dd60(); }

    internal IPageSetup PageSetup()
    {
        // Without a validator, Chart() is never called, so callers must handle a null page setup.
        if (HasValidator()==false)
            return null;
        return Chart().PageSetup;
    }

    internal virtual void OnActivated() { }
    internal virtual void Refresh() { }

    internal override void Render(PanelBase panel) { panel.ᨉ(); }
}
