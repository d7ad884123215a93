/*
 * Design-time serial restriction holding the seed range for generated serials. ConvertToRuntime
 * copies the range into the runtime class of the same name. GenerateSerial produces long
 * RSA-signed serials through a CryptoKeyProvider, each with a random seed drawn from that range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EasyLicense.DesignData;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionSerial : ILicenseRestriction, ICloneable
    {
        /// <summary>
        /// Random.Next treats _seedMax as exclusive, so the defaults give seeds 1 to 9999.
        /// </summary>
        int _seedMin = 1;
        int _seedMax = 10000;

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionSerial newCopy = new LicenseRestrictionSerial();
            newCopy._seedMax = this._seedMax;
            newCopy._seedMin = this._seedMin;
            return newCopy;
        }

        #endregion

        #region ILicenseRestriction Members

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionSerial curRestriction = new EasyLicense.LicenseRestrictionSerial();
            curRestriction.SeedMin = _seedMin;
            curRestriction.SeedMax = _seedMax;
            return curRestriction;

        }

        
        public List<string> GenerateSerial(CryptoKeyProvider keyProvider, Guid id, int count)
        {
            Random r = new Random();
            List<string> serials = new List<string>();

            for (int i = 0; i < count; ++i)
            {
                // Each serial is bound to id with an empty user id, so validation must pass
                // Guid.Empty as the user. A count of zero or less returns an empty list, and a
                // SeedMin greater than SeedMax makes Random.Next throw.
                string key = keyProvider.GenerateSerial(id, Guid.Empty, r.Next(_seedMin, _seedMax));
                serials.Add(key);
                keyProvider.ValidateSerial(id, Guid.Empty, key);
            }
            return serials;
        }

        [Browsable(true)]
        [Description("Minimum seed used to generate serial numbers")]
        [Category("Key Seed")]
        public int SeedMin
        {
            get { return _seedMin; }
            set { _seedMin = value; }
        }

        [Category("Key Seed")]
        [Description("Maximum seed used to generate serial numbers")]
        [Browsable(true)]
        public int SeedMax
        {
            get { return _seedMax; }
            set { _seedMax = value; }
        }

        public string GetRestrictionName()
        {
            return "Serial";
        }

        #endregion
    }
}
