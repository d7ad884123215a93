/*
 * Holds a license file's raw bytes together with the licenses read from it.
 */
using System.Collections.Generic;

namespace EasyLicense
{
    class LicenseContainer
    {
        public byte[] rawData;
        public List<LicenseData> licenses;
    }
}
