using System.Collections.Specialized;

namespace EasyLicense
{
    public enum ProcessRegistrationResult
    {
        /// <summary>
        /// software successfully (server) registered
        /// </summary>
        Success,
        /// <summary>
        /// software underwent an error during (server) registration
        /// </summary>
        Failed,
        /// <summary>
        /// provided software serial is invalid
        /// </summary>
        InvalidSerial
    }
    public delegate ProcessRegistrationResult ProcessRegistrationDelegate(
        LicenseData curLic, ILicenseRestriction curRestriction, string curSerial, string serviceURL, NameValueCollection registrationValues);
}
