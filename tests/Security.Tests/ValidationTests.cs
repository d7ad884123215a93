using System.ComponentModel;
using EasyLicense;
using Xunit;

namespace Security.Tests
{
    [Collection("Licensing")]
    public class ValidationTests
    {
        [LicenseProvider(typeof(EasyLicenseProvider))]
        public class Plain { }

        [Fact]
        public void ValidatesComponentWithItsLicense()
        {
            LicensingFixture.Issue(typeof(Plain), new EasyLicense.DesignData.LicenseRestrictionDesignRuntime());
            RuntimeLicense lic = (RuntimeLicense)LicenseManager.Validate(typeof(Plain), new Plain());
            Assert.Equal(typeof(Plain).FullName, lic.LicenseData.Components[0]);
        }
    }
}
