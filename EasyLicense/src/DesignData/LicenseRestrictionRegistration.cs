/*
 * Design-time registration restriction with two settings: whether registration is mandatory, and
 * how long an optional registration may be postponed. Clone copies both, and ConvertToRuntime
 * passes both to the runtime class of the same name.
 */
using System;
using System.ComponentModel;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionRegistration : ILicenseRestriction, ICloneable
    {
        private bool _mandatory = false;
        /// <summary>
        /// Defaults to 7 days; the arguments are days, hours, minutes and seconds.
        /// </summary>
        TimeSpan _ignorePeriod = new TimeSpan(7, 0, 0, 0);

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionRegistration newCopy = new LicenseRestrictionRegistration();
            newCopy._ignorePeriod = this._ignorePeriod;
            newCopy._mandatory = this._mandatory;
            return newCopy;
        }

        #endregion


        #region ILicenseRestriction Members

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionRegistration result =
                new EasyLicense.LicenseRestrictionRegistration();
            // TimeSpan and bool are value types, so the runtime object shares no state with this
            // one.
            result.IgnorePeriod = _ignorePeriod;
            result.IsMandatory = _mandatory;
            return result;
        }

        [Description("Is registration mandatory for this license")]
        [Browsable(true)]
        public bool IsMandatory
        {
            get { return _mandatory; }
            set { _mandatory = value; }
        }

        [Description("Period of time for which to ignore this restriction if the registration is not mandatory and the user elected to postpone")]
        [Browsable(true)]
        public TimeSpan IgnorePeriod
        {
            get { return _ignorePeriod; }
            set { _ignorePeriod = value; }
        }


        public string GetRestrictionName()
        {
            return "Registration";
        }

        #endregion


        
    }
}
