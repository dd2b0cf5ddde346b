// Stand-in for the bar and ribbon types (namespaces DevExpress.XtraBars, .Ribbon, .Ribbon.ViewInfo, .Helpers) of the
// commercial WinForms suite that WELROFEN.Objects.Pdf wraps; the suite is not served. Only the members that the control
// calls, written from its calls. The ribbon is drawn plainly: the first page's visible buttons in a row, clickable.
namespace DevExpress.XtraBars {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraBars.Ribbon;
    using DevExpress.XtraEditors.Repository;

    public class BarManager { }

    public class ItemClickEventArgs : EventArgs {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public class BarItem {
        public string Caption { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public Image Glyph { get; set; }
        public bool Enabled { get; set; } = true;
        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal virtual BarItemLink CreateLink(object owner) => new BarItemLink(this, owner);

        internal void PerformClick(BarItemLink link) {
            if (Enabled) ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        }
    }

    public class BarButtonItem : BarItem {
        internal override BarItemLink CreateLink(object owner) => new BarButtonItemLink(this, owner);
    }

    public class BarCheckItem : BarItem {
        public BarCheckItem() { }
        public BarCheckItem(BarManager manager) { }
        /// <summary>
        /// Nothing here ever changes Checked, because a click only raises ItemClick. The suite's
        /// check item toggles its state on click. The manager passed to the second constructor is
        /// also ignored.
        /// </summary>
        public bool Checked { get; set; }
    }

    public class BarEditItem : BarItem {
        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; }
        public object EditValue { get; set; }
    }

    public class RibbonGalleryBarItem : BarItem { }

    public class BarItemLink {
        internal BarItemLink(BarItem item, object owner) { Item = item; LinkedObject = owner; }
        public BarItem Item { get; }
        public string Caption => Item.Caption;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        /// <summary>The collection that holds the link.</summary>
        public object LinkedObject { get; }
    }

    public class BarButtonItemLink : BarItemLink {
        internal BarButtonItemLink(BarButtonItem item, object owner) : base(item, owner) { }
        public new BarButtonItem Item => (BarButtonItem)base.Item;
    }

    public class PopupMenu {
        public RibbonControl Ribbon { get; set; }
        public List<BarItemLink> ItemLinks { get; } = new List<BarItemLink>();
        public event EventHandler Popup;

        public void BeginUpdate() { }
        public void EndUpdate() { }

        public BarItemLink AddItem(BarItem item) {
            BarItemLink link = item.CreateLink(this);
            ItemLinks.Add(link);
            return link;
        }

        public void ShowPopup(Point screenPoint) {
            Popup?.Invoke(this, EventArgs.Empty);
            var menu = new ContextMenuStrip();
            foreach (BarItemLink link in ItemLinks) {
                if (link.BeginGroup) menu.Items.Add(new ToolStripSeparator());
                var entry = new ToolStripMenuItem(link.Caption) { Enabled = link.Item.Enabled, Checked = (link.Item as BarCheckItem)?.Checked == true };
                entry.Click += (sender, e) => link.Item.PerformClick(link);
                menu.Items.Add(entry);
            }
            menu.Show(screenPoint);
        }
    }
}

namespace DevExpress.XtraBars.Ribbon {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraBars.Ribbon.ViewInfo;

    public enum RibbonControlStyle { Default, Office2010 }

    public enum RibbonQuickAccessToolbarLocation { Default, Hidden }

    public enum ShowPageHeadersMode { Default, Show, Hide }

    public class RibbonControl : Control, ISupportInitialize {
        readonly List<(Rectangle Place, BarItemLink Link)> drawn = new List<(Rectangle Place, BarItemLink Link)>();
        bool minimized;

        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public BarManager Manager { get; } = new BarManager();
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public int MaxItemId { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }
        public ShowPageHeadersMode ShowPageHeadersMode { get; set; }
        public event EventHandler MinimizedChanged;

