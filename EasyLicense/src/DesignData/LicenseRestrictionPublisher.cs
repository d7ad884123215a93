/*
 * Design-time publisher restriction holding a public key token string that starts empty. Clone
 * copies the token, and ConvertToRuntime copies it into the runtime class of the same name.
 */
using System;
using System.ComponentModel;

namespace EasyLicense.DesignData
{
    [Serializable]
    public class LicenseRestrictionPublisher : ILicenseRestriction, ICloneable
    {
        string _publicKeyToken = "";

        #region ICloneable Members

        public object Clone()
        {
            LicenseRestrictionPublisher newCopy = new LicenseRestrictionPublisher();
            newCopy._publicKeyToken = this._publicKeyToken;
            return newCopy;
        }

        #endregion

        #region ILicenseRestriction Members

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionPublisher curRestriction = new EasyLicense.LicenseRestrictionPublisher();
            // Copied exactly as entered in the property grid; no parsing or format check happens
            // here.
            curRestriction.PublicKeyToken = _publicKeyToken;
            return curRestriction;

        }

        
        [Description("Public Key Token for the publisher")]
        [Browsable(true)]
        public string PublicKeyToken
        {
            get { return _publicKeyToken;}
            set { _publicKeyToken = value; }
        }

        public string GetRestrictionName()
        {
            return "Publisher";
        }

        #endregion
    }
}
