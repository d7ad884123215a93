/*
 * Design-time editor form of the MAC address restriction: it keeps the address as bytes, shows it
 * as a string in the property grid, and ConvertToRuntime hands a PhysicalAddress to the runtime
 * class of the same name. A new instance starts with the first address from Utils.GetMACAddresses,
 * or null when that list is empty.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionMACAddress : ILicenseRestriction, ICloneable
    {
        // Held as bytes, since PhysicalAddress is not serializable
        byte[] _macAddress = Utils.GetMACAddresses().Count > 0 ? Utils.GetMACAddresses()[0].GetAddressBytes() : null;

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionMACAddress newCopy = new LicenseRestrictionMACAddress();
            // The copy shares the same byte array; the MacAddress setter assigns a new array
            // rather than editing the old one, so editing one object leaves the other unchanged.
            newCopy._macAddress = this._macAddress;
            return newCopy;
        }

        #endregion

        #region ILicenseRestriction Members

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionMACAddress curRestriction = new EasyLicense.LicenseRestrictionMACAddress();
            curRestriction.MacAddress = new PhysicalAddress(_macAddress);
            return curRestriction;

        }

        [Description("Target Mac Address")]
        [Browsable(true)]
        public string MacAddress
        {
            get
            {
                return new PhysicalAddress(_macAddress).ToString();
            }
            set
            {
                // PhysicalAddress.Parse throws on text it cannot read, which leaves the old bytes
                // in place.
                _macAddress = PhysicalAddress.Parse(value).GetAddressBytes();
            }
        }

        public string GetRestrictionName()
        {
            return "MAC Address";
        }

        #endregion
    }
}
