/*
 * Restriction that passes only when the stored host name equals this machine's host name from
 * IPGlobalProperties. The comparison is exact and case-sensitive, so the default empty name
 * matches only an empty host name.
 */
using System;
using System.Management;
using System.ComponentModel;
using Microsoft.Win32;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionHostName : ILicenseRestriction
    {
        private string _hostName = "";

        public string HostName
        {
            get { return _hostName; }
            set { _hostName = value; }
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(LicenseContext context, Type type, object instance, LicenseData curLic,ref bool bRestart)
        {
            if (_hostName == Utils.GetHostName())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
