namespace WELROFEN.Objects.Pdf {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    /// <summary>
    /// Marks a COM-visible UserControl as an ActiveX control, so that hosts such as APL+Win list and create it.
    /// Called by regasm through the control's ComRegisterFunction and ComUnregisterFunction.
    /// </summary>
    public static class ComRegistration {
        static readonly string[] controlKeys = { "Control", "MiscStatus", "TypeLib", "Version" };

        public static void RegisterControl(Type t) {
            using (RegistryKey clsid = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + t.GUID.ToString("B"))) {
                clsid.CreateSubKey("Control").Close();
                // OLEMISC: SETCLIENTSITEFIRST, ACTIVATEWHENVISIBLE, INSIDEOUT, RECOMPOSEONRESIZE
                using (RegistryKey miscStatus = clsid.CreateSubKey("MiscStatus"))
                    miscStatus.SetValue("", "131457");
                using (RegistryKey typeLib = clsid.CreateSubKey("TypeLib"))
                    typeLib.SetValue("", Marshal.GetTypeLibGuidForAssembly(t.Assembly).ToString("B"));
                Version version = t.Assembly.GetName().Version;
                using (RegistryKey versionKey = clsid.CreateSubKey("Version"))
                    versionKey.SetValue("", version.Major + "." + version.Minor);
            }
        }

        public static void UnregisterControl(Type t) {
            using (RegistryKey clsid = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + t.GUID.ToString("B"), true)) {
                if (clsid == null) return;
                foreach (string name in controlKeys) clsid.DeleteSubKeyTree(name, false);
            }
        }
    }
}
