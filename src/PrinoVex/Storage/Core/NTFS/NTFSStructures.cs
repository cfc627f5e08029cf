/*
 * Value types for NTFS on-disk records: the partition boot sector, the MFT file record header,
 * resident and non-resident attribute headers, and the standard-information, file-name and
 * volume-information attribute bodies. Enums supply attribute type codes and flag bits. Four of
 * the structs pin their fields at explicit offsets, so each number can be checked against the
 * on-disk byte position. The other three carry byte arrays and are filled field by field.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace PrinoVex.Storage.Core.NTFS
{
    #region Structures
    /// <summary>
    /// Times are 64-bit counts of 100-nanosecond intervals since 1601, as DateTime.FromFileTimeUtc
    /// expects. NameLength counts UTF-16 characters, so a 12-character name takes 24 bytes of Name.
    /// </summary>
    public struct FileNameAttributeStructure
    {
        /// <summary>
        /// An NTFS file reference: the low 48 bits are the parent's MFT record number and the high
        /// 16 bits its sequence number.
        /// </summary>
        public ulong ParentDirectory;
        public ulong DateCreated;
        public ulong DateModified;
        public ulong DateMFTModified;
        public ulong DateAccessed;
        public ulong LogicalFileSize;
        public ulong SizeOnDisk;
        public uint Flags;
        public uint ReparseValue;
        public byte NameLength;
        public byte NameType;
        public byte[] Name;
    };

    [StructLayout(LayoutKind.Explicit)]
    public struct MFTFileRecord
    {
        [FieldOffset(0)]
        public uint MagicNumber;
        [FieldOffset(4)]
        public ushort OffsetToSeqenceNumber;
        /// <summary>
        /// Counts the update sequence number plus one fixup entry per sector, so a 1024-byte record
        /// on 512-byte sectors gives 3.
        /// </summary>
        [FieldOffset(6)]
        public ushort SizeInWordsOfUpdateSequenceNumber;
        [FieldOffset(8)]
        public ulong LogFileSequenceNumber;
        [FieldOffset(16)]
        public ushort SequenceNumber;
        [FieldOffset(18)]
        public ushort HardLinkCount;
        /// <summary>
        /// Attributes are walked from here, each one advanced by its AttributeLength, until a type
        /// value of 0xFFFFFFFF ends the list.
        /// </summary>
        [FieldOffset(20)]
        public ushort OffsetToFirstAttribute;
        /// <summary>
        /// Bits from MFTFileRecordFlagsEnum, so 0x03 marks a directory record that is in use.
        /// </summary>
        [FieldOffset(22)]
        public ushort Flags;
        [FieldOffset(24)]
        public uint ReadSizeOfFILERecord;
        [FieldOffset(28)]
        public uint AllocatedSizeOfFILERecord;
        [FieldOffset(32)]
        public ulong FileReferenceToBaseFILERecord;
        [FieldOffset(40)]
        public ushort NextAttributeId;
        [FieldOffset(42)]
        public ushort Alignto4ByteBoundary;
        [FieldOffset(44)]
        public uint NumberOfthisMFTRecord;
        [FieldOffset(48)]
        public byte[] RecordData;
    };

    /// <summary>
    /// StartVCN and EndVCN are inclusive; the run list starts RunListOffset bytes from the
    /// attribute's start.
    /// </summary>
    public struct NonResidentAttributeStructure
    {
        public uint TypeID;
        public uint AttributeLength;
        public byte FormCode;
        public byte NameLength;
        public ushort NameOffset;
        public ushort Flags;
        public ushort AttributeID;
        public ulong StartVCN;
        public ulong EndVCN;
        public ushort RunListOffset;
        public ushort CompressionUnitSize;
        public uint UchPadding;
        public ulong AllocSize;
        public ulong RealSize;
        public ulong StreamSize;
        public byte[] DataRunList;
    };

    public struct PartitionBootSectorStructure
    {
        public uint JMPInstruction;
        public ulong OEMID;
        public ushort BytesPerSector;
        public byte SectorsPerCluster;
        public ushort ReservedSectorsUnused;
        public uint Unused1;
        public ushort UnusedByNTFS;
        public byte MediaDescriptor;
        public ushort Unused2;
        public ushort SectorPerTrack;
        public ushort NumberOfHeads;
        public uint HiddenSectors;
        public uint Unused3;
        public uint Unused4;
        public ulong TotalSectors;
        /// <summary>
        /// The byte offset is this cluster × SectorsPerCluster × BytesPerSector; cluster 4 with 8
        /// sectors of 512 bytes gives 16384.
        /// </summary>
        public ulong MFTClusterNumber;
        public ulong MFTMirrClusterNumber;
        /// <summary>
        /// Read as a signed byte, a negative value n means 2^|n| bytes, so 0xF6 (−10) means
        /// 1024-byte records.
        /// </summary>
        public byte ClusterPerFileRecordSegment;
        public uint Unused5;
        public byte ClustersPerIndexBuffer;
        public uint Unused6;
        public ulong VolumeSerialNumber;
        public uint CheckSumUnused;
        public byte[] BootstrapCode;
        public ushort EndOfSectorMarker;
    };

    /// <summary>
    /// FormCode 0 marks a resident attribute; its content is ContentLength bytes, starting
    /// ContentOffset bytes from this header's start.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ResidentAttributeStructure
    {
        [FieldOffset(0)]
        public uint TypeID;
        [FieldOffset(4)]
        public uint AttributeLength;
        [FieldOffset(8)]
        public byte FormCode;
        [FieldOffset(9)]
        public byte NameLength;
        [FieldOffset(10)]
        public ushort NameOffset;
        [FieldOffset(12)]
        public ushort Flags;
        [FieldOffset(14)]
        public ushort AttributeID;
        [FieldOffset(16)]
        public uint ContentLength;
        [FieldOffset(20)]
        public ushort ContentOffset;
        [FieldOffset(22)]
        public ushort Unused;
    };

    /// <summary>
    /// The older form of this attribute is 48 bytes and ends after ClassID; the fields from offset
    /// 48 on appear only in the 72-byte form.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct StandardInformationAttributeStructure
    {
        [FieldOffset(0)]
        public ulong DateCreated;
        [FieldOffset(8)]
        public ulong DateModified;
        [FieldOffset(16)]
        public ulong DateMFTRecordModified;
        [FieldOffset(24)]
        public ulong DateAccessed;
        [FieldOffset(32)]
        public uint Flags;
        [FieldOffset(36)]
        public uint MaxVersions;
        [FieldOffset(40)]
        public uint VersionNumber;
        [FieldOffset(44)]
        public uint ClassID;
        [FieldOffset(48)]
        public uint OwnerID;
        [FieldOffset(52)]
        public uint SecurityID;
        [FieldOffset(56)]
        public ulong QuotaCharged;
        [FieldOffset(64)]
        public ulong UpdateSequenceNumber;
    };

    [StructLayout(LayoutKind.Explicit)]
    public struct VolumeInformationAttributeStructure
    {
        [FieldOffset(0)]
        public ulong Unknown1;
        [FieldOffset(8)]
        public byte MajorVersionNumber;
        [FieldOffset(9)]
        public byte MinorVersionNumber;
        [FieldOffset(10)]
        public ushort Flags;
        [FieldOffset(12)]
        public uint Unknown2;
    };
    #endregion

    #region Enums
    /// <summary>
    /// Compressed is a mask over the whole low byte, so test it with a bitwise AND; Sparse and
    /// Encrypted are single bits.
    /// </summary>
    public enum AttributeHeaderFlagsEnum
    {
        Compressed = 0x00FF,
        Sparse = 0x8000,
        Encrypted = 0x4000
    }

    public enum AttributeHeaderFormCode
    {
        Resident = 0,
        NonResident = 1
    }

    /// <summary>
    /// These codes match the TypeID field in the attribute headers and step by 0x10.
    /// </summary>
    public enum AttributesTypeEnum
    {
        Unused = 0x00,
        StandardInformation = 0x10,
        AttributeList = 0x20,
        FileName = 0x30,
        ObjectID = 0x40,
        SecurityDescriptor = 0x50,
        VolumeName = 0x60,
        VolumeInformation = 0x70,
        Data = 0x80,
        IndexRoot = 0x90,
        IndexAllocation = 0xA0,
        Bitmap = 0xB0,
        ReparsePoint = 0xC0,
        EAInformation = 0xD0,
        EA = 0xE0,
        PropertySet = 0xF0,
        LoggedUtilityStream = 0x100
    }

    public enum MFTFileRecordFlagsEnum
    {
        InUse = 0x01,
        IsDirectory = 0x02,
        Unknown1 = 0x04,
        Unknown2 = 0x08
    }

    /// <summary>
    /// Directory and IndexView lie above bit 15, so they need the full 32-bit Flags field to be
    /// read.
    /// </summary>
    public enum StandardOrFileNameAttributeFlagsEnum
    {
        ReadOnly = 0x0001,
        Hidden = 0x0002,
        System = 0x0004,
        Value0x08 = 0x0008,
        Value0x0010 = 0x0010,
        Archieve = 0x0020,
        Device = 0x0040,
        Normal = 0x0080,
        Temporary = 0x0100,
        SparseFile = 0x0200,
        ReparsePoint = 0x0400,
        Compressed = 0x0800,
        Offline = 0x1000,
        NotIndexed = 0x2000,
        Encrypted = 0x4000,
        Value0x8000 = 0x8000,
        Directory = 0x10000000,
        IndexView = 0x20000000
    }

    /// <summary>
    /// Bits for the 16-bit Flags of VolumeInformationAttributeStructure; ModifiedbyChkDSK is the
    /// top bit.
    /// </summary>
    public enum VolumeFlags
    {
        Dirty = 0x0001,
        ResizeLogFile = 0x0002,
        UpgradeOnMount = 0x0004,
        MountedOnNT4 = 0x0008,
        DeleteUSNunderway = 0x0010,
        RepairObjectIds = 0x0020,
        ModifiedbyChkDSK = 0x8000
    }
    #endregion
}
