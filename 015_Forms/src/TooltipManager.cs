using SpreadsheetGear.Windows.Forms;

	internal partial class TooltipManager : ITooltipManager
	{
		internal TooltipManager(WorkbookView A_0)
		{
			this.view = A_0;
		}

		/// <summary>
		/// Hides and disposes every tooltip, then drops the dictionary and the view reference.
		/// After this the manager holds no view, so later calls pass a null view to the tooltips.
		/// </summary>
		void ITooltipManager.ᜀ()
		{
			if (this.HasTooltips())
			{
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

		void ITooltipManager.ᜀ(__nc8c31dadb079907d734c1ccd A_0)
		{
			this.HideTooltip(A_0);
		}

		void ITooltipManager.ᜁ()
		{
			if (this.HasTooltips())
			{
				foreach (__nc8c31dadb079907d734c1ccd @do in this.tooltips.Keys)
				{
					// Errors from hiding one tooltip are swallowed so the others are still hidden.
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
			// Tooltips are hidden only when focus has left the workbook view.
			if (this.HasTooltips() && !this.GetView().ContainsFocus)
			{
				foreach (__nc8c31dadb079907d734c1ccd @do in this.tooltips.Keys)
				{
					this.HideTooltip(@do);
				}
			}
		}

		/// <summary>
		/// Creates a tooltip per key on first use and reuses it afterwards. The dictionary is
		/// created lazily, and each call updates the fading, icon and title before showing the text
		/// at the given offset for the given duration.
		/// </summary>
		void ITooltipManager.ᜀ(__nc8c31dadb079907d734c1ccd A_0, __ndbb658cd020b67ef057bee7f A_1, string A_2, string A_3, int A_4, int A_5, int A_6, bool A_7)
		{
			System.Windows.Forms.ToolTip
				by = this.GetTooltip(A_0);
			if (by == null)
			{
				by = new System.Windows.Forms.ToolTip();
				if (this.tooltips == null)
				{
					this.tooltips = new System.Collections.Generic.Dictionary<__nc8c31dadb079907d734c1ccd, System.Windows.Forms.ToolTip>();
				}
				this.tooltips.Add(A_0, by);
			}
			by.UseFading = A_7;
			by.ToolTipIcon = A_1;
			by.ToolTipTitle = A_2;
			by.Show(A_3, this.GetView(), A_4, A_5, A_6);
		}

		private bool HasTooltips() => this.tooltips != null && this.tooltips.Count > 0;

		private WorkbookView GetView() => this.view;

		/// <summary>
		/// Returns null when no dictionary exists yet or the key is unknown.
		/// </summary>
		private System.Windows.Forms.ToolTip GetTooltip(__nc8c31dadb079907d734c1ccd A_0)
		{
			System.Windows.Forms.ToolTip
				by;
			if (this.tooltips != null)
			{
				this.tooltips.TryGetValue(A_0, out by);
			}
			else
			{
				by = null;
			}
			return by;
		}

		private void HideTooltip(__nc8c31dadb079907d734c1ccd A_0)
		{
			System.Windows.Forms.ToolTip
				by = this.GetTooltip(A_0);
			if (by != null)
			{
				by.Hide(this.GetView());
			}
		}
	}
