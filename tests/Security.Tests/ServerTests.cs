/*
 * Runs activation and registration against the two web services, which a shell script starts as a
 * class fixture. HostFixture writes the key package the services use. ServerHandler decides, per
 * test, whether the provider's activation or registration event calls a service, and it records
 * each call's result so a test can assert how many calls were made and how they ended. Components
 * again come in pairs that share one license, so the second validation shows whether the outcome
 * was kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using EasyLicense;
using Xunit;
using Design = EasyLicense.DesignData;

namespace Security.Tests
{
    /// <summary>
    /// The two services in their host (Server/serve.sh), serving a site of the tests' own.
    /// </summary>
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// The site lives under the licensing fixture's temporary folder, so it is deleted along
        /// with it.
        /// </summary>
        public static readonly string Site = Path.Combine(LicensingFixture.Folder, "site");
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public HostFixture()
        {
            // Starting must exit with 0, or fixture construction fails and no test in the class
            // runs. Stopping ignores the exit code.
            Assert.Equal(0, Serve("start"));
        }

        public void Dispose()
        {
            Serve("stop");
        }

        private static int Serve(string command)
        {
            // The script path and the command form a single argument string for sh. SITE and BIN
            // reach the script through its environment, and the call waits until the script exits.
            ProcessStartInfo start = new ProcessStartInfo("sh", Path.Combine(Bin, "Server", "serve.sh") + " " + command) { UseShellExecute = false };
            start.EnvironmentVariables["SITE"] = Site;
            start.EnvironmentVariables["BIN"] = Bin;
            using (Process p = Process.Start(start))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Writes the vendor's package, holding these keys, as both services' package.
        /// </summary>
        public static void Package(params CryptoKeyProvider[] keys)
        {
            List<KeyContainer> containers = new List<KeyContainer>();
            foreach (CryptoKeyProvider key in keys)
                containers.Add(new KeyContainer { cryptoKey = key });
            // The same key list is written to both package files, one for each service.
            foreach (string name in new[] { "ActivationPackage.epkg", "Package.epkg" })
                using (FileStream f = File.Create(Path.Combine(Site, "App_Data", name)))
                    new BinaryFormatter().Serialize(f, containers);
        }
    }

    public class ServerHandler : EventHandlerBase
    {
        /// <summary>
        /// These fields are static because the provider makes its own handler instance. With
        /// CallServer off, both events postpone without contacting a service. Results collects
        /// every service answer until a test clears it.
        /// </summary>
        public static bool CallServer;
        public static readonly List<object> Results = new List<object>();

        public override ActivationResult ActivationEvent(Type type, object instance, EasyLicense.LicenseData curLic, ILicenseRestriction curRestriction, TimeSpan graceLeft, ProcessActivationDelegate processMethod)
        {
            if (!CallServer)
                return ActivationResult.Postpone;
            // The service URL is the generated proxy's default Url. Only Success becomes Activate;
            // any other result postpones.
            ProcessActivationResult result = processMethod(curLic, curRestriction, new EasyLicense.EasyLicenseActivationService.ActivationService().Url);
            Results.Add(result);
            return result == ProcessActivationResult.Success ? ActivationResult.Activate : ActivationResult.Postpone;
        }

        public override RegistrationResult RegistrationEvent(Type type, object instance, EasyLicense.LicenseData curLic, ILicenseRestriction curRestriction, string curSerial, ProcessRegistrationDelegate processMethod)
        {
            if (!CallServer)
                return RegistrationResult.Postpone;
            // Registration is sent with an empty collection of extra values.
            ProcessRegistrationResult result = processMethod(curLic, curRestriction, curSerial,
                new EasyLicense.EasyLicenseRegistrationService.RegistrationService().Url, new NameValueCollection());
            Results.Add(result);
            return result == ProcessRegistrationResult.Success ? RegistrationResult.Register : RegistrationResult.Postpone;
        }
    }

    [Collection("Licensing")]
    public class ServerTests : IClassFixture<HostFixture>
    {
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(ServerHandler))] public class Act1 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(ServerHandler))] public class Act2 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(ServerHandler))] public class ActRefused { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(ServerHandler))] public class Reg1 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(ServerHandler))] public class Reg2 { }

        /// <summary>
        /// Issue has already saved the license once. This saves it again under the same file name
        /// after binding it to the id MachineID.GetMachineID returns.
        /// </summary>
        private static EasyLicense.LicenseData IssueForThisMachine(Type[] components, Design.ILicenseRestriction restriction)
        {
            EasyLicense.LicenseData lic = LicensingFixture.Issue(components, restriction);
            lic.MachineID = new MachineID().GetMachineID();
            LicensingFixture.Save(lic, components[0].Name);
            return lic;
        }

        [Fact]
        public void ActivationSucceedsAndTheComponentThenValidates()
        {
            // The package holds the key that signed the license. With zero grace, Act1 can pass
            // only by activating. Act2 then validates with the server turned off, and only one
            // Success is recorded, so the activation was kept for the shared license.
            HostFixture.Package(LicensingFixture.Key);
            ServerHandler.Results.Clear();
            IssueForThisMachine(new[] { typeof(Act1), typeof(Act2) }, new Design.LicenseRestrictionActivation { GracePeriod = TimeSpan.Zero });

            ServerHandler.CallServer = true;
            Assert.True(LicensingFixture.Validates(typeof(Act1)));
            ServerHandler.CallServer = false;
            Assert.True(LicensingFixture.Validates(typeof(Act2)));
            Assert.Equal(new object[] { ProcessActivationResult.Success }, ServerHandler.Results);
        }

        [Fact]
        public void LicenseFromKeyOutsideThePackageIsRefused()
        {
            // The package holds a newly made key, not the one that signed the license, and the
            // service is expected to answer Failed. With no grace period, the component is
            // refused.
            HostFixture.Package(new CryptoKeyProvider());
            ServerHandler.Results.Clear();
            IssueForThisMachine(new[] { typeof(ActRefused) }, new Design.LicenseRestrictionActivation { GracePeriod = TimeSpan.Zero });

            ServerHandler.CallServer = true;
            Assert.False(LicensingFixture.Validates(typeof(ActRefused)));
            Assert.Equal(new object[] { ProcessActivationResult.Failed }, ServerHandler.Results);
        }

        [Fact]
        public void RegistrationSucceedsAndStaysRegistered()
        {
            // Mandatory registration succeeds once through the service, and Reg2, which shares the
            // license, validates without another call.
            HostFixture.Package(LicensingFixture.Key);
            ServerHandler.Results.Clear();
            LicensingFixture.Issue(new[] { typeof(Reg1), typeof(Reg2) }, new Design.LicenseRestrictionRegistration { IsMandatory = true });

            ServerHandler.CallServer = true;
            Assert.True(LicensingFixture.Validates(typeof(Reg1)));
            ServerHandler.CallServer = false;
            Assert.True(LicensingFixture.Validates(typeof(Reg2)));
            Assert.Equal(new object[] { ProcessRegistrationResult.Success }, ServerHandler.Results);
        }
    }
}