        public bool Minimized {
            get { return minimized; }
            set {
                // This only records the flag and raises MinimizedChanged. Nothing collapses or
                // redraws the control, unlike the suite's ribbon, which shrinks to its page
                // headers when minimized.
                if (minimized == value) return;
                minimized = value;
                MinimizedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>None: the ribbon is drawn plainly.</summary>
        public RibbonViewInfo ViewInfo => null;

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // Nothing calls Invalidate when pages, groups or links change, so new buttons show
            // only after the control repaints for some other reason. The suite's ribbon redraws
            // itself on such changes.
            drawn.Clear();
            if (Pages.Count == 0) return;
            int x = 2;
            foreach (RibbonPageGroup group in Pages[0].Groups.Where(g => g.Visible))
                foreach (BarItemLink link in group.ItemLinks.Where(l => l.Visible)) {
                    // Disabled items are drawn the same as enabled ones, unlike the suite, which
                    // greys them out. Clicking one still does nothing, because PerformClick checks
                    // Enabled.
                    var place = new Rectangle(new Point(x, 2), TextRenderer.MeasureText(link.Caption ?? "", Font) + new Size(8, 4));
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, place);
                    TextRenderer.DrawText(e.Graphics, link.Caption ?? "", Font, place, ForeColor);
                    drawn.Add((place, link));
                    x = place.Right + 4;
                }
        }

        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            foreach (var item in drawn.ToList())
                if (item.Place.Contains(e.Location)) item.Link.Item.PerformClick(item.Link);
        }
    }

    public class RibbonPage {
        public RibbonPage(string text) { Text = text; }
        public string Text { get; set; }
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
    }

    public class RibbonPageGroupEventArgs : EventArgs {
        public RibbonPageGroupEventArgs(RibbonPageGroup pageGroup) { PageGroup = pageGroup; }
        public RibbonPageGroup PageGroup { get; }
    }

    public class RibbonPageGroup {
        public RibbonPageGroup() : this("") { }
        public RibbonPageGroup(string text) {
            Text = text;
            ItemLinks = new RibbonPageGroupItemLinkCollection(this);
        }
        public string Text { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public RibbonPageGroupItemLinkCollection ItemLinks { get; }
        // the plain ribbon draws no caption button, so this is never raised
        public event EventHandler<RibbonPageGroupEventArgs> CaptionButtonClick;
    }

    public class RibbonPageGroupItemLinkCollection : IEnumerable<BarItemLink> {
        readonly List<BarItemLink> links = new List<BarItemLink>();

        internal RibbonPageGroupItemLinkCollection(RibbonPageGroup pageGroup) { PageGroup = pageGroup; }

        public RibbonPageGroup PageGroup { get; }

        public BarItemLink Add(BarItem item) {
            BarItemLink link = item.CreateLink(this);
            links.Add(link);
            return link;
        }

        public void Remove(BarItem item) {
            links.RemoveAll(link => link.Item == item);
        }

        public IEnumerator<BarItemLink> GetEnumerator() => links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraBars.Ribbon.ViewInfo {
    public class RibbonViewInfo {
        /// <summary>
        /// This has no setter and nothing assigns it, so it is always null, as is Groups below. The
        /// suite fills these with layout data.
        /// </summary>
        public RibbonPanelViewInfo Panel { get; }
    }

    public class RibbonPanelViewInfo {
        public RibbonPageGroupViewInfoCollection Groups { get; }
    }

    public class RibbonPageGroupViewInfoCollection { }
}

namespace DevExpress.XtraBars.Helpers {
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.Skins;

    public static class SkinHelper {
        /// <summary>Adds an item for each skin known; clicking one applies it.</summary>
        public static void InitSkinPopupMenu(PopupMenu menu) {
            foreach (string skin in SkinManager.Skins) {
                var item = new BarCheckItem { Caption = skin };
                item.ItemClick += (sender, e) => UserLookAndFeel.Default.SetSkinStyle(skin);
                menu.AddItem(item);
            }
        }

        /// <summary>Clicking the gallery offers the skins known.</summary>
        public static void InitSkinGallery(RibbonGalleryBarItem gallery, bool useDefaultCustomization) {
            // useDefaultCustomization is ignored, and the gallery shows no skins itself. The suite
            // fills the gallery with skin previews, while here each click builds a new popup of
            // skin names at the mouse position.
            gallery.ItemClick += (sender, e) => {
                var menu = new PopupMenu();
                InitSkinPopupMenu(menu);
                menu.ShowPopup(Control.MousePosition);
            };
        }
    }
}
