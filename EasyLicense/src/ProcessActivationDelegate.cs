/*
 * Result enum and callback type for activating a license against a service URL.
 */
namespace EasyLicense
{
    public enum ProcessActivationResult
    {
        Success,
        Failed
    }
    public delegate ProcessActivationResult ProcessActivationDelegate(
        LicenseData curLic, ILicenseRestriction curRestriction, string serviceURL);
}
