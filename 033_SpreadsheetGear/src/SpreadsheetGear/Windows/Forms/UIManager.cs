using System.Windows.Forms;
using SpreadsheetGear.Shapes;

#if !NO_PUBLIC
#pragma warning disable 1591

namespace SpreadsheetGear.Windows.Forms
{
	/// <summary>Provides user interface for shapes of a workbook set.</summary>
	public class UIManager : IShapeLabeler
	{
		PanelContext _uiManager;

		/// <summary>Provides a custom control for a shape.</summary>
		/// <param name="shape">An <see cref="SpreadsheetGear.Shapes.IShape"/> that the user manipulates via the UI.</param>
		/// <returns>A newly created Control, for instance, a dialog or user control.  May be null.</returns>
		public virtual Control CreateCustomControl (IShape shape)
		{
			return null;
		}

		/// <summary>Initializes an instance of this class.</summary>
		/// <remarks>Registers this instance with the context associated with <c>workbookSet</c>.</remarks>
		/// <param name="workbookSet">The <see cref="SpreadsheetGear.IWorkbookSet"/> whose shapes are served by this instance.</param>
		protected UIManager (IWorkbookSet workbookSet)
		{
			this._uiManager = PanelContext.GetOrCreate(workbookSet);
			this._uiManager.SetLabeler(this);
		}

		object IShapeLabeler.CreateControl (SpreadsheetGear.Shapes.IShape shape)
		{
			return this.CreateCustomControl(shape);
		}
	}
}

#pragma warning restore 1591
#endif
