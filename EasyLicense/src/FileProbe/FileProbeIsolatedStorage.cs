/*
 * Finds and loads license files kept in isolated storage scoped by user and assembly. GetFiles
 * lists the stored names ending in .elic, and OpenLicense opens one of those names in the same
 * scope, reads its license blocks with the provider's key list, and keeps the ones that
 * prevalidate for the requested type. Each method opens the store itself, so they share no state.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Reflection;

namespace EasyLicense.FileProbe
{
    /// <summary>
    /// Summary description for FileProbeIsolatedStorage.
    /// </summary>
    public class FileProbeIsolatedStorage : IFileProbeSource
    {
        public FileProbeIsolatedStorage()
        {
        }

        public List<string> GetFiles(Type requestedType)
        {
            List<string> files = new List<string>();
            //Open the isolated storage and loop through and load the files
            IsolatedStorageFile store = IsolatedStorageFile.GetStore(
                IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
                null, null);
            // A null store gives an empty list.
            if (store != null)
            {
                // The pattern is matched against file names at the store's root only.
                string[] licfiles = store.GetFileNames("*.elic");
                if (licfiles != null)
                    files.AddRange(licfiles);
            }
            return files;
        }

        public List<LicenseData> OpenLicense(string fileName, Type requestedType)
        {
            List<LicenseData> prevalidated = new List<LicenseData>();
            //Open the isolated storage and loop through and load the files
            IsolatedStorageFile store = IsolatedStorageFile.GetStore(
                IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
                null, null);
            if (store != null)
            {

                // A name missing from the store throws here, outside the try, so the error goes to
                // the caller.
                IsolatedStorageFileStream stream =
                    new IsolatedStorageFileStream(fileName, FileMode.Open, store);
                List<LicenseData> licData = new List<LicenseData>();

                // Reads every block in the file, the same way as the assembly probe.
                try
                {
                    while (stream.Position < stream.Length)
                    {
                        LicenseData data = LicenseData.LoadLicFile(stream,
                            EasyLicenseProvider.GetKeyProviderList());
                        if (data != null)
                            licData.Add(data);
                    }
                }
                finally
                {
                    stream.Close();
                }

                foreach (LicenseData data in licData)
                {
                    // Licenses failing PreValidate are dropped; if none pass, the list is empty.
                    if (data.PreValidate(requestedType))
                        prevalidated.Add(data);
                }
            }

            return prevalidated;
        }
    }
}
