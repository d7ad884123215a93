/*
 * Runtime version check against the assembly that declares the licensed type.
 */
using System;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionVersion : ILicenseRestriction
    {
        Version _minVersion = new Version(1, 0);
        Version _maxVersion = new Version(2, 0);

        public Version MinVersion
        {
            get { return _minVersion; }
            set { _minVersion = value; }
        }

        public Version MaxVersion
        {
            get { return _maxVersion; }
            set { _maxVersion = value; }
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            if ((type.Assembly.GetName().Version >= _minVersion) &&
                (type.Assembly.GetName().Version < _maxVersion))
                return true;
            return false;

        }

        #endregion
    }
}
