/*
 * Web service side of activation. Activate loads the key containers from
 * App_Data\ActivationPackage.epkg with BinaryFormatter, builds a map from key ID to key provider,
 * and reports whether the submitted license bytes parse as a license with those keys. newLicense
 * is always set to null, so a successful call returns no replacement license.
 */
using System;
using System.Web.Services;
using System.Collections.Generic;
using EasyLicense;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;

namespace EasyLicense.Server
{
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [WebService(Namespace = "http://www.BelvoNo.com/EasyLicense/")]
    public class ActivationServer : System.Web.Services.WebService 
    {
        public ActivationServer()
        {
           
        }

        /// <summary>
        /// The method is virtual, so a derived service can override this check.
        /// </summary>
        [WebMethod]
        public virtual bool Activate(byte[] curLicense, out byte[] newLicense, string machineID)
        {
            IFormatter formatter = new BinaryFormatter();
            FileStream fs = new FileStream(Context.Server.MapPath("App_Data\\ActivationPackage.epkg"), FileMode.Open, FileAccess.Read);
            List<KeyContainer> ContList = (List<KeyContainer>)formatter.Deserialize(fs);
            fs.Close();

            Dictionary<Guid, CryptoKeyProvider> provList = new Dictionary<Guid, CryptoKeyProvider>();
            foreach (KeyContainer cont in ContList)
            {
                // A later container with the same KeyID replaces an earlier one.
                provList[cont.cryptoKey.KeyID] = cont.cryptoKey;
            }
            
            MemoryStream ms = new MemoryStream(curLicense);
            LicenseData inLic = LicenseData.LoadLicFile(ms, provList);
            ms.Close();

            newLicense = null;
            if (inLic != null)
            {
                return true;
            }
            return false;
        }
    }
}
