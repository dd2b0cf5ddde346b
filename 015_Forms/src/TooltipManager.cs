/*
 * Keeps one WinForms ToolTip per key, and every one is shown on a single WorkbookView. The
 * dictionary is created on the first show, and later shows for the same key reuse and reconfigure
 * that ToolTip. The interface methods hide one tooltip, hide all of them, hide all only when the
 * view lacks focus, or dispose everything and release the view. After that last call both the
 * dictionary and the view are null.
 */
using SpreadsheetGear.Windows.Forms;

	internal partial class TooltipManager : ITooltipManager
	{
		internal TooltipManager(WorkbookView workbookView)
		{
			this.view = workbookView;
		}

		void ITooltipManager.ᜀ()
		{
			if (this.HasTooltips())
			{
				// Each ToolTip is hidden and then disposed, and the dictionary is dropped
				// afterwards, so a later show starts from an empty dictionary.
				foreach (__nc8c31dadb079907d734c1ccd @do in this.tooltips.Keys)
				{
					System.Windows.Forms.ToolTip
						@if = this.GetTooltip(@do);
					if (@if != null)
					{
						@if.Hide(this.GetView());
						@if.Dispose();
					}
				}
				this.tooltips = null;
			}
			this.view = null;
		}

		void ITooltipManager.ᜀ(__nc8c31dadb079907d734c1ccd key)
		{
			this.HideTooltip(key);
		}

		void ITooltipManager.ᜁ()
		{
			if (this.HasTooltips())
			{
				foreach (__nc8c31dadb079907d734c1ccd @do in this.tooltips.Keys)
				{
					// Each hide is wrapped separately, so an exception from one tooltip does not
					// stop the rest from being hidden.
					try
					{
						this.HideTooltip(@do);
					}
					catch
					{
					}
				}
			}
		}

		void ITooltipManager.ᜂ()
		{
			// Tooltips are hidden only when keyboard focus is outside the view and its children.
			if (this.HasTooltips() && !this.GetView().ContainsFocus)
			{
				foreach (__nc8c31dadb079907d734c1ccd @do in this.tooltips.Keys)
				{
					this.HideTooltip(@do);
				}
			}
		}

		void ITooltipManager.ᜀ(__nc8c31dadb079907d734c1ccd key, System.Windows.Forms.ToolTipIcon icon, string title, string text, int x, int y, int duration, bool useFading)
		{
			System.Windows.Forms.ToolTip
				by = this.GetTooltip(key);
			// A missing key gets a new ToolTip, and the dictionary is created lazily here. An
			// existing key keeps its ToolTip and has its settings overwritten.
			if (by == null)
			{
				by = new System.Windows.Forms.ToolTip();
				if (this.tooltips == null)
				{
					this.tooltips = new System.Collections.Generic.Dictionary<__nc8c31dadb079907d734c1ccd, System.Windows.Forms.ToolTip>();
				}
				this.tooltips.Add(key, by);
			}
			by.UseFading = useFading;
			by.ToolTipIcon = icon;
			by.ToolTipTitle = title;
			by.Show(text, this.GetView(), x, y, duration);
		}

		private bool HasTooltips() => this.tooltips != null && this.tooltips.Count > 0;

		private WorkbookView GetView() => this.view;

		/// <summary>
		/// Returns null both when the dictionary was never created and when the key is absent.
		/// </summary>
		private System.Windows.Forms.ToolTip GetTooltip(__nc8c31dadb079907d734c1ccd key)
		{
			System.Windows.Forms.ToolTip
				by;
			if (this.tooltips != null)
			{
				this.tooltips.TryGetValue(key, out by);
			}
			else
			{
				by = null;
			}
			return by;
		}

		private void HideTooltip(__nc8c31dadb079907d734c1ccd key)
		{
			System.Windows.Forms.ToolTip
				by = this.GetTooltip(key);
			if (by != null)
			{
				by.Hide(this.GetView());
			}
		}
	}
