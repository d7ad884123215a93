/*
 * Design-time node that groups child restrictions under one LogicalOp, so restrictions can form a
 * tree. Clone copies the tree by cloning each child. ConvertToRuntime builds the matching runtime
 * EasyLicense.LicenseRestrictionLogical by converting each child in list order with the same
 * license data, which recurses through nested logical nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EasyLicense;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionLogical : ILicenseRestriction, ICloneable
    {
        private List<ILicenseRestriction> _restrictions = new List<ILicenseRestriction>();
        private LogicalOp _logicalOp;

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionLogical newRestriction = new LicenseRestrictionLogical();

            newRestriction._logicalOp = this._logicalOp;

            newRestriction._restrictions = new List<ILicenseRestriction>();
            // Each child is cloned through its own Clone, so nested logical groups are copied to
            // full depth rather than shared. The cast requires every Clone to return an
            // ILicenseRestriction.
            foreach (ILicenseRestriction restrict in _restrictions)
            {
                newRestriction._restrictions.Add((ILicenseRestriction)restrict.Clone());
            }

            return newRestriction;
        }

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionLogical rt = new EasyLicense.LicenseRestrictionLogical();

            rt.LogicalOp = _logicalOp;
            rt.Restrictions = new List<EasyLicense.ILicenseRestriction>();
            foreach (ILicenseRestriction restrict in _restrictions)
            {
                // Conversion keeps the child order, and every child receives the same licData.
                rt.Restrictions.Add(restrict.ConvertToRuntime(licData));
            }
            return rt;
        }


        #endregion

        [Description("Logical operation used on sub-restrictions")]
        [Browsable(true)]
        public LogicalOp LogicalOp
        {
            get { return _logicalOp; }
            set { _logicalOp = value; }
        }

        /// <summary>
        /// Hidden from the property grid, so only LogicalOp shows there. The setter replaces the
        /// whole child list object.
        /// </summary>
        [Browsable(false)]
        public List<ILicenseRestriction> Restrictions
        {
            get { return _restrictions; }
            set { _restrictions = value; }
        }
	

        #region ILicenseRestrictionUI Members

        public string GetRestrictionName()
        {
            return "Logical Op";
        }

        #endregion
    }
}
