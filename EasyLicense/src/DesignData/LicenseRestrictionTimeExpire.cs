/*
 * Design-time expiry restriction: it stores a DateTime that defaults to the moment of
 * construction, shows it as text in the property grid, and passes the DateTime to the runtime
 * class of the same name.
 */
using System;
using System.ComponentModel;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionTimeExpire : ILicenseRestriction, ICloneable
    {
        DateTime _expiresOn = DateTime.Now;
        
        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionTimeExpire newCopy = new LicenseRestrictionTimeExpire();
            newCopy._expiresOn = this._expiresOn;
            return newCopy;
        }

        #endregion

        #region ILicenseRestriction Members

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionTimeExpire curRestriction = new EasyLicense.LicenseRestrictionTimeExpire();
            curRestriction.ExpiresOn = _expiresOn;
            return curRestriction;

        }

        [Browsable(true)]
        [Description("Date on which the license expires")]
        public string ExpiresOn
        {
            // ToString and DateTime.Parse both follow the current culture, so text typed in the
            // grid is read in that culture's date format; unparsable text throws and keeps the old
            // value.
            get { return _expiresOn.ToString(); }
            set { _expiresOn = DateTime.Parse(value); }
        }

        public string GetRestrictionName()
        {
            return "Time Expire";
        }

        #endregion
    }
}
