/*
 * Design-time settings that decide whether a license may be used in design mode, runtime mode, or
 * both. Clone copies the two flags into a new instance. ConvertToRuntime copies them onto a new
 * EasyLicense.LicenseRestrictionDesignRuntime and ignores the license data argument.
 */
using System;
using System.ComponentModel;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionDesignRuntime : DesignData.ILicenseRestriction
    {
        /// <summary>
        /// Both flags start true, so a new restriction allows either mode until one of them is
        /// cleared.
        /// </summary>
        bool _allowRuntime = true;
        bool _allowDesign = true;

        [Browsable(true), Description("Allows runtime-mode use")]
        public bool AllowRuntime
        {
            get { return _allowRuntime; }
            set { _allowRuntime = value; }
        }

        [Browsable(true), Description("Allows Design-mode use")]
        public bool AllowDesign
        {
            get { return _allowDesign; }
            set { _allowDesign = value; }
        }
        #region ILicenseRestriction Members

        public string GetRestrictionName()
        {
            return "Design/Runtime";
        }

        public object Clone()
        {
            LicenseRestrictionDesignRuntime lic = new LicenseRestrictionDesignRuntime();

            lic._allowDesign = this._allowDesign;
            lic._allowRuntime = this._allowRuntime;

            return lic;
        }

        #endregion

        #region ILicenseRestriction Members


        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionDesignRuntime lic = new EasyLicense.LicenseRestrictionDesignRuntime();
            lic.AllowDesign = this._allowDesign;
            lic.AllowRuntime = this._allowRuntime;
            return lic;
        }

        #endregion
    }
}
