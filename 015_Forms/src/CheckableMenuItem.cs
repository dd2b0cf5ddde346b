/*
 * Adapts a WinForms ToolStripMenuItem to IMenuItem through explicit interface members, passing
 * checked, enabled, visibility, name and tag state through to the menu item's own properties;
 * rebuilding the submenu replaces its drop-down items and sets this item's checked state from the
 * new child array.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

internal class CheckableMenuItem : ToolStripMenuItem, IMenuItem
{
	object IMenuItem.Icon
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	bool IMenuItem.IsChecked
	{
		get
		{
			return this.Checked;
		}
		set
		{
			if (this.Checked != value)
			{
				this.Checked = value;
			}
		}
	}

	bool IMenuItem.IsEnabled
	{
		get
		{
			return this.Enabled;
		}
		set
		{
			if (this.Enabled != value)
			{
				this.Enabled = value;
			}
		}
	}

	bool IMenuItem.IsVisible
	{
		get
		{
			return this.Visible;
		}
	}

	void IMenuItem.ᜀ(bool visible)
	{
		this.Visible = visible;
	}

	string IMenuItem.Name
	{
		get
		{
			return this.Name;
		}
		set
		{
			this.Name = value;
		}
	}

	object IMenuItem.Tag
	{
		get
		{
			return this.Tag;
		}
		set
		{
			this.Tag = value;
		}
	}

	string IMenuItem.Text
	{
		get
		{
			return null;
		}
		set
		{
			// Removes every ampersand, so "&File" is shown as "File"; a null value throws here.
			string name = value.Replace("&", "");
			this.Text = name;
		}
	}

	void IMenuItem.ᜀ(IMenuItem[] items)
	{
		ToolStripItemCollection dropDownItems = this.DropDownItems;
		// Existing drop-down items are removed before the collection and the new array go to
		// ItemCollectionHelper.ᜀ.
		dropDownItems.Clear();
		ItemCollectionHelper.ᜀ(dropDownItems, items);
		this.Checked = ItemCollectionHelper.ᜀ(items);
	}

	void IMenuItem.Dispose()
	{
	}
}
