/*
 * Combines child restrictions into one using AND or OR logic, so restrictions can nest into trees.
 * Evaluation short-circuits: AND stops at the first failing child and OR at the first passing one.
 * Every child that is evaluated gets the same bRestart reference, so any of them may set it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EasyLicense
{
    public enum LogicalOp
    {
        And = 0,
        Or = 1
    }

    [Serializable]
    public class LicenseRestrictionLogical : ILicenseRestriction 
    {
        List<ILicenseRestriction> _restrictions = new List<ILicenseRestriction>();
        /// <summary>
        /// Defaults to And, the enum's zero value.
        /// </summary>
        LogicalOp _logicalOp;

        public LogicalOp LogicalOp
        {
            get { return _logicalOp; }
            set { _logicalOp = value; }
        }
        public List<ILicenseRestriction> Restrictions
        {
            get { return _restrictions; }
            set { _restrictions = value; }
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            // Any value other than And, including an undefined cast, takes the Or branch.
            if (_logicalOp == LogicalOp.And)
            {
                foreach (ILicenseRestriction restriction in _restrictions)
                {
                    // only return true if all restrictions return true
                    if (restriction.ValidateRestriction(context, type, instance, curLic, ref bRestart) == false)
                        return false;
                }
                // An empty And list passes.
                return true;
            }
            else
            {
                foreach (ILicenseRestriction restriction in _restrictions)
                {
                    // only return false if all restrictions return false
                    if (restriction.ValidateRestriction(context, type, instance, curLic, ref bRestart) == true)
                        return true;
                }
                // An empty Or list fails.
                return false;
            }
        }

        #endregion
    }
}
