/*
 * Design-time form of the domain restriction: a domain string, empty by default and editable in a
 * property grid, that Clone copies and ConvertToRuntime passes unchanged to a new runtime
 * EasyLicense.LicenseRestrictionDomain.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using EasyLicense;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionDomain : ILicenseRestriction, ICloneable
    {
        private string _domain = "";

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionDomain newRestriction = new LicenseRestrictionDomain();

            newRestriction._domain = this._domain;

            return newRestriction;
        }

        /// <summary>
        /// The licData argument is not used here; only the domain string carries over to the
        /// runtime object.
        /// </summary>
        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionDomain rt = new EasyLicense.LicenseRestrictionDomain();

            rt.Domain = _domain;

            return rt;
        }
        #endregion

        [Description("Target Domain")]
        [Browsable(true)]
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        #region ILicenseRestrictionUI Members

        /// <summary>
        /// Fixed display label for this restriction type.
        /// </summary>
        public string GetRestrictionName()
        {
            return "Domain";
        }

        #endregion
    }
}
