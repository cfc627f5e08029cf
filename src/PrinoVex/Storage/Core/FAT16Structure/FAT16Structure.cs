// ReSharper disable once CheckNamespace
namespace PrinoVex.Storage.Core.FAT16Structure
{
    #region Structures
    /// <summary>
    /// Holds boot-sector values one field at a time; VolumeLabel is an array reference, so the
    /// struct cannot be laid byte for byte over raw sector data.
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
        /// <summary>
        /// A 16-bit count stops at 65535 sectors; larger volumes put their count in the 32-bit
        /// NumberOfSectorsInPartition instead.
        /// </summary>
        public ushort TotalSector16;
        public byte MediaDescriptor;
        public ushort SectorsPerFAT;
        public ushort SectorsPerTrack;
        public ushort NumberOfHeads;
        public uint NumberOfHiddenSectorsInPartition;
        public uint NumberOfSectorsInPartition;
        public byte DriveNumber;
        public byte Reserved1;
        public byte BootSignature;
        public uint VolumeSerialNumber;
        public byte[] VolumeLabel;
        public ulong FileSystemType;
    };
    #endregion
}
