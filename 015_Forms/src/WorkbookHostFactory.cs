using SpreadsheetGear.Windows.Forms;

/// <summary>
/// Factory class for the various specific WorkbookView IEditManager and ICellEditor 
/// instances.
/// </summary>
class WorkbookHostFactory : IHostFactory
{
  WorkbookView workbookView;

  internal WorkbookHostFactory(WorkbookView workbookView)
  {
    this.workbookView = workbookView;
  }

  /// <summary>
  /// Both editors are handed the view's EditManager as their parent host, read at the time each
  /// editor is created.
  /// </summary>
  EditorBase IHostFactory.CreateEditor()
  {
    return new InCellEditor(this.GetEditManager());
  }

  CellEditorBase IHostFactory.CreateCellEditor()
  {
    return new CellEditorHost(this.GetEditManager());
  }

  IParentHost GetEditManager()
  {
    return this.workbookView.EditManager;
  }

  WorkbookView GetWorkbookView()
  {
    return this.workbookView;
  }
}
