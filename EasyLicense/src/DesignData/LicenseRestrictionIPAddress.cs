/*
 * Design-time restriction that holds one target IP address and shows it to property grids as a
 * string. Clone and ConvertToRuntime both pass the stored address on, the latter to a new runtime
 * restriction. The license data argument is not used.
 */
using System;
using System.Net;
using System.ComponentModel;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionIPAddress : ILicenseRestriction
    {
        IPAddress _ipAddress = Utils.GetIPAddress().Count > 0 ? Utils.GetIPAddress()[0] : new IPAddress(0);

        #region ILicenseRestriction Members

        [Description("Target IP Address"), Browsable(true)]
        public string IPAddress
        {
            get
            {
                return _ipAddress.ToString();
            }
            set
            {
                // Parse throws on null or malformed text, so a bad value leaves the previous
                // address in place.
                _ipAddress = System.Net.IPAddress.Parse(value);
            }
        }

        public string GetRestrictionName()
        {
            return "IP Address";
        }
        public object Clone()
        {
            LicenseRestrictionIPAddress lic = new LicenseRestrictionIPAddress();
            lic._ipAddress = this._ipAddress;
            return lic;
        }
        #endregion

        #region ILicenseRestriction Members


        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionIPAddress runtimeObj = new EasyLicense.LicenseRestrictionIPAddress();
            runtimeObj.IPAddress = this._ipAddress;
            return runtimeObj;
        }

        #endregion
    }
}
