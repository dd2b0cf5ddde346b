/*
 * Connects a WinForms control to the host's active chart, and nests a selector that keeps a
 * category list and a chart-type gallery in step with the current selection item.
 * SetCurrentSelection stores the item that RefreshSelection and ApplyValue later read. The
 * category list only changes the gallery's layout, while a gallery change is passed to the base as
 * a value change. ApplyValue turns the gallery's chart type into a command from the item and runs
 * it through the base. If the command fails, the display goes back to the item's own chart type.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;

internal abstract class ChartControlBinding : ChartControlBase
{
	internal ChartControlBinding(ParentHost host, Control control) : base(host, control)
	{
	}

	internal ChartControlBinding(ParentHost host, Control control, ErrorProvider errorProvider) : base(host, control, errorProvider)
	{
	}

	internal bool IsChartAvailable
	{
		get {return GetHost().HasChart();}
	}

	internal IChart ActiveChart
	{
		get {return GetHost().GetActiveChart();}
	}

	/// <summary>
	/// The control is skipped when absent; otherwise its Enabled flag simply follows the host.
	/// </summary>
	internal override void UpdateEnabledState()
	{
		if (this.GetControl() != null)
			this.GetControl().Enabled = GetHost().IsEnabled();
	}

	internal class ChartTypeSelector : ChartControlBinding
	{
		internal ChartTypeSelector(ParentHost host, Control control, ListBox categoryList, ChartTypeGallery gallery) : base(host, control)
		{
			this.categoryList = categoryList;
			this.gallery = gallery;
			// The list is filled before the handlers are attached, so events raised while it fills
			// do not reach them.
			PickerLayout.FillList(categoryList, PickerLayout.SplitList(PickerLayout.ChartTypeCategoryList));
			this.categoryList.SelectedIndexChanged += new EventHandler(OnCategoryListChanged);
			this.gallery.AddChangedHandler(new EventHandler(OnGalleryChanged));
		}

		/// <summary>
		/// Must be called before RefreshSelection or ApplyValue, since both read currentItem.
		/// </summary>
		internal void SetCurrentSelection(SelectionSource.ChartTypeItem item)
		{
			this.currentItem = item;
			UpdateControls();
		}

		internal override void RefreshSelection()
		{
			ShowChartType(this.currentItem.GetChartType());
		}

		internal override void ApplyValue(object sender)
		{
			if (gallery.HasSelection())
			{
				ChartType chartType = gallery.GetChartType();
				Command command = this.currentItem.CreateCommand(chartType);
				// When the command is rejected, the gallery and list are reset to the item's
				// current chart type, so they do not keep showing the choice that failed.
				if (!base.Execute(command))
					ShowChartType(this.currentItem.GetChartType());
			}
		}

		private ChartCategory SelectedCategory
		{
			get {return PickerLayout.ParseCategory(categoryList.Text);}
		}

		private void ShowChartType(ChartType chartType)
		{
			ChartCategory category = PickerLayout.GetCategory(chartType);
			// An empty category name means the type has no place in the picker, so the list and
			// gallery are cleared instead.
			if (PickerLayout.GetCategoryName(category).Length == 0)
			{
				categoryList.SelectedIndex = -1;
				gallery.SetLayout(ChartCategory.None);
				gallery.ClearSelection();
				return;
			}
			ShowCategory(category, chartType);
		}

		private void ShowCategory(ChartCategory category, ChartType chartType)
		{
			categoryList.Text = PickerLayout.GetCategoryName(category);
			gallery.SetLayout(category);
			gallery.SetChartType(chartType);
		}

		private void OnGalleryChanged(object sender, EventArgs e)
		{
			base.OnValueChanged(sender);
		}

		private void OnCategoryListChanged(object sender, EventArgs e)
		{
			// Picking a category only changes which types the gallery shows; the chart changes
			// when a type is then picked.
			gallery.SetLayout(SelectedCategory);
		}

		ListBox categoryList;
		ChartTypeGallery gallery;
		SelectionSource.ChartTypeItem currentItem;
	}
}
