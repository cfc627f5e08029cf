/*
 * Flag and code values for component, disk, extent and volume records in the dynamic-disk
 * database, held in the uint or byte widths that each enum declares.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Storage.Dynamic.Database.Records
{
    #region Component

    /// <summary>
    /// Single-bit values without the Flags attribute, so a combined value such as 0x06 prints as
    /// the number 6 from ToString().
    /// </summary>
    public enum ComponentFlags : uint
    {
        Recover = 0x000000000002,
        IOFail  = 0x000000000004,
        Pending = 0x000000000008
    }

    #endregion

    #region Disk

    public enum DiskFlags : uint
    {
        Reserved      = 0x000000000001,
        Spare         = 0x000000000002,
        Failing       = 0x000000000004,
        EncapPending  = 0x000000000008,
        MergeRequired = 0x000000000010,
        Removed       = 0x000000000100,
        Detached      = 0x000000000200
    }

    #endregion

    #region Extent

    /// <summary>
    /// Marked as Flags, so combined values print as lists of names; 0x18 gives "Recover, KDetach".
    /// </summary>
    [Flags]
    public enum ExtentFlags : uint
    {
        Recover      = 0x000000000008,
        KDetach      = 0x000000000010,
        Relocate     = 0x000000000020,
        BootExtended = 0x000000000040,
        OrigBoot     = 0x000000000100,
        Volatile     = 0x000000001000
    }

    #endregion

    #region Volume

    /// <summary>
    /// RAW and FAT16 share 0x06, so a stored 0x06 cannot tell them apart, and ToString() returns
    /// only one of the two names.
    /// </summary>
    public enum PartitionType : byte
    {
        RAW   = 0x06,
        FAT16 = 0x06,
        NTFS  = 0x07,
        FAT32 = 0x0B
    }

    /// <summary>
    /// Plain codes from 1 to 4, not bits.
    /// </summary>
    public enum ReadPolicyName : byte
    {
        Round  = 0x01,
        Prefer = 0x02,
        Select = 0x03,
        RAID = 0x04
    }

    /// <summary>
    /// Marked as Flags, so 0x00600000 prints as "BootVolume, SystemVolume".
    /// </summary>
    [Flags]
    public enum VolumeFlags : uint
    {
        Writeback    = 0x00000001,
        Writecopy    = 0x00000002,
        Crashed      = 0x00000004,
        DefaultUnknown = 0x00000010,
        BadLog       = 0x00000100,
        KDetach      = 0x00000400,
        Storage      = 0x00000800,
        AppRecover   = 0x00001000,
        Pending      = 0x00002000,
        RaidNtft     = 0x00100000,
        BootVolume   = 0x00200000,
        SystemVolume = 0x00400000,
        RetainPartition = 0x00800000
    }
    #endregion
}
