/*
 * Finds .elic files in an EasyLicense folder under the common program files directory and loads
 * the licenses they contain. GetFiles ignores requestedType. OpenLicense reads every record in one
 * file and keeps only those whose PreValidate accepts the requested type.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EasyLicense.FileProbe
{
    public class FileProbeSharedFolder : IFileProbeSource
    {
        #region IFileProbeSource Members

        public List<string> GetFiles(Type requestedType)
        {
            List<string> fileList = new List<string>();
            try
            {
                // Any failure here, such as a missing folder, is swallowed and yields an empty
                // list.
                string[] files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\EasyLicense");

                foreach (string fileName in files)
                {
                    // EndsWith with a plain string is case-sensitive, so a file ending in .ELIC is
                    // skipped.
                    if (fileName.EndsWith(".elic"))
                        fileList.Add(fileName);
                }
            }
            catch { }
            
            return fileList;
        }

        public List<LicenseData> OpenLicense(string fileName, Type requestedType)
        {
            // read all licenses in the file
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            List<LicenseData> licList = new List<LicenseData>();

            try
            {
                // A file may hold several licenses back to back. Reading continues until the
                // position reaches the stream length, and null results are dropped.
                while (fs.Position < fs.Length)
                {
                    LicenseData _license = LicenseData.LoadLicFile(fs, EasyLicenseProvider.GetKeyProviderList());
                    if (_license != null)
                        licList.Add(_license);
                }
            }
            finally
            {
                fs.Close();
            }

            // preliminary check
            List<LicenseData> validList = new List<LicenseData>();
            foreach (LicenseData _license in licList)
            {
                if (_license.PreValidate(requestedType))
                    validList.Add(_license);
            }
            return validList;
        }

        #endregion
    }
}
