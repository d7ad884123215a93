/*
 * License probe that searches a caller-supplied list of folders. GetFiles lists every .elic file
 * directly inside each folder, in list order. OpenLicense reads all license records from one such
 * file using the loaded key providers, then keeps only those whose PreValidate accepts the
 * requested type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace EasyLicense.FileProbe
{
    /// <summary>
    /// Probe via custom folder list
    /// </summary>
    public class FileProbeFolderList : IFileProbeSource
    {
        private List<String> _folderList = new List<String>();

        public FileProbeFolderList (List<String> folderList)
        {
            // The caller's list object is kept, not copied, so later changes to that list change
            // which folders are searched.
            _folderList = folderList;
        }

        #region IFileProbeSource Members

        public List<string> GetFiles(Type requestedType)
        {
            List<string> filesFound = new List<string>();

            foreach (String curPath in _folderList)
            {
                // Only the top level of each folder is listed, and the suffix test is
                // case-sensitive.
                foreach (string file in Directory.GetFiles(curPath))
                {
                    if (file.EndsWith(".elic"))
                    {
                        filesFound.Add(file);
                    }
                }
            }
            return filesFound;
        }

        public List<LicenseData> OpenLicense(string fileName, Type requestedType)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            List<LicenseData> curDataList = new List<LicenseData>();

            LicenseData curData;
            try
            {
                // A file may hold several licenses back to back. Reading continues until the
                // stream position reaches the length, and records that load as null are skipped.
                while (fs.Position < fs.Length)
                {
                    curData = LicenseData.LoadLicFile(fs, EasyLicenseProvider.GetKeyProviderList());
                    if(curData!=null)
                        curDataList.Add(curData);
                }
            }
            finally
            {
                // The file is closed even if parsing throws. Filtering by type happens only after
                // it is closed.
                fs.Close();
            }

            List<LicenseData> retList = new List<LicenseData>();

            foreach (LicenseData curLic in curDataList)
            {
                if (curLic.PreValidate(requestedType))
                {
                    retList.Add(curLic);
                }
            }
            return retList;
        }
        #endregion
    }
}
