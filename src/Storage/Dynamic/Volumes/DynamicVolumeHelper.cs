using CDT.FileSystemItems;
using log4net;
using PrinoVex.IO;
using PrinoVex.Storage;
using Storage.Dynamic.Blocks;
using Storage.Dynamic.Database.Records;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Storage.Dynamic.Volumes
{
    /// <summary>
    /// Turns the extents of a dynamic volume that lie on this disk into partition entries
    /// </summary>
    internal static class DynamicVolumeHelper
    {
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(DynamicVolumeHelper));

        /// <summary>
        /// bytes read at the start of a volume: enough for every boot-sector signature the readers check
        /// </summary>
        private const int BootSectorReadLength = 3 * Common.DiskSectorSize;

        /// <summary>
        /// method to find the extents of a component that lie on this disk
        /// </summary>
        /// <param name="componentRecord">component of the volume</param>
        /// <param name="extentRecords">extent records (of the component, or all of them)</param>
        /// <param name="diskRecords">disk records of the database</param>
        /// <param name="privateHeader">private header of this disk</param>
        /// <returns>the component's extents on this disk</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<ExtentRecord> GetExtentsOnThisDisk(ComponentRecord componentRecord, List<ExtentRecord> extentRecords,
            List<DiskRecord> diskRecords, PrivateHeader privateHeader)
        {
            // this disk's record carries the disk GUID of its private header
            DiskRecord thisDiskRecord = diskRecords.Find(diskRecord => diskRecord.DiskGuid == privateHeader.DiskGuid);
            if (thisDiskRecord == null)
            {
                LoggerInstance.Error("No disk record for disk " + privateHeader.DiskGuid);
                return new List<ExtentRecord>();
            }
            return ComponentRecord.FindExtentsByComponentID(componentRecord.Id, extentRecords)
                .FindAll(extentRecord => extentRecord.DiskId == thisDiskRecord.Id);
        }

        /// <summary>
        /// method to add the partition entry of one extent of a volume, unless its offset is listed already
        /// </summary>
        /// <param name="volumeRecord">volume the extent belongs to</param>
        /// <param name="extentRecord">extent on this disk</param>
        /// <param name="privateHeader">private header of this disk</param>
        /// <param name="partitionInfo">set to the entry added</param>
        /// <param name="partitionOffsets">offsets listed already</param>
        /// <param name="partitionTable">partition table to add to</param>
        /// <param name="reader">this disk</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddExtentPartition(VolumeRecord volumeRecord, ExtentRecord extentRecord, PrivateHeader privateHeader,
            ref PartitionInfo partitionInfo, ref HashSet<long> partitionOffsets, ref List<PartitionInfo> partitionTable, SysStorageReader reader)
        {
            long offsetInSectors = (long)(privateHeader.PublicRegionStartLBA + extentRecord.DiskOffsetLBA);
            long offset = offsetInSectors * Common.DiskSectorSize;
            if (partitionOffsets.Contains(offset))
                return;

            PartitionInfo extentPartition = new PartitionInfo();
            extentPartition.Offset = offset;
            extentPartition.OffsetInSectors = offsetInSectors;
            extentPartition.TotalSpace = (long)extentRecord.SizeLBA * Common.DiskSectorSize;
            extentPartition.PartitionLabel = volumeRecord.Name;
            extentPartition.PartitionGUID = volumeRecord.VolumeGuid.ToString();
            extentPartition.FileSystemType = (FileSystemType)(byte)volumeRecord.PartitionType;

            byte[] bootSector = null;
            try
            {
                if (reader.Read(out bootSector, offset, BootSectorReadLength) && bootSector != null && bootSector.Length >= Common.DiskSectorSize)
                {
                    extentPartition.BootSector = bootSector;
                    FileSystemType? fileSystemType = GetFileSystemTypeFromSignature(bootSector);
                    if (fileSystemType.HasValue)
                        extentPartition.FileSystemType = fileSystemType.Value;
                }
            }
            catch (Exception exp)
            {
                LoggerInstance.Error("Boot sector of volume " + volumeRecord.Name + " at offset " + offset + " : " + exp.Message);
            }

            partitionOffsets.Add(offset);
            partitionTable.Add(extentPartition);
            partitionInfo = extentPartition;
        }

        /// <summary>
        /// method to obtain the file system type from the boot sector signature (exFAT is listed as NTFS, as in the MBR partition type)
        /// </summary>
        /// <param name="bootSector">boot sector of the volume</param>
        /// <returns>file system type, null if no signature is found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FileSystemType? GetFileSystemTypeFromSignature(byte[] bootSector)
        {
            if (HasSignature(bootSector, 0x03, "NTFS") || HasSignature(bootSector, 0x03, "EXFAT"))
                return FileSystemType.NTFS;
            if (HasSignature(bootSector, 0x52, "FAT32"))
                return FileSystemType.FAT32;
            if (HasSignature(bootSector, 0x36, "FAT16"))
                return FileSystemType.FAT16;
            return null;
        }

        /// <summary>
        /// method to check an ASCII signature at an offset
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasSignature(byte[] buffer, int offset, string signature)
        {
            for (int index = 0; index < signature.Length; index++)
            {
                if (buffer[offset + index] != signature[index])
                    return false;
            }
            return true;
        }
    }
}
