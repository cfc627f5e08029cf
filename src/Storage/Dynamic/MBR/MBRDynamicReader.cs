using CDT.FileSystemItems;
using PrinoVex.IO;
using PrinoVex.Storage;
using Storage.Dynamic.Blocks;
using Storage.Dynamic.Database;
using Storage.Dynamic.Database.Records;
using Storage.Dynamic.Volumes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Storage.Dynamic.MBR
{
    /// <summary>
    /// MBR based Dynamic Reader
    /// </summary>
    internal class MBRDynamicReader
    {
        /// <summary>
        /// method to check if disk is MBR based dynamic or not 
        /// </summary>
        /// <param name="gptEntries">list of partition entries </param>
        /// <returns>true if dynamic else false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDynamicMBR(List<PartitionInfo> gptEntries)
        {
            //checking for dynamic partition on MBR protective entry because if dynamic MBR disk it need to have 0x42 partition entry on MBR
            if (gptEntries[0].FileSystemType == FileSystemType.LDM)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// method to get dynamic partition based on MBR 
        /// </summary>
        /// <param name="privateHeaderOffset">offset of the PRIVHEAD in bytes where it is not at its MBR place (GPT dynamic disk)</param>
        /// <returns>List of partion entries </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<PartitionInfo> getDynamicPartition(SysStorageReader sysStorageReaderInstance, long privateHeaderOffset = -1)
        {
            List<PartitionInfo> partitionTable = new List<PartitionInfo>();
            DynamicHeadersReading dynamicHeaderReadingInstance = null;
            PrivateHeader privateHeader = null;
            TocBlock tocBlock = null;
            VolumeManagerDatabaseHeader volumeManagerDBHeader = null;
            List<DatabasesRecord> dbRecordList = null;
            List<VolumeRecord> volumeRecords = null;
            List<DiskRecord> diskRecords = null;
            List<ComponentRecord> componentRecords = null;
            List<ExtentRecord> extentRecords = null;
            HashSet<long> _partitionOffsets = null;

            // Any exception from the header or database reading ends the walk, and the table built
            // so far is returned, possibly empty.
            try
            {
                //Read dynamic disk headers information
                dynamicHeaderReadingInstance = new DynamicHeadersReading();
                // The default of -1 reads the private header at its usual MBR place; any value of
                // 0 or more is used as its byte offset instead, as on a GPT dynamic disk.
                privateHeader = privateHeaderOffset < 0 ? dynamicHeaderReadingInstance.PrivateHeaderReading(sysStorageReaderInstance)
                    : dynamicHeaderReadingInstance.PrivateHeaderReading(sysStorageReaderInstance, privateHeaderOffset);
                // Each header is found through the one read before it, so these reads must stay in
                // this order.
                tocBlock = dynamicHeaderReadingInstance.TOCBlockReading(sysStorageReaderInstance, privateHeader);
                volumeManagerDBHeader = dynamicHeaderReadingInstance.VolumeManagerDatabaseHeaderReading(sysStorageReaderInstance, privateHeader, tocBlock);

                //Read dynamic disk database
                dbRecordList = dynamicHeaderReadingInstance.DatabaseRecordReading(sysStorageReaderInstance, privateHeader, tocBlock, volumeManagerDBHeader);
                // With no database records there is nothing to list, so the empty table is
                // returned.
                if (dbRecordList == null)
                    return partitionTable;

                // read your database into lists by record type
                volumeRecords = dbRecordList.Where(item => item.RecordType == RecordType.Volume).Select(a => (VolumeRecord)a).ToList();
                diskRecords = dbRecordList.Where(item => item.RecordType == RecordType.Disk).Select(a => (DiskRecord)a).ToList();
                componentRecords = dbRecordList.Where(item => item.RecordType == RecordType.Component).Select(a => (ComponentRecord)a).ToList();
                extentRecords = dbRecordList.Where(item => item.RecordType == RecordType.Extent).Select(a => (ExtentRecord)a).ToList();
                // One set of offsets is shared by every volume below, so it sees every entry added
                // by an earlier volume.
                _partitionOffsets = new HashSet<long>();
                //fetch all volume and start volume reading on the basis of volume type
                foreach (VolumeRecord volumeRecord in volumeRecords)
                {
                    // Reset for each volume, so a volume never starts from the entry left by the
                    // one before it.
                    PartitionInfo PartitionInfo = null;
                    //Find all components of a volume
                    List<ComponentRecord> vComponentRecords = VolumeManagerDatabase.FindComponentsByVolumeID(volumeRecord.Id, componentRecords);

                    //Number of components in a volume record should match actual number of component records belonging to this volume.
                    if ((volumeRecord.NumberOfComponents != vComponentRecords.Count) || (vComponentRecords.Count == 0))
                    {
                        StorageReader.Logger.Error("database record is invalid");
                        StorageReader.Logger.Error("Number of components in volume record does not match actual number of component records");
                        if (vComponentRecords.Count == 0)
                            continue;
                    }

                    //if only single component in volume mainly in simple ,mirror and RAID5 type case
                    //Multiple component in volume mainly in striped and spanned (most imp in spanned to stop parsing while finding component per volume)
                    if (vComponentRecords.Count == 1)
                    {
                        ComponentRecord singleComponentInVolumeRecord = vComponentRecords[0];
                        List<ExtentRecord> vExtentRecords = ComponentRecord.FindExtentsByComponentID(singleComponentInVolumeRecord.Id, extentRecords);
                        GetVolume(volumeRecord, singleComponentInVolumeRecord, vExtentRecords, diskRecords, privateHeader, ref PartitionInfo, ref _partitionOffsets, ref partitionTable, sysStorageReaderInstance);
                    }
                    else
                    {
                        ComponentRecord componentRecord = vComponentRecords[0];
                        GetVolume(volumeRecord, componentRecord, extentRecords, diskRecords, privateHeader, ref PartitionInfo, ref _partitionOffsets, ref partitionTable, sysStorageReaderInstance);
                    }
                }
            }
            catch(Exception)
            {

            }
            return partitionTable;
        }

        /// <summary>
        /// private method to obtain file system type from boot sector signature
        /// </summary>
        /// <param name="p_byteDataBuffer">byte array data to verify file system signature</param>
        /// <returns>File System type as integer</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ObtainFileSystemTypeFromSignature(byte[] p_byteDataBuffer)
        {
            // Stays -1 when no known signature matches.
            int l_intFsType = -1;

            // Check whether NTFS signature is found
            if (IsNTFSSignatureFound(p_byteDataBuffer) || IsexFATSignatureFound(p_byteDataBuffer))
            {
                // An exFAT signature is also reported as NTFS here.
                l_intFsType = (int)FileSystemType.NTFS;
            }

            // Otherwise check whether FAT16 signature is found
            else if (IsFAT16SignatureFound(p_byteDataBuffer))
            {
                l_intFsType = (int)FileSystemType.FAT;
            }

            // Otherwise check whether FAT32 signature is found
            else if (IsFAT32SignatureFound(p_byteDataBuffer))
            {
                l_intFsType = (int)FileSystemType.FAT32;
            }

            return l_intFsType;


        }

        /// <summary>
        /// private method to confirm ntfs signature
        /// </summary>
        /// <param name="dataBuffer">byte array data to verify ntfs signature</param>
        /// <returns>true if ntfs signature found otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsNTFSSignatureFound(byte[] dataBuffer)
        {
            bool _isNTFS = false;
            // Compares the bytes from index 3, where the boot sector stores its OEM name.
            if ((dataBuffer[0x03] == 0x4E && dataBuffer[0x04] == 0x54 &&
                  dataBuffer[0x05] == 0x46 && dataBuffer[0x06] == 0x53))
            {
                _isNTFS = true;
            }
            return _isNTFS;
        }

        /// <summary>
        /// private method to return if Exfat
        /// </summary>
        /// <param name="dataBuffer">byte array data to check for Exfat</param>
        /// <returns>bool true if Exfat otherwise false</returns>

        [MethodImpl(MethodImplOptions.NoInlining)]

        internal static bool IsexFATSignatureFound(byte[] dataBuffer)

        {

            bool _IsExFAT = false;

            // Same place as the NTFS check, but one byte longer.
            if ((dataBuffer[0x03] == 0x45 && dataBuffer[0x04] == 0x58 &&

                dataBuffer[0x05] == 0x46 && dataBuffer[0x06] == 0x41 && dataBuffer[0x07] == 0x54))

            {

                _IsExFAT = true;

            }

            return _IsExFAT;

        }

        /// <summary>
        /// private method to confirm if Fat32
        /// </summary>
        /// <param name="dataBuffer">byte array data to verify fat32 signature</param>
        /// <returns>true if fat32 signature found otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsFAT32SignatureFound(byte[] dataBuffer)
        {
            bool _isFAT32 = false;
            // FAT32 keeps its type string at 0x52, after the longer FAT32 boot parameter block.
            if ((dataBuffer[0x52] == 0x46 && dataBuffer[0x53] == 0x41 &&
                 dataBuffer[0x54] == 0x54 && dataBuffer[0x55] == 0x33 && dataBuffer[0x56] == 0x32))
            {
                _isFAT32 = true;
            }
            return _isFAT32;
        }

        /// <summary>
        /// private method to confirm if Fat16
        /// </summary>
        /// <param name="dataBuffer">byte array data to verify fat16 signature</param>
        /// <returns>true if fat16 signature found otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsFAT16SignatureFound(byte[] dataBuffer)
        {
            bool _isFAT16 = false;
            // FAT16 keeps its type string at 0x36 of the boot sector.
            if ((dataBuffer[0x36] == 0x46 && dataBuffer[0x37] == 0x41 &&
                    dataBuffer[0x38] == 0x54 && dataBuffer[0x39] == 0x31 && dataBuffer[0x3A] == 0x36))
            {
                _isFAT16 = true;
            }
            return _isFAT16;
        }

        /// <summary>
        /// method to get volume on the basis of volume parameters.
        /// </summary>
        /// <param name="volumeRecord">Volume on which we want to get information</param>
        /// <param name="componentRecord">Component of the volume</param>
        /// <param name="extentRecords">Extents used to build the volume</param>
        /// <param name="DiskReordList">Disk records of the database</param>
        /// <param name="privateHeader">Private header of the dynamic disk</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetVolume(VolumeRecord volumeRecord, ComponentRecord componentRecord, List<ExtentRecord> extentRecords
            , List<DiskRecord> DiskReordList, PrivateHeader privateHeader, ref PartitionInfo PartitionInfo, ref HashSet<long> _partitionOffsets, ref List<PartitionInfo> partitionTable, SysStorageReader sysStorageReaderInstance)
        {
            // A concatenated component with one extent is a simple volume; with more, it spans.
            if (componentRecord.ExtentLayout == ExtentLayoutName.Concatenated)
            {
                if (componentRecord.NumberOfExtents == 1)
                {
                    SimpleVolume.GetSimpleVolume(componentRecord, volumeRecord, extentRecords,
                                              DiskReordList, privateHeader, ref PartitionInfo, ref _partitionOffsets, ref partitionTable, sysStorageReaderInstance);
                }
                else
                {
                    SpannedVolume.GetSpannedVolume(componentRecord, volumeRecord, extentRecords,
                                                DiskReordList, privateHeader, ref PartitionInfo, ref _partitionOffsets, ref partitionTable, sysStorageReaderInstance);
                }

            }
            else if (componentRecord.ExtentLayout == ExtentLayoutName.Stripe)
            {
                StripedVolume.GetStripedVolume(componentRecord, volumeRecord, extentRecords,
                                            DiskReordList, privateHeader,ref PartitionInfo, ref _partitionOffsets, ref partitionTable, sysStorageReaderInstance);
            }
            else if (componentRecord.ExtentLayout == ExtentLayoutName.RAID5)
            {
                // RAID5 and any other layout are only logged and add no partition entry.
                StorageReader.Logger.Error("unsupported RAID5 volume found:");
            }
            else
            {
                StorageReader.Logger.Error("Error: No volume found");
            }
        }
    }
}
