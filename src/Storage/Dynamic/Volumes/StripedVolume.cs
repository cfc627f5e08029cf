using CDT.FileSystemItems;
using PrinoVex.IO;
using Storage.Dynamic.Blocks;
using Storage.Dynamic.Database.Records;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Storage.Dynamic.Volumes
{
    /// <summary>
    /// Striped dynamic volume: one component whose extents (columns, one per disk) are interleaved stripe by stripe
    /// </summary>
    public static class StripedVolume
    {
        /// <summary>
        /// method to add a partition entry for each column of a striped volume that lies on this disk, in column order:
        /// column 0 holds the boot sector; the data of the other columns is interleaved with it
        /// </summary>
        /// <param name="componentRecord">component of the volume</param>
        /// <param name="volumeRecord">the volume</param>
        /// <param name="extentRecords">extent records (of the component, or all of them)</param>
        /// <param name="diskRecords">disk records of the database</param>
        /// <param name="privateHeader">private header of this disk</param>
        /// <param name="partitionInfo">set to the last entry added</param>
        /// <param name="partitionOffsets">offsets listed already</param>
        /// <param name="partitionTable">partition table to add to</param>
        /// <param name="reader">this disk</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetStripedVolume(ComponentRecord componentRecord, VolumeRecord volumeRecord, List<ExtentRecord> extentRecords,
            List<DiskRecord> diskRecords, PrivateHeader privateHeader, ref PartitionInfo partitionInfo, ref HashSet<long> partitionOffsets,
            ref List<PartitionInfo> partitionTable, SysStorageReader reader)
        {
            List<ExtentRecord> extentsOnThisDisk = DynamicVolumeHelper.GetExtentsOnThisDisk(componentRecord, extentRecords, diskRecords, privateHeader);
            extentsOnThisDisk.Sort((first, second) => first.ColumnIndex.CompareTo(second.ColumnIndex));
            foreach (ExtentRecord extentRecord in extentsOnThisDisk)
            {
                DynamicVolumeHelper.AddExtentPartition(volumeRecord, extentRecord, privateHeader, ref partitionInfo, ref partitionOffsets, ref partitionTable, reader);
            }
        }
    }
}
