/*
 * Builds a machine identifier from WMI: a disk drive serial number, or, when that comes back
 * empty, the MAC address of the first IP-enabled network adapter. Both methods log failures
 * through ExceptionLogger instead of throwing, so the worst result is an empty string.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;

namespace SysLicensGeneration
{
    public class HDDSerialNumber
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getSerialNumber()
        {
            string serialNo = null;

            try
            {

                //WMI query for getting Hard disk serial number
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive");
                // Each drive overwrites serialNo, so with several disks the last one WMI
                // enumerates wins.
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    //serial number
                    serialNo = wmi_HD["SerialNumber"].ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("HDDSerialNumber", "getSerialNumber", ex);
            }
            // Empty means no drives, a blank serial or an exception before any assignment; if a
            // later drive threw, an earlier serial is kept.
            if (String.IsNullOrEmpty(serialNo))
                serialNo = getNetworkAdapter();
            return serialNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getNetworkAdapter()
        {
            string Mac = string.Empty;
            try
            {
                ManagementObjectSearcher ms = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_NetworkAdapterConfiguration");
                ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection objMOC = ms.Get();

                foreach (ManagementObject objMO in objMOC)
                {
                    // Once a MAC is found, later adapters are skipped but still disposed.
                    if (Mac == string.Empty)
                    {
                        if ((bool)objMO["IPEnabled"])
                            Mac = objMO["MacAddress"].ToString();
                    }

                    objMO.Dispose();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("HDDSerialNumber", "getNetworkAdapter", ex);
            }

            // Stays string.Empty when no adapter is IP-enabled or the query failed.
            return Mac;
        }

    }
}
