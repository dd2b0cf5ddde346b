namespace WELROFEN.Objects.Pdf {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>Colour and focus helpers for a UserControl hosted as an ActiveX control.</summary>
    public static class ActiveXControlHelpers {
        public static int GetOleColorFromColor(Color color) {
            return ColorTranslator.ToOle(color);
        }

        public static Color GetColorFromOleColor(int oleColor) {
            return ColorTranslator.FromOle(oleColor);
        }

        /// <summary>Hooks the handler to the LostFocus event of a control and of every control in it.</summary>
        public static void WireUpHandlers(Control control, EventHandler handler) {
            control.LostFocus += handler;
            foreach (Control child in control.Controls) WireUpHandlers(child, handler);
        }

        /// <summary>Validates a control that lost the focus while none of its children holds it.</summary>
        public static void HandleFocus(ContainerControl control) {
            if (!control.ContainsFocus) control.Validate();
        }
    }
}
