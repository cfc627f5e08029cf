/*
 * Builds a partition table for a set of disks by reading raw sectors from each one.
 * GetPartitionTable opens a SysStorageReader per disk and reads its first 32 MB. If a file system
 * signature sits at the very start, the disk becomes one volume at offset zero. Otherwise
 * ReadPartitions walks the sector-zero entries, hands off to GPT or dynamic-disk readers, and
 * calls ReadExtendedPartitions for nested tables. A whole-disk RAW entry is the fallback when
 * nothing is found. The shared sets _partitionOffsets and _partitionExtendedOffsets drop repeated
 * offsets within one disk and are reset after each disk; a separate chain parses dynamic-disk
 * metadata sectors.
 */
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using CDT.Storage;
using PrinoVex.Storage;
using PrinoVex.WMI;
using Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Storage.Dynamic.MBR;
using log4net;

namespace PrinoVex.Storage
{
    public partial class StorageReader : IStorageReader, IDisposable
    {
        #region Public Methods
        #region GetPartitionTable
        /// <summary>
        /// This method reads the Partition Information for the Given drives.
        /// </summary>
        /// <param name="deviceDetails">This contains collection of the drives and the corresponding disks.
        /// IDictionary(DriveName, IDictionary(Dictionary Key, Dictionary Value))
        /// DriveName           Dictionary Key           Dictionary Value
        /// Drive(Disk) Name = {WMIClassesPropertiesEnum.Name, "The actual value of this property is fetched from
        ///                                                     PrinoVex.IO.SysStorageReader reads."}
        /// 
        /// Drive Size       = {WMIClassesPropertiesEnum.Size, "The actual value of this property is fetched from
        ///                                                     PrinoVex.IO.SysStorageReader reads."}</param>
        /// <param name="partitionDetails">This contains collection of Partitions stored on the Drives.
        /// IDictionary(Partition Name, IDictionary(Dictionary Key, Dictionary Value))
        /// DriveName           Dictionary Key              Dictionary Value
        /// Partition Name   = {WMIClassesPropertiesEnum.Name, "The actual value of this property is fetched from
        ///                                                     PrinoVex.IO.SysStorageReader reads."}
        ///            </param>
        /// <param name="partitionTable">PArtition Table i.e. all the Partitions available on the Drives.</param>
        /// <returns>True if read is success.</returns>      
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool GetPartitionTable(Dictionary<String, Dictionary<String, String>> deviceDetails,
            Dictionary<String, Dictionary<String, String>> partitionDetails,
            out PartitionInfo[] partitionTable, out Dictionary<String, IFileSystemReader> fileSystemReaders)
        {
            Logger.Error("In Get PartitionTable Function : ");
            // Reassigned for every disk, so the returned value mostly reflects the last disk
            // attempted rather than all of them. If deviceDetails is null or empty the method
            // returns false and partitionTable stays null.
            bool isSuccess = false;
            partitionTable = null;
            // fileSystemReaders is only filled when ReadPartitionPartialInformation assigns it
            // through its ref parameter; a disk with no detected partitions leaves it null.
            fileSystemReaders = null;

            // Collects the entries from every disk. Inside the loop partitionTable only ever holds
            // the current disk's entries, so this list is what replaces it with the combined
            // result at the end.
            List<PartitionInfo> trash = new List<PartitionInfo>();
            //Loop for Obtaining the number Drives listed on the System
            #region for number of drives
            if (deviceDetails?.Count > 0)
            {
                foreach (String key in deviceDetails.Keys)
                {
                    // The stop flag is checked once per disk; breaking here also skips the
                    // per-disk cleanup below, but nothing has been allocated for that disk yet.
                    if (_isStopGetFolderObjects) { break; }
                    try
                    {

                        // The inner dictionary is keyed by the enum member's name text. A missing
                        // Name or Size key throws KeyNotFoundException, which the catch below logs
                        // before moving on to the next disk.
                        String param_DiskName = deviceDetails[key][Enum.GetName(typeof(WMIClassesPropertiesEnum),
                            WMIClassesPropertiesEnum.Name)];
                        // long.Parse throws on a non-numeric or out-of-range size string; that
                        // disk is then skipped through the same catch.
                        long param_DiskSize = long.Parse(deviceDetails[key][Enum.GetName(typeof(WMIClassesPropertiesEnum),
                            WMIClassesPropertiesEnum.Size)]);
                        PrinoVex.IO.SysStorageReader sysStorageReaderInstance = new PrinoVex.IO.SysStorageReader(param_DiskName, param_DiskSize);
                        isSuccess = sysStorageReaderInstance.Open();

                        Logger.Error("***************************************************** Disk Name : " + param_DiskName + " Disk Size : " + param_DiskSize + "*****************************************************");

                        if (sysStorageReaderInstance != null && isSuccess)
                        {
                            byte[] dataBuffer = null;
                            //read the first 32 MB from the disk from offset zero
                            isSuccess = sysStorageReaderInstance.Read(out dataBuffer, 0, 33554432);
                            if (dataBuffer != null && dataBuffer.Length == 33554432)
                            {
                                List<PartitionInfo> partitionInformation = null;
                                // The signature checks look at the first sector of the buffer. A
                                // match means sector zero holds a volume boot sector instead of a
                                // partition table, so the disk is read as a single volume starting
                                // at offset zero.
                                if (IsNTFSSignatureFound(dataBuffer) == true ||
                                    IsexFATSignatureFound(dataBuffer) == true ||
                                    IsFAT16SignatureFound(dataBuffer) == true ||
                                    IsFAT32SignatureFound(dataBuffer) == true ||
                                    IsFAT16SignatureFound(dataBuffer) == true)
                                //If MBR File System Signatures Found In First Bytes.
                                {
                                    isSuccess = ReadDeviceWithoutBootSector(sysStorageReaderInstance, 0, ref dataBuffer, out partitionInformation, null);
                                }
                                else
                                {
                                    //Read The Entries from the Disk being read from the Offset Zero
                                    isSuccess = ReadPartitions(sysStorageReaderInstance, 0, ref dataBuffer, out partitionInformation, null, 0);
                                }
                                // The helper's result, which may be null, replaces the list. A
                                // null result is turned into an empty list below so the RAW
                                // fallback still runs.
                                partitionInformation = RemoveAllExtendedPartitionsIfAny(partitionInformation);
                                if (partitionInformation == null)
                                {
                                    Logger.Error("Unable to detect mbr/gpt partition scheme :");
                                    partitionInformation = new List<PartitionInfo>();
                                }


                                //Check if entries are not empty.
                                if (partitionInformation?.Count > 0)
                                {
                                    // Any entry found counts as success, whatever the individual
                                    // readers returned.
                                    isSuccess = true;
                                }
                                else
                                {
                                    try
                                    {
                                        Logger.Error("Unable To Detect FileSystem or Partition Schem :");
                                        // RAWPartitions adds one whole-disk entry backed by a
                                        // RAWReader. If it throws, the list stays empty and the
                                        // disk contributes nothing.
                                        isSuccess = RAWPartitions(ref partitionInformation, sysStorageReaderInstance, dataBuffer);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Error(ex.StackTrace);
                                        Logger.Error(ex);
                                    }
                                }

                                //Check if Partition Schemes could be successfully extracted.
                                if (isSuccess && partitionInformation?.Count > 0)
                                {
                                    // Converted to an array because
                                    // ReadPartitionPartialInformation takes it by ref and may
                                    // replace it.
                                    partitionTable = partitionInformation.ToArray();
                                    Logger.Error("Pointer is coming inside ReadPartitionPartialInformation() method");
                                    Logger.Error("");
                                    // Receives this disk's property dictionary and the shared
                                    // partitionDetails. Readers it creates flow back to the caller
                                    // through fileSystemReaders.
                                    isSuccess = ReadPartitionPartialInformation(sysStorageReaderInstance, deviceDetails[key],
                                            partitionDetails, ref partitionTable, ref fileSystemReaders);

                                    Logger.Error("Pointer is coming outside ReadPartitionPartialInformation() method");
                                    Logger.Error("");

                                    // Overrides the helper's result: once entries exist, the disk
                                    // is treated as successfully read.
                                    isSuccess = true;
                                    #region Concatenate and Display LostAndFound files

                                    if (partitionTable != null && partitionTable.Length > 0)
                                    {
                                        // Inserting at trash.Count appends, so entries stay
                                        // grouped in disk order until the final sort.
                                        trash.InsertRange(trash.Count, partitionTable);
                                        Display(partitionTable.ToArray());
                                    }

                                    #endregion
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one disk is logged and the loop continues with the next
                        // disk.
                        Logger.Error(ex.StackTrace);
                        Logger.Error(ex);
                    }
                    #region Memory release
                    // Runs after every disk, including one that threw, so duplicate detection is
                    // per disk. ReadPartitions, ReadExtendedPartitions, RAWPartitions and
                    // ReadDeviceWithoutBootSector recreate these sets lazily.
                    if (_partitionOffsets != null)
                    {
                        _partitionOffsets.Clear();
                        _partitionOffsets = null;
                    }
                    if (_partitionExtendedOffsets != null)
                    {
                        _partitionExtendedOffsets.Clear();
                        _partitionExtendedOffsets = null;
                    }
                    Logger.Error("**********************************************************************************************************");
                    #endregion Memory release
                }
                #region Sort And Concatenate lostandfound to parent part table
                if (trash?.Count > 0)
                {
                    // Sorts the combined entries from all disks by PartitionLetter with the
                    // default string comparer. When nothing was collected, partitionTable keeps
                    // whatever the last disk assigned.
                    partitionTable = trash.OrderBy(x => x.PartitionLetter).ToArray();
                }
                #endregion
            }
            #endregion for number of drives
            return isSuccess;
        }



        #endregion GetPartitionTable
        #region ReadPartitions
        /// <summary>
        /// This method reads the List of partitions from the 2 types of boot sectors.
        /// Read the boot sector to obtain the partition information.
        /// </summary>
        /// <param name="sysStorageReaderInstance">Instance of SysStorageReader</param>
        /// <param name="index">Starting position for reading</param>
        /// <param name="dataBuffer">Buffer that is sent for reading operation.</param>
        /// <param name="partitionTable">Sent the list of partitions that are been obtained.</param>
        /// <returns>True if read is success.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReadPartitions(PrinoVex.IO.SysStorageReader sysStorageReaderInstance,
            int index, ref byte[] dataBuffer, out List<PartitionInfo> partitionTable
            , PartitionInfo partitionInfo, long nextPartitionDiskOffsetFromExtended)
        {
            Logger.Error("In ReadPartition");
            // Created lazily, so repeated calls for the same disk share one set until
            // GetPartitionTable clears it.
            if (_partitionOffsets == null)
            {
                _partitionOffsets = new HashSet<long>();
            }
            bool isSuccess = true;
            long offset = 0;
            long offsetInBytes = 0;
            long totalSize = 0;
            // Each entry is read as a type byte, then a start sector four bytes later and a sector
            // count four bytes after that. With index 0 those land at 450, 454 and 458.
            index += 450; //As the Partitions will be stored from 446, from 450, adding to the index itself.
            partitionTable = null;
            bool isMirrorImage = false;
            try
            {
                // Entries are only parsed when IsBootSignatureFound accepts the buffer. Otherwise
                // partitionTable stays null and ReadExtendedPartitions returns true immediately.
                if (IsBootSignatureFound(ref dataBuffer))
                {
                    //Assign the Disk Signature, the signature is static and the same is populated in all the records
                    //because of this it is required to be read once and is to be used in all records.
                    sysStorageReaderInstance.DiskSignature = LittleEndianConverter.ToUInt32(dataBuffer, 440);

                    //Reading the partition entries from the buffer
                    while (index < dataBuffer.Length && dataBuffer[index] != (int)FileSystemType.Unused &&
                        index < DiskConstants.RecordSize)
                    {
                        try
                        {
                            if (_isStopGetFolderObjects) { break; }
                            if (dataBuffer[index] != (int)CDT.FileSystemItems.FileSystemType.Unused)
                            {
                                int tmpIndex = index;
                                PartitionInfo partitionInformation = new PartitionInfo();
                                partitionInformation.DiskSignature = sysStorageReaderInstance.DiskSignature;
                                // The raw type byte is cast directly, so values with no enum
                                // member are caught by the Enum.IsDefined check below.
                                partitionInformation.FileSystemType = (FileSystemType)dataBuffer[tmpIndex];

                                tmpIndex += 4; //1st Byte -> File System Type, 2nd, 3rd, 4th->Not in use;

                                #region Offset In Sectors
                                // An unsigned 32-bit start sector read with BitConverter, so it
                                // follows host byte order.
                                offset = BitConverter.ToUInt32(dataBuffer, tmpIndex);
                                // For a nested table the parent's sector offset is added, making
                                // the value absolute. Example: parent at sector 2048 and entry
                                // start 63 give 2111, which is 1,080,832 bytes if BytesPerSector
                                // is 512.
                                offset += partitionInfo == null ? 0 : partitionInfo.OffsetInSectors;
                                offsetInBytes = offset * Common.BytesPerSector;

                                #endregion Offset In Sectors

                                tmpIndex += 4; //4 Bytes for decalring Start of memory pos.

                                #region Total Size
                                totalSize = BitConverter.ToUInt32(dataBuffer, tmpIndex);
                                // Stored in bytes, while totalSize stays in sectors for the
                                // next-offset calculation.
                                partitionInformation.TotalSpace = totalSize * Common.BytesPerSector;

                                nextPartitionDiskOffsetFromExtended = offset + totalSize;

                                #endregion Total Size

                                tmpIndex += 4; //4 Bytes for decalring Start of memory pos.

                                if (partitionTable == null)
                                {
                                    partitionTable = new List<PartitionInfo>();
                                }

                                #region If Read is Success

                                //Check whether the partition is of known file system type.
                                isSuccess = Enum.IsDefined(typeof(FileSystemType), partitionInformation.FileSystemType);
                                // An unknown type byte marks the entry Unallocated and probes the
                                // disk at its offset. IsMirrorImageFound may then assign a real
                                // type to partitionInformation.
                                if (!isSuccess)
                                {
                                    partitionInformation.FileSystemType = FileSystemType.Unallocated;
                                    byte[] buff = new byte[Common.BytesPerSector];
                                    try
                                    {
                                        // A failed read is logged. isSuccess keeps the read result
                                        // only when a mirror image is found below.
                                        isSuccess = sysStorageReaderInstance.Read(out buff, offsetInBytes, DiskConstants.BootRecordLength);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Error("Message: " + ex.Message);
                                        Logger.Error("Inner Exception: " + ex.InnerException);
                                    }

                                    //If the offset value provided in the partition table is malfunctional(points to a wrong file system type)
                                    //Then shift the offset to the mirror image of the boot sector and find for the mirror image if in case.
                                    if (IsMirrorImageFound(offsetInBytes, sysStorageReaderInstance, partitionInformation))
                                    {
                                        // Writing the detected type back into the buffer lets the
                                        // type-byte checks further down treat the entry as that
                                        // type.
                                        dataBuffer[index] = (byte)partitionInformation.FileSystemType;
                                        // The offset is shifted to the mirror copy only for
                                        // validation; when the entry is stored the shift is
                                        // subtracted again, so Offset points at the partition
                                        // start.
                                        offsetInBytes += Common.MirrorImageFAT32;
                                        isMirrorImage = true;
                                    }
                                    else
                                    {
                                        isSuccess = false;
                                    }
                                }

                                #region Nested If

                                // Offset and OffsetInSectors are only set when
                                // IsValidPartitionOffset accepts the position, or in the
                                // RAW-labelled branch below. Otherwise they keep whatever
                                // PartitionInfo starts with.
                                if (isSuccess && IsValidPartitionOffset(offsetInBytes, sysStorageReaderInstance, partitionInformation))
                                {
                                    partitionInformation.Offset = offsetInBytes;
                                    partitionInformation.OffsetInSectors = offset;
                                    if (isMirrorImage)
                                    {
                                        partitionInformation.Offset -= Common.MirrorImageFAT32;
                                    }
                                }
                                else
                                {
                                    //Since a call for IsMirrorImageFound is made in the previous loop and the partition 
                                    //information object is passed first time a partition information object is created without
                                    //checking whether the IsMirrorImageFound is false.

                                    //Fix for Issue: WinNT is detected as unsupported file system.
                                    if (isSuccess && partitionInformation.FileSystemType != FileSystemType.DynamicDisk)
                                    {
                                        partitionInformation.Offset = offsetInBytes;
                                        partitionInformation.OffsetInSectors = offset;
                                        partitionInformation.PartitionLabel = "RAW-Partition:";
                                    }
                                }

                                // Records the sector offset of an extended entry.
                                // ReadExtendedPartitions passes it to ReadPartitionsFromExtended,
                                // and when several entries are extended the last one wins.
                                if (IsPartitionTypeExtended(partitionInformation.FileSystemType))
                                    Extended13HBlock_OffsetInSector = partitionInformation.OffsetInSectors;

                                // A GPT type byte replaces the whole result with GetGPTEntries'
                                // output and returns at once, skipping the remaining entries and
                                // ReadExtendedPartitions. The call succeeds only for a non-empty
                                // list.
                                if (dataBuffer[index] == (byte)FileSystemType.Gpt)
                                {
                                    Logger.Error("Partition Scheme : GPT");
                                    Logger.Error("");
                                    Logger.Error("pointer is coming inside in GetGPTEntries() method");
                                    Logger.Error("");
                                    partitionTable = GetGPTEntries(sysStorageReaderInstance, dataBuffer);

                                    try
                                    {
                                        Logger.Error("Before Exception : - pointer is coming outside in GetGPTEntries() method");
                                        Logger.Error("");
                                        return partitionTable == null || partitionTable.Count <= 0 ? false : true;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Error(ex.Message);
                                        Logger.Error(ex.InnerException);
                                    }
                                    Logger.Error("After Exception : -pointer is coming outside in GetGPTEntries() method");
                                    Logger.Error("");

                                }

                                // A dynamic-disk entry likewise hands the whole disk to
                                // MBRDynamicReader and returns straight away.
                                if (partitionInformation.FileSystemType == FileSystemType.DynamicDisk)
                                {
                                    Logger.Error("Partition Scheme : MBR Dynamic");
                                    partitionTable = MBRDynamicReader.getDynamicPartition(sysStorageReaderInstance);
                                    return partitionTable == null || partitionTable.Count <= 0 ? false : true;
                                }
                                else if (dataBuffer[index] == (byte)FileSystemType.Fat12 ||
                                    dataBuffer[index] == (byte)FileSystemType.Fat16 ||
                                    dataBuffer[index] == (byte)FileSystemType.Extended13H ||
                                    dataBuffer[index] == (byte)FileSystemType.NTFS ||
                                    dataBuffer[index] == (byte)FileSystemType.Linux ||
                                    dataBuffer[index] == (byte)FileSystemType.LinuxSwap ||
                                    dataBuffer[index] == (byte)FileSystemType.Fat32 ||
                                    dataBuffer[index] == (byte)FileSystemType.FAT32_Extended ||
                                    dataBuffer[index] == (byte)FileSystemType.FS_FAT16_N ||
                                    dataBuffer[index] == (byte)FileSystemType.FileSystemTypeFAT16B ||
                                    dataBuffer[index] == (byte)FileSystemType.HFSPlus ||
                                    dataBuffer[index] == (byte)FileSystemType.LinuxLVM ||
                                    dataBuffer[index] == (byte)FileSystemType.FSListedInExtendedRecordDetailGroup7) //Include all  the details who are listed in the Extended block
                                {
                                    //If a duplicate partition is seen then a break from further reads is issued since
                                    //the further records would have been identified.
                                    if (_partitionOffsets.Contains(partitionInformation.Offset))
                                    {
                                        break;
                                    }
                                    // Only the listed type bytes are kept. A start offset already
                                    // in the set ends the scan of this table; the finally block
                                    // still advances the index before the loop exits.
                                    _partitionOffsets.Add(partitionInformation.Offset);
                                    partitionTable.Add(partitionInformation);
                                }
                                else
                                {
                                    // Unsupported entries are logged and skipped, but they still
                                    // contribute to the next-offset list below.
                                    Logger.Error("Unsupported File System Type ID : " + dataBuffer[index]);
                                }

                                #endregion Nested If
                                #endregion If Read is Success

                                // Reset so that one rejected entry does not turn the whole table
                                // into a failure.
                                isSuccess = true;

                                // The sector just past this entry: start 2048 plus 204800 sectors
                                // gives 206848. It uses the stored OffsetInSectors, which is only
                                // set by the branches above.
                                nextPartitionDiskOffsetFromExtended = partitionInformation.OffsetInSectors + totalSize;

                                // Kept without duplicates and never cleared in this method, so
                                // values build up across calls.
                                if (m_ListNextPartitionOffset == null)
                                    m_ListNextPartitionOffset = new List<long>();
                                if (!m_ListNextPartitionOffset.Contains(nextPartitionDiskOffsetFromExtended))
                                    m_ListNextPartitionOffset.Add(nextPartitionDiskOffsetFromExtended);
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failing entry is logged and skipped; the finally block still moves
                            // on to the next entry.
                            Logger.Error("Error Reading Partitions from MBR : " + ex);
                            //Don't alter any thing incase of exception.
                            //isSuccess should be out of this block
                        }
                        finally
                        {
                            // Advances by Common.RecordSize. Clearing the flag stops one entry's
                            // mirror shift from affecting the next.
                            index += Common.RecordSize;
                            isMirrorImage = false;
                        }
                    }
                }
                // Runs whenever no early return happened, and its result becomes the method's
                // result, replacing the per-entry status.
                isSuccess = ReadExtendedPartitions(sysStorageReaderInstance, ref dataBuffer, ref partitionTable);


            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isSuccess;
        }

        #region CheckPoint
        /// <summary>
        /// This method reads the Dynamic Disk Partition
        /// </summary>
        /// <param name="sysStorageReaderInstance">SysStorageReader</param>
        /// <param name="index"></param>
        /// <param name="dataBuffer"></param>
        /// <param name="partitionTable"></param>
        /// <param name="partitionInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReadDynamicDiskPartitions(PrinoVex.IO.SysStorageReader sysStorageReaderInstance,
            int index, ref byte[] dataBuffer, ref List<PartitionInfo> partitionTable
            , PartitionInfo partitionInfo)
        {
            // Parses dynamic-disk metadata directly: a header sector, then a second metadata
            // sector it points to, then a further sector, then entry sectors. It appends each
            // recognised volume to partitionTable, and every failure is logged rather than thrown.
            byte[] buffer = null;
            bool isReadSuccessfull = false;

            // The byte offsets inside each sector come from ConfigurationSettings, so the layout
            // is set by configuration rather than by this method.
            long PrivHeadBlockOffset = ConfigurationSettings.PrivHeadOffset;
            int PrivHeadPrivateRegionLBAOffset = ConfigurationSettings.PrivateRegionStartOffset;
            int PrivHeadPublicRegionLBAOffset = ConfigurationSettings.PublicRegionStartOffset;
            int PrivHeadTOCBlockOffset = ConfigurationSettings.TOCBlockOffset;


            long TOCBlockOffset = -1;
            long VMDBOffset = -1;
            long VBLKOffset = -1;
            long VBLKSize = -1;
            try
            {

                #region Read Private Header - 1 Sector
                isReadSuccessfull = sysStorageReaderInstance.Read(out buffer, PrivHeadBlockOffset, 512);

                // Three 8-byte fields are read with ConvertToBigEndian. The first, multiplied by
                // 512, gives a byte position; the other two stay in sectors.
                long PrivateRegionOffset = ConvertToBigEndian(ref buffer, PrivHeadPrivateRegionLBAOffset, 8) * 512;
                long PublicRegionOffset = ConvertToBigEndian(ref buffer, PrivHeadPublicRegionLBAOffset, 8);
                long TOCBlockStart = ConvertToBigEndian(ref buffer, PrivHeadTOCBlockOffset, 8);

                // Example: a private region at sector 100 and a block start of 2 give 51,200 +
                // 1,024 = 52,224 bytes.
                long TOCOffset = PrivateRegionOffset + TOCBlockStart * 512;
                #endregion Read Private Header - 1 Sector

                #region Read TOC Block - 1 Sector
                // ReadTOCBlock's first out value, the region start in sectors, lands in
                // TOCBlockOffset; the region size lands in VMDBOffset.
                isReadSuccessfull = ReadTOCBlock(sysStorageReaderInstance, TOCOffset, out TOCBlockOffset, out VMDBOffset);
                #endregion Read TOC Block - 1 Sector

                #region VMDB - 1 Sector
                if (isReadSuccessfull)
                {
                    // Example: a region start of 4 added to a private region at 51,200 bytes gives
                    // 53,248.
                    long VMDBOffsetInDisk = PrivateRegionOffset + TOCBlockOffset * 512;

                    isReadSuccessfull = ReadVMDB(sysStorageReaderInstance, VMDBOffsetInDisk, out VBLKSize, out VBLKOffset);

                    // The entries are read from the sector that follows this one.
                    long VBLKOffsetInDisk = VMDBOffsetInDisk + 512;

                    // A null result from ReadVBLKToObtainPartitionInformation makes the foreach
                    // throw; the outer catch logs it and nothing is added.
                    List<PartitionInfo> PartitionsOnDynamicDisk = ReadVBLKToObtainPartitionInformation(sysStorageReaderInstance, VBLKOffsetInDisk, VBLKSize);

                    foreach (PartitionInfo pinfo in PartitionsOnDynamicDisk)
                    {


                        // The entry's Offset is a sector count relative to the public region.
                        // Example: a public region at 63 and an entry at 2048 give sector 2111,
                        // which is 1,080,832 bytes.
                        long TotalOffsetInSectors = PublicRegionOffset + pinfo.Offset;
                        long OffsetInDisk = TotalOffsetInSectors * 512;

                        long PartitionSizeInSectors = pinfo.TotalSpace;
                        long Totalpinfo = PartitionSizeInSectors * 512;

                        if (partitionTable == null)
                        {
                            partitionTable = new List<PartitionInfo>();
                        }
                        // When the position is rejected, Offset keeps the relative sector value
                        // read from the entry.
                        if (IsValidPartitionOffset(OffsetInDisk, sysStorageReaderInstance, pinfo))
                        {
                            pinfo.Offset = OffsetInDisk;
                            pinfo.OffsetInSectors = TotalOffsetInSectors;
                        }

                        if ((((byte)pinfo.FileSystemType == (byte)FileSystemType.Fat16) && ConfigurationSettings.IsFAT16Supported) ||
                            (byte)pinfo.FileSystemType == (byte)FileSystemType.Fat32 ||
                            (byte)pinfo.FileSystemType == (byte)FileSystemType.IFS ||
                            (byte)pinfo.FileSystemType == (byte)FileSystemType.OS2DiscardableBootManager ||
                            (byte)pinfo.FileSystemType == (byte)FileSystemType.Linux ||
                            (byte)pinfo.FileSystemType == (byte)FileSystemType.LinuxSwap ||
                            (byte)pinfo.FileSystemType == (byte)FileSystemType.Fat16 ||
                            (byte)pinfo.FileSystemType == (byte)FileSystemType.DynamicDisk)
                        {
                            // Expects _partitionOffsets to already exist, as ReadPartitions
                            // creates it; otherwise the NullReferenceException is caught and
                            // logged. A repeated offset stops processing of the remaining volumes.
                            if (_partitionOffsets.Contains(pinfo.Offset))
                            {
                                break;
                            }
                            _partitionOffsets.Add(pinfo.Offset);
                            partitionTable.Add(pinfo);
                        }
                        else
                        {
                            Logger.Error("Unsupported File System Type ID : " + dataBuffer[index]);
                        }
                    }

                }

                #endregion VMDB
            }
            catch (Exception ex)
            {
                // Entries added before a failure stay in partitionTable.
                Logger.Error(ex);
            }
        }
        #endregion Check Point

        #region MBR Dynamic Disk
        /// <summary>
        /// Reads fixed-size entries one 512-byte sector at a time, starting at the first entry
        /// offset. Each entry goes to ProcessVBLKEntry, which builds partitions and sets the stop
        /// flag. An entry size outside 1 to 512 returns null straight away, and the result is also
        /// null when no volume entry completes a partition. Reading stops on a failed read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        List<PartitionInfo> ReadVBLKToObtainPartitionInformation(PrinoVex.IO.SysStorageReader p_sysStorageInstance,
                    long p_FirstVBLKEntryOffset, long p_VBLKEntrySize)
        {
            byte[] buffer = null;
            bool isSuccess = false;
            bool TerminateBufferLoad = false;
            PartitionInfo p_PartitionInfo = null;
            List<PartitionInfo> PartitionsOnDynamicDisk = null;
            if (p_VBLKEntrySize <= 0 || p_VBLKEntrySize > 512)
            {
                Logger.Error("Invalid VBLK entry size : " + p_VBLKEntrySize);
                return PartitionsOnDynamicDisk;
            }
            byte[] currentVBLKEntry = new byte[p_VBLKEntrySize];
            try
            {
                // The flag is rewritten by entries throughout the sector, so the loop ends after a
                // sector whose last flag-setting entry had a zero record id.
                while (!TerminateBufferLoad)
                {
                    isSuccess = p_sysStorageInstance.Read(out buffer, p_FirstVBLKEntryOffset, 512);
                    if (!isSuccess || buffer == null)
                        break;

                    // Slices that would run past the sector are dropped, so entries never span
                    // sectors here.
                    List<byte[]> VBLKEntries = DivideBufferIntoVBLKEntries(ref buffer, p_VBLKEntrySize);
                    if (VBLKEntries != null && VBLKEntries.Count > 0)
                    {
                        foreach (byte[] Entry in VBLKEntries)
                        {
                            // The pending PartitionInfo is passed by ref across entries and
                            // sectors, which lets a partition entry pair with a volume entry that
                            // comes later.
                            isSuccess = ProcessVBLKEntry(Entry, ref p_PartitionInfo, ref PartitionsOnDynamicDisk, ref TerminateBufferLoad);
                        }
                    }
                    p_FirstVBLKEntryOffset += 512;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return PartitionsOnDynamicDisk;
        }

        /// <summary>
        /// Reads a big-endian record id at byte 8 and a type byte at byte 19. A zero id sets the
        /// stop flag. Type 0x33 fills the pending PartitionInfo through ReadPartitionEntry. Type
        /// 0x51 finishes it through ReadVolumeRecordEntryFromVBLK and appends it to the list. The
        /// listed types 0x32, 0x34, 0x35, 0x44 and 0x45 clear the flag, and other types leave it
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ProcessVBLKEntry(byte[] Entry,
                    ref PartitionInfo p_PartitionInfo, ref List<PartitionInfo> PartitionsOnDynamicDisk, ref bool TerminatureBufferLoad)
        {
            bool isSuccess = false;
            try
            {
                // The signature result only sets the return value; parsing continues either way.
                isSuccess = IsVBLKEntry(ref Entry);
                long RecordID = ConvertToBigEndian(ref Entry, 8, 4);
                if (RecordID != 0)
                {
                    byte RecordType = Entry[19];
                    switch ((int)RecordType)
                    {
                        case 0x32:
                        case 0x34:
                        case 0x35:
                        case 0x44:
                        case 0x45:
                            {
                                TerminatureBufferLoad = false;
                                break;
                            }
                        case 0x33:
                            {
                                isSuccess = ReadPartitionEntry(ref Entry, ref p_PartitionInfo);
                                if (isSuccess)
                                    TerminatureBufferLoad = false;
                                break;
                            }
                        // On success the pending object is appended; then it is cleared in every
                        // case, so each object is added at most once and a later 0x51 with nothing
                        // pending adds nothing.
                        case 0x51:
                            {
                                isSuccess = ReadVolumeRecordEntryFromVBLK(ref Entry, ref p_PartitionInfo);
                                if (isSuccess)
                                {
                                    if (PartitionsOnDynamicDisk == null)
                                        PartitionsOnDynamicDisk = new List<PartitionInfo>();
                                    if (PartitionsOnDynamicDisk != null && p_PartitionInfo != null)
                                        PartitionsOnDynamicDisk.Add(p_PartitionInfo);
                                    TerminatureBufferLoad = false;
                                }
                                p_PartitionInfo = null;
                                break;
                            }
                    }
                }
                else
                {
                    // A zero record id is what ends the sector loop in
                    // ReadVBLKToObtainPartitionInformation.
                    TerminatureBufferLoad = true;
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Walks a chain of fields starting at byte 24. A length-prefixed field advances by its
        /// length byte plus one; fixed fields advance by 8, 4, 2 or 1. The byte reached at the end
        /// becomes the pending entry's FileSystemType. Example: a length byte of 3 at 24 moves the
        /// index to 28. Reading past the entry throws, which is logged, and the method returns
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReadVolumeRecordEntryFromVBLK(ref byte[] p_Entry, ref PartitionInfo p_partitionInfo)
        {
            bool isSuccess = false;

            int Index = 24;
            int tmpIndex = Index;

            try
            {
                // These locals hold length bytes, not the fields' contents.
                int NameSize = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + NameSize + 1;

                int Name = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + Name + 1;

                int Type = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + Type + 1;

                int GuiIdName = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + GuiIdName + 1;

                tmpIndex += 8;

                tmpIndex += 4;

                tmpIndex += 2;

                tmpIndex++;

                int VolumeNumber = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + VolumeNumber + 1;

                tmpIndex += 4;

                int ComponentSize = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + ComponentSize + 1;

                tmpIndex += 8;
                tmpIndex += 8;

                int Hint = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + Hint + 1;

                tmpIndex += 4;

                // If no partition is pending, the type is read but not stored, and the method
                // still reports success.
                int FileSystemInformation = p_Entry[tmpIndex];
                if (p_partitionInfo != null)
                    p_partitionInfo.FileSystemType = (FileSystemType)FileSystemInformation;
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Skips two length-prefixed fields from byte 24, then 4 and 8 fixed bytes, and reads an
        /// 8-byte start value. After skipping 8 more bytes, a length byte gives the width of the
        /// size field that follows. The start and size are stored on the pending PartitionInfo,
        /// creating it when needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReadPartitionEntry(ref byte[] p_Entry, ref PartitionInfo p_PartitionInfo)
        {
            bool isSuccess = false;

            int Index = 24;
            int tmpIndex = Index;
            try
            {
                int NameSize = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + NameSize + 1;

                int Name = p_Entry[tmpIndex];
                tmpIndex = tmpIndex + Name + 1;

                tmpIndex += 4;

                tmpIndex += 8;

                long offset = ConvertToBigEndian(ref p_Entry, tmpIndex, 8);
                tmpIndex += 8;

                tmpIndex += 8;
                int PartitionNumberVolumeGroupIDSizeOffsetintoGroup = p_Entry[tmpIndex];

                tmpIndex += 1;
                // The width comes from the entry itself, so a length byte of 3 makes the size
                // occupy the next three bytes.
                long PartitionSize = ConvertToBigEndian(ref p_Entry, tmpIndex, PartitionNumberVolumeGroupIDSizeOffsetintoGroup);

                // A new pending object is created here, and ReadVolumeRecordEntryFromVBLK later
                // completes and hands it on.
                if (p_PartitionInfo == null)
                    p_PartitionInfo = new PartitionInfo();
                p_PartitionInfo.Offset = offset;
                p_PartitionInfo.TotalSpace = PartitionSize;
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// True only when the first four bytes spell VBLK. A null or shorter buffer throws, which
        /// is logged, and false is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsVBLKEntry(ref byte[] Buffer)
        {
            bool isSuccess = false;
            try
            {
                if (Buffer[0] == 'V' && Buffer[1] == 'B' && Buffer[2] == 'L' && Buffer[3] == 'K')
                    isSuccess = true;

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Copies consecutive fixed-size slices out of the buffer. A 512-byte buffer with size 128
        /// gives four entries; size 200 gives two, and the last 112 bytes are ignored. An entry
        /// size of zero or less returns an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        List<byte[]> DivideBufferIntoVBLKEntries(ref byte[] f_dataBuffer, long p_VBLKEntrySize)
        {
            List<byte[]> list_Entries = new List<byte[]>();
            int index = 0;

            try
            {
                while (p_VBLKEntrySize > 0 && index < f_dataBuffer.Length)
                {
                    if (index + p_VBLKEntrySize > f_dataBuffer.Length)
                        break;
                    byte[] Entry = new byte[p_VBLKEntrySize];
                    Array.Copy(f_dataBuffer, (int)index, Entry, 0, (int)p_VBLKEntrySize);
                    list_Entries.Add(Entry);
                    index += (int)p_VBLKEntrySize;
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return list_Entries;
        }

        /// <summary>
        /// Reads one sector and checks it for the TOCBLOCK signature before handing it to
        /// ParseTOCRegion. Both out values stay -1 unless the signature matches and a config region
        /// is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReadTOCBlock(PrinoVex.IO.SysStorageReader p_SysStorageInstance,
            long f_TOCBlockOffset, out long p_VMDBOffset, out long p_VMDBSize)
        {
            bool isSuccess = false;
            p_VMDBOffset = -1;
            p_VMDBSize = -1;
            byte[] dataBuffer = null;

            try
            {
                isSuccess = p_SysStorageInstance.Read(out dataBuffer, f_TOCBlockOffset, 512);
                // The read result is replaced by the signature check. A null buffer makes
                // IsTOCBlock throw internally and return false.
                isSuccess = IsTOCBlock(ref dataBuffer);
                if (isSuccess)
                    ParseTOCRegion(ref dataBuffer, out p_VMDBOffset, out p_VMDBSize);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Copies a configured-size region from the first configured offset and checks it with
        /// IsConfigRegion. If that fails, it tries the second offset. From whichever region matches
        /// it reads the 8-byte start and size. Both outs stay -1 when neither region matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ParseTOCRegion(ref byte[] f_dataBuffer, out long f_ConfigRegionOffset, out long f_ConfigRegionSize)
        {
            bool isSuccess = false;
            f_ConfigRegionOffset = -1;
            f_ConfigRegionSize = -1;

            int TOCRegion0Offset = ConfigurationSettings.TOCRegion0Offset;
            int TOCRegion1Offset = ConfigurationSettings.TOCRegion1Offset;
            byte[] configRegion = new byte[ConfigurationSettings.TOCRegionSize];

            try
            {
                Array.Copy(f_dataBuffer, TOCRegion0Offset, configRegion, 0, ConfigurationSettings.TOCRegionSize);
                isSuccess = IsConfigRegion(ref configRegion);
                if (!isSuccess)
                {
                    Array.Copy(f_dataBuffer, TOCRegion1Offset, configRegion, 0, ConfigurationSettings.TOCRegionSize);
                    isSuccess = IsConfigRegion(ref configRegion);
                }

                if (isSuccess)
                {
                    f_ConfigRegionOffset = ConvertToBigEndian(ref configRegion, ConfigurationSettings.RegionStartLBAOffset, 8);
                    f_ConfigRegionSize = ConvertToBigEndian(ref configRegion, ConfigurationSettings.RegionSizeLBAOffset, 8);
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// True only when the bytes spell config followed by two zero bytes. A null or short buffer
        /// throws internally and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsConfigRegion(ref byte[] p_dataBuffer)
        {
            bool isSuccess = false;
            try
            {
                if (p_dataBuffer[0] == 'c' && p_dataBuffer[1] == 'o' && p_dataBuffer[2] == 'n' && p_dataBuffer[3] == 'f' && p_dataBuffer[4] == 'i' && p_dataBuffer[5] == 'g' && p_dataBuffer[6] == 0 && p_dataBuffer[7] == 0)
                {
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// True only for the eight characters TOCBLOCK at the start of the buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsTOCBlock(ref byte[] p_DataBuffer)
        {
            bool isSuccess = false;
            try
            {

                if (p_DataBuffer[0] == 'T' && p_DataBuffer[1] == 'O' && p_DataBuffer[2] == 'C' && p_DataBuffer[3] == 'B' && p_DataBuffer[4] == 'L' && p_DataBuffer[5] == 'O' && p_DataBuffer[6] == 'C' && p_DataBuffer[7] == 'K')
                {
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads one sector and checks it with IsVMDBBlock only when the read succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReadVMDB(PrinoVex.IO.SysStorageReader p_SysStorageInstance,
            long f_VMDBOffset, out long p_VBLKSize, out long p_HeaderLenght)
        {
            bool isSuccess = false;
            byte[] dataBuffer = null;
            p_VBLKSize = -1;
            p_HeaderLenght = -1;

            try
            {
                isSuccess = p_SysStorageInstance.Read(out dataBuffer, f_VMDBOffset, 512);
                if (isSuccess)
                    isSuccess = IsVMDBBlock(ref dataBuffer);
                // Both fields are parsed even when the signature check failed, so the outs can
                // hold values while the method returns false. If parsing throws, the outs not yet
                // assigned stay -1.
                p_VBLKSize = ConvertToBigEndian(ref dataBuffer, ConfigurationSettings.SizeOfVBLKOffset, 4);
                p_HeaderLenght = ConvertToBigEndian(ref dataBuffer, ConfigurationSettings.HeaderLenghtOffset, 4);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return isSuccess;
        }

        #endregion MBR Dynamic Disk
        #endregion ReadPartitions
        /// <summary>
        /// Builds one entry covering the whole disk: type Unused, size taken from the reader,
        /// offset zero, and the caller's buffer as its boot sector. It registers a RAWReader for it
        /// in _fileSystemReaders. It returns true once the entry is added and false if anything
        /// throws first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RAWPartitions(ref List<PartitionInfo> partitionTable, PrinoVex.IO.SysStorageReader p_sysStorageReaderInstance, byte[] dataBuffer)
        {
            PartitionInfo partitionInformation = new PartitionInfo();
            long offset = 0;
            long offsetInBytes = 0;
            try
            {
                partitionInformation.FileSystemType = FileSystemType.Unused;
                partitionInformation.TotalSpace = p_sysStorageReaderInstance.Size;
                partitionInformation.BootSector = dataBuffer;
                partitionInformation.Offset = offsetInBytes;
                partitionInformation.OffsetInSectors = offset;
                // The same fresh GUID is used for the ID, the partition GUID and the reader key.
                // Dictionary.Add throws on a repeated key, and a new GUID each call keeps keys
                // distinct.
                String guid = System.Guid.NewGuid().ToString();
                partitionInformation.PartitionID = new PartitionId(guid, "0");
                partitionInformation.PartitionLabel = Common.DefaultPartitionLabel;
                partitionInformation.PartitionLetter = "RAW";
                partitionInformation.PartitionGUID = guid;
                partitionInformation.BytesPerCluster = 4096;
                RAWReader raw = new RAWReader(this, partitionInformation, p_sysStorageReaderInstance);
                if (partitionTable == null)
                    partitionTable = new List<PartitionInfo>();
                if (_fileSystemReaders == null)
                    _fileSystemReaders = new Dictionary<String, IFileSystemReader>();
                if (_partitionOffsets == null)
                    _partitionOffsets = new HashSet<long>();
                _fileSystemReaders.Add(guid, raw);
                _partitionOffsets.Add(partitionInformation.Offset);
                partitionTable.Add(partitionInformation);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Error(ex.StackTrace);
                Logger.Error("Error while reading RAW Partition form Corrupted boot sector");
            }
            return false;
        }

        /// <summary>
        /// For every extended entry not yet visited on this disk, reads the sector at its byte
        /// offset and, when it has a boot signature, parses the nested table with
        /// ReadPartitionsFromExtended. The parsed entries are then appended to partitionTable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReadExtendedPartitions(PrinoVex.IO.SysStorageReader sysStorageReaderInstance, ref byte[] buffer, ref List<PartitionInfo> partitionTable)
        {
            bool isSuccess = true;
            if (_partitionExtendedOffsets == null)
                _partitionExtendedOffsets = new HashSet<long>();


            // A null or empty table is a success with nothing to do.
            if (partitionTable == null || partitionTable.Count == 0)
                return isSuccess;

            List<PartitionInfo> ExtendedPartitionsList = null;
            //Check if any partitions is of type Extended 0x05 then invoke the ExtendedPartitionReader
            //to read the extended partitions implying the logical drives.
            for (int index = 0; index < partitionTable.Count; index++)
            {
                if (IsPartitionTypeExtended(partitionTable[index].FileSystemType))
                {
                    // The visited set keeps an extended entry at the same offset from being read
                    // twice.
                    if (_partitionExtendedOffsets.Contains(partitionTable[index].Offset))
                        continue;
                    _partitionExtendedOffsets.Add(partitionTable[index].Offset);
                    buffer = null;
                    // buffer is passed by ref from ReadPartitions and GetPartitionTable, so this
                    // replaces the caller's 32 MB buffer with the one-sector read.
                    isSuccess = sysStorageReaderInstance.Read(out buffer, partitionTable[index].Offset, 512);
                    if (isSuccess &&
                    IsBootSignatureFound(ref buffer))
                    {
                        // The end position is Offset plus TotalSpace, both in bytes; the start
                        // sector comes from Extended13HBlock_OffsetInSector.
                        isSuccess = ReadPartitionsFromExtended(sysStorageReaderInstance, 0, Extended13HBlock_OffsetInSector, ref buffer, out ExtendedPartitionsList, partitionTable[index], partitionTable[index].Offset + partitionTable[index].TotalSpace);
                    }
                }
            }

            #region AddPartition
            if ((ExtendedPartitionsList != null) && (ExtendedPartitionsList.Count > 0))
            {
                // Takes items from the end, so they are appended in reverse order: [A, B, C] adds
                // C, B, A. A stop request leaves the rest unappended.
                while (ExtendedPartitionsList.Count > 0)
                {
                    if (_isStopGetFolderObjects) { break; }
                    PartitionInfo extendedPartitionInfo = ExtendedPartitionsList[ExtendedPartitionsList.Count - 1];
                    partitionTable.Add(extendedPartitionInfo);
                    ExtendedPartitionsList.RemoveAt(ExtendedPartitionsList.Count - 1);
                }
            }
            #endregion AddPartition
            return isSuccess;
        }

        /// <summary>
        /// Treats the disk as one volume when the buffer carries a boot signature. The type comes
        /// from the signature and the size from ObtainTotalSizeFromRecord. Without a signature it
        /// returns false with a null table, which sends GetPartitionTable to the RAW fallback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReadDeviceWithoutBootSector(PrinoVex.IO.SysStorageReader p_sysStorageReaderInstance,
            int p_intStartOffset, ref byte[] p_byteDataBuffer, out List<PartitionInfo> p_objPartitionTable, PartitionInfo p_objPartitionInfo)
        {
            bool isSuccess = false;
            p_objPartitionTable = null;
            int offsetInBytes = 0;
            int offset = 0;

            if (_partitionOffsets == null)
                _partitionOffsets = new HashSet<long>();

            if (IsBootSignatureFound(ref p_byteDataBuffer))
            {
                PartitionInfo partInfo = new PartitionInfo();
                partInfo.FileSystemType = (FileSystemType)ObtainFileSystemTypeFromSignature(p_byteDataBuffer);

                partInfo.TotalSpace = ObtainTotalSizeFromRecord(p_sysStorageReaderInstance, partInfo.FileSystemType);

                // The same number is used as both the byte and the sector offset. These agree only
                // for the start offset of 0 that GetPartitionTable passes.
                offsetInBytes = offset = p_intStartOffset;

                // If IsValidPartitionOffset rejects the position, Offset and OffsetInSectors are
                // not set here, though the entry is still added.
                if (IsValidPartitionOffset(offsetInBytes, p_sysStorageReaderInstance, partInfo))
                {
                    partInfo.Offset = offsetInBytes;
                    partInfo.OffsetInSectors = offset;
                }

                if (p_objPartitionTable == null)
                    p_objPartitionTable = new List<PartitionInfo>();
                // HashSet.Add ignores a repeated value, so a second call with the same offset does
                // not fail.
                _partitionOffsets.Add(partInfo.Offset);
                p_objPartitionTable.Add(partInfo);
                isSuccess = true;
            }
            return isSuccess;
        }
        #endregion Public Methods
    }
}
