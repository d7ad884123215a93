/*
 * Runtime expiry check against the local clock.
 */
using System;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionTimeExpire : ILicenseRestriction
    {
        DateTime _expiresOn = DateTime.Now;

        public DateTime ExpiresOn
        {
            get { return _expiresOn; }
            set { _expiresOn = value; }
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {

            // Clears the restart flag whatever the outcome.
            bRestart = false;
            // Only times strictly before _expiresOn pass: with an expiry at noon, 11:59 passes and
            // 12:00 fails.
            if (DateTime.Now < _expiresOn) return true;
            return false;

        }

        #endregion
    }
}
