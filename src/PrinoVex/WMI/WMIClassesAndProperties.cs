/*
 * Enums whose member names match WMI disk classes and their properties, so ToString() yields the
 * class or property name as text.
 */
namespace PrinoVex.WMI
{
    public enum WMIClassesEnum
    {
        Win32_LogicalDisk = 0,
        Win32_DiskDrive = 1,
        /// <summary>
        /// Gets the value 2 by following Win32_DiskDrive.
        /// </summary>
        Win32_DiskPartition
    }

    /// <summary>
    /// List of values used in Win32_LogicalDisk, Win32_DiskDrive and Win32_DiskPartition
    /// WMI classes
    /// </summary>
    public enum WMIClassesDiskPropertiesEnum
    {
        DiskIndex = 0,
        Type = 1,
        StartingOffset = 2,
        Size = 3
    }

    /// <summary>
    /// Values run from 0 to 15 without gaps.
    /// </summary>
    public enum WMIClassesPropertiesEnum
    {
        Caption = 0,
        Description = 1,
        DeviceID = 2,
        DriveType = 3,
        FileSystem = 4,
        FreeSpace = 5,
        MediaType = 6,
        Name = 7,
        Size = 8,
        SystemName = 9,
        VolumeDirty = 10,
        VolumeName = 11,
        VolumeSerialNumber = 12,
        Status = 13,
        Index = 14,
        Model = 15        
    }
}
