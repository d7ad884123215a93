using System.ComponentModel;
using EasyLicense;

namespace EasyBarcode
{
	/// <summary>
	/// EasyBarcode's licensed class: validated when it is made; LicenseEventHandler sets _trial when
	/// no valid serial is found.
	/// </summary>
	[LicenseProvider(typeof(EasyLicenseProvider))]
	[EventHandler(typeof(LicenseEventHandler))]
	public class RegisteredComp
	{
		internal bool _trial = false;
		private RuntimeLicense _license;

		public RegisteredComp()
		{
			_license = (RuntimeLicense)LicenseManager.Validate(typeof(RegisteredComp), this);
		}

		public RuntimeLicense License
		{
			get { return _license; }
		}
	}
}
