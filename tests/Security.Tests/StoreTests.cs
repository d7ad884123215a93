/*
 * Exercises the per-user store kept by EasyLicenseProvider: values keyed by application id and a
 * numeric id, and a license placed there in place of a file in a folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using EasyLicense;
using Xunit;

namespace Security.Tests
{
    [Collection("Licensing")]
    public class StoreTests
    {
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Stored { }

        [Fact]
        public void ValuesAreSavedLoadedAndDeletedPerApplicationAndId()
        {
            // Values are kept per application and id pair. The same id under another application
            // stays separate, an id never saved reads as null, deleting one pair leaves the
            // others, and EmptyStore clears every application.
            Guid app = Guid.NewGuid(), other = Guid.NewGuid();
            EasyLicenseProvider.SaveToStore(app, 5, "five");
            EasyLicenseProvider.SaveToStore(app, 6, "six");
            EasyLicenseProvider.SaveToStore(other, 5, "other");

            Assert.Equal("five", EasyLicenseProvider.LoadFromStore(app, 5));
            Assert.Equal("other", EasyLicenseProvider.LoadFromStore(other, 5));
            Assert.Null(EasyLicenseProvider.LoadFromStore(app, 7));
            EasyLicenseProvider.DeleteFromStore(app, 5);
            Assert.Null(EasyLicenseProvider.LoadFromStore(app, 5));
            Assert.Equal("six", EasyLicenseProvider.LoadFromStore(app, 6));
            EasyLicenseProvider.EmptyStore();
            Assert.Null(EasyLicenseProvider.LoadFromStore(app, 6));
            Assert.Null(EasyLicenseProvider.LoadFromStore(other, 5));
        }

        [Fact]
        public void LicenseSavedToStoreIsFoundByTheStoreProbe()
        {
            // The license file is read back and then deleted, so the copy in the store is the only
            // one the provider can find.
            LicensingFixture.Issue(typeof(Stored));
            string file = Path.Combine(LicensingFixture.Folder, "Stored.elic");
            EasyLicense.LicenseData loaded;
            using (FileStream f = File.OpenRead(file))
                loaded = LicenseFileTests.ReadAll(f, LicensingFixture.Key)[0];
            File.Delete(file);

            EasyLicenseProvider.SaveLicenseToStore(loaded);

            Assert.True(LicensingFixture.Validates(typeof(Stored)));
        }
    }
}
