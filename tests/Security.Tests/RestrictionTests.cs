/*
 * Checks each restriction type by issuing a signed license for a throwaway component class and
 * asking LicenseManager whether that class validates. Every check uses its own nested class
 * because a type that validated once is answered from cache (see ValidationTests), so reusing a
 * type would hide the second outcome. Where a test needs state kept between validations, such as a
 * trial start, a stored serial, an instance slot or a registration answer, two or more classes
 * share one license, and thus one AppID, through the array form of LicensingFixture.Issue. Tests
 * that use Handler call Handler.Reset first, since its counters and answers are static and outlive
 * each test.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Threading;
using EasyLicense;
using Xunit;
using Design = EasyLicense.DesignData;

namespace Security.Tests
{
    [Collection("Licensing")]
    public class RestrictionTests
    {
        /// <summary>
        /// These classes carry only the provider attribute, so LicenseManager sends their
        /// validation to EasyLicenseProvider. Their names become the license file name and the
        /// component entry.
        /// </summary>
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Logic1 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Logic2 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine1 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine2 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine3 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine4 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine5 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine6 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine7 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Machine8 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Assembly1 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Assembly2 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Assembly3 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Assembly4 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Time1 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Time2 { }
        /// <summary>
        /// Naming Handler here lets the provider raise trial, serial, custom and registration
        /// events, whose answers the tests set through Handler's static fields.
        /// </summary>
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Trial1 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Trial2 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Instance1 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Instance2 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Grace1 { }
        [LicenseProvider(typeof(EasyLicenseProvider))] public class Grace2 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Serial1 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Serial2 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Serial3 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Weak1 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Weak2 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Weak3 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Event1 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Event2 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Event3 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg1 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg2 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg3 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg4 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg5 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg6 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg7 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg8 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg9 { }
        [LicenseProvider(typeof(EasyLicenseProvider)), EventHandler(typeof(Handler))] public class Reg10 { }

        /// <summary>
        /// Builds a logical node that combines the given restrictions by op. The node is itself a
        /// restriction, so calls nest, as in Or(deny, And(allow, allow)).
        /// </summary>
        private static Design.LicenseRestrictionLogical Logical(LogicalOp op, params Design.ILicenseRestriction[] restrictions)
        {
            Design.LicenseRestrictionLogical logical = new Design.LicenseRestrictionLogical { LogicalOp = op };
            logical.Restrictions.AddRange(restrictions);
            return logical;
        }

        [Fact]
        public void LogicalAndNeedsAllOrNeedsOne()
        {
            // A default design/runtime restriction allows runtime, and one with AllowRuntime false
            // refuses it. And fails as soon as one child refuses, while Or passes when any child
            // passes, here through a nested And of two allowing children.
            var allow = new Design.LicenseRestrictionDesignRuntime();
            var deny = new Design.LicenseRestrictionDesignRuntime { AllowRuntime = false };
            Assert.False(LicensingFixture.Passes(typeof(Logic1), Logical(LogicalOp.And, allow, deny)));
            Assert.True(LicensingFixture.Passes(typeof(Logic2), Logical(LogicalOp.Or, deny, Logical(LogicalOp.And, allow, allow))));
        }

        [Fact]
        public void MachineRestrictionsMatchThisMachine()
        {
            // Each machine restriction is issued twice: once with this machine's real value,
            // expected to pass, and once with a changed or made-up value, expected to fail.
            string host = IPGlobalProperties.GetIPGlobalProperties().HostName;
            // The MAC address comes from the last interface in the list, in the form
            // PhysicalAddress.ToString gives, which is hex digits with no separators.
            string mac = NetworkInterface.GetAllNetworkInterfaces()[NetworkInterface.GetAllNetworkInterfaces().Length - 1].GetPhysicalAddress().ToString();
            Assert.True(LicensingFixture.Passes(typeof(Machine1), new Design.LicenseRestrictionHostName { HostName = host }));
            // Appending a letter to the real host or domain name gives a value that can't match,
            // whatever the real name is.
            Assert.False(LicensingFixture.Passes(typeof(Machine2), new Design.LicenseRestrictionHostName { HostName = host + "x" }));
            Assert.True(LicensingFixture.Passes(typeof(Machine3), new Design.LicenseRestrictionMACAddress { MacAddress = mac }));
            Assert.False(LicensingFixture.Passes(typeof(Machine4), new Design.LicenseRestrictionMACAddress { MacAddress = "0A0B0C0D0E0F" }));
            // The loopback address is expected to count as one of this machine's addresses.
            Assert.True(LicensingFixture.Passes(typeof(Machine5), new Design.LicenseRestrictionIPAddress { IPAddress = "127.0.0.1" }));
            Assert.False(LicensingFixture.Passes(typeof(Machine6), new Design.LicenseRestrictionIPAddress { IPAddress = "203.0.113.77" }));
            string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            Assert.True(LicensingFixture.Passes(typeof(Machine7), new Design.LicenseRestrictionDomain { Domain = domain }));
            Assert.False(LicensingFixture.Passes(typeof(Machine8), new Design.LicenseRestrictionDomain { Domain = domain + "x" }));
        }

        [Fact]
        public void AssemblyRestrictionsMatchTheComponentsAssembly()
        {
            // The assembly name is matched against the full name of the component's own assembly,
            // so the provider's assembly, real but different, is refused. The test expects the
            // test assembly's version to lie inside the first range and outside the second.
            string name = typeof(Assembly1).Assembly.FullName;
            Assert.True(LicensingFixture.Passes(typeof(Assembly1), new Design.LicenseRestrictionAssemblyName { AssemblyName = name }));
            Assert.False(LicensingFixture.Passes(typeof(Assembly2), new Design.LicenseRestrictionAssemblyName { AssemblyName = typeof(EasyLicenseProvider).Assembly.FullName }));
            Assert.True(LicensingFixture.Passes(typeof(Assembly3), new Design.LicenseRestrictionVersion { MinVersion = "1.0", MaxVersion = "1.0.0.1" }));
            Assert.False(LicensingFixture.Passes(typeof(Assembly4), new Design.LicenseRestrictionVersion { MinVersion = "0.1", MaxVersion = "1.0" }));
        }

        [Fact]
        public void TimeExpireRefusesAfterItsDate()
        {
            // ExpiresOn is a string in the current culture's DateTime.ToString format. One day on
            // either side of now keeps the check clear of small clock differences.
            Assert.True(LicensingFixture.Passes(typeof(Time1), new Design.LicenseRestrictionTimeExpire { ExpiresOn = DateTime.Now.AddDays(1).ToString() }));
            Assert.False(LicensingFixture.Passes(typeof(Time2), new Design.LicenseRestrictionTimeExpire { ExpiresOn = DateTime.Now.AddDays(-1).ToString() }));
        }

        [Fact]
        public void TrialKeepsItsStartAndEnds()
        {
            // Trial1 and Trial2 share one license with a one-second trial. The first validation is
            // expected to start the trial and report it valid through TrialLicenseEvent, and since
            // TrialValid is null after Reset, that assert also proves the event was raised. After
            // 1.5 seconds, Trial2 is validated for the first time but finds the trial that already
            // started, now expired, instead of starting a new one.
            Handler.Reset();
            Type[] both = { typeof(Trial1), typeof(Trial2) };
            LicensingFixture.Issue(both, new Design.LicenseRestrictionTimeTrial { TrialTime = TimeSpan.FromSeconds(1) });
            Assert.True(LicensingFixture.Validates(typeof(Trial1)));
            Assert.True(Handler.TrialValid);
            Thread.Sleep(1500);
            Assert.False(LicensingFixture.Validates(typeof(Trial2)));
            Assert.False(Handler.TrialValid);
        }

        [Fact]
        public void ApplicationInstanceCountsSlots()
        {
            // One restriction object with a single slot goes into two separately issued licenses.
            // The first validation is expected to take the slot, so the second is refused.
            Design.LicenseRestrictionApplicationInstance instance = new Design.LicenseRestrictionApplicationInstance { InstanceCount = 1 };
            Assert.True(LicensingFixture.Passes(typeof(Instance1), instance));
            Assert.False(LicensingFixture.Passes(typeof(Instance2), instance));
        }

        [Fact]
        public void ActivationGracePeriodWithoutServer()
        {
            // Neither class names a handler. The test expects the default grace period to let an
            // unactivated component run, while a zero grace period refuses it.
            Assert.True(LicensingFixture.Passes(typeof(Grace1), new Design.LicenseRestrictionActivation()));
            Assert.False(LicensingFixture.Passes(typeof(Grace2), new Design.LicenseRestrictionActivation { GracePeriod = TimeSpan.Zero }));
        }

        [Fact]
        public void StrongSerialFromLicenseOrStore()
        {
            // Serial1 and Serial2 share a license that needs a serial. With no serial in the
            // license and Handler answering with an empty string, Serial1 is refused after one
            // ValidSerialNotFound call. The serial is then set on the returned LicenseData without
            // saving the file again, and Serial2, under the same AppID, is expected to pass.
            Handler.Reset();
            EasyLicense.LicenseData lic = LicensingFixture.Issue(new[] { typeof(Serial1), typeof(Serial2) }, new Design.LicenseRestrictionSerial());
            Assert.False(LicensingFixture.Validates(typeof(Serial1)));
            Assert.Equal(1, Handler.SerialNotFound);
            lic.SerialNumber = LicensingFixture.Key.GenerateSerial(lic.AppID, Guid.Empty, 5);
            Assert.True(LicensingFixture.Validates(typeof(Serial2)));

            // For Serial3 the serial goes into LicenseSerial and the file is saved again.
            // SerialFound then reaches 2: one for Serial2 and one for Serial3.
            lic = LicensingFixture.Issue(typeof(Serial3), new Design.LicenseRestrictionSerial());
            lic.LicenseSerial = LicensingFixture.Key.GenerateSerial(lic.AppID, Guid.Empty, 6);
            LicensingFixture.Save(lic, "Serial3");
            Assert.True(LicensingFixture.Validates(typeof(Serial3)));
            Assert.Equal(2, Handler.SerialFound);
        }

        [Fact]
        public void WeakSerialFromHandlerIsStoredAndCheckedAgain()
        {
            // Weak1, Weak2 and Weak3 share one weak-serial license. A hand-written serial given by
            // the handler is refused, and ValidSerialFound is not called.
            Handler.Reset();
            Type[] all = { typeof(Weak1), typeof(Weak2), typeof(Weak3) };
            EasyLicense.LicenseData lic = LicensingFixture.Issue(all, new Design.LicenseRestrictionWeakSerial());
            Handler.SerialToGive = "0001-AAAA-AAAA-AAAA-AAAA";
            Assert.False(LicensingFixture.Validates(typeof(Weak1)));
            Assert.Equal(0, Handler.SerialFound);

            // A weak serial that the key generates for this AppID is accepted. ValidSerialNotFound
            // has now run once per class, twice in all, and ValidSerialFound once.
            Handler.SerialToGive = LicensingFixture.Key.GenerateWeakSerial(lic.AppID, Guid.Empty, 3);
            Assert.True(LicensingFixture.Validates(typeof(Weak2)));
            Assert.Equal(1, Handler.SerialFound);
            Assert.Equal(2, Handler.SerialNotFound);

            // With the handler giving nothing, Weak3 still validates and ValidSerialNotFound stays
            // at 2, so the accepted serial was kept and found again. That find calls
            // ValidSerialFound, which brings it to 2.
            Handler.SerialToGive = "";
            Assert.True(LicensingFixture.Validates(typeof(Weak3)));
            Assert.Equal(2, Handler.SerialFound);
            Assert.Equal(2, Handler.SerialNotFound);
        }

        [Fact]
        public void CustomEventDecidesUntilItDisablesItself()
        {
            // Event1: the handler answers false and leaves the event enabled, so the license is
            // refused. Event2: the handler answers true and disables the event. Event3 validates
            // even though the handler would now answer false, and the event count stays at 2, so a
            // disabled event is no longer raised and no longer blocks the license.
            Handler.Reset();
            Type[] all = { typeof(Event1), typeof(Event2), typeof(Event3) };
            LicensingFixture.Issue(all, new Design.LicenseRestrictionEvent { EventID = "ev-" + Guid.NewGuid() });
            Assert.False(LicensingFixture.Validates(typeof(Event1)));
            Handler.EventResult = true;
            Handler.EventEnabled = false;
            Assert.True(LicensingFixture.Validates(typeof(Event2)));
            Handler.EventResult = false;
            Assert.True(LicensingFixture.Validates(typeof(Event3)));
            Assert.Equal(2, Handler.Events);
        }

        [Fact]
        public void RegisterRestartsAndStaysRegistered()
        {
            // Reg1 and Reg2 share a license with mandatory registration. The handler answers
            // Register for Reg1. For Reg2 it would answer Postpone, which mandatory registration
            // refuses, yet Reg2 passes with only one handler call, so the registration is kept for
            // the AppID.
            Handler.Reset();
            Handler.Registration = EventHandlerBase.RegistrationResult.Register;
            LicensingFixture.Issue(new[] { typeof(Reg1), typeof(Reg2) }, new Design.LicenseRestrictionRegistration { IsMandatory = true });
            Assert.True(LicensingFixture.Validates(typeof(Reg1)));
            Handler.Registration = EventHandlerBase.RegistrationResult.Postpone;
            Assert.True(LicensingFixture.Validates(typeof(Reg2)));
            Assert.Equal(1, Handler.Registrations);
        }

        [Fact]
        public void MandatoryRegistrationRefusesPostponeAndDoNotRegister()
        {
            // After Reset the handler answers Postpone. With mandatory registration, neither
            // Postpone nor DoNotRegister lets the component validate, and each class has its own
            // license.
            Handler.Reset();
            Assert.False(LicensingFixture.Passes(typeof(Reg3), new Design.LicenseRestrictionRegistration { IsMandatory = true }));
            Handler.Registration = EventHandlerBase.RegistrationResult.DoNotRegister;
            Assert.False(LicensingFixture.Passes(typeof(Reg4), new Design.LicenseRestrictionRegistration { IsMandatory = true }));
        }

        [Fact]
        public void PostponedRegistrationAsksAgainAfterTheIgnorePeriod()
        {
            // Without IsMandatory, postponing still lets the component run. With the default
            // ignore period, Reg6 validates inside the period that began when Reg5 postponed, so
            // the handler is asked once. With a zero period, Reg7 and Reg8 are both asked, which
            // brings the count to 3. The 20 ms sleep makes sure time has passed since the
            // postponement.
            Handler.Reset();
            LicensingFixture.Issue(new[] { typeof(Reg5), typeof(Reg6) }, new Design.LicenseRestrictionRegistration());
            Assert.True(LicensingFixture.Validates(typeof(Reg5)));
            Assert.True(LicensingFixture.Validates(typeof(Reg6)));
            Assert.Equal(1, Handler.Registrations);

            LicensingFixture.Issue(new[] { typeof(Reg7), typeof(Reg8) }, new Design.LicenseRestrictionRegistration { IgnorePeriod = TimeSpan.Zero });
            Assert.True(LicensingFixture.Validates(typeof(Reg7)));
            Thread.Sleep(20);
            Assert.True(LicensingFixture.Validates(typeof(Reg8)));
            Assert.Equal(3, Handler.Registrations);
        }

        [Fact]
        public void DeclinedRegistrationIsNotAskedAgain()
        {
            // DoNotRegister with a zero ignore period: both classes validate, but only Reg9 asks.
            // A refusal is therefore remembered, while a postponement with the same period is
            // asked again.
            Handler.Reset();
            Handler.Registration = EventHandlerBase.RegistrationResult.DoNotRegister;
            LicensingFixture.Issue(new[] { typeof(Reg9), typeof(Reg10) }, new Design.LicenseRestrictionRegistration { IgnorePeriod = TimeSpan.Zero });
            Assert.True(LicensingFixture.Validates(typeof(Reg9)));
            Assert.True(LicensingFixture.Validates(typeof(Reg10)));
            Assert.Equal(1, Handler.Registrations);
        }
    }
}
