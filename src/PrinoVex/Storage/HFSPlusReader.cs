/*
 * Reads an HFS+ volume for a recovery scan. It takes the block size and the five special-file
 * extents from the volume header at byte 1024, finds the catalog B-tree's first leaf and node size
 * from its header node, then walks the leaf chain and turns folder, file and thread records into
 * SysFolder and SysFile objects. Each object goes to RaiseFolderFoundEvent or RaiseFileFoundEvent,
 * which register it in _allFolders when its parent is already known and otherwise park it as
 * pending; the two pending passes later attach what they can and move the rest under the orphan
 * folder. ReadPath builds full paths from registered ancestors, so the synthetic root (node 1) and
 * orphan folder (node -1) must exist before any catalog item arrives. FormattedScan adds a sweep
 * that reads the partition in 32 MiB pieces, jumps over the special-file regions and carves files
 * by signature into per-extension folders under a Raw Files folder (node -2).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DirectoryInfo = System.IO.DirectoryInfo;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Path = System.IO.Path;
using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;
using CDT.FileSystemReader;
using PrinoVex.IO;
using PrinoVex.Storage.IO;
using Utilities;
using log4net;

namespace PrinoVex.Storage
{
    /// <summary>
    /// HFS+ Support Included in this Class
    /// since Attribute Table is not present 
    /// after partition carving.
    /// Reason for the above is different
    /// cluster size has to be applied
    /// for reading the attribute table
    /// contents.
    /// </summary>
    public class HFSPlusReader : IFileSystemReader
    {
        #region Private Instance variables

        /// <summary>
        /// Owning storage reader: GetFolderObjects forwards child files to its file-found handler,
        /// and the pending passes report progress through its RaisePercentageEvent.
        /// </summary>
        private StorageReader _storageReaderInstance;

        /// <summary>
        /// Partition being scanned. Its Offset is added to every partition-relative offset before a
        /// read, and its BootSector buffer holds the volume header fields read from byte 1024
        /// onward.
        /// </summary>
        private PartitionInfo _currentPartitionInfo;
        /// <summary>
        /// Performs every raw disk read in this class; offsets passed to it are absolute, with the
        /// partition offset already added.
        /// </summary>
        SysStorageReader _sysStorageReaderInstance;
        /// <summary>
        /// Node number of the synthetic partition folder built by CreateRootFolder. Catalog items
        /// whose parent ID equals it attach directly beneath that folder, and ReadPath stops
        /// climbing when it reaches it.
        /// </summary>
        public const long RootFolderNodeNumberInNTFS = 1;
        /// <summary>
        /// Same value as the Raw Files folder node number, which CreateRawFilesDirectory and
        /// CreateExtensionFolder write as the literal -2.
        /// </summary>
        public const long LostPartitionNodeNumberInNTFS = -2;

        long _currentBytesRead;
        /// <summary>
        /// Next replacement node number when an ID collides with one already registered. Starting
        /// at UInt32.MaxValue places reassigned IDs above every 32-bit catalog node ID read from
        /// disk; Reset returns it to this start.
        /// </summary>
        long _mftNodeNumber = System.UInt32.MaxValue;
        int _count = 1;
        /// <summary>
        /// Report writers by slot. CreateCSVReports fills slot 0 with the failed-items file and
        /// slots 1 to 7 by report index; files are written to slot 1, folders to slot 2 and orphans
        /// to slot 7. A slot whose setting is off stays null.
        /// </summary>
        CSVWriter[] _csvWriter = new CSVWriter[8];
        /// <summary>
        /// Node numbers of files already registered through AddFile, used to detect ID collisions
        /// before a file is added. Stays null until the first file is raised.
        /// </summary>
        HashSet<long> _allFiles;
        int _noNameFileNameIter;
        /// <summary>
        /// Set by StopScan, possibly from another thread, and polled by the long loops; volatile so
        /// those loops see the change without caching it.
        /// </summary>
        volatile bool _isStopScan = false;
        public const bool IsSystemFileShown = false;

        #region : Variables for Raw file Creation :
        public List<int> f_objRecordNo = new List<int>();
        /// <summary>
        /// Absolute offsets of file data runs recorded by ReadDataAttribute, each stored once;
        /// passed by reference to RawDataReader.GenerateFileFromRawData during carving.
        /// </summary>
        HashSet<long> m_VHDInternalData = null;
        /// <summary>
        /// Set once CreateRawFilesDirectory has raised the Raw Files folder, so that folder is
        /// created at most once per instance; Reset leaves it set.
        /// </summary>
        bool m_boolIsRawFilesNodeCreated = false;
        #endregion
        #endregion
        #region Public Variables

        /// <summary>
        /// Registered folder tree keyed by folder node number. Each inner dictionary holds the
        /// folder itself under its own node number plus the files whose parent it is, keyed by file
        /// node number; ReadPath relies on the [id][id] entry to fetch a folder object.
        /// </summary>
        Dictionary<long, Dictionary<long, object>> _allFolders = null;
        /// <summary>
        /// Staging area for folder records from the current catalog walk, keyed by catalog node ID;
        /// folder thread records look items up here to set their parent before raising them.
        /// </summary>
        Dictionary<long, SysFolder> _tempAllFolders = null;
        Dictionary<long, SysFile> _tempAllFiles = null;
        Dictionary<long, SysFile> _allDuplicateFiles;
        Dictionary<long, SysFolder> _allDuplicateFolders;
        /// <summary>
        /// Folders whose parent was not registered when they were raised, keyed by node number;
        /// ProcessPendingMFTFolderEntries drains it.
        /// </summary>
        Dictionary<long, SysFolder> _allPendingFolders;
        Dictionary<long, SysFile> _allPendingFiles;
        /// <summary>
        /// Carved files waiting for placement, each stored as a pair of file type ID and file;
        /// ProcessRawFiles consumes and then clears it.
        /// </summary>
        Dictionary<long, KeyValuePair<int, SysFile>> _RawFiles;
        /// <summary>
        /// Absolute byte ranges, inclusive at both ends, filled by RegisterVHDRegion and tested by
        /// IsSectorBelongingToVHD; FormattedScan drops the list at the end.
        /// </summary>
        List<KeyValuePair<long, long>> OffsetsToIgnore_VHD = null;
        /// <summary>
        /// Full paths already registered for files and folders together. AddFile and AddFolder
        /// refuse any item whose computed path is already in the list, so of two items with the
        /// same path only the first is kept.
        /// </summary>
        List<string> RegisteredPath = null;
        /// <summary>
        /// Next node number handed to carved files by AssignParentFolderToFile. It starts at 1 and
        /// Reset does not restore it.
        /// </summary>
        long _nodeIterator = 1;
        HashSet<long> _AllProcessedOffset = new HashSet<long>();

        /// <summary>
        /// Static, so shared by every instance: while set, the catalog walk stops at the first
        /// folder record and that record's name becomes the partition label instead of a folder.
        /// </summary>
        public static bool Lable_only_Flag = false;
        #endregion

        #region Public Constants
        public const string NoName = "NoName";
        string _orphansReportFileName = string.Empty;
        public const string AllOrphanCSVReportHeader = "Name, MFT Record Number, Parent MFT Record Number";


        /// <summary>
        /// Static report directory shared by all instances; GetDestinationReportPath appends the
        /// partition label to this value.
        /// </summary>
        public static string AllCSVReportDirectoryPath = @"Reports\";

        #endregion

        /// <summary>
        /// Reference to the logger which writes logs
        /// </summary>
        static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(HFSPlusReader));
        #region Partition properties

        /// <summary>
        /// Ignores both arguments and returns the stored partition info.
        /// </summary>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            return _currentPartitionInfo;
        }

        /// <summary>
        /// In case of reconnection of
        /// structure from already
        /// computed structure
        /// one might need current
        /// io reader instance
        /// </summary>
        public PartitionInfo CurrentPartitionInfo
        {
            get
            {
                return _currentPartitionInfo;
            }
        }

        public long MFTStartOffset { get; private set; }

        /// <summary>
        /// In case of reconnection of
        /// structure from already
        /// computed structure
        /// one might need current
        /// io reader instance
        /// </summary>
        public SysStorageReader CurrentSysStorageReaderInstance
        {
            get
            {
                return _sysStorageReaderInstance;
            }
        }

        /// <summary>
        /// This property sets the partition offset for the current partition opened.
        /// </summary>
        public long PartitionOffset
        {
            get
            {
                return _currentPartitionInfo.Offset;
            }
            set
            {
                // When no PartitionInfo exists, a new one is created; the incoming value is only
                // written into an instance that already existed.
                if (_currentPartitionInfo == null)
                    _currentPartitionInfo = new PartitionInfo();
                else
                    _currentPartitionInfo.Offset = value;
            }
        }

        /// <summary>
        /// The Identifier instance which would differentiate the reader and the scan
        /// streams.
        /// </summary>
        public string ReaderID
        {
            get
            {
                return _currentPartitionInfo.PartitionID.ReaderId;
            }
            set
            {
                _currentPartitionInfo.PartitionID.ReaderId = value;
            }
        }
        #endregion
        #region Interface handlers

        /// <summary>
        /// File Found event handler to be called implicitly while scanning.
        /// </summary>
        public event DelFileFound eFileFoundEvent;

        /// <summary>
        /// Folder Found event handler to be called implicitly while scanning.
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;

        /// <summary>
        /// Get Actual Offset. long DelGetActualOffset(long p_lngVirtualOffset); to be implemented at
        /// the caller code immediate to the parsing to query about actual offset from
        /// the reader.
        /// </summary>
        public event DelGetActualOffset eGetActualOffset;

        /// <summary>
        /// Delegate to get buffer.
        /// </summary>
        public event DelGetBuffer eGetBufferEvent;
        /// <summary>
        /// Update percent.
        /// </summary>
        public event UpdatePercent eUpdatePercent;
        #endregion

        /// <summary>
        /// Cluster size 
        /// </summary>
        public long BlockSize { get; set; }

        /// <summary>
        /// Block number where the catalog's first extent starts, read from the volume header;
        /// multiplied by BlockSize it gives CatalogStartOffset.
        /// </summary>
        public long CatalogStartBlock { get; set; }

        public long CatalogTotalNumberofBlocks { get; set; }

        /// <summary>
        /// The Start and End offsets below are partition-relative byte positions that
        /// GetCatalogfileDetails computes from the first extent of each special file, with End
        /// equal to Start plus block count times BlockSize.
        /// </summary>
        public long AllocationStartOffset { get; set; }

        public long AllocationEndOffset { get; set; }


        public long ExtentsStartOffset { get; set; }
        
        public long ExtentsgEndOffset { get; set; }


        public long CatalogStartOffset { get; set; }


        public long CatalogEndOffset { get; set; }



        public long AttributeStartOffset { get; set; }

        public long AttributeEndOffset { get; set; }

        public long StartUpStartOffset { get; set; }

        public long StartUpEndOffset { get; set; }


        /// <summary>
        /// Catalog B-tree node size in bytes, read from the header node; every leaf node is read as
        /// one node of this size.
        /// </summary>
        public long CatalogNodeSize { get; set; }

        /// <summary>
        /// Node numbers of the first and last leaves. The leaf walk starts at the first one and
        /// follows forward links from there.
        /// </summary>
        public long CatalogFirstLeafNode { get; set; }

        public long CatalogLastLeafNode { get; set; }
        
        public long TotalNumberofLeafRecords { get; set; }




        public HFSPlusReader(StorageReader storageReaderInstance, PartitionInfo partitionInfo, SysStorageReader sysStorageReaderInstance)
        {
            // Loads log4net settings from the application configuration each time a reader is
            // built.
            log4net.Config.DOMConfigurator.Configure();
            // Only the storage reader and the partition info are checked for null here.
            if (storageReaderInstance == null || partitionInfo == null)
                throw new NotImplementedException("Parameters null exception");

            this._storageReaderInstance = storageReaderInstance;

            this._currentPartitionInfo = partitionInfo;

            _sysStorageReaderInstance = sysStorageReaderInstance;
        }


        /// <summary>
        /// Finalizer that empties the scan collections through Reset when the reader is collected.
        /// </summary>
        ~HFSPlusReader()
        {

            Reset();
        }

        /// <summary>
        /// Looks the file up in its parent folder's entry. The parent's node number must already be
        /// a key of _allFolders, because the dictionary indexer throws otherwise; an entry that is
        /// not a SysFile yields null through the as cast.
        /// </summary>
        public SysFile GetFile(FileID fileID)
        {
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
                return _allFolders[fileID.ParentFolderID.FolderNodeNumber][fileID.FileNodeNumber] as SysFile;
            else
                return null;
        }

        /// <summary>
        /// Returns every object in the folder's entry, which includes the folder itself as well as
        /// its files, after passing each file to the storage reader's file-found handler. Returns
        /// null when nothing has been registered yet or when the entry is empty; the requested
        /// folder must be a registered key.
        /// </summary>
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            // The stop flag is cleared on entry and again on exit, so a StopScan during this call
            // only cuts the notification loop short and does not carry over to later calls.
            _isStopScan = false;
            object[] _files = null;
            if (_isStopScan)
            {
                return _files;
            }
            if (_allFolders != null && _allFolders.Count > 0)
            {
                Dictionary<long, object> files = _allFolders[p_objFolderID.FolderNodeNumber];
                foreach (var item in files.Values)
                {
                    if (_isStopScan)
                    {
                        break;
                    }
                    if (item is SysFile)
                        _storageReaderInstance.FileSystemReader_eFileFoundEvent(item as SysFile);
                }
                if (files != null && files.Values != null && files.Values.Count > 0)
                    _files = files.Values.ToArray();
            }
            _isStopScan = false;
            return _files;
        }

        /// <summary>
        /// Removes the file from its parent folder's entry only. Its node number stays in _allFiles
        /// and its path stays registered, so that number and that path still count as taken.
        /// </summary>
        public bool Remove(FileID fileID)
        {
            bool status = false;
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
            {
                _allFolders[fileID.ParentFolderID.FolderNodeNumber].Remove(fileID.FileNodeNumber);
                status = true;
            }
            return status;
        }



        /// <summary>
        /// Reads only the block size: the HFS+ volume header begins 1024 bytes into the boot sector
        /// buffer, and its big-endian block size sits 40 bytes further in. The sector size is fixed
        /// at 512 whatever the device.
        /// </summary>
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo)
        {
            bool status = false;
            Int32 startIndex = 0;
            Byte[] bootSector = currentPartitionInfo.BootSector;
            startIndex = startIndex + 1024; //this is where the blocksize starts in the Volumeheader.
            currentPartitionInfo.BytesPerSectors = 512;
            startIndex = startIndex + 40;
            currentPartitionInfo.BytesPerCluster = (long)Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex);
            long cSize = currentPartitionInfo.BytesPerCluster;

            this.BlockSize = cSize;


            this._currentPartitionInfo = currentPartitionInfo;
            return status;
        }

        /// <summary>
        /// Fuller variant used to fill partition details. It sets block size and sectors per
        /// cluster, walks the catalog in label-only mode to take the volume name, derives a reader
        /// ID and computes free space. The partitionDetails argument is not read.
        /// </summary>
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo, Dictionary<string, Dictionary<string, string>> partitionDetails)
        {
            // Label-only mode makes ReadCatalogLeafNodes stop at the first folder record, store
            // that record's name as PartitionLabel and clear the flag again.
            Lable_only_Flag = true;
            bool status = false;
            Int32 startIndex = 0;
            Byte[] bootSector = currentPartitionInfo.BootSector;
            startIndex = startIndex + 1024; //this is where the blocksize starts in the Volumeheader.
            currentPartitionInfo.BytesPerSectors = 512;
            startIndex = startIndex + 40;
            currentPartitionInfo.BytesPerCluster = (long)Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex);
            long cSize = currentPartitionInfo.BytesPerCluster;
            // Example: a 4096-byte block gives 4096 / 512 = 8 sectors per cluster.
            currentPartitionInfo.SectorsPerCluster = currentPartitionInfo.BytesPerCluster / currentPartitionInfo.BytesPerSectors;
            BlockSize = cSize;

            // Order matters: the special-file offsets need BlockSize, the header node is read at
            // CatalogStartOffset, and the leaf walk needs the first leaf and node size.
            // GetCatalogfileDetails reads the boot sector through the instance's partition info,
            // which this method replaces only at its end; status ends as the leaf walk's result.
            status = GetCatalogfileDetails();
            status = GetHeaderNodeDetails();
            status = ReadCatalogLeafNodes();

            // Eight bytes at 1128 are read with BitConverter, unlike the big-endian fields
            // elsewhere, and formatted as uppercase hex without leading zeros.
            string serialNumber = System.BitConverter.ToUInt64(bootSector, 1128).ToString("X");
            if (serialNumber != "0")
            {
                // Shorter strings are left-padded with zeros to eight digits, e.g. 1A2B becomes
                // 00001A2B; longer strings are kept whole, and a value of zero leaves the existing
                // reader ID untouched.
                if (serialNumber.Length != 8)
                {
                    int appendZero = 8 - serialNumber.Length;

                    for (int i = 0; i < appendZero; i++)
                    {
                        serialNumber = "0" + serialNumber;
                    }
                }
                currentPartitionInfo.PartitionID.ReaderId = serialNumber;
            }
            startIndex = 1072;
            // The big-endian count 48 bytes into the volume header is multiplied by the block
            // size; e.g. 1000 free blocks of 4096 bytes give 4096000 bytes of free space.
            currentPartitionInfo.FreeSpace = Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * (ulong)currentPartitionInfo.BytesPerCluster;
            this._currentPartitionInfo = currentPartitionInfo;
            return status;
        }

        /// <summary>
        /// Empties and drops the per-scan collections and restarts renumbering, so a new scan
        /// begins with nothing registered, pending or duplicated. Report writers, the carving
        /// offset set, the raw-file node counter and the Raw Files created flag are left as they
        /// are.
        /// </summary>
        private void Reset()
        {
            if (_allFiles != null && _allFiles.Count > 0)
                _allFiles.Clear();

            _allFiles = null;

            if (_allFolders != null && _allFolders.Count > 0)
                _allFolders.Clear();

            _allFolders = null;

            if (_allPendingFiles != null && _allPendingFiles.Count > 0)
                _allPendingFiles.Clear();

            _allPendingFiles = null;

            if (_allPendingFolders != null && _allPendingFolders.Count > 0)
                _allPendingFolders.Clear();

            _allPendingFolders = null;

            if (_allDuplicateFiles != null && _allDuplicateFiles.Count > 0)
                _allDuplicateFiles.Clear();

            _allDuplicateFiles = null;
            if (_allDuplicateFolders != null && _allDuplicateFolders.Count > 0)
                _allDuplicateFolders.Clear();
            if (RegisteredPath != null && RegisteredPath.Count > 0)
                RegisteredPath.Clear();

            _allDuplicateFolders = null;
            _tempAllFolders = null;
            _tempAllFiles = null;
            _count = 0;
            _currentBytesRead = 0;
            _mftNodeNumber = System.UInt32.MaxValue;
        }

        /// <summary>
        /// Only raises the flag; each loop that polls it exits at its next check and leaves the
        /// collections as they stand.
        /// </summary>
        public void StopScan()
        {
            _isStopScan = true;
        }

        /// <summary>
        /// Catalog-only scan. Report files are opened before Reset, which does not touch the
        /// writers. The root folder is raised before the orphan folder and both before the catalog
        /// walk, because ReadPath reads the orphan entry for every item not directly under the
        /// root. Pending folders are resolved before pending files so files can find parents placed
        /// in the folder pass; p_objScanParams is not read.
        /// </summary>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            _isStopScan = false;

            bool status = false;
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForNTFS || ConfigurationSettings.IsReportGeneratedForOrphans)
            {
                CreateCSVReports();
            }

            Reset();
            status = CreateRootFolder();

            if (status)
            {
                status = CreateOrphanFolder();
                if (status)
                {
                    status = GetCatalogfileDetails();
                    status = GetHeaderNodeDetails();
                    status = ReadCatalogLeafNodes();
                    ProcessPendingMFTFolderEntries(null);
                    ProcessPendingMFTFileEntries(null);
                }
            }
            return status;
        }

        /// <summary>
        /// Walks the catalog leaf chain. Each node is read at CatalogStartOffset plus partition
        /// offset plus node number times node size, which treats the catalog as contiguous from its
        /// first extent. After the walk, staged items not yet registered are raised, and any
        /// exception is logged and ends the walk with the last read status.
        /// </summary>
        private bool ReadCatalogLeafNodes()
        {
            bool status = false;
            byte[] dataBuffer = null;
            long nextNodeOffset = CatalogFirstLeafNode;
            long nextNodeNumber = 0;
            try
            {
                do
                {
                    int index = 0;

                    status = _sysStorageReaderInstance.Read(out dataBuffer, CatalogStartOffset + CurrentPartitionInfo.Offset + (nextNodeOffset * CatalogNodeSize), (int)CatalogNodeSize);
                    // The node's forward link is the big-endian value at offset 0 of the node
                    // descriptor; the record count is the 16-bit value at offset 10.
                    nextNodeNumber = Utilities.BigEndianConverter.ToInt32(dataBuffer, index);
                    index = 10;
                    int totalRecords = Utilities.BigEndianConverter.ToUInt16(dataBuffer, index);
                    // The offset table sits at the end of the node and grows backwards two bytes
                    // per entry. It holds one entry more than there are records, and that extra
                    // entry marks where the last record ends; e.g. with node size 4096 and 3
                    // records, entries are read at 4094, 4092, 4090 and 4088.
                    int[] offsetArray = new int[totalRecords + 1];
                    int offsetArrayIndex = 0;
                    int recordOffset = (int)CatalogNodeSize - 2;
                    for (offsetArrayIndex = 0; offsetArrayIndex < totalRecords + 1; offsetArrayIndex++)
                    {
                        offsetArray[offsetArrayIndex] = Utilities.BigEndianConverter.ToUInt16(dataBuffer, recordOffset);
                        recordOffset = recordOffset - 2;
                    }

                    int keyLength = 0;
                    int recordType = 0;
                    for (offsetArrayIndex = 0; offsetArrayIndex < totalRecords; offsetArrayIndex++)
                    {
                        // Each record starts with a 16-bit key length, and the record type follows
                        // the key at two bytes for the length field plus keyLength bytes.
                        keyLength = Utilities.BigEndianConverter.ToUInt16(dataBuffer, offsetArray[offsetArrayIndex]);

                        recordType = Utilities.BigEndianConverter.ToUInt16(dataBuffer, offsetArray[offsetArrayIndex] + keyLength + 2);
                        // Types 1 to 4 are folder, file, folder thread and file thread records,
                        // and any other type is skipped. Thread handlers receive the next table
                        // entry as the end of their record, which is why the table has the extra
                        // entry.
                        switch (recordType)
                        {
                            case 0x0001:
                                ReadFolderRecord(offsetArray[offsetArrayIndex], ref dataBuffer, keyLength);
                                // In label-only mode the first folder record ends the whole walk,
                                // and no staged item is raised.
                                if (Lable_only_Flag == true)
                                {
                                    Lable_only_Flag = false;
                                    return true;
                                }
                                break;
                            case 0x0002:
                                ReadFileRecord(offsetArray[offsetArrayIndex], ref dataBuffer, keyLength);
                                break;
                            case 0x0003:
                                ReadFolderThreadRecord(offsetArray[offsetArrayIndex], offsetArray[offsetArrayIndex + 1], ref dataBuffer, keyLength);
                                break;
                            case 0x0004:
                                ReadFileThreadRecord(offsetArray[offsetArrayIndex], offsetArray[offsetArrayIndex + 1], ref dataBuffer, keyLength);
                                break;
                        }
                    }

                    nextNodeOffset = nextNodeNumber;

                } while (nextNodeNumber != 0);

                //Reports the processed folder information to the caller code.
                foreach (SysFolder folder in _tempAllFolders.Values)
                {
                    // Folders are raised here only when their node number is not yet a key of
                    // _allFolders, so those registered by a folder thread record during the walk
                    // are not raised again.
                    if (!_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        RaiseMFTEntry(status, folder);
                }
                //Reports the processed file information to the caller code.
                foreach (SysFile file in _tempAllFiles.Values)
                {
                    // _allFiles is null until the first file is registered, which counts as not
                    // registered here.
                    if (_allFiles == null || !_allFiles.Contains(file.FileID.FileNodeNumber))
                        RaiseMFTEntry(status, file);
                }
            }
            catch (Exception exp)
            {

                LoggerInstance.Error(exp.StackTrace);
                LoggerInstance.Error(exp.Message);
            }
            return status;
        }

        /// <summary>
        /// Read File Record Which is 
        /// identified as 2
        /// </summary>
        /// <param name="currentRecordOffset"></param>
        /// <param name="dataBuffer"></param>
        private bool ReadFileRecord(int currentRecordOffset, ref byte[] dataBuffer, int keyLength)
        {
            bool status = true;

            // index starts at the record type, just past the key (two-byte key length plus
            // keyLength bytes); the next three steps move it to the 32-bit file node ID.
            int index = currentRecordOffset + keyLength + 2;
            index = index + 2; //Record Type
            index = index + 2; //Flags
            index = index + 4; //FileCount Not Req

            object file = new SysFile();

            // The file's parent comes from the catalog key, whose 32-bit parent ID sits two bytes
            // into the record; a FolderID is first built for node -1 and then has its node number
            // set to that parent ID.
            uint fileID = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4; //Underlying FileID 

            (file as SysFile).FileID = new FileID();
            
            (file as SysFile).FileID.FileNodeNumber = fileID;
            (file as SysFile).FileID.ParentFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-1L).ToString());
            (file as SysFile).FileID.ParentFolderID.FolderNodeNumber = Utilities.BigEndianConverter.ToUInt32(dataBuffer, currentRecordOffset + 2);



            uint createTime, modifyTime, accessTime;

            // Dates are read in the order create, content modify, one skipped 4-byte date, then
            // access; index is left on the access date.
            createTime = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4;
            modifyTime = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4;
            index = index + 4;
            accessTime = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);


            // HFS+ dates are unsigned seconds after the 1904 epoch at midnight UTC; a stored value
            // of 3600 lands one hour after it.
            DateTime dtCreateTime = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(createTime);
            DateTime dtModifiedTime = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(modifyTime);
            DateTime dtAccessTime = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(accessTime);

            (file as SysFile).Modified = dtModifiedTime;
            (file as SysFile).LastAccess = dtAccessTime;
            (file as SysFile).Created = dtCreateTime;


            // The name starts eight bytes into the record, after key length, parent ID and name
            // length, and spans keyLength minus six bytes of big-endian UTF-16; e.g. keyLength 16
            // gives 10 bytes, five characters.
            string sFileName = System.Text.Encoding.BigEndianUnicode.GetString(dataBuffer, (Int32)(currentRecordOffset + 2 + 4 + 2), keyLength - 6);
            sFileName.Replace("/", "");
            (file as SysFile).Name = sFileName;


            // The staging dictionary is created on the first file record. Add throws on a repeated
            // node ID, and that exception ends the walk through the catch in ReadCatalogLeafNodes.
            if (_tempAllFiles == null)
                _tempAllFiles = new Dictionary<long, SysFile>();

            _tempAllFiles.Add((file as SysFile).FileID.FileNodeNumber, (file as SysFile));


            // Sixty-four bytes past the access date is the data fork descriptor, whose logical
            // size, block count and first extent ReadDataAttribute reads.
            index = index + 64;
            List<DataRunAttribute> dataRuns = null;

            status = ReadDataAttribute(index, ref dataBuffer, ref file, out dataRuns);




            return status;
        }

        /// <summary>
        /// Reads a file's data fork: the 64-bit logical size, then past that and a further 4-byte
        /// field the 32-bit block count, then the start block of the first extent only. The file is
        /// described by one contiguous run from that block, cut into chunk-sized slices, and its
        /// size fields and stream references are set from it.
        /// </summary>
        private bool ReadDataAttribute(int startindex, ref byte[] dataBuffer, ref object mftNode, out List<DataRunAttribute> dataRuns)
        {
            bool status = false;
            dataRuns = null;
            DataRunAttribute attribute = new DataRunAttribute();
            attribute.ClusterLength = Utilities.BigEndianConverter.ToInt64(dataBuffer, startindex);
            startindex = startindex + 12;
            attribute.LogicalClusterLength = Utilities.BigEndianConverter.ToInt32(dataBuffer, startindex);
            startindex = startindex + 4;
            attribute.LogicalVCNOffsetInCluster = Utilities.BigEndianConverter.ToInt32(dataBuffer, startindex);
            // Absolute data offset is start block times cluster size plus partition offset; e.g.
            // block 100 at 4096 bytes on a partition at 1048576 gives 409600 + 1048576 = 1458176.
            attribute.VCNOffset = attribute.LogicalVCNOffsetInCluster * this._currentPartitionInfo.BytesPerCluster + _currentPartitionInfo.Offset;
            attribute.OffsetRealtiveToPreviousOperation = DataRunAttribute.Operation.None;
            if (dataRuns == null)
                dataRuns = new List<DataRunAttribute>();
            // ReadDataRun records the run in its own DataRuns list before it joins dataRuns.
            ReadDataRun(ref attribute);
            dataRuns.Add(attribute);

            if (dataRuns != null && dataRuns.Count > 0)
                status = true;

            if (dataRuns != null && dataRuns.Count > 0)
            {
                // The logical size is passed as the file length, and the list may be replaced by
                // chunk-sized slices; each slice's absolute offset is then recorded once in
                // m_VHDInternalData.
                DoDataRunSlices(attribute.ClusterLength, ref dataRuns);

                if (dataRuns != null && dataRuns.Count > 0)
                {
                    foreach (DataRunAttribute currentDataRunAttribute in dataRuns)
                    {
                        if (m_VHDInternalData == null)
                        {
                            m_VHDInternalData = new HashSet<long>();
                        }
                        if (!m_VHDInternalData.Contains(currentDataRunAttribute.VCNOffset))
                            m_VHDInternalData.Add(currentDataRunAttribute.VCNOffset);

                    }
                }
                (mftNode as SysFile).VMReaderStream = (object)dataRuns;
                (mftNode as SysFile).ActualSize = attribute.ClusterLength;
                // Sizes are the logical byte count: a nonzero size below 1024 is reported as 1024
                // on disk, e.g. 300 bytes gives SizeOnDisk 1024, while zero stays zero and larger
                // sizes are kept as is.
                if (attribute.ClusterLength < 1024 && attribute.ClusterLength > 0)
                    (mftNode as SysFile).SizeOnDisk = 1024;
                else
                    (mftNode as SysFile).SizeOnDisk = attribute.ClusterLength;
                (mftNode as SysFile).IsDataResident = false;
                (mftNode as SysFile).ReaderStream = attribute.VCNOffset;
            }

            return status;
        }

        /// <summary>
        /// Trims the list so the runs add up to actualSize, then splits every run longer than
        /// ConfigurationSettings.DefaultChunckSizeToWrite into chunk-sized pieces at consecutive
        /// offsets and replaces dataRuns with the result. New pieces are fresh DataRunAttribute
        /// objects carrying only an offset and a length.
        /// </summary>
        private bool DoDataRunSlices(long actualSize, ref List<DataRunAttribute> dataRuns)
        {
            bool status = false;
            List<DataRunAttribute> buffer = null;
            if (dataRuns == null)
                return status;

            long bufSize = 0;



            if (dataRuns.Count == 1)
            {
                if (actualSize < bufSize)
                {
                    dataRuns[dataRuns.Count - 1].ClusterLength = actualSize;
                }
            }
            else
            {
                // With several runs, the lengths are summed and the last run is shortened by the
                // excess; e.g. runs of 4096 and 4096 with actualSize 6000 leave the last run at
                // 6000 - (8192 - 4096) = 1904.
                foreach (DataRunAttribute attirbute in dataRuns)
                {
                    if (_isStopScan)
                    {
                        break;
                    }
                    bufSize += attirbute.ClusterLength;
                }
                if (actualSize < bufSize)
                {
                    dataRuns[dataRuns.Count - 1].ClusterLength = actualSize - (bufSize - dataRuns[dataRuns.Count - 1].ClusterLength);
                }
            }
            foreach (DataRunAttribute curitem in dataRuns)
            {
                if (_isStopScan)
                {
                    break;
                }
                //Move until VCN Offset and slice and insert.
                long seekItr = curitem.VCNOffset;
                if (curitem.ClusterLength > ConfigurationSettings.DefaultChunckSizeToWrite)
                {
                    // Example with chunk size 4 and a run of 10 at offset v: pieces are made at v,
                    // v+4 and v+8 while iter goes 4, 8, 12, and since 12 passes 10 the last piece
                    // is cut to 10 - 8 = 2.
                    long iter = 0;
                    while (iter < curitem.ClusterLength)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }
                        iter = iter + ConfigurationSettings.DefaultChunckSizeToWrite;
                        DataRunAttribute attribute = new DataRunAttribute();
                        attribute.VCNOffset = seekItr;
                        attribute.ClusterLength = ConfigurationSettings.DefaultChunckSizeToWrite;
                        if (buffer == null)
                            buffer = new List<DataRunAttribute>();
                        buffer.Add(attribute);
                        seekItr = seekItr + ConfigurationSettings.DefaultChunckSizeToWrite;
                    }
                    // A run that is an exact multiple of the chunk size ends with iter equal to
                    // its length, so its last piece keeps the full chunk size.
                    if (iter > curitem.ClusterLength)
                    {
                        if (buffer != null && buffer.Count > 0)
                        {
                            buffer[buffer.Count - 1].ClusterLength = curitem.ClusterLength - (iter - ConfigurationSettings.DefaultChunckSizeToWrite);
                        }
                    }
                }
                else
                {
                    // A run no longer than one chunk is kept as the same object rather than
                    // copied.
                    if (buffer == null)
                        buffer = new List<DataRunAttribute>();

                    buffer.Add(curitem);
                }
            }
            // A stop request in mid-loop leaves only the pieces built so far, and when no run was
            // processed the list becomes null.
            dataRuns = buffer;
            return status;
        }

        /// <summary>
        /// Adds the run to its own DataRuns list, creating the list when missing, and reports
        /// success in every case.
        /// </summary>
        private bool ReadDataRun(ref DataRunAttribute currentDataRunAttribute)
        {
            bool status = false;


            if (currentDataRunAttribute.DataRuns == null)
                currentDataRunAttribute.DataRuns = new List<DataRunAttribute>();
            currentDataRunAttribute.DataRuns.Add(currentDataRunAttribute);
            status = true;

            return status;
        }







        /// <summary>
        /// Read Folder Record Which is 
        /// identified as 1
        /// </summary>
        /// <param name="currentRecordOffset"></param>
        /// <param name="dataBuffer"></param>
        private bool ReadFolderRecord(int currentRecordOffset, ref byte[] dataBuffer, int keyLength)
        {
            bool status = true;

            // Folder records share the file record's leading layout: index moves from the record
            // type past two 2-byte fields and one 4-byte field to the 32-bit folder node ID, which
            // also becomes the FolderID's string form.
            int index = currentRecordOffset + keyLength + 2;
            index = index + 2; //Record Type
            index = index + 2; //FolderFlags
            index = index + 4; //FileCount Not Req

            object folder = new SysFolder();

            uint nodeNodeNumber = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4; //Underlying FileID 

            (folder as SysFolder).FolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), nodeNodeNumber.ToString());
            (folder as SysFolder).FolderID.FolderNodeNumber = (long)nodeNodeNumber;
            (folder as SysFolder).ParentFolderID = Utilities.BigEndianConverter.ToUInt32(dataBuffer, currentRecordOffset + 2);

            // The parent ID comes from the catalog key, as for files. A parent of 1 attaches the
            // folder under the synthetic partition folder, and that is where the volume's own root
            // folder lands, since HFS+ gives it parent ID 1.
            uint createTime, modifyTime, accessTime;

            createTime = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4;
            modifyTime = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4;
            index = index + 4;
            accessTime = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);


            DateTime dtCreateTime = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(createTime);
            DateTime dtModifiedTime = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(modifyTime);
            DateTime dtAccessTime = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(accessTime);

            (folder as SysFolder).Modified = dtModifiedTime;
            (folder as SysFolder).LastAccess = dtAccessTime;
            (folder as SysFolder).Created = dtCreateTime;


            // Name bytes are taken from the key exactly as in ReadFileRecord: keyLength minus six
            // bytes of big-endian UTF-16 starting eight bytes in.
            string sFolderName = System.Text.Encoding.BigEndianUnicode.GetString(dataBuffer, (Int32)(currentRecordOffset + 2 + 4 + 2), keyLength - 6);
            sFolderName.Replace("\\0", "");
            (folder as SysFolder).Name = sFolderName;

            // In label-only mode the name is stored as the partition label and the folder is
            // neither staged nor raised.
            if (Lable_only_Flag == true)
            {
                CurrentPartitionInfo.PartitionLabel = sFolderName;
                return true;
            }


            if (_tempAllFolders == null)
                _tempAllFolders = new Dictionary<long, SysFolder>();

            // Add throws on a repeated node ID, which ends the walk through the caller's catch.
            _tempAllFolders.Add((folder as SysFolder).FolderID.FolderNodeNumber, (folder as SysFolder));

            return status;
        }


        /// <summary>
        /// Acts as a Common Method that replaces the File Record for the File Thread record type
        /// </summary>
        /// <param name="currentRecordOffset"></param>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        private bool ReadFileThreadRecord(int currentRecordOffset, int nextRecordOffset, ref byte[] dataBuffer, int keyLength)
        {
            bool status = true;

            // A thread record's key parent ID is the node ID of the item it describes, and its
            // data holds that item's real parent ID after the 2-byte type and 2 reserved bytes,
            // hence the four-byte step. The name that follows runs to the next record's offset and
            // is not used.
            int index = currentRecordOffset + keyLength + 2;
            index = index + 4; //ReservedSpcae

            uint nodeID = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4;
            string fileName = System.Text.Encoding.BigEndianUnicode.GetString(dataBuffer, index + 2, nextRecordOffset - (index + 2));

            // If no file record has been staged yet, nothing can match and the thread record is
            // ignored.
            if (_tempAllFiles == null)
                return status;
            // A linear search over the staged files: the first file whose node number equals the
            // key's parent ID takes the thread's parent ID and is raised at once, before the walk
            // ends.
            foreach (SysFile file in _tempAllFiles.Values)
            {
                if (file.FileID.FileNodeNumber == Utilities.BigEndianConverter.ToUInt32(dataBuffer, currentRecordOffset + 2))
                {
                    file.FileID.ParentFolderID.FolderNodeNumber = nodeID;
                    RaiseMFTEntry(status, file);
                    break;
                }
            }

            return status;
        }

        /// <summary>
        /// Acts as a Common Method that replaces the File Record for the Folder Thread record type
        /// </summary>
        /// <param name="currentRecordOffset"></param>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        private bool ReadFolderThreadRecord(int currentRecordOffset, int nextRecordOffset, ref byte[] dataBuffer, int keyLength)
        {
            bool status = true;

            // Same layout as a file thread record. The staged folder dictionary must already
            // exist, which means at least one folder record has to come before the first folder
            // thread record.
            int index = currentRecordOffset + keyLength + 2;
            index = index + 4; //ReservedSpcae
            uint nodeID = Utilities.BigEndianConverter.ToUInt32(dataBuffer, index);
            index = index + 4;
            string folderName = System.Text.Encoding.BigEndianUnicode.GetString(dataBuffer, index + 2, nextRecordOffset - (index + 2));

            // The matching staged folder takes the thread's parent ID and is raised immediately;
            // only the first match is used.
            foreach (SysFolder folder in _tempAllFolders.Values)
            {
                if (folder.FolderID.FolderNodeNumber == Utilities.BigEndianConverter.ToUInt32(dataBuffer, currentRecordOffset + 2))
                {
                    folder.ParentFolderID = nodeID;
                    RaiseMFTEntry(status, folder);
                    break;
                }
            }

            return status;
        }


        /// <summary>
        /// Get Catalog file Contents. This contain the file and folder datas (Header till OffSetTable)
        /// </summary>
        /// <returns></returns>
        private bool GetCatalogfileDetails()
        {

            // Reads the five special-file fork descriptors from the volume header in the boot
            // sector buffer. The descriptors start 112 bytes into the header and each first-extent
            // start block sits 16 bytes into its 80-byte descriptor, hence 1024 + 128; each step
            // of 4 + 72 moves from a block count to the next start block. Results are
            // partition-relative and cover only the first extent.
            bool status = true;
            Int32 startIndex = 0;
            Byte[] bootSector = CurrentPartitionInfo.BootSector;
            startIndex = 1024 + 128;

            // Example: start block 1 and a count of 2 blocks at 4096 bytes give an allocation
            // range from 4096 up to 4096 + 8192 = 12288.
            AllocationStartOffset = Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize;
            startIndex = startIndex + 4;
            AllocationEndOffset = (Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize) + AllocationStartOffset;
            startIndex = startIndex + 4 + 72;

            //2
            ExtentsStartOffset = Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize;
            startIndex = startIndex + 4;
            ExtentsgEndOffset = (Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize) + ExtentsStartOffset;
            startIndex = startIndex + 4 + 72;


            //3 Catalog
            CatalogStartBlock = (Int64)Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex);
            CatalogStartOffset = CatalogStartBlock * BlockSize;
            startIndex = startIndex + 4;
            CatalogTotalNumberofBlocks = (Int64)Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex);
            CatalogEndOffset = CatalogStartOffset + (CatalogTotalNumberofBlocks * BlockSize);
            startIndex = startIndex + 4 + 72;

            //4 Attribute
            AttributeStartOffset = Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize;
            startIndex = startIndex + 4;
            AttributeEndOffset = (Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize) + AttributeStartOffset;
            startIndex = startIndex + 4 + 72;


            //5 Start up
            StartUpStartOffset = Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize;
            startIndex = startIndex + 4;
            StartUpEndOffset = (Utilities.BigEndianConverter.ToUInt32(bootSector, startIndex) * BlockSize) + StartUpStartOffset;

            return status;
        }


        /// <summary>
        /// Get Header node datas
        /// </summary>
        /// <returns></returns>
        private bool GetHeaderNodeDetails()
        {
            bool status = true;
            Int32 startIndex = 0;
            Byte[] dataBuffer = null;
            // The catalog's header node is node 0 at the catalog start. One block is read, which
            // holds the header record fields used here at bytes 20 to 33.
            status = _sysStorageReaderInstance.Read(out dataBuffer, CatalogStartOffset + CurrentPartitionInfo.Offset, (int)BlockSize);

            // Past the 14-byte node descriptor and the tree depth and root node fields lies the
            // 32-bit leaf record count, followed by the first leaf, last leaf and 16-bit node
            // size.
            startIndex = startIndex + 20;//Skip Header

            TotalNumberofLeafRecords = Utilities.BigEndianConverter.ToUInt32(dataBuffer, startIndex);
            startIndex = startIndex + 4;
            CatalogFirstLeafNode = Utilities.BigEndianConverter.ToUInt32(dataBuffer, startIndex);
            startIndex = startIndex + 4;
            CatalogLastLeafNode = Utilities.BigEndianConverter.ToUInt32(dataBuffer, startIndex);
            startIndex = startIndex + 4;
            CatalogNodeSize = Utilities.BigEndianConverter.ToUInt16(dataBuffer, startIndex);

            return status;
        }


        /// <summary>
        /// Create the partition folder to which the 
        /// further scan will take place.
        /// </summary>
        /// <returns></returns>
        private bool CreateRootFolder()
        {
            // Builds the synthetic partition folder with node number 1 and parent 1, so
            // RaiseFolderFoundEvent registers it at once and ReadPath treats it as the top of
            // every path.
            bool status = true;
            SysFolder partitionFolder = new SysFolder();
            partitionFolder.Name = "Partition";
            partitionFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + partitionFolder.Name + "(HFS+)";
            partitionFolder.FolderType = SysFolderType.Normal;
            FolderID identifier = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RootFolderNodeNumberInNTFS.ToString());
            partitionFolder.FolderID = identifier;
            identifier.FolderNodeNumber = RootFolderNodeNumberInNTFS;
            partitionFolder.ParentFolderID = RootFolderNodeNumberInNTFS;
            RaiseFolderFoundEvent(partitionFolder);

            return status;
        }

        private bool CreateOrphanFolder()
        {
            // Creates the orphan folder with node -1 under the root. Pending items whose parent
            // never appears are moved here, and ReadPath falls back to this folder whenever a
            // parent is not registered.
            bool status = true;
            SysFolder partitionlostFolder = new SysFolder();
            partitionlostFolder.Name = "Orphan-Folder";
            partitionlostFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + partitionlostFolder.Name;
            partitionlostFolder.FolderType = SysFolderType.Normal;
            FolderID identifier = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-1L).ToString());
            identifier.FolderNodeNumber = -1;
            partitionlostFolder.FolderID = identifier;
            partitionlostFolder.ParentFolderID = RootFolderNodeNumberInNTFS;
            RaiseFolderFoundEvent(partitionlostFolder);
            return status;
        }


        /// <summary>
        /// Routes a parsed catalog item to the file or folder handler when status is true; folders
        /// named "." in any case are dropped.
        /// </summary>
        private void RaiseMFTEntry(bool status, object mftNode)
        {
            if (status)
            {
                if (mftNode is SysFolder)
                {
                    status = true;
                }
            }
            if (status && mftNode is SysFile)
            {
                RaiseFileFoundEvent(mftNode as SysFile);
            }
            else if (status && mftNode is SysFolder)
            {
                if (string.Compare((mftNode as SysFolder).Name, ".", true) != 0)
                    RaiseFolderFoundEvent(mftNode as SysFolder);
            }
        }



        /// <summary>
        /// The logical node is added to the global list. 
        /// This list will be maintained by this reader.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="allFiles"></param>
        /// <returns></returns>
        private bool AddFile(SysFile file, ref HashSet<long> allFiles)
        {
            // Registers a file: computes its path, refuses it when that path is already
            // registered, renumbers it past any colliding ID, then stores it in its parent's entry
            // and in _allFiles. A missing parent entry is created, so a file can open an entry for
            // a folder that is not registered yet.
            bool status = false;

            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                
                ReadPath(file);

                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (string item in RegisteredPath)
                    {
                        if (string.Equals(item, file.FolderPath))
                            return false;
                    }
                }

                // While the number is taken, the FileID receives the next value from
                // _mftNodeNumber, e.g. 4294967295, then 4294967296 if that too is taken.
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID id = file.FileID;
                    id.FileNodeNumber = _mftNodeNumber++;
                }
                if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);
                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();

                _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);

                _allFiles.Add(file.FileID.FileNodeNumber);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();

                // The path is remembered so any later file or folder with an identical path is
                // refused.
                if (RegisteredPath != null)
                    RegisteredPath.Add(file.FolderPath);

                status = true;
            }

            return status;
        }

        /// <summary>
        /// Registers a folder under its own node number, storing the folder object in its own entry
        /// so ReadPath can fetch it as [id][id]. Node 1 is renamed before its path is computed, and
        /// a path already registered makes it return false without storing anything.
        /// </summary>
        private bool AddFolder(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool status = false;

            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();

                if (folder.FolderID.FolderNodeNumber == 1)
                    folder.Name = "Partition (HFS+)";

              
                ReadPath(folder);

                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (string item in RegisteredPath)
                    {
                        if (string.Equals(item, folder.FolderPath))
                            return false;
                    }
                }
                // Collision renumbering works as in AddFile, but against the folder keys.
                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    FolderID id = folder.FolderID;
                    id.FolderNodeNumber = _mftNodeNumber++;
                }

                if (!allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    allFolders.Add(folder.FolderID.FolderNodeNumber, null);
                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();

                if (RegisteredPath != null)
                    RegisteredPath.Add(folder.FolderPath);
                status = true;
            }

            return status;
        }


        #region : Functions for RAW File Data :
        /// <summary>
        /// Creating RAW Files Directory In Partition Root
        /// </summary>
        /// <returns></returns>
        private bool CreateRawFilesDirectory()
        {
            // Raises a Raw Files folder, marked deleted, with node -2 under the root and records
            // that it now exists.
            bool status = true;

            SysFolder CarvedFilesPartition = new SysFolder();
            CarvedFilesPartition.Deleted = true;
            CarvedFilesPartition.Name = "Raw Files";
            CarvedFilesPartition.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + CarvedFilesPartition.Name;
            CarvedFilesPartition.FolderType = SysFolderType.Normal;
            FolderID identifier = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-2L).ToString());
            identifier.FolderNodeNumber = -2;
            CarvedFilesPartition.FolderID = identifier;
            CarvedFilesPartition.ParentFolderID = RootFolderNodeNumberInNTFS;
            RaiseFolderFoundEvent(CarvedFilesPartition);
            m_boolIsRawFilesNodeCreated = true;
            return status;
        }

        /// <summary>
        /// Creating Extension Folder In "RAW Files" Folder
        /// </summary>
        /// <param name="f_intFileTypeID"></param>
        /// <param name="p_strFileName"></param>
        /// <returns></returns>
        private bool CreateExtensionFolder(int f_intFileTypeID, string p_strFileName)
        {
            // Builds an extension folder for carved files. Its node number is
            // RawDataReader.InverseID of the type ID and its parent is the Raw Files folder at -2;
            // any exception is logged and yields false.
            bool status = false;
            try
            {
                SysFolder CarvedFilesExt = new SysFolder();
                CarvedFilesExt.Deleted = true;
                // The name is the text after the last dot, upper-cased, e.g. photo.jpg gives JPG;
                // a name without a dot is used whole, since LastIndexOf then returns -1.
                CarvedFilesExt.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                CarvedFilesExt.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + CarvedFilesExt.Name;
                CarvedFilesExt.FolderType = SysFolderType.Normal;
                FolderID identifier = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(f_intFileTypeID).ToString());
                identifier.FolderNodeNumber = RawDataReader.InverseID(f_intFileTypeID);
                CarvedFilesExt.FolderID = identifier;
                CarvedFilesExt.ParentFolderID = -2;
                RaiseFolderFoundEvent(CarvedFilesExt);
                status = true;
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
            }
            return status;
        }

        /// <summary>
        /// Assigning Folder Parent ID To Raw File
        /// </summary>
        /// <param name="f_intFileTypeID"></param>
        /// <param name="f_objFileFromRaw"></param>
        private void AssignParentFolderToFile(int p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            // Gives a carved file the next node number from _nodeIterator, marks it deleted,
            // points its parent at the extension folder's node number and raises it. The extension
            // folder must have been raised first for the file to be registered at once rather than
            // left pending.
            long f_lngFileType = -1;
            f_lngFileType = RawDataReader.InverseID(p_intFileTypeID);
            f_objFileFromRaw.Deleted = true;
            f_objFileFromRaw.FileID = new FileID();
            f_objFileFromRaw.FileID.FileNodeNumber = _nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), f_lngFileType.ToString());
            _nodeIterator++;//id number must not conflict other file id
            RaiseFileFoundEvent(f_objFileFromRaw);
        }

        #endregion

        #region :Functions For Formantted and Part Scan :

        /// <summary>
        /// Same sequence as NormalScan with two extra steps between the catalog walk and the
        /// pending passes: a sweep of the partition that carves files by signature, then placement
        /// of queued raw files. Report files are opened unconditionally here, though
        /// CreateCSVReports still checks the settings. At the end the static first-sweep flag in
        /// RawDataReader is set, so later sweeps skip signature checks.
        /// </summary>
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            _isStopScan = false;
            CreateCSVReports();
            bool status = false;

            Reset();
            status = CreateRootFolder();

            if (status)
            {
                status = CreateOrphanFolder();
                if (status)
                {
                    status = GetCatalogfileDetails();
                    status = GetHeaderNodeDetails();
                    status = ReadCatalogLeafNodes();
                    status = ReadFormattedData();

                    status = ProcessRawFiles();
                    status = ProcessPendingMFTFolderEntries(null);
                    status = ProcessPendingMFTFileEntries(null);
                    OffsetsToIgnore_VHD = null;
                }
                RawDataReader.m_IsFirstSweepThroughVolumeComplete = true;
            }
            return status;
        }

        /// <summary>
        /// Drains pending files one at a time. A file whose parent folder is registered is added
        /// and announced; otherwise it goes to the orphan report when enabled, is re-parented to
        /// node -1 and is added there. A non-null argument is processed before any pending entry,
        /// and files refused by AddFile are dropped.
        /// </summary>
        private bool ProcessPendingMFTFileEntries(SysFile currentFile)
        {
            bool status = true;
            bool isCSVEntryToBeAdded = false;
            int processedCount = 0;
            int percentage = 0;
            int totalRemainingItemsCount = 0;
            if (_allPendingFiles != null)
                totalRemainingItemsCount = _allPendingFiles.Count;

            if (_allPendingFiles != null && _allPendingFiles.Count > 0)
                _storageReaderInstance.RaisePercentageEvent(75); //end of first phase.

            while (_allPendingFiles != null && _allPendingFiles.Count > 0)
            {
                if (_isStopScan)
                {
                    break;
                }
                processedCount++;
                if (processedCount <= totalRemainingItemsCount)
                {
                    // Integer division comes first, then the quarter: e.g. 3 of 4 processed gives
                    // 300 / 4 = 75, 75 / 4.0 = 18.75, truncated to 18, so 93. The event fires only
                    // when the value rises.
                    int percent = 75 + ((int)((processedCount * 100 / totalRemainingItemsCount) / 4.0));
                    if (percent > percentage)
                    {
                        percentage = percent;
                        _storageReaderInstance.RaisePercentageEvent(percentage); // 75th percent to 100th percentage
                    }
                }
                isCSVEntryToBeAdded = false;

                if (currentFile == null)
                {
                    // ElementAt walks the key collection, so each round costs time linear in the
                    // pending count; the chosen file is removed before processing, so each round
                    // takes one entry out.
                    long lastKey = _allPendingFiles.Keys.ElementAt(_allPendingFiles.Keys.Count - 1);
                    currentFile = _allPendingFiles[lastKey];
                    status = _allPendingFiles.Remove(currentFile.FileID.FileNodeNumber);
                }

                if (currentFile != null)
                {
                    if (IsParentAlreadyFoundIn(_allFolders, currentFile))
                    {
                        if (!AddFile(currentFile, ref _allFiles))
                        {
                            currentFile = null;
                            continue;
                        }
                        if (eFileFoundEvent != null)
                        {
                            eFileFoundEvent(currentFile);
                            Logging(currentFile);
                        }
                        isCSVEntryToBeAdded = true;
                    }
                    else
                    {
                        if (_allFiles.Contains(currentFile.FileID.FileNodeNumber) && _allFolders.ContainsKey(currentFile.FileID.ParentFolderID.FolderNodeNumber))
                        {
                            currentFile = null;
                            continue;
                        }
                        //Parent folder is not found.
                        if (ConfigurationSettings.IsReportGeneratedForOrphans)
                        {
                            // The orphan row is written with the original parent ID, before that
                            // ID is changed to -1.
                            _csvWriter[7].AddRow(currentFile);
                        }
                        currentFile.FileID.ParentFolderID.FolderNodeNumber = -1;
                        if (!AddFile(currentFile, ref _allFiles))
                        {
                            currentFile = null;
                            continue;
                        }

                        if (eFileFoundEvent != null)
                        {
                            eFileFoundEvent(currentFile);
                            Logging(currentFile);
                        }
                    }
                    if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                    {
                        if (isCSVEntryToBeAdded)
                        {
                            // Only files placed under their real parent reach the files report
                            // here; orphaned ones do not.
                            _csvWriter[1].AddRow(currentFile);
                        }
                    }
                }
                currentFile = null;
            }

            return status;
        }


        /// <summary>
        /// Drains pending folders, with progress from 50 to 75 percent. When the current folder's
        /// parent is itself still pending, the folder is put back and its parent is handled next,
        /// so a chain of pending ancestors is resolved top-down before the child returns.
        /// Exceptions are logged per folder and the loop carries on.
        /// </summary>
        private bool ProcessPendingMFTFolderEntries(SysFolder currentFolder)
        {
            bool status = true;
            bool isCSVEntryToBeAdded = false;
            bool isOrphanAdded = false;
            int processedcount = 0;
            int partForCounting = 0;
            int percentage = 0;

            int totalRemainingItemsCount = 0;
            if (_allPendingFolders != null)
                totalRemainingItemsCount = _allPendingFolders.Count;

            if (_allPendingFolders != null && _allPendingFolders.Count > 0)
                _storageReaderInstance.RaisePercentageEvent(50); //end of first phase.

            while (_allPendingFolders != null && _allPendingFolders.Count > 0)
            {
                if (_isStopScan)
                {
                    break;
                }
                processedcount++;
                if (processedcount <= totalRemainingItemsCount)
                {
                    // There is no rise check here, so every counted round raises an event; e.g. 2
                    // of 8 processed gives 200 / 8 = 25, 25 / 4.0 = 6.25, truncated to 6, so 56.
                    partForCounting = 50 + (int)((processedcount * 100 / totalRemainingItemsCount) / 4.0); // 50th percentage to 75th percentage
                    percentage = partForCounting;
                    _storageReaderInstance.RaisePercentageEvent(percentage);
                }
                isCSVEntryToBeAdded = false;
                isOrphanAdded = false;
                if (currentFolder == null)
                {
                    //Current implementation 
                    //adding children in the add operation itself.
                    //This one will improve the speed
                    //while we try to remove in the order of 
                    //addition instead of the addition as in the 
                    //previous exhaustive search in the dictionary
                    //.
                    //since the chance for that kind of change in the 
                    //linear pattern must be worked upon.
                    //This is a hidden implementation.


                    long lastKey = _allPendingFolders.Keys.ElementAt(_allPendingFolders.Keys.Count - 1);
                    currentFolder = _allPendingFolders[lastKey];
                    status = _allPendingFolders.Remove(currentFolder.FolderID.FolderNodeNumber);
                }
                try
                {
                    if (currentFolder != null)
                    {
                        // Example: with C pending under B and B pending under a registered A,
                        // taking C finds B pending, so C is put back and B is taken; B is then
                        // added under A, and a later round takes C with its parent now registered.
                        if (IsParentPending(_allPendingFolders, currentFolder))
                        {
                            _allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);

                            long parentId = currentFolder.ParentFolderID;

                            // currentFolder is now the parent, so the next round skips the fetch
                            // and works on it directly.
                            currentFolder = _allPendingFolders[parentId];
                            status = _allPendingFolders.Remove(currentFolder.FolderID.FolderNodeNumber);
                            continue;
                            //Add this to the end of the list.
                        }
                        else
                        {
                            // A folder whose own node number and parent are both already
                            // registered is dropped as already placed.
                            if (_allFolders.ContainsKey(currentFolder.FolderID.FolderNodeNumber) && _allFolders.ContainsKey(currentFolder.ParentFolderID))
                            {
                                currentFolder = null;
                                continue;
                            }

                            if (!IsParentAlreadyFoundIn(_allFolders, currentFolder))
                            {
                                //Parent folder is not found.
                                if (ConfigurationSettings.IsReportGeneratedForOrphans)
                                {
                                    // The orphan report gets the original parent ID, and only then
                                    // is the parent changed to -1.
                                    _csvWriter[7].AddRow(currentFolder);
                                }

                                currentFolder.ParentFolderID = -1;
                                isOrphanAdded = true;
                            }
                            else
                                isCSVEntryToBeAdded = true;
                            if (!AddFolder(currentFolder, ref _allFolders))
                            {
                                currentFolder = null;
                                continue;
                            }
                            if (eFolderFoundEvent != null)
                            {
                                eFolderFoundEvent(currentFolder);
                                Logging(currentFolder);
                            }



                            if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                            {
                                if (isCSVEntryToBeAdded)
                                {
                                    // Only folders placed under their real parent reach the
                                    // folders report; orphaned ones do not.
                                    _csvWriter[2].AddRow(currentFolder);
                                }
                            }
                        }
                    }
                }
                catch (Exception exp)
                {

                    LoggerInstance.Error(exp);
                    if (currentFolder != null)
                    {
                        LoggerInstance.Error("Remaining Count : " + _allPendingFolders.Count);
                        LoggerInstance.Error("FolderNodeNumber : " + currentFolder.FolderID.FolderNodeNumber, exp);
                        LoggerInstance.Error("ParentFolderID : " + currentFolder.ParentFolderID, exp);
                        LoggerInstance.Error(currentFolder, exp);
                    }

                }


                currentFolder = null;
            }
            return status;
        }

        private bool IsParentAlreadyFoundIn(Dictionary<long, Dictionary<long, object>> allFolders,
                                         object child)
        {
            // True when the child's parent node number is a key of allFolders, taken from
            // ParentFolderID for folders and from FileID.ParentFolderID.FolderNodeNumber for
            // files. A null or empty map and any other object type give false.
            bool status = false;

            if (child is SysFolder)
            {
                SysFolder childAsFolder = child as SysFolder;
                if (allFolders != null && allFolders.Count > 0 && allFolders.ContainsKey(childAsFolder.ParentFolderID))
                    status = true;
            }
            else if (child is SysFile)
            {
                SysFile childAsFile = child as SysFile;
                if (allFolders != null && allFolders.Count > 0 && allFolders.ContainsKey(childAsFile.FileID.ParentFolderID.FolderNodeNumber))
                    status = true;
            }

            return status;
        }

        private bool IsParentPending(Dictionary<long, SysFolder> pendingFolders,
                                         SysFolder child)
        {
            // True when the child's parent node number is itself a key of the pending folders; a
            // null or empty map gives false.
            bool status = false;

            if (pendingFolders != null && pendingFolders.Count > 0 && pendingFolders.ContainsKey(child.ParentFolderID))
                status = true;

            return status;
        }
        #endregion

        #region :Process & Read Functions in Formated MFT and Raw Files:

        /// <summary>
        /// Process all RAWData Files
        /// </summary>
        /// <returns></returns>
        private bool ProcessRawFiles()
        {
            // Places queued carved files: the Raw Files folder is created on the first entry whose
            // type ID is not 3, each type gets its extension folder on first use, and each file is
            // then numbered and raised. The queue is cleared and dropped afterwards, and status
            // ends true unless an exception was logged.
            bool status = false;
            try
            {
                if (_RawFiles != null && _RawFiles.Count > 0)
                {
                    SysFile VMFile = null;
                    Int32 FileTypeID = 3;
                    foreach (KeyValuePair<int, SysFile> item in _RawFiles.Values)
                    {
                        VMFile = item.Value;
                        FileTypeID = item.Key;

                        if (VMFile != null)
                            if (FileTypeID != 3)
                                if (!m_boolIsRawFilesNodeCreated)
                                    status = CreateRawFilesDirectory();

                        if (status)
                        {
                            // RawDataReader decides from _allFolders whether the extension folder
                            // for this type already exists.
                            if (!RawDataReader.CheckIfFolderForExtensionIsCreated(FileTypeID, ref _allFolders))
                            {
                                if (CreateExtensionFolder(FileTypeID, VMFile.Name))
                                    AssignParentFolderToFile(FileTypeID, VMFile);
                            }
                            else
                                AssignParentFolderToFile(FileTypeID, VMFile);
                        }
                    }
                }

                if (_RawFiles != null)
                {
                    _RawFiles.Clear();
                    _RawFiles = null;
                }
                status = true;
            }
            catch (Exception exp)
            {
                LoggerInstance.Error(exp);
            }
            return status;
        }



        /// <summary>
        /// Read the entire partition
        /// avoiding the  system file regions
        /// </summary>
        /// <returns></returns>
        private bool ReadFormattedData()
        {
            // Sweeps the partition from its start to 512 bytes before its end in 33554432-byte
            // reads, examining each buffer in 1024-byte steps. When a step falls inside the
            // allocation, extents, catalog, attributes or startup range, start jumps past that
            // range and the next read begins there. Otherwise, on the first sweep, each step is
            // tested for a known signature and a match is carved and placed under its extension
            // folder.
            bool status = false;
            long start = CurrentPartitionInfo.Offset;
            long end = _currentPartitionInfo.Offset + _currentPartitionInfo.TotalSpace - 512;
            long identifier = -1;
            int intOffsetJump = 0;
            int MFTItemType = -1;
            if (eUpdatePercent != null)
                eUpdatePercent(intOffsetJump);
            while (start < end)
            {
                int recordflag = 0;
                if (_isStopScan)
                {
                    break;
                }
                byte[] dataBuffer = null;
                // A failed read ends the sweep. The inner loop stops once fewer than 1024 bytes of
                // the buffer remain, so a trailing part shorter than that is not examined.
                status = _sysStorageReaderInstance.Read(out dataBuffer, start, 33554432);
                identifier = start;
                //Buffer bulk logic. 
                if (status)
                {
                    int j = 0;
                    while (j + 1024 <= dataBuffer.Length)
                    {
                        // The ranges are partition-relative, so the partition offset is added
                        // before comparing; e.g. with the catalog at 8192 to 16384 on a partition
                        // at 1048576, any position from 1056768 up to 1064960 moves start to
                        // 1064960.
                        if (start + j >= _currentPartitionInfo.Offset + AllocationStartOffset && start + j < _currentPartitionInfo.Offset + AllocationEndOffset)
                        {
                            start = _currentPartitionInfo.Offset + AllocationEndOffset;
                            recordflag = 1;
                            break;
                        }
                        else if (start + j >= _currentPartitionInfo.Offset + ExtentsStartOffset && start + j < _currentPartitionInfo.Offset + ExtentsgEndOffset)
                        {
                            start = _currentPartitionInfo.Offset + ExtentsgEndOffset;
                            recordflag = 1;
                            break;
                        }
                        else if (start + j >= _currentPartitionInfo.Offset + CatalogStartOffset && start + j < _currentPartitionInfo.Offset + CatalogEndOffset)
                        {
                            start = _currentPartitionInfo.Offset + CatalogEndOffset;
                            recordflag = 1;
                            break;
                        }
                        else if (start + j >= _currentPartitionInfo.Offset + AttributeStartOffset && start + j < _currentPartitionInfo.Offset + AttributeEndOffset)
                        {
                            start = _currentPartitionInfo.Offset + AttributeEndOffset;
                            recordflag = 1;
                            break;
                        }
                        else if (start + j >= _currentPartitionInfo.Offset + StartUpStartOffset && start + j < _currentPartitionInfo.Offset + StartUpEndOffset)
                        {
                            start = _currentPartitionInfo.Offset + StartUpEndOffset;
                            recordflag = 1;
                            break;
                        }


                        if (_isStopScan)
                        {
                            break;
                        }
                        byte[] rawDataBuffer = new byte[512];

                        MFTItemType = 0;

                        // Once the first full sweep has completed, positions are only stepped
                        // over, with no signature checks or carving.
                        if (RawDataReader.m_IsFirstSweepThroughVolumeComplete == true)
                        {
                            j = j + 1024;
                            identifier = identifier + 1024;
                        }
                        else
                        {
                            byte[] FileHeaderbt = new byte[1024];
                            // Each 1024-byte window is copied out of the large buffer before
                            // signature matching.
                            Array.Copy(dataBuffer, j, FileHeaderbt, 0, 1024);

                            if (FileTypeSignatures.IsRawDataFound(ref FileHeaderbt, out MFTItemType))
                            {
                                // Carving happens only when RawDataReader.CheckDuplication returns
                                // true for the absolute offset; the carved file's Raw Files and
                                // extension folders are created on first need.
                                if (RawDataReader.CheckDuplication(start + j))
                                {
                                    SysFile CarvedFile = null;
                                    status = RawDataReader.GenerateFileFromRawData(_sysStorageReaderInstance, CurrentPartitionInfo.BytesPerCluster, (start + j), out CarvedFile, ref MFTItemType, ref m_VHDInternalData);
                                    if (status)
                                        if (!m_boolIsRawFilesNodeCreated)
                                            status = CreateRawFilesDirectory();
                                    if (status)
                                    {
                                        if (!RawDataReader.CheckIfFolderForExtensionIsCreated(MFTItemType, ref _allFolders))
                                        {
                                            if (CreateExtensionFolder(MFTItemType, CarvedFile.Name))
                                                AssignParentFolderToFile(MFTItemType, CarvedFile);
                                        }
                                        else
                                            AssignParentFolderToFile(MFTItemType, CarvedFile);
                                    }
                                }
                            }
                            j = j + 1024;
                            identifier = identifier + 1024;
                        }
                    }
                }
                else
                {
                    break;
                }
                // After a range jump, start already points past the range; otherwise it advances
                // by the full buffer length.
                if (recordflag == 0)
                    start = start + dataBuffer.Length;
                if (eUpdatePercent != null)
                {
                    // start and end are both absolute, and the ratio is halved into the first half
                    // of the progress bar; e.g. start at half of end gives 50, halved to 25.
                    intOffsetJump = (int)(((double)start * 100 / (double)end));

                    intOffsetJump = intOffsetJump / 2;
                    if (intOffsetJump >= 0 && intOffsetJump <= 50)
                    {
                        eUpdatePercent(intOffsetJump);
                    }
                }
            }
            return status;
        }

        private long ObtainTotalSizeFromRecord(ref byte[] p_byteDataBuffer, FileSystemType p_objSystemType)
        {
            // Reads the volume's sector count from a boot record at the field for its type, 8
            // bytes at 40 for exFAT and 4 bytes at 32 for FAT32 and FAT16, then multiplies by 512;
            // e.g. 2048000 sectors give 1048576000 bytes. Other types and a null buffer give 0.
            long total = 0;
            int maxentrypt = 0;//The Capacity in Sectors of the volume.
            if (p_byteDataBuffer != null)
            {
                if (p_objSystemType == FileSystemType.EXFAT)
                {
                    maxentrypt = 40;
                    total = BitConverter.ToInt64(p_byteDataBuffer, maxentrypt);
                }
                else if (p_objSystemType == FileSystemType.FAT32)
                {
                    maxentrypt = 32;
                    total = BitConverter.ToInt32(p_byteDataBuffer, maxentrypt);
                }
                else if (p_objSystemType == FileSystemType.FAT16)
                {
                    maxentrypt = 32;
                    total = BitConverter.ToInt32(p_byteDataBuffer, maxentrypt);
                }
                total = total * 512; //Multiplied by the bytes per sector
            }
            return total;
        }

        /// <summary>
        /// Scans the four 16-byte MBR partition entries, starting at each entry's type byte (0x1BE
        /// + 4). For a type 0x07 entry in a sector ending in 0x55 0xAA, it reads the little-endian
        /// start sector and sector count, converts both to bytes from p_longStartOffset and records
        /// the pair; a type byte of zero ends the scan.
        /// </summary>
        private bool CheckForBootSectors(ref byte[] p_byteBootSector,
                                    long p_longStartOffset,
                                    out long p_longEndOffset,
                                 ref Dictionary<long, long> PartitionBounds)
        {
            bool status = false;
            p_longEndOffset = 0;
            int index = 0;
            index = index + 0x1C2;
            long TempStartOffset = p_longStartOffset;
            while (index < 512)
            {

                //This is the end of the partition table entries.
                //So no need to parse any further.
                if (p_byteBootSector[index] == 0x00)
                {
                    break;
                }

                //Check whether this partition is NTFS or not.
                if ((p_byteBootSector[index] == 0x07) &&
                    (p_byteBootSector[511] == 0xAA &&
                     p_byteBootSector[510] == 0x55))
                {
                    int entryIndex = index;
                    entryIndex = entryIndex + 4;
                    long startOffset = BitConverter.ToInt32(p_byteBootSector, entryIndex);
                    // Example: base 0, start sector 2048 and 4096 sectors give bounds of 1048576
                    // to 1048576 + 2097152 = 3145728.
                    p_longStartOffset = p_longStartOffset + (startOffset * 512);
                    entryIndex = entryIndex + 4;
                    long endOffset = BitConverter.ToInt32(p_byteBootSector, entryIndex);
                    p_longEndOffset = p_longStartOffset + (endOffset * 512);
                    if (PartitionBounds == null)
                        PartitionBounds = new Dictionary<long, long>();
                    // A pair is skipped only when both its start key and its end value are already
                    // present; a repeated start with a different end reaches Add, which throws on
                    // the duplicate key.
                    if (!(PartitionBounds.ContainsKey(p_longStartOffset) && PartitionBounds.ContainsValue(p_longEndOffset)))
                        PartitionBounds.Add(p_longStartOffset, p_longEndOffset);
                    status = true;
                    // The running start is zeroed after each match, so later entries are measured
                    // from 0 rather than from the original base.
                    p_longStartOffset = 0;
                    p_longEndOffset = 0;
                }
                index = index + 16; //adding to next partition entry.
            }

            return status;
        }

        /// <summary>
        /// To check NTFS Signature V_BOOT_RECORD
        /// 512 bytes from read buffer
        /// 1st Byte Starts at Boot[0] till 512[511] 
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        private bool IsNTFSSignatureFound(ref byte[] dataBuffer)
        {
            // Matches the NTFS name at bytes 3 to 6 and the 0x55 0xAA boot signature at the end of
            // the sector; the buffer must hold at least 512 bytes.
            bool status = false;
            if (dataBuffer[3] == 'N' &&
                dataBuffer[4] == 'T' &&
                dataBuffer[5] == 'F' &&
                dataBuffer[6] == 'S' &&
                dataBuffer[510] == 0x55 &&
                dataBuffer[511] == 0xAA)
                status = true;
            return status;
        }

        /// <summary>
        /// To check exFAT32 Signature V_BOOT_ST_REC
        /// 512 bytes from read buffer
        /// 1st Byte Starts at Boot[0] till 512[511] 
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        private bool IsexFATSignatureFound(ref byte[] dataBuffer)
        {
            // Checks only the EXFAT name at bytes 3 to 7, with no boot signature test.
            bool status = false;
            if (dataBuffer[3] == 'E' &&
                dataBuffer[4] == 'X' &&
                dataBuffer[5] == 'F' &&
                dataBuffer[6] == 'A' &&
                dataBuffer[7] == 'T')
                status = true;
            return status;
        }

        /// <summary>
        /// To check FAT32 Signature V_BOOT_ST_REC
        /// 512 bytes from read buffer
        /// 1st Byte Starts at Boot[0] till 512[511] 
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        private bool IsFAT32SignatureFound(ref byte[] dataBuffer)
        {
            // Checks the FAT32 type text at bytes 82 to 86 only.
            bool status = false;
            if (dataBuffer[82] == 'F' &&
               dataBuffer[83] == 'A' &&
               dataBuffer[84] == 'T' &&
               dataBuffer[85] == '3' &&
               dataBuffer[86] == '2')
                status = true;

            return status;
        }

        /// <summary>
        /// To check FAT16 Signature V_BOOT_ST_REC
        /// 512 bytes from read buffer
        /// 1st Byte Starts at Boot[0] till 512[511] 
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        private bool IsFAT16SignatureFound(ref byte[] dataBuffer)
        {
            // Checks the FAT16 type text at bytes 54 to 58 only.
            bool status = false;
            if (dataBuffer[54] == 'F' &&
              dataBuffer[55] == 'A' &&
              dataBuffer[56] == 'T' &&
              dataBuffer[57] == '1' &&
              dataBuffer[58] == '6')
                status = true;
            return status;
        }

        /// <summary>
        /// Unlike the other checks, this one accepts a null or short buffer and returns false for
        /// it.
        /// </summary>
        public bool IsBootSignatureFound(ref byte[] dataBuffer)
        {
            bool status = false;
            if (dataBuffer != null && dataBuffer.Length >= 512)
            {
                if (dataBuffer[511] == 0xAA &&
                    dataBuffer[510] == 0x55)
                    status = true;
            }
            return status;
        }

        /// <summary>
        /// Widens each partition bound by 2048 sectors of 512 bytes, 1 MiB, on each side; e.g.
        /// 1048576 to 3145728 becomes 0 to 4194304. The start and end parameters are not read.
        /// </summary>
        private void RegisterVHDRegion(long p_longStartOffset, long p_longEndOffset, Dictionary<long, long> PartitionBounds)
        {
            //Register the VHD internal data for the purpose of deleted files recovery.
            if (OffsetsToIgnore_VHD == null)
                OffsetsToIgnore_VHD = new List<KeyValuePair<long, long>>();

            foreach (KeyValuePair<long, long> item in PartitionBounds)
            {
                OffsetsToIgnore_VHD.Add(new KeyValuePair<long, long>(item.Key - (2048 * 512), item.Value + (512 * 2048)));
            }
        }

        /// <summary>
        /// True when the offset lies inside any registered range, both ends included; every range
        /// is checked even after a match.
        /// </summary>
        private bool IsSectorBelongingToVHD(long offset)
        {
            bool status = false;
            if (OffsetsToIgnore_VHD != null)
            {
                foreach (KeyValuePair<long, long> item in OffsetsToIgnore_VHD)
                {
                    if (offset >= item.Key && offset <= item.Value)
                    {
                        status = true;
                    }
                }
            }
            return status;
        }

        #endregion

        #region VolumeMetadataAndClusters region

        /// <summary>
        /// To Deserialize and load all VHD details in the Volume
        /// including Cluster bitmap,volume metadata.
        /// This routine must accept all supported file formats and 
        /// devices from the storage devices.
        /// </summary>
        /// <param name="p_filePath"></param>
        /// <returns></returns>
        public bool DeSerialize(string p_filePath)
        {
            throw new NotImplementedException();
        }



        /// <summary>
        /// As file nodes being more than 10,000 
        /// ReadNodes can be called instead of 
        /// normal GetFile call.
        /// 
        /// </summary>
        /// <param name="p_objFileIDs"></param>
        /// <returns></returns>
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the root directory files if any available for the current
        /// partition type.
        /// <returns> Array of SysFile objects</returns>
        /// </summary>
        public List<SysFile> GetRootDirectoryFiles()
        {

            throw new NotImplementedException();
        }

        /// <summary>
        /// This routine is used to exchange the VMFS data directly
        /// in real time to the volume objects via stream or memory.
        /// </summary>
        /// <param name="p_objParam"></param>
        /// <returns></returns>
        public bool SaveFile(object p_objParam)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// To serialize the volume metadata with the header details
        /// </summary>
        /// <param name="p_filePath"> Output file path name</param>
        /// <returns>bool</returns>
        public bool Serialize(string p_filePath)
        {
            throw new NotImplementedException();
        }

        public void GetAllFiles()
        {
            throw new NotImplementedException();
        }

        private Exception NullReferenceException(string p)
        {
            throw new NotImplementedException();
        }

        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            throw new NotImplementedException();
        }


        #endregion

        /// <summary>
        /// Inner logging method
        /// </summary>
        /// <param name="sysObject">Object whose details are to be logged</param>
        private bool Logging(object sysObject)
        {
            bool status = false;

            bool enableDebug = true;

            if (!enableDebug)
            {
                return status;
            }

            return status;
        }

        /// <summary>
        /// The AllReport directory path.
        /// </summary>
        /// <returns></returns>
        private string GetDestinationReportPath()
        {
            // Appends the partition label and a backslash to the shared static path and returns
            // the result.
            AllCSVReportDirectoryPath = AllCSVReportDirectoryPath + _currentPartitionInfo.PartitionLabel + "\\";
            return AllCSVReportDirectoryPath;
        }


        /// <summary>
        /// Check the destination path is valid or not and if not try to create the
        /// reports directory.
        /// </summary>
        /// <param name="reportPath"></param>
        /// <returns></returns>
        private bool CreateDestinationReportPath(string reportPath)
        {
            // Returns true when the directory exists or could be created; a failure to create is
            // logged and yields false.
            bool status = System.IO.Directory.Exists(reportPath);
            if (!status)
            {
                try
                {
                    DirectoryInfo f_objDtInfo = System.IO.Directory.CreateDirectory(reportPath);
                    status = f_objDtInfo.Exists;
                }
                catch (Exception exp)
                {
                    LoggerInstance.Error("Failed to create path :" + reportPath);
                    LoggerInstance.Error(exp.StackTrace);
                }
            }
            return status;
        }

        /// <summary>
        /// Builds one file prefix from FAT16Reader's static report directory with backslashes
        /// turned into the platform separator, a timestamp from ConfigurationSettings and the
        /// partition label. Slot 0 opens the failed-items file; each slot from 1 to 7 opens a file
        /// named after its ReportIndex value, using the orphan setting for the Orphans index and
        /// the CSV setting for the rest.
        /// </summary>
        private bool CreateCSVReports()
        {
            bool status = false;
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForNTFS || ConfigurationSettings.IsReportGeneratedForOrphans)
            {
                string reportPath = FAT16Reader.AllCSVReportDirectoryPath.Replace('\\', Path.DirectorySeparatorChar) + ConfigurationSettings.GetDateTimeForReports() + " " + CurrentPartitionInfo.PartitionLabel.ToString() + " - Scan Report(";
                if (ConfigurationSettings.IsErrorReportsGenerated)
                    _csvWriter[0] = new CSVWriter(reportPath + "Failed Items).csv");
                for (int index = 1; index < _csvWriter.Length; index++)
                    if ((ConfigurationSettings.ReportIndex)index == ConfigurationSettings.ReportIndex.Orphans ? ConfigurationSettings.IsReportGeneratedForOrphans : ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                        _csvWriter[index] = new CSVWriter(reportPath + (ConfigurationSettings.ReportIndex)index + ").csv");
                _count++;
                status = true;
            }

            return status;

        }

        /// <summary>
        /// Raise File Found Event.
        /// </summary>
        /// <param name="file"></param>
        private void RaiseFileFoundEvent(SysFile file)
        {
            // Registers and announces a file at once when its parent is node 1 or an already
            // registered folder; otherwise parks it in _allPendingFiles. Before that test, a node
            // number already in _allFiles is replaced from _mftNodeNumber, so two files sharing an
            // ID both survive. Only files placed at once are written to the files report here.
            bool wasFolderFound = false;
            bool wasInReportedList = false;
            bool wasDuplicateFound = false;
            if (file != null)
            {


                if (_allFiles == null)
                    _allFiles = new HashSet<long>();

                while (_allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID id = file.FileID;
                    id.FileNodeNumber = _mftNodeNumber++;
                }

                if ((file.FileID.ParentFolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS ||
                   (_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))) &&
                   !(_allFiles.Contains(file.FileID.FileNodeNumber)))
                {
                    if (!AddFile(file, ref _allFiles))
                        return;
                    wasFolderFound = true;
                    if (eFileFoundEvent != null)
                    {
                        eFileFoundEvent(file);
                        Logging(file);
                    }
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<long, SysFile>();
                    wasInReportedList = true;

                    // A second pending file with the same node number is not stored; the first one
                    // seen is kept.
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<long, SysFile>();
                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        wasDuplicateFound = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                {
                    if (wasFolderFound)
                    {
                        _csvWriter[1].AddRow(file);
                    }         
                }
            }

        }


        /// <summary>
        /// Raise Folder Found Event.
        /// </summary>
        /// <param name="folder"></param>
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            // Registers a folder at once when it is node 1, its parent is node 1 or its parent is
            // registered; otherwise parks it in _allPendingFolders, keeping the first one per node
            // number. As with files, a node number already used in _allFolders is first replaced
            // from _mftNodeNumber; exceptions are logged.
            bool wasFolderFound = false;
            bool wasInReportedList = false;
            bool wasDuplicateFound = false;

            try
            {

                if (folder != null)
                {
                    if (_allFolders == null)
                        _allFolders = new Dictionary<long, Dictionary<long, object>>();

                    while (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        FolderID id = folder.FolderID;
                        id.FolderNodeNumber = _mftNodeNumber++;
                    }

                    if ((folder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS ||
                        folder.ParentFolderID == RootFolderNodeNumberInNTFS || //if ParentNode is root dir, do fwd
                        _allFolders.ContainsKey(folder.ParentFolderID)) &&
                        !_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (!AddFolder(folder, ref _allFolders))
                            return;
                        if (eFolderFoundEvent != null)
                        {
                            eFolderFoundEvent(folder);
                            Logging(folder);
                        }
                        wasFolderFound = true;
                    }
                    else
                    {
                        if (_allPendingFolders == null)
                            _allPendingFolders = new Dictionary<long, SysFolder>();
                        wasInReportedList = true;

                        if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        }
                        else
                            wasInReportedList = true;

                        if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            if (_allDuplicateFolders == null)
                                _allDuplicateFolders = new Dictionary<long, SysFolder>();
                            _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                            wasDuplicateFound = true;
                        }
                    }

                    if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                    {
                        if (wasFolderFound)
                        {
                            _csvWriter[2].AddRow(folder);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                LoggerInstance.Error(exp.Message);
                LoggerInstance.Error(exp.StackTrace);
            }
        }


        /// <summary>
        /// How the fullpath is being obtain in this approach.
        /// The concept is all SysFolders provides the path to their occurance to its 
        /// respective child.
        /// Path [FolderName1]..\[FolderName1]\file.ext
        /// Path Sequence [FolderName2]\[FolderName1]
        /// This path sequence is obtained through sysfolder . The root folder will have only
        /// folder path.
        /// </summary>
        /// <param name="mftNode"></param>
        private bool ReadPath(object mftNode)
        {
            // Builds FolderPath for a folder or file by climbing registered parents through the
            // [id][id] entries until node 1, prefixing each ancestor's name. Paths begin with
            // backslash, partition label, drive letter in parentheses and \Partition(HFS+). If the
            // climb reaches a folder whose parent is not registered, that folder's own FolderPath
            // supplies the head. Folders also collect the node numbers and names they pass in
            // PathSequence, and files get the path added to FilePath.
            bool status = false;


            try
            {
                if (mftNode is SysFolder)
                {
                    SysFolder folder = mftNode as SysFolder;
                    if (folder.PathSequence == null)
                        folder.PathSequence = new Dictionary<long, string>();
                    if (folder.ParentFolderID == RootFolderNodeNumberInNTFS)
                    {
                        if (folder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)//RootFolder
                        {
                            // Example: label Data and letter E give \Data(E)\Partition(HFS+) for
                            // the root and \Data(E)\Partition(HFS+)\Docs for a folder named Docs
                            // directly under it.
                            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(HFS+)";
                        }
                        else
                        {
                            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(HFS+)\\" + folder.Name;
                        }
                        folder.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);
                        if (_allFolders.ContainsKey(folder.ParentFolderID))
                        {
                            folder.PathSequence.Add(folder.ParentFolderID, ((_allFolders[folder.ParentFolderID][folder.ParentFolderID]) as SysFolder).Name);
                        }
                    }
                    else
                    {
                        status = true;
                        string path = "";
                        // An unregistered parent falls back to the orphan folder at node -1, so
                        // that folder must be registered before any folder whose parent is not
                        // node 1 reaches here.
                        SysFolder parent = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(folder.ParentFolderID))
                            parent = _allFolders[folder.ParentFolderID][folder.ParentFolderID] as SysFolder;
                        folder.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);
                        while (status)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }

                            if (parent.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                            {
                                // Example: for Notes under Docs under the root, the walk prefixes
                                // \Docs and then meets node 1, giving
                                // \Data(E)\Partition(HFS+)\Docs\Notes.
                                folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(HFS+)" + path + @"\" + folder.Name;
                                folder.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                                break;
                            }
                            else
                            {
                                path = @"\" + parent.Name + path;
                                folder.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                                if (_allFolders.ContainsKey(parent.ParentFolderID))
                                    parent = (_allFolders[parent.ParentFolderID][parent.ParentFolderID] as SysFolder);
                                else
                                {
                                    // When an ancestor's parent is missing, its stored FolderPath
                                    // supplies the head, and Substring drops the leading backslash
                                    // and that ancestor's name so it is not repeated; e.g. path
                                    // \Lost\Sub with Lost at \X\Lost gives \X\Lost\Sub\ plus the
                                    // folder name.
                                    folder.FolderPath = parent.FolderPath + path.Substring(parent.Name.Length + 1) + @"\" + folder.Name;
                                    folder.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                                    break;
                                }
                            }

                        }

                        status = true;
                    }
                }
                else if (mftNode is SysFile)
                {
                    SysFile file = mftNode as SysFile;
                    // A file's direct parent falls back to the orphan folder when not registered;
                    // the climb then starts from that parent's parent, and the parent's name is
                    // placed just before the file name.
                    SysFolder parent = _allFolders[-1][-1] as SysFolder;
                    if (_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    {
                        parent = (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber][file.FileID.ParentFolderID.FolderNodeNumber] as SysFolder);
                    }
                    // Example: report.txt in Docs under the root gives
                    // \Data(E)\Partition(HFS+)\Docs\report.txt, while a file directly in node 1
                    // gets no folder segment.
                    if (parent.ParentFolderID == RootFolderNodeNumberInNTFS)
                    {
                        if (parent.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                        {
                            file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(HFS+)" + @"\" + file.Name;
                        }
                        else
                        {
                            file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(HFS+)" + @"\" + parent.Name + @"\" + file.Name;
                        }
                    }
                    else
                    {
                        status = true;
                        string path = "";
                        SysFolder tempParent = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(parent.ParentFolderID))
                            tempParent = _allFolders[parent.ParentFolderID][parent.ParentFolderID] as SysFolder;
                        while (status)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }

                            if (tempParent.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                            {
                                file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(HFS+)" + path +
                                    @"\" + parent.Name + @"\" + file.Name;
                                break;
                            }
                            else
                            {
                                path = @"\" + tempParent.Name + path;
                                if (_allFolders.ContainsKey(tempParent.ParentFolderID))
                                    tempParent = (_allFolders[tempParent.ParentFolderID][tempParent.ParentFolderID] as SysFolder);
                                else
                                {
                                    // Same head-from-ancestor rule as for folders, with the direct
                                    // parent's name and the file name appended after the trimmed
                                    // path.
                                    file.FolderPath = tempParent.FolderPath + path.Substring(tempParent.Name.Length + 1) + @"\" + parent.Name + @"\" + file.Name;
                                    break;
                                }
                            }

                        }
                        status = true;
                    }
                    if (file.FilePath == null)
                        file.FilePath = new List<string>();
                    // Each call appends to FilePath, so a file passed through ReadPath twice holds
                    // two entries.
                    file.FilePath.Add(file.FolderPath);
                }
            }
            catch (Exception exp)
            {
                LoggerInstance.Error(exp.StackTrace);
                LoggerInstance.Error(exp.Message);
            }
            return status;
        }
    }
}
