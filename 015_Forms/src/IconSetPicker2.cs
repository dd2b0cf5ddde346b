/*
 * Wraps an IconSetPicker model, created through CreateModel, as a picker with a custom entry.
 * Model, Worksheet and SelectedIconSet all go through that model, so they need CreateModel to have
 * run first.
 */
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;

internal class IconSetPicker2 : ChangeNotifier2<IconSetItem>
{
	// Overrides for ChangeNotifier2.
	internal override bool HasCustomEntry
	{
		get {return true;}
	}
	internal override ChangeNotifier<IconSetItem> CreateModel() {return this.model = new IconSetPicker();}
	internal IconSetPicker Model
	{
		get {return this.model;}
	}
	internal IWorksheet Worksheet
	{
		get {return this.model.Worksheet;}
		set
		{
			// The repaint happens only when the worksheet actually changes.
			if (this.Worksheet != value)
			{
				this.model.Worksheet = value;
				this.Invalidate();
			}
		}
	}
	internal IconSet SelectedIconSet
	{
		get {return this.Model.SelectedIconSet;}
		set {this.Model.SelectedIconSet = value;}
	}
	protected override void DrawItem(Graphics graphics, Rectangle bounds, bool isDown)
	{
		// The custom set has no icons to show, so the word "Custom" is drawn instead.
		if (this.SelectedIconSet == IconSet.CustomSet)
			PickerLayout.DrawText(graphics, FontStyle.Regular, bounds, "Custom", isDown);
		else
			base.DrawItem(graphics, bounds, isDown);
	}

	IconSetPicker model;
}
