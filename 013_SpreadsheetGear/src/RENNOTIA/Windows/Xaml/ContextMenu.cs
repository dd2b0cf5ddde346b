using System.Collections;
using System.Windows;

namespace RENNOTIA.Windows.Xaml
{
	/// <summary>
	/// Popup menu backed by a context menu.
	/// </summary>
	internal class ContextMenu : System.Windows.Controls.ContextMenu, IPopupMenu
	{
		bool IPopupMenu.IsOpen
		{
			get { return this.IsOpen; }
			set { this.IsOpen = value; }
		}

		string IPopupMenu.Name
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		double IPopupMenu.HorizontalOffset
		{
			get { return this.HorizontalOffset; }
			set { this.HorizontalOffset = value; }
		}

		double IPopupMenu.VerticalOffset
		{
			get { return this.VerticalOffset; }
			set { this.VerticalOffset = value; }
		}

		/// <summary>
		/// Adds the opened and closed handlers.
		/// </summary>
		void IPopupMenu.ReplaceHandler(RoutedEventHandler opened, RoutedEventHandler closed)
		{
			// Null handlers are skipped. Each call adds its handlers, and handlers added earlier
			// stay attached.
			if (opened != null)
			{
				this.Opened += opened;
			}
			if (closed != null)
			{
				this.Closed += closed;
			}
		}

		/// <summary>
		/// Adds an item to the menu.
		/// </summary>
		void IPopupMenu.Attach(object item)
		{
			this.Items.Add(item);
		}

		/// <summary>
		/// Adds the items to the menu.
		/// </summary>
		void IPopupMenu.AddItems(IMenuItem[] items)
		{
			CollectionHelper.AddRange((IList)this.Items, items);
		}

		/// <summary>
		/// New menu item of the given kind.
		/// </summary>
		/// <returns>A new menu item.</returns>
		IMenuItem IPopupMenu.Subscribe(MenuItemKind kind, RoutedEventHandler click)
		{
			MenuItem item;
			// Any kind not listed produces a plain MenuItem.
			switch (kind)
			{
				case MenuItemKind.Checkable:
					item = new MenuItem.CheckableItem();
					break;
				case MenuItemKind.Radio:
					item = new MenuItem.RadioItem();
					break;
				case MenuItemKind.Submenu:
					item = new MenuItem.SubmenuItem();
					break;
				default:
					item = new MenuItem();
					break;
			}

			// A null click leaves the item without a click handler.
			if (click != null)
			{
				item.Click += click;
			}
			return item;
		}

		/// <summary>
		/// New title menu item.
		/// </summary>
		/// <returns>A new title menu item.</returns>
		IMenuItem IPopupMenu.Resolve(object header)
		{
			return new MenuItem.TitleItem()
			{
				Header = header
			};
		}

		IMenuItem IPopupMenu.GetContent()
		{
			// A new separator is returned on every call.
			return new MenuSeparator();
		}

		/// <summary>
		/// Returns the menu size.
		/// </summary>
		/// <returns>The menu size.</returns>
		Size IPopupMenu.MeasureViewport()
		{
			// Unlimited space lets DesiredSize report the menu's natural size.
			this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			return this.DesiredSize;
		}
	}
}
