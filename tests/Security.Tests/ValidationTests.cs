/*
 * Covers how the provider finds and checks a license file: the folders it probes, the key that
 * must have signed the file, component matching, the refusal messages and caching of a validated
 * type.
 */
using System;
using System.ComponentModel;
using System.IO;
using EasyLicense;
using Xunit;
using Design = EasyLicense.DesignData;

namespace Security.Tests
{
    [Collection("Licensing")]
    public class ValidationTests
    {
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Plain { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Unlicensed { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Refused { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class ForeignKey { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class InSharedFolder { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class InAssemblyFolder { }

        [Fact]
        public void ValidatesComponentWithItsLicenseAndCachesIt()
        {
            EasyLicense.LicenseData issued = LicensingFixture.Issue(typeof(Plain), new Design.LicenseRestrictionDesignRuntime());
            RuntimeLicense lic;
            // Another reader holds the file open for reading only: the probe must ask for read access alone.
            using (new FileStream(Path.Combine(LicensingFixture.Folder, "Plain.elic"), FileMode.Open, FileAccess.Read, FileShare.Read))
                lic = (RuntimeLicense)LicenseManager.Validate(typeof(Plain), new Plain());

            // The RuntimeLicense carries the license's AppID as its key, along with the license's
            // component list.
            Assert.Equal(issued.AppID.ToString(), lic.LicenseKey);
            Assert.Equal(typeof(Plain).FullName, lic.LicenseData.Components[0]);
            // After the file is deleted, validating Plain again returns the very same object, so a
            // validated type is cached and its file is not read again.
            File.Delete(Path.Combine(LicensingFixture.Folder, "Plain.elic"));
            Assert.Same(lic, LicenseManager.Validate(typeof(Plain), new Plain()));
        }

        [Fact]
        public void ComponentWithoutLicenseOrWithFailingOneIsRefused()
        {
            // The two messages separate two cases: no license found for the type, and licenses
            // found that all fail their restrictions.
            LicenseException none = Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(Unlicensed), null));
            Assert.Equal("No licenses found!", none.Message);

            LicensingFixture.Issue(typeof(Refused), new Design.LicenseRestrictionDesignRuntime { AllowRuntime = false });
            LicenseException invalid = Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(Refused), null));
            Assert.Equal("No valid licenses found for type", invalid.Message);
        }

        [Fact]
        public void LicenseSignedByUnknownKeyIsNotFound()
        {
            // The license is re-signed with a new key and its CryptoID is pointed at that key. The
            // test expects a file signed by a key the provider has not loaded to count as no
            // license.
            CryptoKeyProvider other = new CryptoKeyProvider();
            EasyLicense.LicenseData lic = LicensingFixture.Issue(typeof(ForeignKey));
            lic.CryptoID = other.KeyID;
            using (FileStream f = File.Create(Path.Combine(LicensingFixture.Folder, "ForeignKey.elic")))
                EasyLicense.LicenseData.SaveLicFile(f, lic, other);

            Assert.False(LicensingFixture.Validates(typeof(ForeignKey)));
        }

        [Fact]
        public void PreValidateMatchesWildcardOrFullName()
        {
            // An empty component list matches any type. Once names are listed, only an exact full
            // name matches, and "*" matches every type.
            EasyLicense.LicenseData lic = new EasyLicense.LicenseData();
            Assert.True(lic.PreValidate(typeof(Plain)));
            lic.Components.Add("Other.Type");
            Assert.False(lic.PreValidate(typeof(Plain)));
            lic.Components.Add(typeof(Plain).FullName);
            Assert.True(lic.PreValidate(typeof(Plain)));
            Assert.True(new EasyLicense.LicenseData { Components = { "*" } }.PreValidate(typeof(Unlicensed)));
        }

        [Fact]
        public void SharedFolderAndAssemblyFolderAreProbed()
        {
            // Copies go to a shared folder under CommonProgramFiles and to the folder holding this
            // test assembly, and the originals are removed, so only those folders can supply the
            // licenses. The shared copy has an extra ".test" in its name, which the probe is still
            // expected to find.
            string shared = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\EasyLicense";
            Directory.CreateDirectory(shared);
            string own = Path.GetDirectoryName(typeof(ValidationTests).Assembly.Location);
            string[] moved = { Path.Combine(shared, "InSharedFolder.test.elic"), Path.Combine(own, "InAssemblyFolder.elic") };
            LicensingFixture.Issue(typeof(InSharedFolder));
            LicensingFixture.Issue(typeof(InAssemblyFolder));
            File.Copy(Path.Combine(LicensingFixture.Folder, "InSharedFolder.elic"), moved[0], true);
            File.Copy(Path.Combine(LicensingFixture.Folder, "InAssemblyFolder.elic"), moved[1], true);
            File.Delete(Path.Combine(LicensingFixture.Folder, "InSharedFolder.elic"));
            File.Delete(Path.Combine(LicensingFixture.Folder, "InAssemblyFolder.elic"));
            try
            {
                Assert.True(LicensingFixture.Validates(typeof(InSharedFolder)));
                // The assembly-folder copy is held open for reading while it is validated, as in
                // the first test.
                using (new FileStream(moved[1], FileMode.Open, FileAccess.Read, FileShare.Read))
                    Assert.True(LicensingFixture.Validates(typeof(InAssemblyFolder)));
            }
            finally
            {
                // These copies sit outside the fixture's temporary folder, so they are removed
                // here whether the asserts pass or fail.
                File.Delete(moved[0]);
                File.Delete(moved[1]);
            }
        }
    }
}
