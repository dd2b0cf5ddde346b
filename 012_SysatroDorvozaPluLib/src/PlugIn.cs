using System;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Sysatro.Dorvoza.ModWrk;

namespace Sysatro.Dorvoza.PluLib
{
    /// <summary>
    /// Base for tabs hosted by PlugMan; each instance owns one TabPage and reacts only to tab
    /// events for that page.
    /// </summary>
    public abstract class PlugIn
    {
        // access to parent (PlugManager), allows initial methods to be handled internal, opening specific functions to carriers
        protected PlugMan pman;

        // access to main form, used by most to avoid re-parenting dialogs - not getting parent save keyboard handle
        protected Form form;

        // tab UI control
        protected TabControl tabs;
        protected TabPage page;

        protected TWorkModel model;
        /// <summary>
        /// Shared validity flag: false while a cell holds a value failing validation, and then
        /// leaving the tab is refused.
        /// </summary>
        protected bool isValidChange = true;


        // properties - overridden by carriers, info about the plugs itself
        public abstract string Name { get; }
        public abstract string Version { get; }
        public abstract string Author { get; }
        public abstract string Date { get; }
        public abstract string Copyright { get; }


        // methods - called from plugmanager

        protected virtual void Edit() {}

        public virtual void Resize() {}

        public virtual void WriteAbout() {}

        // plugmanager event wrappers

        public virtual void OnInit(PlugEventArgs e) { }
        public virtual void OnKey(PlugEventArgs e) { }
        public virtual void OnUpdate(PlugEventArgs e) { }
        public virtual void OnEnter(PlugEventArgs e) { }
        public virtual void OnExit(PlugEventArgs e) { }


        public virtual void Init(PlugMan pman, TabControl tabs)
        {
            this.pman = pman;

            // ensures model is loaded
            model = null;

            this.tabs = tabs;
            form = tabs.FindForm();

            page = new TabPage(Name);
            page.Name = "tab" + Name;
            page.Text = Name;
            // Tag true marks the page as a plug-in tab.
            page.Tag = true;
            page.ToolTipText = "Plugin";
            tabs.TabPages.Add(page);

            // add the event system to the tabpage not view to avoid focus issues
            // can all subscribers directly since they are sequential??
            tabs.Deselecting += OnDeselecting;
            tabs.Deselected += OnDeselected;
            tabs.Selected += OnSelected;
        }

        private void OnDeselecting(object sender, TabControlCancelEventArgs e)
        {
            // force controlvalidation
            if (e.TabPage == page && !isValidChange)
            {
                Edit();
                e.Cancel = true;
            }
        }

        private void OnDeselected(object sender, TabControlEventArgs e)
        {
            // The exit hook runs before the model is rebuilt, so changes made on leaving are
            // included; true is passed on leaving, false on entering.
            if (e.TabPage == page)
            {
                OnLeaveWrapper(sender, new PlugEventArgs(e));

                // clear the status bar first
                pman.DoStatus(null);

                // update the model
                pman.DoBuild(ref model, true);
            }
        }

        private void OnSelected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage == page)
            {
                // make sure view is showing correctly a zoom
                Resize();

                // clear the status bar first
                pman.DoStatus(null);

                // update the model
                pman.DoBuild(ref model, false);

                OnEnterWrapper(new PlugEventArgs(e));
            }
        }


        // methods generally overrided only be gear carriers
        protected abstract void OnEnterWrapper(PlugEventArgs e);

        protected abstract void OnLeaveWrapper(object sender, EventArgs e);

        protected abstract void OnUpdateWrapper(PlugEventArgs e);

    }
}
