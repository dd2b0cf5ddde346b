/*
 * Implements the print-command interface by handing print requests to CommandPrint, tracking a
 * preview flag, and reading and writing the Windows Forms clipboard. EnterPreview and ExitPreview
 * toggle the one piece of shared state, which IsPreviewable reports. Clipboard results are wrapped
 * and unwrapped through ActionHelper.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Printing;
using SpreadsheetGear.Windows.Forms;
internal class ClipboardService : IPrintCommands
{
    /// <summary>
    /// Only true between an EnterPreview call and the next ExitPreview call.
    /// </summary>
    private bool previewing;

    bool IPrintCommands.IsPrintable
    {
        get
        {
            return true;
        }
    }

    bool IPrintCommands.IsPreviewable
    {
        get
        {
            return this.previewing;
        }
    }

    void IPrintCommands.EnterPreview()
    {
        this.previewing = true;
    }

    void IPrintCommands.ExitPreview()
    {
        this.previewing = false;
    }

    Command IPrintCommands.CreatePrintCommand(ISheet sheet, PrintWhat printWhat, bool firstOption, bool secondOption)
    {
        return new CommandPrint(sheet, printWhat, firstOption, secondOption);
    }

    Command IPrintCommands.CreatePrintCommand(ICollection<IPrintable> printables, bool firstOption, bool secondOption)
    {
        return new CommandPrint(printables, firstOption, secondOption);
    }

    ClipboardResult<object> IPrintCommands.GetClipboardData(string format)
    {
        return ActionHelper.Wrap<object>(Clipboard.GetData(format));
    }

    ClipboardResult<string> IPrintCommands.GetClipboardText()
    {
        // Checking ContainsText first means a clipboard without text yields a wrapped null instead
        // of a GetText result.
        if (Clipboard.ContainsText())
        {
            return ActionHelper.Wrap<string>(Clipboard.GetText());
        }
        return ActionHelper.Wrap<string>(null);
    }

    object IPrintCommands.GetClipboardObject(string format)
    {
        // Reads through this object's own GetClipboardData and unwraps its result, so both read
        // paths query the clipboard the same way.
        return ActionHelper.Unwrap<object>(((IPrintCommands)this).GetClipboardData(format));
    }

    void IPrintCommands.SetClipboardData(object data, string text, string source)
    {
        DataObject dataObject = new DataObject();
        dataObject.SetData(ClipboardFormats.DataFormat, data);
        // Text is added only when non-empty, so an empty string leaves the clipboard without a
        // plain-text format.
        if (text.Length != 0)
        {
            dataObject.SetText(text);
        }
        dataObject.SetData(ClipboardFormats.SourceFormat, source);
        // The data, optional text and source formats are placed on the clipboard together in one
        // call.
        Clipboard.SetDataObject(dataObject);
    }
}
