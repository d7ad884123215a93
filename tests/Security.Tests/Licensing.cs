using System;
using System.ComponentModel;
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
    public class LicensingFixture : IDisposable
    {
        public static readonly CryptoKeyProvider Key;
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "easylicense-tests-" + Guid.NewGuid());

        static LicensingFixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            // EasyBarcode's key is read only if its assembly is loaded before the first validation
            typeof(EasyBarcode.RegisteredComp).Assembly.GetName();
            using (Stream s = typeof(LicensingFixture).Assembly.GetManifestResourceStream("Security.Tests.TestKey.ekey"))
                Key = CryptoKeyProvider.LoadKeyFile(s);
            Directory.CreateDirectory(Folder);
            EasyLicenseProvider.CustomFolderList.Add(Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Signs a design license for the components with the test key into its own file in the
        /// custom folder, and returns the runtime license. Components of one license share its AppID.
        /// </summary>
        public static EasyLicense.LicenseData Issue(Type[] components, params EasyLicense.DesignData.ILicenseRestriction[] restrictions)
        {
            EasyLicense.DesignData.License license = new EasyLicense.DesignData.License();
            foreach (Type component in components)
                license.Components.Add(new EasyLicense.DesignData.LicenseComponent { Components = component.FullName });
            license.Restrictions.Restrictions.AddRange(restrictions);
            EasyLicense.DesignData.LicenseData design = new EasyLicense.DesignData.LicenseData();
            design.Licenses.Add(license);
            EasyLicense.LicenseData lic = design.ConvertToRuntime(Key.KeyID)[0];
            Save(lic, components[0].Name);
            return lic;
        }

        public static void Save(EasyLicense.LicenseData lic, string name)
        {
            using (FileStream f = File.Create(Path.Combine(Folder, name + ".elic")))
                EasyLicense.LicenseData.SaveLicFile(f, lic, Key);
        }

        public static EasyLicense.LicenseData Issue(Type component, params EasyLicense.DesignData.ILicenseRestriction[] restrictions)
        {
            return Issue(new Type[] { component }, restrictions);
        }

        /// <summary>
        /// Whether the component validates through LicenseManager as the program validates it.
        /// </summary>
        public static bool Validates(Type component)
        {
            try
            {
                return LicenseManager.Validate(component, null) != null;
            }
            catch (LicenseException)
            {
                return false;
            }
        }

        public static bool Passes(Type component, params EasyLicense.DesignData.ILicenseRestriction[] restrictions)
        {
            Issue(component, restrictions);
            return Validates(component);
        }
    }

    /// <summary>
    /// The components' event handler; the provider makes a new one on every call, so what it
    /// answers and what it saw are static.
    /// </summary>
    public class Handler : EventHandlerBase
    {
        public static string SerialToGive = "";
        public static int SerialFound, SerialNotFound, Registrations, Events;
        public static RegistrationResult Registration = RegistrationResult.Postpone;
        public static bool EventResult, EventEnabled = true;
        public static bool? TrialValid;

        public static void Reset()
        {
            SerialToGive = "";
            SerialFound = SerialNotFound = Registrations = Events = 0;
            Registration = RegistrationResult.Postpone;
            EventResult = false;
            EventEnabled = true;
            TrialValid = null;
        }

        public override void ValidSerialFound(Type type, object instance, EasyLicense.LicenseData curLic, ILicenseRestriction curRestriction)
        {
            SerialFound++;
        }

        public override string ValidSerialNotFound(Type type, object instance, EasyLicense.LicenseData curLic, ILicenseRestriction curRestriction)
        {
            SerialNotFound++;
            return SerialToGive;
        }

        public override RegistrationResult RegistrationEvent(Type type, object instance, EasyLicense.LicenseData curLic, ILicenseRestriction curRestriction, string curSerial, ProcessRegistrationDelegate processMethod)
        {
            Registrations++;
            return Registration;
        }

        public override bool CustomEvent(Type type, object instance, EasyLicense.LicenseData curLic, ILicenseRestriction curRestriction, string EventID, out bool bEnabled)
        {
            Events++;
            bEnabled = EventEnabled;
            return EventResult;
        }

        public override bool TrialLicenseEvent(Type type, object instance, EasyLicense.LicenseData curLic, ILicenseRestriction curRestriction, bool bTrialValid, TimeSpan TrialLeft)
        {
            TrialValid = bTrialValid;
            return false;
        }
    }

    [CollectionDefinition("Licensing")]
    public class LicensingCollection : ICollectionFixture<LicensingFixture>
    {
    }
}
