/*
 * Design-time restriction contract: cloneable, named, and convertible into a runtime restriction.
 */
using System;

namespace EasyLicense.DesignData
{
    public interface ILicenseRestriction : ICloneable
    {
        string GetRestrictionName();

        EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData);
    }
}
