/*
 * Wraps loaded LicenseData as a System.ComponentModel License. Its key is the string form of the
 * application ID, and Dispose is empty.
 */
using System.ComponentModel;

namespace EasyLicense
{
    public class RuntimeLicense : License 
    {
        LicenseData _license;

        public RuntimeLicense(LicenseData license)
        {
            this._license = license;
        }

        public LicenseData LicenseData
        {
            get
            {
                return this._license;
            }
        }
        #region License Members

        public override string LicenseKey
        {
            get { return this._license.AppID.ToString(); }
        }

        public override void Dispose()
        {
        }

        #endregion
    }
}
