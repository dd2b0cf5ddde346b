// Stand-in for the editor, utility, look-and-feel and skin types (namespaces DevExpress.XtraEditors.Repository, .Utils,
// .LookAndFeel, .Skins) of the commercial WinForms suite that WELROFEN.Objects.Pdf wraps; the suite is not served.
// Only the members that the control calls, written from its calls. Skins and tooltips are not drawn: their settings are kept.
namespace DevExpress.Utils {
    using System.Drawing;

    public enum DefaultBoolean { Default, True, False }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum ToolTipStyle { Default, Windows7 }

    public class ToolTipController {
        public static ToolTipController DefaultController { get; } = new ToolTipController();
        public ToolTipStyle ToolTipStyle { get; set; }
    }

    public class AppearanceObject {
        public Color BackColor { get; set; }
    }

    public class ToolTipSetupItem {
        public string Text { get; set; } = "";
        public Image Image { get; set; }
    }

    public class SuperToolTipSetupArgs {
        public ToolTipSetupItem Title { get; } = new ToolTipSetupItem();
        public ToolTipSetupItem Contents { get; } = new ToolTipSetupItem();
        public ToolTipSetupItem Footer { get; } = new ToolTipSetupItem();
        public bool ShowFooterSeparator { get; set; }
    }

    public class SuperToolTip {
        public DefaultBoolean AllowHtmlText { get; set; }
        public SuperToolTipSetupArgs Args { get; private set; }
        public void Setup(SuperToolTipSetupArgs args) { Args = args; }
    }
}

namespace DevExpress.XtraEditors.Repository {
    using DevExpress.Utils;

    public class RepositoryItem {
        public string Name { get; set; }
        public bool AutoHeight { get; set; }
        public virtual string GetDisplayText(object editValue) => editValue?.ToString() ?? "";
    }

    public class RepositoryItemTextEdit : RepositoryItem { }

    public class RepositoryItemCheckEdit : RepositoryItem {
        public string Caption { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public bool AllowGrayed { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
}

namespace DevExpress.LookAndFeel {
    using DevExpress.Skins;

    public class UserLookAndFeel {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public string ActiveSkinName { get; private set; } = "";

        public void SetSkinStyle(string skinName) {
            ActiveSkinName = skinName;
            if (!SkinManager.Skins.Contains(skinName)) SkinManager.Skins.Add(skinName);
        }
    }
}

namespace DevExpress.Skins {
    using System.Collections.Generic;

    public static class SkinManager {
        /// <summary>The skins asked for so far, which the skin menus offer.</summary>
        internal static readonly List<string> Skins = new List<string>();
        public static bool AllowFormSkins { get; private set; }
        public static void EnableFormSkins() { AllowFormSkins = true; }
        public static void DisableFormSkins() { AllowFormSkins = false; }
    }
}
