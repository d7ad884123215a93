/*
 * Runtime restriction check; implementations may also set the shared bRestart flag.
 */
using System;
using System.ComponentModel;

namespace EasyLicense
{
	public interface ILicenseRestriction
	{
		bool ValidateRestriction(LicenseContext context, Type type, object instance,
            LicenseData curLic, ref bool bRestart);
    }
}
