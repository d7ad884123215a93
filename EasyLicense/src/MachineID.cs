/*
 * Builds a machine fingerprint and provides host lookups used by the restrictions. MachineID reads
 * three values through WMI at construction and joins them: the volume serial of drive C, the MAC
 * of the first IP-enabled adapter, and the processor ID of the first processor. Activation
 * compares this string with the one stored in a license. Utils also returns the host name, the
 * domain name, every adapter's MAC address and every unicast IP address.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Net;

namespace EasyLicense
{
    [Serializable]
    public class MachineID
    {
        private string _machineID;
        public MachineID()
        {
            // The parts are joined without separators, and the WMI queries run only here, so later
            // GetMachineID calls return the same string.
            _machineID = Utils.GetVolumeSerial(null) + Utils.GetMACAddress() + Utils.GetCPUId();
        }

        public string GetMachineID()
        {
            return _machineID;
        }
    }

    public class Utils
    {
        public static string GetVolumeSerial(string strDriveLetter)
        {
            // A null or empty letter defaults to C, which gives the WMI path
            // win32_logicaldisk.deviceid="C:".
            if (strDriveLetter == "" || strDriveLetter == null)
            {
                strDriveLetter = "C";
            }
            ManagementObject disk = new ManagementObject(
                "win32_logicaldisk.deviceid=\"" + strDriveLetter + ":\"");
            disk.Get();
            return (disk["VolumeSerialNumber"].ToString());
        }

        public static string GetMACAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"); 
            ManagementObjectCollection moc = mc.GetInstances(); 
            string MACAddress = String.Empty; 
            foreach (ManagementObject mo in moc)
            {
                // Only the first adapter with IPEnabled true supplies the address, but the loop
                // still visits and disposes every adapter object.
                if (MACAddress == String.Empty)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        MACAddress = mo["MacAddress"].ToString();
                    }
                }
                mo.Dispose();
            }
            // Colons are removed, so the fingerprint holds the address as bare hex digits. With no
            // IP-enabled adapter the result is empty.
            MACAddress = MACAddress.Replace(":", String.Empty);
            return (MACAddress);
        }

        public static string GetCPUId()
        {
            string cpuInfo = String.Empty;
            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                if (cpuInfo == String.Empty)
                {
                    // only return cpuInfo from first CPU
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                }
            }
            return cpuInfo;
        }
    
        public static string GetHostName()
        {
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            return computerProperties.HostName;
        }

        public static string GetDomainName()
        {
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();     
            return computerProperties.DomainName;
        }

        public static List<PhysicalAddress> GetMACAddresses()
        {
            List<PhysicalAddress> macList = new List<PhysicalAddress>();
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            if ((nics != null) && (nics.Length > 0))
            {
                foreach (NetworkInterface adapter in nics)
                {
                    // Every interface is added in enumeration order, with no filtering by type or
                    // state.
                    macList.Add(adapter.GetPhysicalAddress());
                }
            }

            return macList;
        }

        public static List<IPAddress> GetIPAddress()
        {
            List<IPAddress> ipList = new List<IPAddress>();

            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            if ((nics != null) && (nics.Length > 0))
            {
                foreach (NetworkInterface adapter in nics)
                {
                    // All unicast addresses of every interface are collected, IPv4 and IPv6 alike,
                    // with no filtering by interface state.
                    foreach (UnicastIPAddressInformation unicast in adapter.GetIPProperties().UnicastAddresses)
                    {
                        ipList.Add(unicast.Address);
                    }
                }
            }

            return ipList;
        }
    }
}
