/*
 * Marks the component instance as a trial and returns an empty string when the license check finds
 * no valid serial.
 */
using System;
using EasyLicense;

namespace EasyBarcode
{
	class LicenseEventHandler : EventHandlerBase
	{
		public override string ValidSerialNotFound(System.Type type, object instance, LicenseData curLic, ILicenseRestriction curRestriction)
		{
			((RegisteredComp) instance)._trial = true;
			return "";
		}
	}
}
