using CDT.FileSystemItems;
using PrinoVex.IO;
using Storage.Dynamic.Blocks;
using Storage.Dynamic.Database.Records;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Storage.Dynamic.Volumes
{
    /// <summary>
    /// Simple dynamic volume: one component with one extent
    /// </summary>
    public static class SimpleVolume
    {
        /// <summary>
        /// method to add the partition entry of a simple volume whose extent lies on this disk
        /// </summary>
        /// <param name="componentRecord">component of the volume</param>
        /// <param name="volumeRecord">the volume</param>
        /// <param name="extentRecords">extent records (of the component, or all of them)</param>
        /// <param name="diskRecords">disk records of the database</param>
        /// <param name="privateHeader">private header of this disk</param>
        /// <param name="partitionInfo">set to the entry added</param>
        /// <param name="partitionOffsets">offsets listed already</param>
        /// <param name="partitionTable">partition table to add to</param>
        /// <param name="reader">this disk</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetSimpleVolume(ComponentRecord componentRecord, VolumeRecord volumeRecord, List<ExtentRecord> extentRecords,
            List<DiskRecord> diskRecords, PrivateHeader privateHeader, ref PartitionInfo partitionInfo, ref HashSet<long> partitionOffsets,
            ref List<PartitionInfo> partitionTable, SysStorageReader reader)
        {
            foreach (ExtentRecord extentRecord in DynamicVolumeHelper.GetExtentsOnThisDisk(componentRecord, extentRecords, diskRecords, privateHeader))
            {
                DynamicVolumeHelper.AddExtentPartition(volumeRecord, extentRecord, privateHeader, ref partitionInfo, ref partitionOffsets, ref partitionTable, reader);
            }
        }
    }
}
