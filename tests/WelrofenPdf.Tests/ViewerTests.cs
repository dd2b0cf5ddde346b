using System;
using WELROFEN.Objects.Pdf;
using Xunit;

public class ViewerTests {
    // The host's first call: every job (load, page, search, zoom, print) begins with creating the control,
    // and without a licence key that is refused.
    [Fact]
    public void Creating_the_control_without_a_licence_key_is_refused() {
        var refusal = Assert.Throws<Exception>(() => new Viewer());
        Assert.Equal("The product license is not valid!", refusal.Message);
    }

    [Fact]
    public void Licence_flags_set_before_the_check_do_not_pass_it() {
        var license = new WELROFEN.License.License { Product = "WELROFEN.Objects.Pdf", LicenseTested = true, LicenseValidated = true };
        Assert.False(license.IsValid());
        Assert.False(license.LicenseValidated);
    }
}
