// Stand-in for the Windows WMI service (System.Management): WMI does not exist on this machine.
// Win32_DiskDrive answers one object per disk image that an appSettings key \\.\PhysicalDriveN points at;
// Win32_LogicalDisk answers this machine's mounted drives.

using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// Runs a WQL query of the form SELECT * FROM class
    /// </summary>
    public class ManagementObjectSearcher
    {
        private const string PhysicalDrivePrefix = @"\\.\PhysicalDrive";
        private readonly WqlObjectQuery m_objQuery;

        /// <summary>
        /// Creates the searcher for a query
        /// </summary>
        /// <param name="query">The query</param>
        public ManagementObjectSearcher(WqlObjectQuery query)
        {
            m_objQuery = query;
        }

        /// <summary>
        /// Runs the query
        /// </summary>
        /// <returns>The objects of the queried class</returns>
        public ManagementObjectCollection Get()
        {
            string[] words = m_objQuery.QueryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string wmiClass = words[words.Length - 1];
            List<ManagementObject> objects = new List<ManagementObject>();
            if (string.Equals(wmiClass, "Win32_DiskDrive", StringComparison.OrdinalIgnoreCase))
                AddDiskDrives(objects);
            else if (string.Equals(wmiClass, "Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase))
                AddLogicalDisks(objects);
            return new ManagementObjectCollection(objects);
        }

        /// <summary>
        /// One Win32_DiskDrive object per configured \\.\PhysicalDriveN image that exists, in the order of N
        /// </summary>
        private static void AddDiskDrives(List<ManagementObject> objects)
        {
            SortedDictionary<int, string> images = new SortedDictionary<int, string>();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                int index;
                if (key.StartsWith(PhysicalDrivePrefix, StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(key.Substring(PhysicalDrivePrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out index)
                    && File.Exists(ConfigurationManager.AppSettings[key]))
                    images[index] = ConfigurationManager.AppSettings[key];
            }

            foreach (KeyValuePair<int, string> image in images)
            {
                string deviceID = @"\\.\PHYSICALDRIVE" + image.Key;
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("Index", (uint)image.Key);
                properties.Add("Name", deviceID);
                properties.Add("DeviceID", deviceID);
                properties.Add("Size", (ulong)new FileInfo(image.Value).Length);
                properties.Add("MediaType", "Fixed hard disk media");
                properties.Add("Model", "Disk image " + Path.GetFileName(image.Value));
                objects.Add(new ManagementObject(properties));
            }
        }

        /// <summary>
        /// One Win32_LogicalDisk object per mounted drive of this machine that is ready
        /// </summary>
        private static void AddLogicalDisks(List<ManagementObject> objects)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (!drive.IsReady)
                        continue;
                    string deviceID = drive.Name.TrimEnd('\\');
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    properties.Add("DeviceID", deviceID);
                    properties.Add("Caption", deviceID);
                    properties.Add("Name", deviceID);
                    properties.Add("VolumeName", drive.VolumeLabel);
                    properties.Add("Size", (ulong)drive.TotalSize);
                    properties.Add("FreeSpace", (ulong)drive.TotalFreeSpace);
                    objects.Add(new ManagementObject(properties));
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
