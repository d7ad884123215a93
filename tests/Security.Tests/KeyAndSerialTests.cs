/*
 * Exercises CryptoKeyProvider signing and serials. A public version saved to a key file and loaded
 * back must verify what the full key signed, reject altered data, and hold no private part. Strong
 * and weak serials must pass only for the application, key and seed they were made with, and weak
 * serial seeds must stay inside their design range. Every test except the first uses the shared
 * fixture key, not a fresh one.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using EasyLicense;
using Xunit;

namespace Security.Tests
{
    [Collection("Licensing")]
    public class KeyAndSerialTests
    {
        private static readonly CryptoKeyProvider Key = LicensingFixture.Key;

        [Fact]
        public void PublicVersionFromKeyFileValidatesWhatTheFullKeySigned()
        {
            CryptoKeyProvider full = new CryptoKeyProvider();
            MemoryStream ms = new MemoryStream();
            full.MakePublicVersion().SaveKeyFile(ms);
            ms.Position = 0;
            CryptoKeyProvider pub = CryptoKeyProvider.LoadKeyFile(ms);
            byte[] data = { 1, 2, 3 };
            byte[] sig = full.SignData(data);

            Assert.Equal(full.KeyID, pub.KeyID);
            Assert.True(pub.ValidateData(data, sig));
            Assert.False(pub.ValidateData(new byte[] { 1, 2, 4 }, sig));
            // A fresh key rejects the signature, so it is bound to the key that made it and not
            // just to the data.
            Assert.False(new CryptoKeyProvider().ValidateData(data, sig));
            // In .NET's RSA key XML the D element holds the private exponent, so neither XML form
            // of the public version may contain one.
            Assert.DoesNotContain("<D>", pub.XmlData);
            Assert.DoesNotContain("<D>", pub.SerialXmlData);
        }

        [Fact]
        public void StrongSerialsValidateOnlyForTheirApplicationAndKey()
        {
            Guid app = Guid.NewGuid();
            // The design restriction's GenerateSerial returns as many serials as asked for, here
            // 3.
            var serials = new EasyLicense.DesignData.LicenseRestrictionSerial().GenerateSerial(Key, app, 3);

            Assert.Equal(3, serials.Count);
            foreach (string serial in serials)
            {
                Assert.True(Key.ValidateSerial(app, Guid.Empty, serial));
                Assert.False(Key.ValidateSerial(Guid.NewGuid(), Guid.Empty, serial));
                Assert.False(new CryptoKeyProvider().ValidateSerial(app, Guid.Empty, serial));
            }
            Assert.True(Key.ValidateSerial(app, Guid.Empty, Key.GenerateSerial(app, Guid.Empty, 42)));
            // Text that is not a serial must give false rather than an exception.
            Assert.False(Key.ValidateSerial(app, Guid.Empty, "not a serial"));
        }

        [Fact]
        public void WeakSerialsValidateOnlyForTheirApplicationAndSeed()
        {
            Guid app = Guid.NewGuid();
            // SeedMin equal to SeedMax pins the seed to 7, so the serial's first group must be
            // 0007.
            var design = new EasyLicense.DesignData.LicenseRestrictionWeakSerial { SeedMin = 7, SeedMax = 7 };
            string serial = design.GenerateSerial(Key, app, 1)[0];

            Assert.Matches(new Regex("^0007(-[0-9A-Z]{4}){4}$"), serial);
            Assert.True(Key.ValidateWeakSerial(app, Guid.Empty, serial));
            // Lowercase letters and surrounding spaces still validate.
            Assert.True(Key.ValidateWeakSerial(app, Guid.Empty, " " + serial.ToLower() + " "));
            Assert.False(Key.ValidateWeakSerial(Guid.NewGuid(), Guid.Empty, serial));
            // Changing only the seed group from 0007 to 0008 must make the serial fail.
            Assert.False(Key.ValidateWeakSerial(app, Guid.Empty, "0008" + serial.Substring(4)));
            Assert.False(Key.ValidateWeakSerial(app, Guid.Empty, ""));
            // Generation is deterministic: the same application, machine and seed always give the
            // same serial.
            Assert.Equal(Key.GenerateWeakSerial(app, Guid.Empty, 0x8123), Key.GenerateWeakSerial(app, Guid.Empty, 0x8123));
            Assert.True(Key.ValidateWeakSerial(app, Guid.Empty, Key.GenerateWeakSerial(app, Guid.Empty, 0x8123)));
        }

        [Fact]
        public void WeakSerialSeedsStayInTheirRange()
        {
            var design = new EasyLicense.DesignData.LicenseRestrictionWeakSerial { SeedMin = 3, SeedMax = 5 };
            // With SeedMin 3 and SeedMax 5 only the prefixes 0003 and 0004 may appear in 20
            // serials, so SeedMax is exclusive.
            foreach (string serial in design.GenerateSerial(Key, Guid.NewGuid(), 20))
                Assert.True(serial.StartsWith("0003-") || serial.StartsWith("0004-"), serial);
            // A count of zero gives an empty list.
            Assert.Empty(design.GenerateSerial(Key, Guid.NewGuid(), 0));
        }
    }
}
