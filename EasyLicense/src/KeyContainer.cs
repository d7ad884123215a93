/*
 * Pairs one CryptoKeyProvider with the design-time licenses stored alongside it; the registration
 * server deserializes lists of these, and _tag is left out of serialization.
 */
using System;
using System.Collections.Generic;
using EasyLicense.DesignData;

namespace EasyLicense
{
    [Serializable]
    public class KeyContainer
    {
        [NonSerialized]
        public object _tag;
        public CryptoKeyProvider cryptoKey = new CryptoKeyProvider();
        public List<EasyLicense.DesignData.LicenseData> licenseList = new List<EasyLicense.DesignData.LicenseData>();
    }
}
