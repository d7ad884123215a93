/*
 * Runtime MAC address check: the license passes if any address returned by Utils.GetMACAddresses
 * equals the stored one, so one matching adapter among several is enough.
 */
using System;
using System.Net.NetworkInformation;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionMACAddress : ILicenseRestriction
    {
        // Held as bytes, since PhysicalAddress is not serializable
        byte[] _macAddress = new byte[0];


        public PhysicalAddress MacAddress
        {
            get { return new PhysicalAddress(_macAddress); }
            set { _macAddress = value.GetAddressBytes(); }
        }

        #region ILicenseRestriction Members

        /// <summary>
        /// bRestart is left exactly as the caller passed it.
        /// </summary>
        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            foreach (PhysicalAddress macAddr in Utils.GetMACAddresses())
            {
                if (macAddr.Equals(MacAddress))
                    return true;
            }
            return false;
        }

        #endregion
    }
}
