/*
 * Design-time form of the assembly-name restriction. It holds an AssemblyName that is edited as a
 * display string in a property grid, and ConvertToRuntime hands that same object to a new runtime
 * EasyLicense.LicenseRestrictionAssemblyName, which matches it against the licensed type's
 * assembly.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using EasyLicense;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionAssemblyName : ILicenseRestriction, ICloneable
    {
        private AssemblyName _assemblyName = new AssemblyName();

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionAssemblyName newRestriction = new LicenseRestrictionAssemblyName();

            // The clone refers to the same AssemblyName instance as this object, because only the
            // reference is assigned.
            newRestriction._assemblyName = this._assemblyName;

            return newRestriction;
        }

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionAssemblyName rt = new EasyLicense.LicenseRestrictionAssemblyName();

            rt.AssemblyName = _assemblyName;

            return rt;
        }
        #endregion

        [Description("Assembly Name that the license is tied to")]
        [Browsable(true)]
        public string AssemblyName
        {
            get { return _assemblyName.ToString(); }
            // The setter parses the text through the AssemblyName constructor, so it must be a
            // valid assembly display name. The getter returns the parsed name's ToString form, not
            // the raw input.
            set { _assemblyName = new AssemblyName(value); }
        }

        #region ILicenseRestrictionUI Members

        public string GetRestrictionName()
        {
            return "Assembly Name";
        }

        #endregion
    }
}
