/*
 * License provider for the .NET component licensing model. GetLicense first returns a cached
 * license for the type. Otherwise it loads the embedded .ekey key stores once, gathers candidate
 * license data from a fixed sequence of probe sources, and asks each candidate in turn for a
 * license, caching the first success. The loaded key providers are held statically and handed to
 * license parsing and serial checks through GetKeyProvider and GetKeyProviderList. Static
 * isolated-storage helpers, scoped to user and assembly, persist per-application state objects and
 * activated license files for the restriction classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Permissions;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using EasyLicense.FileProbe;
using System.Reflection;

namespace EasyLicense
{
    /// <summary>
    /// License Provider
    /// </summary>
    public class EasyLicenseProvider : LicenseProvider
    {
        //cache data for performance
        private static Dictionary<Type, List<LicenseData>> _licenseCache = new Dictionary<Type, List<LicenseData>>();
		/// <summary>
		/// Null until ReadKeyData first runs. GetKeyProvider and GetKeyProviderList read it as is,
		/// so they depend on GetLicense having run at least once.
		/// </summary>
		private static Dictionary<Guid, CryptoKeyProvider> _keyData = null;

        /// <summary>
        /// Declared before _probeList because static initializers run in text order, so this list
        /// exists when FileProbeFolderList captures it. The probe keeps that list object: folders
        /// added to it are searched, but a list assigned later through the setter is not seen by
        /// the probe.
        /// </summary>
        private static List<string> _customFolderList = new List<string>();
        public static List<string> CustomFolderList
        {
            get { return EasyLicenseProvider._customFolderList; }
            set { EasyLicenseProvider._customFolderList = value; }
        }

		#region Private Members
        /// <summary>
        /// The order in which licenses will be searched
        /// </summary>
        private static IFileProbeSource[] _probeList = new IFileProbeSource[] {
            new FileProbeIsolatedStorage(), 
            new FileProbeAssembly(FileProbeAssembly.ProbeType.TypeAssemblyFolder),
            new FileProbeAssembly(FileProbeAssembly.ProbeType.CallingAssemblyFolder),
           new FileProbeAssembly(FileProbeAssembly.ProbeType.EntryAssemblyFolder),
            new FileProbeFolderList (_customFolderList),
            new FileProbeSharedFolder(),
            new FileProbeAssembly(FileProbeAssembly.ProbeType.TypeAssembly)
        };

		/// <summary>
		/// Reads all key stores in the application
		/// </summary>
		private void ReadKeyData()
		{
			// Key stores are read only once per process, so assemblies loaded after the first
			// successful scan are not searched.
			if (_keyData != null)
				return;

            Dictionary<Guid, CryptoKeyProvider> provList = new Dictionary<Guid, CryptoKeyProvider>();

			// Every assembly already loaded in the current AppDomain is scanned for manifest
			// resources whose names end in .ekey.
			foreach (System.Reflection.Assembly assy in AppDomain.CurrentDomain.GetAssemblies())
			{
                Stream fileStream;
                CryptoKeyProvider provider;

                foreach (string file in assy.GetManifestResourceNames())
				{
                    if (file.EndsWith(".ekey"))
					{
						fileStream = assy.GetManifestResourceStream(file);
                        if (fileStream != null)
                        {
                            provider = CryptoKeyProvider.LoadKeyFile(fileStream);
							// Providers are keyed by KeyID, so a later store with the same ID
							// replaces an earlier one.
							provList[provider.KeyID] = provider;
                            fileStream.Close();
                            fileStream = null;
                            // Only the first .ekey resource that yields a stream is loaded from
                            // each assembly; the break moves on to the next assembly.
                            break;
                        }
					}
				}

			}

			// Assigned only after the full scan, so if loading throws, _keyData stays null and the
			// next call scans again.
			_keyData = provList;
		}

        /// <summary>
        /// Get License Data using defined search order
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<LicenseData> GetLicenseData(Type type)
        {
            // Results from all sources are concatenated in _probeList order: isolated storage, the
            // type's assembly folder, the calling and entry assembly folders, the custom folder
            // list, the shared folder, then the type's own assembly. GetLicense tries them in that
            // order, so earlier sources win.
            List<LicenseData> licData = new List<LicenseData>();
            List<string> fileList;
            List<LicenseData> fileLic;

            //use defined order for filename lookup
            foreach (IFileProbeSource fileProbe in _probeList)
            {
                fileList = fileProbe.GetFiles(type);
                foreach (string file in fileList)
                {
                    // One file can hold several licenses; the probe returns the ones it keeps for
                    // this type.
                    fileLic = fileProbe.OpenLicense(file, type);
                    licData.AddRange(fileLic);
                }
            }

            return licData;
        }
		#endregion

		#region IsolatedStorage Methods
		/// <summary>
		/// Used to store data in isolated storage
		/// </summary>
		/// <param name="appId"></param>
		/// <param name="compId"></param>
		/// <param name="data"></param>
		public static void SaveToStore(Guid appId, int compId, object data)
		{
            // User plus assembly scope gives each user and each assembly identity a separate
            // store.
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User
                | IsolatedStorageScope.Assembly, null, null);
            if (isoStore != null)
            {
                // The name is built from the application ID and a component number; for example,
                // compId 1 gives License.<appId>.1. LoadFromStore and DeleteFromStore rebuild the
                // same name.
                string fileName = "License." + appId.ToString() + "." + compId.ToString();
                IsolatedStorageFileStream file = new IsolatedStorageFileStream(fileName, FileMode.Create, isoStore);
                IFormatter formatter = new BinaryFormatter();

                // BinaryFormatter writes the whole object graph, so data must be serializable.
                // FileMode.Create replaces any earlier file with the same name.
                formatter.Serialize(file, data);
                file.Close();
            }
          }

        public static void SaveLicenseToStore(LicenseData lic)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User
                | IsolatedStorageScope.Assembly, null, null);
            if (isoStore != null)
            {
                // The license is stored as LicenseData.<AppID>.elic, so a newer license for the
                // same application overwrites the older one. Only the signed bytes are written,
                // not a serialized object.
                string fileName = "LicenseData." + lic.AppID + ".elic";
                IsolatedStorageFileStream file = new IsolatedStorageFileStream(fileName, FileMode.Create, isoStore);
                file.Write(lic.SignedData, 0, lic.SignedData.Length);
                file.Close();
            }
        }
		/// <summary>
		/// Load stored data from isolated storage
		/// </summary>
		/// <param name="appId"></param>
		/// <param name="compId"></param>
		/// <returns></returns>
		public static object LoadFromStore(Guid appId, int compId)
		{

            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User
                | IsolatedStorageScope.Assembly, null, null);
			if (isoStore != null)
			{
                String fileName = "License." + appId.ToString() + "." + compId.ToString();
                // GetFileNames with the exact name works as an existence check, so a missing entry
                // returns null instead of failing on open.
                String[] filesInStore = isoStore.GetFileNames(fileName);

                if ((filesInStore == null) || (filesInStore.Length == 0))
				{
					return null;
				}
                IsolatedStorageFileStream file = new IsolatedStorageFileStream(fileName, FileMode.Open, isoStore);
                IFormatter formatter = new BinaryFormatter();
                // The value is returned as a plain object. Callers cast it with as, so a stored
                // object of another type also reads back as null.
                object outData = formatter.Deserialize(file);
                file.Close();

                return outData;
            }
			return null;
		}
		/// <summary>
		/// Delete item from isolated storage
		/// </summary>
		/// <param name="appId"></param>
		/// <param name="compId"></param>
		public static void DeleteFromStore(Guid appId, int compId)
		{
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User
                | IsolatedStorageScope.Assembly, null, null);
			if (isoStore != null)
			{
                String fileName = "License." + appId.ToString() + "." + compId.ToString();
                String[] filesInStore = isoStore.GetFileNames(fileName);
                if ((filesInStore != null) && (filesInStore.Length > 0))
                {
                    // The file is deleted only when present, so removing a missing entry does
                    // nothing.
                    isoStore.DeleteFile(fileName);
                }
            }
		}

        /// <summary>
        /// Clear isolated storage
        /// </summary>
        public static void EmptyStore()
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User
                | IsolatedStorageScope.Assembly, null, null);
            if (isoStore != null)
            {
                // The * pattern matches every file in this user-and-assembly store, so both state
                // objects and stored .elic licenses are removed.
                String fileName = "*";
                String[] filesInStore = isoStore.GetFileNames(fileName);
                if ((filesInStore != null) && (filesInStore.Length > 0))
                {
                    foreach (string file in filesInStore)
                    {
                        isoStore.DeleteFile(file);
                    }
                }
            }
        }
		#endregion

		#region Public Members
		/// <summary>
		/// Get's the configured license
		/// </summary>
		/// <param name="context"></param>
		/// <param name="type"></param>
		/// <param name="instance"></param>
		/// <param name="allowExceptions"></param>
		/// <returns></returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			RuntimeLicense _license = null;

            //check license cache first
            _license = LicenseCache.GetLicense(type);
            // A license already cached for the type is returned before any key loading or file
            // probing.
            if (_license != null)
                return _license;

			//read application license keys
			ReadKeyData();

            //get list of raw licenses
            List<LicenseData> licenseList = GetLicenseData(type);
            // An empty candidate list throws LicenseException at once, whatever allowExceptions
            // says.
            if ((licenseList == null) || (licenseList.Count == 0))
            {
                throw new LicenseException(type, instance, "No licenses found!");
            }

            //validate license list
            bool bRestart = true;
            // Each pass tries the candidates in order and stops at the first one that yields a
            // license. A restriction that sets bRestart, as activation does after a successful
            // activation event, makes the whole list be tried again from the start.
            while (bRestart)
            {
                bRestart = false;
                _license = null;
                foreach (LicenseData curLicData in licenseList)
                {
                    _license = (RuntimeLicense)curLicData.GetLicense(context, type, instance, ref bRestart);
                    if (_license != null)
                        break;
                }
            }

			//if couldn't validat evalid license, throw exception
			if (_license == null)
			{
				throw new LicenseException(type, instance, "No valid licenses found for type");
			}

            // Only successful results are cached. A failure throws, so the next request probes
            // again.
            LicenseCache.SetLicense(type, _license);

			return _license;
		}

		/// <summary>
		/// Used to retrieve saved Key Interface
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
        public static CryptoKeyProvider GetKeyProvider(Guid Id)
		{
			// This needs ReadKeyData to have run, because _keyData is read as is. An unknown ID
			// returns null.
			if (_keyData.ContainsKey(Id))
                return _keyData[Id];
            return null;
		}

		/// <summary>
		/// Used to retrieve all key interfaces
		/// </summary>
		/// <returns></returns>
        internal static Dictionary<Guid, CryptoKeyProvider> GetKeyProviderList()
		{
			// Returns the shared dictionary itself, which is null before the first key scan. The
			// probes and activation pass it to LicenseData.LoadLicFile to find keys.
			return _keyData;
		}
		#endregion


    }
}
