using System;
using System.IO;
using System.Xml.Serialization;
using System.Management;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace EasyLicense
{
	/// <summary>
	/// Summary description for LicenseData.
	/// </summary>
	[Serializable()]
	public class LicenseData
	{
		/// <summary>
		/// Holds the whole block read by LoadLicFile, length header included, as SaveLicFile wrote
		/// it, so LoadLicFile can read it again; not serialized, so it is
		/// null on licenses not loaded from a file.
		/// </summary>
		[NonSerialized()]
		private byte[] _signedData;
		/// <summary>
		/// Per-user store of mutable values such as the serial number; not serialized, so it is
		/// reloaded lazily through Data after deserialization.
		/// </summary>
		[NonSerialized()]
		private DataStore _dataStore = null;

		private string _issueURL;
		private string _issueOrg;
		private NameValueCollection _values;
		private string _licenseName;
		private string _licenseDesc;
		private Guid _appID;
		private Guid _cryptoID;
		private List<string> _components = null;
		private LicenseRestrictionLogical _restrictions = null;

		private string _licenseSerial = "";
		private string _machineID = "";

		public LicenseData()
		{
			_dataStore = new DataStore();
			_appID = Guid.NewGuid();
			_cryptoID = Guid.NewGuid();
			_components = new List<string>();
			_restrictions = new LicenseRestrictionLogical();
		}

		/// <summary>
		/// Returns a RuntimeLicense only when every restriction passes; otherwise null.
		/// Restrictions may set bRestart.
		/// </summary>
		public License GetLicense(LicenseContext context, Type type, 
			object instance, ref bool bRestart)
		{
			//Check the restiction now
			if (Restrictions.ValidateRestriction(context, type, 
				instance, this, ref bRestart))
			{
				RuntimeLicense rtl = new RuntimeLicense(this);

				return rtl;
			}
			else
				return null;
		}

		/// <summary>
		/// Accepts the type when there are no components, or when any component is "*" or equals
		/// the type's full name.
		/// </summary>
		public bool PreValidate(Type type)
		{
			bool bPassed = true;

			bPassed = (_components.Count == 0);

			foreach (string comp in _components)
			{
				if (comp == "*" || comp == type.FullName)
				{
					bPassed = true ;
					break;
				}
			}

			return bPassed;
		}

		public static void SaveLicFile(Stream stream, LicenseData licData)
		{
			SaveLicFile(stream, licData, EasyLicenseProvider.GetKeyProvider(licData.CryptoID));
		}
		
		/// <summary>
		/// Writes one block: an int length, then the signature, then the serialized license.
		/// Several blocks may follow each other in one stream. A null key writes nothing.
		/// </summary>
		public static void SaveLicFile(Stream stream, LicenseData licData, CryptoKeyProvider key)
		{
			if (key != null)
			{
				MemoryStream ms = new MemoryStream();
				//Serialize the license object

				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(ms, licData);
				//load it in array and sign it using the current signing authority provider
				byte[] licarray = new byte[ms.Length];
				ms.Position = 0;
				ms.Read(licarray, 0, (int)ms.Length);

				byte[] sig = key.SignData(licarray);

				//The header is an int value holding the length of the signature and the data
				BinaryWriter bw = new BinaryWriter(stream);

				// The length counts signature and data together, without the 4 header bytes;
				// LoadLicFile relies on this to split the block.
				bw.Write((int)(sig.Length + ms.Length));
				bw.Write(sig, 0, sig.Length);
				bw.Write(ms.ToArray(), 0, (int)ms.Length);
                
				ms.Close();
			}
		}
		
		/// <summary>
		/// Reads one block from the stream's current position; returns null for a block that is too
		/// short, too long, unsigned or has an unknown CryptoID. The stream is still advanced, so
		/// callers can loop.
		/// </summary>
		public static LicenseData LoadLicFile(Stream stream, 
			Dictionary<Guid, CryptoKeyProvider> keylist)
		{
			LicenseData res = null;
			BinaryReader br = new BinaryReader(stream);
			//read the next int value
			int nextlen = br.ReadInt32();
			//The block must hold the signature and fit in what is left of the stream
			if (nextlen < 128 || (stream.CanSeek && nextlen > stream.Length - stream.Position))
			{
				// Skipping to the end stops the callers' read loops rather than reading a corrupt
				// length again.
				if (stream.CanSeek)
					stream.Position = stream.Length;
				return null;
			}
			//read the rest of the license block as array
			byte[] licarray = new byte[nextlen];
			// Read may return fewer bytes on non-seekable streams; the remaining bytes of the
			// array then stay zero.
			br.Read(licarray, 0, nextlen);
			//Split the array into two part the sig and data
			byte[] sig = new byte[128];
			// The signature is taken to be the first 128 bytes of the block; providers with
			// another signature size would not split correctly.
			for (int i = 0; i < 128; i++)
				sig[i] = licarray[i];

			byte[] data = new byte[nextlen - 128];
			for (int i = 0; i < data.Length; i++)
				data[i] = licarray[i + 128];

			//Only deserialize data signed by one of the known key providers
			bool bSigned = false;
			// Deserialization runs only after some known provider accepts the signature, so
			// unsigned bytes never reach BinaryFormatter.
			foreach (CryptoKeyProvider candidate in keylist.Values)
			{
				if (candidate != null && candidate.ValidateData(data, sig))
				{
					bSigned = true;
					break;
				}
			}
			if (!bSigned)
				return null;

			//convert it to a memory stream
			MemoryStream ms = new MemoryStream(data, 0, data.Length, true);
			//Create the serializer
			IFormatter formatter = new BinaryFormatter();
			//Deserialize the current license and cast it to LicenseData
			res = (LicenseData)formatter.Deserialize(ms);
            ms.Close();

			if (res == null) return null;

			res._signedData = new byte[nextlen + 4];
			BitConverter.GetBytes(nextlen).CopyTo(res._signedData, 0);
			licarray.CopyTo(res._signedData, 4);

			//Search the key list for a matching keyprovider id
			CryptoKeyProvider key = null;
			// The license must name the provider that signed it; a valid signature from a
			// different key is rejected below.
			if (keylist.ContainsKey(res.CryptoID)) 
				key = keylist[res.CryptoID];
			//Invalid key, return null
			if (key == null)
				return null;

			//Assert the signature
			if (!key.ValidateData(data, sig))
				return null;

			return res;
		}

		[Serializable()]
		internal class DataStore
		{
			public string SerialNumber = "";
		}

		#region Public Properties
		internal byte[] SignedData 
		{
			get { return _signedData; }
		}

		internal DataStore Data
		{
			get
			{
				// Loaded once from the per-user store under AppID; when none exists, an empty
				// store is created and saved at once.
				if (_dataStore == null)
				{
					_dataStore = EasyLicenseProvider.LoadFromStore(
						_appID, _appID.GetHashCode()) as DataStore;
					if (_dataStore == null)
					{
						_dataStore = new DataStore();
						EasyLicenseProvider.SaveToStore(_appID, 
							_appID.GetHashCode(), _dataStore);
					}
				}
				return _dataStore;
			}
			// Assigning persists the value immediately; assigning null clears the cache so the
			// next read reloads from the store.
			set 
			{
				_dataStore = value;
				if (_dataStore != null)
				{
					EasyLicenseProvider.SaveToStore(_appID, 
						_appID.GetHashCode(), _dataStore);
				}
			}
		}
		
		public string LicenseSerial 
		{
			get	{ return _licenseSerial; }
			set { _licenseSerial = value; }
		}
		
		public string MachineID
		{
			get	{ return _machineID; }
			set { _machineID = value; }
		}
		
		public string SerialNumber
		{
			get { 
				// A serial saved in the per-user store overrides the one signed into the license;
				// an empty stored serial falls back to it.
				if (Data != null && Data.SerialNumber != "") 
				{
					return Data.SerialNumber; 
				}
				else
					return _licenseSerial;
			}
			set 
			{
				// Read, change and reassign, so the setter on Data writes the change back to the
				// store.
				DataStore ds = Data;
				ds.SerialNumber = value;
				Data = ds;
			}
		}
		
		public string IssuerURL
		{
			get { return _issueURL; }
			set { _issueURL = value; }
		}
		
		public string IssuerOrg
		{
			get { return _issueOrg; }
			set { _issueOrg = value; }
		}
		
		public NameValueCollection Values
		{
			get { return _values; }
			set { _values = value; }
		}
		
		public string ApplicationName
		{
			get { return _licenseName; }
			set { _licenseName = value; }
		}
		
		public string ApplicationDescription
		{
			get { return _licenseDesc; }
			set { _licenseDesc = value; }
		}
		
		public Guid AppID
		{
			get	{ return _appID; }
			set	{ _appID = value; }
		}

		public Guid CryptoID
		{
			get	{ return _cryptoID; }
			set	{ _cryptoID = value; }
		}

		public List<string> Components
		{
			get { return _components; }
			set { _components = value; }
		}

		public LicenseRestrictionLogical Restrictions
		{
			get { return _restrictions; }
			set { _restrictions = value; }
		}

		#endregion
		

	}


}
