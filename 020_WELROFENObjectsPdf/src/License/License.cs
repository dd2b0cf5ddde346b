namespace WELROFEN.License {
    using System;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// The licence check of a WELROFEN product. The rules of a genuine licence key are not in this code, so no key is
    /// taken as genuine: IsValid refuses, as it does for a copy without a key, whatever was set before it.
    /// </summary>
    public class License {
        public string FirstCopyrightYear { get; set; }
        public bool LicenseTested { get; set; }
        public bool LicenseValidated { get; set; }
        public string MessageBoxCaption { get; set; }
        public bool DesignMode { get; set; }
        public string DependentProduct { get; set; }
        public string DependentProductURL { get; set; }
        public string DependentProductInfo { get; set; }
        public string Product { get; set; }

        /// <summary>Tests the licence anew and records the result in LicenseTested and LicenseValidated.</summary>
        public bool IsValid() {
            LicenseTested = true;
            LicenseValidated = false;
            return LicenseValidated;
        }

        /// <summary>Shows the product, its version and copyright, the licence's state and the product it depends on.</summary>
        public void About() {
            string years = FirstCopyrightYear == DateTime.Now.Year.ToString() ? FirstCopyrightYear : FirstCopyrightYear + "-" + DateTime.Now.Year;
            string text = Product + " v" + Assembly.GetExecutingAssembly().GetName().Version + "\r\nCopyright © " + years + " WELROFEN"
                        + "\r\n\r\nLicence: " + (IsValid() ? "valid" : "not valid");
            if (!string.IsNullOrEmpty(DependentProduct))
                text += "\r\n\r\nRequires: " + DependentProduct + " " + DependentProductInfo + "\r\n" + DependentProductURL;
            MessageBox.Show(text, MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
