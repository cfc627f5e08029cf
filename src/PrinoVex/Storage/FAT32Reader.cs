/*
 * Reads a FAT32 partition through a sector reader, turns its 32-byte directory entries into
 * SysFile and SysFolder items, and raises an event for each one so a caller can build a tree.
 * GetPartitionInformation must run first: it parses the boot sector into _bootSector, and all
 * later offset arithmetic depends on it. NormalScan walks the directory tree from the root cluster
 * by following FAT cluster chains, parking each subdirectory in a pending map until its listing is
 * read. FormattedScan does the same walk with folders keyed by disk offsets. It then sweeps every
 * cluster of the data region for unreached directory clusters, stray NTFS record signatures and
 * file-type signatures, and finally rebuilds the signature hits as files on worker threads. All
 * found items share one folder map, one node counter and a volatile stop flag that StopScan sets
 * and the scan loops poll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;
using CDT.FileSystemReader;
using log4net;
using PrinoVex.Storage.Core;
using PrinoVex.Storage.IO;
using PrinoVex;
using System.Threading;
using PrinoVex.IO;
using PrinoVex.WMI;


namespace PrinoVex.Storage
{
    /// <summary>
    /// The two scans key folders differently. The normal scan numbers folders from _nodeIterator
    /// and uses the DirectoryTypes.PartitionFolder value for the root, which is its own parent. The
    /// formatted scan keys the root by the root directory's disk offset and each subfolder by the
    /// disk offset of its first cluster. Files are numbered from _nodeIterator in both scans.
    /// </summary>
    public class FAT32Reader : IFileSystemReader
    {
        /// <summary>
        /// Instance of StorageReader
        /// </summary>
        private StorageReader _storageReaderInstance;
        /// <summary>
        /// Current Partition being Processed.
        /// </summary>
        private PartitionInfo _currentPartitionInfo;
        /// <summary>
        /// Insatance of SysStrorageReader.
        /// </summary>
        private SysStorageReader _sysStorageReaderInstance;
        /// <summary>
        /// Logger Helper Instance
        /// </summary>
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(FAT32Reader));
        /// <summary>
        /// BootSector represents Current Partition's Boot Sector StructRepresentation.
        /// </summary>
        private Core.FAT32Structure.BootSectorOrVBR? _bootSector;
        /// <summary>
        /// Node numbers of every accepted file, used by the collision loops in AddFile and
        /// AddFileFormattedScan and to flag parked files whose number is already taken.
        /// </summary>
        private HashSet<long> _allFiles;
        /// <summary>
        /// Absolute disk offsets of clusters already read, either as directory clusters during the
        /// tree walk or as slices during the sweep. The sweep skips any offset found here, and the
        /// set is handed by ref to RawDataReader.
        /// </summary>
        private HashSet<long> _allProcessedDiskOffsets;
        /// <summary>
        /// Folder map. The outer key is a folder's node number, and its inner map holds the folder
        /// itself under that same number plus each of its files under the file's node number. A
        /// folder is therefore fetched as _allFolders[n][n].
        /// </summary>
        private Dictionary<long, Dictionary<long, object>> _allFolders;
        /// <summary>
        /// Files that were parked because their parent was unknown while their node number was
        /// already in _allFiles.
        /// </summary>
        private Dictionary<long, SysFile> _allDuplicateFiles;
        /// <summary>
        /// Folders that were parked because their parent was unknown while their node number was
        /// already a key in _allFolders.
        /// </summary>
        private Dictionary<long, SysFolder> _allDuplicateFolders;
        /// <summary>
        /// Folders whose listing has not been read yet, keyed by node number. The pending-folder
        /// loops drain this map while the entry readers keep adding to it.
        /// </summary>
        private Dictionary<long, SysFolder> _allPendingFolders;
        /// <summary>
        /// First cluster of each pending folder, under the same keys as _allPendingFolders.
        /// </summary>
        private Dictionary<long, uint> _allPendingFolderClusters;
        /// <summary>
        /// Files parked because their parent folder node was not registered when they were found.
        /// </summary>
        private Dictionary<long, SysFile> _allPendingFiles;
        /// <summary>
        /// Node numbers whose listing has already been read, so a folder queued again is not read a
        /// second time.
        /// </summary>
        private List<long> _allProcessedFolderNumbers;

        //Added for Stray files
        private List<long> m_lstStrayNTFSFiles;
        /// <summary>
        /// Full display paths of every folder and file accepted by the formatted scan. An item
        /// whose path is already listed here is dropped.
        /// </summary>
        private List<string> RegisteredPath;
        /// <summary>
        /// Disk offset of the first data run of each file parsed by the formatted scan, stored
        /// without duplicates.
        /// </summary>
        private List<long> m_VHDInternalData;

        /// <summary>
        /// Holds CSV Handlers.
        /// </summary>
        /// <remarks>0 ==> CSVFailedItemsInstance.</remarks>
        /// <remarks>1 ==> CSVAllFilesInstance.</remarks>
        /// <remarks>2 ==> CSVAllFoldersInstance.</remarks>
        /// <remarks>3 ==> CSVAllDuplicateFiles.</remarks>
        /// <remarks>4 ==> CSVAllDuplicateFoldersInstance.</remarks>
        /// <remarks>5 ==> CSVAllPendingFilesInstance.</remarks>
        /// <remarks>6 ==> CSVAllPendingFoldersInstance.</remarks>
        private CSVWriter[] _csvWriter;

        /// <summary>
        /// Member Represents Cluster Offsets of all Raw Files
        /// </summary>
        Dictionary<Int64, Int32> m_longRawFileOffset;

        /// <summary>
        /// Holds the FAT32 entries.
        /// </summary>
        private byte[] _fileAllocationTable;

        /// <summary>
        /// Counter to keep track of number of Report files.
        /// </summary>
        private int _count;

        /// <summary>
        /// Number iterator for file's with No names. Represents NoName1, NoName2 and so on.
        /// </summary>
        private int _noNameFileIterator;

        /// <summary>
        /// Incremented only by the formatted scan: each folder raised from a directory entry adds
        /// one.
        /// </summary>
        public int FolderCount;
        /// <summary>
        /// Incremented only by the formatted scan: each file entry that is parsed adds one, whether
        /// or not the file is later accepted.
        /// </summary>
        public int FileCount;
        public const long RootFolderNodeNumberInFAT32 = 0L;
        public const long OrphanFolderNodeNumber = -1L;
        /// <summary>
        /// Root directory disk offset used as the root's node number in the formatted scan. It
        /// stays -1 until ReadRootDirectoryFormattedScan sets it.
        /// </summary>
        private long _rootDirectoryOffsetFormattedScan;
        /// <summary>
        /// Next node number for the generic DIRn folders created by the sweep. It starts at the
        /// DirectoryTypes.GenericDirectory value and only grows.
        /// </summary>
        public long GenericDirectoryIterator;
        /// <summary>
        /// Shared counter for node numbers of files, normal-scan folders and raw files. Reset
        /// restarts it at 1.
        /// </summary>
        private long _nodeIterator;
        private long _currentReadBytes;
        /// <summary>
        /// Node number of the formatted scan's root. CreateRootFolder(long) sets it, and the
        /// generic and raw-file folders use it as their parent.
        /// </summary>
        public long RootFolderNodeNumberInFAT32FormattedScan;
        /// <summary>
        /// Long-name characters gathered so far. This lets a long name that starts near the end of
        /// one cluster continue when the next cluster is parsed.
        /// </summary>
        private string _partialName;
        public const string NoNameFileName = "NoName";
        public const string AllPendingFilesCSVReportFileName = "AllPendingFiles";
        public const string AllPendingFoldersCSVReportFileName = "AllPendingFolders";
        public const string AllFilesCSVReportFileName = "AllFiles";
        public static string AllCSVReportDirectoryPath = "Reports\\";
        /// <summary>
        /// IsClusterChainEnd treats 0 and 1 as chain ends and masks the last two constants together
        /// into an upper bound of 0x0FFFFFEF; any value above that bound also ends a chain.
        /// </summary>
        public const uint EndOfClusterChain1 = 0x0;
        public const uint EndOfClusterChain2 = 0x1;
        public const uint EndOfClusterChain3 = 0xFFFFFFEF;
        public const uint EndOfClusterChain4 = 0x0FFFFFFF;
        /// <summary>
        /// Marked volatile so a StopScan call from another thread is seen by the scan loops and the
        /// raw-file worker threads.
        /// </summary>
        private volatile bool _isStopScan;
        public const bool IsSystemFileShown = true;
        /// <summary>
        /// Set once the "Raw Files" folder exists. It is read and written only under
        /// objectRawFileFolderLock by the raw-file workers, and FormattedScan clears it before each
        /// scan.
        /// </summary>
        private bool m_boolIsRawFilesNodeCreated;
        /// <summary>
        /// Serialises folder creation and node numbering among the raw-file worker threads.
        /// </summary>
        private readonly object objectRawFileFolderLock;

        /// <summary>
        /// Gets partition-info of the current partition.
        /// </summary>
        /// <param name="p_btBootSector">Represents the buffer read from the disk for current partition.</param>
        /// <param name="p_lngRelativeOffset">Represents the Offset from which the buffer is read from the disk.</param>
        /// <returns>Partition-Info for the current scanned partition.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            // Returns the partition info stored by the constructor or by the last
            // GetPartitionInformation call; no parsing happens here.
            return _currentPartitionInfo;
        }

        /// <summary>
        /// Gets or sets Absolute Offset of the Partition in Disk
        /// </summary>
        public long PartitionOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _currentPartitionInfo.Offset; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Creates a PartitionInfo on first use, so the offset can be assigned before any
                // partition info exists.
                if (_currentPartitionInfo == null)
                    _currentPartitionInfo = new PartitionInfo();

                _currentPartitionInfo.Offset = value;
            }
        }

        /// <summary>
        /// Gets or sets ReaderID
        /// </summary>
        public string ReaderID
        {
            // The ReaderId inside the partition ID is the eight-digit hex serial written by
            // GetPartitionInformation. Every FolderID and FileID built in this class embeds it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _currentPartitionInfo.PartitionID.ReaderId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _currentPartitionInfo.PartitionID.ReaderId = value; }
        }

        /// <summary>
        /// Gets Instance of SysStorageReader for Current Partition
        /// </summary>
        public SysStorageReader CurrentSysStorageReaderInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _sysStorageReaderInstance; }
        }

        public PartitionInfo CurrentPartitionInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _currentPartitionInfo; }
        }

        /// <summary>
        /// Delegate Implementation of iFileSystemReader
        /// </summary>
        public event DelFileFound eFileFoundEvent;

        /// <summary>
        /// Delegate Implementation of iFileSystemReader
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;

        /// <summary>
        /// Delegate Implementation of iFileSystemReader
        /// </summary>
        public event DelGetActualOffset eGetActualOffset;

        /// <summary>
        /// Delegate Implementation of iFileSystemReader
        /// </summary>
        public event DelGetBuffer eGetBufferEvent;

        /// <summary>
        /// Delegate Implementation of iFileSystemReader
        /// </summary>
        public event UpdatePercent eUpdatePercent;

        /// <summary>
        /// Constructor to Initiate Member's of FAT32Reader.
        /// </summary>
        /// <param name="storageReaderInstance"></param>
        /// <param name="currentPartitionInfo"></param>
        /// <param name="sysStorageReaderInstance"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FAT32Reader(StorageReader storageReaderInstance,
            PartitionInfo currentPartitionInfo,
            SysStorageReader sysStorageReaderInstance)
        {
            // Each field is first set to its default, and only then are the three collaborators
            // stored.
            _storageReaderInstance = null;
            _currentPartitionInfo = null;
            _sysStorageReaderInstance = null;
            _bootSector = null;
            _allFiles = null;
            _allProcessedDiskOffsets = null;
            _allFolders = null;
            _allDuplicateFiles = null;
            _allDuplicateFolders = null;
            _allPendingFolders = null;
            _allPendingFolderClusters = null;
            _allPendingFiles = null;
            _allProcessedFolderNumbers = null;
            m_lstStrayNTFSFiles = null;
            RegisteredPath = null;
            m_VHDInternalData = null;
            // Seven writer slots, indexed by the CSVFiles values listed in the remarks above.
            _csvWriter = new CSVWriter[7];
            m_longRawFileOffset = null;
            _fileAllocationTable = null;
            _count = 1;
            _noNameFileIterator = 0;
            FolderCount = 0;
            FileCount = 0;
            _rootDirectoryOffsetFormattedScan = -1;
            GenericDirectoryIterator = (int)DirectoryTypes.GenericDirectory;
            _nodeIterator = 10;
            _currentReadBytes = 0;
            RootFolderNodeNumberInFAT32FormattedScan = (int)DirectoryTypes.PartitionFolder;
            _partialName = null;
            _isStopScan = false;
            m_boolIsRawFilesNodeCreated = false;
            objectRawFileFolderLock = new object();

            // The partition info must be stored before CreateCSVReports runs, because it reads the
            // partition label to name the report files.
            _storageReaderInstance = storageReaderInstance;
            _currentPartitionInfo = currentPartitionInfo;
            _sysStorageReaderInstance = sysStorageReaderInstance;

            if (ConfigurationSettings.IsCSVReportGeneratedForFAT32 || ConfigurationSettings.IsErrorReportsGenerated)
                CreateCSVReports();

            // Node numbering starts at 1 for the first scan; Reset sets the same value again
            // before each scan.
            _nodeIterator = 1;
        }

        /// <summary>
        /// Destructor to release allocated resources of FAT32Reader class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~FAT32Reader()
        {
            // Only empties the collections and counters; the CSV writers are not touched here.
            Reset();
        }

        /// <summary>
        /// Retrieves partition information of the Current Partition Scanned.
        /// </summary>
        /// <param name="currentPartitionInfo">PartitionInfo Object to be fetched.</param>
        /// <returns>true ==> if Current Partition Information is retrieved successfully; false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo)
        {
            bool flag = false;
            long v_currentDiskOffset = -1;
            // The boot sector bytes come from the caller's PartitionInfo. ReadBootSector stores
            // the parsed structure in _bootSector, which the root-directory and cluster-offset
            // arithmetic read later.
            byte[] buffer = currentPartitionInfo.BootSector;
            flag = ReadBootSector(ref buffer, out _bootSector);

            if (flag)
            {
                // Offset 67 holds the FAT32 volume serial number. ReadBootSector reaches the same
                // field by summing the field widths
                // 3+8+2+1+2+1+2+2+1+2+2+2+4+4+4+2+2+4+2+2+12+1+1+1 = 67. Format "X" gives
                // upper-case hex with no leading zeros.
                string v_strSerialNumber = BitConverter.ToUInt32(buffer, 67).ToString("X");

                if (v_strSerialNumber != "0")
                {
                    // Left-pads to eight hex digits. For example, serial 0x00A1B2C3 formats as
                    // "A1B2C3" and becomes "00A1B2C3", so every non-zero serial gives a reader ID
                    // of fixed width.
                    if (!(v_strSerialNumber.Length == 8))
                    {
                        int spacesToPad = 8 - v_strSerialNumber.Length;
                        for (int i = 0; i < spacesToPad; i++)
                        {
                            v_strSerialNumber = "0" + v_strSerialNumber;
                        }
                    }
                    currentPartitionInfo.PartitionID.ReaderId = v_strSerialNumber;
                }
                else
                {
                    // A zero serial gives the partition the "RAW-Partition:" label, and that label
                    // also stops the volume-label lookup below.
                    currentPartitionInfo.PartitionLabel = "RAW-Partition:";
                }

                currentPartitionInfo.BytesPerSectors = _bootSector.Value.BytesPerLogicalSector;
                currentPartitionInfo.SectorsPerCluster = _bootSector.Value.LogicalSectorsPerCluster;
                // For example, 512 bytes per sector and 8 sectors per cluster give 4096 bytes per
                // cluster. This is the size of every directory-cluster read and the stride of the
                // formatted sweep.
                currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;

                ushort _countOfReservedLogicalSectors = _bootSector.Value.CountOfReservedLogicalSectors;
                uint _numberOfSectorsPerFAT = _bootSector.Value.NumberOfSectorsPerFAT;
                uint _numberOfCopiesOfFileAllocationTables = _bootSector.Value.NumberOfCopiesOfFileAllocationTables;

                // Needs the _bootSector just set by ReadBootSector. The root directory is taken to
                // start at the beginning of the data region, right after the reserved sectors and
                // all FAT copies.
                GetRootDirectoryDiskOffset(out v_currentDiskOffset);

                if (currentPartitionInfo.PartitionLabel != "RAW-Partition:")
                {
                    // Reads the first 512 bytes of the root directory so that its first 32-byte
                    // entry can be checked for a volume label.
                    flag = _sysStorageReaderInstance.Read(out buffer, v_currentDiskOffset, 512);

                    currentPartitionInfo.PartitionLabel = string.Empty;
                    byte v_btFlag = buffer[11];
                    LoggerInstance.Error("Flag : " + v_btFlag);
                    LoggerInstance.Error("");
                    // Bit 0x08 of the attribute byte at offset 11 marks a volume-label entry,
                    // whose 11-byte name field holds the label. Without that bit the label stays
                    // empty.
                    v_btFlag &= 0x08;

                    if (v_btFlag == 0x08)
                    {
                        currentPartitionInfo.PartitionLabel = Encoding.ASCII.GetString(buffer, 0, 11);
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();
                    }
                }
            }

            // Stored even when the boot sector could not be parsed, so later calls see the
            // caller's object either way.
            _currentPartitionInfo = currentPartitionInfo;
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo, Dictionary<string, Dictionary<string, string>> partitionDetails)
        {
            // Parses the boot sector the same way as the one-argument overload, then merges
            // properties from partitionDetails. The outer key of partitionDetails is the volume
            // serial as hex, and the inner keys are WMIClassesPropertiesEnum member names.
            bool flag = false;
            string v_strSerialNumber = string.Empty;
            long v_currentDiskOffset = -1;
            byte[] buffer = currentPartitionInfo.BootSector;
            flag = ReadBootSector(ref buffer, out _bootSector);

            if (flag)
            {
                v_strSerialNumber = BitConverter.ToUInt32(buffer, 67).ToString("X");
                
                LoggerInstance.Error("VolumeSrialNumber : " + v_strSerialNumber);
                LoggerInstance.Error("");

                // When a WMI label is already attached and a label is set, the label becomes the
                // raw marker. This skips the root-directory label read below, and the WMI volume
                // name decides the final label.
                if (currentPartitionInfo.PartitionLabelWMI != null)
                {
                    if (!string.IsNullOrEmpty(currentPartitionInfo.PartitionLabel))
                        currentPartitionInfo.PartitionLabel = "RAW-Partition:";
                }
                else
                {
                    LoggerInstance.Error("PartitionLableInWMI is Empty!!!");
                    LoggerInstance.Error("");
                }
                    

                if (v_strSerialNumber != "0")
                {
                    if (!(v_strSerialNumber.Length == 8))
                    {
                        int spacesToPad = 8 - v_strSerialNumber.Length;
                        for (int i = 0; i < spacesToPad; i++)
                        {
                            v_strSerialNumber = "0" + v_strSerialNumber;
                        }
                    }
                    currentPartitionInfo.PartitionID.ReaderId = v_strSerialNumber;
                }
                else
                {
                    currentPartitionInfo.PartitionLabel = "RAW-Partition:";
                }

                currentPartitionInfo.BytesPerSectors = _bootSector.Value.BytesPerLogicalSector;
                currentPartitionInfo.SectorsPerCluster = _bootSector.Value.LogicalSectorsPerCluster;
                currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;

                ushort _countOfReservedLogicalSectors = _bootSector.Value.CountOfReservedLogicalSectors;
                uint _numberOfSectorsPerFAT = _bootSector.Value.NumberOfSectorsPerFAT;
                uint _numberOfCopiesOfFileAllocationTables = _bootSector.Value.NumberOfCopiesOfFileAllocationTables;

                GetRootDirectoryDiskOffset(out v_currentDiskOffset);

                if (currentPartitionInfo.PartitionLabel != "RAW-Partition:")
                {
                    flag = _sysStorageReaderInstance.Read(out buffer, v_currentDiskOffset, 512);

                    currentPartitionInfo.PartitionLabel = string.Empty;
                    byte v_btFlag = buffer[11];
                    v_btFlag &= 0x08;

                    if (v_btFlag == 0x08)
                    {
                        currentPartitionInfo.PartitionLabel = Encoding.ASCII.GetString(buffer, 0, 11);
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();
                    }
                }
            }

            _currentPartitionInfo = currentPartitionInfo;

            // The lookup uses the padded serial, so partitionDetails must key volumes by
            // eight-digit upper-case hex. When the boot sector could not be parsed the serial is
            // still empty, so only an empty key would match.
            if (partitionDetails.ContainsKey(v_strSerialNumber))
            {
                try
                {
                    // Enum.GetName yields the member name, for example "FreeSpace", which is used
                    // as the inner key. Each property has its own try block, so a missing key or
                    // an unparsable number leaves only that property unchanged.
                    currentPartitionInfo.FreeSpace = ulong.Parse(partitionDetails[v_strSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.FreeSpace)]);
                }
                catch (Exception) { }

                try
                {
                    currentPartitionInfo.PartitionLetter = partitionDetails[v_strSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Caption)];
                }
                catch (Exception) { }

                try
                {
                    // The drive letter falls back from Caption to DeviceID and then to Name. Each
                    // is tried only while the previous one left the letter empty.
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLetter))
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[v_strSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.DeviceID)];
                    }
                }
                catch (Exception) { }

                try
                {
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLetter))
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[v_strSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Name)];
                    }
                }
                catch (Exception) { }

                try
                {
                    currentPartitionInfo.PartitionLabelWMI = partitionDetails[v_strSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.VolumeName)];
                    // An empty WMI volume name gives the fixed label "Removable Media"; otherwise
                    // the WMI name replaces any label read from disk.
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLabelWMI))
                    {
                        currentPartitionInfo.PartitionLabel = "Removable Media";
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();
                    }
                    else
                    {
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabelWMI;
                    }       
                }
                catch (Exception) { }

                try
                {
                    // Parsed into TotalSpace, which TraverseRemainingBlock_Improved uses to place
                    // the end of the formatted sweep.
                    string v_strSize = partitionDetails[v_strSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Size)];
                    currentPartitionInfo.TotalSpace = long.Parse(v_strSize);
                }
                catch (Exception) { }

                
            }

            return flag;
        }

        /// <summary>
        /// Searches a file based on the FileID param passed.
        /// </summary>
        /// <param name="fileID">FileID of the file to be found for.</param>
        /// <returns>File on found with matching parameters; null otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SysFile GetFile(FileID fileID)
        {
            // Files live in the inner map of their parent folder's node number, keyed by their own
            // node number. If the file number equals the parent's number, the entry is the folder
            // itself and the "as SysFile" cast yields null.
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
                return _allFolders[fileID.ParentFolderID.FolderNodeNumber][fileID.FileNodeNumber] as SysFile;
            else
                return null;
        }

        /// <summary>
        /// Removes a particular file based on the FileId param passed.
        /// </summary>
        /// <param name="fileID">FileID of the file to be removed.</param>
        /// <returns>true ==> if file is removed; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(FileID fileID)
        {
            bool flag = false;
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
            {
                // Removes the file from its parent's inner map only. Its number stays in
                // _allFiles, so AddFile's collision loop will not hand that number out again.
                _allFolders[fileID.ParentFolderID.FolderNodeNumber].Remove(fileID.FileNodeNumber);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Normally Scans the current partition whose Offset is passed in configuration.
        /// </summary>
        /// <param name="p_objScanParams">FSReaderScanParams holds partition's Offset to which NormalScan() must be invoked.</param>
        /// <returns>
        /// true ==> if Normal Scan Successfully retrieves all visible file's/folders in current partition.
        /// flase otherwise.
        /// </returns>
        /// <remarks>
        /// Normal Scan retrieves only visible file's/folders in the current partition.
        /// But this Normal Scan uses Meta Data's to retrieve all file's/folders. This will retrieve all file's/folders which are mapped in Meta Data.
        /// Even if the file is deleted meta data holds that file's entry until overwritten.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            // Clears the stop flag first, so a scan can run again after an earlier StopScan.
            _isStopScan = false;
            bool flag = false;
            // Empties all maps and restarts node numbering at 1, so items from a previous scan
            // cannot collide with new ones.
            Reset();
            flag = CreateRootFolder();

            if (flag)
            {
                // The orphan folder must exist before any entry is read, because ReadPath looks it
                // up for every item that does not sit directly under the root.
                flag = CreateOrphanFolder();

                if (flag)
                {
                    flag = ReadRootDirectory();

                    if (flag)
                        flag = ProcessPendingFolders(_allPendingFolders, _allPendingFolderClusters);
                }
            }
            return flag;
        }

        /// <summary>
        /// Create's Root Folder for the Current Partition being Scanned.
        /// </summary>
        /// <returns>true ==> if root folder is created successfuly; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateRootFolder()
        {
            bool flag = true;

            SysFolder v_objFolder = new SysFolder();
            v_objFolder.Name = "Partition";
            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel +
                                     "\\" + v_objFolder.Name + "(FAT32)";
            v_objFolder.FolderType = SysFolderType.NormalFolder;
            // The root's node number and its parent number are both the PartitionFolder value;
            // RaiseFolderFoundEvent and ReadPath recognise the root by this.
            v_objFolder.FolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), ((long)DirectoryTypes.PartitionFolder).ToString());
            v_objFolder.FolderID.FolderNodeNumber = (int)DirectoryTypes.PartitionFolder;
            v_objFolder.ParentFolderID = (int)DirectoryTypes.PartitionFolder;

            RaiseFolderFoundEvent(v_objFolder);
            return flag;
        }

        /// <summary>
        /// Creates an Orphan-Folder to which files are added whose parent Folders are Deleted and then Overwritten.
        /// </summary>
        /// <remarks>
        /// Orphan Folder's are identified by NodeNumber of -1.
        /// Is Required for Normal Scan.
        /// </remarks>
        /// <returns>true ==> if OrphanFolder is created successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateOrphanFolder()
        {
            bool flag = true;

            SysFolder v_objFolder = new SysFolder();
            v_objFolder.Name = "Orphan-Folder";
            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "\\" + v_objFolder.Name;
            v_objFolder.FolderType = SysFolderType.NormalFolder;
            v_objFolder.FolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), ((long)DirectoryTypes.OrphanFolder).ToString());
            v_objFolder.FolderID.FolderNodeNumber = (int)DirectoryTypes.OrphanFolder;
            // Hangs under the root, so paths built through the orphan folder still begin at the
            // partition.
            v_objFolder.ParentFolderID = (int)DirectoryTypes.PartitionFolder;
            RaiseFolderFoundEvent(v_objFolder);
            return flag;
        }

        /// <summary>
        /// Raises an event to FileSystemReader instance stating that a new folder is created.
        /// </summary>
        /// <param name="folder">FileSystemItems.SysFolder which needs to be added to FileSystem.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            bool flag = false;
            bool flagForPendingNode = false;
            bool flagForDuplicateNode = false;



            if (folder != null)
            {
                if (_allFolders == null)
                    _allFolders = new Dictionary<long, Dictionary<long, object>>();

                // A folder is accepted when it is the root, sits directly under the root, or has a
                // parent already in _allFolders; otherwise it is parked as pending. In the tree
                // walk a folder is raised before its own listing is read, so its children normally
                // take the first branch.
                if (!(folder.FolderID.FolderNodeNumber != (int)DirectoryTypes.PartitionFolder
                    && folder.ParentFolderID != (int)DirectoryTypes.PartitionFolder)
                    || _allFolders.ContainsKey(folder.ParentFolderID))
                {
                    // AddFolder builds the path and may give the folder a new node number if its
                    // number is taken, so the event receives the final number.
                    AddFolder(folder, ref _allFolders);

                    if (eFolderFoundEvent != null)
                        eFolderFoundEvent(folder);

                    flag = true;
                }
                else
                {
                    if (_allPendingFolders == null)
                        _allPendingFolders = new Dictionary<long, SysFolder>();

                    // The parked flag is set whether or not the folder was already parked, so a
                    // pending CSV row is written every time a folder is parked.
                    flagForPendingNode = true;
                    if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    }
                    else
                        flagForPendingNode = true;


                    // A parked folder whose node number is already a key in _allFolders is also
                    // recorded as a duplicate.
                    if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (_allDuplicateFolders == null)
                            _allDuplicateFolders = new Dictionary<long, SysFolder>();

                        _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        flagForDuplicateNode = true;
                    }

                }

                // CSV rows are written only when the FAT32 report is enabled; CreateCSVReports
                // created the writers for these slots under the same setting.
                if (ConfigurationSettings.IsCSVReportGeneratedForFAT32)
                {

                    if (flag)
                    {
                        _csvWriter[(int)CSVFiles.AllFolders].AddRow(folder);
                    }

                    if (flagForDuplicateNode)
                    {
                        _csvWriter[(int)CSVFiles.DuplicateFolders].AddRow(folder);

                    }

                    if (flagForPendingNode)
                    {
                        _csvWriter[(int)CSVFiles.PendingFolders].AddRow(folder);
                    }

                }
            }
        }

        /// <summary>
        /// Raises an event to FileSystemReader instance stating that a new file is created.
        /// </summary>
        /// <param name="file">FileSystemItems.SysFile which needs to be added to FileSystem.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFileFoundEvent(SysFile file)
        {
            bool flag = false;
            bool flagForPendingNode = false;
            bool flagForDuplicateNode = false;

            if (file != null)
            {
                if (_allFiles == null)
                    _allFiles = new HashSet<long>();

                // A file is accepted when it sits directly under the root or its parent's node
                // number is already a key in _allFolders; otherwise it is parked in
                // _allPendingFiles.
                if (file.FileID.ParentFolderID.FolderNodeNumber == (int)DirectoryTypes.PartitionFolder
                    || _allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    AddFile(file, ref _allFiles);
                    flag = true;

                    if (eFileFoundEvent != null)
                        eFileFoundEvent(file);
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<long, SysFile>();
                    flagForPendingNode = true;
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    // A parked file whose node number is already used by an accepted file also
                    // counts as a duplicate.
                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<long, SysFile>();

                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        flagForDuplicateNode = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForFAT32)
                {
                    if (flag)
                    {
                        _csvWriter[(int)CSVFiles.AllFiles].AddRow(file);
                    }

                    if (flagForDuplicateNode)
                    {
                        _csvWriter[(int)CSVFiles.DuplicateFiles].AddRow(file);
                    }

                    if (flagForPendingNode)
                    {
                        _csvWriter[(int)CSVFiles.PendingFiles].AddRow(file);
                    }

                }
            }
        }

        /// <summary>
        /// Reads path for the file or folder passed.
        /// </summary>
        /// <param name="node">FileSystemItems.SysFile or FileSystemItems.SysFolder.</param>
        /// <returns>true ==> Path is read successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPath(object node)
        {
            // Builds the display path and fills PathSequence with node number to name for the item
            // and its ancestors. For example, folder C under B under A under the root gets
            // "\Label(E:)\Partition(FAT32)\A\B\C".
            bool flag = false;
            if (node is SysFolder)
            {
                SysFolder v_objFolder = node as SysFolder;

                if (v_objFolder.PathSequence == null)
                    v_objFolder.PathSequence = new Dictionary<long, string>();

                // Folders directly under the root need no walk. The root itself gets the partition
                // path with no trailing name.
                if (v_objFolder.ParentFolderID == (int)DirectoryTypes.PartitionFolder)
                {
                    if (v_objFolder.FolderID.FolderNodeNumber == (int)DirectoryTypes.PartitionFolder)
                    {
                        v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)";
                    }
                    else
                    {
                        v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + "\\" + v_objFolder.Name;
                    }
                    v_objFolder.PathSequence.Add(v_objFolder.FolderID.FolderNodeNumber, v_objFolder.Name);

                    // For a top-level folder the root is added as its only ancestor. When the root
                    // itself is added it is not yet in the map, because AddFolder calls this
                    // before inserting.
                    if (_allFolders.ContainsKey(v_objFolder.ParentFolderID))
                    {
                        v_objFolder.PathSequence.Add(v_objFolder.ParentFolderID, (_allFolders[v_objFolder.ParentFolderID][v_objFolder.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    flag = true;
                    string v_strPath = "";
                    // The walk starts at the parent folder, or at the orphan folder when the
                    // parent's node number is unknown, so an item with a missing parent gets a
                    // path under the orphan folder.
                    SysFolder v_objCurrentFolder = _allFolders[(int)DirectoryTypes.OrphanFolder][(int)DirectoryTypes.OrphanFolder] as SysFolder;
                    if (_allFolders.ContainsKey(v_objFolder.ParentFolderID))
                        v_objCurrentFolder = _allFolders[v_objFolder.ParentFolderID][v_objFolder.ParentFolderID] as SysFolder;

                    v_objFolder.PathSequence.Add(v_objFolder.FolderID.FolderNodeNumber, v_objFolder.Name);

                    // Each step prepends the current ancestor's name to v_strPath. The walk ends
                    // at the root, at an ancestor whose own parent is unknown, or when the scan is
                    // stopped.
                    while (flag)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }

                        if (v_objCurrentFolder.FolderID.FolderNodeNumber == (int)DirectoryTypes.PartitionFolder)
                        {
                            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + v_strPath + "\\" + v_objFolder.Name;
                            v_objFolder.PathSequence.Add(v_objCurrentFolder.FolderID.FolderNodeNumber, v_objCurrentFolder.Name);
                            break;
                        }
                        else
                        {
                            v_strPath = "\\" + v_objCurrentFolder.Name + v_strPath;
                            v_objFolder.PathSequence.Add(v_objCurrentFolder.FolderID.FolderNodeNumber, v_objCurrentFolder.Name);
                            if (_allFolders.ContainsKey(v_objCurrentFolder.ParentFolderID))
                                v_objCurrentFolder = _allFolders[v_objCurrentFolder.ParentFolderID][v_objCurrentFolder.ParentFolderID] as SysFolder;
                            else
                            {
                                // When the chain breaks, the ancestor's own stored path is reused.
                                // With ancestor X and v_strPath "\X\Y", Substring(2) drops "\X"
                                // and leaves "\Y", giving X's path + "\Y" + "\" + the folder name.
                                v_objFolder.FolderPath = v_objCurrentFolder.FolderPath + v_strPath.Substring(v_objCurrentFolder.Name.Length + 1) + "\\" + v_objFolder.Name;
                                v_objFolder.PathSequence.Add(v_objCurrentFolder.FolderID.FolderNodeNumber, v_objCurrentFolder.Name);
                                break;
                            }
                        }
                    }

                    flag = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile v_objFile = node as SysFile;
                // A file starts from its parent folder, or from the orphan folder when the
                // parent's node number is not a key in _allFolders.
                SysFolder v_objParentFolder = _allFolders[(int)DirectoryTypes.OrphanFolder][(int)DirectoryTypes.OrphanFolder] as SysFolder;
                if (_allFolders.ContainsKey(v_objFile.FileID.ParentFolderID.FolderNodeNumber))
                {
                    v_objParentFolder = _allFolders[v_objFile.FileID.ParentFolderID.FolderNodeNumber][v_objFile.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }

                // For files the walk starts one level higher, at the parent's parent, because the
                // parent's name is appended explicitly in each path form below.
                if (v_objParentFolder.ParentFolderID == (int)DirectoryTypes.PartitionFolder)
                {
                    if (v_objParentFolder.FolderID.FolderNodeNumber == (int)DirectoryTypes.PartitionFolder)
                    {
                        v_objFile.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + "\\" + v_objFile.Name;
                    }
                    else
                    {
                        v_objFile.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + "\\" + v_objParentFolder.Name + "\\" + v_objFile.Name;
                    }
                }
                else
                {
                    flag = true;
                    string v_strPath = "";
                    SysFolder v_objCurrentFolder = _allFolders[(int)DirectoryTypes.OrphanFolder][(int)DirectoryTypes.OrphanFolder] as SysFolder;
                    if (_allFolders.ContainsKey(v_objParentFolder.ParentFolderID))
                        v_objCurrentFolder = _allFolders[v_objParentFolder.ParentFolderID][v_objParentFolder.ParentFolderID] as SysFolder;

                    while (flag)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }

                        if (v_objCurrentFolder.FolderID.FolderNodeNumber == (int)DirectoryTypes.PartitionFolder)
                        {
                            v_objFile.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + v_strPath + "\\" + v_objParentFolder.Name + "\\" + v_objFile.Name;
                            break;
                        }
                        else
                        {
                            v_strPath = "\\" + v_objCurrentFolder.Name + v_strPath;
                            if (_allFolders.ContainsKey(v_objCurrentFolder.ParentFolderID))
                                v_objCurrentFolder = _allFolders[v_objCurrentFolder.ParentFolderID][v_objCurrentFolder.ParentFolderID] as SysFolder;
                            else
                            {
                                v_objFile.FolderPath = v_objCurrentFolder.FolderPath + v_strPath.Substring(v_objCurrentFolder.Name.Length + 1) + "\\" + v_objParentFolder.Name + "\\" + v_objFile.Name;
                                break;
                            }
                        }
                    }

                    flag = true;
                }

                // Each computed path is appended to FilePath, so a file that passes through
                // ReadPath more than once keeps every path.
                if (v_objFile.FilePath == null)
                    v_objFile.FilePath = new List<string>();

                v_objFile.FilePath.Add(v_objFile.FolderPath);
            }

            return flag;
        }

        /// <summary>
        /// Adds a folder based on Folder-Name and Node-Number.
        /// Once a folder is added then read's the complete path.
        /// </summary>
        /// <param name="folder">Current Folder.</param>
        /// <param name="allFolders">Place to which this folder is added.</param>
        /// <returns>true ==> if successfully added the folder; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolder(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool flag = false;    
            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();

                // The root gets the fixed name "Partition(FAT32)" before its path is built.
                if (folder.FolderID.FolderNodeNumber == (int)DirectoryTypes.PartitionFolder)
                    folder.Name = "Partition(FAT32)";

                // The path is built before the folder is inserted, so the walk cannot find the
                // folder as its own ancestor.
                ReadPath(folder);
                // Draws numbers from _nodeIterator, through the FolderID taken from the folder,
                // until the folder's node number is no longer a key.
                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    FolderID v_objFolderID = folder.FolderID;
                    v_objFolderID.FolderNodeNumber = _nodeIterator++;
                }

                // Stores the folder in a fresh inner map under its own node number. AddFile later
                // adds the folder's files to that same inner map.
                if (!_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    _allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Creates a FolderMap. This will be used later on to read the path of each folder.
        /// </summary>
        /// <param name="currentFolder">Current Folder to be mapped.</param>
        /// <param name="clusterNumber">Current Folder Cluster Number.</param>
        /// <returns>true ==> Successfully Folder is mapped with Cluster-Chain; false otherwise.</returns>
        /// <remarks>Cluster Chain will be used to read files or folders under current folder.</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolderToPendingState(SysFolder currentFolder, uint clusterNumber)
        {
            bool flag = true;
            if (_allPendingFolders == null)
                _allPendingFolders = new Dictionary<long, SysFolder>();

            // Both pending maps use the folder's node number as key; ProcessPendingFolders later
            // reads the folder and its first cluster through that key.
            _allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);

            if (_allPendingFolderClusters == null)
                _allPendingFolderClusters = new Dictionary<long, uint>();

            _allPendingFolderClusters.Add(currentFolder.FolderID.FolderNodeNumber, clusterNumber);
            return flag;
        }

        /// <summary>
        /// Adds a file based on the File-Name and Node-Number.
        /// </summary>
        /// <param name="file">Current File to be added.</param>
        /// <param name="allFiles">Place to which the file's is added.</param>
        /// <returns>true ==> if successully added; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFile(SysFile file, ref HashSet<long> allFiles)
        {
            bool flag = false;
            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                // FilePath must exist before ReadPath, which appends the computed path to it.
                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                ReadPath(file);

                // Draws numbers from the shared _nodeIterator, through the FileID taken from the
                // file, until the file's node number is not in the set.
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID v_objFileID = file.FileID;
                    v_objFileID.FileNodeNumber = _nodeIterator++;
                }

                // A parent without an inner map gets one here, so a file can be stored under a
                // node number that was never raised as a folder.
                if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();

                _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);

                // Records the node number in the _allFiles field that callers also pass by ref, so
                // later collision checks and duplicate checks see it.
                _allFiles.Add(file.FileID.FileNodeNumber);

                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Reads Root Directory entries of a FAT32 drive.
        /// </summary>
        /// <returns>true ==> if Root Directory entries are read successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadRootDirectory()
        {
            long v_lngRootDirectoryOffset;
            bool flag = false;

            // Without a boot sector this is just the partition offset; with one it is the start of
            // the data region.
            flag = GetRootDirectoryDiskOffset(out v_lngRootDirectoryOffset);

            if (flag)
            {
                byte[] v_btBuffer = null;
                // Reads only the first cluster of the root; ReadAllEntries follows the rest of the
                // chain through the FAT.
                flag = _sysStorageReaderInstance.Read(out v_btBuffer,
                    v_lngRootDirectoryOffset, (int)_currentPartitionInfo.BytesPerCluster);

                if (flag)
                    flag = ReadAllEntries(ref v_btBuffer, (long)DirectoryTypes.PartitionFolder, 0x2, false, false, false);
            }

            return flag;
        }

        /// <summary>
        /// Processes Pending folder's recursively. This will read all folders which are in pending state.
        /// </summary>
        /// <param name="pendingFolders">Folders in Pending state.</param>
        /// <param name="pendingFoldersCluster">Folder's which are in Pending state.</param>
        /// <returns>true ==> if all Pending folders are processed successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessPendingFolders(Dictionary<long, SysFolder> pendingFolders, Dictionary<long, uint> pendingFoldersCluster)
        {
            bool flag = true;
            SysFolder v_objFolder = null;
            long v_lngNodeNumber = -1;
            uint v_uiClusterNumber = 0;

            int iterator = 1;
            int totalIterations = 1;
            int percent = 0;

            // The total is fixed from the starting count plus one, while folders found during the
            // loop push the iterator past it. With 9 pending folders the total is 10, the first
            // pass reports 20%, the pass that reaches 100 is shown as 90, and later passes exceed
            // 100 and are not reported.
            if (pendingFolders != null && pendingFolders.Count > 0)
                totalIterations = pendingFolders.Count + 1;

            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (_isStopScan)
                {
                    break;
                }

                iterator++;
                percent = (int)((iterator * 100) / totalIterations);
                if (eUpdatePercent != null)
                {
                    if (percent >= 0 && percent <= 100)
                    {
                        if (percent == 100)
                            percent = 90;

                        eUpdatePercent(percent);
                    }
                }

                // Takes the last key in the dictionary's enumeration order. ReadAllEntries adds
                // each folder's subfolders to this same map, so the loop runs until no folder is
                // pending or the scan is stopped.
                v_lngNodeNumber = pendingFolders.Keys.ElementAt(pendingFolders.Keys.Count - 1);
                if (pendingFolders.ContainsKey(v_lngNodeNumber))
                {
                    v_objFolder = pendingFolders[v_lngNodeNumber];
                    flag = pendingFolders.Remove(v_objFolder.FolderID.FolderNodeNumber);
                }

                // The start cluster was stored under the same node number by
                // AddFolderToPendingState.
                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0)
                {
                    if (pendingFoldersCluster.ContainsKey(v_lngNodeNumber))
                    {
                        v_uiClusterNumber = pendingFoldersCluster[v_lngNodeNumber];
                        flag = pendingFoldersCluster.Remove(v_lngNodeNumber);
                    }
                }

                // A start cluster of 0 or 1, or an end-of-chain value, means there is nothing to
                // read for this folder.
                if (!IsClusterChainEnd(v_uiClusterNumber))
                {
                    if (_allProcessedFolderNumbers == null)
                    {
                        _allProcessedFolderNumbers = new List<long>(); ;
                    }
                    // Records the node number before reading, so the folder is read at most once
                    // even if it is queued again.
                    if (!_allProcessedFolderNumbers.Contains(v_lngNodeNumber))
                    {
                        long v_lngCurrentDiskOffset = -1;
                        _allProcessedFolderNumbers.Add(v_lngNodeNumber);
                        // Converts the first cluster to a byte offset; only one cluster is read
                        // here, and ReadAllEntries follows the rest of the chain.
                        flag = GetDiskOffsetFrom(v_uiClusterNumber, out v_lngCurrentDiskOffset);
                        if (flag)
                        {
                            byte[] v_btBuffer = null;
                            flag = _sysStorageReaderInstance.Read(out v_btBuffer, v_lngCurrentDiskOffset, (int)_currentPartitionInfo.BytesPerCluster);

                            if (flag)
                            {
                                // Passes the folder's Deleted flag so the children of a deleted
                                // folder are also marked deleted. isOtherCluster is false, so
                                // ReadAllEntries requires dot entries at the start of the cluster.
                                flag = ReadAllEntries(ref v_btBuffer, v_lngNodeNumber, v_uiClusterNumber, v_objFolder.Deleted, false, false);
                            }
                        }
                    }

                }
            }

            // The cluster map is cleared after the loop; the folder map is already empty unless
            // the scan was stopped.
            if (pendingFoldersCluster != null)
                pendingFoldersCluster.Clear();

            return flag;
        }

        /// <summary>
        /// Parses the 32-byte entries of one directory cluster and hands each one to the file or
        /// directory reader. When the whole cluster is consumed, it loads the next cluster of the
        /// chain and recurses with isOtherCluster set. A long name split across clusters is carried
        /// in _partialName and isLongName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadAllEntries(ref byte[] buffer, long parentNodeNumber,
            uint currentClusterNumber, bool isDeleted, bool isOtherCluster, bool isLongName)
        {
            bool flag = true;
            if (buffer != null && buffer.Length != 0)
            {
                int index = 0;
                string v_strName = string.Empty;
                // When this cluster continues a long name from the previous one, the pieces
                // gathered so far are restored.
                if (isLongName)
                {
                    v_strName = _partialName;
                }
                else
                    _partialName = string.Empty;

                // Loops while a whole 32-byte entry still fits in the buffer.
                while (!((index + 32) > buffer.Length))
                {
                    if (_isStopScan)
                    {
                        break;
                    }
                    // On the first cluster of a subdirectory (not the root and not a
                    // continuation), at least one of the three checked bytes must be 0x2E, the "."
                    // that opens the dot and dot-dot entries. Otherwise false is returned, and the
                    // chain is not read.
                    if ((!isOtherCluster
                            && index == 0x0
                            && parentNodeNumber != (int)DirectoryTypes.PartitionFolder
                            && buffer[index] != 0x2E
                            && buffer[index + 32] != 0x2E
                            && buffer[index + 32 + 1] != 0x2E))
                    {
                        flag = false;
                        return flag;
                    }

                    // The dot and dot-dot entries describe the folder itself and its parent, so
                    // both 32-byte entries are skipped together.
                    if (buffer[index] == 0x2E && buffer[index + 32] == 0x2E
                        && buffer[index + 32 + 1] == 0x2E)
                    {
                        index += (2 * 32);
                    }
                    else
                    {
                        /** 
                        * Refer to the FAT specification:
                        * http://teaching.csse.uwa.edu.au/units/CITS3002/projects/fat/fatspecification.html
                        * Offset(11) of Every Directory Entry shows its Attributes.
                        */
                        index += 11;

                        /** 
                        * Refer to the FAT specification:
                        * http://teaching.csse.uwa.edu.au/units/CITS3002/projects/fat/fatspecification.html
                        * 0x00 ==> Represents an Entry was deleted or is an Unused.
                        * 0x10 ==> Represents an Entry is a Sub-Directory.
                        * 0x20 ==> Represents an Entry is a File.
                        * 0x08 ==> Represents an Entry is a Volume Label.
                        * 0x0F ==> Represents Long File Name Entry Attribute.
                        */
                        if (buffer[index - 11] == 0) 
                        {
                            // A first byte of 0 marks the end of the directory. Leaving here keeps
                            // index below the buffer length, so the check after the loop does not
                            // follow the chain.
                            break;
                        }

                        // An attribute of exactly 0x08 is a volume label; it is skipped by moving
                        // to the start of the next entry.
                        if (buffer[index] == 0x08)
                        {
                            index -= 11;
                            index += 32;
                        }

                        else if ((buffer[index] & 0x0F) == 0x0F)
                        {
                            // A long-name entry holds 13 UTF-16 characters in bytes 1-10, 14-25
                            // and 28-31 (5 + 6 + 2). The 0xFF padding bytes are turned into 0, and
                            // the NULs are stripped, leaving only real characters.
                            index -= 11;
                            string name1 = "";
                            if (v_strName == null)
                                v_strName = "";
                            byte[] v_name1 = new byte[10];
                            Array.Copy(buffer, index + 1, v_name1, 0, 10);
                            Replace(ref v_name1, 0xFF, 0x00);
                            name1 += Encoding.Unicode.GetString(v_name1);
                            v_name1 = null;
                            v_name1 = new byte[12];
                            Array.Copy(buffer, index + 14, v_name1, 0, 12);
                            Replace(ref v_name1, 0xFF, 0x00);
                            name1 += Encoding.Unicode.GetString(v_name1);
                            v_name1 = null;
                            v_name1 = new byte[4];
                            Array.Copy(buffer, index + 28, v_name1, 0, 4);
                            Replace(ref v_name1, 0xFF, 0x00);
                            name1 += Encoding.Unicode.GetString(v_name1);

                            // Once the name is concatenated from 3 character blocks, there are
                            // some extra characters. We need to strip them out.
                            name1 = name1.Replace("\0", string.Empty);

                            v_name1 = null;
                            // Long-name entries come before their short entry in reverse order, so
                            // each piece is prepended. For "LongFileName.txt" the entry holding
                            // "txt" is read first, and "LongFileName." is then put in front of it.
                            v_strName = name1 + v_strName;
                            // Saved so a name started at the end of this cluster can be completed
                            // from the next one.
                            _partialName = v_strName;
                            index += 32;
                            isLongName = true;
                        }
                        else if ((buffer[index] & 0x10) == 0x10)
                        {
                            // index still points at the attribute byte; the reader subtracts 11 to
                            // reach the start of the entry.
                            flag = ReadDirectoryFromFATEntry(index, parentNodeNumber,
                                buffer, isLongName, v_strName, isDeleted);
                            // The short entry consumes the accumulated long name, so the next
                            // entry starts without one.
                            isLongName = false;
                            v_strName = null;

                            index -= 11;
                            index += 32;
                        }
                        else
                        {
                            // Any entry that is not a label, a long-name piece or a directory is
                            // read as a file, including entries whose first byte is 0xE5.
                            flag = ReadFileFromFATEntry(index, parentNodeNumber,
                                buffer, isLongName, v_strName, isDeleted);
                            isLongName = false;
                            v_strName = null;

                            index -= 11;
                            index += 32;
                        }
                    }
                }

                // Reached when the loop consumed the whole cluster without meeting an
                // end-of-directory entry.
                if (!(index < buffer.Length))
                {
                    uint nextClusterNumber = EndOfClusterChain4;
                    // The next cluster number comes from the current cluster's FAT entry. A failed
                    // lookup yields uint.MaxValue, which IsClusterChainEnd treats as the end.
                    flag = ReadNextClusterFromFAT(currentClusterNumber, out nextClusterNumber);

                    if (!IsClusterChainEnd(nextClusterNumber))
                    {
                        long nextClusterOffset = -1;
                        flag = GetDiskOffsetFrom(nextClusterNumber, out nextClusterOffset);

                        if (flag)
                        {
                            flag = _sysStorageReaderInstance.Read(out buffer, nextClusterOffset, (int)_currentPartitionInfo.BytesPerCluster);
                            // The continuation passes the long-name state, so a name spanning two
                            // clusters is completed in the next call.
                            if (flag)
                                ReadAllEntries(ref buffer, parentNodeNumber, nextClusterNumber, isDeleted, true, isLongName);
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Reads Enrty in the FAT Cluster to retrieve a file.
        /// </summary>
        /// <param name="startIndex">Current Start index of a file entry is available.</param>
        /// <param name="parentNodeNumber">Parent folder under which file resides.</param>
        /// <param name="buffer">Fat Cluster.</param>
        /// <param name="isLongName">true if a long file name was read for this entry.</param>
        /// <param name="name"></param>
        /// <param name="isDeleted"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadFileFromFATEntry(int startIndex, long parentNodeNumber,
            byte[] buffer, bool isLongName, string name, bool isDeleted)
        {
            bool flag = true;

            // The caller passes the attribute position; subtracting 11 gives the first byte of the
            // 32-byte entry.
            startIndex = startIndex - 11;
            // Deleted file, first byte is 0xE5
            SysFile v_objFile = new SysFile();
            // A first byte of 0xE5 marks the entry as deleted; otherwise the file inherits the
            // deleted state of the folder being listed.
            if (0xE5 == buffer[startIndex])
                v_objFile.Deleted = true;
            else
                v_objFile.Deleted = isDeleted;

            v_objFile.FileID = new FileID();
            // Takes the next number from the shared counter, and builds the parent's FolderID from
            // the listed folder's node number.
            v_objFile.FileID.FileNodeNumber = _nodeIterator;
            v_objFile.FileID.ParentFolderID = new FolderID(ReaderID,
                _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), parentNodeNumber.ToString());
            _nodeIterator++;

            // Name is set only from a long name; otherwise ValidateName later copies ShortName
            // into it.
            if (isLongName)
                v_objFile.Name = name.Trim();

            // The 8-byte base and 3-byte extension are space padded, so "README  TXT" becomes
            // "README.TXT". Encoding.ASCII turns bytes above 0x7F, such as a leading 0xE5, into
            // '?'.
            v_objFile.ShortName = Encoding.ASCII.GetString(buffer, startIndex, 8).Trim() + "."
                + Encoding.ASCII.GetString(buffer, startIndex + 8, 3).Trim();

            ValidateName(v_objFile);

            v_objFile.Attributes = buffer[startIndex + 11];
            // Creation time is at offset 14 and creation date at offset 16. Time packs the hour in
            // bits 15-11, minutes in bits 10-5 and seconds/2 in bits 4-0, so 0x73CA gives
            // 14:30:20. Date packs year-1980 in bits 15-9, month in bits 8-5 and day in bits 4-0.
            ushort v_usTime = BitConverter.ToUInt16(buffer, startIndex + 14);
            ushort v_usDate = BitConverter.ToUInt16(buffer, startIndex + 16);
            try
            {
                v_objFile.Created = new DateTime(((v_usDate >> 9) + 1980), ((v_usDate & 0x1E0) >> 5), (v_usDate & 0x1F),
                    (v_usTime >> 11), ((v_usTime & 0x7E0) >> 5), (v_usTime & 0x1F) * 2);
                ushort v_adt_dt = BitConverter.ToUInt16(buffer, startIndex + 18);
                // The last-access field at offset 18 holds only a date, so the time of day is set
                // to midnight.
                v_objFile.LastAccess = new DateTime(((v_adt_dt >> 9) + 1980), ((v_adt_dt & 0x1E0) >> 5), (v_adt_dt & 0x1F), 0, 0, 0);
                ushort wt_tm = BitConverter.ToUInt16(buffer, startIndex + 22);
                ushort wt_dt = BitConverter.ToUInt16(buffer, startIndex + 24);
                v_objFile.Modified = new DateTime(((wt_dt >> 9) + 1980), ((wt_dt & 0x1E0) >> 5), (wt_dt & 0x1F),
                    (wt_tm >> 11), ((wt_tm & 0x7E0) >> 5), (wt_tm & 0x1F) * 2);
            }
            catch (Exception ex)
            {
                // A zero or out-of-range field, such as month 0, makes DateTime throw. The
                // timestamps from that point on stay unset, and the file is still reported.
                LoggerInstance.Error(ex.Message);
            }
            // The high 16 bits of the start cluster are at offset 20 and the low 16 at offset 26.
            // High 0x0001 and low 0x0023 give cluster 0x00010023, which is 65571.
            uint v_uiStartClusterNumer = (((uint)(BitConverter.ToUInt16(buffer, startIndex + 20))) << 16);
            v_uiStartClusterNumer += BitConverter.ToUInt16(buffer, startIndex + 26);

            // ReaderStream carries the start cluster, which
            // ConvertFAT32FileClustersChainToDataRuns reads back as its first cluster.
            v_objFile.ReaderStream = v_uiStartClusterNumer;
            // The 32-bit size at offset 28 is used both as actual size and as size on disk.
            v_objFile.ActualSize = v_objFile.SizeOnDisk = BitConverter.ToUInt32(buffer, startIndex + 28);
            v_objFile.IsDataResident = false;
            List<DataRunAttribute> list;
            // Produces one run per cluster; a zero-length file gives a null list.
            flag = ConvertFAT32FileClustersChainToDataRuns(v_objFile, out list);
            v_objFile.VMReaderStream = list;

            if (IsShown(v_objFile))
                RaiseFileFoundEvent(v_objFile);


            return flag;
        }

        /// <summary>
        /// Reads Untouched directory entry's from the FAT clusters.
        /// </summary>
        /// <param name="startIndex">Start index of a file entry is available.</param>
        /// <param name="parentNodeNumber">Parent folder under which file resides.</param>
        /// <param name="buffer">FAT Cluster.</param>
        /// <param name="isLongName"></param>
        /// <param name="name"></param>
        /// <param name="isDeleted"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadDirectoryFromFATEntry(int startIndex, long parentNodeNumber,
            byte[] buffer, bool isLongName, string name, bool isDeleted)
        {
            bool flag = true;

            // Rewinds from the attribute byte to the first byte of the entry.
            startIndex = startIndex - 11;
            // Deleted file, first byte is 0xE5
            SysFolder v_objFolder = new SysFolder();
            // As for files, 0xE5 marks this entry deleted, otherwise the folder inherits the
            // deleted state of the folder being listed.
            if (0xE5 == buffer[startIndex])
                v_objFolder.Deleted = true;
            else
                v_objFolder.Deleted = isDeleted;
            // Node setup, names and timestamps share one try block. A failing timestamp leaves
            // only the later timestamps unset, because the number and names were assigned earlier.
            try
            {
                v_objFolder.ParentFolderID = parentNodeNumber;
                // The folder's number comes from the same counter as file numbers, so files and
                // normal-scan folders never share a number.
                v_objFolder.FolderID = new FolderID(ReaderID,
                    _currentPartitionInfo.Offset.ToString(), _nodeIterator.ToString());
                v_objFolder.FolderID.FolderNodeNumber = _nodeIterator;
                v_objFolder.FolderID.PartitionID = _currentPartitionInfo.PartitionID;
                _nodeIterator++;

                if (isLongName)
                    v_objFolder.Name = name;

                // The short name is all 11 bytes trimmed with no dot inserted, so "DOCS       "
                // becomes "DOCS".
                v_objFolder.ShortName = Encoding.ASCII.GetString(buffer, startIndex, 11).Trim();

                ValidateName(v_objFolder);

                v_objFolder.Attributes = buffer[startIndex + 11];
                ushort v_usTime = BitConverter.ToUInt16(buffer, startIndex + 14);
                ushort v_usDate = BitConverter.ToUInt16(buffer, startIndex + 16);

                v_objFolder.Created = new DateTime(((v_usDate >> 9) + 1980), ((v_usDate & 0x1E0) >> 5), (v_usDate & 0x1F),
                    (v_usTime >> 11), ((v_usTime & 0x7E0) >> 5), (v_usTime & 0x1F) * 2);
                ushort v_adt_dt = BitConverter.ToUInt16(buffer, startIndex + 18);
                v_objFolder.LastAccess = new DateTime(((v_adt_dt >> 9) + 1980), ((v_adt_dt & 0x1E0) >> 5), (v_adt_dt & 0x1F), 0, 0, 0);
                ushort wt_tm = BitConverter.ToUInt16(buffer, startIndex + 22);
                ushort wt_dt = BitConverter.ToUInt16(buffer, startIndex + 24);
                v_objFolder.Modified = new DateTime(((wt_dt >> 9) + 1980), ((wt_dt & 0x1E0) >> 5), (wt_dt & 0x1F),
                    (wt_tm >> 11), ((wt_tm & 0x7E0) >> 5), (wt_tm & 0x1F) * 2);
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.Message);
            }
            // The start cluster is assembled the same way as for files: high word at offset 20 and
            // low word at offset 26.
            uint v_uiStartClusterNumer = (((uint)(BitConverter.ToUInt16(buffer, startIndex + 20))) << 16);
            v_uiStartClusterNumer += BitConverter.ToUInt16(buffer, startIndex + 26);

            if (!string.IsNullOrEmpty(v_objFolder.Name))
            {
                // The long name "$RECYCLEBIN" is shown as "$RECYCLE.BIN".
                if (string.Equals(v_objFolder.Name, "$RECYCLEBIN", StringComparison.InvariantCultureIgnoreCase))
                {
                    v_objFolder.Name = "$RECYCLE.BIN";
                }
            }

            // IsShown accepts every item. The folder is raised first, so it is in _allFolders
            // before its children are read, and then it is queued with its start cluster for
            // ProcessPendingFolders.
            if (IsShown(v_objFolder))
            {
                RaiseFolderFoundEvent(v_objFolder);
                AddFolderToPendingState(v_objFolder, v_uiStartClusterNumer);
            }

            return flag;
        }

        /// <summary>
        /// Scans the current partition which visible file's and folder's along with Raw Files.
        /// </summary>
        /// <param name="p_objScanParams">Holds the current partitionOffset.</param>
        /// <returns>true ==> if Formatted Scan Completes Successfully; false otherwise.</returns>
        /// <remarks>
        /// Formatted Scan scans complete partition and retrieves visible file's and folders.
        /// Apart from visible file's and folder's, Formatted Scan also retrive's Raw-Files from the formatted disk ensuring no Raw-File is left without retrieving.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            // Reset does not clear the processed-offset set, so it is dropped here. The sweep then
            // knows only the directory clusters read by this scan's tree walk.
            _allProcessedDiskOffsets = null;
            m_boolIsRawFilesNodeCreated = false;
            _isStopScan = false;
            bool flag = false;
            Reset();

            // The tree walk creates the root and orphan folders and records each directory cluster
            // it reads.
            flag = ReadRootDirectoryFormattedScan();

            if (flag)
            {
                flag = ProcessPendingFoldersFormattedScan(_allPendingFolders, _allPendingFolderClusters);

                // Leftovers from a stopped walk are cleared, so the sweep starts with empty
                // pending maps.
                if (_allPendingFolders != null)
                    _allPendingFolders.Clear();

                if (_allPendingFolderClusters != null)
                    _allPendingFolderClusters.Clear();

                // The sweep runs after the walk so that clusters already read as directories are
                // skipped.
                flag = TraverseRemainingBlock_Improved();
                // Raw files are rebuilt only after the sweep has collected every signature hit;
                // this call returns after all worker threads finish.
                ProcessRawFilesUsingThreads();
                RawDataReader.m_IsFirstSweepThroughVolumeComplete = true;
            }

            return flag;
        }

        /// <summary>
        /// Creates the Root Folder whose node number is the passed value.
        /// </summary>
        /// <returns>true ==> if Root Folder is created successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateRootFolder(long folderNodeNumber)
        {
            bool flag = true;

            SysFolder v_objFolder = new SysFolder();
            v_objFolder.Name = "Partition";
            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "\\" + v_objFolder.Name + "(FAT32)";
            v_objFolder.FolderType = SysFolderType.NormalFolder;
            v_objFolder.FolderID = new FolderID(ReaderID,
                _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), folderNodeNumber.ToString());
            v_objFolder.FolderID.FolderNodeNumber = folderNodeNumber;
            // The root is its own parent and is keyed by the root directory's disk offset.
            // Recording that number lets the generic DIRn and "Raw Files" folders attach to it.
            v_objFolder.ParentFolderID = folderNodeNumber;

            RootFolderNodeNumberInFAT32FormattedScan = folderNodeNumber;

            RaiseFolderFoundEventFormattedScan(v_objFolder);
            return flag;
        }

        /// <summary>
        /// Creates Orphan-Folder to which all files whose parent folder are deleted and overwritten.
        /// </summary>
        /// <returns>true ==> if Orphan-folder is created successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateOrphanFolder(long parentFolderNodeNumber)
        {
            bool flag = true;

            SysFolder v_objFolder = new SysFolder();
            v_objFolder.Name = "Orphan-Folder";
            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "\\" + v_objFolder.Name;
            v_objFolder.FolderType = SysFolderType.NormalFolder;
            v_objFolder.FolderID = new FolderID(ReaderID,
                _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), ((long)DirectoryTypes.OrphanFolder).ToString());
            v_objFolder.FolderID.FolderNodeNumber = (int)DirectoryTypes.OrphanFolder;
            // The orphan folder sits under the offset-keyed root, so ReadPathFormattedScan's walk
            // ends at the root.
            v_objFolder.ParentFolderID = parentFolderNodeNumber;

            RaiseFolderFoundEventFormattedScan(v_objFolder);
            return flag;
        }

        /// <summary>
        /// Creates a Generic Directory under which deleted folders are kept.
        /// This will also be used when source disk is VHD of another disk and also deleted partition is recovered.
        /// </summary>
        /// <param name="f_longDirectroyNodeNumber">Out Param, passed value is Refrenced to fill a new value inside.</param>
        /// <returns>true ==> Generic-Folder is created successfully; false otherwise.</returns>
        /// <remarks>
        /// VHD means Virtual Hard Disk, is any disk present in side clusters.
        /// If a common disk is cloned into a VHD on other disk and tried to scan, the partitionTable of VHD disk will be considered for scanning.
        /// In the VHD there may also be deleted partition which needs to be recovered, in order to recover partition we need a Folder to keep files under it.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateGenericDirectory(out long f_longDirectroyNodeNumber)
        {
            bool flag = true;
            f_longDirectroyNodeNumber = 0;
            SysFolder v_objFolder = new SysFolder();
            v_objFolder.Deleted = true;
            // The iterator starts at the DirectoryTypes.GenericDirectory value, so the first
            // folder is DIR0, the next DIR1, and the names wrap back to DIR0 after that many
            // folders.
            v_objFolder.Name = "DIR" + GenericDirectoryIterator % ((long)DirectoryTypes.GenericDirectory);
            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "\\" + v_objFolder.Name;
            v_objFolder.FolderType = SysFolderType.NormalFolder;
            v_objFolder.FolderID = new FolderID(ReaderID,
                _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), GenericDirectoryIterator.ToString());
            v_objFolder.FolderID.FolderNodeNumber = GenericDirectoryIterator;
            v_objFolder.ParentFolderID = RootFolderNodeNumberInFAT32FormattedScan;
            // The caller gets the current number, and the counter moves on for the next orphaned
            // directory cluster.
            f_longDirectroyNodeNumber = GenericDirectoryIterator++;
            RaiseFolderFoundEventFormattedScan(v_objFolder);
            return flag;
        }

        /// <summary>
        /// Creates Raw-File-Directory which hold's all Raw-Files based on ExtensionPath like .jpg, .png, .bmp, .3gp, .doc etc.
        /// </summary>
        /// <returns>true ==> if Raw-File-Direrctory is created Successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateRawFilesDirectory()
        {
            bool flag = true;
            SysFolder v_objFolder = new SysFolder();
            v_objFolder.Deleted = true;
            v_objFolder.Name = "Raw Files";
            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "\\" + v_objFolder.Name;
            v_objFolder.FolderType = SysFolderType.NormalFolder;
            v_objFolder.FolderID = new FolderID(ReaderID,
                _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), ((long)DirectoryTypes.RawFilesFolder).ToString());
            v_objFolder.FolderID.FolderNodeNumber = (int)DirectoryTypes.RawFilesFolder;
            v_objFolder.ParentFolderID = RootFolderNodeNumberInFAT32FormattedScan;
            RaiseFolderFoundEventFormattedScan(v_objFolder);
            // Set while the caller holds objectRawFileFolderLock, so only one worker creates this
            // folder.
            m_boolIsRawFilesNodeCreated = true;
            return flag;
        }

        /// <summary>
        /// Creates Extension-Folder as sub-folder under Raw-Files-Directory.
        /// </summary>
        /// <param name="f_intFileTypeID">FileType-ID of the file whose extension Folder is being created.</param>
        /// <param name="p_strFileName">FileName of the file whose extension Folder is being created.</param>
        /// <returns>true ==> if Folder is created successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateExtensionFolder(int f_intFileTypeID, string p_strFileName)
        {
            bool flag = false;
            try
            {
                SysFolder v_objFolder = new SysFolder();
                v_objFolder.Deleted = true;
                // The folder name is the text after the last dot, upper-cased, so "IMG_01.jpg"
                // gives "JPG". A name without a dot makes LastIndexOf return -1, so the whole name
                // is used.
                v_objFolder.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "\\" + v_objFolder.Name;
                v_objFolder.FolderType = SysFolderType.NormalFolder;
                v_objFolder.FolderID = new FolderID(ReaderID,
                    _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(f_intFileTypeID).ToString());
                // The node number comes from RawDataReader.InverseID of the type id.
                // AssignParentFolderToFile uses the same call, so all files of one type land in
                // the same folder.
                v_objFolder.FolderID.FolderNodeNumber = RawDataReader.InverseID(f_intFileTypeID);
                v_objFolder.ParentFolderID = (int)DirectoryTypes.RawFilesFolder;
                RaiseFolderFoundEventFormattedScan(v_objFolder);
                flag = true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and false is returned, so the caller does not attach the
                // file.
                LoggerInstance.Error(ex);
            }
            return flag;
        }

        /// <summary>
        /// Assings Parent-Folder to a Raw-File.
        /// </summary>
        /// <param name="p_intFileTypeID">FileType-ID of the file.</param>
        /// <param name="f_objFileFromRaw">Raw-File whose Parent is being assinged.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssignParentFolderToFile(int p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            long v_longNodeNumberOfExtensionFolder = -1;
            v_longNodeNumberOfExtensionFolder = RawDataReader.InverseID(p_intFileTypeID);
            f_objFileFromRaw.Deleted = true;
            f_objFileFromRaw.FileID = new FileID();
            // Every raw file takes a node number from the shared counter and is marked deleted,
            // because it was rebuilt from raw clusters.
            f_objFileFromRaw.FileID.FileNodeNumber = _nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(ReaderID,
                _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), v_longNodeNumberOfExtensionFolder.ToString());
            _nodeIterator++;

            if (IsShown(f_objFileFromRaw))
                RaiseFileFoundEventFormattedScan(f_objFileFromRaw);
        }

        /// <summary>
        /// Raises an event to FileSystemReader instance stating that a new folder is created.
        /// </summary>
        /// <param name="folder">FileSystemItems.SysFolder which needs to be added to FileSystem.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFolderFoundEventFormattedScan(SysFolder folder)
        {
            bool flag = false;
            bool flagForPendingNode = false;
            bool flagForDuplicateNode = false;
            if (folder != null)
            {
                if (_allFolders == null)
                    _allFolders = new Dictionary<long, Dictionary<long, object>>();

                // Acceptance works as in RaiseFolderFoundEvent, except that the root is recognised
                // by its disk offset in _rootDirectoryOffsetFormattedScan.
                if (!(folder.FolderID.FolderNodeNumber != _rootDirectoryOffsetFormattedScan
                    && folder.ParentFolderID != _rootDirectoryOffsetFormattedScan)
                    || _allFolders.ContainsKey(folder.ParentFolderID))
                {
                    // AddFolderFormattedScan returns false when the folder's path is already
                    // registered. The folder is then dropped: no event is raised and no CSV row is
                    // written.
                    if (!AddFolderFormattedScan(folder, ref _allFolders))
                        return;

                    if (eFolderFoundEvent != null)
                        eFolderFoundEvent(folder);

                    flag = true;
                }
                else
                {
                    if (_allPendingFolders == null)
                        _allPendingFolders = new Dictionary<long, SysFolder>();

                    flagForPendingNode = true;
                    if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    }
                    else
                        flagForPendingNode = true;


                    if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (_allDuplicateFolders == null)
                            _allDuplicateFolders = new Dictionary<long, SysFolder>();

                        _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        flagForDuplicateNode = true;
                    }


                }

                if (ConfigurationSettings.IsCSVReportGeneratedForFAT32)
                {

                    if (flag)
                    {
                        _csvWriter[(int)CSVFiles.AllFolders].AddRow(folder);
                    }

                    if (flagForDuplicateNode)
                    {
                        _csvWriter[(int)CSVFiles.DuplicateFolders].AddRow(folder);

                    }

                    if (flagForPendingNode)
                    {
                        _csvWriter[(int)CSVFiles.PendingFolders].AddRow(folder);
                    }

                }
            }
        }

        /// <summary>
        /// Raises an event to FileSystemReader instance stating that a new file is created.
        /// </summary>
        /// <param name="file">FileSystemItems.SysFile which needs to be added to FileSystem.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFileFoundEventFormattedScan(SysFile file)
        {
            bool flag = false;
            bool flagForPendingNode = false;
            bool flagForDuplicateNode = false;
            if (file != null)
            {
                if (_allFiles == null)
                    _allFiles = new HashSet<long>();

                // Files directly under the offset-keyed root, or under a registered folder, are
                // accepted; the rest are parked as pending.
                if (file.FileID.ParentFolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan
                    || _allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    // A file whose full path is already registered is dropped without an event or
                    // CSV row.
                    if (!AddFileFormattedScan(file, ref _allFiles))
                        return;

                    flag = true;

                    if (eFileFoundEvent != null)
                    {
                        eFileFoundEvent(file);
                    }
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<long, SysFile>();

                    flagForPendingNode = true;

                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<long, SysFile>();

                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        flagForDuplicateNode = true;
                    }
                }
                
                if (ConfigurationSettings.IsCSVReportGeneratedForFAT32)
                {
                    if (flag)
                    {
                        _csvWriter[(int)CSVFiles.AllFiles].AddRow(file);
                    }

                    if (flagForDuplicateNode)
                    {
                        _csvWriter[(int)CSVFiles.DuplicateFiles].AddRow(file);

                    }

                    if (flagForPendingNode)
                    {
                        _csvWriter[(int)CSVFiles.PendingFiles].AddRow(file);
                    }

                }
            }
        }

        /// <summary>
        /// Reads path for the file or folder passed.
        /// </summary>
        /// <param name="node">FileSystemItems.SysFile or FileSystemItems.SysFolder.</param>
        /// <returns>true ==> Path is read successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPathFormattedScan(object node)
        {
            // Builds paths exactly as ReadPath does, except that the root is found by
            // _rootDirectoryOffsetFormattedScan instead of the PartitionFolder value.
            bool flag = false;
            if (node is SysFolder)
            {
                SysFolder v_objFolder = node as SysFolder;
                if (v_objFolder.PathSequence == null)
                    v_objFolder.PathSequence = new Dictionary<long, string>();

                if (v_objFolder.ParentFolderID == _rootDirectoryOffsetFormattedScan)
                {
                    if (v_objFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                    {
                        v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)";
                    }
                    else
                    {
                        v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + "\\" + v_objFolder.Name;
                    }
                    v_objFolder.PathSequence.Add(v_objFolder.FolderID.FolderNodeNumber, v_objFolder.Name);

                    if (_allFolders.ContainsKey(v_objFolder.ParentFolderID))
                    {
                        v_objFolder.PathSequence.Add(v_objFolder.ParentFolderID, (_allFolders[v_objFolder.ParentFolderID][v_objFolder.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    flag = true;
                    string v_strPath = "";
                    // An unknown parent sends the walk through the orphan folder, which
                    // CreateOrphanFolder(long) registered before any entry was read.
                    SysFolder v_objCurrentFolder = _allFolders[(int)DirectoryTypes.OrphanFolder][(int)DirectoryTypes.OrphanFolder] as SysFolder;
                    if (_allFolders.ContainsKey(v_objFolder.ParentFolderID))
                        v_objCurrentFolder = _allFolders[v_objFolder.ParentFolderID][v_objFolder.ParentFolderID] as SysFolder;

                    v_objFolder.PathSequence.Add(v_objFolder.FolderID.FolderNodeNumber, v_objFolder.Name);

                    while (flag)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }

                        if (v_objCurrentFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        {
                            v_objFolder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + v_strPath + "\\" + v_objFolder.Name;
                            v_objFolder.PathSequence.Add(v_objCurrentFolder.FolderID.FolderNodeNumber, v_objCurrentFolder.Name);
                            break;
                        }
                        else
                        {
                            v_strPath = "\\" + v_objCurrentFolder.Name + v_strPath;
                            v_objFolder.PathSequence.Add(v_objCurrentFolder.FolderID.FolderNodeNumber, v_objCurrentFolder.Name);
                            if (_allFolders.ContainsKey(v_objCurrentFolder.ParentFolderID))
                                v_objCurrentFolder = _allFolders[v_objCurrentFolder.ParentFolderID][v_objCurrentFolder.ParentFolderID] as SysFolder;
                            else
                            {
                                // Same splice as ReadPath: the broken ancestor's stored path plus
                                // the rest of v_strPath after its own "\Name" segment.
                                v_objFolder.FolderPath = v_objCurrentFolder.FolderPath + v_strPath.Substring(v_objCurrentFolder.Name.Length + 1) + "\\" + v_objFolder.Name;
                                v_objFolder.PathSequence.Add(v_objCurrentFolder.FolderID.FolderNodeNumber, v_objCurrentFolder.Name);
                                break;
                            }
                        }
                    }

                    flag = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile v_objFile = node as SysFile;
                SysFolder v_objParentFolder = _allFolders[(int)DirectoryTypes.OrphanFolder][(int)DirectoryTypes.OrphanFolder] as SysFolder;
                if (_allFolders.ContainsKey(v_objFile.FileID.ParentFolderID.FolderNodeNumber))
                {
                    v_objParentFolder = _allFolders[v_objFile.FileID.ParentFolderID.FolderNodeNumber][v_objFile.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }

                // Files start one level higher, at the parent's parent, because the parent's name
                // is appended in each path form below.
                if (v_objParentFolder.ParentFolderID == _rootDirectoryOffsetFormattedScan)
                {
                    if (v_objParentFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                    {
                        v_objFile.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + "\\" + v_objFile.Name;
                    }
                    else
                    {
                        v_objFile.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + "\\" + v_objParentFolder.Name + "\\" + v_objFile.Name;
                    }
                }
                else
                {
                    flag = true;
                    string v_strPath = "";
                    SysFolder v_objCurrentFolder = _allFolders[(int)DirectoryTypes.OrphanFolder][(int)DirectoryTypes.OrphanFolder] as SysFolder;
                    if (_allFolders.ContainsKey(v_objParentFolder.ParentFolderID))
                        v_objCurrentFolder = _allFolders[v_objParentFolder.ParentFolderID][v_objParentFolder.ParentFolderID] as SysFolder;

                    while (flag)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }

                        if (v_objCurrentFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        {
                            v_objFile.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + "\\" + "Partition(FAT32)" + v_strPath + "\\" + v_objParentFolder.Name + "\\" + v_objFile.Name;
                            break;
                        }
                        else
                        {
                            v_strPath = "\\" + v_objCurrentFolder.Name + v_strPath;
                            if (_allFolders.ContainsKey(v_objCurrentFolder.ParentFolderID))
                                v_objCurrentFolder = _allFolders[v_objCurrentFolder.ParentFolderID][v_objCurrentFolder.ParentFolderID] as SysFolder;
                            else
                            {
                                v_objFile.FolderPath = v_objCurrentFolder.FolderPath + v_strPath.Substring(v_objCurrentFolder.Name.Length + 1) + "\\" + v_objParentFolder.Name + "\\" + v_objFile.Name;
                                break;
                            }
                        }
                    }

                    flag = true;
                }

                if (v_objFile.FilePath == null)
                    v_objFile.FilePath = new List<string>();

                v_objFile.FilePath.Add(v_objFile.FolderPath);
            }

            return flag;
        }

        /// <summary>
        /// Adds a folder based on Folder-Name and Node-Number.
        /// Once a folder is added then read's the complete path.
        /// </summary>
        /// <param name="folder">Current Folder.</param>
        /// <param name="allFolders">Place to which this folder is added.</param>
        /// <returns>true ==> if successfully added the folder; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolderFormattedScan(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool flag = false;
            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();
                if (folder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                    folder.Name = "Partition(FAT32)";
                // The path must exist before the duplicate check below, which compares full paths.
                ReadPathFormattedScan(folder);

                // Drops the folder when its built path equals any registered file or folder path;
                // the check is a linear pass over the list.
                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (string item in RegisteredPath)
                    {
                        if (string.Equals(item, folder.FolderPath))
                            return false;
                    }
                }
                // Offset keys can collide, for example two entries pointing at the same first
                // cluster. The later folder then gets a fresh number from _nodeIterator, through
                // the FolderID taken from the folder, until its key is free.
                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    FolderID v_objFolderID = folder.FolderID;
                    v_objFolderID.FolderNodeNumber = _nodeIterator++;
                }

                if (!_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    _allFolders.Add(folder.FolderID.FolderNodeNumber, null);
                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();
                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                // Registered only after the folder is stored, so a later item with the same path
                // is dropped.
                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(folder.FolderPath);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Creates a FolderMap. This will be used later on to read the path of each folder.
        /// </summary>
        /// <param name="currentFolder">Current Folder to be mapped.</param>
        /// <param name="clusterNumber">Current Folder Cluster Number.</param>
        /// <returns>true ==> Successfully Folder is mapped with Cluster-Chain; false otherwise.</returns>
        /// <remarks>Cluster Chain will be used to read files or folders under current folder.</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolderToPendingStateFormattedScan(SysFolder currentFolder, uint clusterNumber)
        {
            bool flag = true;
            if (_allPendingFolders == null)
                _allPendingFolders = new Dictionary<long, SysFolder>();
            // Existing keys are kept, so a folder queued twice keeps its first cluster and is not
            // queued again.
            if (!_allPendingFolders.ContainsKey(currentFolder.FolderID.FolderNodeNumber))
                _allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);

            if (_allPendingFolderClusters == null)
                _allPendingFolderClusters = new Dictionary<long, uint>();

            if (!_allPendingFolderClusters.ContainsKey(currentFolder.FolderID.FolderNodeNumber))
                _allPendingFolderClusters.Add(currentFolder.FolderID.FolderNodeNumber, clusterNumber);
            return flag;
        }

        /// <summary>
        /// Adds a file based on the File-Name and Node-Number.
        /// </summary>
        /// <param name="file">Current File to be added.</param>
        /// <param name="allFiles">Place to which the file's is added.</param>
        /// <returns>true ==> if successully added; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFileFormattedScan(SysFile file, ref HashSet<long> allFiles)
        {
            bool flag = false;
            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                ReadPathFormattedScan(file);

                // Files are compared against the same path list. A second "a.txt" in the same
                // folder, such as a deleted entry next to a live one, is dropped.
                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (string item in RegisteredPath)
                    {
                        if (string.Equals(item, file.FolderPath))
                            return false;
                    }
                }
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID v_objFileID = file.FileID;
                    v_objFileID.FileNodeNumber = _nodeIterator++;
                }

                // A parent without an inner map gets one, so the file can be stored under an
                // offset key that no folder was raised for.
                if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);
                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();

                _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);

                _allFiles.Add(file.FileID.FileNodeNumber);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(file.FolderPath);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Reads Root Directory entries of a FAT32 drive.
        /// </summary>
        /// <returns>true ==> if Root Directory entries are read successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadRootDirectoryFormattedScan()
        {
            bool flag = false;
            long v_lngRootDirectoryOffset;

            flag = GetRootDirectoryDiskOffset(out v_lngRootDirectoryOffset);

            if (flag)
            {
                byte[] v_btBuffer = null;
                flag = _sysStorageReaderInstance.Read(out v_btBuffer,
                    v_lngRootDirectoryOffset, (int)_currentPartitionInfo.BytesPerCluster);

                // Records the root's first cluster so the sweep skips it; further root clusters
                // are recorded as ReadAllEntriesFormattedScan follows the chain.
                if (_allProcessedDiskOffsets == null)
                    _allProcessedDiskOffsets = new HashSet<long>();

                if (!_allProcessedDiskOffsets.Contains(v_lngRootDirectoryOffset))
                    _allProcessedDiskOffsets.Add(v_lngRootDirectoryOffset);

                // Must be set before CreateRootFolder, because RaiseFolderFoundEventFormattedScan
                // and ReadPathFormattedScan recognise the root by this value.
                _rootDirectoryOffsetFormattedScan = v_lngRootDirectoryOffset;

                flag = CreateRootFolder(v_lngRootDirectoryOffset);

                if (flag)
                {
                    flag = CreateOrphanFolder(v_lngRootDirectoryOffset);

                    if (flag)
                    {
                        // The parent node number is the root's disk offset, and cluster 2 starts
                        // the root's chain.
                        flag = ReadAllEntriesFormattedScan(ref v_btBuffer, v_lngRootDirectoryOffset, 0x2, false, false, false);
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Processes Pending folder's recursively. This will read all folders which are in pending state.
        /// </summary>
        /// <param name="pendingFolders">Folders in Pending state.</param>
        /// <param name="pendingFoldersCluster">Folder's which are in Pending state.</param>
        /// <returns>true ==> if all Pending folders are processed successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessPendingFoldersFormattedScan(Dictionary<long, SysFolder> pendingFolders, Dictionary<long, uint> pendingFoldersCluster)
        {
            bool flag = true;
            long v_lngNodeNumber = -1;
            uint v_uiClusterNumber = 0;
            int iterator = 1;
            int totalIterations = 1;
            SysFolder v_objFolder = null;

            // The total is computed but no progress is reported from this loop.
            if (pendingFolders != null && pendingFolders.Count > 0)
                totalIterations = pendingFolders.Count + 1;

            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (_isStopScan)
                {
                    break;
                }

                iterator++;
                // Takes the first key in enumeration order. New subfolders are appended by
                // ReadAllEntriesFormattedScan, so the loop runs until the map is empty or the scan
                // is stopped.
                v_lngNodeNumber = pendingFolders.Keys.ElementAt(0);
                if (pendingFolders.ContainsKey(v_lngNodeNumber))
                {
                    v_objFolder = pendingFolders[v_lngNodeNumber];
                    flag = pendingFolders.Remove(v_objFolder.FolderID.FolderNodeNumber);
                }

                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0)
                {
                    if (pendingFoldersCluster.ContainsKey(v_lngNodeNumber))
                    {
                        v_uiClusterNumber = pendingFoldersCluster[v_lngNodeNumber];
                        flag = pendingFoldersCluster.Remove(v_lngNodeNumber);
                    }
                }

                if (!IsClusterChainEnd(v_uiClusterNumber))
                {
                    if (_allProcessedFolderNumbers == null)
                    {
                        _allProcessedFolderNumbers = new List<long>(); ;
                    }
                    // Node numbers here are disk offsets, so a directory reached twice through the
                    // same first cluster is read once.
                    if (!_allProcessedFolderNumbers.Contains(v_lngNodeNumber))
                    {
                        long v_lngCurrentDiskOffset = -1;
                        _allProcessedFolderNumbers.Add(v_lngNodeNumber);
                        flag = GetDiskOffsetFrom(v_uiClusterNumber, out v_lngCurrentDiskOffset);
                        if (flag)
                        {
                            byte[] v_btBuffer = null;
                            flag = _sysStorageReaderInstance.Read(out v_btBuffer, v_lngCurrentDiskOffset, (int)_currentPartitionInfo.BytesPerCluster);

                            if (_allProcessedDiskOffsets == null)
                                _allProcessedDiskOffsets = new HashSet<long>();

                            // The directory's first cluster is recorded whether or not the read
                            // succeeded, so the sweep will not treat it as an orphaned directory.
                            if (!_allProcessedDiskOffsets.Contains(v_lngCurrentDiskOffset))
                                _allProcessedDiskOffsets.Add(v_lngCurrentDiskOffset);

                            if (flag)
                            {
                                // Children inherit the folder's deleted state. isOtherCluster
                                // false makes the reader require dot entries.
                                flag = ReadAllEntriesFormattedScan(ref v_btBuffer, v_lngNodeNumber, v_uiClusterNumber, v_objFolder.Deleted, false, false);
                            }
                        }
                    }
                }
            }

            if (pendingFoldersCluster != null)
                pendingFoldersCluster.Clear();

            return flag;
        }

        /// <summary>
        /// Parses entries as ReadAllEntries does, with three differences: the root is recognised by
        /// its disk offset, an exception from one entry skips only that entry, and every followed
        /// cluster is recorded in _allProcessedDiskOffsets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadAllEntriesFormattedScan(ref byte[] buffer, long parentNodeNumber, uint currentClusterNumber,
            bool isDeleted, bool isOtherCluster, bool isLongName)
        {
            bool flag = true;
            if (buffer != null && buffer.Length != 0)
            {
                int index = 0;
                string v_strName = string.Empty;
                if (isLongName)
                {
                    v_strName = _partialName;
                }
                else
                    _partialName = string.Empty;

                while (!((index + 32) > buffer.Length))
                {
                    if (_isStopScan)
                    {
                        break;
                    }
                    // The root is exempt from the dot-entry check because its node number equals
                    // _rootDirectoryOffsetFormattedScan; a sweep-found cluster passes as its first
                    // bytes are dot entries.
                    if ((!isOtherCluster
                        && index == 0x0
                        && parentNodeNumber != _rootDirectoryOffsetFormattedScan
                        && buffer[index] != 0x2E
                        && buffer[index + 32] != 0x2E
                        && buffer[index + 32 + 1] != 0x2E))
                    {
                        flag = false;
                        return flag;
                    }

                    if (buffer[index] == 0x2E && buffer[index + 32] == 0x2E
                        && buffer[index + 32 + 1] == 0x2E)
                    {
                        index += (2 * 32);
                    }
                    else
                    {
                        /** 
                        * Refer to the FAT specification:
                        * http://teaching.csse.uwa.edu.au/units/CITS3002/projects/fat/fatspecification.html
                        * Offset(11) of Every Directory Entry shows its Attributes.
                        */
                        index += 11;

                        /** 
                        * Refer to the FAT specification:
                        * http://teaching.csse.uwa.edu.au/units/CITS3002/projects/fat/fatspecification.html
                        * 0x00 ==> Represents an Entry was deleted or is an Unused.
                        * 0x10 ==> Represents an Entry is a Sub-Directory.
                        * 0x20 ==> Represents an Entry is a File.
                        * 0x08 ==> Represents an Entry is a Volume Label.
                        * 0x0F ==> Represents Long File Name Entry Attribute.
                        */
                        if (buffer[index - 11] == 0)
                        {
                            break;
                        }

                        if (buffer[index] == 0x08)
                        {
                            index -= 11;
                            index += 32;
                        }

                        else if ((buffer[index] & 0x0F) == 0x0F)
                        {
                            index -= 11;
                            string name1 = "";
                            if (v_strName == null)
                                v_strName = "";
                            byte[] v_name1 = new byte[10];
                            Array.Copy(buffer, index + 1, v_name1, 0, 10);
                            Replace(ref v_name1, 0xFF, 0x00);
                            name1 += Encoding.Unicode.GetString(v_name1);
                            v_name1 = null;
                            v_name1 = new byte[12];
                            Array.Copy(buffer, index + 14, v_name1, 0, 12);
                            Replace(ref v_name1, 0xFF, 0x00);
                            name1 += Encoding.Unicode.GetString(v_name1);
                            v_name1 = null;
                            v_name1 = new byte[4];
                            Array.Copy(buffer, index + 28, v_name1, 0, 4);
                            Replace(ref v_name1, 0xFF, 0x00);
                            name1 += Encoding.Unicode.GetString(v_name1);

                            // Once the name is concatenated from 3 character blocks, there are
                            // some extra characters. We need to strip them out.
                            name1 = name1.Replace("\0", string.Empty);

                            v_name1 = null;
                            v_strName = name1 + v_strName;
                            _partialName = v_strName;
                            // Read Extended Entry fully
                            index += 32;
                            isLongName = true;
                        }
                        else if ((buffer[index] & 0x10) == 0x10)
                        {
                            try
                            {
                                // A directory entry that throws, for example because of an invalid
                                // timestamp rethrown after its failed-items row, is skipped, and
                                // the index still moves 32 bytes on.
                                flag = ReadDirectoryFromFATEntryFormattedScan(index, parentNodeNumber,
                                    buffer, isLongName, v_strName, isDeleted);
                                isLongName = false;
                                v_strName = null;

                                index -= 11;
                                index += 32;
                            }
                            catch (Exception)
                            {
                                isLongName = false;
                                v_strName = null;
                                index -= 11;
                                index += 32;
                            }
                        }
                        else
                        {
                            try
                            {
                                // A file entry that throws is skipped the same way, and the
                                // listing continues with the next entry.
                                flag = ReadFileFromFATEntryFormattedScan(index, parentNodeNumber,
                                    buffer, isLongName, v_strName, isDeleted);
                            }
                            catch (Exception)
                            {
                            }
                            isLongName = false;
                            v_strName = null;

                            index -= 11;
                            index += 32;
                        }

                    }
                }

                if (!(index < buffer.Length))
                {
                    uint nextClusterNumber = EndOfClusterChain4;
                    flag = ReadNextClusterFromFAT(currentClusterNumber, out nextClusterNumber);

                    if (!IsClusterChainEnd(nextClusterNumber))
                    {
                        long nextClusterOffset = -1;
                        flag = GetDiskOffsetFrom(nextClusterNumber, out nextClusterOffset);
                        if (flag)
                        {
                            flag = _sysStorageReaderInstance.Read(out buffer, nextClusterOffset, (int)_currentPartitionInfo.BytesPerCluster);

                            // Each continuation cluster is recorded so the sweep does not read it
                            // again.
                            if (_allProcessedDiskOffsets == null)
                                _allProcessedDiskOffsets = new HashSet<long>();

                            if (!_allProcessedDiskOffsets.Contains(nextClusterOffset))
                                _allProcessedDiskOffsets.Add(nextClusterOffset);

                            // Carries the long-name state into the next cluster of the chain.
                            if (flag)
                                ReadAllEntriesFormattedScan(ref buffer, parentNodeNumber, nextClusterNumber, isDeleted, true, isLongName);
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Reads Enrty in the FAT Cluster to retrieve a file.
        /// </summary>
        /// <param name="startIndex">Current Start index of a file entry is available.</param>
        /// <param name="parentNodeNumber">Parent folder under which file resides.</param>
        /// <param name="buffer">Fat Cluster.</param>
        /// <param name="isLongName">true if a long file name was read for this entry.</param>
        /// <param name="name"></param>
        /// <param name="isDeleted"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadFileFromFATEntryFormattedScan(int startIndex, long parentNodeNumber,
            byte[] buffer, bool isLongName, string name, bool isDeleted)
        {
            bool flag = true;
            startIndex = startIndex - 11;
            // Deleted file, first byte is 0xE5
            SysFile v_objFile = new SysFile();

            if (0xE5 == buffer[startIndex])
                v_objFile.Deleted = true;
            else
                v_objFile.Deleted = isDeleted;

            v_objFile.FileID = new FileID();
            v_objFile.FileID.FileNodeNumber = _nodeIterator;
            v_objFile.FileID.ParentFolderID = new FolderID(ReaderID,
                _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), parentNodeNumber.ToString());
            _nodeIterator++;

            if (isLongName)
                v_objFile.Name = name.Trim();

            v_objFile.ShortName = Encoding.ASCII.GetString(buffer, startIndex, 8).Trim() + "."
                + Encoding.ASCII.GetString(buffer, startIndex + 8, 3).Trim();

            ValidateName(v_objFile);

            v_objFile.Attributes = buffer[startIndex + 11];
            ushort v_usTime = BitConverter.ToUInt16(buffer, startIndex + 14);
            ushort v_usDate = BitConverter.ToUInt16(buffer, startIndex + 16);

            try
            {
                v_objFile.Created = new DateTime(((v_usDate >> 9) + 1980), ((v_usDate & 0x1E0) >> 5), (v_usDate & 0x1F),
                    (v_usTime >> 11), ((v_usTime & 0x7E0) >> 5), (v_usTime & 0x1F) * 2);
                ushort v_adt_dt = BitConverter.ToUInt16(buffer, startIndex + 18);
                v_objFile.LastAccess = new DateTime(((v_adt_dt >> 9) + 1980), ((v_adt_dt & 0x1E0) >> 5), (v_adt_dt & 0x1F), 0, 0, 0);
                ushort wt_tm = BitConverter.ToUInt16(buffer, startIndex + 22);
                ushort wt_dt = BitConverter.ToUInt16(buffer, startIndex + 24);
                v_objFile.Modified = new DateTime(((wt_dt >> 9) + 1980), ((wt_dt & 0x1E0) >> 5), (wt_dt & 0x1F),
                    (wt_tm >> 11), ((wt_tm & 0x7E0) >> 5), (wt_tm & 0x1F) * 2);
            }
            catch (Exception ex)
            {
                // A bad timestamp writes a failed-items row when error reports are enabled, then
                // rethrows; ReadAllEntriesFormattedScan catches it, and the file is not raised.
                if (ConfigurationSettings.IsErrorReportsGenerated)
                {
                    _csvWriter[(int)CSVFiles.FailedItems].AddRow(v_objFile, ex.Message);
                }
                throw;
            }

            uint v_uiStartClusterNumer = (((uint)(BitConverter.ToUInt16(buffer, startIndex + 20))) << 16);
            v_uiStartClusterNumer += BitConverter.ToUInt16(buffer, startIndex + 26);

            v_objFile.ReaderStream = v_uiStartClusterNumer;
            v_objFile.ActualSize = v_objFile.SizeOnDisk = BitConverter.ToUInt32(buffer, startIndex + 28);
            v_objFile.IsDataResident = false;
            List<DataRunAttribute> list;
            flag = ConvertFAT32FileClustersChainToDataRuns(v_objFile, out list);
            // Only the first run of each file is recorded, because the loop breaks after its first
            // item; the list stores each offset once.
            if (list != null && list.Count > 0)
            {
                foreach (DataRunAttribute item in list)
                {
                    if (m_VHDInternalData == null)
                        m_VHDInternalData = new List<long>();

                    if (!m_VHDInternalData.Contains(item.VCNOffset))
                        m_VHDInternalData.Add(item.VCNOffset);

                    break;
                }

            }
            v_objFile.VMReaderStream = list;
            // Counts every file entry that got this far, before the path check may drop it.
            FileCount++;
            if (IsShown(v_objFile))
                RaiseFileFoundEventFormattedScan(v_objFile);

            return flag;
        }

        /// <summary>
        /// Reads Untouched directory entry's from the FAT clusters.
        /// </summary>
        /// <param name="startIndex">Start index of a file entry is available.</param>
        /// <param name="parentNodeNumber">Parent folder under which file resides.</param>
        /// <param name="buffer">FAT Cluster.</param>
        /// <param name="isLongName"></param>
        /// <param name="name"></param>
        /// <param name="isDeleted"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadDirectoryFromFATEntryFormattedScan(int startIndex, long parentNodeNumber,
            byte[] buffer, bool isLongName, string name, bool isDeleted)
        {
            bool flag = true;

            startIndex = startIndex - 11;
            // Deleted file, first byte is 0xE5
            SysFolder v_objFolder = new SysFolder();
            if (0xE5 == buffer[startIndex])
                v_objFolder.Deleted = true;
            else
                v_objFolder.Deleted = isDeleted;
            // The number assigned below comes from the shared counter, but it is replaced by the
            // first cluster's disk offset once that is known.
            v_objFolder.ParentFolderID = parentNodeNumber;
            v_objFolder.FolderID = new FolderID(ReaderID,
                _currentPartitionInfo.Offset.ToString(), _nodeIterator.ToString());
            v_objFolder.FolderID.FolderNodeNumber = _nodeIterator;
            v_objFolder.FolderID.PartitionID = _currentPartitionInfo.PartitionID;
            _nodeIterator++;

            if (isLongName)
                v_objFolder.Name = name;

            v_objFolder.ShortName = Encoding.ASCII.GetString(buffer, startIndex, 11).Trim();

            ValidateName(v_objFolder);

            v_objFolder.Attributes = buffer[startIndex + 11];
            ushort v_usTime = BitConverter.ToUInt16(buffer, startIndex + 14);
            ushort v_usDate = BitConverter.ToUInt16(buffer, startIndex + 16);
            try
            {
                v_objFolder.Created = new DateTime(((v_usDate >> 9) + 1980), ((v_usDate & 0x1E0) >> 5), (v_usDate & 0x1F),
                    (v_usTime >> 11), ((v_usTime & 0x7E0) >> 5), (v_usTime & 0x1F) * 2);
                ushort v_adt_dt = BitConverter.ToUInt16(buffer, startIndex + 18);
                v_objFolder.LastAccess = new DateTime(((v_adt_dt >> 9) + 1980), ((v_adt_dt & 0x1E0) >> 5), (v_adt_dt & 0x1F), 0, 0, 0);
                ushort wt_tm = BitConverter.ToUInt16(buffer, startIndex + 22);
                ushort wt_dt = BitConverter.ToUInt16(buffer, startIndex + 24);
                v_objFolder.Modified = new DateTime(((wt_dt >> 9) + 1980), ((wt_dt & 0x1E0) >> 5), (wt_dt & 0x1F),
                    (wt_tm >> 11), ((wt_tm & 0x7E0) >> 5), (wt_tm & 0x1F) * 2);
            }
            catch (Exception ex)
            {
                if (ConfigurationSettings.IsErrorReportsGenerated)
                {
                    _csvWriter[(int)CSVFiles.FailedItems].AddRow(v_objFolder, ex.Message);
                }
                // As for files, the failed-items row is written when enabled, and the exception
                // reaches ReadAllEntriesFormattedScan, which skips the entry.
                throw;
            }

            uint v_uiStartClusterNumer = (((uint)(BitConverter.ToUInt16(buffer, startIndex + 20))) << 16);
            v_uiStartClusterNumer += BitConverter.ToUInt16(buffer, startIndex + 26);

            long v_diskOffset = -1;
            // The folder is keyed by the disk offset of its first cluster. With 4096-byte
            // clusters, cluster 5 lies 3 × 4096 = 12,288 bytes after the start of the data region.
            flag = GetDiskOffsetFrom(v_uiStartClusterNumer, out v_diskOffset);
            v_objFolder.FolderID.FolderNodeNumber = v_diskOffset;

            if (!string.IsNullOrEmpty(v_objFolder.Name))
            {
                if (string.Equals(v_objFolder.Name, "$RECYCLEBIN", StringComparison.InvariantCultureIgnoreCase))
                {
                    v_objFolder.Name = "$RECYCLE.BIN";
                }
            }
            if (IsShown(v_objFolder))
            {
                // Counts each folder raised, including those that
                // RaiseFolderFoundEventFormattedScan then drops for a repeated path.
                FolderCount++;
                RaiseFolderFoundEventFormattedScan(v_objFolder);
                // Queued for ProcessPendingFoldersFormattedScan; a folder already queued is not
                // added twice.
                AddFolderToPendingStateFormattedScan(v_objFolder, v_uiStartClusterNumer);
            }
            return flag;
        }

        /// <summary>
        /// Visits each offset(Each Offset is nothing but size of Cluster) of Volume and if a directory entry or Raw-File or NTFS-Entry is found then retrieves it.
        /// </summary>
        /// <returns>true ==> If a directory entry or Raw-File or NTFS-Entry is retrieved successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TraverseRemainingBlock_Improved()
        {
            // Sweeps the data region in 32 MiB reads and tests each cluster-sized slice. It looks
            // for NTFS record signatures, for clusters that begin with dot entries (read as
            // orphaned directories) and for file-type signatures, whose offsets are kept for later
            // rebuilding.
            long currentDiskOffset;
            bool f_isDone = false;
            long v_longGenericDirNodeNumber = 0;
            int index = 0;
            int v_intFileType = 0;
            f_isDone = GetRootDirectoryDiskOffset(out currentDiskOffset);

            // Starts at the root directory offset, the first data cluster, so the slices line up
            // with clusters as long as the cluster size divides 32 MiB.
            long startOffset = currentDiskOffset;
            // The sweep ends one sector before the partition's end, measured from the absolute
            // partition offset.
            long TotalPartitionSpace = _currentPartitionInfo.Offset + _currentPartitionInfo.TotalSpace - _currentPartitionInfo.BytesPerSectors;
            
            int percent = 0;
            if (eUpdatePercent != null)
                eUpdatePercent(percent);

            // Only whole 32 MiB (33,554,432-byte) chunks are read here. With 100 MiB between start
            // and end, three chunks are read and the last 4 MiB go to ReadLastChunk.
            while (startOffset + 33554432 <= TotalPartitionSpace)
            {
                if (_isStopScan)
                {
                    break;
                }
                byte[] GeneralBuffer = null;
                try
                {
                    f_isDone = _sysStorageReaderInstance.Read(out GeneralBuffer, startOffset, 33554432);
                    index = 0;
                }
                catch (Exception ex)
                {
                    // A chunk that cannot be read is skipped whole, and the sweep continues 32 MiB
                    // further on.
                    LoggerInstance.Error(ex);
                    startOffset += 33554432;
                    continue;
                }

                while (index + _currentPartitionInfo.BytesPerCluster <= GeneralBuffer.Length)
                {
                    if (_isStopScan)
                    {
                        break;
                    }

                    v_intFileType = -1;

                    // Each slice is copied, because the readers below take the buffer by ref and
                    // may replace it.
                    byte[] v_TempBuffer = new byte[_currentPartitionInfo.BytesPerCluster];
                    Array.Copy(GeneralBuffer, index, v_TempBuffer, 0, _currentPartitionInfo.BytesPerCluster);

                    // Slices already read, by the tree walk or by an earlier generic directory's
                    // chain, are skipped. Others are marked before they are examined.
                    if (!_allProcessedDiskOffsets.Contains(startOffset + index))
                    {
                        if (_allProcessedDiskOffsets == null)
                            _allProcessedDiskOffsets = new HashSet<long>();
                        if (!(_allProcessedDiskOffsets.Contains(startOffset + index)))
                            _allProcessedDiskOffsets.Add(startOffset + index);
                        else
                        {
                            break;
                        }

                        // Records any stray NTFS record signatures in this slice; the returned
                        // flag is reassigned on the next line.
                        f_isDone = ExamineClusterForNTFSFiles(ref v_TempBuffer, startOffset + index);

                        // A slice whose first two entries are "." and ".." directories is read as
                        // an orphaned directory cluster and listed under a new DIRn folder.
                        f_isDone = IsDirectoryClusterFound(ref v_TempBuffer);

                        if (f_isDone)
                            f_isDone = CreateGenericDirectory(out v_longGenericDirNodeNumber);

                        if (f_isDone)
                        {
                            // Sweep finds are marked deleted. Their subfolders are queued and
                            // drained at once, and each cluster read along the way is recorded, so
                            // the sweep skips it later.
                            f_isDone = ReadAllEntriesFormattedScan(ref v_TempBuffer, v_longGenericDirNodeNumber, 0x2, true, false, false);
                            if (f_isDone)
                            {
                                f_isDone = ProcessPendingFoldersFormattedScan(_allPendingFolders, _allPendingFolderClusters);
                            }

                            // Both pending maps are cleared after each orphaned directory, so
                            // leftovers do not carry over to the next one.
                            if (_allPendingFolders != null)
                                _allPendingFolders.Clear();

                            if (_allPendingFolders != null)
                                _allPendingFolderClusters.Clear();
                        }
                        else if (FileTypeSignatures.IsRawDataFound(ref v_TempBuffer, out v_intFileType) && RawDataReader.CheckDuplication(startOffset + index))
                        {
                            // A slice that is not a directory is tested for a file-type signature;
                            // only the offset and type id are stored now, and the file is rebuilt
                            // after the sweep.
                            try
                            {
                                if (FileTypeSignatures.IsRawDataFound(ref v_TempBuffer, out v_intFileType) && RawDataReader.CheckDuplication(startOffset + index))
                                {
                                    if (m_longRawFileOffset == null)
                                    {
                                        m_longRawFileOffset = new Dictionary<long, int>();
                                    }

                                    m_longRawFileOffset.Add(startOffset + index, v_intFileType);
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInstance.Error(ex.StackTrace);
                                LoggerInstance.Error(ex.Message);
                                LoggerInstance.Error(ex.InnerException);
                                // On an error the index advances here, because the continue skips
                                // the advance at the end of the loop.
                                index += (int)_currentPartitionInfo.BytesPerCluster;
                                continue;
                            }
                        }
                    }
                    index += (int)_currentPartitionInfo.BytesPerCluster;
                }

                if (eUpdatePercent != null)
                {
                    // The percentage divides the absolute chunk offset by the absolute end offset.
                    percent = (int)(startOffset * 100d / TotalPartitionSpace);
                    if (percent >= 0 && percent <= 100)
                    {
                        eUpdatePercent(percent);
                    }
                }

                // Advances by the length actually returned by the read.
                startOffset += GeneralBuffer.Length;
            }

            // Handles the tail shorter than one chunk; its result becomes the method's result.
            f_isDone = ReadLastChunk(TotalPartitionSpace, startOffset);

            return f_isDone;
        }

        /// <summary>
        /// Splits the recorded raw-signature offsets into contiguous chunks, one per worker thread,
        /// and waits for all workers to finish. Two threads are used for three or fewer offsets and
        /// four otherwise; the last thread takes whatever remains after integer division.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessRawFilesUsingThreads()
        {
            bool f_boolDone = false;
            try
            {
                if (m_longRawFileOffset != null && m_longRawFileOffset?.Count > 0)
                {
                    Dictionary<long, int> f_dictionaryRawFilesThreading = null;
                    List<Thread> f_listThreads = new List<Thread>();

                    LoggerInstance.Error("\nNumber of Raw Files to be Processed is :" + m_longRawFileOffset.Count + "\n");
                    f_dictionaryRawFilesThreading = null;
                    int f_intRawFileHaveToSkip = 0;
                    int f_intMediumOfRawFileOffsets = 0;
                    int f_intNumThreads = 0;

                    if(m_longRawFileOffset.Count <= 3)
                    {
                        f_intNumThreads = 2;
                    }
                    else
                    {
                        f_intNumThreads = 4;
                    }

                    // The base chunk size is the count divided by the thread count, rounded down.
                    f_intMediumOfRawFileOffsets = m_longRawFileOffset.Count / f_intNumThreads;

                    for (int f_intThreadIterator = 0; f_intThreadIterator < f_intNumThreads; f_intThreadIterator++)
                    {
                        LoggerInstance.Error("\nf_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\tf_intMediumOfRawFileOffsets: " + f_intMediumOfRawFileOffsets + "\n");
                        // Skip and Take follow the dictionary's enumeration order, so each thread
                        // gets a contiguous slice of the offsets.
                        f_dictionaryRawFilesThreading = m_longRawFileOffset.Skip(f_intRawFileHaveToSkip).Take(f_intMediumOfRawFileOffsets).ToDictionary(RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Key, RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Value);
                        // A fresh local for each iteration gives every lambda its own chunk; the
                        // outer variable is reassigned on the next pass.
                        Dictionary<long, int> f_dictionaryCurrentChunk = f_dictionaryRawFilesThreading;
                        Thread f_objTherad = new Thread(() => ProcessedRawFileOffsets(f_dictionaryCurrentChunk));

                        f_objTherad.Start();
                        f_listThreads.Add  (f_objTherad);

                        f_intRawFileHaveToSkip = f_intRawFileHaveToSkip + f_intMediumOfRawFileOffsets;

                        // After the second-to-last thread starts, the size becomes the remainder.
                        // For 10 offsets the chunks are 2, 2, 2 and 4; for 3 offsets they are 1
                        // and 2; for 1 offset they are 0 and 1.
                        if(f_intThreadIterator == (f_intNumThreads - 2))  // Last thread takes the remaining files
                        {
                            f_intMediumOfRawFileOffsets = m_longRawFileOffset.Count - (f_intRawFileHaveToSkip);
                            LoggerInstance.Error("\nBefore Last Iteration:" + "\tf_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\tf_intMediumRawFileOffset: " + f_intMediumOfRawFileOffsets + "\tTotal Files: " + m_longRawFileOffset.Count + "\n");

                        }
                    }

                    // Joins every worker, so FormattedScan returns only after all raw files are
                    // raised.
                    foreach (Thread f_objTherad in f_listThreads)
                    {
                        f_objTherad.Join();
                    }

                    f_boolDone = true;
                }
            }

            catch (Exception f_objEx)
            {
                // Errors are logged and the method still reports completion; with no offsets it
                // returns false.
                LoggerInstance.Error(f_objEx.StackTrace);
                LoggerInstance.Error(f_objEx.InnerException);
                LoggerInstance.Error(f_objEx.Message);
                f_boolDone = true;
                return f_boolDone;
            }

            return f_boolDone;
        }


        /// <summary>
        /// Processes Raw-File's found and retrieved so far.
        /// </summary>
        /// <param name="p_longRawFileOffsetAndFileTypeID">Dictionary Contains Raw-File Offsets as Key and FileType-ID's as values.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessedRawFileOffsets(Dictionary<long, int> p_longRawFileOffsetAndFileTypeID)
        {
            SysFile v_objFileFromRaw = null;
            bool f_boolIsRecovered = false;
            int f_intFileTypeId = 0;
            try
            {
                // Each worker iterates its own chunk dictionary, so workers never enumerate the
                // same collection.
                foreach (long v_dictionaryRecoveredFile in p_longRawFileOffsetAndFileTypeID.Keys)
                {
                    if (_isStopScan)
                        return;

                    if (p_longRawFileOffsetAndFileTypeID.ContainsKey(v_dictionaryRecoveredFile))
                    {
                        try
                        {
                            p_longRawFileOffsetAndFileTypeID.TryGetValue(v_dictionaryRecoveredFile, out f_intFileTypeId);
                        }
                        catch (Exception ex)
                        {
                            LoggerInstance.Error(ex.StackTrace);
                            LoggerInstance.Error(ex.Message);
                        }
                    }

                    // Rebuilding runs outside the lock, with the processed-offset set passed by
                    // ref. The type id is passed by ref as well, so the call can change it before
                    // it picks the extension folder.
                    f_boolIsRecovered = RawDataReader.GenerateFileFromRawData(_sysStorageReaderInstance, CurrentPartitionInfo.BytesPerCluster,
                        v_dictionaryRecoveredFile, out v_objFileFromRaw, ref f_intFileTypeId, ref _allProcessedDiskOffsets);
                    if (f_boolIsRecovered)
                    {
                        // The lock serialises folder creation and node numbering across workers,
                        // so the "Raw Files" folder is created once and each extension folder once
                        // per type.
                        lock (objectRawFileFolderLock)
                        {
                            if (!m_boolIsRawFilesNodeCreated)
                                f_boolIsRecovered = CreateRawFilesDirectory();

                            if (f_boolIsRecovered)
                            {
                                // Checks _allFolders for the type's extension folder; the file is
                                // attached only if that folder exists or could be created.
                                if (!RawDataReader.CheckIfFolderForExtensionIsCreated(f_intFileTypeId, ref _allFolders))
                                {
                                    if (CreateExtensionFolder(f_intFileTypeId, v_objFileFromRaw.Name))
                                        AssignParentFolderToFile(f_intFileTypeId, v_objFileFromRaw);
                                }
                                else
                                    AssignParentFolderToFile(f_intFileTypeId, v_objFileFromRaw);
                            }
                        }
                    }
                }
            }
            catch (Exception FileTypeRecognitionException)
            {
                // An exception ends this worker's chunk; offsets after the failing one are not
                // processed by this thread.
                LoggerInstance.Error(FileTypeRecognitionException.StackTrace);
                LoggerInstance.Error(FileTypeRecognitionException.Message);
                LoggerInstance.Error(FileTypeRecognitionException.InnerException);
            }
        }

        /// <summary>
        /// Reads Last chunk of disk if not recognized while sweeping across disk.
        /// </summary>
        /// <param name="p_longTotalPartitionSpace"></param>
        /// <param name="p_longStartOffset"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadLastChunk(long p_longTotalPartitionSpace, long p_longStartOffset)
        {
            bool f_boolIsDone = false;
            byte[] v_byteDataBuffer = null;
            int percent = 0;
            int v_intFileType = 0;
            long f_longRawFileOffset = 0;
            try
            {
                // Reads from the start offset up to the end in one call; in the 100 MiB example
                // this is the last 4 MiB.
                f_boolIsDone = _sysStorageReaderInstance.Read(out v_byteDataBuffer, p_longStartOffset, (int)(p_longTotalPartitionSpace - p_longStartOffset));
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
            }

            if (v_byteDataBuffer != null && v_byteDataBuffer.Length != 0)
            {
                int index = 0;
                {
                    // Each whole cluster of the tail is handled like a sweep slice: skipped if
                    // already processed, checked for NTFS signatures, and read as an orphaned
                    // directory when it starts with dot entries.
                    while (index + _currentPartitionInfo.BytesPerCluster <= v_byteDataBuffer.Length)
                    {
                        byte[] v_TempBuffer = new byte[_currentPartitionInfo.BytesPerCluster];
                        Array.Copy(v_byteDataBuffer, index, v_TempBuffer, 0, _currentPartitionInfo.BytesPerCluster);

                        if (!_allProcessedDiskOffsets.Contains(p_longStartOffset + index))
                        {
                            if (_allProcessedDiskOffsets == null)
                                _allProcessedDiskOffsets = new HashSet<long>();
                            if (!(_allProcessedDiskOffsets.Contains(p_longStartOffset + index)))
                                _allProcessedDiskOffsets.Add(p_longStartOffset + index);
                            else
                            {
                                break;
                            }

                            f_boolIsDone = ExamineClusterForNTFSFiles(ref v_TempBuffer, p_longStartOffset + index);

                            f_boolIsDone = IsDirectoryClusterFound(ref v_TempBuffer);

                            // This local holds the new DIRn folder's node number, which becomes
                            // the parent of the entries read below.
                            if (f_boolIsDone)
                                f_boolIsDone = CreateGenericDirectory(out f_longRawFileOffset);

                            if (f_boolIsDone)
                            {
                                f_boolIsDone = ReadAllEntriesFormattedScan(ref v_TempBuffer, f_longRawFileOffset, 0x2, true, false, false);
                                if (f_boolIsDone)
                                {
                                    f_boolIsDone = ProcessPendingFoldersFormattedScan(_allPendingFolders, _allPendingFolderClusters);
                                }

                                if (_allPendingFolders != null)
                                    _allPendingFolders.Clear();

                                if (_allPendingFolders != null)
                                    _allPendingFolderClusters.Clear();

                            }
                        }
                        index += (int)_currentPartitionInfo.BytesPerCluster;
                    }
                }
            }

            if (eUpdatePercent != null)
            {
                // Reports progress once, using the tail's start offset over the end offset.
                percent = (int)(p_longStartOffset * 100d / p_longTotalPartitionSpace);
                if (percent >= 0 && percent <= 100)
                {
                    eUpdatePercent(percent);
                }
            }
            return f_boolIsDone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ObtainStrayFileOffset(out List<long> p_lstStrayFilesOffset)
        {
            bool f_boolIsDone = false;
            p_lstStrayFilesOffset = null;
            // Hands back the list itself, so later sweeps may still add to the caller's reference.
            // Returns false when no signature was found.
            if (m_lstStrayNTFSFiles != null && m_lstStrayNTFSFiles.Count > 0)
            {
                p_lstStrayFilesOffset = m_lstStrayNTFSFiles;
                f_boolIsDone = true;
            }
            return f_boolIsDone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ExamineClusterForNTFSFiles(ref byte[] p_byteDataBuffer, long p_longOffset)
        {
            bool flag = false;
            if (p_byteDataBuffer != null && p_byteDataBuffer.Length >= 4)
            {
                // Tests every byte position, not just record boundaries. Each hit is recorded as
                // an absolute offset, so a hit at byte 1024 of the slice at 10,485,760 records
                // 10,486,784.
                for (int iteratorToSeeker = 0; iteratorToSeeker < p_byteDataBuffer.Length; iteratorToSeeker++)
                {
                    // The last tested start position is Length-5, so all five compared bytes stay
                    // inside the buffer.
                    if (iteratorToSeeker < p_byteDataBuffer.Length - 4)
                        if (p_byteDataBuffer[iteratorToSeeker] == 0x46 &&
                        p_byteDataBuffer[iteratorToSeeker + 1] == 0x49 &&
                        p_byteDataBuffer[iteratorToSeeker + 2] == 0x4C &&
                        p_byteDataBuffer[iteratorToSeeker + 3] == 0x45 &&
                        p_byteDataBuffer[iteratorToSeeker + 4] == 0x30)
                        {
                            flag = true;
                            if (m_lstStrayNTFSFiles == null)
                                m_lstStrayNTFSFiles = new List<long>();

                            if (!m_lstStrayNTFSFiles.Contains(p_longOffset + iteratorToSeeker))
                                m_lstStrayNTFSFiles.Add(p_longOffset + iteratorToSeeker);
                        }
                }
            }
            return flag;
        }

        /// <summary>
        /// Clones Current Reader properties to the passed params amnd returns it.
        /// </summary>
        /// <param name="p_objStorageReader">Out param cloned StorageReader.</param>
        /// <param name="p_objPartitionInfo">Out Param cloned PartitionInfo of Current PartitionInfo.</param>
        /// <param name="p_objSysStorageReader">Out param cloned SysStorageReader.s</param>
        /// <returns></returns>
        /// <remarks>
        /// Cloning will help in Parallel Processing of the current scan based on Offset and Size.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool CloneReader(out StorageReader p_objStorageReader, out PartitionInfo p_objPartitionInfo, out SysStorageReader p_objSysStorageReader)
        {
            bool flag = false;
            p_objStorageReader = null;
            p_objPartitionInfo = null;
            p_objSysStorageReader = null;
            try
            {
                // Returns the reader's own instances, so the caller shares state with this reader.
                p_objStorageReader = _storageReaderInstance;
                p_objPartitionInfo = _currentPartitionInfo;
                p_objSysStorageReader = _sysStorageReaderInstance;
                flag = true;
            }
            catch (Exception)
            {
                throw;
            }
            return flag;
        }

        /// <summary>
        /// Gets FAT entries in the current offset.
        /// </summary>
        /// <returns>Current FAT's for the specified start offset.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] GetFileAllocationTable()
        {
            bool flag = true;
            byte[] buffer = null;

            // After the first successful read the cached table is returned, and only the first FAT
            // copy is ever loaded.
            if (_fileAllocationTable != null)
                buffer = _fileAllocationTable;
            else
            {
                // The FAT starts after the reserved sectors: 32 reserved sectors of 512 bytes
                // place it 16,384 bytes into the partition.
                long fileAllocationTableOffset = _currentPartitionInfo.Offset +
                                                 _bootSector.Value.CountOfReservedLogicalSectors * _currentPartitionInfo.BytesPerSectors;

                // Reads the whole table. 1000 sectors of 512 bytes give 512,000 bytes, which is
                // 128,000 four-byte cluster entries.
                flag = _sysStorageReaderInstance.Read(out _fileAllocationTable, fileAllocationTableOffset,
                    (int)(_bootSector.Value.NumberOfSectorsPerFAT * _bootSector.Value.BytesPerLogicalSector));

                if (flag)
                    buffer = _fileAllocationTable;
            }
            return buffer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateCSVReports()
        {
            bool flag = false;
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForFAT32)
            {
                // The base name uses FAT16Reader's report directory with backslashes mapped to the
                // platform separator, then a timestamp and the partition label. Each writer
                // appends its own suffix and ").csv".
                string reportPath = FAT16Reader.AllCSVReportDirectoryPath.Replace('\\', Path.DirectorySeparatorChar) + ConfigurationSettings.GetDateTimeForReports() +
                    " " + CurrentPartitionInfo.PartitionLabel + " - Scan Report(";
                if (ConfigurationSettings.IsErrorReportsGenerated)
                    _csvWriter[(int)CSVFiles.FailedItems] = new CSVWriter(reportPath + "Failed Items).csv");
                // Slots from AllFiles to the last one are named by casting each index to
                // ConfigurationSettings.ReportIndex, so the two enums must line up.
                if (ConfigurationSettings.IsCSVReportGeneratedForFAT32)
                    for (int index = (int)CSVFiles.AllFiles; index < _csvWriter.Length; index++)
                        _csvWriter[index] = new CSVWriter(reportPath + (ConfigurationSettings.ReportIndex)index + ").csv");
                _count++;
                flag = true;

            }
            return flag;
        }

        /// <summary>
        /// Reads Boot-Sector or Volume-Boot-Record of the Current Partition.
        /// </summary>
        /// <param name="buffer">Input param is the Buffer from where the Boot-Sector or VBR is read.</param>
        /// <param name="bootSector">Out param, Boot-Sector or VBR is fetched from the passed buffer and returend.</param>
        /// <returns>true ==> If Boot-Sector or VBR is found and retrieved; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadBootSector(ref byte[] buffer, out Core.FAT32Structure.BootSectorOrVBR? bootSector)
        {
            bool flag = false;
            bootSector = null;
            // StorageReader decides whether the buffer carries a boot signature; without one,
            // bootSector stays null.
            if (_storageReaderInstance.IsBootSignatureFound(ref buffer))
            {
                int startIndex = 0;
                Core.FAT32Structure.BootSectorOrVBR v_bsVBR = new Core.FAT32Structure.BootSectorOrVBR();
                // The fields are read in order as little-endian values, each advance matching its
                // field width, so the serial number lands at offset 67.
                v_bsVBR.JumpInstruction = BitConverter.ToUInt32(buffer, startIndex);
                startIndex += 3;
                v_bsVBR.OEMName = BitConverter.ToUInt64(buffer, startIndex);
                startIndex += 8;
                v_bsVBR.BytesPerLogicalSector = BitConverter.ToUInt16(buffer, startIndex);
                startIndex += 2;
                v_bsVBR.LogicalSectorsPerCluster = buffer[startIndex++];
                v_bsVBR.CountOfReservedLogicalSectors = BitConverter.ToUInt16(buffer, startIndex);
                startIndex += 2;
                v_bsVBR.NumberOfCopiesOfFileAllocationTables = buffer[startIndex++];
                v_bsVBR.MaximumRootEntries = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.Unused = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.MediaDescriptor = buffer[startIndex]; startIndex++;
                v_bsVBR.SectorsPerFAT = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.SectorsPerTrack = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.NumberOfHeads = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.NumberOfHiddenSectorsInPartition = BitConverter.ToUInt32(buffer, startIndex); startIndex += 4;
                v_bsVBR.NumberOfSectorsInPartition = BitConverter.ToUInt32(buffer, startIndex); startIndex += 4;
                v_bsVBR.NumberOfSectorsPerFAT = BitConverter.ToUInt32(buffer, startIndex); startIndex += 4;
                v_bsVBR.Flags = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.VersionOfFAT32Drive = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.StartClusterNumberOfRootDirectory = BitConverter.ToUInt32(buffer, startIndex); startIndex += 4;
                v_bsVBR.FileInformationSectorNumber = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.BackupBootSectorNumber = BitConverter.ToUInt16(buffer, startIndex); startIndex += 2;
                v_bsVBR.Reserved = new byte[12];
                Array.Copy(buffer, startIndex, v_bsVBR.Reserved, 0, 12); startIndex += 12;
                v_bsVBR.LogicalDriveNumberOfPartition = buffer[startIndex]; startIndex++;
                v_bsVBR.Unused1 = buffer[startIndex]; startIndex++;
                v_bsVBR.ExtendedSignature = buffer[startIndex]; startIndex++;
                v_bsVBR.SerialNumberOfPartition = BitConverter.ToUInt32(buffer, startIndex); startIndex += 4;
                v_bsVBR.VolumeNameOfPartition = new byte[11];
                Array.Copy(buffer, startIndex, v_bsVBR.VolumeNameOfPartition, 0, 11); startIndex += 11;
                v_bsVBR.FATName = BitConverter.ToUInt64(buffer, startIndex); startIndex += 8;
                // After FATName the index is 90, so skipping 420 bytes reaches offset 510, where
                // the two-byte boot-record signature sits.
                startIndex += 420;
                v_bsVBR.BootRecordSignature = BitConverter.ToUInt16(buffer, startIndex);
                startIndex += 2;

                bootSector = v_bsVBR;
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// Checks if buffer passed contains directory entry.
        /// </summary>
        /// <param name="buffer">Input Param is the Buffer which is verified for directory entry.</param>
        /// <returns>true ==> if Directory entry if present in the current buffer; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDirectoryClusterFound(ref byte[] buffer)
        {
            bool flag = false;
            if (buffer != null && buffer.Length >= 64)
            {
                // Matches the start of a FAT subdirectory cluster. Entry 0 is "." padded with
                // spaces, with attribute 0x10 and a zero byte after it; entry 1 is ".." with the
                // same layout. At least 64 bytes are needed.
                if
                    (buffer[0] == 0x2E && buffer[1] == 0x20 && buffer[2] == 0x20 && buffer[3] == 0x20 && buffer[4] == 0x20
                     && buffer[5] == 0x20 && buffer[6] == 0x20 && buffer[7] == 0x20 && buffer[8] == 0x20 && buffer[9] == 0x20
                     && buffer[10] == 0x20 && buffer[11] == 0x10 && buffer[12] == 0x00
                     && buffer[32] == 0x2E && buffer[33] == 0x2E && buffer[34] == 0x20 && buffer[35] == 0x20 && buffer[36] == 0x20
                     && buffer[37] == 0x20 && buffer[38] == 0x20 && buffer[39] == 0x20 && buffer[40] == 0x20 && buffer[41] == 0x20
                     && buffer[42] == 0x20 && buffer[43] == 0x10 && buffer[44] == 0x00)
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Gets the Root Directory Offset of the Current Partition.
        /// </summary>
        /// <param name="rootDirectoryOffset">Out param, Root-Directory Offset is set into this parameter referenced.</param>
        /// <returns>true ==> if Root Directory Offset is read successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetRootDirectoryDiskOffset(out long rootDirectoryOffset)
        {
            bool flag = true;
            rootDirectoryOffset = -1;
            // Without a parsed boot sector the partition offset itself is returned.
            if (!_bootSector.HasValue)
                rootDirectoryOffset = _currentPartitionInfo.Offset;
            else
            {
                // Skips the reserved sectors and every FAT copy. With 32 reserved sectors, 2 FATs
                // of 1000 sectors and 512-byte sectors this gives (32 + 2000) × 512 = 1,040,384
                // bytes past the partition offset.
                rootDirectoryOffset = _currentPartitionInfo.Offset +
                                      (_bootSector.Value.CountOfReservedLogicalSectors +
                                       (long)_bootSector.Value.NumberOfCopiesOfFileAllocationTables *
                                       (long)_bootSector.Value.NumberOfSectorsPerFAT) * _bootSector.Value.BytesPerLogicalSector;
            }
            return flag;
        }

        /// <summary>
        /// Gets the Disk Offset based on the Input param Cluster-Number.
        /// </summary>
        /// <param name="startClusterNumber">Input Param is the Cluster-Number for which offset is calculated.</param>
        /// <param name="diskOffset">Out param, the calculated Disk-Offset is return to this Out param.</param>
        /// <returns>true ==> if Disk-Offset is calculated successfully; false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetDiskOffsetFrom(uint startClusterNumber, out long diskOffset)
        {
            bool flag = true;
            diskOffset = -1;
            diskOffset = _currentPartitionInfo.Offset;

            long temp = _bootSector.Value.CountOfReservedLogicalSectors
                        + (long)_bootSector.Value.NumberOfCopiesOfFileAllocationTables
                        * (long)_bootSector.Value.NumberOfSectorsPerFAT;

            // Cluster numbering starts at 2 in the data region. With the layout above, 8 sectors
            // per cluster and cluster 5, temp is 2032 + 3 × 8 = 2056 sectors, which is 1,052,672
            // bytes past the partition offset.
            temp += (long)(startClusterNumber - 2) * _bootSector.Value.LogicalSectorsPerCluster;

            temp *= _bootSector.Value.BytesPerLogicalSector;

            diskOffset = diskOffset + temp;
            return flag;
        }

        /// <summary>
        /// Converts the cluster chain of a file into data runs.
        /// </summary>
        /// <param name="currentFile"></param>
        /// <param name="dataRuns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConvertFAT32FileClustersChainToDataRuns(SysFile currentFile, out List<DataRunAttribute> dataRuns)
        {
            bool flag = true;
            dataRuns = null;
            long bytesRead = 0;
            // Starts from the file's first cluster and adds one cluster-sized run per loop until
            // the file's size is covered.
            uint nextClusterNumber = (uint)currentFile.ReaderStream;
            while (bytesRead < currentFile.ActualSize)
            {
                if (_isStopScan)
                {
                    break;
                }
                long vcnOffset = -1;
                GetDiskOffsetFrom(nextClusterNumber, out vcnOffset);
                bytesRead += _currentPartitionInfo.BytesPerCluster;
                DataRunAttribute aRun = new DataRunAttribute();
                aRun.VCNOffset = vcnOffset;
                aRun.ClusterLength = _currentPartitionInfo.BytesPerCluster;
                // The last run is trimmed to the file's size. A 10,000-byte file with 4096-byte
                // clusters gets runs of 4096, 4096 and 10,000 − 8192 = 1808 bytes.
                if (bytesRead > currentFile.ActualSize)
                {
                    long extraBytes = bytesRead - currentFile.ActualSize;
                    if (extraBytes > 0)
                    {
                        aRun.ClusterLength -= (uint)extraBytes;
                    }
                }
                if (dataRuns == null)
                    dataRuns = new List<DataRunAttribute>();

                dataRuns.Add(aRun);
                // Live files follow their FAT chain. For deleted files the chain is not read, and
                // the clusters are taken as consecutive.
                if (!currentFile.Deleted)
                    flag = ReadNextClusterFromFAT(nextClusterNumber, out nextClusterNumber);
                else
                    nextClusterNumber += 1;
                // A failed FAT lookup ends the runs early and is reported to the caller.
                if (!flag)
                {
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Reads Next Cluster Number in the FAT for the passed StartClusterNumber.
        /// </summary>
        /// <param name="startClusterNumber"></param>
        /// <param name="nextClusterNumber"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadNextClusterFromFAT(uint startClusterNumber, out uint nextClusterNumber)
        {
            bool flag = false;
            nextClusterNumber = uint.MaxValue;
            byte[] buffer = GetFileAllocationTable();
            if (buffer != null && buffer.Length != 0)
            {
                // Each FAT32 entry is four bytes, so cluster 7's next-cluster value is read from
                // bytes 28 to 31.
                int index = (int)startClusterNumber * 4;
                // A cluster beyond the loaded table leaves uint.MaxValue, which IsClusterChainEnd
                // treats as the end.
                if (!(buffer.Length < index + 4))
                {
                    nextClusterNumber = BitConverter.ToUInt32(buffer, index);
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Checks if Cluster chain has reached end for passed value.
        /// </summary>
        /// <param name="nextClusterNumber"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsClusterChainEnd(uint nextClusterNumber)
        {
            bool flag = false;
            switch (nextClusterNumber)
            {
                case EndOfClusterChain1:
                case EndOfClusterChain2:
                    flag = true;
                    break;
                default:
                    // The two upper constants masked together give 0x0FFFFFEF. Values from 2 up to
                    // that bound continue the chain; anything larger, including values with any of
                    // the top four bits set, ends it.
                    if ((nextClusterNumber <= (EndOfClusterChain3 & EndOfClusterChain4)) && (nextClusterNumber != EndOfClusterChain4))
                        flag = (nextClusterNumber == 0);
                    else
                    {
                        flag = true;
                    }
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Replaces stack value with 0xFF with 0x00 in the entire buffer passed.
        /// </summary>
        /// <param name="buffer">Input Param is the buffer in which replacement of stack value should happen.</param>
        /// <param name="find">Represents the stack value to be searched for.</param>
        /// <param name="replace">Represents the value with which stack value is replaced.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Replace(ref byte[] buffer, byte find = 0xFF, byte replace = 0x00)
        {
            bool flag = false;
            if (buffer != null && buffer.Length != 0)
            {
                // Bytes equal to find are overwritten in place; the loop stops early once a stop
                // is requested.
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (_isStopScan)
                    {
                        break;
                    }
                    if (buffer[i] == find)
                    {
                        buffer[i] = replace;
                        flag = true;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Validated the partially read name.
        /// </summary>
        /// <param name="fileSystemItem">Input Param is the file-system-item whose name is read partially for validation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateName(object fileSystemItem)
        {
            if (fileSystemItem is SysFile)
            {
                // A missing long name falls back to the short name. If both are empty, the item
                // gets "NoName" plus a running number, so the first gets NoName1; files rarely
                // reach that case because their short name always contains a dot.
                if (string.IsNullOrEmpty((fileSystemItem as SysFile).Name))
                {
                    if (string.IsNullOrEmpty((fileSystemItem as SysFile).ShortName))
                        (fileSystemItem as SysFile).Name = (fileSystemItem as SysFile).ShortName = NoNameFileName + ++_noNameFileIterator;
                    else
                    {
                        (fileSystemItem as SysFile).Name = (fileSystemItem as SysFile).ShortName;
                    }
                }
            }

            if (fileSystemItem is SysFolder)
            {
                if (string.IsNullOrEmpty((fileSystemItem as SysFolder).Name))
                {
                    if (string.IsNullOrEmpty((fileSystemItem as SysFolder).ShortName))
                        (fileSystemItem as SysFolder).Name = (fileSystemItem as SysFolder).ShortName = NoNameFileName + ++_noNameFileIterator;
                    else
                    {
                        (fileSystemItem as SysFolder).Name = (fileSystemItem as SysFolder).ShortName;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if passed file-system-item should be shown.
        /// </summary>
        /// <param name="fileSystemItem">Input Param, file-system-item which needs to be checked.</param>
        /// <returns>true ==> every item is shown.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsShown(object fileSystemItem)
        {
            // Accepts every file and folder, so each parsed item reaches the raise methods.
            bool flag = true;
            return flag;
        }

        /// <summary>
        /// Gets all the file-system-items stored in folder-map based on FolderID param passed.
        /// </summary>
        /// <param name="p_objFolderID">FolderID of the folder whose file-system-items should be retrieved.</param>
        /// <returns>object[] all the file-system-Items of the folder whose id was passed; null otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {

            // Clears the stop flag so that a stop from an earlier scan does not cut this listing
            // short.
            _isStopScan = false;
            object[] f_sysGetFiles = null;
            if (_isStopScan)
                return f_sysGetFiles;
            if (_allFolders != null && _allFolders.Count > 0)
            {
                // The inner map for this node number holds the folder itself plus its files;
                // subfolders are stored under their own keys instead.
                Dictionary<long, object> f_tempFolders = _allFolders[p_objFolderID.FolderNodeNumber];
                foreach (object v_objFSItem in f_tempFolders.Values)
                {
                    if (_isStopScan)
                    {
                        break;
                    }
                    // Only files are re-announced to the StorageReader; the folder's own entry is
                    // skipped.
                    if (v_objFSItem is SysFile)
                        _storageReaderInstance.FileSystemReader_eFileFoundEvent(v_objFSItem as SysFile);
                }

                // The returned array includes the folder object as well as its files.
                if (f_tempFolders != null && f_tempFolders.Values != null && f_tempFolders.Values.Count > 0)
                    f_sysGetFiles = f_tempFolders.Values.ToArray();
            }
            _isStopScan = false;
            return f_sysGetFiles;
        }

        /// <summary>
        /// Resets the member's of FAT32Reader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            // Collections are emptied but kept. The processed-offset set, raw offsets, stray NTFS
            // list and FAT cache are left as they are.
            if (_allFiles != null && _allFiles.Count > 0)
                _allFiles.Clear();

            if (_allFolders != null && _allFolders.Count > 0)
                _allFolders.Clear();

            if (_allPendingFiles != null && _allPendingFiles.Count > 0)
                _allPendingFiles.Clear();

            if (_allPendingFolders != null && _allPendingFolders.Count > 0)
                _allPendingFolders.Clear();

            if (_allDuplicateFiles != null && _allDuplicateFiles.Count > 0)
                _allDuplicateFiles.Clear();

            if (_allDuplicateFolders != null && _allDuplicateFolders.Count > 0)
                _allDuplicateFolders.Clear();

            if (_allPendingFolderClusters != null && _allPendingFolderClusters.Count > 0)
                _allPendingFolderClusters.Clear();

            if (_allProcessedFolderNumbers != null && _allProcessedFolderNumbers.Count > 0)
                _allProcessedFolderNumbers.Clear();

            if (RegisteredPath != null && RegisteredPath.Count > 0)
                RegisteredPath.Clear();

            _currentReadBytes = 0;
            _count = 1;
            _noNameFileIterator = 0;
            // Node numbering restarts at 1, so numbers from a previous scan are reused.
            _nodeIterator = 1;
        }

        /// <summary>
        /// Throws _isStopParam to true. This will stop scanning process.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopScan()
        {
            // The volatile write is seen by the loops of the running scan and by the raw-file
            // worker threads, which stop at their next check.
            _isStopScan = true;
        }

        /// <summary>
        /// For future use.
        /// </summary>
        /// <param name="p_filePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeSerialize(string p_filePath)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For future use.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllFiles()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For future use.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<SysFile> GetRootDirectoryFiles()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For future use.
        /// </summary>
        /// <param name="p_objFileID"></param>
        /// <param name="p_btBuffer"></param>
        /// <param name="p_lngOffset"></param>
        /// <param name="p_intSize"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For future use.
        /// </summary>
        /// <param name="p_objFileIDs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For future use.
        /// </summary>
        /// <param name="p_objParam"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveFile(object p_objParam)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For future use.
        /// </summary>
        /// <param name="p_filePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Serialize(string p_filePath)
        {
            throw new NotSupportedException();
        }
    }
}
