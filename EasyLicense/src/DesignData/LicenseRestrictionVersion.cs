/*
 * Design-time version range restriction, defaulting to 1.0 through 2.0. The bounds are edited as
 * strings and converted to Version objects for the runtime class, which accepts versions from the
 * minimum up to but excluding the maximum.
 */
using System;
using System.ComponentModel;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionVersion : ILicenseRestriction, ICloneable
    {
        Version _minVersion = new Version(1, 0);
        Version _maxVersion = new Version(2, 0);
        
        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionVersion newCopy = new LicenseRestrictionVersion();
            // Version objects cannot be changed after creation, so the copies may share them.
            newCopy._maxVersion = this._maxVersion;
            newCopy._minVersion = this._minVersion;
            return newCopy;
        }

        #endregion

        #region ILicenseRestriction Members

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionVersion curRestriction = new EasyLicense.LicenseRestrictionVersion();
            curRestriction.MinVersion = _minVersion;
            curRestriction.MaxVersion = _maxVersion;
            return curRestriction;

        }

        [Browsable(true)]
        [Description("Minimum Supported Version")]
        public string MinVersion
        {
            get { return _minVersion.ToString(); }
            set { _minVersion = new Version(value); }
        }

        [Description("Maximum Supported Version")]
        [Browsable(true)]
        public string MaxVersion
        {
            get { return _maxVersion.ToString(); }
            set { _maxVersion = new Version(value); }
        }

        public string GetRestrictionName()
        {
            return "Version";
        }

        #endregion
    }
}
