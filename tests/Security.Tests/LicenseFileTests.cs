/*
 * Round-trips license data through EasyLicense's design and runtime forms. A design with two
 * component licenses, each restricted by an OR of a version range and a MAC address, is cloned,
 * converted to runtime blocks, signed with the fixture key, written to one stream and read back.
 * The tests also check what Clone keeps and copies. Blocks whose bytes were altered, or that were
 * written with an unknown key or none, must be passed over, and a block longer than the stream
 * must end the read. ReadAll is the shared reader, calling LoadLicFile until the stream is used up
 * and dropping null results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EasyLicense;
using Xunit;
using Design = EasyLicense.DesignData;

namespace Security.Tests
{
    [Collection("Licensing")]
    public class LicenseFileTests
    {
        private static readonly CryptoKeyProvider Key = LicensingFixture.Key;

        private static Design.LicenseData NewDesign()
        {
            // LicenseSerial, MachineID and the edition value are set once on the design and must
            // reappear on every runtime block.
            Design.LicenseData design = new Design.LicenseData { ApplicationName = "App", IssuerOrg = "Org", LicenseSerial = "S-1", MachineID = "M-1" };
            design.Values.Add("edition", "pro");
            foreach (string component in new[] { "A.First", "A.Second" })
            {
                Design.License license = new Design.License { Name = component };
                license.Components.Add(new Design.LicenseComponent { Components = component });
                Design.LicenseRestrictionLogical or = new Design.LicenseRestrictionLogical { LogicalOp = LogicalOp.Or };
                // The OR lets either restriction satisfy the license, a version from 1.2 to 3.0 or
                // this MAC address.
                or.Restrictions.Add(new Design.LicenseRestrictionVersion { MinVersion = "1.2", MaxVersion = "3.0" });
                or.Restrictions.Add(new Design.LicenseRestrictionMACAddress { MacAddress = "02FC00000001" });
                license.Restrictions.Restrictions.Add(or);
                design.Licenses.Add(license);
            }
            return design;
        }

        [Fact]
        public void DesignConvertsToSignedBlocksThatLoadBack()
        {
            Design.LicenseData clone = (Design.LicenseData)NewDesign().Clone();
            List<EasyLicense.LicenseData> runtime = clone.ConvertToRuntime(Key.KeyID);
            MemoryStream ms = new MemoryStream();
            foreach (EasyLicense.LicenseData lic in runtime)
                EasyLicense.LicenseData.SaveLicFile(ms, lic, Key);
            ms.Position = 0;

            List<EasyLicense.LicenseData> loaded = ReadAll(ms, Key);

            Assert.Equal(2, loaded.Count);
            // Both blocks carry the same AppID, the design's LicenseID (as the clone test shows),
            // so block 0's id matches block 1's.
            Assert.Equal(runtime[0].AppID, loaded[1].AppID);
            Assert.Equal(Key.KeyID, loaded[0].CryptoID);
            Assert.Equal("A.Second", loaded[1].Components[0]);
            Assert.Equal("pro", loaded[0].Values["edition"]);
            Assert.Equal("M-1", loaded[0].MachineID);
            Assert.Equal("S-1", loaded[0].LicenseSerial);
            var or = (EasyLicense.LicenseRestrictionLogical)loaded[0].Restrictions.Restrictions[0];
            Assert.Equal(LogicalOp.Or, or.LogicalOp);
            // The version text "1.2" comes back parsed as a Version.
            Assert.Equal(new Version(1, 2), ((LicenseRestrictionVersion)or.Restrictions[0]).MinVersion);
            // The MAC address is stored as twelve hex digits and its ToString gives the same
            // digits back.
            Assert.Equal("02FC00000001", ((LicenseRestrictionMACAddress)or.Restrictions[1]).MacAddress.ToString());
        }

        [Fact]
        public void CloneKeepsTheApplicationAndCopiesRestrictions()
        {
            Design.LicenseData design = NewDesign();
            design.Licenses[0].Restrictions.Restrictions.Add(new Design.LicenseRestrictionEvent { EventID = "ev1" });
            Design.LicenseData clone = (Design.LicenseData)design.Clone();

            // Clone keeps the LicenseID, while a new design gets a different one.
            Assert.Equal(design.LicenseID, clone.LicenseID);
            Assert.NotEqual(design.LicenseID, new Design.LicenseData().LicenseID);
            Assert.Equal("A.First", clone.Licenses[0].Name);
            // The restrictions are copied objects, not shared references.
            Assert.NotSame(design.Licenses[0].Restrictions.Restrictions[0], clone.Licenses[0].Restrictions.Restrictions[0]);
            Assert.Equal("pro", clone.Values["edition"]);
            Assert.Equal("ev1", ((Design.LicenseRestrictionEvent)clone.Licenses[0].Restrictions.Restrictions[1]).EventID);
            Assert.Equal(clone.LicenseID, clone.ConvertToRuntime(Key.KeyID)[0].AppID);
            // A design with no licenses converts to an empty list.
            Assert.Empty(new Design.LicenseData().ConvertToRuntime(Key.KeyID));
        }

        [Fact]
        public void TamperedBlocksAndUnknownKeysAreSkipped()
        {
            List<EasyLicense.LicenseData> runtime = NewDesign().ConvertToRuntime(Key.KeyID);
            MemoryStream ms = new MemoryStream();
            EasyLicense.LicenseData.SaveLicFile(ms, runtime[0], Key);
            // This offset is ten bytes before the end of the first block; the byte is flipped only
            // after all four blocks are written, so only the first block changes.
            long tampered = ms.Length - 10;
            // This block is signed with a fresh key that is not in the reader's dictionary.
            EasyLicense.LicenseData.SaveLicFile(ms, runtime[1], new CryptoKeyProvider());
            // Of the four blocks, only this one (runtime[1] under the fixture key) should load.
            EasyLicense.LicenseData.SaveLicFile(ms, runtime[1], Key);
            // This block is written with a null key and must be skipped as well.
            EasyLicense.LicenseData.SaveLicFile(ms, runtime[1], null);
            byte[] bytes = ms.ToArray();
            bytes[tampered] ^= 0xFF;

            List<EasyLicense.LicenseData> loaded = ReadAll(new MemoryStream(bytes), Key);

            Assert.Single(loaded);
            Assert.Equal("A.Second", loaded[0].Components[0]);
        }

        [Fact]
        public void ShortOrOverlongBlockEndsTheRead()
        {
            MemoryStream ms = new MemoryStream();
            // A leading Int32 of 100000 is followed by only 200 bytes, so the block cannot be
            // complete.
            new BinaryWriter(ms).Write(100000);
            ms.Write(new byte[200], 0, 200);
            ms.Position = 0;

            Assert.Null(EasyLicense.LicenseData.LoadLicFile(ms, new Dictionary<Guid, CryptoKeyProvider> { { Key.KeyID, Key } }));
            // The read leaves the position at the end of the stream, so a loop like ReadAll stops
            // instead of retrying the same bytes.
            Assert.Equal(ms.Length, ms.Position);
        }

        internal static List<EasyLicense.LicenseData> ReadAll(Stream stream, CryptoKeyProvider key)
        {
            // LoadLicFile gets a dictionary keyed by KeyID, so a block signed with any other key
            // finds no provider.
            var keys = new Dictionary<Guid, CryptoKeyProvider> { { key.KeyID, key } };
            List<EasyLicense.LicenseData> loaded = new List<EasyLicense.LicenseData>();
            while (stream.Position < stream.Length)
            {
                EasyLicense.LicenseData lic = EasyLicense.LicenseData.LoadLicFile(stream, keys);
                // A null result means a skipped block; the loop relies on LoadLicFile having moved
                // past it, or it would never end.
                if (lic != null)
                    loaded.Add(lic);
            }
            return loaded;
        }
    }
}
