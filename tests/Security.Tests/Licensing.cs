using System;
using System.Collections.Generic;
using System.IO;
using EasyLicense;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Shared by every test: the provider reads its keys once, and the per-user store is global, so
    /// the tests run one at a time against a store of their own, away from the user's.
    /// </summary>
    public class LicensingFixture
    {
        public static readonly CryptoKeyProvider Key;
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "easylicense-tests-" + Guid.NewGuid());

        static LicensingFixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            using (Stream s = typeof(LicensingFixture).Assembly.GetManifestResourceStream("Security.Tests.TestKey.ekey"))
                Key = CryptoKeyProvider.LoadKeyFile(s);
            Directory.CreateDirectory(Folder);
            EasyLicenseProvider.CustomFolderList.Add(Folder);
        }

        /// <summary>
        /// Signs a design license for one component with the test key into its own file in the
        /// custom folder, and returns the runtime license.
        /// </summary>
        public static EasyLicense.LicenseData Issue(Type component, params EasyLicense.DesignData.ILicenseRestriction[] restrictions)
        {
            EasyLicense.DesignData.LicenseData design = Design(component, restrictions);
            EasyLicense.LicenseData lic = design.ConvertToRuntime(Key.KeyID)[0];
            using (FileStream f = File.Create(Path.Combine(Folder, component.Name + ".elic")))
                EasyLicense.LicenseData.SaveLicFile(f, lic, Key);
            return lic;
        }

        public static EasyLicense.DesignData.LicenseData Design(Type component, params EasyLicense.DesignData.ILicenseRestriction[] restrictions)
        {
            EasyLicense.DesignData.License license = new EasyLicense.DesignData.License();
            license.Components.Add(new EasyLicense.DesignData.LicenseComponent { Components = component.FullName });
            license.Restrictions.Restrictions.AddRange(restrictions);
            EasyLicense.DesignData.LicenseData design = new EasyLicense.DesignData.LicenseData();
            design.Licenses.Add(license);
            return design;
        }
    }

    [CollectionDefinition("Licensing")]
    public class LicensingCollection : ICollectionFixture<LicensingFixture>
    {
    }
}
