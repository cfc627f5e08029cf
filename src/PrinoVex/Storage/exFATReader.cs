/*
 * Reads an exFAT volume through a SysStorageReader. It decodes the boot sector into a volume boot
 * record, then walks directory clusters 32 bytes at a time, turning each set of file,
 * stream-extension and file-name entries into a SysFolder or SysFile that is raised through the
 * found events. All items live in _allFolders, keyed by folder node number; each inner dictionary
 * holds the folder under its own key and its files under theirs, and node numbers come from the
 * shared _nodeIterator counter. A normal scan starts at the root directory and drains a queue of
 * pending folders, following the FAT when a directory spans several clusters. A formatted scan
 * keys the root by its disk offset, then sweeps the rest of the volume for orphaned directory
 * clusters, stray NTFS records and raw file signatures, and finally rebuilds raw files on worker
 * threads. GetPartitionInformation has to run before either scan, because it fills
 * _volumeBootRecord and the cluster geometry that every offset computation reads.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;
using CDT.FileSystemReader;
using PrinoVex.IO;
using PrinoVex.Storage.Core;
using PrinoVex.Storage.IO;
using PrinoVex.WMI;
using log4net;
using exFATStructure = PrinoVex.Storage.Core.exFATStructure;

#endregion

namespace PrinoVex.Storage
{
    /// <summary>
    /// <see cref="CDT.FileSystemReader.IFileSystemReader" /> implementation for exFAT file system.
    /// </summary>
    public class exFATReader : IFileSystemReader
    {
        #region GLOBAL VARIABLES

        /// <summary>
        /// Logger instance.
        /// </summary>
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(exFATReader));

        /// <summary>
        /// Storage reader instance.
        /// </summary>
        private StorageReader _storageReaderInstance = null;

        /// <summary>
        /// Set the Source type in <see cref="PartitionInfo"/>.
        /// </summary>
        private PartitionInfo _currentPartitionInfo = null;

        /// <summary>
        /// Holds the current <see cref="SysStorageReader"/> instance.
        /// </summary>
        private SysStorageReader _sysStorageReaderInstance = null;

        /// <summary>
        /// Holds the <see cref="PrinoVex.Storage.Core.exFATStructure.VolumeBootRecord"/> instance.
        /// </summary>
        private exFATStructure.VolumeBootRecord? _volumeBootRecord = null;

        /// <summary>
        /// Keeps the track of processed folders.
        /// </summary>
        private System.Collections.Generic.Dictionary<long, System.Collections.Generic.Dictionary<long, object>> _allFolders = null;

        /// <summary>
        /// Duplicate File Tracker.
        /// </summary>
        private Dictionary<long, CDT.FileSystemItems.SysFile> _allDuplicateFiles = null;

        /// <summary>
        /// Duplicate Folder Tracker.
        /// </summary>
        private Dictionary<long, CDT.FileSystemItems.SysFolder> _allDuplicateFolders = null;

        /// <summary>
        /// Keeps track of pending folders.
        /// </summary>
        private Dictionary<long, CDT.FileSystemItems.SysFolder> _allPendingFolders = null;

        /// <summary>
        /// Keeps track of clusters of pending folders.
        /// </summary>
        private Dictionary<long, uint> _allPendingFolderClusters = null;

        /// <summary>
        /// Keeps track of pending files.
        /// </summary>
        private Dictionary<long, CDT.FileSystemItems.SysFile> _allPendingFiles = null;

        /// <summary>
        /// Keeps track of files.
        /// </summary>
        private HashSet<long> _allFiles = null;

        /// <summary>
        /// Keeps track of all the offsets processed.
        /// </summary>
        private HashSet<long> _allProcessedDiskOffsets = null;

        /// <summary>
        /// Keeps track of all the processed folder numbers.
        /// </summary>
        private List<long> _allProcessedFolderNumbers = null;

        /// <summary>
        /// Keeps track of all the processed folder numbers.
        /// </summary>
        private List<long> _allProcessedFolderNodeNumbers = null;

        /// <summary>
        /// Store the offsets of Stray NTFS file.
        /// </summary>
        List<long> m_lstStrayNTFSFiles = null;

        /// <summary>
        /// To Store Path of registered path
        /// </summary>
        List<string> RegisteredPath;

        /// <summary>
        /// Stores VHD Internal data
        /// </summary>
        List<long> m_VHDInternalData;

        /// <summary>
        /// Stores File type ID for long raw file offsets.
        /// </summary>
        Dictionary<long, int> m_longRawFileOffset = null;

        /// <summary>
        /// Holds the instance of CSVWriter Object.
        /// </summary>
        private CSVWriter[] _csvWriter = new CSVWriter[7];

        /// <summary>
        /// File Allocation table.
        /// </summary>
        private Byte[] _fileAllocationTable = null;

        /// <summary>
        /// Report counter.
        /// </summary>
        private int _count = 1;

        /// <summary>
        /// If in case any file doesn't have name.
        /// </summary>
        private int _noNameFileIterator = 0;

        /// <summary>
        /// Root directory Disk offset
        /// </summary>
        private long _rootDirectoryOffsetFormattedScan = -1;

        /// <summary>
        /// Acts as a Node Iterator
        /// </summary>
        private long _nodeIterator = 1;

        /// <summary>
        /// Root Folder Node Number.
        /// </summary>
        public const long RootFolderNodeNumberInexFAT = 0;

        /// <summary>
        /// Folder Node Number assigned to Orphan Folder.
        /// </summary>
        public const long OrphanFolderNodeNumber = -1;

        /// <summary>
        /// Indicates abort operation that was requested.
        /// </summary>
        private volatile bool _isStopScan = false;

        /// <summary>
        /// Indicates whether the system files to be added.
        /// </summary>
        public const bool IsSystemFileShown = true;

        // Check point for creating raw files item.
        private bool m_boolIsRawFilesNodeCreated = false;

        /// <summary>
        /// Holds the name text collected from the most recent file-name entry parsed by either
        /// directory parser, NUL characters already removed.
        /// </summary>
        private string _partialName = string.Empty;

        // Whether the last stream extension read marks its clusters as contiguous (NoFatChain).
        private bool _isNoFatChain = false;

        #endregion

        #region CONSTANTS

        /// <summary>
        /// Report directory path.
        /// </summary>
        public static string AllCSVReportDirectoryPath = @"Reports\";

        /// <summary>
        /// Cluster value that ends a cluster chain.
        /// </summary>
        public const uint EndOfClusterChain1 = 0x00000000;

        /// <summary>
        /// Cluster value that ends a cluster chain.
        /// </summary>
        public const uint EndOfClusterChain2 = 0x00000001;

        /// <summary>
        /// Cluster values above this one end a cluster chain.
        /// </summary>
        public const uint EndOfClusterChain3 = 0xFFFFFFEF;

        /// <summary>
        /// Cluster value that ends a cluster chain.
        /// </summary>
        public const uint EndOfClusterChain4 = 0x0FFFFFFF;

        #endregion

        #region OBJECT LOCK

        /// <summary>
        /// Serialises the raw-file worker threads while they create the raw-files folder and the
        /// extension folders and register recovered files, so shared dictionaries and _nodeIterator
        /// are changed by one thread at a time.
        /// </summary>
        private readonly object objectRawFileFolderLock = new object();

        #endregion

        #region EVENTS

        /// <summary>
        /// Raised when a file is found.
        /// </summary>
        public event DelFileFound eFileFoundEvent;

        /// <summary>
        /// Raised when a folder is found.
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;

        /// <summary>
        /// Raised to obtain the actual offset.
        /// </summary>
        public event DelGetActualOffset eGetActualOffset;

        /// <summary>
        /// Raised to obtain a buffer.
        /// </summary>
        public event DelGetBuffer eGetBufferEvent;

        /// <summary>
        /// Raised to report the scan progress.
        /// </summary>
        public event UpdatePercent eUpdatePercent;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the instance of <see cref="SysStorageReader"/>.
        /// </summary>
        public SysStorageReader CurrentSysStorageReaderInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _sysStorageReaderInstance;
            }
        }

        /// <summary>
        /// Gets the current <see cref="PartitionInfo"/> instance.
        /// </summary>
        public PartitionInfo CurrentPartitionInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _currentPartitionInfo;
            }
        }

        #endregion
        #region METHODS

        /// <summary>
        /// Returns the partition info captured by the constructor or by GetPartitionInformation;
        /// neither argument is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            return _currentPartitionInfo;
        }

        /// <summary>
        /// Gets or sets the partition offset.
        /// </summary>
        public long PartitionOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Absolute byte offset of the partition on the device; every cluster,
                // root-directory and FAT offset computed in this class is shifted by it.
                return _currentPartitionInfo.Offset;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_currentPartitionInfo == null)
                    _currentPartitionInfo = new PartitionInfo();
                else
                    _currentPartitionInfo.Offset = value;
            }
        }

        /// <summary>
        /// Reader ID.
        /// </summary>
        public string ReaderID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ReaderId is the eight-digit hex volume serial set by GetPartitionInformation;
                // the root, orphan, raw-files and extension folder IDs built in this class embed
                // it.
                return _currentPartitionInfo.PartitionID.ReaderId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _currentPartitionInfo.PartitionID.ReaderId = value;
            }
        }

        #endregion

        #region CTOR Definition

        /// <summary>
        /// Initializes an instance of <see cref="exFATReader"/> object.
        /// </summary>
        /// <param name="storageReaderInstance"><see cref="StorageReader"/> instance.</param>
        /// <param name="currentPartitionInfo"><see cref="PartitionInfo"/> instance.</param>
        /// <param name="sysStorageReaderInstance"><see cref="SysStorageReader"/> instance.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public exFATReader(StorageReader storageReaderInstance, PartitionInfo currentPartitionInfo, SysStorageReader sysStorageReaderInstance)
        {
            // The three collaborators are stored as given; the boot record is not read here, so
            // GetPartitionInformation must still run before any scan can compute offsets.
            _storageReaderInstance = storageReaderInstance;
            _currentPartitionInfo = currentPartitionInfo;
            _sysStorageReaderInstance = sysStorageReaderInstance;

            // The report writers are opened up front because the event and entry-parsing paths
            // write rows to _csvWriter slots without creating them; slot 0 exists only when error
            // reports are on, and slots 1 to 6 only when exFAT CSV reports are on.
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForexFAT)
                CreateCSVReports();

            // Generated node numbers start at 1 because the normal scan reserves 0 for the root
            // folder and -1 for the orphan folder.
            _nodeIterator = 1;
        }

        #endregion

        #region DTOR Definition
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~exFATReader()
        {
            // The finalizer empties the tracking collections through Reset when the reader is
            // collected.
            Reset();
        }
        #endregion End of DTOR Definition

        #region FileSystemReader Implementation

        /// <summary>
        /// Analyzes the file system and obtains the partition inforamtion.
        /// </summary>
        /// <param name="currentPartitionInfo">Storage according to read.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo)
        {
            bool isSuccess = false;
            var buffer = currentPartitionInfo.BootSector;
            // ReadBootSector checks the boot signature and decodes the fixed-position fields. If
            // it fails, the steps below are skipped, the given object still becomes the current
            // partition, and false is returned.
            isSuccess = ReadBootSector(ref buffer
                                     , out _volumeBootRecord
                            );
            if (isSuccess)
            {
                #region Read Partition ID

                // Bytes 100 to 103 of an exFAT boot sector hold the volume serial number. It is
                // formatted as upper-case hex and left-padded to eight digits, so 0xABCDE becomes
                // "000ABCDE". That string becomes the ReaderId that identifies the partition.
                string readerID = BitConverter.ToUInt32(buffer, 100).ToString("X");
                if (readerID.Length != 8)
                {
                    int runs = 8 - readerID.Length;
                    for (int iterator = 0; iterator < runs; iterator++)
                    {
                        readerID = "0" + readerID;
                    }
                }

                currentPartitionInfo.PartitionID.ReaderId = readerID;

                #endregion

                long bytesPerSectors;
                // The boot record stores both sizes as powers of two: a sector shift of 9 and a
                // cluster shift of 3 give 512 bytes per sector and 8 sectors per cluster.
                GetBytesPerSectorFrom(_volumeBootRecord.Value, out bytesPerSectors);
                currentPartitionInfo.BytesPerSectors = bytesPerSectors;

                long sectorsPerCluster;
                GetSectorPerClusterFrom(_volumeBootRecord.Value, out sectorsPerCluster);
                currentPartitionInfo.SectorsPerCluster = sectorsPerCluster;

                // BytesPerCluster must be set before GetRootDirectoryDiskOffset below, because
                // that call multiplies the root cluster index by it; in the example above it is
                // 512 × 8 = 4096.
                currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;

                long rootDirectoryDiskOffset;
                isSuccess = GetRootDirectoryDiskOffset(_volumeBootRecord, out rootDirectoryDiskOffset);
                if (isSuccess) // Read Partition Name.
                {
                    // Only the first cluster of the root directory is read; GetVolumeLabel looks
                    // for the label entry in that single cluster.
                    isSuccess = _sysStorageReaderInstance.Read(out buffer,
                                                               rootDirectoryDiskOffset,
                                                               (int)(_currentPartitionInfo.BytesPerCluster));
                    string volumeLabel = string.Empty;
                    // When no label entry is found, PartitionLabel keeps its earlier value and the
                    // method returns false, even though the geometry fields above were already
                    // filled in.
                    isSuccess = GetVolumeLabel(buffer, out volumeLabel);
                    if (isSuccess)
                    {
                        currentPartitionInfo.PartitionLabel = volumeLabel;
                    }
                }
            }
            // The filled-in object becomes the reader's current partition, which folder paths,
            // disk offsets and the ReaderID property all read from.
            _currentPartitionInfo = currentPartitionInfo;
            return isSuccess;

        }

        /// <summary>
        /// Get Partition Property with Disk Number
        /// </summary>
        /// <param name="currentPartitionInfo"></param>
        /// <param name="partitionDetails"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo, Dictionary<string, Dictionary<string, string>> partitionDetails)
        {
            bool isSuccess = false;
            string readerID = string.Empty;
            var buffer = currentPartitionInfo.BootSector;
            // The boot-sector decoding matches the single-argument overload; afterwards,
            // WMI-derived properties from partitionDetails are merged into the same object.
            isSuccess = ReadBootSector(ref buffer
                                     , out _volumeBootRecord
                            );

            if (isSuccess)
            {
                #region Read Partition ID

                readerID = BitConverter.ToUInt32(buffer, 100).ToString("X");
                if (readerID.Length != 8)
                {
                    int runs = 8 - readerID.Length;
                    for (int iterator = 0; iterator < runs; iterator++)
                    {
                        readerID = "0" + readerID;
                    }
                }

                currentPartitionInfo.PartitionID.ReaderId = readerID;

                #endregion

                long bytesPerSectors;
                GetBytesPerSectorFrom(_volumeBootRecord.Value, out bytesPerSectors);
                currentPartitionInfo.BytesPerSectors = bytesPerSectors;

                long sectorsPerCluster;
                GetSectorPerClusterFrom(_volumeBootRecord.Value, out sectorsPerCluster);
                currentPartitionInfo.SectorsPerCluster = sectorsPerCluster;

                currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;

                long rootDirectoryDiskOffset;
                isSuccess = GetRootDirectoryDiskOffset(_volumeBootRecord, out rootDirectoryDiskOffset);
                if (isSuccess) // Read Partition Name.
                {
                    isSuccess = _sysStorageReaderInstance.Read(out buffer,
                                                               rootDirectoryDiskOffset,
                                                               (int)(_currentPartitionInfo.BytesPerCluster));
                    string volumeLabel = string.Empty;
                    isSuccess = GetVolumeLabel(buffer, out volumeLabel);
                    if (isSuccess)
                    {
                        currentPartitionInfo.PartitionLabel = volumeLabel;
                    }
                }
            }
            _currentPartitionInfo = currentPartitionInfo;

            // partitionDetails is keyed by the same eight-digit serial string. Each property
            // lookup has its own try block, so a missing key or an unparsable number skips only
            // that one property.
            if (partitionDetails.ContainsKey(readerID))
            {
                try
                {
                    // The FreeSpace string is parsed as an unsigned 64-bit byte count; a parse
                    // failure leaves the previous value in place.
                    currentPartitionInfo.FreeSpace = UInt64.Parse(partitionDetails[readerID][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.FreeSpace)]);
                }
                catch (Exception)
                {
                }
                try
                {
                    currentPartitionInfo.PartitionLetter = partitionDetails[readerID][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Caption)];
                }
                catch (Exception)
                {
                }
                try
                {
                    // The drive letter falls back in order: Caption first, then DeviceID, then
                    // Name, each used only when the previous step left PartitionLetter null or
                    // empty.
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLetter) == true)
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[readerID][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.DeviceID)];
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLetter) == true)
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[readerID][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Name)];
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    // The WMI volume name overrides the label read from the boot sector; when WMI
                    // reports an empty name, the label becomes the fixed text "Removable Media".
                    currentPartitionInfo.PartitionLabelWMI = partitionDetails[readerID][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.VolumeName)];
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLabelWMI) == true)
                    {
                        // Its removable media which has no label Name and drives remains blank.
                        currentPartitionInfo.PartitionLabel = "Removable Media";
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();

                    }
                    else
                    {
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabelWMI;
                    }

                }
                catch (Exception)
                {
                }

                try
                {
                    // TotalSpace is parsed from the WMI size; the formatted scan's sweep uses it
                    // to find where the volume ends.
                    var size = partitionDetails[readerID][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Size)];
                    currentPartitionInfo.TotalSpace = long.Parse(size);
                }
                catch (Exception)
                {
                }
            }


            return isSuccess;
        }

        /// <summary>
        /// Gets the <see cref="SysFile"/> object using the specified file identifier.
        /// </summary>
        /// <param name="fileID">File ID.</param>
        /// <returns><see cref="SysFile"/> object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SysFile GetFile(FileID fileID)
        {
            // A file lives in the inner dictionary of its parent folder, keyed by file node
            // number. A parent that is registered but lacks the file gives null, while a parent
            // node number absent from _allFolders makes the indexer throw KeyNotFoundException.
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber)) // Search if the file exists.
                return _allFolders[fileID.ParentFolderID.FolderNodeNumber][fileID.FileNodeNumber] as SysFile;

            return null; // Return null if file didn't found.
        }

        /// <summary>
        /// Performs the normal scan on the specified parition.
        /// </summary>
        /// <param name="p_objScanParams">Scan params.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            // _isStopScan is cleared so that a stop requested during an earlier scan does not cut
            // this one short.
            _isStopScan = false;
            bool isSuccess = false;
            // Reset empties the tracking collections and restarts _nodeIterator at 1, so node
            // numbers from an earlier scan cannot collide with new ones.
            Reset();
            // Order matters: the root (node 0) and the orphan folder (node -1) must be registered
            // before any entry is read, because ReadPath falls back to _allFolders[-1][-1] for any
            // item whose parent is not yet known.
            isSuccess = CreateRootFolder();
            if (isSuccess)
            {
                isSuccess = CreateOrphanFolder();
                if (isSuccess)
                {
                    // Reading the root directory queues each subfolder together with its first
                    // cluster; ProcessPendingFolders then drains that queue, adding deeper folders
                    // as it finds them.
                    isSuccess = ReadRootDirectory();
                    if (isSuccess)
                        isSuccess = ProcessPendingFolders(_allPendingFolders, _allPendingFolderClusters);
                }
            }
            return isSuccess;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Gets the root directory actual disk offset from the specified volumeBootRecord.
        /// </summary>
        /// <param name="volumeBootRecord">Volume boot record instance.</param>
        /// <param name="rootDirectoryOffset">Position of the root directory</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetRootDirectoryDiskOffset(exFATStructure.VolumeBootRecord? volumeBootRecord, out long rootDirectoryOffset)
        {
            bool isSuccess = false;
            rootDirectoryOffset = -1;
            if (volumeBootRecord.HasValue)
            {
                // The result is the cluster heap offset, plus the partition offset, plus the
                // cluster index × BytesPerCluster. The index is the root cluster minus 2, because
                // exFAT numbers heap clusters from 2. Example: a heap at 2048 sectors of 512
                // bytes, a partition at 1,048,576, root cluster 4 and 4096-byte clusters give
                // 1,048,576 + 1,048,576 + 8192 = 2,105,344.
                isSuccess = GetClusterHeapOffsetInBytes(volumeBootRecord, out rootDirectoryOffset);
                if (isSuccess)
                {
                    // The root cluster is read from the _volumeBootRecord field rather than the
                    // parameter; every call in this class passes that same field.
                    long rootClusterNumber = _volumeBootRecord.Value.RootDirectoryFirstCluster - 2;

                    // A configured start cluster replaces the computed index as it is, without the
                    // minus-2 adjustment.
                    if (ConfigurationSettings.IsExFATRootDirectoryStartClusterSet)
                        rootClusterNumber = ConfigurationSettings.ExFATRootDirectoryStartCluster;

                    rootDirectoryOffset = rootDirectoryOffset + (_currentPartitionInfo.Offset + (rootClusterNumber * _currentPartitionInfo.BytesPerCluster));
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Creates a root directory.
        /// </summary>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateRootFolder()
        {
            bool isSuccess = true;

            // The root gets node number 0 and parent 0, which RaiseFolderFoundEvent always
            // accepts; AddFolder later renames it to "Partition(exFAT)", and ReadPath replaces the
            // FolderPath set here.
            SysFolder rootFolder = new SysFolder();
            rootFolder.Name = "Partition";
            rootFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + rootFolder.Name + "(exFAT)";
            rootFolder.FolderType = SysFolderType.NTFS_FOLDER;
            FolderID rootFolderId = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RootFolderNodeNumberInexFAT.ToString());

            rootFolderId.FolderNodeNumber = RootFolderNodeNumberInexFAT;
            rootFolder.FolderID = rootFolderId;
            rootFolder.ParentFolderID = RootFolderNodeNumberInexFAT;

            RaiseFolderFoundEvent(rootFolder);
            return isSuccess;
        }

        /// <summary>
        /// Creates the orphan folder.
        /// </summary>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateOrphanFolder()
        {
            bool isSuccess = true;

            // The orphan folder takes node -1 under the root. ReadPath uses it as the default
            // ancestor for items whose parent is not registered, so it has to exist before
            // directory entries are parsed.
            SysFolder rootFolder = new SysFolder();
            rootFolder.Name = "Orphan-Folder";
            rootFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + rootFolder.Name;
            rootFolder.FolderType = SysFolderType.NTFS_FOLDER;
            FolderID rootFolderId = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), OrphanFolderNodeNumber.ToString());

            rootFolderId.FolderNodeNumber = OrphanFolderNodeNumber;
            rootFolder.FolderID = rootFolderId;
            rootFolder.ParentFolderID = RootFolderNodeNumberInexFAT;

            RaiseFolderFoundEvent(rootFolder);
            return isSuccess;
        }

        /// <summary>
        /// Raises the FolderFound event.
        /// </summary>
        /// <param name="folder"><see cref="SysFolder"/> object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            bool isFolderProcessed = false;
            bool isFolderProcessed1 = false;
            bool isFolderProcessed2 = false;
            if (folder != null)
            {
                if (_allFolders == null)
                    _allFolders = new Dictionary<long, Dictionary<long, object>>();

                // The test reduces to: the folder is the root, or its parent is the root, or its
                // parent is already registered. Such folders are added and reported; any other
                // folder is held in _allPendingFolders. Example: the orphan folder (node -1,
                // parent 0) is accepted at once, while a folder whose parent node 12 was never
                // registered is held back.
                if (!(folder.FolderID.FolderNodeNumber != RootFolderNodeNumberInexFAT && folder.ParentFolderID != RootFolderNodeNumberInexFAT) || _allFolders.ContainsKey(folder.ParentFolderID))
                {
                    AddFolder(folder, ref _allFolders);
                    if (eFolderFoundEvent != null)
                        eFolderFoundEvent(folder);

                    isFolderProcessed = true;
                }
                else
                {
                    // A held-back folder is keyed by its node number; if that number already
                    // belongs to a registered folder, it is also recorded in _allDuplicateFolders.
                    if (_allPendingFolders == null)
                        _allPendingFolders = new Dictionary<long, SysFolder>();

                    isFolderProcessed1 = true;
                    if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    }
                    else
                        isFolderProcessed1 = true;

                    // Checks if such entry is in the folder list.
                    if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (_allDuplicateFolders == null)
                            _allDuplicateFolders = new Dictionary<long, SysFolder>();

                        _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        isFolderProcessed2 = true;
                    }
                }

                // Report slots follow the outcome: slot 2 receives accepted folders, slot 4
                // duplicates and slot 6 held-back folders. These writers exist only when the
                // constructor created them under the same setting.
                if (ConfigurationSettings.IsCSVReportGeneratedForexFAT)
                {
                    if (isFolderProcessed)
                    {
                        _csvWriter[2].AddRow(folder);
                    }
                    if (isFolderProcessed2)
                    {
                        _csvWriter[4].AddRow(folder);
                    }
                    if (isFolderProcessed1)
                    {
                        _csvWriter[6].AddRow(folder);
                    }
                }
            }
        }

        /// <summary>
        /// Raise FileFoundEvent.
        /// </summary>
        /// <param name="file"><see cref="SysFile"/> object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFileFoundEvent(SysFile file)
        {
            bool isFileProcessed = false;
            bool isFileProcessed1 = false;
            bool isFileProcessed2 = false;
            bool isFileProcessed3 = false;
            if (file != null)
            {
                if (_allFiles == null)
                    _allFiles = new HashSet<long>();

                // A file is accepted when its parent is the root (node 0) or a registered folder.
                // Otherwise it is parked in _allPendingFiles and, if its node number is already a
                // known file, also recorded as a duplicate.
                if (file.FileID.ParentFolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT || _allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    AddFile(file, ref _allFiles);

                    isFileProcessed = true;

                    if (eFileFoundEvent != null)
                        eFileFoundEvent(file);
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<long, SysFile>();

                    isFileProcessed1 = true;
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    // Checks if such entry is in the file list.
                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<long, SysFile>();

                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        isFileProcessed2 = true;
                    }
                }

                // Slot 1 gets accepted files, slot 3 duplicate files and slot 5 parked files.
                if (ConfigurationSettings.IsCSVReportGeneratedForexFAT)
                {
                    if (isFileProcessed)
                    {
                        _csvWriter[1].AddRow(file);
                    }
                    if (isFileProcessed2)
                    {
                        _csvWriter[3].AddRow(file);
                    }
                    if (isFileProcessed1)
                    {
                        _csvWriter[5].AddRow(file);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the absolute path of the specified node.
        /// </summary>
        /// <param name="node">Current node instance.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPath(object node)
        {
            bool isSuccess = false;
            // For folders, this builds FolderPath and PathSequence, the map from node number to
            // name for the folder and its ancestors. Direct children of the root get their path at
            // once; deeper folders walk upward through _allFolders.
            if (node is SysFolder)
            {
                SysFolder currentNode = (node as SysFolder);
                if (currentNode.PathSequence == null)
                    currentNode.PathSequence = new Dictionary<long, string>();
                // ParentFolderID 0 covers both the root itself (node 0) and its direct children.
                // The path prefix is the partition label, then the drive letter in parentheses,
                // then \Partition(exFAT).
                if (currentNode.ParentFolderID == 0)
                {
                    if (currentNode.FolderID.FolderNodeNumber == 0)//Its root folder.
                    {
                        currentNode.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)";
                    }
                    else
                    {
                        currentNode.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)\\" + currentNode.Name;
                    }
                    currentNode.PathSequence.Add(currentNode.FolderID.FolderNodeNumber, currentNode.Name);

                    if (_allFolders.ContainsKey(currentNode.ParentFolderID))
                    {
                        currentNode.PathSequence.Add(currentNode.ParentFolderID, (_allFolders[currentNode.ParentFolderID][currentNode.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    isSuccess = true;
                    string path = "";

                    // The walk starts from the orphan folder and switches to the real parent only
                    // if that parent is registered, so an item under an unknown parent ends up
                    // beneath Orphan-Folder.
                    SysFolder parent = _allFolders[-1][-1] as SysFolder; //orphan folder.
                    if (_allFolders.ContainsKey(currentNode.ParentFolderID))//if parent exists, then take its node.
                        parent = _allFolders[currentNode.ParentFolderID][currentNode.ParentFolderID] as SysFolder;

                    currentNode.PathSequence.Add(currentNode.FolderID.FolderNodeNumber, currentNode.Name);

                    // Each pass prepends the current ancestor's name to path and moves one level
                    // up. Example: folder C under B under A under the root gives path "\B", then
                    // "\A\B", and on reaching node 0 FolderPath becomes the prefix + "\A\B\C".
                    while (isSuccess) // Traverse upwards until the parent are done.
                    {
                        if (_isStopScan)
                        {
                            break;
                        }
                        if (parent.FolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT) // If its a root sector,
                        {
                            currentNode.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)" + path + @"\" + currentNode.Name;
                            currentNode.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                            break;
                        }
                        else //else create upward pyramid.
                        {
                            path = @"\" + parent.Name + path;
                            currentNode.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);

                            if (_allFolders.ContainsKey(parent.ParentFolderID))
                                parent = _allFolders[parent.ParentFolderID][parent.ParentFolderID] as SysFolder;
                            else
                            {
                                // When an ancestor's own parent is unregistered, that ancestor's
                                // stored FolderPath becomes the base. Substring(parent.Name.Length
                                // + 1) removes the leading "\" and its name from path, so the name
                                // is not written twice.
                                currentNode.FolderPath = parent.FolderPath + path.Substring(parent.Name.Length + 1) + @"\" + currentNode.Name;
                                currentNode.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                                break;
                            }
                        }

                    }
                    isSuccess = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile file = (node as SysFile);

                // Files use the same upward walk, starting from the file's parent. The parent's
                // name is appended explicitly because the loop begins at the grandparent, and a
                // file's FolderPath ends with the file name, so it is the file's full path.
                SysFolder parent = _allFolders[-1][-1] as SysFolder; //orphan folder.
                if (_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))//if parent exists, then take its node.
                {
                    parent = _allFolders[file.FileID.ParentFolderID.FolderNodeNumber][file.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }
                if (parent.ParentFolderID == RootFolderNodeNumberInexFAT) //if no more parent.
                {
                    if (parent.FolderID.FolderNodeNumber == 0) //its in root.
                    {
                        file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)\\" + file.Name;
                    }
                    else
                    {
                        file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)\\" + parent.Name + @"\" + file.Name;
                    }
                }
                else
                {
                    isSuccess = true;
                    string path = "";
                    SysFolder parentsParent = _allFolders[-1][-1] as SysFolder; //orphan folder.

                    if (_allFolders.ContainsKey(parent.ParentFolderID))//if parent exists, then take its node.
                        parentsParent = _allFolders[parent.ParentFolderID][parent.ParentFolderID] as SysFolder;

                    while (isSuccess)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }
                        if (parentsParent.FolderID.FolderNodeNumber == RootFolderNodeNumberInexFAT)
                        {
                            // Hence obtained parent in root directory.
                            file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)" + path + @"\" + parent.Name + @"\" + file.Name;
                            break;
                        }

                        // Keep Upward traversing.
                        path = @"\" + parentsParent.Name + path;
                        if (_allFolders.ContainsKey(parentsParent.ParentFolderID))//if parent exists, then take its node.
                            parentsParent = _allFolders[parentsParent.ParentFolderID][parentsParent.ParentFolderID] as SysFolder;
                        else
                        {
                            file.FolderPath = parentsParent.FolderPath + path.Substring(parentsParent.Name.Length + 1) + @"\" + parent.Name + @"\" + file.Name;
                            break;
                        }
                    }
                    isSuccess = true;
                }
                // The finished path is appended to FilePath, so a file that passes through here
                // twice collects one entry per pass.
                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                file.FilePath.Add(file.FolderPath);
            }
            return isSuccess;
        }

        /// <summary>
        /// Adds the specified folder to the global folder list.
        /// </summary>
        /// <param name="folder">Folder instance.</param>
        /// <param name="allFolders">All folders list to be updated.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolder(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool isSuccess = false;
            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();

                if (folder.FolderID.FolderNodeNumber == 0)
                    folder.Name = "Partition(exFAT)";// As root folder name is empty. Here explicetily it is set as Partition

                // ReadPath runs before registration, so the folder's own node number is not yet in
                // _allFolders while its path is being built.
                ReadPath(folder);
                // While the folder's node number is already taken in the map, fresh numbers are
                // drawn from _nodeIterator, the same counter that numbers parsed entries.
                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    FolderID folderId = folder.FolderID;
                    folderId.FolderNodeNumber = _nodeIterator++;
                }
                // The folder is registered as its own outer key, with an inner dictionary holding
                // the folder under that same key. Files added later go into this inner dictionary,
                // which is why lookups read _allFolders[n][n].
                if (!_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    _allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);
                isSuccess = true;
            }

            return isSuccess;
        }

        /// <summary>
        /// Adds the specified file to the global file list.
        /// </summary>
        /// <param name="file">File instance.</param>
        /// <param name="allFiles">list of all files to be updated.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFile(SysFile file, ref HashSet<long> allFiles)
        {
            bool isSuccess = false;
            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                ReadPath(file);

                // Colliding file numbers are replaced from _nodeIterator, so file and folder
                // numbers come from one sequence.
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID fileId = file.FileID;
                    fileId.FileNodeNumber = _nodeIterator++;
                }
                // The parent's outer entry is created if it is missing, so a file can register
                // under a folder number that has no folder object yet.
                if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();

                _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);

                // _allFiles tracks file node numbers only and serves the collision and duplicate
                // checks.
                _allFiles.Add(file.FileID.FileNodeNumber);

                isSuccess = true;
            }

            return isSuccess;
        }

        /// <summary>
        /// Adds a folder to pending state
        /// </summary>
        /// <param name="currentFolder">Instance of <see cref="SysFolder"/>.</param>
        /// <param name="clusterNumber">Cluster Number.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolderToPendingState(SysFolder currentFolder, uint clusterNumber)
        {
            bool isSuccess = true;
            if (_allPendingFolders == null)
                _allPendingFolders = new Dictionary<long, SysFolder>();

            // The folder and its first cluster are queued under the same node number, so
            // ProcessPendingFolders can pair each folder with the cluster where its entries start.
            _allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);

            if (_allPendingFolderClusters == null)
                _allPendingFolderClusters = new Dictionary<long, uint>();

            _allPendingFolderClusters.Add(currentFolder.FolderID.FolderNodeNumber, clusterNumber);
            return isSuccess;
        }

        /// <summary>
        /// Reads the root directory.
        /// </summary>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadRootDirectory()
        {
            bool isSuccess = false;
            long rootDirectoryOffset;
            isSuccess = GetRootDirectoryDiskOffset(_volumeBootRecord, out rootDirectoryOffset);
            if (isSuccess)
            {
                byte[] buffer = null;
                // One cluster is read here; ReadAllEntries follows the FAT from
                // RootDirectoryFirstCluster when the root directory continues past it.
                isSuccess = _sysStorageReaderInstance.Read(out buffer, rootDirectoryOffset, (int)(_currentPartitionInfo.BytesPerCluster));
                if (isSuccess)
                {
                    isSuccess = ReadAllEntries(ref buffer, RootFolderNodeNumberInexFAT, (uint)_volumeBootRecord.Value.RootDirectoryFirstCluster, false, false);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Process all the pending folders.
        /// </summary>
        /// <param name="pendingFolders">A list holds the pending folders.</param>
        /// <param name="pendingFoldersCluster">Collection hold cluster numbers.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessPendingFolders(Dictionary<long, SysFolder> pendingFolders, Dictionary<long, uint> pendingFoldersCluster)
        {
            bool isSuccess = true;
            SysFolder pendingFolder = null;
            long parentNodeNumber = -1;
            uint clusterAddress = 0;

            // Progress is measured against the queue size on entry plus one. Parsing adds new
            // folders, so the ratio can pass 100; such values are not reported, and exactly 100 is
            // shown as 90. Example: 9 queued folders give a divisor of 10 and 20 percent on the
            // first pass.
            int prog = 1;
            int iteration = 1;
            if (pendingFolders != null && pendingFolders.Count > 0)
                iteration = pendingFolders.Count + 1;

            int percent = 0;
            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (_isStopScan)
                {
                    break;
                }

                prog++;

                percent = (int)((prog * 100.0) / iteration);
                if (eUpdatePercent != null)
                {
                    if (percent >= 0 && percent <= 100)
                    {
                        if (percent == 100)
                            percent = 90;

                        eUpdatePercent(percent);
                    }
                }

                // The last key in the dictionary's enumeration order is taken; ElementAt walks the
                // key collection to reach it on every pass.
                parentNodeNumber = pendingFolders.Keys.ElementAt(pendingFolders.Keys.Count - 1);//Take the last key.
                if (pendingFolders.ContainsKey(parentNodeNumber))
                {
                    pendingFolder = pendingFolders[parentNodeNumber];
                    isSuccess = pendingFolders.Remove(pendingFolder.FolderID.FolderNodeNumber);
                }

                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0 && pendingFoldersCluster.ContainsKey(parentNodeNumber))
                {
                    clusterAddress = pendingFoldersCluster[parentNodeNumber];
                    isSuccess = pendingFoldersCluster.Remove(parentNodeNumber);
                }

                // A first cluster of 0, 1 or an end-of-chain marker gives no cluster to read, so
                // the folder is dropped from the queue without parsing.
                if (!IsClusterChainEnd(clusterAddress))
                {
                    if (_allProcessedFolderNodeNumbers == null)
                        _allProcessedFolderNodeNumbers = new List<long>();

                    // _allProcessedFolderNodeNumbers stops the same node number from being read
                    // twice in the normal scan.
                    if (!_allProcessedFolderNodeNumbers.Contains(parentNodeNumber))
                    {
                        _allProcessedFolderNodeNumbers.Add(parentNodeNumber);
                        long diskOffset = -1;
                        isSuccess = GetDiskOffsetFrom(_volumeBootRecord, clusterAddress, out diskOffset);
                        if (isSuccess)
                        {
                            byte[] buffer = null;
                            isSuccess = _sysStorageReaderInstance.Read(out buffer, diskOffset, (int)(_currentPartitionInfo.BytesPerCluster));
                            if (isSuccess)
                            {
                                // Passing the folder's Deleted flag marks everything found inside
                                // a deleted folder as deleted too.
                                isSuccess = ReadAllEntries(ref buffer, parentNodeNumber, (uint)clusterAddress, pendingFolder.Deleted);
                            }
                        }
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads all the directories and files in the current cluster.
        /// </summary>
        /// <param name="buffer">Buffer that needs to be analysed.</param>
        /// <param name="parentNodeNumber">Parent Node Number.</param>
        /// <param name="currentClusterNumber">Current Cluster Number.</param>
        /// <param name="isDeleted">Indicates whether the file/folder is deleted.</param>
        /// <returns>true/false</returns>
        // Parameters - previousNode.....nameLength..........fileSize................name
        //              Return from Recursive call. and previous Recursive call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadAllEntries(ref byte[] buffer, long parentNodeNumber, uint currentClusterNumber, bool isDeleted = false, bool isOtherCluster = false, object previousNode = null, byte previousNameLength = 0, uint previousClusterAddressOfFirstDataBlock = 0, long previousDataLength = -1, string previousName = "", byte previousFlag = 0x00)
        {
            // Entries are parsed 32 bytes at a time, and flag tracks one entry set: 0x01 once the
            // file entry is seen, 0x02 once the stream extension is seen, 0x04 once the name is
            // complete. When all three are set, the node is named and reported and the state is
            // cleared. The previous* parameters carry an unfinished set into the next cluster of
            // the same directory.
            bool isSuccess = true;
            if (buffer != null && buffer.Length != 0)
            {
                int iterator = 0;
                object currentNode = previousNode;
                byte nameLength = previousNameLength;
                uint clusterAddressOfFirstDataBlock = previousClusterAddressOfFirstDataBlock;
                long dataLength = previousDataLength;
                string name = previousName;
                byte flag = previousFlag;

                // The loop stops before a partial trailing entry; a 4096-byte cluster gives 128
                // entries to check.
                while (iterator + 32 <= buffer.Length)
                {
                    if (_isStopScan)
                    {
                        break;
                    }

                    #region Folder - File

                    // File entry in use.
                    if (buffer[iterator] == 0x85)
                    {
                        // 0x85 is the exFAT file directory entry with its in-use bit set; 0x05
                        // below is the same entry with that bit cleared, so its node is always
                        // marked deleted. Each file entry starts a new node and replaces any
                        // unfinished one.
                        flag |= 0x01;
                        InitializeFileDirectoryEntry(buffer, iterator, parentNodeNumber, ref currentNode, isDeleted);
                    }

                    // Deleted File.
                    else if (buffer[iterator] == 0x5)
                    {
                        flag |= 0x01;
                        InitializeFileDirectoryEntry(buffer, iterator, parentNodeNumber, ref currentNode, true);
                    }

                    #endregion

                    #region StreamExtension

                    // Stream extension of a File/Folder (in use or deleted).
                    else if (buffer[iterator] == 0xC0 || buffer[iterator] == 0x40)
                    {
                        // 0xC0 and 0x40 are the stream extension entry in use and not in use. It
                        // supplies the name length, first cluster and data length, and sets
                        // _isNoFatChain for the data-run conversion that follows.
                        flag |= 0x02;
                        InitializeStreamExtensionDirectory(buffer, iterator, out nameLength, out clusterAddressOfFirstDataBlock, out dataLength, true);
                    }

                    #endregion

                    #region FileName

                    // File name of a File/Folder (in use or deleted).
                    else if (buffer[iterator] == 0xC1 || buffer[iterator] == 0x41)
                    {
                        // A file-name entry carries 15 UTF-16 characters (30 bytes starting at
                        // offset 2). NUL padding is stripped, so the name grows by concatenation,
                        // and nameLength only decides when it is complete. Example: "report.txt"
                        // arrives as 10 characters plus 5 NULs and is kept as "report.txt".
                        name += Encoding.Unicode.GetString(buffer, iterator + 2, 30);
                        name = name.Replace("\0", string.Empty);
                        _partialName = name;

                        // The name is complete when the next entry in this buffer is not another
                        // name entry. If this entry is the last in the buffer, completion instead
                        // compares the collected length with nameLength; otherwise the set carries
                        // over into the next cluster.
                        if (nameLength > 0 && iterator + 32 < buffer.Length) // Record beyond chunk length.
                        {
                            bool isValidEntry = false;

                            if (buffer[iterator + 32] == 0xC1) // Non Deleted File/Folder
                                isValidEntry = true;
                            if (buffer[iterator + 32] == 0x41) // Deleted File/Folder
                                isValidEntry = true;

                            if (!isValidEntry)
                                flag |= 0x04;
                        }
                        else if (nameLength > 0 && name.Length >= nameLength) // The set's last name entry ends the chunk.
                            flag |= 0x04;
                    }

                    #endregion

                    // 0x7 = Valid Entry.
                    // Hence there might be a complete entry for Stream Extension and File Name.
                    // Or all those changes might be from buffer from previous entry.
                    if ((flag & 0x07) == 0x07)
                    {
                        // Hence there is complete entry
                        if (currentNode != null)
                        {
                            // Folders are reported and then queued with their first cluster, so
                            // their contents are read later; files get their size, their first
                            // cluster in ReaderStream and their data runs before being reported.
                            if (currentNode is SysFolder) // its Folder
                            {
                                SysFolder folder = (currentNode as SysFolder);
                                folder.ShortName = name;
                                folder.Name = name;
                                RaiseFolderFoundEvent(folder);
                                AddFolderToPendingState(folder, clusterAddressOfFirstDataBlock);
                            }
                            else if (currentNode is SysFile)
                            {
                                SysFile file = (currentNode as SysFile);
                                file.ShortName = name;
                                file.Name = name;
                                // The directory entry gives only the data length, so size on disk
                                // and actual size are both set to it.
                                file.SizeOnDisk = file.ActualSize = dataLength;
                                file.IsDataResident = false;
                                file.ReaderStream = clusterAddressOfFirstDataBlock; // In entire life cycle of file system entry only this code exists. This might be changed in future.

                                //Create Data Run.
                                List<DataRunAttribute> dataRun;
                                // Data runs are built from the first cluster and from the
                                // _isNoFatChain value of the stream extension just parsed, so this
                                // step must run before the next set's stream extension overwrites
                                // that field.
                                isSuccess = ConvertexFATFileClustersChainToDataRuns(file, out dataRun);

                                //Create Data Run in terms of VM to access internal list.
                                file.VMReaderStream = dataRun;
                                RaiseFileFoundEvent(file);
                            }
                        }

                        // Clean up the memory after each record.
                        currentNode = null;
                        // Clearing the state after each completed set keeps the fields of one set
                        // from leaking into the next.
                        nameLength = 0;
                        clusterAddressOfFirstDataBlock = 0;
                        dataLength = 0;
                        name = "";
                        flag = 0x00;
                    }

                    // Type 0x00 with no set in progress marks the end of the directory, so later
                    // bytes are ignored and no further cluster is followed.
                    if (buffer[iterator] == 0x00 && flag == 0x00)
                    {
                        break;
                    }

                    iterator += 32;
                }

                // tries to find the next cluster of folder.
                if (iterator >= buffer.Length)
                {
                    // Only when every entry of this cluster was consumed does the FAT decide
                    // whether the directory continues. The recursive call carries the unfinished
                    // set, so a set split across two clusters still completes; a failed FAT read
                    // yields uint.MaxValue, which counts as the end.
                    uint nextClusterNumber = exFATReader.EndOfClusterChain4;
                    isSuccess = ReadNextClusterFromFAT(currentClusterNumber, out nextClusterNumber);
                    if (!IsClusterChainEnd(nextClusterNumber))
                    {
                        long diskOffset = -1;
                        isSuccess = GetDiskOffsetFrom(_volumeBootRecord, nextClusterNumber, out diskOffset);
                        if (isSuccess)
                        {
                            isSuccess = _sysStorageReaderInstance.Read(out buffer, diskOffset, (int)(_currentPartitionInfo.BytesPerCluster));
                            if (isSuccess)
                                ReadAllEntries(ref buffer, parentNodeNumber, nextClusterNumber, isDeleted, true, currentNode, nameLength, clusterAddressOfFirstDataBlock, dataLength, name, flag);

                        }
                    }
                }
            }
            return isSuccess;
        }

        #region Formatted Scan

        /// <summary>
        /// Performs the formatted scan on the specified parition.
        /// </summary>
        /// <param name="p_objScanParams">Scan params.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            // The processed-offset set is dropped here because Reset does not clear it; it has to
            // start empty, since the sweep skips every offset it contains.
            _allProcessedDiskOffsets = null;
            m_boolIsRawFilesNodeCreated = false;
            _isStopScan = false;
            bool isSuccess = false;
            Reset();
            // Order: first the root directory and the folders reachable from it are parsed,
            // recording their clusters as processed. Then the pending queues are cleared so the
            // sweep starts clean. The sweep then finds orphaned directories and raw signatures,
            // and raw files are rebuilt last from the offsets it collected.
            isSuccess = ReadRootDirectoryFormattedScan();
            if (isSuccess)
            {
                isSuccess = ProcessPendingFoldersFormattedScan(_allPendingFolders, _allPendingFolderClusters);

                if (_allPendingFolders != null) _allPendingFolders.Clear();
                if (_allPendingFolderClusters != null) _allPendingFolderClusters.Clear();

                isSuccess = TraverseRemainingBlock_Improved();

                ProcessRawFilesUsingThreads();

                // Signals RawDataReader that the first full pass over the volume has finished.
                RawDataReader.m_IsFirstSweepThroughVolumeComplete = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Creates a root directory.
        /// </summary>
        /// <param name="folderNodeNumber">Node Number to be given to the folder.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateRootFolder(long folderNodeNumber)
        {
            bool isSuccess = true;

            // In the formatted scan, the root's node number is the root directory's disk offset
            // and the root is its own parent; RaiseFolderFoundEventFormattedScan accepts it
            // because it compares against _rootDirectoryOffsetFormattedScan.
            SysFolder rootFolder = new SysFolder();
            rootFolder.Name = "Partition";
            rootFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + rootFolder.Name + "(exFAT)";
            rootFolder.FolderType = SysFolderType.NTFS_FOLDER;
            FolderID rootFolderId = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), folderNodeNumber.ToString());

            rootFolderId.FolderNodeNumber = folderNodeNumber;
            rootFolder.FolderID = rootFolderId;
            rootFolder.ParentFolderID = folderNodeNumber;

            RaiseFolderFoundEventFormattedScan(rootFolder);
            return isSuccess;
        }

        /// <summary>
        /// Creates the orphan folder.
        /// </summary>
        /// <param name="parentFolderNodeNumber">Parent folder node Number.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateOrphanFolder(long parentFolderNodeNumber)
        {
            bool isSuccess = true;

            // The orphan folder keeps node -1, but in the formatted scan its parent is the given
            // root offset instead of 0.
            SysFolder orphanFolder = new SysFolder();
            orphanFolder.Name = "Orphan-Folder";
            orphanFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + orphanFolder.Name;
            orphanFolder.FolderType = SysFolderType.NTFS_FOLDER;
            FolderID rootFolderId = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), OrphanFolderNodeNumber.ToString());

            rootFolderId.FolderNodeNumber = OrphanFolderNodeNumber;
            orphanFolder.FolderID = rootFolderId;
            orphanFolder.ParentFolderID = parentFolderNodeNumber;

            RaiseFolderFoundEventFormattedScan(orphanFolder);
            return isSuccess;
        }

        /// <summary>
        /// Creates the raw files directory to add the raw files .
        /// </summary>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateRawFilesDirectory()
        {
            bool isSuccess = true;
            // The raw-files folder takes node -2 under the formatted-scan root and is marked
            // deleted; extension folders are created beneath it. The flag set at the end makes the
            // workers create it only once while they hold objectRawFileFolderLock.
            SysFolder rootFolder = new SysFolder();
            rootFolder.Deleted = true;
            rootFolder.Name = "Raw Files";
            rootFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" +
                rootFolder.Name;
            rootFolder.FolderType = SysFolderType.NTFS_FOLDER;
            FolderID rootFolderId = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-2L).ToString());

            rootFolderId.FolderNodeNumber = -2L;
            rootFolder.FolderID = rootFolderId;
            rootFolder.ParentFolderID = _rootDirectoryOffsetFormattedScan;

            RaiseFolderFoundEventFormattedScan(rootFolder);

            m_boolIsRawFilesNodeCreated = true;
            return isSuccess;
        }

        /// <summary>
        /// Create folder for specified extension.
        /// </summary>
        /// <param name="f_intFileTypeID">File type identifier</param>
        /// <param name="p_strFileName">File name.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateExtensionFolder(int f_intFileTypeID, string p_strFileName)
        {
            bool isSuccess = false;
            try
            {
                SysFolder rootFolder = new SysFolder();
                rootFolder.Deleted = true;
                // The folder name is the upper-cased text after the last dot of the first
                // recovered file name, so "photo.jpg" gives "JPG"; a name without a dot gives the
                // whole name upper-cased. The node number is RawDataReader.InverseID of the type
                // ID, the same number AssignParentFolderToFile uses as the parent.
                rootFolder.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                rootFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" +
                    rootFolder.Name;
                rootFolder.FolderType = SysFolderType.NTFS_FOLDER;
                FolderID rootFolderId = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(f_intFileTypeID).ToString());

                rootFolderId.FolderNodeNumber = RawDataReader.InverseID(f_intFileTypeID);
                rootFolder.FolderID = rootFolderId;
                rootFolder.ParentFolderID = -2L;

                RaiseFolderFoundEventFormattedScan(rootFolder);

                isSuccess = true;
            }
            catch (Exception e)
            {
                // On failure the error is logged and false is returned, so the caller does not
                // assign the file to a folder.
                LoggerInstance.Error(e);
            }
            return isSuccess;
        }

        /// <summary>
        /// Assigns Parent Folder to File.
        /// </summary>
        /// <param name="p_intFileTypeID">File type ID.</param>
        /// <param name="f_objFileFromRaw">File instance.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssignParentFolderToFile(int p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            long parentFolderNodeNumber = -1;

            parentFolderNodeNumber = RawDataReader.InverseID(p_intFileTypeID);
            f_objFileFromRaw.Deleted = true;

            // A fresh FileID replaces whatever the raw reader set: the file takes the next
            // _nodeIterator value and the extension folder's node number as its parent. Callers
            // hold objectRawFileFolderLock, so this read-and-increment does not interleave across
            // worker threads.
            f_objFileFromRaw.FileID = new FileID();
            f_objFileFromRaw.FileID.FileNodeNumber = _nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), parentFolderNodeNumber.ToString());
            ++_nodeIterator;

            RaiseFileFoundEventFormattedScan(f_objFileFromRaw);
        }

        /// <summary>
        /// Reads the absolute path of the specified node.
        /// </summary>
        /// <param name="node">Current node instance.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPathFormattedScan(object node)
        {
            bool isSuccess = false;
            // This is the same upward walk as ReadPath, except that the root is recognised by
            // _rootDirectoryOffsetFormattedScan instead of node 0, because the formatted scan keys
            // the root by its disk offset.
            if (node is SysFolder)
            {
                SysFolder currentNode = (node as SysFolder);
                if (currentNode.PathSequence == null)
                    currentNode.PathSequence = new Dictionary<long, string>();
                if (currentNode.ParentFolderID == _rootDirectoryOffsetFormattedScan)//it means the root folder.
                {
                    if (currentNode.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)//Its root folder.
                    {
                        currentNode.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)";
                    }
                    else
                    {
                        currentNode.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)\\" + currentNode.Name;
                    }
                    currentNode.PathSequence.Add(currentNode.FolderID.FolderNodeNumber, currentNode.Name);

                    if (_allFolders.ContainsKey(currentNode.ParentFolderID))
                    {
                        currentNode.PathSequence.Add(currentNode.ParentFolderID, (_allFolders[currentNode.ParentFolderID][currentNode.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    isSuccess = true;
                    string path = "";

                    SysFolder parent = _allFolders[-1][-1] as SysFolder; //orphan folder.
                    if (_allFolders.ContainsKey(currentNode.ParentFolderID))//if parent exists, then take its node.
                        parent = _allFolders[currentNode.ParentFolderID][currentNode.ParentFolderID] as SysFolder;

                    currentNode.PathSequence.Add(currentNode.FolderID.FolderNodeNumber, currentNode.Name);

                    while (isSuccess) // Traverse upwards until the parent are done.
                    {
                        if (_isStopScan)
                        {
                            break;
                        }
                        if (parent.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan) // If its a root sector,
                        {
                            currentNode.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)" + path + @"\" + currentNode.Name;
                            currentNode.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                            break;
                        }
                        else //else create upward pyramid.
                        {
                            path = @"\" + parent.Name + path;
                            currentNode.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                            if (_allFolders.ContainsKey(parent.ParentFolderID))
                                parent = _allFolders[parent.ParentFolderID][parent.ParentFolderID] as SysFolder;
                            else
                            {
                                currentNode.FolderPath = parent.FolderPath + path.Substring(parent.Name.Length + 1) + @"\" + currentNode.Name;
                                currentNode.PathSequence.Add(parent.FolderID.FolderNodeNumber, parent.Name);
                                break;
                            }
                        }

                    }
                    isSuccess = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile file = (node as SysFile);

                SysFolder parent = _allFolders[-1][-1] as SysFolder; //orphan folder.
                if (_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))//if parent exists, then take its node.
                {
                    parent = _allFolders[file.FileID.ParentFolderID.FolderNodeNumber][file.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }
                if (parent.ParentFolderID == _rootDirectoryOffsetFormattedScan) //if no more parent.
                {
                    if (parent.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan) //its in root.
                    {
                        file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)\\" + file.Name;
                    }
                    else
                    {
                        file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)\\" + parent.Name + @"\" + file.Name;
                    }
                }
                else
                {
                    isSuccess = true;
                    string path = "";
                    SysFolder parentsParent = _allFolders[-1][-1] as SysFolder;//orphan folder.

                    if (_allFolders.ContainsKey(parent.ParentFolderID))//if parent exists, then take its node.
                        parentsParent = _allFolders[parent.ParentFolderID][parent.ParentFolderID] as SysFolder;

                    while (isSuccess)
                    {
                        if (_isStopScan)
                        {
                            break;
                        }
                        if (parentsParent.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        {
                            // Hence obtained parent in root directory.
                            file.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")\\Partition(exFAT)" + path + @"\" + parent.Name + @"\" + file.Name;
                            break;
                        }

                        // Keep Upward traversing.
                        path = @"\" + parentsParent.Name + path;
                        if (_allFolders.ContainsKey(parentsParent.ParentFolderID))//if parent exists, then take its node.
                            parentsParent = _allFolders[parentsParent.ParentFolderID][parentsParent.ParentFolderID] as SysFolder;
                        else
                        {
                            file.FolderPath = parentsParent.FolderPath + path.Substring(parentsParent.Name.Length + 1) + @"\" + parent.Name + @"\" + file.Name;
                            break;
                        }
                    }
                    isSuccess = true;
                }
                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                file.FilePath.Add(file.FolderPath);
            }
            return isSuccess;
        }

        /// <summary>
        /// Adds the specified folder to the global folder list.
        /// </summary>
        /// <param name="folder">Folder instance.</param>
        /// <param name="allFolders">All folders list to be updated.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolderFormattedScan(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool isSuccess = false;
            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();

                if (folder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                    folder.Name = "Partition(exFAT)";// As root folder name is empty. Here explicetily it is set as Partition

                // The path is computed first because it is also the deduplication key: a folder
                // whose FolderPath equals any path already in RegisteredPath is not registered,
                // and false is returned. The check is a linear scan over a list that grows with
                // every item added.
                ReadPathFormattedScan(folder);

                //Begin - To avoid duplication of entries in the exFAT.. Recently added for Backup Files of XP, Vista in Win 7
                if (RegisteredPath != null &&
                    RegisteredPath.Count > 0)
                {
                    foreach (string Path in RegisteredPath)
                    {
                        if (string.Equals(Path, folder.FolderPath))
                        {
                            return false;
                        }
                    }
                }
                // End - To avoid duplication of entries in the exFAT.. Recently added for Backup Files of XP, Vista in Win 7

                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    FolderID folderId = folder.FolderID;
                    folderId.FolderNodeNumber = _nodeIterator++;
                }
                if (!_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    _allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                // Folder and file paths share one list, and a file's FolderPath already ends in
                // its name, so a file and a folder with the same full path also collide.
                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();

                if (RegisteredPath != null)
                    RegisteredPath.Add(folder.FolderPath);
                isSuccess = true;
            }

            return isSuccess;
        }

        /// <summary>
        /// Raises the FolderFound event.
        /// </summary>
        /// <param name="folder"><see cref="SysFolder"/> object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFolderFoundEventFormattedScan(SysFolder folder)
        {
            bool isFolderProcessed = false;
            bool isFolderProcessed1 = false;
            bool isFolderProcessed2 = false;
            if (folder != null)
            {
                if (_allFolders == null)
                    _allFolders = new Dictionary<long, Dictionary<long, object>>();

                // The acceptance rule matches RaiseFolderFoundEvent, with the root offset in place
                // of 0. The result of AddFolderFormattedScan is not checked, so eFolderFoundEvent
                // fires and slot 2 is written even when the folder was dropped as a repeated path.
                if (!(folder.FolderID.FolderNodeNumber != _rootDirectoryOffsetFormattedScan && folder.ParentFolderID != _rootDirectoryOffsetFormattedScan) || _allFolders.ContainsKey(folder.ParentFolderID))
                {
                    AddFolderFormattedScan(folder, ref _allFolders);
                    if (eFolderFoundEvent != null)
                        eFolderFoundEvent(folder);

                    isFolderProcessed = true;
                }
                else
                {
                    if (_allPendingFolders == null)
                        _allPendingFolders = new Dictionary<long, SysFolder>();

                    isFolderProcessed1 = true;
                    if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    }
                    else
                        isFolderProcessed1 = true;

                    // Checks if such entry is in the folder list.
                    if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (_allDuplicateFolders == null)
                            _allDuplicateFolders = new Dictionary<long, SysFolder>();

                        _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        isFolderProcessed2 = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForexFAT)
                {
                    if (isFolderProcessed)
                    {
                        _csvWriter[2].AddRow(folder);
                    }
                    if (isFolderProcessed2)
                    {
                        _csvWriter[4].AddRow(folder);
                    }
                    if (isFolderProcessed1)
                    {
                        _csvWriter[6].AddRow(folder);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the specified file to the global file list.
        /// </summary>
        /// <param name="file">File instance.</param>
        /// <param name="allFiles">list of all files to be updated.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFileFormattedScan(SysFile file, ref HashSet<long> allFiles)
        {
            bool isSuccess = false;
            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                // The path is computed first, then checked against RegisteredPath as for folders;
                // a file whose full path is already registered is not added, and false is
                // returned.
                ReadPathFormattedScan(file);

                // Dedup of exFAT Files
                if (RegisteredPath != null &&
                    RegisteredPath.Count > 0)
                {
                    foreach (string Path in RegisteredPath)
                    {
                        if (string.Equals(Path, file.FolderPath))
                        {
                            return (isSuccess = false);
                        }
                    }
                }

                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    FileID fileId = file.FileID;
                    fileId.FileNodeNumber = _nodeIterator++;
                }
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

                isSuccess = true;
            }

            return isSuccess;

        }

        /// <summary>
        /// Raise FileFoundEvent.
        /// </summary>
        /// <param name="file"><see cref="SysFile"/> object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFileFoundEventFormattedScan(SysFile file)
        {
            bool isFileProcessed = false;
            bool isFileProcessed1 = false;
            bool isFileProcessed2 = false;
            bool isFileProcessed3 = false;
            if (file != null)
            {
                if (_allFiles == null)
                    _allFiles = new HashSet<long>();

                // A file is accepted if its parent is the root offset or any registered folder.
                // Entries found by the sweep are parsed with parent -1, the orphan folder, so they
                // are accepted and land under Orphan-Folder.
                if (file.FileID.ParentFolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan || _allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    AddFileFormattedScan(file, ref _allFiles);

                    isFileProcessed = true;

                    if (eFileFoundEvent != null)
                        eFileFoundEvent(file);
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<long, SysFile>();

                    isFileProcessed1 = true;
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    // Checks if such entry is in the file list.
                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<long, SysFile>();

                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        isFileProcessed2 = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForexFAT)
                {
                    if (isFileProcessed)
                    {
                        _csvWriter[1].AddRow(file);
                    }
                    if (isFileProcessed2)
                    {
                        _csvWriter[3].AddRow(file);
                    }
                    if (isFileProcessed1)
                    {
                        _csvWriter[5].AddRow(file);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the root directory for formatted scan.
        /// </summary>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadRootDirectoryFormattedScan()
        {
            bool isSuccess = false;
            long rootDirectoryOffset;
            isSuccess = GetRootDirectoryDiskOffset(_volumeBootRecord, out rootDirectoryOffset);
            if (isSuccess)
            {
                byte[] buffer = null;
                // The root cluster's offset is recorded as processed below, so the later sweep
                // does not parse it a second time.
                isSuccess = _sysStorageReaderInstance.Read(out buffer, rootDirectoryOffset, (int)(_currentPartitionInfo.BytesPerCluster));

                if (_allProcessedDiskOffsets == null)
                    _allProcessedDiskOffsets = new HashSet<long>();

                if (!_allProcessedDiskOffsets.Contains(rootDirectoryOffset))
                    _allProcessedDiskOffsets.Add(rootDirectoryOffset);

                // This offset becomes the root's node number. It must be set before
                // CreateRootFolder, because the path and acceptance checks compare against it.
                _rootDirectoryOffsetFormattedScan = rootDirectoryOffset;

                isSuccess = CreateRootFolder(rootDirectoryOffset);
                if (isSuccess)
                {
                    isSuccess = CreateOrphanFolder(rootDirectoryOffset);
                    if (isSuccess)
                    {
                        // The FAT lookup for any continuation of the root directory therefore
                        // starts from the entry of cluster 2.
                        isSuccess = ReadAllEntriesFormattedScan(ref buffer, rootDirectoryOffset, 0x00000002/*dummy cluster number*/);
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads all the directories and files in the current cluster.
        /// </summary>
        /// <param name="buffer">Buffer that needs to be analysed.</param>
        /// <param name="parentNodeNumber">Parent Node Number.</param>
        /// <param name="currentClusterNumber">Current Cluster Number.</param>
        /// <param name="isDeleted">Indicates whether the file/folder is deleted.</param>
        /// <returns>true/false</returns>
        // Parameters - previousNode.....nameLength..........fileSize................name
        //              Return from Recursive call. and previous Recursive call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadAllEntriesFormattedScan(ref byte[] buffer, long parentNodeNumber, uint currentClusterNumber, bool isDeleted = false, bool isOtherCluster = false, object previousNode = null, byte previousNameLength = 0, uint previousClusterAddressOfFirstDataBlock = 0, long previousDataLength = -1, string previousName = "")
        {
            bool isSuccess = true;
            if (buffer != null && buffer.Length != 0)
            {
                int iterator = 0;
                object currentNode = previousNode;
                byte nameLength = previousNameLength;
                uint clusterAddressOfFirstDataBlock = previousClusterAddressOfFirstDataBlock;
                long dataLength = previousDataLength;
                string name = previousName;
                // Unlike the normal parser, the flag is rebuilt from the carried state: 0x01 if a
                // node was carried, 0x02 if a name length was. The name-complete bit is not
                // carried, and completion happens only when a following entry in the same buffer
                // is not a name entry.
                byte flag = (byte)((previousNode != null ? 0x01 : 0x00) | (previousNameLength > 0 ? 0x02 : 0x00));

                while (iterator + 32 <= buffer.Length)
                {
                    if (_isStopScan)
                    {
                        break;
                    }

                    #region Folder - File

                    // File entry in use.
                    if (buffer[iterator] == 0x85)
                    {
                        flag |= 0x01;
                        InitializeFileDirectoryEntry(buffer, iterator, parentNodeNumber, ref currentNode, isDeleted);
                    }

                    // Deleted File.
                    else if (buffer[iterator] == 0x5)
                    {
                        // An exception while decoding a deleted file entry ends parsing of this
                        // buffer with a true result, so a damaged cluster found by the sweep does
                        // not stop the scan.
                        flag |= 0x01;
                        try
                        {
                            InitializeFileDirectoryEntry(buffer, iterator, parentNodeNumber, ref currentNode, true);
                        }
                        catch (Exception)
                        {
                            return true;
                        }
                    }

                    #endregion

                    #region StreamExtension

                    // Stream extension of a File/Folder (in use or deleted).
                    else if (buffer[iterator] == 0xC0 || buffer[iterator] == 0x40)
                    {
                        flag |= 0x02;
                        InitializeStreamExtensionDirectory(buffer, iterator, out nameLength, out clusterAddressOfFirstDataBlock, out dataLength, true);
                    }
                    #endregion

                    #region FileName

                    // File name of a File/Folder (in use or deleted).
                    else if (buffer[iterator] == 0xC1 || buffer[iterator] == 0x41)
                    {
                        name += Encoding.Unicode.GetString(buffer, iterator + 2, 30);
                        name = name.Replace("\0", string.Empty);
                        _partialName = name;
                        if (nameLength > 0 && iterator + 32 < buffer.Length) // Record beyond chunk length.
                        {
                            bool isValidEntry = false;

                            if (buffer[iterator + 32] == 0xC1) // Non Deleted File/Folder
                                isValidEntry = true;
                            if (buffer[iterator + 32] == 0x41) // Deleted File/Folder
                                isValidEntry = true;

                            if (!isValidEntry)
                                flag |= 0x04;
                        }
                    }
                    #endregion

                    // 0x7 = Valid Entry.
                    // Hence there might be a complete entry for Stream Extension and File Name.
                    // Or all those changes might be from buffer from previous entry.
                    if ((flag & 0x07) == 0x07)
                    {
                        if (currentNode != null) // Hence there is complete entry
                        {
                            if (currentNode is SysFolder) // its Folder
                            {
                                SysFolder folder = (currentNode as SysFolder);
                                folder.ShortName = name;
                                folder.Name = name;

                                RaiseFolderFoundEventFormattedScan(folder);
                                AddFolderToPendingState(folder, clusterAddressOfFirstDataBlock);
                            }
                            else if (currentNode is SysFile)
                            {
                                SysFile file = (currentNode as SysFile);
                                file.ShortName = name;
                                file.Name = name;
                                file.SizeOnDisk = file.ActualSize = dataLength;
                                file.IsDataResident = false;
                                file.ReaderStream = clusterAddressOfFirstDataBlock; // In entire life cycle of file system entry only this code exists. This might be changed in future.

                                List<DataRunAttribute> dataRun;
                                isSuccess = ConvertexFATFileClustersChainToDataRuns(file, out dataRun);

                                //For VHD
                                if (dataRun != null && dataRun.Count > 0)
                                {
                                    // The disk offset of every data run of every recovered file is
                                    // gathered in m_VHDInternalData, each offset kept once.
                                    foreach (var run in dataRun)
                                    {
                                        if (m_VHDInternalData == null)
                                            m_VHDInternalData = new List<long>();

                                        if (!m_VHDInternalData.Contains(run.VCNOffset))
                                            m_VHDInternalData.Add(run.VCNOffset);
                                    }
                                }

                                //Create Data Run in terms of VM to access internal list.
                                file.VMReaderStream = dataRun;
                                RaiseFileFoundEventFormattedScan(file);
                            }
                        }

                        // Clean up the memory after each record.
                        currentNode = null;
                        nameLength = 0;
                        clusterAddressOfFirstDataBlock = 0;
                        dataLength = 0;
                        name = "";
                        flag = 0x00;
                    }

                    if (buffer[iterator] == 0x00 && flag == 0x00)
                    {
                        break;
                    }

                    iterator += 32;
                }

                if (iterator >= buffer.Length)// tries to find the next cluster of folder.
                {
                    uint nextClusterNumber = exFATReader.EndOfClusterChain4;
                    isSuccess = ReadNextClusterFromFAT(currentClusterNumber, out nextClusterNumber);
                    if (!IsClusterChainEnd(nextClusterNumber))
                    {
                        long diskOffset = -1;
                        isSuccess = GetDiskOffsetFrom(_volumeBootRecord, nextClusterNumber, out diskOffset);
                        if (isSuccess)
                        {
                            isSuccess = _sysStorageReaderInstance.Read(out buffer, diskOffset, (int)(_currentPartitionInfo.BytesPerCluster));
                            if (isSuccess)
                                ReadAllEntriesFormattedScan(ref buffer, parentNodeNumber, nextClusterNumber, isDeleted, true, currentNode, nameLength, clusterAddressOfFirstDataBlock, dataLength, name);
                        }
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Process all the pending folders for formatted scan.
        /// </summary>
        /// <param name="pendingFolders">A list holds the pending folders.</param>
        /// <param name="pendingFoldersCluster">Collection hold cluster numbers.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessPendingFoldersFormattedScan(Dictionary<long, SysFolder> pendingFolders, Dictionary<long, uint> pendingFoldersCluster)
        {
            bool isSuccess = true;
            SysFolder pendingFolder = null;
            long parentNodeNumber = -1;
            uint clusterAddress = 0;

            int prog = 1;
            int iteration = 1;
            if (pendingFolders != null && pendingFolders.Count > 0)
                iteration = pendingFolders.Count + 1;

            int percent = 0;
            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (_isStopScan)
                {
                    break;
                }

                prog++;

                percent = (int)((prog * 100.0) / iteration);

                // The first key is taken rather than the last. Visited node numbers go into
                // _allProcessedFolderNumbers, which is kept apart from the normal scan's list, and
                // the percentage is computed but not reported.
                parentNodeNumber = pendingFolders.Keys.ElementAt(0);//Take the first key.
                if (pendingFolders.ContainsKey(parentNodeNumber))
                {
                    pendingFolder = pendingFolders[parentNodeNumber];
                    isSuccess = pendingFolders.Remove(pendingFolder.FolderID.FolderNodeNumber);
                }

                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0 && pendingFoldersCluster.ContainsKey(parentNodeNumber))
                {
                    clusterAddress = pendingFoldersCluster[parentNodeNumber];
                    isSuccess = pendingFoldersCluster.Remove(parentNodeNumber);
                }

                if (!IsClusterChainEnd(clusterAddress))
                {
                    if (_allProcessedFolderNumbers == null)
                        _allProcessedFolderNumbers = new List<long>();

                    if (!_allProcessedFolderNumbers.Contains(parentNodeNumber))
                    {
                        _allProcessedFolderNumbers.Add(parentNodeNumber);
                        long diskOffset = -1;
                        isSuccess = GetDiskOffsetFrom(_volumeBootRecord, clusterAddress, out diskOffset);
                        if (isSuccess)
                        {
                            byte[] buffer = null;
                            isSuccess = _sysStorageReaderInstance.Read(out buffer, diskOffset, (int)(_currentPartitionInfo.BytesPerCluster));

                            if (_allProcessedDiskOffsets == null)
                                _allProcessedDiskOffsets = new HashSet<long>();

                            // Each folder cluster read here is marked processed, so the sweep does
                            // not parse it again as an orphaned directory. Only the first cluster
                            // is recorded; continuation clusters reached through the FAT are not.
                            if (!_allProcessedDiskOffsets.Contains(diskOffset))
                                _allProcessedDiskOffsets.Add(diskOffset);

                            if (isSuccess)
                            {
                                isSuccess = ReadAllEntriesFormattedScan(ref buffer, parentNodeNumber, clusterAddress, pendingFolder.Deleted);
                            }
                        }
                    }
                }
            }

            // Clear the pending_list and pending_cluster list.
            if (pendingFoldersCluster != null)
                pendingFoldersCluster.Clear();

            return isSuccess;
        }

        /// <summary>
        /// Traverse each left areas in volume to examine and generate Raw File.
        /// </summary>
        /// <returns>true if succeeded, else false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TraverseRemainingBlock_Improved()
        {
            bool isSuccess = false;
            int intFileExtensionID = 0;

            long rootDirectoryOffset;
            isSuccess = GetRootDirectoryDiskOffset(_volumeBootRecord, out rootDirectoryOffset);

            // The sweep runs from the root directory's disk offset up to one sector before the
            // partition's end (its offset plus TotalSpace), so clusters lying before the root
            // directory are not examined.
            long startOffset = rootDirectoryOffset;
            long endOffSet = _currentPartitionInfo.Offset + _currentPartitionInfo.TotalSpace - _currentPartitionInfo.BytesPerSectors;

            int percent = 0;
            // Start Progress
            if (eUpdatePercent != null)
                eUpdatePercent(percent);

            // Reads 32 MiB (256 × 128 × 1024 = 33,554,432 bytes) at a time and continues only
            // while a whole chunk fits before endOffSet, so a final stretch shorter than that is
            // not read. A chunk whose read gives no buffer is skipped.
            while (startOffset + (256 * 128 * 1024) < endOffSet)
            {
                if (_isStopScan)
                {
                    break;
                }

                byte[] buffer = null;
                try
                {
                    isSuccess = _sysStorageReaderInstance.Read(out buffer, startOffset, (256 * 128 * 1024));
                }
                catch (Exception)
                {
                    //Read from somewhere where we unable to read
                }
                if (buffer == null)
                {
                    startOffset += (256 * 128 * 1024);
                    continue;
                }
                int i = 0;
                // Each chunk is cut into cluster-sized copies; with 4096-byte clusters a full
                // chunk yields 8192 of them, and startOffset + i is each cluster's absolute
                // offset.
                while (i + _currentPartitionInfo.BytesPerCluster <= buffer.Length)
                {
                    byte[] data = new byte[_currentPartitionInfo.BytesPerCluster];
                    Array.Copy(buffer, i, data, 0, _currentPartitionInfo.BytesPerCluster);

                    // Clusters already parsed as directories are skipped; every other cluster is
                    // marked processed before it is examined.
                    if (!_allProcessedDiskOffsets.Contains(startOffset + i))
                    {
                        if (_allProcessedDiskOffsets == null)
                            _allProcessedDiskOffsets = new HashSet<long>();

                        if (!_allProcessedDiskOffsets.Contains(startOffset + i))
                            _allProcessedDiskOffsets.Add(startOffset + i);
                        else
                        {
                            break;
                        }
                        // Check for Stray Files.
                        isSuccess = ExamineClusterForNTFSFiles(ref data, startOffset + i);

                        // A cluster that starts with a file entry, stream extension and name entry
                        // is parsed as an orphaned directory. Parent -1 places its items under
                        // Orphan-Folder, isDeleted true marks them deleted, and any subfolders
                        // found are followed at once through the pending queue.
                        isSuccess = IsDirectoryClusterFound(ref data);
                        if (isSuccess)
                        {
                            isSuccess = ReadAllEntriesFormattedScan(ref data, -1, 0x00000002/*dummy cluster number*/, true, false);
                            if (isSuccess)
                                isSuccess = ProcessPendingFoldersFormattedScan(_allPendingFolders, _allPendingFolderClusters);

                            if (_allPendingFolders != null) _allPendingFolders.Clear();
                            if (_allPendingFolders != null) _allPendingFolderClusters.Clear();
                        }
                        else if (FileTypeSignatures.IsRawDataFound(ref data, out intFileExtensionID) && RawDataReader.CheckDuplication(startOffset + i))
                        {
                            try
                            {
                                // A cluster that matches a known file signature and is not already
                                // claimed by RawDataReader is recorded with its type ID for
                                // ProcessRawFilesUsingThreads; no file is built during the sweep
                                // itself.
                                if (FileTypeSignatures.IsRawDataFound(ref data, out intFileExtensionID) && RawDataReader.CheckDuplication(startOffset + i))
                                {
                                    if (m_longRawFileOffset == null)
                                    {
                                        m_longRawFileOffset = new Dictionary<long, int>();
                                    }
                                    m_longRawFileOffset.Add(startOffset + i, intFileExtensionID);
                                }

                            }
                            catch (Exception ex)
                            {
                                LoggerInstance.Error(ex.StackTrace);
                                LoggerInstance.Error(ex.Message);
                                LoggerInstance.Error(ex.InnerException);
                                i += (int)_currentPartitionInfo.BytesPerCluster;
                                continue;
                            }
                        }


                    }

                    i += (int)_currentPartitionInfo.BytesPerCluster;

                }

                if (eUpdatePercent != null)
                {
                    // Progress is the chunk's start divided by the end offset, both absolute, so a
                    // chunk starting at 1 GiB with the end at 4 GiB reports 25 percent.
                    percent = (int)((startOffset * 100.0) / endOffSet);

                    // To Complete Progress Bar in Early State itself.
                    if (percent >= 0 && percent <= 100)
                    {
                        eUpdatePercent(percent);
                    }
                }

                // The sweep advances by the number of bytes actually returned, which may be fewer
                // than requested.
                startOffset += buffer.Length;
            }

            return isSuccess;
        }

        /// <summary>
        /// Processes the collected raw file offsets on several worker threads.
        /// </summary>
        /// <returns>true if succeeded, else false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessRawFilesUsingThreads()
        {
            bool isSuccess = false;

            try
            {
                if (m_longRawFileOffset != null && m_longRawFileOffset?.Count > 0)
                {

                    System.Collections.Generic.List<Thread> thThreadArray = new List<Thread>();
                    LoggerInstance.Error("\nNumber of Raw Files to be Processed is :" + m_longRawFileOffset.Count + "\n");
                    Dictionary<long, int> f_dictionaryRawFilesThreading = null;

                    //Below logic, for equal distribution of work load.
                    int f_intMediumRawFileOffset = 0;
                    int f_intRawFileHaveToSkip = 0; //acts as the skip count
                    int f_intCoresToConsider = 0; //Acts as the thread count

                    // Work is split across 2 threads for up to 3 offsets and 4 threads otherwise.
                    // Each thread takes a contiguous slice in the dictionary's enumeration order,
                    // and the next-to-last iteration resizes the slice so the last thread takes
                    // the remainder. Example: 10 offsets on 4 threads give slices of 2, 2, 2 and
                    // 4; 3 offsets on 2 threads give 1 and 2; 1 offset gives 0 and 1.
                    if (m_longRawFileOffset.Count <= 3)
                        f_intCoresToConsider = 2;
                    else
                        f_intCoresToConsider = 4;

                    f_intMediumRawFileOffset = m_longRawFileOffset.Count / f_intCoresToConsider;

                    for (int f_intCoresIterator = 0; f_intCoresIterator < f_intCoresToConsider; f_intCoresIterator++)
                    {
                        LoggerInstance.Error("\nf_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\tf_intMediumOfRawFileOffsets: " + f_intMediumRawFileOffset + "\n");

                        //Copy the Dictionar on Specified Criteria
                        f_dictionaryRawFilesThreading =
                            m_longRawFileOffset.Skip(f_intRawFileHaveToSkip).Take(f_intMediumRawFileOffset).ToDictionary(RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Key, RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Value);

                        // A fresh local on each iteration gives each lambda its own slice, rather
                        // than a variable that is reassigned on the next pass.
                        Dictionary<long, int> rawFilesOfThread = f_dictionaryRawFilesThreading;
                        Thread th = new Thread(() => ProcessedRawFileOffsets(rawFilesOfThread));

                        //Start Raw file Worker Thread.
                        th.Start();

                        //Add current thread to list
                        thThreadArray.Add(th);

                        //Incrementing the Skip Count.
                        f_intRawFileHaveToSkip = f_intRawFileHaveToSkip + f_intMediumRawFileOffset;

                        //For Last Iteration - if Core Count is not in exact Division, will lead to incomplete Raw File recovery...
                        if (f_intCoresIterator == f_intCoresToConsider - 2)
                        {
                            f_intMediumRawFileOffset =
                                m_longRawFileOffset.Count - f_intRawFileHaveToSkip;
                            LoggerInstance.Error("\nBefore Last Iteration:\t" + "f_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\t" + "f_intMediumRawFileOffset: " + f_intMediumRawFileOffset + "\tTotal Files: " + m_longRawFileOffset.Count + "\n");
                        }
                    }

                    //Waiting for all Thread to be joined.
                    foreach (Thread thread in thThreadArray)
                    {
                        // Joining every worker means all raw files and their folders are
                        // registered before FormattedScan continues.
                        thread.Join();
                    }

                    isSuccess = true; //All Raw Files are Processed...
                }
            }
            catch (Exception exception)
            {
                LoggerInstance.Error(exception.StackTrace);
                LoggerInstance.Error(exception.InnerException);
                LoggerInstance.Error(exception.Message);

                // An exception here is logged and still reported as success.
                isSuccess = true;
                return isSuccess;
            }
            return isSuccess;
        }

        /// <summary>
        /// Process Raw File Offset sequentially.
        /// </summary>
        /// <param name="p_longRawFileOffsetAndFileTypeID">RawFileOffset and FileType Id.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessedRawFileOffsets(Dictionary<long, int> p_longRawFileOffsetAndFileTypeID)
        {
            SysFile f_objFileFromRaw = null;
            bool f_isSuccess = false;
            int f_intFileExtensionID = 0;

            try
            {
                Dictionary<long, int>.KeyCollection keys = p_longRawFileOffsetAndFileTypeID.Keys;
                foreach (long f_longOffSet in keys)
                {
                    // A stop request ends this worker at its next offset.
                    if (_isStopScan)
                        return;
                    if (p_longRawFileOffsetAndFileTypeID.ContainsKey(f_longOffSet))
                    {
                        try
                        {
                            p_longRawFileOffsetAndFileTypeID.TryGetValue(f_longOffSet,
                                                                         out f_intFileExtensionID); // Take file extension id for the raw file.
                        }
                        catch (Exception ex)
                        {
                            LoggerInstance.Error(ex.StackTrace);
                            LoggerInstance.Error(ex.Message);
                        }
                    }
                    // GenerateFileFromRawData rebuilds a file from the data at this offset and may
                    // change the type ID; every worker receives the same processed-offset set by
                    // reference.
                    f_isSuccess = RawDataReader.GenerateFileFromRawData(_sysStorageReaderInstance,
                                                                        CurrentPartitionInfo.BytesPerCluster, f_longOffSet,
                                                                        out f_objFileFromRaw, ref f_intFileExtensionID
                                                                        , ref _allProcessedDiskOffsets
                            );

                    if (f_isSuccess)
                    {
                        // Folder creation and file registration run under one lock, so the
                        // raw-files folder and each extension folder are created only once.
                        lock (objectRawFileFolderLock)
                        {
                            if (!m_boolIsRawFilesNodeCreated) // Create Raw File Files.
                                f_isSuccess = CreateRawFilesDirectory();

                            if (f_isSuccess)
                            {
                                // The extension folder is created the first time a type is seen,
                                // and the file is assigned only if that creation succeeded; for
                                // later files of the same type, the existing folder is used.
                                if (!RawDataReader.CheckIfFolderForExtensionIsCreated(f_intFileExtensionID, ref _allFolders))// Checks if folder is created with that extension.
                                {
                                    if (CreateExtensionFolder(f_intFileExtensionID, f_objFileFromRaw.Name))
                                        AssignParentFolderToFile(f_intFileExtensionID, f_objFileFromRaw); // Assign the Parent to it.
                                }
                                else
                                    AssignParentFolderToFile(f_intFileExtensionID, f_objFileFromRaw); // Assign the Parent to it.

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.Message);
                LoggerInstance.Error(ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the stray files offsets containing NTFSMFT.
        /// </summary>
        /// <param name="p_lstStrayFilesOffset">Obtained Offset</param>
        /// <returns>true if obtained else false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ObtainStrayFileOffset(out List<long> p_lstStrayFilesOffset)
        {
            bool isSuccess = false;
            p_lstStrayFilesOffset = null;
            // Hands back the list itself, as filled by the formatted scan's sweep; when nothing
            // was found, the out value is null and the result is false.
            if (m_lstStrayNTFSFiles != null
                && m_lstStrayNTFSFiles.Count > 0)
            {
                p_lstStrayFilesOffset = m_lstStrayNTFSFiles;
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Examine the Cluster for Others File System(NTFS).
        /// </summary>
        /// <param name="p_byteDataBuffer">Data Buffer</param>
        /// <param name="p_longOffset">Cluster Offset</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ExamineClusterForNTFSFiles(ref byte[] p_byteDataBuffer, long p_longOffset)
        {
            bool isFileExamined = false;
            if (p_byteDataBuffer != null && p_byteDataBuffer.Length >= 4)
            {
                // Tests every byte position for the 5-byte record signature, and the bound keeps i
                // + 4 inside the buffer. Each hit is stored once as an absolute offset: a hit at
                // byte 1024 of a cluster at 8,388,608 is stored as 8,389,632.
                for (int i = 0; i < p_byteDataBuffer.Length; i++)
                {
                    if (i < p_byteDataBuffer.Length - 4)
                        if (p_byteDataBuffer[i] == 0x46 && p_byteDataBuffer[i + 1] == 0x49 && p_byteDataBuffer[i + 2] == 0x4C && p_byteDataBuffer[i + 3] == 0x45 && p_byteDataBuffer[i + 4] == 0x30) // FILE0
                        {
                            isFileExamined = true;
                            if (m_lstStrayNTFSFiles == null)
                                m_lstStrayNTFSFiles = new List<long>();
                            if (!m_lstStrayNTFSFiles.Contains(p_longOffset + i))
                                m_lstStrayNTFSFiles.Add(p_longOffset + i);
                        }
                }
            }
            return isFileExamined;
        }

        /// <summary>
        /// Clones reader with it's partition information.
        /// </summary>
        /// <param name="p_objStorageReader">Storage Reader.</param>
        /// <param name="p_objPartitionInfo">PartitionInformation.</param>
        /// <param name="p_objSysStorageReader">SysStorageReader.</param>
        /// <returns>true if success else false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool CloneReader(out StorageReader p_objStorageReader,
                                                         out PartitionInfo p_objPartitionInfo,
                                                         out SysStorageReader p_objSysStorageReader)
        {
            bool isSuccess = false;
            p_objStorageReader = null;
            p_objPartitionInfo = null;
            p_objSysStorageReader = null;

            try
            {
                // Hands out the objects this reader holds; the catch block rethrows anything
                // unchanged.
                p_objStorageReader = _storageReaderInstance;
                p_objPartitionInfo = _currentPartitionInfo;
                p_objSysStorageReader = _sysStorageReaderInstance;

                isSuccess = true;
            }
            catch (Exception)
            {
                throw;
            }

            return isSuccess;
        }

        #endregion

        /// <summary>
        /// Initializes an instance of SysFile or SysFolder based on the attribute flags mentioned in the buffer.
        /// </summary>
        /// <param name="buffer">Buffer</param>
        /// <param name="startIndex">Current identified entry type.</param>
        /// <param name="parentNodeNumber">Parent node number.</param>
        /// <param name="currentNode">Current node instance..</param>
        /// <param name="isDeleted">Boolean variable that indicates whether the file/folder is deleted or not.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitializeFileDirectoryEntry(byte[] buffer, int startIndex, long parentNodeNumber, ref object currentNode, bool isDeleted = false)
        {
            bool isSuccess = false;
            if (buffer != null && buffer.Length != 0 && startIndex + 32 <= buffer.Length)
            {
                // Every file entry uses up one node number, even if its set is never completed.
                long nodeNumber = _nodeIterator++;

                // Detailed Offset information is specified on the document.
                short attribute = BitConverter.ToInt16(buffer, startIndex + 4);
                uint created = BitConverter.ToUInt32(buffer, startIndex + 8);
                uint lastModified = BitConverter.ToUInt32(buffer, startIndex + 12);
                uint lastAccessed = BitConverter.ToUInt32(buffer, startIndex + 16);
                // The 10 ms field holds 0 to 199, and integer arithmetic turns it into whole
                // seconds: 150 becomes 1500 / 1000 = 1, while anything below 100 becomes 0.
                int created10ms = buffer[startIndex + 20] * 10 / 1000;
                int lastModified10ms = buffer[startIndex + 21] * 10 / 1000;

                // Folder.
                if ((attribute & 0x10) == 0x10)
                {
                    // Attribute bit 0x10 marks a directory; anything else becomes a file. A folder
                    // stores its parent as a node number in ParentFolderID, while a file stores it
                    // in a FolderID whose FolderNodeNumber is the parent.
                    currentNode = new SysFolder();
                    (currentNode as SysFolder).Deleted = isDeleted;
                    (currentNode as SysFolder).FolderID = new FolderID();
                    (currentNode as SysFolder).FolderID.FolderNodeNumber = nodeNumber;
                    (currentNode as SysFolder).FolderID.PartitionID = new PartitionId();
                    (currentNode as SysFolder).FolderID.PartitionID.PartitionIdOrOffset = _currentPartitionInfo.PartitionID.PartitionIdOrOffset;
                    (currentNode as SysFolder).FolderID.PartitionID.ReaderId = _currentPartitionInfo.PartitionID.ReaderId;
                    (currentNode as SysFolder).ParentFolderID = parentNodeNumber;
                    // Timestamp layout: years since 1980 in bits 31-25, month in 24-21, day in
                    // 20-16, hour in 15-11, minute in 10-5, and two-second units in 4-0. Example:
                    // 0x50CF53CA decodes to 2020-06-15 10:30:20. An impossible field such as month
                    // 0 makes DateTime throw; the catch writes the node to the failed-items
                    // report, and the dates after the failing one stay unset.
                    try
                    {
                        (currentNode as SysFolder).Created = new DateTime((int)(created >> 25) + 1980,
                                        (int)(((created & 0x01E00000) >> 21)),
                                        (int)((created & 0x001F0000) >> 16),
                                        (int)((created & 0x0000F800) >> 11),
                                        (int)((created & 0x000007E0) >> 5),
                                        (int)((created & 0x0000001F) * 2) + created10ms);
                        (currentNode as SysFolder).Modified = new DateTime((int)(lastModified >> 25) + 1980,
                                     (int)(((lastModified & 0x01E00000) >> 21)),
                                     (int)((lastModified & 0x001F0000) >> 16),
                                     (int)((lastModified & 0x0000F800) >> 11),
                                     (int)((lastModified & 0x000007E0) >> 5),
                                     (int)((lastModified & 0x0000001F) * 2) + lastModified10ms);
                        (currentNode as SysFolder).LastAccess = new DateTime((int)(lastAccessed >> 25) + 1980,
                                        (int)((lastAccessed & 0x01E00000) >> 21),
                                        (int)((lastAccessed & 0x001F0000) >> 16),
                                        (int)((lastAccessed & 0x0000F800) >> 11),
                                        (int)((lastAccessed & 0x000007E0) >> 5),
                                        (int)((lastAccessed & 0x0000001F) * 2));
                    }
                    catch (Exception ex)
                    {
                        if (ConfigurationSettings.IsErrorReportsGenerated)
                        {
                            bool isWriteErrorReportRequired = true;
                            if (isWriteErrorReportRequired)
                            {
                                _csvWriter[0].AddRow((currentNode as SysFolder), ex.Message);
                            }
                        }
                    }
                }

                // File.
                else
                {
                    // A file's parent FolderID takes the current partition's PartitionID object
                    // and the parent node number passed in.
                    currentNode = new SysFile();
                    (currentNode as SysFile).Deleted = isDeleted;
                    (currentNode as SysFile).FileID = new FileID();
                    (currentNode as SysFile).FileID.FileNodeNumber = nodeNumber;
                    (currentNode as SysFile).FileID.ParentFolderID = new FolderID();
                    (currentNode as SysFile).FileID.ParentFolderID.PartitionID = _currentPartitionInfo.PartitionID;
                    (currentNode as SysFile).FileID.ParentFolderID.FolderNodeNumber = parentNodeNumber;

                    try
                    {
                        (currentNode as SysFile).Created = new DateTime((int)(created >> 25) + 1980,
                                           (int)((created & 0x01E00000) >> 21),
                                           (int)((created & 0x001F0000) >> 16),
                                           (int)((created & 0x0000F800) >> 11),
                                           (int)((created & 0x000007E0) >> 5),
                                           (int)((created & 0x0000001F) * 2) + created10ms);
                        LoggerInstance.Error("Created : " + created);
                        LoggerInstance.Error("Created Date : " + (currentNode as SysFile).Created.ToString());

                        LoggerInstance.Error("Modified : " + lastModified);
                        LoggerInstance.Error("lastModified10ms : " + lastModified10ms);
                        if (lastModified != 4190822158)//which seems to be unexpected value.. It Corrupts Date Conversion.
                        {
                            (currentNode as SysFile).Modified = new DateTime((int)(lastModified >> 25) + 1980,
                                              (int)((lastModified & 0x01E00000) >> 21),
                                              (int)((lastModified & 0x001F0000) >> 16),
                                              (int)((lastModified & 0x0000F800) >> 11),
                                              (int)((lastModified & 0x000007E0) >> 5),
                                              (int)((lastModified & 0x0000001F) * 2) + lastModified10ms);
                            LoggerInstance.Error("Modified Date : " + (currentNode as SysFile).Modified.ToString());
                        }
                        (currentNode as SysFile).LastAccess = new DateTime((int)(lastAccessed >> 25) + 1980,
                                        (int)((lastAccessed & 0x01E00000) >> 21),
                                        (int)((lastAccessed & 0x001F0000) >> 16),
                                        (int)((lastAccessed & 0x0000F800) >> 11),
                                        (int)((lastAccessed & 0x000007E0) >> 5),
                                        (int)((lastAccessed & 0x0000001F) * 2));
                        LoggerInstance.Error("LastAccessed Date : " + (currentNode as SysFile).LastAccess.ToString());

                    }
                    catch (Exception ex)
                    {
                        if (ConfigurationSettings.IsErrorReportsGenerated)
                        {
                            bool isWriteErrorReportRequired = true;
                            if (isWriteErrorReportRequired)
                            {
                                _csvWriter[0].AddRow((currentNode as SysFile), ex.Message);
                            }
                        }
                    }
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Initializes an instance of Stream Extension to the specified instance of currentNode.
        /// </summary>
        /// <param name="buffer">buffer instance.</param>
        /// <param name="startIndex">The position from which the operation has to be initialized.</param>
        /// <param name="nameLength">Length of the file name.</param>
        /// <param name="clusterAddressOfFirstDataBlock">Cluster number of first data of the file.</param>
        /// <param name="dataLength">length of the data.</param>
        /// <param name="isDeleted">flag to indicate whether the file is deleted or not.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitializeStreamExtensionDirectory(byte[] buffer, int startIndex, out byte nameLength, out uint clusterAddressOfFirstDataBlock, out long dataLength,
                                                      bool isDeleted = false)
        {
            bool isSuccess = false;
            nameLength = 0;
            clusterAddressOfFirstDataBlock = 0;
            dataLength = -1;

            if (buffer != null && buffer.Length != 0 && startIndex + 32 <= buffer.Length)
            {
                // Stream extension offsets: name length in characters at +3, first cluster at +20,
                // data length at +24. Bit 0x02 of the flags byte at +1 is NoFatChain, meaning the
                // data fills consecutive clusters. When the buffer is too short, dataLength stays
                // -1.
                nameLength = buffer[startIndex + 3];
                clusterAddressOfFirstDataBlock = BitConverter.ToUInt32(buffer, startIndex + 20);
                dataLength = BitConverter.ToInt64(buffer, startIndex + 24);
                _isNoFatChain = (buffer[startIndex + 1] & 0x02) == 0x02;
                isSuccess = true;
            }

            return isSuccess;
        }

        /// <summary>
        /// Gets the volume label.
        /// </summary>
        /// <param name="buffer"> buffer</param>
        /// <param name="volumeLabel" > Out paramter of PartitionName.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetVolumeLabel(byte[] buffer, out string volumeLabel)
        {
            bool isSuccess = false;
            volumeLabel = null;
            if (buffer != null && buffer.Length != 0)
            {
                int iterator = 0;

                while (iterator < buffer.Length)
                {
                    if (_isStopScan)
                    {
                        break;
                    }

                    // An entry of type 0x00 marks the end of the directory, so the search ends
                    // there with false.
                    if (buffer[iterator] == 0x00)
                    {
                        break;
                    }

                    // 0x83 is the volume-label entry. Byte +1 is the label length in characters,
                    // read as UTF-16 from +2, so a length of 5 reads 10 bytes.
                    if (buffer[iterator] == 0x83)
                    {
                        int labelLength = buffer[iterator + 1] * 2;
                        volumeLabel = Encoding.Unicode.GetString(buffer, iterator + 2, labelLength);
                        isSuccess = true;
                        break;
                    }

                    iterator += 32;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Gets the file allocation table.
        /// </summary>
        /// <returns>File allocation table bytes.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] GetFileAllocationTable()
        {
            bool isReadSuccess = true;
            byte[] fileAllocationTable = null;
            if (_fileAllocationTable != null)
                fileAllocationTable = _fileAllocationTable;
            else
            {
                // The FAT is read once and then cached: it starts FATOffset sectors into the
                // partition and spans FATLength sectors. Example: FATOffset 128 and FATLength 64
                // with 512-byte sectors read 32,768 bytes starting 65,536 bytes past the partition
                // start. Reset does not drop this cache.
                long fileAllocationDiskOffset = _currentPartitionInfo.Offset + (_volumeBootRecord.Value.FATOffset * _currentPartitionInfo.BytesPerSectors);
                isReadSuccess = _sysStorageReaderInstance.Read(out _fileAllocationTable, fileAllocationDiskOffset, (int)(_volumeBootRecord.Value.FATLength * _currentPartitionInfo.BytesPerSectors));
                if (isReadSuccess)
                    fileAllocationTable = _fileAllocationTable;
            }

            return fileAllocationTable;
        }

        /// <summary>
        /// Creates directory to store the reports.
        /// </summary>
        /// <returns>Report directory.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateCSVReports()
        {
            bool isSuccess = false;
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForexFAT)
            {
                // All report files share one prefix: the directory from
                // FAT16Reader.AllCSVReportDirectoryPath with separators adapted to the platform,
                // the report date-time, the partition label and " - Scan Report(". Slot 0 ends in
                // "Failed Items).csv"; slots 1 to 6 end in the name of the ReportIndex value equal
                // to the slot number.
                string reportPath = FAT16Reader.AllCSVReportDirectoryPath.Replace('\\', Path.DirectorySeparatorChar) + ConfigurationSettings.GetDateTimeForReports() + " " + CurrentPartitionInfo.PartitionLabel + " - Scan Report(";
                if (ConfigurationSettings.IsErrorReportsGenerated)
                    _csvWriter[0] = new CSVWriter(reportPath + "Failed Items).csv");
                if (ConfigurationSettings.IsCSVReportGeneratedForexFAT)
                    for (int index = 1; index < _csvWriter.Length; index++)
                        _csvWriter[index] = new CSVWriter(reportPath + (ConfigurationSettings.ReportIndex)index + ").csv");

                _count++;
                isSuccess = true;
            }

            return isSuccess;
        }

        /// <summary>
        /// Reads the volume boot record from the boot sector.
        /// </summary>
        /// <param name="buffer">Boot sector buffer.</param>
        /// <param name="volumeBootRecord">Obtained volume boot record.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadBootSector(ref byte[] buffer, out exFATStructure.VolumeBootRecord? volumeBootRecord)
        {
            bool isSuccess = false;
            volumeBootRecord = null;
            // A buffer without the boot signature leaves the record null, which the offset helpers
            // later treat as failure.
            if (_storageReaderInstance.IsBootSignatureFound(ref buffer))
            {
                int offset = 0;
                exFATStructure.VolumeBootRecord bootRecord = new exFATStructure.VolumeBootRecord();
                // Fields are decoded at fixed exFAT offsets: file-system name at 3, partition
                // offset at 64, volume length at 72, FAT offset at 80, FAT length at 84, cluster
                // heap offset at 88, cluster count at 92, root cluster at 96, serial at 100,
                // revision at 104 and flags at 106. Single bytes follow: sector shift at 108,
                // cluster shift at 109, FAT count at 110, drive select at 111 and percent in use
                // at 112. JumpBoot reads four bytes, but the offset advances by only three.
                bootRecord.JumpBoot = BitConverter.ToUInt32(buffer, offset);
                offset += 3;
                bootRecord.FileSystemName = BitConverter.ToUInt64(buffer, offset);
                offset += 8;
                offset += 53; // Zeroed region.
                bootRecord.PartitionOffset = BitConverter.ToUInt64(buffer, offset);
                offset += 8;
                bootRecord.VolumeLength = BitConverter.ToUInt64(buffer, offset);
                offset += 8;
                bootRecord.FATOffset = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                bootRecord.FATLength = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                bootRecord.ClusterHeapOffset = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                bootRecord.ClusterCount = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                bootRecord.RootDirectoryFirstCluster = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                bootRecord.VolumeSerialNumber = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                bootRecord.FileSystemRevision = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                bootRecord.VolumeFlags = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                bootRecord.BytesPerSector = buffer[offset];
                offset++;
                bootRecord.SectorsPerCluster = buffer[offset];
                offset++;
                bootRecord.NumberOfFATS = buffer[offset];
                offset++;
                bootRecord.DriveSelect = buffer[offset];
                offset++;
                bootRecord.PercentageInUse = buffer[offset];
                offset++;

                volumeBootRecord = bootRecord;
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Gets the bytes per sector from the volume boot record.
        /// </summary>
        /// <param name="volumeBootRecord">Volume boot record.</param>
        /// <param name="bytesPerSector">Bytes per sector.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetBytesPerSectorFrom(exFATStructure.VolumeBootRecord volumeBootRecord, out long bytesPerSector)
        {
            bool isSuccess = false;
            bytesPerSector = -1;
            try
            {
                // The stored byte is a shift: 9 gives 512 bytes and 12 gives 4096.
                bytesPerSector = (long)Math.Pow(2, volumeBootRecord.BytesPerSector);
                isSuccess = true;
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Gets the sectors per cluster from the volume boot record.
        /// </summary>
        /// <param name="volumeBootRecord">Volume boot record.</param>
        /// <param name="sectorPerCluster">Sectors per cluster.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetSectorPerClusterFrom(exFATStructure.VolumeBootRecord volumeBootRecord, out long sectorPerCluster)
        {
            bool isSuccess = false;
            sectorPerCluster = -1;
            try
            {
                // The stored byte is also a shift: 3 gives 8 sectors per cluster.
                sectorPerCluster = (long)Math.Pow(2, volumeBootRecord.SectorsPerCluster);
                isSuccess = true;
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Gets the cluster heap offset in bytes.
        /// </summary>
        /// <param name="volumeBootRecord">Volume boot record.</param>
        /// <param name="dataRegionStartOffset">Start of the data region.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetClusterHeapOffsetInBytes(exFATStructure.VolumeBootRecord? volumeBootRecord, out long dataRegionStartOffset)
        {
            bool isSuccess = false;
            dataRegionStartOffset = -1;
            if (volumeBootRecord.HasValue)
            {
                // The result is relative to the partition start; callers add PartitionInfo.Offset
                // themselves.
                dataRegionStartOffset = volumeBootRecord.Value.ClusterHeapOffset * CurrentPartitionInfo.BytesPerSectors;
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Gets the disk offset of the specified cluster.
        /// </summary>
        /// <param name="volumeBootRecord">Volume boot record.</param>
        /// <param name="startClusterNumber">Cluster number.</param>
        /// <param name="diskOffset">Disk offset of the cluster.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetDiskOffsetFrom(exFATStructure.VolumeBootRecord? volumeBootRecord, uint startClusterNumber, out long diskOffset)
        {
            bool isSuccess = false;
            diskOffset = -1;
            if (volumeBootRecord.HasValue)
            {
                isSuccess = GetClusterHeapOffsetInBytes(volumeBootRecord, out diskOffset);
                if (isSuccess)
                    diskOffset = diskOffset + (_currentPartitionInfo.Offset + (startClusterNumber - 2u) * _currentPartitionInfo.BytesPerCluster);
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads the next cluster of the chain from the file allocation table.
        /// </summary>
        /// <param name="startClusterNumber">Current cluster number.</param>
        /// <param name="nextClusterNumber">Next cluster number.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadNextClusterFromFAT(uint startClusterNumber, out uint nextClusterNumber)
        {
            bool isSuccess = false;
            nextClusterNumber = uint.MaxValue;
            byte[] fileAllocationTable = GetFileAllocationTable();
            if (fileAllocationTable != null && fileAllocationTable.Length != 0)
            {
                // Each FAT entry is four bytes, so cluster 7's successor sits at bytes 28 to 31.
                // If the table cannot be read, or the entry lies past its end, the out value stays
                // uint.MaxValue, which IsClusterChainEnd treats as the end.
                int entryIndex = (int)startClusterNumber * 4;
                if (fileAllocationTable.Length >= entryIndex + 4)
                {
                    nextClusterNumber = BitConverter.ToUInt32(fileAllocationTable, entryIndex);
                    isSuccess = true;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Converts the clusters of the file into data runs.
        /// </summary>
        /// <param name="currentFile">File instance.</param>
        /// <param name="dataRuns">Obtained data runs.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConvertexFATFileClustersChainToDataRuns(SysFile currentFile, out List<DataRunAttribute> dataRuns)
        {
            bool isSuccess = true;
            dataRuns = null;
            long processedLength = 0;
            // ReaderStream must already hold the first cluster. One run is produced per cluster,
            // each BytesPerCluster long except the last, which is trimmed to the file size.
            // Example: 10,000 bytes with 4096-byte clusters give runs of 4096, 4096 and 1808. A
            // size of 0 or less produces no runs and leaves dataRuns null.
            uint clusterNumber = (uint)currentFile.ReaderStream;
            while (processedLength < currentFile.ActualSize)
            {
                if (_isStopScan)
                {
                    break;
                }

                long diskOffset = -1;
                // VCNOffset holds the cluster's absolute disk offset.
                GetDiskOffsetFrom(_volumeBootRecord, clusterNumber, out diskOffset);
                processedLength += _currentPartitionInfo.BytesPerCluster;

                DataRunAttribute dataRun = new DataRunAttribute();
                dataRun.VCNOffset = diskOffset;
                dataRun.ClusterLength = _currentPartitionInfo.BytesPerCluster;
                if (processedLength > currentFile.ActualSize)
                {
                    long excessLength = processedLength - currentFile.ActualSize;
                    if (excessLength > 0)
                    {
                        dataRun.ClusterLength -= excessLength;
                    }
                }

                if (dataRuns == null)
                    dataRuns = new List<DataRunAttribute>();

                dataRuns.Add(dataRun);
                uint nextClusterNumber;
                // When NoFatChain is set, or the FAT entry is unreadable or ends the chain, the
                // next cluster is simply the following one.
                if (!_isNoFatChain && ReadNextClusterFromFAT(clusterNumber, out nextClusterNumber) && !IsClusterChainEnd(nextClusterNumber))
                    clusterNumber = nextClusterNumber;
                else
                    clusterNumber++;
            }
            return isSuccess;
        }

        /// <summary>
        /// Checks whether the specified cluster number ends the cluster chain.
        /// </summary>
        /// <param name="nextClusterNumber">Cluster number.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsClusterChainEnd(uint nextClusterNumber)
        {
            bool isChainEnd = false;
            // 0 and 1 are not heap clusters, 0x0FFFFFFF is treated as an end marker, and anything
            // above 0xFFFFFFEF ends the chain; that range includes the uint.MaxValue default of
            // ReadNextClusterFromFAT.
            if (nextClusterNumber == EndOfClusterChain1
                || nextClusterNumber == EndOfClusterChain2
                || nextClusterNumber == EndOfClusterChain4
                || nextClusterNumber > EndOfClusterChain3)
                isChainEnd = true;
            return isChainEnd;
        }

        /// <summary>
        /// Checks whether the buffer starts with a directory entry set.
        /// </summary>
        /// <param name="buffer">Cluster buffer.</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDirectoryClusterFound(ref byte[] buffer)
        {
            bool isFound = false;
            if (buffer != null && buffer.Length >= 32)
            {
                int index = 0;
                // A file entry is required at 0, a stream extension at 32 and a file name at 64,
                // each either in use or not.
                if ((buffer[index] == 0x85 || buffer[index] == 0x05)
                    && (buffer[index + 32] == 0xC0 || buffer[index + 32] == 0x40)
                    && (buffer[index + 64] == 0xC1 || buffer[index + 64] == 0x41))
                    isFound = true;
            }
            return isFound;
        }

        /// <summary>
        /// Gets the items of the specified folder and reports its files.
        /// </summary>
        /// <param name="p_objFolderID">Folder ID.</param>
        /// <returns>Items of the folder.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            _isStopScan = false;
            object[] folderObjects = null;
            if (_isStopScan)
                return folderObjects;

            if (_allFolders != null && _allFolders.Count > 0)
            {
                // The inner dictionary holds the folder itself plus its files, so the returned
                // array includes the folder object, and each file is also passed to the storage
                // reader's file-found handler. Subfolders are not part of this dictionary, and an
                // unregistered node number makes the indexer throw KeyNotFoundException.
                Dictionary<long, object> folderItems = _allFolders[p_objFolderID.FolderNodeNumber];
                foreach (object item in folderItems.Values)
                {
                    if (_isStopScan)
                    {
                        break;
                    }
                    if (item is SysFile)
                        _storageReaderInstance.FileSystemReader_eFileFoundEvent(item as SysFile);
                }

                if (folderItems != null && folderItems.Values != null && folderItems.Values.Count > 0)
                    folderObjects = folderItems.Values.ToArray();
            }
            _isStopScan = false;
            return folderObjects;
        }

        /// <summary>
        /// Clears all the global data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            // Clears tracked items and restarts numbering, but keeps the processed-offset set,
            // raw-file offsets, stray NTFS offsets, VHD offsets and the cached FAT; FormattedScan
            // drops the processed-offset set itself.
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

            if (_allProcessedFolderNodeNumbers != null && _allProcessedFolderNodeNumbers.Count > 0)
                _allProcessedFolderNodeNumbers.Clear();

            if (RegisteredPath != null && RegisteredPath.Count > 0)
                RegisteredPath.Clear();

            _count = 1;
            _nodeIterator = 1;
        }

        /// <summary>
        /// Aborts the ongoing operation on request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopScan()
        {
            // _isStopScan is volatile so that loops running on other threads see the request; each
            // loop that checks it stops at its next iteration.
            _isStopScan = true;
        }

        /// <summary>
        /// Saves the file to the specified destination.
        /// </summary>
        /// <param name="p_objParam">Destination path</param>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveFile(object p_objParam)
        {
            // This and the members below are not supported by the exFAT reader and throw
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serializes the processed data.
        /// </summary>
        /// <param name="p_filePath">Path where the file needs to stored.</param>
        /// <returns>true if the operation succeeded.; false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Serialize(string p_filePath)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Access all files with the instance variables
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllFiles()
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeSerialize(string p_filePath)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<SysFile> GetRootDirectoryFiles()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the specified amount of bytes from the current file on the specified offset.
        /// </summary>
        /// <param name="p_objFileID">File ID.</param>
        /// <param name="p_btBuffer">Buffer.</param>
        /// <param name="p_lngOffset">The offset to be considered.</param>
        /// <param name="p_intSize">Size of bytes to be read.</param>
        /// <returns>No of bytes read.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Reads the SysFile's from the specified fileIDs
        /// </summary>
        /// <param name="p_objFileIDs">File IDs</param>
        /// <returns>Array of SysFile Objects.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
