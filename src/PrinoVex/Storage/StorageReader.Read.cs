/*
 * Turns a disk's partition table into per-partition file system readers, and routes file read
 * requests to the right reader to return a file's bytes and their count.
 * ReadPartitionPartialInformation chooses a reader for each non-extended partition from its type
 * and boot sector signature. It stores each reader under a freshly generated ReaderId, and copies
 * device details into every such partition. Read looks up the reader in _newfileSystemReaders by
 * the ReaderId in the file's parent folder partition ID, then picks a ReadFrom helper by the
 * reader's runtime type. The helpers share SysFileIOMonitor.Instance(), m_objActiveTransferFile
 * and NumberOfClustersRead, which keep track of how far a non-resident file has been read from one
 * call to the next.
 */
using System;
using System.Collections.Generic;
using CDT.FileSystemReader;
using CDT.Storage;
using CDT.FileSystemItems;
using PrinoVex.IO;
using CDT.Utilities;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.IO;
using PrinoVex.WMI;
using System.Management;

namespace PrinoVex.Storage
{
    public partial class StorageReader : IStorageReader, IDisposable
    {
        #region Methods : Private

        /// <summary>
        /// For each non-extended partition, assigns a partition ID, builds a reader from the type
        /// and boot sector, fills partition details, adds the reader to fileSystemReaders, and
        /// copies device details into the entry. NoInlining keeps the method as its own frame, so
        /// it shows by name in the stack traces its catch blocks log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPartitionPartialInformation(SysStorageReader sysStorageReaderInstance, Dictionary<string, string> deviceDetails, Dictionary<string, Dictionary<string, string>> partitionDetails, ref PartitionInfo[] partitionTable, ref Dictionary<string, IFileSystemReader> fileSystemReaders)
        {
            // status starts true and is never set to false below, so the method returns true on
            // every path; a failed partition shows up only in the log.
            bool status = true;
            // With a null or empty table nothing is changed, and a null fileSystemReaders stays
            // null for the caller.
            if (partitionTable != null)
            {
                if (partitionTable.Length != 0)
                {
                    // The dictionary is created here only when the caller passed null, so the
                    // caller's existing readers are kept and added to.
                    if (fileSystemReaders == null) fileSystemReaders = new Dictionary<string, IFileSystemReader>();
                    // The array is indexed, not enumerated, because GetPartitionInformation takes
                    // each element by ref and writes its results back into the caller's table.
                    for (int index = 0; index < partitionTable.Length; ++index)
                    {
                        // Extended partitions are skipped completely: they get no ID, no reader
                        // and no device details.
                        if (IsPartitionTypeExtended(partitionTable[index].FileSystemType))
                        {
                        }
                        else
                        {
                            // One try per partition: an exception stops the reader setup for this
                            // entry only, and the loop goes on to the next partition.
                            try
                            {
                                // A partition with no file system gets no new PartitionID here, so
                                // it keeps whatever ID the table already held.
                                if (FileSystemType.FS_NONE != partitionTable[index].FileSystemType)
                                {
                                    // The ID is built from this reader's ReaderID and the
                                    // partition's byte offset as a string, e.g. an offset of
                                    // 1048576 gives "1048576".
                                    partitionTable[index].PartitionID = new PartitionId(ReaderID, partitionTable[index].Offset.ToString());
                                    // ReaderId is replaced with a new GUID, so each pass through
                                    // this method makes new dictionary keys, and keys from an
                                    // earlier pass no longer match.
                                    partitionTable[index].PartitionID.ReaderId = System.Guid.NewGuid().ToString();
                                       
                                }

                                // An NTFS-typed partition has three outcomes: an NTFS signature
                                // gives a full NTFS reader, an exFAT signature retypes the
                                // partition to exFAT, and neither gives an NTFS reader with no
                                // partition information read.
                                if (FileSystemType.FS_NTFS == partitionTable[index].FileSystemType)
                                {
                                    // The boot sector is checked for NTFS first, so a sector that
                                    // matched both the NTFS and the exFAT test would be read as
                                    // NTFS.
                                    if (status && IsNTFSSignatureFound(partitionTable[index].BootSector))
                                    {
                                        NTFSReader ntfsReaderInstance = new NTFSReader(this, partitionTable[index], sysStorageReaderInstance);
                                        ntfsReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                        // Since ReaderId is a new GUID, a key already present
                                        // means this partition was given a reader earlier in this
                                        // pass; the first reader is kept and the clash is only
                                        // logged.
                                        if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                            fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, ntfsReaderInstance);
                                        else
                                            StorageReader.Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + "already added");
                                    }
                                    else if (status && IsexFATSignatureFound(partitionTable[index].BootSector))
                                    {
                                        // The type is changed before the reader is built, so the
                                        // exFAT reader and later checks on this entry see FS_EXFAT
                                        // rather than FS_NTFS.
                                        partitionTable[index].FileSystemType = FileSystemType.FS_EXFAT;
                                        exFATReader exFarReaderInstance = new exFATReader(this, partitionTable[index], sysStorageReaderInstance);
                                        exFarReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                        if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                            fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, exFarReaderInstance);
                                        else
                                            StorageReader.Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + "already added");
                                    }
                                    else
                                    {
                                        // Fallback when neither signature matches: the reader is
                                        // stored without GetPartitionInformation, so the entry
                                        // keeps the values it had in the table.
                                        NTFSReader ntfsReaderInstance = new NTFSReader(this, partitionTable[index], sysStorageReaderInstance);
                                        fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, ntfsReaderInstance);
                                    }
                                }
                                else if (FileSystemType.FS_FAT32 == partitionTable[index].FileSystemType || FileSystemType.FS_FAT32_0X0c == partitionTable[index].FileSystemType)
                                {
                                    FAT32Reader fat32ReaderInstance = new FAT32Reader(this, partitionTable[index], sysStorageReaderInstance);
                                    fat32ReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                    if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                        fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, fat32ReaderInstance);
                                    else
                                        StorageReader.Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + "already added");
                                }
                                else if (FileSystemType.FS_FAT12 == partitionTable[index].FileSystemType || FileSystemType.FS_FAT16 == partitionTable[index].FileSystemType || FileSystemType.FS_FAT16_N == partitionTable[index].FileSystemType)
                                {
                                    FAT16Reader fat16ReaderInstance = new FAT16Reader(this, partitionTable[index], sysStorageReaderInstance);
                                    fat16ReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                    if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                        fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, fat16ReaderInstance);
                                    else
                                        StorageReader.Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + "already added");
                                }
                                else if (FileSystemType.FS_EXFAT == partitionTable[index].FileSystemType)
                                {
                                    exFATReader exFarReaderInstance = new exFATReader(this, partitionTable[index], sysStorageReaderInstance);
                                    exFarReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                    if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                        fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, exFarReaderInstance);
                                    else
                                        StorageReader.Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + "already added");
                                }
                                else if (status && IsReFSSignatureFound(partitionTable[index].BootSector))
                                {
                                    Logger.Error("In ReFS FileSystem, fetching the Partition Information");
                                    ReFSReader refsReaderInstance = new ReFSReader(this, partitionTable[index], sysStorageReaderInstance);
                                    refsReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                    if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                        fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, refsReaderInstance);
                                    else
                                        Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + " already added");
                                }

                                // This check stands outside the else-if chain above, so it runs
                                // for every partition; only the type test decides whether it does
                                // anything.
                                if (FileSystemType.FS_HFS_PLUS == partitionTable[index].FileSystemType)
                                {
                                    // An HFS+ signature makes the reader fill partition details;
                                    // without one the partition is still read as HFS+ (below), but
                                    // no details are filled.
                                    if (status && IsHFSPlusSignatureFound(partitionTable[index].BootSector))
                                    {
                                        HFSPlusReader hfsPlusReader = new HFSPlusReader(this, partitionTable[index], sysStorageReaderInstance);
                                        hfsPlusReader.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                        if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                            fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, hfsPlusReader);
                                        else
                                            StorageReader.Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + "already added");
                                    }
                                    else
                                    {
                                        //case to read Non bootable HFS Plus volumes.
                                        HFSPlusReader hfsPlusReader = new HFSPlusReader(this, partitionTable[index], sysStorageReaderInstance);
                                        // Added without a ContainsKey check; the fresh GUID key
                                        // from above is what keeps it from clashing.
                                        fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, hfsPlusReader);
                                    }
                                }

                                // ReFS-typed partitions always get a ReFS reader and partition
                                // details, with or without a signature; the signature only changes
                                // which path and log lines are used.
                                if (FileSystemType.FS_REFS == partitionTable[index].FileSystemType)
                                {
                                    Logger.Error("In ReFS FileSystem");
                                    // The ?. on the table element stops a null entry from throwing
                                    // here, so the signature test simply gets null.
                                    if (status && IsReFSSignatureFound(partitionTable[index]?.BootSector))
                                    {
                                        Logger.Error("In ReFS FileSystem, fetching the Partition Information");
                                        ReFSReader refsReaderInstance = new ReFSReader(this, partitionTable[index],sysStorageReaderInstance);
                                        refsReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                        if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                            fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, refsReaderInstance);
                                        else
                                            Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + " already added");
                                    }
                                    else
                                    {
                                        // Reached when no ReFS signature was found; the second
                                        // signature check below only chooses which message is
                                        // logged.
                                        Logger.Error("Status: " + status.ToString() + " For ReFS");
                                        if(IsReFSSignatureFound(partitionTable[index].BootSector))
                                            Logger.Error("Found infomration for boot sector of ReFS");
                                        else
                                            Logger.Error("Not found information for boot sector of ReFS");


                                        // Built and filled just like the signed case above, but a
                                        // key that is already there is skipped without a log
                                        // message.
                                        ReFSReader refsReaderInstance = new ReFSReader(this, partitionTable[index],sysStorageReaderInstance);
                                        refsReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                        if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                            fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, refsReaderInstance);


                                    }
                                }

                                // APFS has no fallback: without an APFS signature the partition
                                // gets no reader at all.
                                if (FileSystemType.FS_APFS == partitionTable[index].FileSystemType)
                                {
                                    Logger.Error("Checking with APFS File System Reader...");
                                    if (status && IsAPFSSignatureFound(partitionTable[index].BootSector))
                                    {
                                        APFSReader apfsReaderInstance = new APFSReader(this, partitionTable[index], sysStorageReaderInstance);
                                        apfsReaderInstance.GetPartitionInformation(ref partitionTable[index], partitionDetails);

                                        if (!fileSystemReaders.ContainsKey(partitionTable[index].PartitionID.ReaderId))
                                            fileSystemReaders.Add(partitionTable[index].PartitionID.ReaderId, apfsReaderInstance);
                                        else
                                            Logger.Error("ReaderID : " + partitionTable[index].PartitionID.ReaderId + "already added");
                                    }
                                }

                                // A null PartitionLabel throws here and is caught below, which
                                // skips the defaults for that partition.
                                if (partitionTable[index].PartitionLabel.Equals("RAW-Partition:"))
                                {
                                    // Label reading is done only for RAW partitions that have a
                                    // file system type; FS_NONE ones just get the defaults.
                                    if (FileSystemType.FS_NONE != partitionTable[index].FileSystemType)
                                    {
                                        LableReading(partitionTable[index]);
                                    }

                                    // RAW partitions get fixed sizes of 512 bytes per sector and
                                    // 4096 per cluster, i.e. 8 sectors per cluster, after any
                                    // label reading.
                                    partitionTable[index].BytesPerSectors = 512;
                                    partitionTable[index].BytesPerCluster = 4096;
                                }
                            }
                            catch (Exception e)
                            {
                                // Both the stack trace and the exception are logged; nothing is
                                // rethrown, so the caller cannot tell which partition failed.
                                Logger.Error(e.StackTrace);
                                Logger.Error(e);
                            }

                            // A separate try, so device details are still copied when setting up
                            // the reader for this partition threw.
                            try
                            {
                                // With null deviceDetails the device fields are left untouched,
                                // and every partition keeps its previous values.
                                if (deviceDetails != null)
                                {
                                    // Keys are the enum member names from Enum.GetName, e.g.
                                    // WMIClassesPropertiesEnum.DeviceID gives "DeviceID"; a
                                    // missing key throws KeyNotFoundException, which is caught
                                    // below.
                                    partitionTable[index].DeviceID = deviceDetails[Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.DeviceID)];
                                    partitionTable[index].DeviceMediaType = deviceDetails[Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.MediaType)];
                                    partitionTable[index].DeviceModel = deviceDetails[Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Model)];
                                    // Size is parsed last; a value such as "500107862016" becomes
                                    // 500107862016UL, while a non-numeric value throws after
                                    // DeviceID, media type and model are already set.
                                    partitionTable[index].DeviceSize = ulong.Parse(deviceDetails[Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Size)]);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e.StackTrace);
                                Logger.Error(e);
                            }
                        }
                    }
                    // Reset after the loop; status is already true here, so the result is true
                    // whenever the table is non-empty.
                    status = true;
                }
            }
            return status;
        }

        /// <summary>
        /// Copies every non-extended partition into a new list in the same order; the input list is
        /// not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<PartitionInfo> RemoveAllExtendedPartitionsIfAny(List<PartitionInfo> partitionTable)
        {
            // Null input gives null rather than an empty list, so callers must check for null.
            if (partitionTable == null) return null;

            // A new list, so a table made only of extended partitions gives an empty list, not
            // null.
            List<PartitionInfo> removedExtendedPartitionTable = new List<PartitionInfo>();
            for (int i = 0; i < partitionTable.Count; i++)
            {
                if (IsPartitionTypeExtended(partitionTable[i].FileSystemType))
                {
                }
                else
                {
                    // Only the type test decides; for example [primary, extended, logical] becomes
                    // [primary, logical] when the logical entry's type is not an extended type.
                    removedExtendedPartitionTable.Add(partitionTable[i]);
                }
            }
            return removedExtendedPartitionTable;

        }
        #endregion
        #region Methods : Public
        /// <summary>
        /// Finds the reader that owns the file's partition and hands the read to the matching
        /// ReadFrom helper; returns the byte count placed in p_btBuffer, or -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            // -1 with a null buffer is the result when the reader is not found, no type matches,
            // or the lookup throws.
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                // The indexer throws KeyNotFoundException for an unknown ReaderId, e.g. one from
                // an earlier partition pass; the catch turns it into -1.
                IFileSystemReader currentFileSystemReader = _newfileSystemReaders[p_objFileID.ParentFolderID.PartitionID.ReaderId];
                // Type tests run in order and the first match wins, so a reader type that derives
                // from one tested earlier would take that earlier branch.
                if (currentFileSystemReader is NTFSReader)
                {
                    intResult = ReadFromNTFS(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize);
                }
                else if (currentFileSystemReader is HFSPlusReader)
                {
                    intResult = ReadFromHFSPlus(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize);
                }
                else if (currentFileSystemReader is FAT32Reader)
                {
                    intResult = ReadFromFAT32(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize);
                }
                else if (currentFileSystemReader is FAT16Reader)
                {
                    intResult = ReadFromFAT16(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize);
                }
                else if (currentFileSystemReader is exFATReader)
                {
                    intResult = ReadFromexFAT(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize);
                }
                else if (currentFileSystemReader is APFSReader)
                {
                    intResult = ReadFromAPFS(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize);
                }
                else if (currentFileSystemReader is RAWReader)
                {
                    // RAW readers go through the path-based helper with a null FilePath, so the
                    // lookup uses the plain GetFile overload's inputs plus null.
                    intResult = ReadFromexRAW(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, null);
                }
                else if (currentFileSystemReader is ReFSReader)
                {
                    intResult = ReadFromReFS(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            // Exceptions from the helpers are caught inside them too, so this catch mostly covers
            // the lookup and navigating the file's partition ID.
            return intResult;
        }

        /// <summary>
        /// Same dispatch as the overload above, but every helper resolves the file with FilePath as
        /// well as the FileID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize, string FilePath)
        {
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                // Same lookup key as the shorter overload: the partition ID of the file's parent
                // folder.
                IFileSystemReader currentFileSystemReader = _newfileSystemReaders[p_objFileID.ParentFolderID.PartitionID.ReaderId];
                // The order of the tests differs from the other overload (ReFS comes third), which
                // matters only for reader types that derive from one another.
                if (currentFileSystemReader is NTFSReader)
                {
                    intResult = ReadFromNTFS(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
                else if (currentFileSystemReader is HFSPlusReader)
                {
                    intResult = ReadFromHFSPlus(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
                else if (currentFileSystemReader is ReFSReader)
                {
                    intResult = ReadFromReFS(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
                else if (currentFileSystemReader is FAT32Reader)
                {
                    intResult = ReadFromFAT32(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
                else if (currentFileSystemReader is FAT16Reader)
                {
                    intResult = ReadFromFAT16(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
                else if (currentFileSystemReader is exFATReader)
                {
                    intResult = ReadFromexFAT(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
                else if (currentFileSystemReader is APFSReader)
                {
                    intResult = ReadFromAPFS(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
                else if (currentFileSystemReader is RAWReader)
                {
                    // FilePath is passed on here as given, not null as in the overload without a
                    // path.
                    intResult = ReadFromexRAW(currentFileSystemReader, p_objFileID, out p_btBuffer, p_intSize, FilePath);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }

        /// <summary>
        /// Reads a file's data through a RAW reader: resident data is cut out of a single 1024-byte
        /// record, while non-resident data comes from the SysFileIOMonitor in pieces tracked by
        /// NumberOfClustersRead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromexRAW(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize, string FilePath)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                RAWReader rawReader = currentFileSystemReader as RAWReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                // The monitor is given the file and this StorageReader on every call, so it always
                // works on the file from the latest request.
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                // IsDataResident decides the path: true means the data sits inside the record read
                // below; false means it is fetched by clusters.
                if (sysFileIOMonitorInstance.CurrentSysFile.IsDataResident)
                {
                    long actualSize = sysFileIOMonitorInstance.CurrentSysFile.ActualSize;
                    long nodeNumber = sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber;
                    long readerStream = (long)sysFileIOMonitorInstance.CurrentSysFile.ReaderStream;
                    // Reads 1024 bytes starting at the file's ReaderStream position on the
                    // partition's storage reader.
                    status = rawReader.CurrentSysStorageReaderInstance.Read(out p_btBuffer, readerStream, 1024);
                    // The buffer is passed by ref, so IsRemoveSequenceNumber can change or replace
                    // the record before the file's bytes are copied out of it.
                    IsRemoveSequenceNumber(ref p_btBuffer);

                    byte[] tempResidentDataBuffer = new byte[actualSize];
                    // Copies ActualSize bytes starting at VMReaderStream; e.g. VMReaderStream 200
                    // and ActualSize 100 take bytes 200 to 299. If start plus size exceeds the
                    // record, Array.Copy throws, and the method returns -1 with p_btBuffer still
                    // holding the 1024-byte record.
                    Array.Copy(p_btBuffer, (long)sysFileIOMonitorInstance.CurrentSysFile.VMReaderStream, tempResidentDataBuffer, 0, actualSize);
                    p_btBuffer = tempResidentDataBuffer;
                    // For resident data the result always equals ActualSize, because the buffer
                    // was sized to it.
                    intResult = p_btBuffer.Length;

                }
                else
                {
                    // The progress reset only happens once m_objActiveTransferFile holds a file;
                    // while it is null, NumberOfClustersRead keeps whatever value it has.
                    if (m_objActiveTransferFile != null)
                    {
                        // A different node number means a new file: e.g. two reads of node 42 keep
                        // the counter, while a following read of node 57 switches the active file
                        // and sets the counter back to 0.
                        if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                        {
                            m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                            NumberOfClustersRead = 0;
                        }
                    }
                    // NumberOfClustersRead is passed by ref, so any progress the call records
                    // stays in the field for the next read of the same file.
                    status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(rawReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                    // A false status leaves -1 as the result; a true status with a null buffer
                    // throws here and also ends at -1.
                    if (status) intResult = p_btBuffer.Length;
                }

            }
            catch (Exception e)
            {
                // p_btBuffer is not reset in the catch, so on -1 the caller should ignore whatever
                // the buffer holds.
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }


        /// <summary>
        /// Reads an NTFS file found by FileID alone, splitting into the resident-record path and
        /// the cluster-by-cluster path just as the RAW helper does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromNTFS(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                NTFSReader ntfsReader = currentFileSystemReader as NTFSReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                // GetFile without a path resolves the file from the FileID alone; the path-based
                // overload below also uses FilePath.
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                if (sysFileIOMonitorInstance.CurrentSysFile.IsDataResident)
                {
                    long actualSize = sysFileIOMonitorInstance.CurrentSysFile.ActualSize;
                    long nodeNumber = sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber;
                    long readerStream = (long)sysFileIOMonitorInstance.CurrentSysFile.ReaderStream;
                    // The whole 1024-byte record at ReaderStream is read even when the file's
                    // resident data is only a few bytes.
                    status = ntfsReader.CurrentSysStorageReaderInstance.Read(out p_btBuffer, readerStream, 1024);
                    IsRemoveSequenceNumber(ref p_btBuffer);

                    byte[] tempResidentDataBuffer = new byte[actualSize];
                    // VMReaderStream is the file data's offset inside the record; ActualSize bytes
                    // are taken from there, so offset plus size must stay within the 1024 bytes.
                    Array.Copy(p_btBuffer, (long)sysFileIOMonitorInstance.CurrentSysFile.VMReaderStream, tempResidentDataBuffer, 0, actualSize);
                    p_btBuffer = tempResidentDataBuffer;
                    intResult = p_btBuffer.Length;

                }
                else
                {
                    if (m_objActiveTransferFile != null)
                    {
                        // Also switches when the active file has a null FileID, so the counter
                        // starts again at 0 for the new file.
                        if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                        {
                            m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                            NumberOfClustersRead = 0;
                        }
                    }
                    // The storage reader comes from the NTFS reader that owns the partition, so
                    // the clusters are read from that partition's device.
                    status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(ntfsReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                    if (status) intResult = p_btBuffer.Length;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }
        /// <summary>
        /// ReFS version of the FileID-only read; resident data is cut from a 1024-byte record at
        /// ReaderStream, and other data goes through the cluster monitor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromReFS(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                ReFSReader refsReader = currentFileSystemReader as ReFSReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                if (sysFileIOMonitorInstance.CurrentSysFile.IsDataResident)
                {
                    long actualSize = sysFileIOMonitorInstance.CurrentSysFile.ActualSize;
                    long nodeNumber = sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber;
                    long readerStream = (long)sysFileIOMonitorInstance.CurrentSysFile.ReaderStream;
                    // Same fixed 1024-byte record read as for NTFS, taken from the ReFS reader's
                    // storage device.
                    status = refsReader.CurrentSysStorageReaderInstance.Read(out p_btBuffer, readerStream, 1024);
                    IsRemoveSequenceNumber(ref p_btBuffer);

                    byte[] tempResidentDataBuffer = new byte[actualSize];
                    // An ActualSize larger than what is left of the record after VMReaderStream
                    // makes Array.Copy throw, which is caught and gives -1.
                    Array.Copy(p_btBuffer, (long)sysFileIOMonitorInstance.CurrentSysFile.VMReaderStream, tempResidentDataBuffer, 0, actualSize);
                    p_btBuffer = tempResidentDataBuffer;
                    intResult = p_btBuffer.Length;

                }
                else
                {
                    if (m_objActiveTransferFile != null)
                    {
                        // Reading a file in several calls keeps the counter only while the node
                        // number stays the same; any other file resets it.
                        if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                        {
                            m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                            NumberOfClustersRead = 0;
                        }
                    }
                    // On success the result is the length of the returned buffer, not the
                    // p_intSize the caller asked for.
                    status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(refsReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                    if (status) intResult = p_btBuffer.Length;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }

        /// <summary>
        /// APFS version of the FileID-only read, with the same resident and cluster-based paths and
        /// the same shared progress fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromAPFS(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                APFSReader apfsReader = currentFileSystemReader as APFSReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                if (sysFileIOMonitorInstance.CurrentSysFile.IsDataResident)
                {
                    long actualSize = sysFileIOMonitorInstance.CurrentSysFile.ActualSize;
                    long nodeNumber = sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber;
                    long readerStream = (long)sysFileIOMonitorInstance.CurrentSysFile.ReaderStream;
                    // Resident data is taken from a 1024-byte record on the APFS reader's storage
                    // device at ReaderStream.
                    status = apfsReader.CurrentSysStorageReaderInstance.Read(out p_btBuffer, readerStream, 1024);
                    IsRemoveSequenceNumber(ref p_btBuffer);

                    byte[] tempResidentDataBuffer = new byte[actualSize];
                    Array.Copy(p_btBuffer, (long)sysFileIOMonitorInstance.CurrentSysFile.VMReaderStream, tempResidentDataBuffer, 0, actualSize);
                    p_btBuffer = tempResidentDataBuffer;
                    intResult = p_btBuffer.Length;

                }
                else
                {
                    if (m_objActiveTransferFile != null)
                    {
                        // The node-number test is what separates one file's progress from the
                        // next, since NumberOfClustersRead is a single field shared by every
                        // helper.
                        if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                        {
                            m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                            NumberOfClustersRead = 0;
                        }
                    }
                    // Progress kept in NumberOfClustersRead carries over between NTFS, ReFS, APFS
                    // and other helpers, because they all use the same field.
                    status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(apfsReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                    if (status) intResult = p_btBuffer.Length;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }

        /// <summary>
        /// NTFS read that resolves the file with both FileID and FilePath; apart from that lookup
        /// it follows the FileID-only NTFS read step for step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromNTFS(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize, string FilePath)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                NTFSReader ntfsReader = currentFileSystemReader as NTFSReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                // The path-aware GetFile overload is used, so the file handed to the monitor may
                // differ from the one the FileID alone gives.
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID,FilePath);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                if (sysFileIOMonitorInstance.CurrentSysFile.IsDataResident)
                {
                    long actualSize = sysFileIOMonitorInstance.CurrentSysFile.ActualSize;
                    long nodeNumber = sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber;
                    long readerStream = (long)sysFileIOMonitorInstance.CurrentSysFile.ReaderStream;
                    // The record read and the sequence-number step match the FileID-only version;
                    // only how the file was resolved differs.
                    status = ntfsReader.CurrentSysStorageReaderInstance.Read(out p_btBuffer, readerStream, 1024);
                    IsRemoveSequenceNumber(ref p_btBuffer);

                    byte[] tempResidentDataBuffer = new byte[actualSize];
                    Array.Copy(p_btBuffer, (long)sysFileIOMonitorInstance.CurrentSysFile.VMReaderStream, tempResidentDataBuffer, 0, actualSize);
                    p_btBuffer = tempResidentDataBuffer;
                    intResult = p_btBuffer.Length;

                }
                else
                {
                    if (m_objActiveTransferFile != null)
                    {
                        // The check uses the node number of the file found through FilePath, so
                        // two paths that resolve to the same node share one progress count.
                        if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                        {
                            m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                            NumberOfClustersRead = 0;
                        }
                    }
                    // Non-resident data is fetched through the monitor, which was just given the
                    // path-resolved file.
                    status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(ntfsReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                    if (status) intResult = p_btBuffer.Length;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }
        /// <summary>
        /// ReFS read that resolves the file with FileID and FilePath, used by the path-taking Read
        /// overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromReFS(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize, string FilePath)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                ReFSReader refsReader = currentFileSystemReader as ReFSReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                // Resolving by path here decides which record and which clusters are read below.
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID, FilePath);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                if (sysFileIOMonitorInstance.CurrentSysFile.IsDataResident)
                {
                    long actualSize = sysFileIOMonitorInstance.CurrentSysFile.ActualSize;
                    long nodeNumber = sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber;
                    long readerStream = (long)sysFileIOMonitorInstance.CurrentSysFile.ReaderStream;
                    status = refsReader.CurrentSysStorageReaderInstance.Read(out p_btBuffer, readerStream, 1024);
                    IsRemoveSequenceNumber(ref p_btBuffer);

                    byte[] tempResidentDataBuffer = new byte[actualSize];
                    // Same cut as elsewhere: ActualSize bytes starting at VMReaderStream, into a
                    // buffer of exactly that size.
                    Array.Copy(p_btBuffer, (long)sysFileIOMonitorInstance.CurrentSysFile.VMReaderStream, tempResidentDataBuffer, 0, actualSize);
                    p_btBuffer = tempResidentDataBuffer;
                    intResult = p_btBuffer.Length;

                }
                else
                {
                    if (m_objActiveTransferFile != null)
                    {
                        // The active file is replaced only on a node-number change or a null
                        // FileID; repeat calls for the same node keep the counter.
                        if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                        {
                            m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                            NumberOfClustersRead = 0;
                        }
                    }
                    // The monitor reads with the ReFS reader's storage device and updates the
                    // shared counter by ref.
                    status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(refsReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                    if (status) intResult = p_btBuffer.Length;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }


        /// <summary>
        /// APFS read that resolves the file with FileID and FilePath; otherwise it matches the
        /// FileID-only APFS read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromAPFS(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize, string FilePath)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                APFSReader apfsReader = currentFileSystemReader as APFSReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                // The path-aware lookup chooses the file whose record or clusters are read below.
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID, FilePath);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                if (sysFileIOMonitorInstance.CurrentSysFile.IsDataResident)
                {
                    long actualSize = sysFileIOMonitorInstance.CurrentSysFile.ActualSize;
                    long nodeNumber = sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber;
                    long readerStream = (long)sysFileIOMonitorInstance.CurrentSysFile.ReaderStream;
                    status = apfsReader.CurrentSysStorageReaderInstance.Read(out p_btBuffer, readerStream, 1024);
                    IsRemoveSequenceNumber(ref p_btBuffer);

                    byte[] tempResidentDataBuffer = new byte[actualSize];
                    // An offset or size past the end of the record throws here and turns into -1
                    // with the raw record left in p_btBuffer.
                    Array.Copy(p_btBuffer, (long)sysFileIOMonitorInstance.CurrentSysFile.VMReaderStream, tempResidentDataBuffer, 0, actualSize);
                    p_btBuffer = tempResidentDataBuffer;
                    intResult = p_btBuffer.Length;

                }
                else
                {
                    if (m_objActiveTransferFile != null)
                    {
                        // Reading another file resets the counter to 0, so switching back to an
                        // earlier file starts it again from the beginning.
                        if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                        {
                            m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                            NumberOfClustersRead = 0;
                        }
                    }
                    // The result is the size of whatever buffer the monitor returns for this call,
                    // once status is true.
                    status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(apfsReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                    if (status) intResult = p_btBuffer.Length;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            return intResult;
        }

        /// <summary>
        /// Reads an HFS+ file found by FileID; unlike the other helpers it has no resident branch,
        /// so every read goes through the cluster-based monitor path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadFromHFSPlus(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize)
        {
            bool status = true;
            int intResult = -1;
            p_btBuffer = null;
            try
            {
                HFSPlusReader hfsPlusReader = currentFileSystemReader as HFSPlusReader;

                SysFileIOMonitor sysFileIOMonitorInstance = SysFileIOMonitor.Instance();
                // Only the FileID lookup is used; the path-based Read overload reaches a different
                // HFS+ helper that takes FilePath.
                sysFileIOMonitorInstance.CurrentSysFile = GetFile(p_objFileID);
                sysFileIOMonitorInstance.StorageReaderInstance = this;
                // Same switch rule as the other helpers: a new node number or a null FileID on the
                // active file resets progress to 0.
                if (m_objActiveTransferFile != null)
                {
                    if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != sysFileIOMonitorInstance.CurrentSysFile.FileID.FileNodeNumber)
                    {
                        m_objActiveTransferFile = sysFileIOMonitorInstance.CurrentSysFile;
                        NumberOfClustersRead = 0;
                    }
                }
                // Every HFS+ file goes through this call, whatever its IsDataResident flag says.
                status = sysFileIOMonitorInstance.GetDataBufferFromNonResidentData(hfsPlusReader.CurrentSysStorageReaderInstance, sysFileIOMonitorInstance.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
                // status alone decides success; a false result keeps the -1 set at the top of the
                // method.
                if (status) intResult = p_btBuffer.Length;
            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                Logger.Error(e);
            }
            // -1 means no data, and the caller should not use p_btBuffer; any other value is the
            // buffer's length.
            return intResult;
        }
        #endregion

    }
}
