/*
 * Holds two RSA key pairs under one Guid: a default-size pair for signing license data and a
 * 384-bit pair for serial numbers. Only the two XML key strings and the Guid are serialized; the
 * RSA objects are rebuilt from that XML either lazily by the KeyProvider and SerialKeyProvider
 * getters or eagerly by LoadKeyFile. Long serials are RSA signatures over the app id, user id and
 * seed. Short serials are SHA-1 hashes of the same inputs packed into grouped base-32 text, and
 * they are checked by recomputing the hash and re-encoding it. MakePublicVersion yields a copy
 * holding only the public halves, which can verify signatures but not create them.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace EasyLicense
{
    /// <summary>
    /// Saved and loaded through SaveKeyFile and LoadKeyFile; the NonSerialized providers below come
    /// back null and must be rebuilt from the XML strings.
    /// </summary>
    [Serializable]
    public class CryptoKeyProvider
    {
        /// <summary>
        /// Not serialized; recreated from _xmlData by the KeyProvider getter or by LoadKeyFile.
        /// </summary>
        [NonSerialized]
        private RSACryptoServiceProvider _keyProvider;
        [NonSerialized]
        private RSACryptoServiceProvider _serialKeyProvider;
        /// <summary>
        /// MakePublicVersion copies this id, so a public copy and its private original share it;
        /// the registration server uses it as a dictionary key.
        /// </summary>
        private Guid _keyID;

        /// <summary>
        /// _xmlData and _serialXmlData carry the key material across serialization; each includes
        /// private parameters unless it was set from public-only XML.
        /// </summary>
        private string _xmlData; 
        // full key version of the assymetric key used by regular licensing
        private string _serialXmlData;
        // full key version of the serial key which uses a weaker key

        public CryptoKeyProvider()
        {
            // Generates a fresh default-size pair and a 384-bit serial pair, then records both
            // with private parameters so they survive serialization.
            _keyProvider = new RSACryptoServiceProvider();
            _serialKeyProvider = new RSACryptoServiceProvider(384);
            _xmlData = _keyProvider.ToXmlString(true);
            _serialXmlData = _serialKeyProvider.ToXmlString(true);
            // A new random id per instance; MakePublicVersion overwrites it on its copy.
            _keyID = Guid.NewGuid();
        }

        public RSACryptoServiceProvider KeyProvider
        {
            get
            {
                // Null after BinaryFormatter deserialization because the field is NonSerialized,
                // so it is rebuilt here on first use.
                if (_keyProvider == null)
                {
                    _keyProvider = new RSACryptoServiceProvider();
                    // With no stored XML the newly generated pair is kept and recorded; otherwise
                    // the stored key replaces it.
                    if (_xmlData == null)
                        _xmlData = _keyProvider.ToXmlString(true);
                    else
                        _keyProvider.FromXmlString(_xmlData);
                }
                return _keyProvider;
            }
        }

        public RSACryptoServiceProvider SerialKeyProvider
        {
            get
            {
                if (_serialKeyProvider == null)
                {
                    // Same lazy rebuild for the serial key, with the same 384-bit size the
                    // constructor uses.
                    _serialKeyProvider = new RSACryptoServiceProvider(384);
                    if (_serialXmlData == null)
                        _serialXmlData = _serialKeyProvider.ToXmlString(true);
                    else
                        _serialKeyProvider.FromXmlString(_serialXmlData);
                }
                return _serialKeyProvider;
            }
        }

        public CryptoKeyProvider MakePublicVersion()
        {
            // The constructor generates throwaway key pairs here; the setters below then replace
            // them with the public halves of this object's keys.
            CryptoKeyProvider newKey =new CryptoKeyProvider();
            // ToXmlString(false) exports only the modulus and exponent, so the copy can verify but
            // not sign.
            newKey.XmlData = KeyProvider.ToXmlString(false);
            newKey.SerialXmlData = SerialKeyProvider.ToXmlString(false);
            newKey.KeyID = KeyID;

            return newKey;
        }

        public String XmlData
        {
            get
            {
                return _xmlData;
            }
            set
            {
                // Uses the field directly, so the provider must already exist (from the
                // constructor or LoadKeyFile); XML that fails to import throws before _xmlData
                // changes.
                _keyProvider.FromXmlString(value);
                // The key is re-exported rather than stored verbatim: private parameters are kept
                // only if the imported key had them, so public-only XML stays public-only.
                _xmlData = _keyProvider.ToXmlString(!_keyProvider.PublicOnly);
            }
        }

        public String SerialXmlData
        {
            get
            {
                return _serialXmlData;
            }
            set
            {
                // Same import and re-export as XmlData, applied to the serial key.
                _serialKeyProvider.FromXmlString(value);
                _serialXmlData = _serialKeyProvider.ToXmlString(!_serialKeyProvider.PublicOnly);
            }
        }

        public Guid KeyID
        {
            get { return _keyID; }
            set { _keyID = value; }
        }

        // Public key cryptography serial generation uses extremely long keys
        public string GenerateSerial(Guid appid, Guid userid, int seed)
        {
            // The signed payload is 36 bytes, the two 16-byte Guids followed by the 4-byte seed;
            // ValidateSerial rebuilds exactly this layout.
            MemoryStream streamin = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(streamin);
            writer.Write(appid.ToByteArray());
            writer.Write(userid.ToByteArray());
            writer.Write(seed);

            // The output is the 4-byte seed followed by the raw signature with no length prefix; a
            // 384-bit key gives a 48-byte signature, so 52 bytes encode to 72 Base64 characters.
            MemoryStream streamOut = new MemoryStream();
            writer = new BinaryWriter(streamOut);
            writer.Write(seed);
            // SHA-1 digest signed with the serial key; this needs the private parameters, so it
            // throws on a public-only copy.
            writer.Write(SerialKeyProvider.SignData(streamin.ToArray(), new SHA1CryptoServiceProvider()));
            streamOut.Seek(0, SeekOrigin.Begin);
            string key = Convert.ToBase64String(streamOut.ToArray());

            return key;
        }

        public bool ValidateSerial(Guid appid, Guid userid, string signature)
        {
            try
            {
                // Any failure here, such as bad Base64 or fewer than 4 bytes, lands in the catch
                // and yields false instead of an exception.
                MemoryStream streamin = new MemoryStream(Convert.FromBase64String(signature));
                BinaryReader reader = new BinaryReader(streamin);
                // The seed is read back from the serial itself, and every byte after the first 4
                // is taken as the signature.
                int seed = reader.ReadInt32();
                byte[] cipherText = reader.ReadBytes((int)streamin.Length - 4);

                // Rebuilds the payload GenerateSerial signed, so the appid and userid given here
                // must match the ones used at generation.
                MemoryStream plainTextStream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(plainTextStream);
                writer.Write(appid.ToByteArray());
                writer.Write(userid.ToByteArray());
                writer.Write(seed);

                // Only verification happens here, so a public-only copy from MakePublicVersion is
                // enough.
                return SerialKeyProvider.VerifyData(plainTextStream.ToArray(), new SHA1CryptoServiceProvider(), cipherText);
            }
            catch
            {
            }
            return false;
        }

        // Weak key cryptography Serial generation uses very small keys
        private Int16 ExtractWeakSerialSeed(string key)
        {
            // The first four characters are the seed in hex. Base-16 parsing into Int16 reads FFFF
            // as -1, which matches how a negative seed is printed by the x4 format.
            string seedText = key.Substring(0, 4);
            return Convert.ToInt16(seedText, 16);
        }

        /// <summary>
        /// Builds text in the form XXXX-AAAA-AAAA-AAAA-AAAA: four hex seed digits, then 16
        /// characters in four groups of four. Each character takes 5 bits of data, so 80 bits are
        /// used and any further bits are ignored.
        /// </summary>
        private string EncodeWeakSerial(Int16 seed, byte[] data)
        {
            // 32 characters, one per 5-bit value. The index is the sum of the weights 1, 2, 4, 8
            // and 16 for the bits that are clear, so set bits count as zero. All five set gives
            // index 0 ('0'), all clear gives 31 ('V'), and set, clear, set, set, clear gives
            // 2+16=18 ('Q').
            string digits = "0123456789ACEGIKMOQSUBDFHJLNPRTV";
            // BitArray numbers bits from the least significant bit of data[0] upward; data needs
            // at least 10 bytes or the indexing below throws.
            BitArray bits = new BitArray(data);
            string output = "";
            int curBit = 0;

            // The Int16 is written as 4 hex digits in two's complement, e.g. 255 gives 00ff; the
            // return upper-cases it.
            output += seed.ToString("x4");
            output += "-";
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += "-";
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += "-";
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += "-";
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            output += digits[
                (bits[curBit++] ? 0 : 1) +
                (bits[curBit++] ? 0 : 2) +
                (bits[curBit++] ? 0 : 4) +
                (bits[curBit++] ? 0 : 8) +
                (bits[curBit++] ? 0 : 16)];
            // ValidateWeakSerial upper-cases its input too, so both sides compare in the same
            // case.
            return output.ToUpper();
        }

        public string GenerateWeakSerial(Guid appid, Guid userid, int seed)
        {
            // Only the low 16 bits of seed survive, e.g. 70000 becomes 4464; both the hash and the
            // printed seed use this truncated value.
            Int16 iSeed = (Int16)seed;

            MemoryStream streamin = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(streamin);
            writer.Write(appid.ToByteArray());
            writer.Write(userid.ToByteArray());
            // An Int16 writes 2 bytes, so the hashed payload here is 34 bytes, unlike the 36 bytes
            // of the long serial.
            writer.Write(iSeed);

            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            sha.Initialize();
            string key = EncodeWeakSerial(iSeed, sha.ComputeHash(streamin.ToArray()));
            ValidateWeakSerial(appid, userid, key);
            return key;
        }

        public bool ValidateWeakSerial(Guid appid, Guid userid, string signature)
        {
            try
            {
                // Normalises case and surrounding whitespace, so a serial typed in lower case
                // still matches.
                signature = signature.ToUpper().Trim();
                // Throws on input shorter than 4 characters or on a non-hex prefix; the catch
                // turns that into false.
                Int16 iSeed = ExtractWeakSerialSeed(signature);

                MemoryStream streamin = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(streamin);
                writer.Write(appid.ToByteArray());
                writer.Write(userid.ToByteArray());
                writer.Write(iSeed);

                SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
                // Regenerates the full expected serial from the seed and compares whole strings,
                // so any wrong character or dash fails.
                string validSerial = EncodeWeakSerial(iSeed, sha.ComputeHash(streamin.ToArray()));
                return signature == validSerial;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Signs with the main key pair using SHA-1, which requires the private parameters.
        /// </summary>
        public byte[] SignData(byte[] data)
        {
            return KeyProvider.SignData(data, new SHA1CryptoServiceProvider());
        }

        /// <summary>
        /// Verifies with the main key; a public-only copy is enough.
        /// </summary>
        public bool ValidateData(byte[] data, byte[] signature)
        {
            return KeyProvider.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
        }

        public void SaveKeyFile(Stream stream)
        {
            IFormatter formatter = new BinaryFormatter();
            // Writes only the serializable fields: the two key XML strings and KeyID.
            formatter.Serialize(stream, this);
        }

        public static CryptoKeyProvider LoadKeyFile(Stream stream)
        {
            IFormatter formatter = new BinaryFormatter();
            CryptoKeyProvider curKey = (CryptoKeyProvider)formatter.Deserialize(stream);
            // Rebuilds both providers right after deserializing, so the XmlData and SerialXmlData
            // setters, which use the fields directly, work on the loaded object.
            curKey._keyProvider = new RSACryptoServiceProvider();
            curKey._keyProvider.FromXmlString(curKey.XmlData);
            // Created at the default size, but the import that follows loads the stored serial
            // key, and that key sets the size.
            curKey._serialKeyProvider = new RSACryptoServiceProvider();
            curKey._serialKeyProvider.FromXmlString(curKey.SerialXmlData);
            return curKey;
        }


    }
}
