/*
 * Base for plug-ins whose page shows a UserControl. Init builds the control through CreateControl,
 * fills the plug-in's page with it and then raises OnInit. The wrapper overrides route enter,
 * leave and update notifications to OnEnter, OnExit and OnUpdate.
 */
using Sysatro.Dorvoza.ModWrk;
using System.Drawing;
using System.Windows.Forms;

namespace Sysatro.Dorvoza.PluLib {
    public abstract class PlugInUser : PlugIn {
		protected UserControl view;

        protected abstract UserControl CreateControl();
		public override void Init(PlugMan pman, TabControl tabs) {
			base.Init(pman, tabs);
			view = CreateControl();
            // Only the control's direct children are searched, and only the first TabControl found
            // gets its tab changes routed to OnUpdate.
            foreach (Control c in view.Controls) {
            	if (c is TabControl) {
            		(c as TabControl).Selected += OnSelected;
            		break;
            	}
            }
			view.Location = new Point(0, 0);
			view.Dock = DockStyle.Fill;
			view.Visible = true;
			page.Controls.Add(view);
            OnInit(new PlugEventArgs(null));
		}
        void OnSelected(object sender, TabControlEventArgs e) {
            OnUpdateWrapper(new PlugEventArgs(e));
        }
		protected override void OnEnterWrapper(PlugEventArgs e) {
			OnEnter(e);
		}
		protected override void OnLeaveWrapper(object sender, System.EventArgs e) {
			OnExit(new PlugEventArgs(e));
		}
		protected override void OnUpdateWrapper(PlugEventArgs e) {
			OnUpdate(e);
		}
    }
}
