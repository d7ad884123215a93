/*
 * SOAP registration endpoint. It reads the key package from App_Data, indexes each container's
 * CryptoKeyProvider by KeyID, and asks LicenseData.LoadLicFile to read the submitted license bytes
 * with those keys. The result only reports whether a license could be loaded, and newLicense is
 * always returned as null.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using EasyLicense;


namespace EasyLicense.Server
{
    [WebService(Namespace = "http://www.BelvoNo.com/EasyLicense/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class RegistrationServer : System.Web.Services.WebService
    {
        public RegistrationServer(){}

        [WebMethod]
        public virtual bool Register(byte[] curLicense, out byte[] newLicense, string serialNumber, string regInfoXml)
        {
            IFormatter ser = new BinaryFormatter();
            // The package is read again on every call; FileMode.Open throws if the file is
            // missing, before any other work is done.
            FileStream inFile = new FileStream(Context.Server.MapPath("App_Data\\Package.epkg"), FileMode.Open, FileAccess.Read);
            List<KeyContainer> keyContainerList = (List<KeyContainer>)ser.Deserialize(inFile);
            inFile.Close();

            // list of all the keys stored in the package
            Dictionary<Guid, CryptoKeyProvider> KeyProviderList = new Dictionary<Guid,CryptoKeyProvider>();
            // Containers that share a KeyID overwrite earlier entries, so the last one in the list
            // wins.
            foreach (KeyContainer keyStore in keyContainerList)
                KeyProviderList[keyStore.cryptoKey.KeyID] = keyStore.cryptoKey;
            using (MemoryStream inStream = new MemoryStream(curLicense))
            {
                // load the license file
                LicenseData license = LicenseData.LoadLicFile(inStream, KeyProviderList);
                inStream.Close();
                newLicense = null;
                // Returns false only when LoadLicFile returns null.
                if (license != null)
                    return true;
                else
                return false;
            }
        }
    }
}
