/*
 * Holds the editable, designer-facing form of a license and turns it into runtime
 * EasyLicense.LicenseData objects. A design LicenseData carries the shared header (application
 * name, description, issuer, serial, machine ID, key/value pairs and a Guid) plus a list of
 * License entries. Each License holds component name patterns and a root LicenseRestrictionLogical
 * tree. ConvertToRuntime walks the License list and has each entry build one runtime object that
 * copies the header and converts its restriction tree top-down. Each restriction class pairs a
 * Clone used by copy operations with a ConvertToRuntime that builds the matching runtime
 * restriction, and the weak-serial restriction also mints serial strings through a
 * CryptoKeyProvider.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using EasyLicense;
using EasyLicense.DesignData;

namespace EasyLicense.DesignData
{
	/// <summary>
	/// Summary description for LicenseData.
	/// </summary>
	[Serializable]
	public class LicenseData : ICloneable
	{
		/// <summary>
		/// Excluded from binary serialization, so any object hung here is lost when the design data
		/// is saved and loaded again.
		/// </summary>
		[NonSerialized]
		public object _tag;
		private string _licenseSerial = "";
		private string _machineID = "";
		private string _issueURL = "";
		private string _issueOrg = "";
		private NameValueCollection _values = new NameValueCollection();
		private string _licenseName = "";
		private string _licenseDesc = "";
		/// <summary>
		/// The constructor replaces this with a fresh Guid, so every new instance gets its own ID;
		/// ConvertToRuntime passes it on as the runtime AppID.
		/// </summary>
		private Guid _licenseID = new Guid();
		private List<License> _licenses = new List<License>();

		public LicenseData()
		{
			_licenses = new List<License>();
			_values = new NameValueCollection();
			_licenseID = Guid.NewGuid();
		}

		/// <summary>
		/// Returns a copy whose header strings and Guid match this object, so the clone keeps this
		/// LicenseID rather than the new one its constructor made. A null _values or _licenses on
		/// this object is first replaced with an empty collection so the loops below can run, which
		/// also leaves the source non-null.
		/// </summary>
		public object Clone()
		{
			LicenseData res = new LicenseData();
			
			if (_values == null)
				_values = new NameValueCollection();

			if (_licenses == null)
				_licenses = new List<License>();

			res._issueOrg = _issueOrg;
			res._issueURL = _issueURL;
			res._licenseDesc = _licenseDesc;
			res._licenseID = _licenseID;
			res._licenseName = _licenseName;
			res._machineID = _machineID;
			res._licenseSerial = _licenseSerial;
			
			// Each License goes through its copy constructor, which copies its name, components
			// and restrictions.
			foreach (License l in _licenses)
				res._licenses.Add(new License(l));
			// The indexer joins every value stored under a key with commas, so a key holding "a"
			// and "b" reaches the clone as a single value "a,b".
			foreach (string s in _values.AllKeys)
				res._values.Add(s, _values[s]);
		
			return res;
		}

		/// <summary>
		/// Produces one runtime license per entry in Licenses, in list order, each built by
		/// License.ConvertToRuntime with this object as the header source; an empty list gives an
		/// empty result. CryptoId is stamped on every result, and the runtime save and load paths
		/// use it to pick the key provider that signs and checks the block.
		/// </summary>
		public List<EasyLicense.LicenseData> ConvertToRuntime(Guid CryptoId)
		{
			List<EasyLicense.LicenseData> res = new List<EasyLicense.LicenseData>();
			EasyLicense.LicenseData eld;

			foreach (License l in Licenses)
			{
				eld = l.ConvertToRuntime(CryptoId, this);
				res.Add(eld);
			}

			return res;
		}

		#region Public Properties

		[BrowsableAttribute(true), 
		DescriptionAttribute("Serial number assigned to this license")]
		public string LicenseSerial
		{
			get { return _licenseSerial; }
			set { _licenseSerial = value; }
		}

		[BrowsableAttribute(true), 
			DescriptionAttribute("Machine ID assigned to this license")]
		public string MachineID
		{
			get { return _machineID; }
			set { _machineID = value; }
		}

		[BrowsableAttribute(true), CategoryAttribute("Description"), 
		DescriptionAttribute("Descriptive URL of where the license was issues from")]
		public string IssuerURL
		{
			get { return _issueURL; }
			set { _issueURL = value; }
		}

		[BrowsableAttribute(true), CategoryAttribute("Description"), 
		DescriptionAttribute("Organization who has issues the license")]
		public string IssuerOrg
		{
			get { return _issueOrg; }
			set { _issueOrg = value; }
		}

		[BrowsableAttribute(true),
		DescriptionAttribute("Organization who has issues the license")]
		public NameValueCollection Values
		{
			get { return _values; }
			set { _values = value; }
		}

		[BrowsableAttribute(true), CategoryAttribute("Description"), 
		DescriptionAttribute("Name used to identify the current application")]
		public string ApplicationName
		{
			get { return _licenseName; }
			set { _licenseName = value; }
		}

		[BrowsableAttribute(true), CategoryAttribute("Description"), 
		DescriptionAttribute("Description used for the current application")]
		public string ApplicationDescription
		{
			get { return _licenseDesc; }
			set { _licenseDesc = value; }
		}

		/// <summary>
		/// Becomes the runtime AppID, which the runtime LicenseData also uses as the key for the
		/// DataStore it saves and loads.
		/// </summary>
		[BrowsableAttribute(true), 
		DescriptionAttribute("GUID used to indentify the application")]
		public Guid LicenseID
		{
			get { return _licenseID; }
			set { _licenseID = value; }
		}

		/// <summary>
		/// Hidden from the property grid. ConvertToRuntime reads it through this property, so it
		/// must not be null then; only Clone replaces a null list with an empty one.
		/// </summary>
		[Browsable(false)]
		public List<License> Licenses
		{
			get { return _licenses; }
			set { _licenses = value; }
		}

		#endregion
	}

	/// <summary>
	/// Summary description for License.
	/// </summary>
	[Serializable]
	public class License
	{
		[NonSerialized()]
		public object _tag;

		private string _name;
		private List<LicenseComponent> _components;
		/// <summary>
		/// Root of the restriction tree; a new License starts with an empty logical node, and
		/// ConvertToRuntime converts the whole tree from here down.
		/// </summary>
		private LicenseRestrictionLogical _restrictions;

		public License()
		{
			_components = new List<LicenseComponent>();
			_restrictions = new LicenseRestrictionLogical();
		}

		/// <summary>
		/// Used by LicenseData.Clone. The component list is new but holds the same LicenseComponent
		/// objects, so changing a component's string through the copy also changes it in the
		/// source. src and its restriction tree must be non-null, or this throws.
		/// </summary>
		public License(License src)
		{
			_name = src._name;
			_components = new List<LicenseComponent>();
			foreach (LicenseComponent lc in src._components)
				_components.Add(lc);
			_restrictions = (LicenseRestrictionLogical)src._restrictions.Clone();
		}

		/// <summary>
		/// Builds one runtime license from this entry plus the header fields of licData. Each
		/// LicenseComponent becomes one string in the runtime Components list, in order, so a
		/// default component yields "*". The runtime PreValidate then admits any type when the list
		/// is empty or holds "*", and otherwise only types whose FullName is listed.
		/// </summary>
		public EasyLicense.LicenseData ConvertToRuntime(Guid CryptoId, LicenseData licData)
		{
			EasyLicense.LicenseData res = new EasyLicense.LicenseData();

			res.AppID = licData.LicenseID;
			res.ApplicationDescription = licData.ApplicationDescription;
			res.ApplicationName = licData.ApplicationName;
			res.IssuerOrg = licData.IssuerOrg;
			res.IssuerURL = licData.IssuerURL;
			// Assigns the same collection object, not a copy, so every runtime license made from
			// one design LicenseData shares it.
			res.Values = licData.Values;
			res.CryptoID = CryptoId;
			res.Components = new List<string>();
			foreach (LicenseComponent lc in this.Components)
				res.Components.Add(lc.Components);

			// These are set before the restrictions below are converted, so res is fully filled
			// when it is passed into that conversion.
			res.MachineID = licData.MachineID;
			res.LicenseSerial = licData.LicenseSerial;

            //Convert the restriction to runtime format by converting top-down
            res.Restrictions = (EasyLicense.LicenseRestrictionLogical)this._restrictions.ConvertToRuntime(res);

			return res;
		}

		#region Public Properties

		
		[BrowsableAttribute(true), DescriptionAttribute("Descriptive name for the application")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		[Browsable(false)]
		public List<LicenseComponent> Components
		{
			get { return _components; }
			set { _components = value; }
		}

		[Browsable(false)]
		public LicenseRestrictionLogical Restrictions
		{
			get { return _restrictions; }
			set { _restrictions = value; }
		}

		#endregion
	}

	/// <summary>
	/// Summary description for LicenseComponent.
	/// </summary>
	[Serializable]
	public class LicenseComponent
	{
		/// <summary>
		/// One component pattern; the runtime PreValidate compares it with "*" or with the exact
		/// FullName of the requested type.
		/// </summary>
		private string _components;

		public LicenseComponent()
		{
			// The default "*" lets the license apply to any component type.
			_components = "*";
		}

		public string Components
		{
			get { return _components; }
			set { _components = value; }
		}
		
	}

	#region LicenseRestrictionEvent

	/// <summary>
	/// Summary description for LicenseRestrictionEvent.
	/// </summary>
    [Serializable]
    public class LicenseRestrictionEvent : ILicenseRestriction, ICloneable
    {
        /// <summary>
        /// Copies EventID into a new instance; every restriction class below follows the same
        /// pattern, copying each of its fields.
        /// </summary>
        public object Clone()
        {
            LicenseRestrictionEvent res;
            
            res = new LicenseRestrictionEvent();

            res._eventID = _eventID;

            return res;
        }

        /// <summary>
        /// Builds the runtime counterpart carrying only EventID. Neither this nor the other
        /// restriction conversions in this file read licData.
        /// </summary>
        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionEvent licEvt = new EasyLicense.LicenseRestrictionEvent();

            licEvt.EventID = _eventID;

            return licEvt;
        }

        private string _eventID = "";
		
		[BrowsableAttribute(true), DescriptionAttribute("ID used to differentiate events")]
		public string EventID
		{
			get { return _eventID; }
			set { _eventID = value; }
		}

		#region ILicenseRestriction Members

		public string GetRestrictionName()
		{
			return "Event";
		}

		#endregion

    }

	#endregion

	#region LicenseRestrictionWeakSerial

	/// <summary>
	/// Summary description for LicenseRestrictionWeakSerial.
	/// </summary>
    [Serializable]
    public class LicenseRestrictionWeakSerial : ILicenseRestriction, ICloneable
    {
        public object Clone()
        {
            LicenseRestrictionWeakSerial res;
            
            res = new LicenseRestrictionWeakSerial();

            res._seedMax = _seedMax;
            res._seedMin = _seedMin;

            return res;
        }

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionWeakSerial curRestriction = new EasyLicense.LicenseRestrictionWeakSerial();

            curRestriction.SeedMin = _seedMin;
            curRestriction.SeedMax = _seedMax;

            return curRestriction;
        }

        private int _seedMin = 1;
        /// <summary>
        /// Together with _seedMin this bounds the seeds NextSeed draws: values run from SeedMin to
        /// SeedMax - 1, so the defaults give 1 to 9999.
        /// </summary>
        private int _seedMax = 10000;

		[BrowsableAttribute(true), DescriptionAttribute("Minimum seed used to generate serial numbers")]
		public int SeedMin
		{
			get { return _seedMin; }
			set { _seedMin = value; }
		}

		[BrowsableAttribute(true), DescriptionAttribute("Maximum seed used to generate serial numbers")]
		public int SeedMax
		{
			get { return _seedMax; }
			set { _seedMax = value; }
		}

		/// <summary>
		/// Returns count serials, each from GenerateWeakSerial for id with a freshly drawn random
		/// seed; a count of zero or less returns an empty list.
		/// </summary>
		public List<string> GenerateSerial(CryptoKeyProvider keyProvider, System.Guid id, int count)
		{
			// A cryptographic generator, created once per call and shared by every NextSeed call
			// in the loop.
			RandomNumberGenerator rnd = RandomNumberGenerator.Create();
			List<string> reses = new List<string>();
			string serial;

			for (int i = 0; i < count; i++)
			{
				serial = keyProvider.GenerateWeakSerial(id, 
					System.Guid.Empty, NextSeed(rnd));
				reses.Add(serial);
				//Just for fun lets verify the serial before returning it
				keyProvider.ValidateWeakSerial(id, Guid.Empty, serial);
			}

			return reses;
		}

		/// <summary>
		/// When SeedMax is not above SeedMin, every call returns SeedMin; for example, SeedMin 5
		/// and SeedMax 5 always yield 5.
		/// </summary>
		private int NextSeed(RandomNumberGenerator rnd)
		{
			if (_seedMax <= _seedMin)
				return _seedMin;

			byte[] buffer = new byte[4];
			rnd.GetBytes(buffer);
			// Computed as a long so the span cannot overflow: with SeedMin int.MinValue and
			// SeedMax int.MaxValue it is 4294967295, too large for an int. The sum below always
			// stays under SeedMax, so it fits back into an int.
			long range = (long)_seedMax - _seedMin;
			// With the defaults 1 and 10000 the range is 9999, so a random 4000000000 gives 1 +
			// 4000000000 % 9999 = 1 + 40 = 41.
			return (int)(_seedMin + BitConverter.ToUInt32(buffer, 0) % range);
		}

		#region ILicenseRestriction Members

		public string GetRestrictionName()
		{
			return "Weak Serial";
		}

		#endregion
	}

	#endregion

	#region LicenseRestrictionApplicationInstance

	/// <summary>
	/// Summary description for LicenseRestrictionApplicationInstance.
	/// </summary>
    [Serializable]
    public class LicenseRestrictionApplicationInstance : ILicenseRestriction, ICloneable
    {
        public object Clone()
        {
            LicenseRestrictionApplicationInstance res;
            
            res = new LicenseRestrictionApplicationInstance();

            res._instanceCount = _instanceCount;
            res._instanceID = _instanceID;

            return res;
        }

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionApplicationInstance curRestriction = 
                new EasyLicense.LicenseRestrictionApplicationInstance();

            curRestriction.InstanceID = _instanceID;
            curRestriction.InstanceCount = _instanceCount;

            return curRestriction;
        }

        /// <summary>
        /// Each new instance gets its own Guid. Clone copies it, so a clone names the same runtime
        /// semaphore and shares its instance slots.
        /// </summary>
        private Guid _instanceID = Guid.NewGuid();
        private int _instanceCount = 1;

		[BrowsableAttribute(true), DescriptionAttribute("Guid used to identify the instance")]
		public Guid InstanceID
		{
			get { return _instanceID; }
			set { _instanceID = value; }
		}

		[BrowsableAttribute(true), DescriptionAttribute("Number of concurrent instances allowed")]
		public int InstanceCount
		{
			get { return _instanceCount; }
			set { _instanceCount = value; }
		}

		#region ILicenseRestriction Members

		public string GetRestrictionName()
		{
			return "Application Instance";
		}

		#endregion
	}

	#endregion


	#region LicenseRestrictionActivation
	/// <summary>
	/// Summary description for LicenseRestrictionActivation.
	/// </summary>
    [Serializable]
    public class LicenseRestrictionActivation : ILicenseRestriction, ICloneable
    {
        public object Clone()
        {
            LicenseRestrictionActivation res;
            
            res = new LicenseRestrictionActivation();

            res._gracePeriod = _gracePeriod;

            return res;
        }

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionActivation curRestriction = 
                new EasyLicense.LicenseRestrictionActivation();

            curRestriction.GracePeriod = _gracePeriod;

            return curRestriction;
        }

        /// <summary>
        /// Three hours (the hours, minutes, seconds constructor), copied unchanged to the runtime
        /// restriction.
        /// </summary>
        private TimeSpan _gracePeriod = new TimeSpan(3,0,0);

		[BrowsableAttribute(true), DescriptionAttribute("Grace period for which the user has to activate the license before the license is revoked")]
		public TimeSpan GracePeriod
		{
			get { return _gracePeriod; }
			set { _gracePeriod = value; }
		}

		#region ILicenseRestriction Members

		public string GetRestrictionName()
		{
			return "Activation";
		}

		#endregion
	}

	#endregion

	#region LicenseRestrictionHostName
	/// <summary>
	/// Summary description for LicenseRestrictionHostName.
	/// </summary>
    [Serializable]
    public class LicenseRestrictionHostName : ILicenseRestriction, ICloneable
    {
        public object Clone()
        {
            LicenseRestrictionHostName res;
            
            res = new LicenseRestrictionHostName();

            res._hostName = _hostName;

            return res;
        }

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionHostName curRestriction = 
                new EasyLicense.LicenseRestrictionHostName();

            curRestriction.HostName = _hostName;

            return curRestriction;
        }

        private string _hostName = "";
		
		[BrowsableAttribute(true), DescriptionAttribute("Target Host Name")]
		public string HostName
		{
			get { return _hostName; }
			set { _hostName = value; }
		}

		#region ILicenseRestriction Members

		public string GetRestrictionName()
		{
			return "Host Name";
		}

		#endregion
	}
	#endregion


	#region LicenseRestrictionTimeTrial
	/// <summary>
	/// Summary description for LicenseRestrictionTimeTrial.
	/// </summary>
    [Serializable]
    public class LicenseRestrictionTimeTrial : ILicenseRestriction, ICloneable
    {
        public object Clone()
        {
            LicenseRestrictionTimeTrial res;
            
            res = new LicenseRestrictionTimeTrial();

            res._trialTime = _trialTime;

            return res;
        }

        public EasyLicense.ILicenseRestriction ConvertToRuntime(EasyLicense.LicenseData licData)
        {
            EasyLicense.LicenseRestrictionTimeTrial curRestriction = new EasyLicense.LicenseRestrictionTimeTrial();

            curRestriction.TrialTime = _trialTime;

            return curRestriction;
        }

        /// <summary>
        /// Seven days, since the four-argument TimeSpan constructor takes days, hours, minutes and
        /// seconds.
        /// </summary>
        private TimeSpan _trialTime = new TimeSpan(7,0,0,0);

		[BrowsableAttribute(true), CategoryAttribute("Trial Settings"), 
		DescriptionAttribute("Period of time for the trial")]
		public TimeSpan TrialTime
		{
			get { return _trialTime; }
			set { _trialTime = value; }
		}

		#region ILicenseRestriction Members

		public string GetRestrictionName()
		{
			return "Time Trial";
		}

		#endregion
	}
	
#endregion

}
