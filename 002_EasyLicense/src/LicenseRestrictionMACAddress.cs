using System;
using System.Net.NetworkInformation;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionMACAddress : ILicenseRestriction
    {
        PhysicalAddress _macAddress = PhysicalAddress.Parse("");


        public PhysicalAddress MacAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            foreach (PhysicalAddress macAddr in Utils.GetMACAddresses())
            {
                if (macAddr.Equals(_macAddress))
                    return true;
            }
            return false;
        }

        #endregion
    }
}
