using System;

namespace EasyLicense
{
    /// <summary>
    /// Enable or disable runtime and design time usage
    /// </summary>
    [Serializable]
    public class LicenseRestrictionDesignRuntime : ILicenseRestriction
    {
        private bool _allowRuntime = true;
        private bool _allowDesign = true;

        /// <summary>
        /// True = allow runtime use
        /// </summary>
        public bool AllowRuntime
        {
            get { return _allowRuntime; }
            set { _allowRuntime= value; }
        }

        /// <summary>
        /// True = allow design use
        /// </summary>
        public bool AllowDesign
        {
            get { return _allowDesign; }
            set { _allowDesign= value; }
        }

        #region ILicenseRestriction Members

        /// <summary>
        /// Only Designtime mode checks AllowDesign; Runtime mode checks AllowRuntime. Both default
        /// to true, so a new instance allows all use.
        /// </summary>
        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            if (context.UsageMode== System.ComponentModel.LicenseUsageMode.Designtime)
                return AllowDesign;
            else
                return AllowRuntime;
        }

        #endregion
    }
}
