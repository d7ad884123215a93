/*
 * Runtime license restrictions, each answering ValidateRestriction with true when the current
 * process or machine meets its condition; none of them set bRestart or read context, type,
 * instance or curLic. The instance check counts running copies with a named system semaphore, the
 * publisher check compares the entry assembly's public key token, and the domain and IP checks
 * compare against values from Utils.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Reflection;
using EasyLicense;
using EasyLicense.DesignData;

namespace EasyLicense
{
	#region LicenseRestrictionApplicationInstance

	/// <summary>
	/// Summary description for LicenseRestrictionApplicationInstance.
	/// </summary>
    [Serializable()]
    public class LicenseRestrictionApplicationInstance : ILicenseRestriction
    {
        /// <summary>
        /// Static, so one semaphore serves every LicenseRestrictionApplicationInstance in the
        /// process. The first ValidateRestriction call creates it from that object's ID and count,
        /// and later objects reuse it whatever their own settings.
        /// </summary>
        [NonSerialized()]
        static private Semaphore s_Sema = null;

        private Guid _instanceID = Guid.NewGuid();
        private int _instanceCount = 1;

        public Guid InstanceID
        {
            get { return _instanceID; }
            set { _instanceID = value; }
        }

        public int InstanceCount
        {
            get { return _instanceCount; }
            set { _instanceCount = value; }
        }

        public bool ValidateRestriction(LicenseContext context,
            Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            // The semaphore is named by InstanceID, so processes using the same ID share it; when
            // that name already exists, the counts passed here are ignored and the existing count
            // applies.
            if (s_Sema == null)
            {
                //Create the semaphore
                s_Sema = new Semaphore(_instanceCount, _instanceCount, _instanceID.ToString());
            }
            // Takes one slot without waiting. With InstanceCount 2, the first two calls sharing
            // the name succeed and the third returns false, since this method only takes slots.
            if (s_Sema.WaitOne(0, false))
            {
                return true;
            }
            else
                return false;
        }
    }

	#endregion

	#region LicenseRestrictionPublisher
	/// <summary>
	/// Summary description for LicenseRestrictionPublisher.
	/// </summary>
	[Serializable()]
	public class LicenseRestrictionPublisher : ILicenseRestriction
	{
		private string _publicKeyToken = "";

		public string PublicKeyToken
		{
			get { return _publicKeyToken; }
			set { _publicKeyToken = value; }
		}

		public bool ValidateRestriction(LicenseContext context,
			Type type, object instance, LicenseData curLic, ref bool bRestart)
		{
			// The token is turned into hex with the dashes removed, so bytes 0xB7 0x7A become
			// "B77A", and is then compared without regard to case.
			byte[] token = Assembly.GetEntryAssembly().GetName().GetPublicKeyToken();
			string tokenText = (token == null) ? "" : 
				BitConverter.ToString(token).Replace("-", "");
			if (string.Equals(this._publicKeyToken, tokenText, 
				StringComparison.OrdinalIgnoreCase)) 
			{ 
				return true; 
			} 
			else
				return false;
		}
	}

	#endregion

	#region LicenseRestrictionDomain
	/// <summary>
	/// Summary description for LicenseRestrictionDomain.
	/// </summary>
	[Serializable()]
	public class LicenseRestrictionDomain : ILicenseRestriction
	{
		private string _domain = "";
	
		public string Domain
		{
			get { return _domain; }
			set { _domain = value; }
		}

		public bool ValidateRestriction(LicenseContext context,
			Type type, object instance, LicenseData curLic, ref bool bRestart)
		{
			// Plain string equality, so case and spacing must match what Utils.GetDomainName
			// returns.
			if (this._domain == Utils.GetDomainName()) 
			{ 
				return true; 
			} 
			else
				return false;
		}
	}

	#endregion

	#region LicenseRestrictionIPAddress
	/// <summary>
	/// Summary description for LicenseRestrictionIPAddress.
	/// </summary>
	[Serializable()]
	public class LicenseRestrictionIPAddress : ILicenseRestriction
	{
		/// <summary>
		/// Defaults to the loopback address 127.0.0.1.
		/// </summary>
		private System.Net.IPAddress _ipAddress = 
			System.Net.IPAddress.Parse("127.0.0.1");
	
		public System.Net.IPAddress IPAddress
		{
			get { return _ipAddress; }
			set { _ipAddress = value; }
		}

		public bool ValidateRestriction(LicenseContext context,
			Type type, object instance, LicenseData curLic, ref bool bRestart)
		{
			bool bValid=false;
			// Passes when any address from Utils.GetIPAddress equals the configured one.
			// IPAddress.Equals also compares address family, so an IPv4 setting never matches an
			// IPv6 address.
			foreach (System.Net.IPAddress ip in Utils.GetIPAddress())
			{
				if (ip != null && ip.Equals(_ipAddress))
				{
					return true;
				}
			}

			return bValid;
		}
	}
	#endregion

}
