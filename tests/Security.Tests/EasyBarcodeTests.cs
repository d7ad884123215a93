/*
 * Checks EasyBarcode's licensed class, registration form and label against the licensing library
 * and the stubs. A RegisteredComp built after the store is emptied must come up in trial with the
 * name EasyBarcode and an empty serial. RegForm must enable its register button, and hand back the
 * serial, only for a weak serial made with the fixture key. ReportLabel's properties must set the
 * texts and visibility of the label's controls. The class shares the "Licensing" collection, so
 * xUnit runs it one test at a time alongside the other licensing tests, not in parallel.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using EasyBarcode;
using EasyLicense;
using Xunit;
using Design = EasyLicense.DesignData;

namespace Security.Tests
{
    [Collection("Licensing")]
    public class EasyBarcodeTests
    {
        [Fact]
        public void StartsInTrialWithTheShippedLicense()
        {
            EasyLicenseProvider.EmptyStore();
            RegisteredComp comp = new RegisteredComp();

            Assert.True(comp._trial);
            Assert.Equal("EasyBarcode", comp.License.LicenseData.ApplicationName);
            Assert.Equal("", comp.License.LicenseData.SerialNumber);
        }

        [Fact]
        public void RegFormEnablesRegisterOnlyForAValidSerial()
        {
            Design.License license = new Design.License();
            license.Restrictions.Restrictions.Add(new Design.LicenseRestrictionTimeTrial());
            license.Restrictions.Restrictions.Add(new Design.LicenseRestrictionWeakSerial());
            Design.LicenseData design = new Design.LicenseData();
            design.Licenses.Add(license);
            // ConvertToRuntime gives one runtime block per design license; this design has a
            // single license, so index 0 is the only block.
            EasyLicense.LicenseData lic = design.ConvertToRuntime(LicensingFixture.Key.KeyID)[0];
            // The weak serial is made for this block's AppID with seed 9 and no machine
            // (Guid.Empty).
            string serial = LicensingFixture.Key.GenerateWeakSerial(lic.AppID, Guid.Empty, 9);

            using (RegForm form = new RegForm(lic))
            {
                // Show rather than ShowDialog, so the test keeps control while the form is open.
                form.Show();
                // The string indexer of Controls finds a control by Name among the form's direct
                // children only.
                Control text = form.Controls["textEditSerial"], register = form.Controls["simpleButtonRegister"], invalid = form.Controls["label1"];
                Assert.False(register.Enabled);
                // This has the five-group shape of a weak serial but was not generated, so the
                // button must stay disabled and the error label must show.
                text.Text = "0009-AAAA-BBBB-CCCC-DDDD";
                Assert.False(register.Enabled);
                Assert.True(invalid.Visible);
                Assert.Equal("Invalid Serial Number", invalid.Text);

                text.Text = serial;
                Assert.True(register.Enabled);
                Assert.False(invalid.Visible);
                ((Button)register).PerformClick();
                // The form is modeless, so setting DialogResult leaves it open, and the Cancel
                // button can still be clicked below.
                Assert.Equal(DialogResult.Yes, form.DialogResult);
                Assert.Equal(serial, form.SerialNumber);

                ((Button)form.Controls["simpleButtonCancel"]).PerformClick();
                // Cancel must turn the result to No and clear the serial that Register stored.
                Assert.Equal(DialogResult.No, form.DialogResult);
                Assert.Equal("", form.SerialNumber);
            }
        }

        /// <summary>
        /// Searches the children of the first control of the first band; List.Find gives null when
        /// no name matches, which makes the caller's next member access fail.
        /// </summary>
        private static XRControl Find(ReportLabel report, string name)
        {
            return report.Bands[0].Controls[0].Controls.Find(c => c.Name == name);
        }

        [Fact]
        public void ReportLabelShowsIsbnBarcodeAndPrice()
        {
            using (ReportLabel report = new ReportLabel())
            {
                report.ISBN = "0123456789";
                report.ISBN13 = "9780123456786";
                // Five digits, the length of the UPC five-digit add-on that the price is drawn
                // with.
                report.Price = "51299";

                // The text labels carry an ISBN-10 or ISBN-13 prefix, while the bar code holds the
                // bare 13 digits.
                Assert.Equal("ISBN-10 0123456789", Find(report, "xrLabelISBN").Text);
                Assert.Equal("ISBN-13 9780123456786", Find(report, "xrLabelISBN13").Text);
                Assert.Equal("9780123456786", Find(report, "xrBarCodeISBN").Text);
                Assert.Equal("51299", Find(report, "xrBarCodePrice").Text);
                Assert.True(Find(report, "xrBarCodePrice").Visible);

                // ShowISBN hides only the two text labels, and the bars stay; ShowPrice hides the
                // price add-on.
                report.ShowISBN = false;
                Assert.False(Find(report, "xrLabelISBN").Visible);
                Assert.False(Find(report, "xrLabelISBN13").Visible);
                Assert.True(Find(report, "xrBarCodeISBN").Visible);
                report.ShowPrice = false;
                Assert.False(Find(report, "xrBarCodePrice").Visible);
            }
        }
    }
}
