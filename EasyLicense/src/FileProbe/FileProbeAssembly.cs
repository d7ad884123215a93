/*
 * Finds license sources ending in .elic and loads the licenses they hold, either from manifest
 * resources embedded in an assembly or from files in the folder that assembly was loaded from. The
 * probe type fixed at construction picks both the assembly (entry, the requested type's own, or
 * one taken from the call stack) and the source kind. GetFiles lists candidates, and OpenLicense
 * is then called with one of those names and the same requested type: resource names for the
 * embedded kinds, full paths for the folder kinds. OpenLicense reads every signed block in the
 * source and keeps the licenses whose component list admits the requested type.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;

namespace EasyLicense.FileProbe
{
    /// <summary>
    /// Summary description for FileProbeAssembly.
    /// </summary>
    public class FileProbeAssembly : IFileProbeSource
    {
        public enum ProbeType : int
        {
            TypeAssembly,
            CallingAssembly,
            EntryAssembly,
            TypeAssemblyFolder,
            CallingAssemblyFolder,
            EntryAssemblyFolder
        }

        private ProbeType _probeType;

        public FileProbeAssembly(ProbeType probeType)
        {
            _probeType = probeType;
        }

        public List<string> GetFiles(Type requestedType)
        {
            List<string> files = new List<string>();
            Assembly asm = null;
            // Any exception, such as a null entry assembly or an unreadable folder, is swallowed,
            // and the names gathered so far are returned, possibly none.
            try
            {
                switch (_probeType)
                {
                    case ProbeType.EntryAssembly:
                    case ProbeType.EntryAssemblyFolder:
                        asm = Assembly.GetEntryAssembly();
                        break;
                    case ProbeType.CallingAssembly:
                    case ProbeType.CallingAssemblyFolder:
                        // Skips two frames, then GetFrame(1) takes the next one, so the chosen
                        // assembly is that of the method three calls above GetFiles; adding or
                        // removing a call layer between the licensed code and this method changes
                        // which assembly is used.
                        StackTrace st = new StackTrace(2, false);
                        asm = st.GetFrame(1).GetMethod().DeclaringType.Assembly;
                        break;
                    case ProbeType.TypeAssembly:
                    case ProbeType.TypeAssemblyFolder:
                        asm = requestedType.Assembly;
                        break;
                }

                switch (_probeType)
                {
                    case ProbeType.TypeAssembly:
                    case ProbeType.CallingAssembly:
                    case ProbeType.EntryAssembly:
                        foreach (string res in asm.GetManifestResourceNames())
                        {
                            // EndsWith here is case-sensitive, so a resource ending in .ELIC is
                            // not listed.
                            if (res.EndsWith(".elic"))
                                files.Add(res);
                        }
                        break;
                    case ProbeType.TypeAssemblyFolder:
                    case ProbeType.CallingAssemblyFolder:
                    case ProbeType.EntryAssemblyFolder:
                        // Location gives an absolute path, so Directory.GetFiles returns full
                        // paths, which OpenLicense later opens directly.
                        foreach (string file in Directory.GetFiles(Path.GetDirectoryName(asm.Location)))
                        {
                            if (file.EndsWith(".elic"))
                                files.Add(file);
                        }
                        break;
                }
            }
            catch { }
            return files;
        }

        /// <summary>
        /// fileName must come from GetFiles on a probe of the same kind, because it is read as a
        /// resource name or a file path depending on _probeType. For the calling-assembly kinds the
        /// stack is walked as in GetFiles, so both calls must come through the same depth of calls
        /// to land on one assembly.
        /// </summary>
        public List<LicenseData> OpenLicense(string fileName, Type requestedType)
        {
            Assembly asm = null;
            switch (_probeType)
            {
                case ProbeType.EntryAssembly:
                case ProbeType.EntryAssemblyFolder:
                    asm = Assembly.GetEntryAssembly();
                    break;
                case ProbeType.CallingAssembly:
                case ProbeType.CallingAssemblyFolder:
                    StackTrace st = new StackTrace(2, false);
                    asm = st.GetFrame(1).GetMethod().DeclaringType.Assembly;
                    break;
                case ProbeType.TypeAssembly:
                case ProbeType.TypeAssemblyFolder:
                    asm = requestedType.Assembly;
                    break;
            }

            Stream stream = null;
            switch (_probeType)
            {
                case ProbeType.TypeAssembly:
                case ProbeType.CallingAssembly:
                case ProbeType.EntryAssembly:
                    stream = asm.GetManifestResourceStream(fileName);
                    break;
                case ProbeType.TypeAssemblyFolder:
                case ProbeType.CallingAssemblyFolder:
                case ProbeType.EntryAssemblyFolder:
                    stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    break;
            }

            List<LicenseData> licData = new List<LicenseData>();
            try
            {
                // Reads signed blocks back to back until the end. LoadLicFile consumes one block
                // per call, or jumps to the end on a bad length, and returns null for blocks it
                // rejects; those are dropped.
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
                // Closed in finally, so the file or resource stream is released even when reading
                // a block throws.
                stream.Close();
            }

            List<LicenseData> prevalidated = new List<LicenseData>();
            foreach (LicenseData data in licData)
            {
                // Keeps only licenses whose Components list is empty, contains "*", or names
                // requestedType.FullName exactly.
                if (data.PreValidate(requestedType))
                    prevalidated.Add(data);
            }

            return prevalidated;
        }
    }
}
