/*
 * Draws one gallery entry for an icon set. It shows the set's icons side by side and builds a
 * readable label from the enum name. The item also acts as the layout for an icon style, so the
 * style reads each icon's bounds from this item while it draws.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using Icon = SpreadsheetGear.Icon;

internal class IconSetItem : ItemFrame, IIconStyle.ILayout
{
	internal IconSetItem(IconSetGallery iconSetPicker, int imageOffset, IconSet iconSet) : base(imageOffset) {this.iconSetPicker = iconSetPicker; this.iconSet = iconSet;}
	internal IconSet IconSet {get {return this.iconSet;}}
	internal override string Label
	{
		get
		{
			// A space goes before every uppercase letter after the first, so "ThreeTrafficLights1"
			// becomes "Three Traffic Lights1". Digits are not uppercase, so they stay attached to
			// the word before them.
			string s = IconSet.ToString();
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char ch = s[i];
				if (i > 0 && char.IsUpper(ch))
					sb.Append(" ");
				sb.Append(ch);
			}
			switch (IconSet)
			{
				case IconSet.ThreeTrafficLights1:
				case IconSet.ThreeTrafficLights2:
				case IconSet.ThreeSymbols2:
					// Drops the trailing digit, for example "Three Symbols2" becomes "Three
					// Symbols".
					sb.Remove(sb.Length - 1, 1);
					break;
				case IconSet.FourCRV:
				case IconSet.FiveCRV:
					// "FourCRV" spaced out is "Four C R V", which becomes "Four Ratings".
					sb.Replace("C R V", "Ratings");
					break;
			}
			return sb.ToString();
		}
	}
	internal override void DrawContent(Graphics graphics, Rectangle bounds, bool isDown, bool isChecked)
	{
		// Nothing is drawn until the gallery has icon sets, which come from its worksheet.
		if (iconSetPicker.HasIconSets)
		{
			using (GraphicsScope scope = PickerLayout.CreateGraphicsScope(graphics, iconSetPicker.Worksheet))
			{
				const double overlayHeightRatio = 0.75;
				IIconStyle iconStyle = new IIconStyle(this);
				IIconSet iconSet = this.iconSetPicker.IconSets[IconSet];
				int x = bounds.X+1;
				int y = bounds.Y;
				// Each icon gets a fifth of the width, so a 100-pixel-wide item gives 20-pixel
				// slots.
				int w = (int)(bounds.Width * 100.0 / 500.0);
				int h = bounds.Height;
				for (int i = 0; i < iconSet.Count; i++)
				{
					Icon icon = ((IIconCriterion)iconSet[i]).Icon;
					// Worked example: h = 20 gives 15 plus the metrics' pixel value for 24.
					int fontHeight = (int)(h*overlayHeightRatio) + ((GraphicsContext)scope).GetMetrics().ToPixels(24);
					// Set before DrawIcon because the style was built with this item as its
					// layout, and its Bounds returns IconBounds; x then moves to the next slot.
					this.IconBounds = new ColorRect(x, y, w, h);
					x += w;
					((IFocusHost)iconStyle).Begin();
					iconStyle.DrawIcon(scope, icon, fontHeight);
					((IFocusHost)iconStyle).End(scope);
				}
			}
		}
	}

	private ColorRect IconBounds
	{
		get {return this.iconBounds;}
		set {this.iconBounds = value;}
	}

	// IIconStyle.ILayout implementation.
	IIconStyle.LayoutKind IIconStyle.ILayout.Kind {get {return IIconStyle.LayoutKind.Default;}}
	ColorRect IIconStyle.ILayout.Bounds {get {return this.IconBounds;}}
	HAlign IIconStyle.ILayout.HorizontalAlignment {get {return HAlign.Center;}}
	VAlign IIconStyle.ILayout.VerticalAlignment {get {return VAlign.Center;}}

	IconSetGallery iconSetPicker;
	IconSet iconSet;
	ColorRect iconBounds;
}
