// Stand-in for WMI (System.Management): reads the Win32 classes that EasyLicense.Utils asks for
// (Win32_LogicalDisk, Win32_NetworkAdapterConfiguration, Win32_Processor) from this Linux machine.
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;

namespace System.Management
{
    internal static class Win32Classes
    {
        public static List<Dictionary<string, object>> GetInstances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_logicaldisk":
                    return LogicalDisks();
                case "win32_networkadapterconfiguration":
                    return NetworkAdapters();
                case "win32_processor":
                    return Processors();
            }
            throw new InvalidOperationException("Invalid class: " + className);
        }

        private static Dictionary<string, object> NewInstance()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The root file system stands for drive C:; its serial is the first eight hex digits of
        /// the machine's id, as a volume serial has eight.
        /// </summary>
        private static List<Dictionary<string, object>> LogicalDisks()
        {
            string id = null;
            foreach (string file in new string[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(file))
                {
                    id = File.ReadAllText(file).Trim();
                    break;
                }
            }
            if (string.IsNullOrEmpty(id) || id.Length < 8)
                throw new InvalidOperationException("No machine id found for the root file system");
            Dictionary<string, object> disk = NewInstance();
            disk["DeviceID"] = "C:";
            disk["VolumeSerialNumber"] = id.Substring(0, 8).ToUpperInvariant();
            return new List<Dictionary<string, object>> { disk };
        }

        /// <summary>
        /// One instance per adapter other than loopback; IPEnabled where it is not down and has an
        /// address. MacAddress is written as WMI writes it, 00:11:22:33:44:55.
        /// </summary>
        private static List<Dictionary<string, object>> NetworkAdapters()
        {
            List<Dictionary<string, object>> adapters = new List<Dictionary<string, object>>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                Dictionary<string, object> adapter = NewInstance();
                adapter["MacAddress"] = BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':');
                adapter["IPEnabled"] = nic.OperationalStatus != OperationalStatus.Down
                    && nic.GetIPProperties().UnicastAddresses.Count > 0;
                adapters.Add(adapter);
            }
            return adapters;
        }

        // CPUID leaf 1 EDX feature bits, in bit order, by their /proc/cpuinfo names
        private static readonly string[] s_edxFlags = {
            "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep",
            "mtrr", "pge", "mca", "cmov", "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx",
            "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };

        /// <summary>
        /// One instance per processor block of /proc/cpuinfo. ProcessorId is CPUID leaf 1 EDX and
        /// EAX on x86, as WMI gives it, and the main id register (MIDR) on Arm.
        /// </summary>
        private static List<Dictionary<string, object>> Processors()
        {
            List<Dictionary<string, object>> processors = new List<Dictionary<string, object>>();
            foreach (string block in File.ReadAllText("/proc/cpuinfo").Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Dictionary<string, string> info = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string line in block.Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                        info[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                string id;
                if (info.ContainsKey("cpu family"))
                    id = X86Id(info);
                else if (info.ContainsKey("CPU implementer"))
                    id = ArmId(info);
                else
                    continue;
                Dictionary<string, object> processor = NewInstance();
                processor["ProcessorId"] = id;
                processors.Add(processor);
            }
            return processors;
        }

        private static string X86Id(Dictionary<string, string> info)
        {
            int family = int.Parse(info["cpu family"]), model = int.Parse(info["model"]);
            uint eax = (uint)int.Parse(info["stepping"]) | (uint)(model & 0xF) << 4 | (uint)(model >> 4) << 16;
            eax |= family > 15 ? 0xFu << 8 | (uint)(family - 15) << 20 : (uint)family << 8;
            uint edx = 0;
            List<string> flags = new List<string>(info.ContainsKey("flags") ? info["flags"].Split(' ') : new string[0]);
            for (int bit = 0; bit < s_edxFlags.Length; bit++)
            {
                if (s_edxFlags[bit] != "" && flags.Contains(s_edxFlags[bit]))
                    edx |= 1u << bit;
            }
            return edx.ToString("X8") + eax.ToString("X8");
        }

        private static string ArmId(Dictionary<string, string> info)
        {
            Func<string, uint> field = name => info.ContainsKey(name) ? Convert.ToUInt32(info[name], info[name].StartsWith("0x") ? 16 : 10) : 0;
            uint midr = field("CPU implementer") << 24 | field("CPU variant") << 20 | 0xFu << 16
                | field("CPU part") << 4 | field("CPU revision");
            return midr.ToString("X16");
        }
    }
}
