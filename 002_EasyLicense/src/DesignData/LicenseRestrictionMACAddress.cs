using System;
using System.ComponentModel;
using System.Net.NetworkInformation;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionMACAddress : ILicenseRestriction, ICloneable
    {
        PhysicalAddress _macAddress = Utils.GetMACAddresses().Count > 0 ? Utils.GetMACAddresses()[0] : null;

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionMACAddress newCopy = new LicenseRestrictionMACAddress();
            newCopy._macAddress = this._macAddress;
            return newCopy;
        }

        #endregion

        #region ILicenseRestriction Members

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionMACAddress curRestriction = new EasyLicense.LicenseRestrictionMACAddress();
            curRestriction.MacAddress = _macAddress;
            return curRestriction;

        }

        [Description("Target Mac Address")]
        [Browsable(true)]
        public string MacAddress
        {
            get
            {
                return _macAddress.ToString();
            }
            set
            {
                _macAddress = PhysicalAddress.Parse(value);
            }
        }

        public string GetRestrictionName()
        {
            return "MAC Address";
        }

        #endregion
    }
}
