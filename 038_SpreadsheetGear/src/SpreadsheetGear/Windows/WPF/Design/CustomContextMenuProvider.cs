/*
 * Adds a "Workbook Designer" entry to the designer's context menu for the primarily selected
 * WorkbookView. Choosing it opens the workbook designer on that view, then writes the view's
 * WorkbookSetState back into the design model so that edits made there are kept with the control.
 */
using System;
using Microsoft.Windows.Design.Interaction;
using SpreadsheetGear.Windows.Controls;
using System.Windows;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;

namespace SpreadsheetGear.Windows.WPF.Design
{
    class CustomContextMenuProvider : PrimarySelectionContextMenuProvider
    {
      /// <summary>
      /// Created and wired in the constructor, then placed in a group without a drop-down. It is
      /// not checkable, because it runs a command rather than toggling a state.
      /// </summary>
      MenuAction showWorkbookDesignerMenuAction;
      public CustomContextMenuProvider()
      {
        showWorkbookDesignerMenuAction = new MenuAction("Workbook Designer");
        showWorkbookDesignerMenuAction.Checkable = false;
        showWorkbookDesignerMenuAction.Execute += new EventHandler<MenuActionEventArgs>(ShowWorkbook_Execute);
        MenuGroup workbookDesignerGroup = new MenuGroup("WorkbookDesignerGroup", "Workbook Designer");
        workbookDesignerGroup.HasDropDown = false;
        workbookDesignerGroup.Items.Add(showWorkbookDesignerMenuAction);
        this.Items.Add(workbookDesignerGroup);
      }

      /// <summary>
      /// Any exception, including one from a null view, is shown in a message box instead of
      /// reaching the designer.
      /// </summary>
      void ShowWorkbookDesigner(WorkbookView workbookView)
      {
        try
        {
          // Ensure that sheet names, ranges, cells, etc. are up to date (including before
          // the following WorkbookSetState code - which uses sheet names).
          Common common = null;
          // Common is built from the active UI manager inside the job callback and is used only
          // after the call returns.
          workbookView.WithUIJobAndLock(UIJob.UpdateAccessObjects, (uiJob) =>
          {
            var uiManager = workbookView.ActiveUIManagerInternal;
            common = new Common(uiManager);
          });

          common.ShowDesigner(null, workbookView, workbookView, null, true, false, true);
        }
        catch (Exception e)
        {
          MessageBox.Show(e.Message, "SpreadsheetGear");
        }
      }

      /// <summary>
      /// The designer is shown first and the state is saved afterwards, so the saved state reflects
      /// what the dialog left. Saving still runs when the designer call reported an error.
      /// </summary>
      void ShowWorkbook_Execute(object sender, MenuActionEventArgs e)
      {
        ModelItem selectedControl = e.Selection.PrimarySelection;
        WorkbookView workbookView = selectedControl.GetCurrentValue() as WorkbookView;

        ShowWorkbookDesigner(workbookView);

        SaveWorkbookSet(selectedControl, workbookView);
      }

      /// <summary>
      /// The view's lock is held while WorkbookSetState is read and assigned, and it is released in
      /// finally even if the property set throws. Errors are shown only when a debugger is
      /// attached.
      /// </summary>
      internal void SaveWorkbookSet(ModelItem selectedControl, WorkbookView workbookView)
      {
        workbookView.GetLock();
        try
        {
          selectedControl.Properties["WorkbookSetState"].SetValue(workbookView.WorkbookSetState);
        }
        catch (Exception e)
        {
          if (System.Diagnostics.Debugger.IsAttached)
            MessageBox.Show(e.Message, "SpreadsheetGear");
        }
        finally
        {
          workbookView.ReleaseLock();
        }
      }
    }
}
