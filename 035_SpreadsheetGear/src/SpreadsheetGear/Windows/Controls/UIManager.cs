using System.Windows;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Windows.Controls
{
	/// <summary>
	/// Base class for a UIManager that can be used to override certain aspects of the SpreadsheetGear UI for
	/// this Silverlight platform.
	/// </summary>
	public class UIManager : ICustomControlFactory
	{
		#region Private
		private Selection _uiManager;
		#endregion

		/// <summary>
		/// Constructor needed to bind to the Selection object returned by Selection.FromWorkbookSet.
		/// </summary>
		/// <param name="workbookSet">IWorkbookSet instance for the operation.</param>
		protected UIManager(IWorkbookSet workbookSet)
		{
			// The constructor registers this instance as the control factory, so the virtual
			// CreateCustomControl can be called for shapes before a derived constructor body has
			// run.
			_uiManager = Selection.FromWorkbookSet(workbookSet);
			_uiManager.SetCustomControlFactory(this);
		}

		object ICustomControlFactory.CreateControl(IShape shape)
		{
			// The explicit interface member forwards to the public virtual method, so derived
			// classes override CreateCustomControl instead of reimplementing the interface.
			return CreateCustomControl(shape);
		}

        /// <summary>
		/// Method that can be overridden to create a custom control that is associated with a
		/// SpreadsheetGear IShape object.
		/// Returns null by default, all controls use standard UI.
		/// </summary>
		/// <param name="shape">SpreadsheetGear.Shapes.IShape object.</param>
		/// <returns>Created control or null.</returns>
		public virtual FrameworkElement CreateCustomControl(IShape shape)
		{
			// Returning null keeps the standard display for every shape.
			return null;
		}
	}
}
