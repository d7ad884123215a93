/*
 * Contract for finding license file paths for a type and for loading licenses from one of those
 * files.
 */
using System;
using System.Collections.Generic;

namespace EasyLicense.FileProbe
{
    interface IFileProbeSource
    {
        List<string> GetFiles(Type requestedType);
        List<LicenseData> OpenLicense(string fileName, Type requestedType);
    }
}
