/*
 * Value types for FAT32 on-disk records: the boot sector, 32-byte directory entries, the
 * file-system information sector and long-name entries, plus known media descriptor byte values.
 * Only DirectoryEntryStructure fixes its field offsets with explicit layout. The other three
 * structs carry byte-array fields and are filled field by field. Nothing here reads or checks
 * data.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace PrinoVex.Storage.Core.FAT32Structure
{
    #region Structures
    
    /// <summary>
    /// Matches the FAT16 boot sector's leading fields, but holds Unused where FAT16 keeps its
    /// 16-bit sector count, and adds the 32-bit FAT size and the root-directory cluster.
    /// </summary>
    public struct BootSectorOrVBR
    {
        public uint JumpInstruction;
        public ulong OEMName;
        public ushort BytesPerLogicalSector;
        public byte LogicalSectorsPerCluster;
        public ushort CountOfReservedLogicalSectors;
        public byte NumberOfCopiesOfFileAllocationTables;
        public ushort MaximumRootEntries;
        public ushort Unused;
        public byte MediaDescriptor;
        public ushort SectorsPerFAT;
        public ushort SectorsPerTrack;
        public ushort NumberOfHeads;
        public uint NumberOfHiddenSectorsInPartition;
        public uint NumberOfSectorsInPartition;
        public uint NumberOfSectorsPerFAT;
        public ushort Flags;
        public ushort VersionOfFAT32Drive;
        public uint StartClusterNumberOfRootDirectory;
        public ushort FileInformationSectorNumber;
        public ushort BackupBootSectorNumber;
        public byte[] Reserved;
        public byte LogicalDriveNumberOfPartition;
        public byte Unused1;
        public byte ExtendedSignature;
        public uint SerialNumberOfPartition;
        public byte[] VolumeNameOfPartition;
        public ulong FATName;
        public byte[] ExecutableCode;
        public ushort BootRecordSignature;
    };

    [StructLayout(LayoutKind.Explicit)]
    public  struct DirectoryEntryStructure
    {
        [FieldOffset(0)]
        public ulong ShortFileName;
        /// <summary>
        /// A uint at offset 8 spans bytes 8 to 11, so its top byte is the same byte as
        /// FileAttributes; the three extension characters are bytes 8 to 10.
        /// </summary>
        [FieldOffset(8)]
        public uint ShortFileExtension;
        [FieldOffset(11)]
        public byte FileAttributes;
        [FieldOffset(12)]
        public byte Reserved;
        [FieldOffset(13)]
        public byte Unknown2;
        [FieldOffset(14)]
        public ushort CreateTime;
        [FieldOffset(16)]
        public ushort CreateDate;
        [FieldOffset(18)]
        public ushort LastAccessDate;
        /// <summary>
        /// Holds the high 16 bits of the starting cluster and Location the low 16, so HighBit
        /// 0x0001 with Location 0x0002 gives cluster 0x00010002 (65538).
        /// </summary>
        [FieldOffset(20)]
        public ushort HighBit;
        [FieldOffset(22)]
        public ushort ModifyTime;
        [FieldOffset(24)]
        public ushort ModifyDate;
        [FieldOffset(26)]
        public ushort Location;
        /// <summary>
        /// A 32-bit size caps a file at 4 GiB minus one byte.
        /// </summary>
        [FieldOffset(28)]
        public uint FileSizeInBytes;
    };

    public struct FileSystemInformationSectorStructure
    {
        public uint FirstSignature;
        public byte[] Unknown1;
        public uint SignatureOfFSInfoSector;
        public uint NumberOfFreeClusters;
        public uint MostRecentlyAllocatedClusterNumber;
        public byte[] Reserved;
        public ushort Unknown2;
        public ushort BootRecordSignature;
    };

    /// <summary>
    /// One long-name entry carries UTF-16 characters split across three arrays; SequenceNumber
    /// orders the entries and the checksum ties them to their short-name entry.
    /// </summary>
    public  struct LongFileNameStructure
    {
        public byte SequenceNumber;
        public byte[] NameCharacters1;
        public byte Attributes;
        public byte Type;
        public byte CheckSumOfDOSFileName;
        public byte[] NameCharacters2;
        public ushort FirstCluster;
        public byte[] NameCharacters3;
    };
    #endregion

    #region Enums
    public enum MediaDescriptorEnum
    {
        DRDOS1 = 0xE5,
        Tandy2000 = 0xED,
        DRDOS2 = 0xEE,
        DRDOS3 = 0xEF,
        Tapes = 0xF0,
        AltosMSDOS2_11_1 = 0xF4,
        AltosMSDOS2_11_2 = 0xF5,
        AltosMSDOS2_11_3 = 0xF8,
        AltosMSDOS2_11_4 = 0xF9,
        TandyMSDOS = 0xFA,
        MediaDescripter1 = 0xFB,
        MediaDescripter2 = 0xFC,
        MediaDescripter3 = 0xFD,
        MediaDescripter4 = 0xFE,
        MediaDescripter5 = 0xFF
    }
    #endregion
}
