/*
 * Reads a FAT16 volume straight from raw disk bytes and builds a tree of SysFolder and SysFile
 * objects, which it announces through eFolderFoundEvent and eFileFoundEvent and keeps in
 * _allFolders for GetFolderObjects. GetPartitionInformation parses the boot sector into
 * _bootSector and has to succeed before any scan, because every offset and read size below comes
 * from _bootSector.Value. NormalScan reads the fixed-size root directory, then drains the
 * pending-folder dictionaries, reading each subdirectory's clusters by following the cached FAT.
 * FormattedScan walks the same tree but keys folders by disk offset, then sweeps every cluster
 * after the root directory for directory clusters, NTFS record signatures and raw file signatures,
 * and rebuilds the raw files on two or four worker threads. Items whose parent is not yet in the
 * tree wait in pending dictionaries, and StopScan ends the loops early through a volatile flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;
using PrinoVex.Storage.IO;
using PrinoVex.Storage.Core;
using PrinoVex.WMI;
using CDT.FileSystemReader;
using log4net;


namespace PrinoVex.Storage
{
    /// <summary>
    /// One instance holds one partition's scan state between calls. Each scan calls Reset first, so
    /// the collections describe only the latest scan, while the cached FAT survives between scans.
    /// </summary>
    public class FAT16Reader : CDT.FileSystemReader.IFileSystemReader
    {
        /// <summary>
        /// Used for the boot-signature check in ReadBootSector and to forward file callbacks in
        /// GetFolderObjects; CloneReader hands out this same reference.
        /// </summary>
        private StorageReader _storageReaderInstance;
        private PartitionInfo _currentPartitionInfo;
        /// <summary>
        /// Every disk read in this class goes through this reader, at absolute byte offsets that
        /// already include the partition offset.
        /// </summary>
        private PrinoVex.IO.SysStorageReader _sysStorageReaderInstance;

        /// <summary>
        /// Null until ReadBootSector succeeds. GetRootDirectoryDiskOffset falls back to the bare
        /// partition offset when it is null, but most other offset and size computations read
        /// .Value, which throws InvalidOperationException on a null nullable.
        /// </summary>
        private Core.FAT16Structure.BootSectorOrVBR? _bootSector;
        /// <summary>
        /// Maps a folder node number to that folder's children, keyed by node number. The folder
        /// object itself is stored in its own child dictionary under its own number, so
        /// _allFolders[n][n] fetches folder n. Example: the root sits at [0][0], and a file with
        /// node 7 in the root sits at [0][7].
        /// </summary>
        private Dictionary<long, Dictionary<long, object>> _allFolders;
        /// <summary>
        /// Files found while their parent was still unknown whose node number was already in
        /// _allFiles; they feed only CSV report 3.
        /// </summary>
        private Dictionary<long, SysFile> _allDuplicateFiles;
        /// <summary>
        /// Folders parked as pending whose node number was already a key of _allFolders; they feed
        /// only CSV report 4.
        /// </summary>
        private Dictionary<long, SysFolder> _allDuplicateFolders;
        /// <summary>
        /// Folders whose directory clusters still have to be read, together with folders that
        /// arrived before their parent. Keys are folder node numbers, which in a formatted scan are
        /// disk offsets.
        /// </summary>
        private Dictionary<long, SysFolder> _allPendingFolders;
        /// <summary>
        /// Start cluster of each pending folder, under the same key as in _allPendingFolders; the
        /// two dictionaries are filled and drained together.
        /// </summary>
        private Dictionary<long, uint> _allPendingFolderClusters;
        /// <summary>
        /// Files whose parent was not in _allFolders when they were found. They are recorded here
        /// and in CSV report 5, but they are never added to the tree later.
        /// </summary>
        private Dictionary<long, SysFile> _allPendingFiles;
        /// <summary>
        /// Filled by the cluster sweep. The key is the absolute offset of a cluster where a raw
        /// file signature matched. The value is the int that FileTypeSignatures.IsRawDataFound
        /// returned through its out parameter, which ProcessedRawFileOffsets later passes to
        /// RawDataReader as the file type id.
        /// </summary>
        private Dictionary<long, Int32> m_longRawFileOffset;
        /// <summary>
        /// Start offsets of clusters that have already been parsed, plus the root directory offset.
        /// The sweep skips any cluster listed here, and the set is also passed by ref to
        /// RawDataReader.GenerateFileFromRawData on the worker threads.
        /// </summary>
        private HashSet<long> _allProcessedDiskOffsets;
        /// <summary>
        /// Node numbers of files already placed in the tree; AddFile renumbers a new file until its
        /// number is not in this set.
        /// </summary>
        private HashSet<long> _allFiles;
        /// <summary>
        /// Node numbers of folders whose clusters have been read, so a folder queued more than once
        /// is parsed only once.
        /// </summary>
        private List<long> _allProcessedFolderNodeNumbers;
        /// <summary>
        /// Absolute offsets where the NTFS file-record pattern was seen during a sweep;
        /// ObtainStrayFileOffset hands this list out.
        /// </summary>
        private List<long> m_lstStrayNTFSFiles;
        /// <summary>
        /// Every FolderPath stored by the formatted-scan add methods. An item whose path is already
        /// listed is not stored again. List lookups are linear, so cost grows with the number of
        /// items.
        /// </summary>
        private List<string> RegisteredPath;
        private List<long> m_listIgnoreOffsets;

        /// <summary>
        /// 0 - Scan Report(Failed Items)
        /// 1 - All Files
        /// 2 - All Folders
        /// 3 - Duplicate Files
        /// 4 - Duplicate Folders
        /// 5 - Pending Files
        /// 6 - Pending Folders
        /// </summary>
        private CSVWriter[] _csvWriter = new CSVWriter[7];
        /// <summary>
        /// Cached copy of the first FAT, loaded on first use by GetFileAllocationTable and never
        /// cleared by Reset.
        /// </summary>
        private Byte[] _fileAllocationTable;
        private Int32 _count = 1;
        /// <summary>
        /// Suffix counter for generated "NoName" names; Reset sets it back to 0, so the first
        /// generated name in a scan is NoName1.
        /// </summary>
        private Int32 _noNameFileIterator;
        /// <summary>
        /// Next free node number for files and folders. It starts at 1 because 0 is the root, -1
        /// the orphan folder and -2 the raw-files folder.
        /// </summary>
        private Int64 _nodeIterator = 1;
        private Int64 _currentReadBytes;
        /// <summary>
        /// Stays -1 until a formatted scan reads the root directory, then holds the root
        /// directory's disk offset, which doubles as the formatted-scan root node number.
        /// </summary>
        private Int64 _rootDirectoryOffsetFormattedScan = -1;

        /// <summary>
        /// Node number of the next generated DIR folder; the folder name uses this value modulo
        /// 10000, so the first one is DIR0 with node 10000. Reset does not rewind it.
        /// </summary>
        public Int64 GenericDirectoryIterator = 10000;
        /// <summary>
        /// Root node number for the formatted scan; set by CreateRootFolder(Int64) to the root
        /// directory disk offset.
        /// </summary>
        public Int64 RootFolderNodeNumberInFAT16FormattedScan;
        private Int64 m_intRawFilesIterator;
        /// <summary>
        /// Node number of the catch-all folder; ReadPath uses it as the parent of any item whose
        /// real parent is not in _allFolders.
        /// </summary>
        public const Int64 OrphanFolderNodeNumber = -1;
        public const Int64 RootFolderNodeNumberInFAT16 = 0;
        /// <summary>
        /// The three chain constants repeat the bounds that IsClusterChainEnd tests: 0 and 1 end a
        /// chain, as does any value above 65519 (0xFFEF).
        /// </summary>
        public const UInt16 EndOfClusterChain1 = 0;
        public const UInt16 EndOfClusterChain2 = 1;
        public const UInt16 EndOfClusterChain3 = 65519;
        public const Boolean IsSystemFileShown = true;
        private static readonly ILog LoggerInstance = log4net.LogManager.GetLogger(typeof(FAT16Reader));
        /// <summary>
        /// Written by StopScan, which may run on another thread, and polled by every scan loop.
        /// Volatile makes each poll see the latest value.
        /// </summary>
        private volatile Boolean _isStopScan = false;
        /// <summary>
        /// Ensures the "Raw Files" folder is created only once per formatted scan; FormattedScan
        /// clears it, and it is read and set only inside objectRawFileFolderLock.
        /// </summary>
        private Boolean m_boolIsRawFilesNodeCreated = false;
        /// <summary>
        /// Long-name text collected so far in a normal scan. It survives a cluster boundary so that
        /// a long name split across two clusters can be joined in the recursive ReadAllEntries
        /// call.
        /// </summary>
        private String PartialName;
        /// <summary>
        /// Same as PartialName, but used only by ReadAllEntriesFormattedScan so the two scans do
        /// not share partial names.
        /// </summary>
        private String _partialName;
        /// <summary>
        /// Relative report folder. CreateCSVReports swaps its backslashes for the platform
        /// separator before building the file names.
        /// </summary>
        public static String AllCSVReportDirectoryPath = @"Reports\";
        /// <summary>
        /// Serializes raw-file folder creation and tree inserts made by the worker threads in
        /// ProcessedRawFileOffsets.
        /// </summary>
        private readonly Object objectRawFileFolderLock = new Object();

        public event DelFileFound eFileFoundEvent;
        public event DelFolderFound eFolderFoundEvent;
        public event DelGetActualOffset eGetActualOffset;
        public event DelGetBuffer eGetBufferEvent;
        public event UpdatePercent eUpdatePercent;

        /// <summary>
        /// Returns the stored partition info as it is; neither parameter is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartitionInfo GetPartitionInfo(Byte[] p_btBootSector, Int64 p_lngRelativeOffset)
        {
            return this._currentPartitionInfo;
        }

        public Int64 PartitionOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._currentPartitionInfo.Offset;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Setting the offset before any PartitionInfo exists creates an empty one, so the
                // setter can be used before the constructor's argument is known.
                if (this._currentPartitionInfo == null)
                    this._currentPartitionInfo = new PartitionInfo();
                this._currentPartitionInfo.Offset = value;
            }
        }

        public String ReaderID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Both accessors go through PartitionID, so they throw NullReferenceException if
                // the partition info or its PartitionID is null.
                return this._currentPartitionInfo.PartitionID.ReaderId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._currentPartitionInfo.PartitionID.ReaderId = value;
            }
        }

        public PrinoVex.IO.SysStorageReader CurrentSysStorageReaderInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._sysStorageReaderInstance;
            }
        }

        public PartitionInfo CurrentPartitionInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._currentPartitionInfo;
            }
        }

        /// <summary>
        /// Only stores the three collaborators and opens the CSV writers when reporting is enabled.
        /// The writers are named after the partition label at this moment, before
        /// GetPartitionInformation reads the real label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FAT16Reader(StorageReader storageReaderInstance, PartitionInfo currentPartitionInfo, PrinoVex.IO.SysStorageReader sysStorageReaderInstance)
        {
            this._storageReaderInstance = storageReaderInstance;
            this._currentPartitionInfo = currentPartitionInfo;
            this._sysStorageReaderInstance = sysStorageReaderInstance;
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForFAT16)
                this.CreateCSVReports();
            this._nodeIterator = 1;
        }

        /// <summary>
        /// Clears the scan collections when the object is finalized; the CSV writers are not
        /// touched here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~FAT16Reader()
        {
            this.Reset();
        }

        /// <summary>
        /// Parses the boot sector held in currentPartitionInfo.BootSector, fills the serial-based
        /// reader id and the geometry, and reads the volume label from the root directory. On
        /// success it also stores the info as this reader's current partition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean GetPartitionInformation(ref PartitionInfo currentPartitionInfo)
        {
            Boolean isSuccessful = false;
            Int64 rootDirectoryDiskOffset = -1;

            Byte[] buffer = currentPartitionInfo.BootSector;
            isSuccessful = this.ReadBootSector(ref buffer, out this._bootSector);

            if (isSuccessful)
            {
                // Offset 0x27 is where ReadBootSector also finds VolumeSerialNumber. The value is
                // printed in hex and left-padded to eight digits, so 0x1A2B3C becomes "001A2B3C".
                String volumeLabelOrSerialNumber = BitConverter.ToUInt32(buffer, 0x27).ToString("X");
                // A zero serial prints as "0". The partition is then marked with the RAW label,
                // and the label read below is skipped.
                if (volumeLabelOrSerialNumber != "0")
                {
                    if (volumeLabelOrSerialNumber.Length != 0x08)
                    {
                        Int32 difference = 0x08 - volumeLabelOrSerialNumber.Length;
                        for (Int32 index = 0; index < difference; index++)
                            volumeLabelOrSerialNumber = "0" + volumeLabelOrSerialNumber;
                    }

                    currentPartitionInfo.PartitionID.ReaderId = volumeLabelOrSerialNumber;
                }
                else
                {
                    currentPartitionInfo.PartitionLabel = "RAW-Partition:";
                }


                currentPartitionInfo.BytesPerSectors = this._bootSector.Value.BytesPerLogicalSector;
                currentPartitionInfo.SectorsPerCluster = this._bootSector.Value.LogicalSectorsPerCluster;
                // Example: 512 bytes per sector and 8 sectors per cluster give 4096 bytes per
                // cluster, the step used by every cluster read.
                currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;


                UInt16 CountOfReservedLogicalSectors = _bootSector.Value.CountOfReservedLogicalSectors; //for lateral conversation - not being used for fat16
                UInt32 SectorsPerFAT = _bootSector.Value.SectorsPerFAT; //for lateral conversation - not being used for fat16
                UInt32 NumberOfCopiesOfFileAllocationTables = _bootSector.Value.NumberOfCopiesOfFileAllocationTables; //for lateral conversation - not being used for fat16

                // Must come after the boot sector is parsed, or the offset falls back to the bare
                // partition offset.
                this.GetRootDirectoryDiskOffset(out rootDirectoryDiskOffset);


                if (currentPartitionInfo.PartitionLabel != "RAW-Partition:")
                {
                    // Only the first 512 bytes of the root directory are read, because only the
                    // first entry is checked for a label.
                    isSuccessful = this._sysStorageReaderInstance.Read(out buffer, rootDirectoryDiskOffset, 0x200); // 512
                    currentPartitionInfo.PartitionLabel = String.Empty;
                    // The attribute byte of the first 32-byte entry sits at 0x0B; bit 0x08 marks a
                    // volume-label entry, whose 11 name bytes hold the label with trailing spaces
                    // trimmed.
                    byte attributeValue = buffer[0x0B];
                    attributeValue &= 0x08;
                    if (attributeValue == 0x08)
                    {
                        currentPartitionInfo.PartitionLabel = System.Text.Encoding.ASCII.GetString(buffer, 0x00, 0x0B);
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();
                    }
                }
                this._currentPartitionInfo = currentPartitionInfo;
            }
            return isSuccessful;
        }
        /// <summary>
        /// Same parsing as the overload above, then fills free space, drive letter, WMI label and
        /// total size from partitionDetails, which is keyed by the padded hex serial. TotalSpace
        /// set here is what the formatted-scan sweep uses as the end of the partition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean GetPartitionInformation(ref PartitionInfo currentPartitionInfo, Dictionary<String, Dictionary<String, String>> partitionDetails)
        {
            Boolean isSuccessful = false;
            String volumeLabelOrSerialNumber = String.Empty;
            Int64 rootDirectoryDiskOffset = -1;

            Byte[] buffer = currentPartitionInfo.BootSector;
            isSuccessful = this.ReadBootSector(ref buffer, out this._bootSector);

            if (isSuccessful)
            {
                volumeLabelOrSerialNumber = BitConverter.ToUInt32(buffer, 0x27).ToString("X");
                if (volumeLabelOrSerialNumber != "0")
                {
                    if (volumeLabelOrSerialNumber.Length != 0x08)
                    {
                        Int32 difference = 0x08 - volumeLabelOrSerialNumber.Length;
                        for (Int32 index = 0; index < difference; index++)
                            volumeLabelOrSerialNumber = "0" + volumeLabelOrSerialNumber;
                    }

                    currentPartitionInfo.PartitionID.ReaderId = volumeLabelOrSerialNumber;
                }
                else
                {
                    currentPartitionInfo.PartitionLabel = "RAW-Partition:";
                }


                // Stores the serial string even when it is "0", so the WMI lookup below always
                // uses the same key that was computed.
                currentPartitionInfo.PartitionID.ReaderId = volumeLabelOrSerialNumber;
                currentPartitionInfo.BytesPerSectors = this._bootSector.Value.BytesPerLogicalSector;
                currentPartitionInfo.SectorsPerCluster = this._bootSector.Value.LogicalSectorsPerCluster;
                currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;

                UInt16 CountOfReservedLogicalSectors = _bootSector.Value.CountOfReservedLogicalSectors; //for lateral conversation - not being used for fat16
                UInt32 SectorsPerFAT = _bootSector.Value.SectorsPerFAT; //for lateral conversation - not being used for fat16
                UInt32 NumberOfCopiesOfFileAllocationTables = _bootSector.Value.NumberOfCopiesOfFileAllocationTables; //for lateral conversation - not being used for fat16


                this.GetRootDirectoryDiskOffset(out rootDirectoryDiskOffset);


                if (currentPartitionInfo.PartitionLabel != "RAW-Partition:")
                {
                    isSuccessful = this._sysStorageReaderInstance.Read(out buffer, rootDirectoryDiskOffset, 0x200); // 512
                    currentPartitionInfo.PartitionLabel = String.Empty;
                    byte attributeValue = buffer[0x0B];
                    attributeValue &= 0x08;
                    if (attributeValue == 0x08)
                    {
                        currentPartitionInfo.PartitionLabel = System.Text.Encoding.ASCII.GetString(buffer, 0x00, 0x0B);
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();
                    }
                }
            }
            // Stored whether or not parsing succeeded, unlike the first overload.
            this._currentPartitionInfo = currentPartitionInfo;

            // Each property read below sits in its own try, so a missing key or an unparsable
            // number leaves only that field unchanged and the rest are still filled.
            if (partitionDetails.ContainsKey(volumeLabelOrSerialNumber))
            {
                try
                {
                    currentPartitionInfo.FreeSpace = UInt64.Parse(partitionDetails[volumeLabelOrSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.FreeSpace)]);
                }
                catch (Exception e) { }

                try
                {
                    currentPartitionInfo.PartitionLetter = partitionDetails[volumeLabelOrSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Caption)];
                }
                catch (Exception e) { }

                try
                {
                    // The drive letter falls back from Caption to DeviceID to Name, taking the
                    // first one that yields a non-empty value.
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLetter))
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[volumeLabelOrSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.DeviceID)];
                    }
                }
                catch (Exception e) { }


                try
                {
                    if (string.IsNullOrEmpty(currentPartitionInfo.PartitionLetter))
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[volumeLabelOrSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Name)];
                    }
                }
                catch (Exception e) { }

                try
                {
                    currentPartitionInfo.PartitionLabelWMI = partitionDetails[volumeLabelOrSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.VolumeName)];
                }
                catch (Exception e) { }

                try
                {
                    String totalSpace = partitionDetails[volumeLabelOrSerialNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Size)];
                    currentPartitionInfo.TotalSpace = Int64.Parse(totalSpace);
                }
                catch (Exception e) { }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Precondition: the parent folder's node number must already be a key of _allFolders, or
        /// the dictionary indexer throws KeyNotFoundException. A parent key that holds a null child
        /// dictionary returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SysFile GetFile(FileID fileID)
        {
            if (this._allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && this._allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
                return this._allFolders[fileID.ParentFolderID.FolderNodeNumber][fileID.FileNodeNumber] as SysFile;
            return null;
        }

        /// <summary>
        /// Removes the file from its parent's child dictionary only; _allFiles still holds its node
        /// number, so that number stays reserved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean Remove(FileID fileID)
        {
            Boolean isSuccessful = false;

            if (this._allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && this._allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
            {
                this._allFolders[fileID.ParentFolderID.FolderNodeNumber].Remove(fileID.FileNodeNumber);
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Order matters: Reset, then the root (node 0), then the orphan folder (node -1), because
        /// ReadPath falls back to _allFolders[-1][-1]. Only then is the root directory parsed and
        /// the queued subfolders drained. The returned value comes from the pending-folder pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean NormalScan(FSReaderScanParams p_objScanParams)
        {
            this._isStopScan = false;
            Boolean isSuccessful = false;

            this.Reset();
            isSuccessful = this.CreateRootFolder();
            if (isSuccessful)
            {
                isSuccessful = this.CreateOrphanFolder();
                if (isSuccessful)
                {
                    isSuccessful = this.ReadRootDirectory();
                    isSuccessful = this.ProcessPendingFolders(this._allPendingFolders, this._allPendingFolderClusters);
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Computes the root directory start as partition offset plus the reserved sectors and all
        /// FAT copies, times bytes per sector. Example: 4 reserved sectors and 2 FATs of 256
        /// sectors with 512-byte sectors give 516 × 512 = 264192 bytes past the partition start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean GetRootDirectoryDiskOffset(out Int64 rootDirectoryOffset)
        {
            Boolean isSuccessful = true;
            rootDirectoryOffset = -1;

            if (this._bootSector == null)
                rootDirectoryOffset = this._currentPartitionInfo.Offset;

            else
            {
                rootDirectoryOffset = this._currentPartitionInfo.Offset + (this._bootSector.Value.CountOfReservedLogicalSectors + (Int64)this._bootSector.Value.NumberOfCopiesOfFileAllocationTables * (Int64)this._bootSector.Value.SectorsPerFAT) * this._bootSector.Value.BytesPerLogicalSector;
            }
            return isSuccessful;
        }

        /// <summary>
        /// The name and path set here are provisional: AddFolder renames node 0 to
        /// "Partition(FAT16)" and ReadPath rebuilds the path with the drive letter. The root is its
        /// own parent, which lets RaiseFolderFoundEvent accept it with an empty tree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean CreateRootFolder()
        {
            Boolean isSuccessful = true;
            SysFolder rootFolder = new SysFolder();
            rootFolder.Name = "Partition";
            rootFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"\" + rootFolder.Name + @"(FAT16)";
            rootFolder.FolderType = SysFolderType.VolumeDirectory;
            FolderID rootFolderId = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), Convert.ToString(FAT16Reader.RootFolderNodeNumberInFAT16));
            rootFolderId.FolderNodeNumber = RootFolderNodeNumberInFAT16;
            rootFolder.FolderID = rootFolderId;
            rootFolder.ParentFolderID = FAT16Reader.RootFolderNodeNumberInFAT16;
            this.RaiseFolderFoundEvent(rootFolder);
            return isSuccessful;
        }

        /// <summary>
        /// Its parent is the root, so RaiseFolderFoundEvent accepts it as soon as the root exists;
        /// it must be created before any entry whose parent may be missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean CreateOrphanFolder()
        {
            Boolean isSuccessful = true;
            SysFolder orphanFolder = new SysFolder();
            orphanFolder.Name = "Orphan-Folder";
            orphanFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"\" + orphanFolder.Name;
            orphanFolder.FolderType = CDT.FileSystemItems.SysFolderType.VolumeDirectory;
            FolderID orphanFolderId = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), Convert.ToString(FAT16Reader.OrphanFolderNodeNumber));
            orphanFolderId.FolderNodeNumber = FAT16Reader.OrphanFolderNodeNumber;
            orphanFolder.FolderID = orphanFolderId;
            orphanFolder.ParentFolderID = RootFolderNodeNumberInFAT16;
            this.RaiseFolderFoundEvent(orphanFolder);
            return isSuccessful;
        }

        #region Main Reading & Parsing Core Logic

        /// <summary>
        /// Adds a folder to the tree when it is the root, a child of the root, or its parent is
        /// already known, and then raises eFolderFoundEvent. Otherwise the folder is only parked in
        /// _allPendingFolders and never raised. CSV rows go to report 2 for added, 4 for duplicate
        /// and 6 for pending.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            Boolean processedAndAdded = false;
            Boolean pendingAndAdded = false;
            Boolean duplicateAndAdded = false;

            if (folder != null)
            {
                if (this._allFolders == null)
                    this._allFolders = new Dictionary<Int64, Dictionary<Int64, object>>();

                if (folder.FolderID.FolderNodeNumber == 0 || folder.ParentFolderID == 0 || this._allFolders.ContainsKey(folder.ParentFolderID))
                {
                    this.AddFolder(folder, ref this._allFolders);

                    if (this.eFolderFoundEvent != null)
                        this.eFolderFoundEvent(folder);
                    processedAndAdded = true;
                }
                else
                {
                    if (_allPendingFolders == null)
                        _allPendingFolders = new Dictionary<Int64, SysFolder>();
                    pendingAndAdded = true;
                    if (!this._allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    }
                    else pendingAndAdded = true;

                    if (this._allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (this._allDuplicateFolders == null)
                            this._allDuplicateFolders = new Dictionary<Int64, SysFolder>();
                        // Add throws ArgumentException if the same node number has already been
                        // recorded as a duplicate.
                        this._allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);

                        duplicateAndAdded = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForFAT16)
                {
                    if (processedAndAdded)
                    {
                        this._csvWriter[2].AddRow(folder);
                    }
                    if (duplicateAndAdded)
                    {
                        this._csvWriter[4].AddRow(folder);
                    }
                    if (pendingAndAdded)
                    {
                        this._csvWriter[6].AddRow(folder);
                    }
                }
            }
        }

        /// <summary>
        /// Places a file in the tree and raises eFileFoundEvent when its parent is the root or is
        /// already in _allFolders. Otherwise the file is kept only in _allPendingFiles. CSV rows go
        /// to reports 1, 3 and 5 in the same pattern as folders.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFileFoundEvent(SysFile file)
        {
            Boolean processedAndAdded = false;
            Boolean pendingAndAdded = false;
            Boolean duplicateAndAdded = false;

            if (file != null)
            {
                if (this._allFiles == null)
                    this._allFiles = new HashSet<Int64>();

                // _allFolders is read without a null check, so at least one folder must have been
                // raised before any file.
                if (file.FileID.ParentFolderID.FolderNodeNumber == 0 || this._allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    this.AddFile(file, ref this._allFiles);
                    processedAndAdded = true;

                    if (this.eFileFoundEvent != null)
                        this.eFileFoundEvent(file);
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<Int64, SysFile>();
                    pendingAndAdded = true;

                    if (!this._allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        this._allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    if (this._allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (this._allDuplicateFiles == null)
                            this._allDuplicateFiles = new Dictionary<Int64, SysFile>();
                        this._allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        duplicateAndAdded = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForFAT16)
                {
                    if (processedAndAdded)
                    {
                        this._csvWriter[1].AddRow(file);
                    }
                    if (duplicateAndAdded)
                    {
                        this._csvWriter[3].AddRow(file);
                    }
                    if (pendingAndAdded)
                    {
                        this._csvWriter[5].AddRow(file);
                    }
                }
            }
        }

        /// <summary>
        /// Queues a folder whose directory clusters still have to be read. Both Add calls throw
        /// ArgumentException if the node number is already queued, so each folder may be queued
        /// here only once per scan.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean AddFolderToPendingState(SysFolder currentFolder, UInt32 clusterNumber)
        {
            Boolean isSuccessful = true;
            if (this._allPendingFolders == null)
                this._allPendingFolders = new Dictionary<Int64, SysFolder>();

            this._allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);

            if (this._allPendingFolderClusters == null)
                this._allPendingFolderClusters = new Dictionary<Int64, UInt32>();

            this._allPendingFolderClusters.Add(currentFolder.FolderID.FolderNodeNumber, clusterNumber);
            return isSuccessful;
        }

        /// <summary>
        /// Builds the display path by climbing the parent chain through _allFolders[n][n] until it
        /// reaches the root (node 0) or an ancestor whose parent is unknown. Folders also get
        /// PathSequence, the node numbers and names seen on the climb. A file's FilePath gets the
        /// finished path appended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadPath(object node)
        {
            Boolean isSuccessful = false;

            if (node is SysFolder)
            {
                SysFolder folder = node as SysFolder;

                if (folder.PathSequence == null)
                    folder.PathSequence = new Dictionary<Int64, String>();

                // A folder directly under the root needs no climb: its path is the volume prefix
                // plus its own name, or the bare prefix when the folder is the root itself.
                if (folder.ParentFolderID == 0) //Partition(FAT16) ParentFolder is itself
                {
                    if (folder.FolderID.FolderNodeNumber == 0)
                    {
                        folder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)";
                    }
                    else
                    {
                        folder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)\" + folder.Name;
                    }
                    folder.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);
                    if (this._allFolders.ContainsKey(folder.ParentFolderID))
                    {
                        folder.PathSequence.Add(folder.ParentFolderID, (this._allFolders[folder.ParentFolderID][folder.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    isSuccessful = true;
                    String pathSequence = "";
                    // Starts from the orphan folder so that an item whose parent is missing ends
                    // up under Orphan-Folder. This needs the orphan folder to be in _allFolders
                    // already.
                    SysFolder parentFolder = this._allFolders[-1][-1] as SysFolder;
                    if (this._allFolders.ContainsKey(folder.ParentFolderID))
                        parentFolder = this._allFolders[folder.ParentFolderID][folder.ParentFolderID] as SysFolder;
                    folder.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);

                    // Example: root 0, then A (node 1), B (node 2, parent 1), and C (parent 2).
                    // The climb adds "\B", then "\A\B", reaches root 0 and sets C's path to the
                    // prefix plus "\A\B\C".
                    while (isSuccessful)
                    {
                        if (this._isStopScan)
                        {
                            break;
                        }
                        if (parentFolder.FolderID.FolderNodeNumber == 0)
                        {
                            folder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)" + pathSequence + @"\" + folder.Name;
                            folder.PathSequence.Add(parentFolder.FolderID.FolderNodeNumber, parentFolder.Name);
                            break;
                        }
                        pathSequence = @"\" + parentFolder.Name + pathSequence;
                        folder.PathSequence.Add(parentFolder.FolderID.FolderNodeNumber, parentFolder.Name);

                        if (this._allFolders.ContainsKey(parentFolder.ParentFolderID))
                            parentFolder = this._allFolders[parentFolder.ParentFolderID][parentFolder.ParentFolderID] as SysFolder;
                        else
                        {
                            // The climb stopped at an ancestor whose parent is unknown, so that
                            // ancestor's stored path is reused. pathSequence begins with "\" and
                            // the ancestor's name, which the Substring drops. Example: ancestor Z
                            // with path "\L\Z" and pathSequence "\Z\Y" give "\L\Z\Y\X".
                            folder.FolderPath = parentFolder.FolderPath + pathSequence.Substring(parentFolder.Name.Length + 1) + @"\" + folder.Name;
                            folder.PathSequence.Add(parentFolder.FolderID.FolderNodeNumber, parentFolder.Name);
                            break;
                        }
                    }
                    isSuccessful = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile file = node as SysFile;
                // For a file, the climb starts at the file's parent folder and appends that
                // folder's name and the file name at the end, so a file's FolderPath holds the
                // full path including the file name.
                SysFolder parentFolder = this._allFolders[-1][-1] as SysFolder;

                if (this._allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    parentFolder = this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber][file.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }

                if (parentFolder.ParentFolderID == 0)
                {
                    if (parentFolder.FolderID.FolderNodeNumber == 0)
                    {
                        file.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)\" + file.Name;
                    }
                    else
                    {
                        file.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)\" + parentFolder.Name + @"\" + file.Name;
                    }
                }
                else
                {
                    isSuccessful = true;
                    String pathSequence = "";
                    SysFolder folder = this._allFolders[-1][-1] as SysFolder;
                    if (this._allFolders.ContainsKey(parentFolder.ParentFolderID))
                        folder = this._allFolders[parentFolder.ParentFolderID][parentFolder.ParentFolderID] as SysFolder;

                    while (isSuccessful)
                    {
                        if (this._isStopScan)
                        {
                            break;
                        }
                        if (folder.FolderID.FolderNodeNumber == 0)
                        {
                            file.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)" + pathSequence + @"\" + parentFolder.Name + @"\" + file.Name;
                            break;
                        }
                        pathSequence = @"\" + folder.Name + pathSequence;

                        if (this._allFolders.ContainsKey(folder.ParentFolderID))
                            folder = this._allFolders[folder.ParentFolderID][folder.ParentFolderID] as SysFolder;
                        else
                        {
                            file.FolderPath = folder.FolderPath + pathSequence.Substring(folder.Name.Length + 1) + @"\" + parentFolder.Name + @"\" + file.Name;
                            break;
                        }
                    }
                    isSuccessful = true;
                }
                if (file.FilePath == null)
                    file.FilePath = new List<String>();
                file.FilePath.Add(file.FolderPath);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Stores a folder under its node number, renaming node 0 to "Partition(FAT16)" and
        /// building its path first. If the number is taken, the folder is renumbered from
        /// _nodeIterator until free; the entries it read earlier keep the old parent number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean AddFolder(SysFolder folder, ref Dictionary<Int64, Dictionary<Int64, Object>> allFolders)
        {
            Boolean isSuccessful = false;

            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<Int64, Dictionary<Int64, Object>>();

                if (folder.FolderID.FolderNodeNumber == 0)
                    folder.Name = "Partition(FAT16)";
                this.ReadPath(folder);

                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    folder.FolderID.FolderNodeNumber = this._nodeIterator++;

                // Writes to the field rather than the ref parameter, so this only works because
                // every caller passes _allFolders itself.
                if (!this._allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    this._allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                // A key can already exist with a null or filled child dictionary when files were
                // added before their folder, so the child dictionary is created only when missing.
                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<Int64, Object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Builds the file's path, renumbers it away from any number in _allFiles, and stores it in
        /// its parent's child dictionary. The parent key is created if absent, so the parent should
        /// already be present for ReadPath to find it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean AddFile(SysFile file, ref HashSet<Int64> allFiles)
        {
            Boolean isSuccessful = false;

            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<Int64>();
                if (file.FilePath == null)
                    file.FilePath = new List<String>();
                this.ReadPath(file);
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                    file.FileID.FileNodeNumber = this._nodeIterator++;

                if (!this._allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    this._allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                if (this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<Int64, Object>();

                this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);
                this._allFiles.Add(file.FileID.FileNodeNumber);
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Reads the whole fixed root directory, MaximumRootEntries × 32 bytes (512 entries give
        /// 16384 bytes), in one call and parses it with parent node 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadRootDirectory()
        {
            Boolean isSuccessful = false;
            Int64 rootDirectoryDiskOffset;

            isSuccessful = this.GetRootDirectoryDiskOffset(out rootDirectoryDiskOffset);
            if (isSuccessful)
            {
                Byte[] buffer = null;
                isSuccessful = this._sysStorageReaderInstance.Read(out buffer, rootDirectoryDiskOffset, this._bootSector.Value.MaximumRootEntries * 0x20);
                if (isSuccessful)
                {
                    // Cluster 2 is passed as the current cluster. It is used only if the entries
                    // fill the buffer without an end marker, in which case the chain walk starts
                    // from FAT slot 2.
                    isSuccessful = this.ReadAllEntries(ref buffer, FAT16Reader.RootFolderNodeNumberInFAT16, 0x02, false, false, false);
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Walks a directory buffer in 32-byte entries. Long-name pieces are gathered into name,
        /// directories go to ReadDirectoryFromFATEntry and other entries to ReadFileFromFATEntry.
        /// When the buffer is used up without a 0x00 end marker, it follows the FAT to the next
        /// cluster and calls itself with isOtherCluster set. The return value reflects only the
        /// last entry or read handled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadAllEntries(ref Byte[] buffer, Int64 parentNodeNumber, UInt32 currentClusterNumber, Boolean isDeleted, Boolean isOtherCluster, Boolean isLongName)
        {
            Boolean isSuccessful = true;

            if (buffer != null && buffer.Length != 0)
            {

                Int32 index = 0;
                String name = String.Empty;
                if (isLongName)
                    name = this.PartialName;
                else
                    this.PartialName = String.Empty;

                while (index + 0x20 <= buffer.Length)   // 32
                {
                    if (this._isStopScan)
                    {
                        break;
                    }
                    // Only the first cluster of a subdirectory is checked, and it must show at
                    // least one of the dot bytes ('.' at 0, '.' at 32 or 33) or parsing stops with
                    // false. Later clusters (isOtherCluster) and the root are never tested.
                    if (!isOtherCluster && index == 0 && parentNodeNumber != 0 && buffer[index + 0x00] != 0x2E && buffer[index + 0x20] != 0x2E && buffer[index + 0x20 + 0x01] != 0x2E) // 32
                    {
                        return false;
                    }

                    // A "." entry followed by a ".." entry is skipped as a pair of 64 bytes, so
                    // they never become children.
                    if (buffer[index + 0x00] == 0x2E && buffer[index + 0x20] == 0x2E && buffer[index + 0x20 + 0x01] == 0x2E) // 32
                    {
                        index += 0x40;  // 64
                    }
                    else
                    {
                        // index now points at the entry's attribute byte (offset 11); the branches
                        // below step back by 11 and then forward by 32 to reach the next entry,
                        // and the entry readers subtract 11 themselves.
                        index += 0x0B;  // 11
                        // A first byte of 0x00 marks the end of the directory, so nothing after it
                        // is read and the next cluster is not followed.
                        if (buffer[index - 0x0B] == 0x00)
                        {
                            break;
                        }
                        else if (buffer[index] == 0x08)
                        {
                            index -= 0x0B;  // 11
                            index += 0x20;  // 32
                        }
                        else if ((buffer[index] & 0x0F) == 0x0F) //Long Name
                        {
                            index -= 0x0B;  // 11
                            String partialName = "";
                            if (name == null)
                                name = "";
                            Byte[] namePart = new Byte[0x0A]; // 10
                            Array.Copy(buffer, index + 1, namePart, 0, 0x0A); // 10
                            this.Replace(ref namePart);
                            partialName += Encoding.Unicode.GetString(namePart);
                            namePart = null;
                            namePart = new Byte[0x0C]; // 12
                            Array.Copy(buffer, index + 14, namePart, 0, 0x0C); // 12
                            this.Replace(ref namePart);
                            partialName += Encoding.Unicode.GetString(namePart);
                            namePart = null;
                            namePart = new Byte[4];
                            Array.Copy(buffer, index + 28, namePart, 0, 4);
                            this.Replace(ref namePart);
                            partialName += Encoding.Unicode.GetString(namePart);
                            partialName = partialName.Replace("\0", String.Empty);
                            namePart = null;
                            name = partialName + name;
                            this.PartialName = name;
                            index += 0x20;  // 32
                            isLongName = true;
                        }
                        else if ((buffer[index] & 0x10) == 0x10) //Directory
                        {
                            // The gathered long name is used only for this entry; name and
                            // isLongName are then reset so the next short entry starts fresh.
                            isSuccessful = this.ReadDirectoryFromFATEntry(index, parentNodeNumber, buffer, isLongName, name, isDeleted);
                            isLongName = false;
                            name = null;
                            index -= 0x0B;  // 11
                            index += 0x20;  // 32
                        }
                        else if (buffer[index] != 0x10)
                        {
                            isSuccessful = this.ReadFileFromFATEntry(index, parentNodeNumber, buffer, isLongName, name, isDeleted);
                            isLongName = false;
                            name = null;
                            index -= 0x0B;  // 11
                            index += 0x20; // 32
                        }
                    }
                }
                // Reached only when the loop ran past the buffer end, not after a 0x00 end marker
                // or a stop request. Chain-end values from IsClusterChainEnd stop the walk here.
                if (index >= buffer.Length)
                {
                    UInt32 nextClusterNumber = 0x0FFFFFFF;
                    isSuccessful = this.ReadNextClusterFromFAT(currentClusterNumber, out nextClusterNumber);
                    if (!this.IsClusterChainEnd(nextClusterNumber))
                    {
                        Int64 diskOffset = -1;
                        isSuccessful = this.GetDiskOffsetFrom(nextClusterNumber, out diskOffset);
                        if (isSuccessful)
                        {
                            // The next cluster is read whole and parsed recursively. isLongName
                            // carries over, so a long name split across the boundary is finished
                            // through PartialName.
                            isSuccessful = this._sysStorageReaderInstance.Read(out buffer, diskOffset, Convert.ToInt32(this._currentPartitionInfo.BytesPerCluster));
                            if (isSuccessful)
                                this.ReadAllEntries(ref buffer, parentNodeNumber, nextClusterNumber, isDeleted, true, isLongName);
                        }
                    }
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Turns one 32-byte short entry into a SysFile. It takes the next node number, uses the
        /// long name when one was gathered, reads the dates and size, maps the cluster chain to
        /// data runs, and raises the file. A leading 0xE5 marks it deleted, and a deleted directory
        /// also marks its children deleted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadFileFromFATEntry(Int32 startIndex, Int64 parentNodeNumber, Byte[] buffer, Boolean isLongName, String name, Boolean isDeleted)
        {
            Boolean isSuccessful = true;
            startIndex -= 0x0B; //11
            SysFile file = new SysFile();

            if (0xE5 == buffer[startIndex + 0x00])
                file.Deleted = true;
            else
                file.Deleted = isDeleted;

            file.FileID = new FileID();
            file.FileID.FileNodeNumber = this._nodeIterator;
            file.FileID.ParentFolderID = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), Convert.ToString(parentNodeNumber));
            this._nodeIterator++;

            if (isLongName)
                file.Name = name.Trim();
            // The short name joins the 8-byte base and 3-byte extension with a dot, so it is never
            // empty even when both parts are spaces.
            file.ShortName = Encoding.ASCII.GetString(buffer, startIndex + 0x00, 0x08).Trim() + "." + Encoding.ASCII.GetString(buffer, startIndex + 0x08, 0x03).Trim();
            this.ValidateName(file);
            file.Attributes = Convert.ToInt32(buffer[startIndex + 0x0B]);
            UInt16 time, date;
            // FAT packs dates as year-1980 in bits 9–15, month in 5–8 and day in 0–4, and times as
            // hours, minutes and two-second units. A zeroed entry gives month 0, which makes
            // DateTime throw; the catch leaves the remaining dates at their defaults.
            try
            {
                time = BitConverter.ToUInt16(buffer, startIndex + 0x0E);
                date = BitConverter.ToUInt16(buffer, startIndex + 0x10);
                file.Created = new DateTime((date >> 9) + 1980, (date & 0x1E0) >> 5, date & 0x1F, time >> 11, (time & 0x7E0) >> 5, (time & 0x1F) * 2);
                time = BitConverter.ToUInt16(buffer, startIndex + 0x12);
                date = BitConverter.ToUInt16(buffer, startIndex + 0x12);
                file.LastAccess = new DateTime((time >> 9) + 1980, (time & 0x1E0) >> 5, time & 0x1F);
                time = BitConverter.ToUInt16(buffer, startIndex + 0x16);
                date = BitConverter.ToUInt16(buffer, startIndex + 0x18);
                file.Modified = new DateTime((date >> 9) + 1980, (date & 0x1E0) >> 5, date & 0x1F, time >> 11, (time & 0x7E0) >> 5, (time & 0x1F) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // The start cluster is the word at 0x14 shifted up 16 bits, added to the word at 0x1A.
            // It is kept in ReaderStream for the data-run conversion.
            UInt32 startCluster = (UInt32)BitConverter.ToUInt16(buffer, startIndex + 0x14) << 16;
            startCluster = startCluster + BitConverter.ToUInt16(buffer, startIndex + 0x1A);
            file.ReaderStream = startCluster;
            // Both sizes take the byte length from offset 0x1C, so size on disk here is not
            // rounded up to whole clusters.
            file.ActualSize = file.SizeOnDisk = BitConverter.ToUInt32(buffer, startIndex + 0x1C);
            file.IsDataResident = false;
            List<DataRunAttribute> lstDataRuns;
            isSuccessful = this.ConvertFAT16FileClustersChainToDataRuns(file, out lstDataRuns);
            file.VMReaderStream = lstDataRuns;

            if (IsShown(file))
                this.RaiseFileFoundEvent(file);
            return isSuccessful;
        }

        /// <summary>
        /// Builds a SysFolder from a short directory entry, raises it, and queues its start cluster
        /// so ProcessPendingFolders reads its contents later. The node number comes from
        /// _nodeIterator and matches the parent number that the folder's children will carry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadDirectoryFromFATEntry(Int32 startIndex, Int64 parentNodeNumber, Byte[] buffer, Boolean isLongName, String name, Boolean isDeleted)
        {
            Boolean isSuccessful = true;
            startIndex -= 0x0B; //11
            SysFolder folder = new SysFolder();

            if (0xE5 == buffer[startIndex + 0x00]) //229 Deleted Folder
                folder.Deleted = true;
            else
                folder.Deleted = isDeleted;
            folder.ParentFolderID = parentNodeNumber;
            folder.FolderID = new FolderID(this.ReaderID, this._currentPartitionInfo.Offset.ToString(), this._nodeIterator.ToString());
            folder.FolderID.FolderNodeNumber = this._nodeIterator;
            folder.FolderID.PartitionID = this._currentPartitionInfo.PartitionID;
            this._nodeIterator++;

            if (isLongName)
                folder.Name = name;
            // We dont have fix 8.3 name
            folder.ShortName = Encoding.ASCII.GetString(buffer, startIndex + 0x00, 0x0B).Trim(); //11 & 11
            this.ValidateName(folder);
            folder.Attributes = Convert.ToInt32(buffer[startIndex + 0x0B]);
            try
            {
                UInt16 folderCreationTime = BitConverter.ToUInt16(buffer, startIndex + 0x0E);
                UInt16 folderCreationDate = BitConverter.ToUInt16(buffer, startIndex + 0x10);
                folder.Created = new DateTime((folderCreationDate >> 9) + 1980, (folderCreationDate & 0x1E0) >> 5, folderCreationDate & 0x1F, folderCreationTime >> 11, (folderCreationTime & 0x7E0) >> 5, (folderCreationTime & 0x1F) * 2);
                UInt16 folderLastAccessTime = BitConverter.ToUInt16(buffer, startIndex + 0x12);
                folder.LastAccess = new DateTime((folderLastAccessTime >> 9) + 1980, (folderLastAccessTime & 0x1E0) >> 5, folderLastAccessTime & 0x1F);
                UInt16 folderModifiedTime = BitConverter.ToUInt16(buffer, startIndex + 0x16);
                UInt16 folderModifiedDate = BitConverter.ToUInt16(buffer, startIndex + 0x18);
                folder.Modified = new DateTime((folderModifiedDate >> 9) + 1980, (folderModifiedDate & 0x1E0) >> 5, folderModifiedDate & 0x1F, folderModifiedTime >> 11, (folderModifiedTime & 0x7E0) >> 5, (folderModifiedTime & 0x1F) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // The start cluster is combined from the words at 0x14 and 0x1A, as for files, and is
            // queued with the folder below.
            Int64 firstClusterHigh = (Int64)BitConverter.ToUInt16(buffer, startIndex + 0x14) << 16;
            firstClusterHigh = firstClusterHigh + BitConverter.ToUInt16(buffer, startIndex + 0x1A);

            // A long name of "$RECYCLEBIN" in any case is shown as "$RECYCLE.BIN".
            if (!String.IsNullOrEmpty(folder.Name) && String.Equals(folder.Name, "$RECYCLEBIN", StringComparison.InvariantCultureIgnoreCase))
            {
                folder.Name = "$RECYCLE.BIN";
            }

            if (this.IsShown(folder))
            {
                this.RaiseFolderFoundEvent(folder);
                this.AddFolderToPendingState(folder, (UInt32)firstClusterHigh);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Drains the pending queues, reading each folder's first cluster through ReadAllEntries.
        /// That call can queue more subfolders into the same dictionaries, so the loop runs until
        /// nothing is left or the scan is stopped. Progress is index × 100 / (initial count + 1).
        /// Example: 3 pending at the start gives 50% on the first pass. Values over 100 are not
        /// reported, and 100 is shown as 90.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ProcessPendingFolders(Dictionary<Int64, SysFolder> pendingFolders, Dictionary<Int64, UInt32> pendingFoldersCluster)
        {
            Boolean isSuccessful = true;
            SysFolder currentFolder = null;
            Int64 currentFolderNodeNumber = -1;
            UInt32 startClusterNumber = 0;
            Int32 index = 1;
            Int32 pendingFolderCount = 1;
            if (pendingFolders != null && pendingFolders.Count > 0)
                pendingFolderCount = pendingFolders.Count + 1;
            Int32 status = 0;

            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (this._isStopScan)
                {
                    break;
                }
                index++;
                status = (Int32)(index * 100d / pendingFolderCount);
                if (this.eUpdatePercent != null)
                {
                    if (status >= 0 && status <= 100)
                    {
                        if (status == 100)
                            status = 90;
                        this.eUpdatePercent(status);
                    }
                }

                // Takes the key that enumeration yields last, so recently queued subfolders tend
                // to be read before older siblings.
                currentFolderNodeNumber = pendingFolders.Keys.ElementAt(pendingFolders.Keys.Count - 1); // we are reading from last
                if (pendingFolders.ContainsKey(currentFolderNodeNumber))
                {
                    currentFolder = pendingFolders[currentFolderNodeNumber];
                    isSuccessful = pendingFolders.Remove(currentFolder.FolderID.FolderNodeNumber);
                }

                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0 && pendingFoldersCluster.ContainsKey(currentFolderNodeNumber))
                {
                    startClusterNumber = pendingFoldersCluster[currentFolderNodeNumber];
                    isSuccessful = pendingFoldersCluster.Remove(currentFolderNodeNumber);
                }

                // startClusterNumber keeps its previous value when a folder has no cluster entry.
                // A start cluster of 0 or 1, or above 0xFFEF, means there is nothing to read.
                if (!this.IsClusterChainEnd(startClusterNumber))
                {
                    if (this._allProcessedFolderNodeNumbers == null)
                        this._allProcessedFolderNodeNumbers = new List<Int64>();

                    if (!this._allProcessedFolderNodeNumbers.Contains(currentFolderNodeNumber))
                    {
                        this._allProcessedFolderNodeNumbers.Add(currentFolderNodeNumber);
                        Int64 diskOffset = -1;
                        isSuccessful = this.GetDiskOffsetFrom(startClusterNumber, out diskOffset);
                        if (isSuccessful)
                        {
                            Byte[] buffer = null;
                            isSuccessful = this._sysStorageReaderInstance.Read(out buffer, diskOffset, Convert.ToInt32(this._currentPartitionInfo.BytesPerCluster));
                            if (isSuccessful)
                            {
                                // The folder's Deleted flag is passed down, so every entry inside
                                // a deleted folder is also marked deleted.
                                isSuccessful = this.ReadAllEntries(ref buffer, currentFolderNodeNumber, startClusterNumber, currentFolder.Deleted, false, false);
                            }
                        }
                    }
                }
            }
            return isSuccessful;
        }
        #endregion


        #region FormattedScan
        /// <summary>
        /// Runs the full formatted scan: the tree from the root directory, then its queued
        /// subfolders, then a sweep of all remaining clusters, and finally the threaded rebuild of
        /// raw files. _allProcessedDiskOffsets is dropped before Reset so a fresh set is created by
        /// the root read, which the sweep needs to be non-null. The returned value comes from the
        /// sweep.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean FormattedScan(FSReaderScanParams p_objScanParams)
        {
            this._isStopScan = false;
            this.m_boolIsRawFilesNodeCreated = false;
            this._allProcessedDiskOffsets = null;

            Boolean isSuccessful = false;
            this.Reset();
            isSuccessful = this.ReadRootDirectoryFormattedScan();
            if (isSuccessful)
            {
                isSuccessful = this.ProcessPendingFoldersFormattedScan(this._allPendingFolders, this._allPendingFolderClusters);
                if (this._allPendingFolders != null)
                    this._allPendingFolders.Clear();
                if (this._allPendingFolderClusters != null)
                    this._allPendingFolderClusters.Clear();

                isSuccessful = this.TraverseRemainingBlock_Improved();

                ProcessRawFilesUsingThreads();
                // A static flag on RawDataReader, set after the raw files are processed.
                RawDataReader.m_IsFirstSweepThroughVolumeComplete = true;

            }
            return isSuccessful;
        }

        /// <summary>
        /// Formatted-scan root whose node number is the root directory disk offset. It is its own
        /// parent, which matches the _rootDirectoryOffsetFormattedScan test in
        /// RaiseFolderFoundEventFormattedScan.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean CreateRootFolder(Int64 folderNodeNumber)
        {
            Boolean isSuccessful = true;
            SysFolder rootFolder = new SysFolder();
            rootFolder.Name = "Partition";
            rootFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"\" + rootFolder.Name + @"(FAT16)";
            rootFolder.FolderType = SysFolderType.VolumeDirectory;
            FolderID rootFolderId = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), Convert.ToString(folderNodeNumber));
            rootFolderId.FolderNodeNumber = folderNodeNumber;
            rootFolder.FolderID = rootFolderId;
            rootFolder.ParentFolderID = folderNodeNumber;
            this.RootFolderNodeNumberInFAT16FormattedScan = folderNodeNumber;
            this.RaiseFolderFoundEventFormattedScan(rootFolder);
            return isSuccessful;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean CreateOrphanFolder(Int64 parentFolderNodeNumber)
        {
            Boolean isSuccessful = true;
            SysFolder orphanFolder = new SysFolder();
            orphanFolder.Name = "Orphan-Folder";
            orphanFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"\" + orphanFolder.Name;
            orphanFolder.FolderType = CDT.FileSystemItems.SysFolderType.VolumeDirectory;
            FolderID orphanFolderId = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), Convert.ToString(FAT16Reader.OrphanFolderNodeNumber));
            orphanFolderId.FolderNodeNumber = FAT16Reader.OrphanFolderNodeNumber;
            orphanFolder.FolderID = orphanFolderId;
            orphanFolder.ParentFolderID = parentFolderNodeNumber;
            this.RaiseFolderFoundEventFormattedScan(orphanFolder);
            return isSuccessful;
        }

        /// <summary>
        /// Creates a placeholder folder under the formatted-scan root for a directory cluster found
        /// by the sweep that the tree walk never reached. The out value is the node number before
        /// the increment, and the entries of that cluster are parsed under it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean CreateGenericDirectory(out Int64 f_longDirectroyNodeNumber)
        {
            Boolean isSuccessful = true;
            f_longDirectroyNodeNumber = 0;

            SysFolder folder = new SysFolder();
            // added to deleted because we are storing directory from empty clusters
            folder.Deleted = true;

            folder.Name = "DIR" + GenericDirectoryIterator % 10000;
            folder.FolderPath = "\\" + this._currentPartitionInfo.PartitionLabel + "\\" + folder.Name;
            folder.FolderType = SysFolderType.VolumeDirectory;
            FolderID fid = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), GenericDirectoryIterator.ToString());
            fid.FolderNodeNumber = GenericDirectoryIterator;
            folder.FolderID = fid;
            folder.ParentFolderID = this.RootFolderNodeNumberInFAT16FormattedScan;
            this.RaiseFolderFoundEventFormattedScan(folder);

            f_longDirectroyNodeNumber = this.GenericDirectoryIterator++;
            return isSuccessful;
        }

        /// <summary>
        /// Creates the fixed "Raw Files" folder with node -2 under the formatted-scan root;
        /// ProcessedRawFileOffsets calls it once per scan, inside the lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean CreateRawFilesDirectory()
        {
            Boolean isSuccessful = true;

            SysFolder folder = new SysFolder();
            folder.Deleted = true;
            folder.Name = "Raw Files";
            folder.FolderPath = "\\" + this._currentPartitionInfo.PartitionLabel + "\\" + folder.Name;
            folder.FolderType = SysFolderType.VolumeDirectory;
            FolderID fid = new FolderID(ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-2L).ToString());
            fid.FolderNodeNumber = -2;
            folder.FolderID = fid;
            folder.ParentFolderID = RootFolderNodeNumberInFAT16FormattedScan;
            this.RaiseFolderFoundEventFormattedScan(folder);
            m_boolIsRawFilesNodeCreated = true;
            return (isSuccessful);
        }

        /// <summary>
        /// Creates the per-type folder under node -2. The name is the upper-cased text after the
        /// last dot of the file name, so "photo.jpg" gives "JPG", and a name without a dot is used
        /// whole. Any exception is logged and reported as false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateExtensionFolder(int f_intFileTypeID, string p_strFileName)
        {
            bool isSuccessful = false;

            try
            {
                SysFolder objFileExtensionFolder = new SysFolder();
                objFileExtensionFolder.Deleted = true;
                objFileExtensionFolder.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                objFileExtensionFolder.FolderPath = "\\" + this._currentPartitionInfo.PartitionLabel + "\\" + objFileExtensionFolder.Name;
                objFileExtensionFolder.FolderType = SysFolderType.VolumeDirectory;
                FolderID objFolderID = new FolderID(ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(f_intFileTypeID).ToString());
                objFolderID.FolderNodeNumber = RawDataReader.InverseID(f_intFileTypeID);
                objFileExtensionFolder.FolderID = objFolderID;
                objFileExtensionFolder.ParentFolderID = -2;
                this.RaiseFolderFoundEventFormattedScan(objFileExtensionFolder);
                isSuccessful = true;
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
            }
            return isSuccessful;
        }
        /// <summary>
        /// Gives a rebuilt raw file a fresh node number and makes the folder for its type its
        /// parent, then raises it through the formatted-scan path. It runs inside
        /// objectRawFileFolderLock, which keeps _nodeIterator and the tree updates to one thread at
        /// a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AssignParentFolderToFile(Int32 p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            // Handling Raw Files
            Int64 FileTypeId = -1;

            FileTypeId = RawDataReader.InverseID(p_intFileTypeID);
            f_objFileFromRaw.Deleted = true;

            #region Add new Raw files under it's type Folder

            f_objFileFromRaw.FileID = new FileID();
            f_objFileFromRaw.FileID.FileNodeNumber = this._nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), FileTypeId.ToString());
            this._nodeIterator++;
            #endregion

            if (this.IsShown(f_objFileFromRaw))
                this.RaiseFileFoundEventFormattedScan(f_objFileFromRaw);
        }

        /// <summary>
        /// Formatted-scan counterpart of RaiseFileFoundEvent. The root test compares with the root
        /// directory offset instead of 0, because node 0 is an ordinary offset-based folder here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFileFoundEventFormattedScan(SysFile file)
        {
            Boolean processedAndAdded = false;
            Boolean pendingAndAdded = false;
            Boolean duplicateAndAdded = false;

            if (file != null)
            {
                if (this._allFiles == null)
                    this._allFiles = new HashSet<Int64>();

                if (file.FileID.ParentFolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan || this._allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    this.AddFileFormattedScan(file, ref this._allFiles);
                    processedAndAdded = true;

                    if (this.eFileFoundEvent != null)
                        this.eFileFoundEvent(file);
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<Int64, SysFile>();
                    pendingAndAdded = true;

                    if (!this._allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        this._allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    if (this._allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (this._allDuplicateFiles == null)
                            this._allDuplicateFiles = new Dictionary<Int64, SysFile>();
                        this._allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        duplicateAndAdded = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForFAT16)
                {
                    if (processedAndAdded)
                    {
                        this._csvWriter[1].AddRow(file);
                    }
                    if (duplicateAndAdded)
                    {
                        this._csvWriter[3].AddRow(file);
                    }
                    if (pendingAndAdded)
                    {
                        this._csvWriter[5].AddRow(file);
                    }
                }
            }
        }

        /// <summary>
        /// Formatted-scan counterpart of RaiseFolderFoundEvent, with the same CSV report mapping.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFolderFoundEventFormattedScan(SysFolder folder)
        {
            Boolean processedAndAdded = false;
            Boolean pendingAndAdded = false;
            Boolean duplicateAndAdded = false;

            if (folder != null)
            {
                if (this._allFolders == null)
                    this._allFolders = new Dictionary<Int64, Dictionary<Int64, object>>();

                if (folder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan || folder.ParentFolderID == _rootDirectoryOffsetFormattedScan || this._allFolders.ContainsKey(folder.ParentFolderID))
                // _rootDirectoryOffsetFormattedScan is used because a parent of 0 is also a folder and not an orphan folder
                {
                    this.AddFolderFormattedScan(folder, ref this._allFolders);

                    if (this.eFolderFoundEvent != null)
                        this.eFolderFoundEvent(folder);
                    processedAndAdded = true;
                }
                else
                {
                    if (_allPendingFolders == null)
                        _allPendingFolders = new Dictionary<Int64, SysFolder>();
                    pendingAndAdded = true;
                    if (!this._allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                    }
                    else pendingAndAdded = true;

                    if (this._allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (this._allDuplicateFolders == null)
                            this._allDuplicateFolders = new Dictionary<Int64, SysFolder>();
                        this._allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);

                        duplicateAndAdded = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForFAT16)
                {
                    if (processedAndAdded)
                    {
                        this._csvWriter[2].AddRow(folder);
                    }
                    if (duplicateAndAdded)
                    {
                        this._csvWriter[4].AddRow(folder);
                    }
                    if (pendingAndAdded)
                    {
                        this._csvWriter[6].AddRow(folder);
                    }
                }
            }
        }

        /// <summary>
        /// Like AddFolder, but the path is built against the offset-based root. A folder whose path
        /// is already in RegisteredPath returns false without being stored, which stops entries
        /// reached twice, for example by the sweep, from appearing twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean AddFolderFormattedScan(SysFolder folder, ref Dictionary<Int64, Dictionary<Int64, Object>> allFolders)
        {
            Boolean isSuccessful = false;

            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<Int64, Dictionary<Int64, Object>>();

                if (folder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                    folder.Name = "Partition(FAT16)";
                this.ReadPathFormattedScan(folder);

                if (this.RegisteredPath != null && this.RegisteredPath.Count > 0) // Avoiding duplicated folder path
                {
                    foreach (String path in this.RegisteredPath)
                    {
                        if (String.Equals(path, folder.FolderPath))
                            return isSuccessful = false;
                    }

                }

                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    folder.FolderID.FolderNodeNumber = this._nodeIterator++;

                if (!this._allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    this._allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<Int64, Object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);
                if (this.RegisteredPath == null)
                    this.RegisteredPath = new List<string>();

                if (this.RegisteredPath != null)
                    this.RegisteredPath.Add(folder.FolderPath);
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Like AddFile, but a file whose full path is already registered returns false without
        /// being stored. Accepted paths are recorded in RegisteredPath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean AddFileFormattedScan(SysFile file, ref HashSet<Int64> allFiles)
        {
            Boolean isSuccessful = false;

            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<Int64>();
                if (file.FilePath == null)
                    file.FilePath = new List<String>();
                this.ReadPathFormattedScan(file);
                if (this.RegisteredPath != null && this.RegisteredPath.Count > 0)
                {
                    foreach (String path in this.RegisteredPath)
                    {
                        if (String.Equals(path, file.FolderPath))
                            return isSuccessful = false;
                    }

                }
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                    file.FileID.FileNodeNumber = this._nodeIterator++;

                if (!this._allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    this._allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                if (this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<Int64, Object>();

                this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);
                this._allFiles.Add(file.FileID.FileNodeNumber);

                if (this.RegisteredPath == null)
                    this.RegisteredPath = new List<string>();

                if (this.RegisteredPath != null)
                    this.RegisteredPath.Add(file.FolderPath);
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Same climb as ReadPath, but it stops at the node equal to the root directory offset
        /// instead of node 0. The orphan folder fallback (node -1) is unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadPathFormattedScan(object node)
        {
            Boolean isSuccessful = false;

            if (node is SysFolder)
            {
                SysFolder folder = node as SysFolder;

                if (folder.PathSequence == null)
                    folder.PathSequence = new Dictionary<Int64, String>();

                if (folder.ParentFolderID == _rootDirectoryOffsetFormattedScan)
                // Partition(FAT16) has the root directory offset as node number
                {
                    if (folder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                    {
                        folder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)";
                    }
                    else
                    {
                        folder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)\" + folder.Name;
                    }

                    folder.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);
                    if (this._allFolders.ContainsKey(folder.ParentFolderID))
                    {
                        folder.PathSequence.Add(folder.ParentFolderID, (this._allFolders[folder.ParentFolderID][folder.ParentFolderID] as SysFolder).Name);
                    }
                }
                else
                {
                    isSuccessful = true;
                    String pathSequence = "";
                    SysFolder parentFolder = this._allFolders[-1][-1] as SysFolder; // orphan folder node number 
                    if (this._allFolders.ContainsKey(folder.ParentFolderID))
                        parentFolder = this._allFolders[folder.ParentFolderID][folder.ParentFolderID] as SysFolder;
                    folder.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);

                    while (isSuccessful)
                    {
                        if (this._isStopScan)
                        {
                            break;
                        }
                        if (parentFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        {
                            folder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)" + pathSequence + @"\" + folder.Name;
                            folder.PathSequence.Add(parentFolder.FolderID.FolderNodeNumber, parentFolder.Name);
                            break;
                        }
                        pathSequence = @"\" + parentFolder.Name + pathSequence;
                        folder.PathSequence.Add(parentFolder.FolderID.FolderNodeNumber, parentFolder.Name);

                        if (this._allFolders.ContainsKey(parentFolder.ParentFolderID))
                            parentFolder = this._allFolders[parentFolder.ParentFolderID][parentFolder.ParentFolderID] as SysFolder;
                        else
                        {
                            folder.FolderPath = parentFolder.FolderPath + pathSequence.Substring(parentFolder.Name.Length + 1) + @"\" + folder.Name;
                            folder.PathSequence.Add(parentFolder.FolderID.FolderNodeNumber, parentFolder.Name);
                            break;
                        }
                    }
                    isSuccessful = true;
                }
            }
            else if (node is SysFile)
            {
                SysFile file = node as SysFile;
                SysFolder parentFolder = this._allFolders[-1][-1] as SysFolder;

                if (this._allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                {
                    parentFolder = this._allFolders[file.FileID.ParentFolderID.FolderNodeNumber][file.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                }

                if (parentFolder.ParentFolderID == _rootDirectoryOffsetFormattedScan)
                {
                    if (parentFolder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                    {
                        file.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)\" + file.Name;
                    }
                    else
                    {
                        file.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)\" + parentFolder.Name + @"\" + file.Name;
                    }
                }
                else
                {
                    isSuccessful = true;
                    String pathSequence = "";
                    SysFolder folder = this._allFolders[-1][-1] as SysFolder;
                    if (this._allFolders.ContainsKey(parentFolder.ParentFolderID))
                        folder = this._allFolders[parentFolder.ParentFolderID][parentFolder.ParentFolderID] as SysFolder;

                    while (isSuccessful)
                    {
                        if (this._isStopScan)
                        {
                            break;
                        }
                        if (folder.FolderID.FolderNodeNumber == _rootDirectoryOffsetFormattedScan)
                        {
                            file.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + @"(" + this.CurrentPartitionInfo.PartitionLetter + @")\Partition(FAT16)" + pathSequence + @"\" + parentFolder.Name + @"\" + file.Name;
                            break;
                        }
                        pathSequence = @"\" + folder.Name + pathSequence;

                        if (this._allFolders.ContainsKey(folder.ParentFolderID))
                            folder = this._allFolders[folder.ParentFolderID][folder.ParentFolderID] as SysFolder;
                        else
                        {
                            file.FolderPath = folder.FolderPath + pathSequence.Substring(folder.Name.Length + 1) + @"\" + parentFolder.Name + @"\" + file.Name;
                            break;
                        }
                    }
                    isSuccessful = true;
                }
                if (file.FilePath == null)
                    file.FilePath = new List<String>();
                file.FilePath.Add(file.FolderPath);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Unlike AddFolderToPendingState, a folder already queued is left as it is, so the same
        /// folder can be reported by both RaiseFolderFoundEventFormattedScan and this call without
        /// an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean AddFolderToPendingStateFormattedScan(SysFolder currentFolder, UInt32 clusterNumber)
        {
            Boolean isSuccessful = true;
            if (this._allPendingFolders == null)
                this._allPendingFolders = new Dictionary<Int64, SysFolder>();

            if (!this._allPendingFolders.ContainsKey(currentFolder.FolderID.FolderNodeNumber))
                this._allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);

            if (this._allPendingFolderClusters == null)
                this._allPendingFolderClusters = new Dictionary<Int64, UInt32>();

            if (!this._allPendingFolderClusters.ContainsKey(currentFolder.FolderID.FolderNodeNumber))
                this._allPendingFolderClusters.Add(currentFolder.FolderID.FolderNodeNumber, clusterNumber);
            return isSuccessful;
        }

        /// <summary>
        /// Reads the whole root directory and records its offset as processed and as the
        /// formatted-scan root number. That offset must be set before the root and orphan folders
        /// are created, because their acceptance tests compare against it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadRootDirectoryFormattedScan()
        {
            Boolean isSuccessful = false;
            Int64 rootDirectoryDiskOffset;

            isSuccessful = this.GetRootDirectoryDiskOffset(out rootDirectoryDiskOffset);
            if (isSuccessful)
            {
                Byte[] buffer = null;
                isSuccessful = this._sysStorageReaderInstance.Read(out buffer, rootDirectoryDiskOffset, this._bootSector.Value.MaximumRootEntries * 0x20);
                if (this._allProcessedDiskOffsets == null)
                    this._allProcessedDiskOffsets = new HashSet<Int64>();
                if (!this._allProcessedDiskOffsets.Contains(rootDirectoryDiskOffset))
                    this._allProcessedDiskOffsets.Add(rootDirectoryDiskOffset);
                this._rootDirectoryOffsetFormattedScan = rootDirectoryDiskOffset;

                isSuccessful = this.CreateRootFolder(rootDirectoryDiskOffset);
                if (isSuccessful)
                {
                    isSuccessful = this.CreateOrphanFolder(rootDirectoryDiskOffset);
                    if (isSuccessful)
                    {
                        isSuccessful = this.ReadAllEntriesFormattedScan(ref buffer, rootDirectoryDiskOffset, 0x02, false, false, false); // 2
                    }
                }
            }

            return isSuccessful;
        }

        /// <summary>
        /// Formatted-scan version of ProcessPendingFolders. Keys are disk offsets, and each cluster
        /// read is recorded in _allProcessedDiskOffsets so the later sweep skips it. It reports no
        /// progress, and any cluster entries left at the end are cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ProcessPendingFoldersFormattedScan(Dictionary<Int64, SysFolder> pendingFolders, Dictionary<Int64, UInt32> pendingFoldersCluster)
        {
            Boolean isSuccessful = true;
            SysFolder currentFolder = null;
            Int64 currentFolderNodeNumber = -1;
            UInt32 startClusterNumber = 0;

            Int32 index = 1;
            Int32 pendingFolderCount = 1;
            if (pendingFolders != null && pendingFolders.Count > 0)
                pendingFolderCount = pendingFolders.Count + 1;

            while (pendingFolders != null && pendingFolders.Count > 0)
            {
                if (this._isStopScan)
                {
                    break;
                }

                index++;

                // Takes the first key, so folders are read roughly in the order they were queued.
                currentFolderNodeNumber = pendingFolders.Keys.ElementAt(0); // we are reading from first because order of processing is important 
                if (pendingFolders.ContainsKey(currentFolderNodeNumber))
                {
                    currentFolder = pendingFolders[currentFolderNodeNumber];
                    isSuccessful = pendingFolders.Remove(currentFolder.FolderID.FolderNodeNumber);
                }

                if (pendingFoldersCluster != null && pendingFoldersCluster.Count > 0 && pendingFoldersCluster.ContainsKey(currentFolderNodeNumber))
                {
                    startClusterNumber = pendingFoldersCluster[currentFolderNodeNumber];
                    isSuccessful = pendingFoldersCluster.Remove(currentFolderNodeNumber);
                }

                if (!this.IsClusterChainEnd(startClusterNumber))
                {
                    if (this._allProcessedFolderNodeNumbers == null)
                        this._allProcessedFolderNodeNumbers = new List<Int64>();

                    if (!this._allProcessedFolderNodeNumbers.Contains(currentFolderNodeNumber))
                    {
                        this._allProcessedFolderNodeNumbers.Add(currentFolderNodeNumber);
                        Int64 diskOffset = -1;
                        isSuccessful = this.GetDiskOffsetFrom(startClusterNumber, out diskOffset);
                        if (isSuccessful)
                        {
                            Byte[] buffer = null;
                            isSuccessful = this._sysStorageReaderInstance.Read(out buffer, diskOffset, Convert.ToInt32(this._currentPartitionInfo.BytesPerCluster));
                            if (this._allProcessedDiskOffsets == null)
                                this._allProcessedDiskOffsets = new HashSet<Int64>();
                            if (!this._allProcessedDiskOffsets.Contains(diskOffset))
                                this._allProcessedDiskOffsets.Add(diskOffset);
                            if (isSuccessful)
                            {
                                isSuccessful = this.ReadAllEntriesFormattedScan(ref buffer, currentFolderNodeNumber, startClusterNumber, currentFolder.Deleted, false, false);
                            }


                        }
                    }
                }
            }
            if (pendingFoldersCluster != null)
                pendingFoldersCluster.Clear();
            return isSuccessful;
        }

        /// <summary>
        /// Same entry walk as ReadAllEntries, using _partialName. Failures in single entries, such
        /// as impossible dates in leftover data, are caught so one bad entry does not end the
        /// directory. Every cluster read through the chain is recorded as processed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadAllEntriesFormattedScan(ref Byte[] buffer, Int64 parentNodeNumber, UInt32 currentClusterNumber, Boolean isDeleted, Boolean isOtherCluster, Boolean isLongName)
        {
            Boolean isSuccessful = true;

            if (buffer != null && buffer.Length != 0)
            {

                Int32 index = 0;
                String name = String.Empty;
                if (isLongName)
                    name = this._partialName;
                else
                    this._partialName = String.Empty;

                while (index + 0x20 <= buffer.Length)   // 32
                {
                    if (this._isStopScan)
                    {
                        break;
                    }
                    // The root test compares against the root directory offset, because in this
                    // scan the root's node number is that offset rather than 0.
                    if (!isOtherCluster && index == 0 && parentNodeNumber != this._rootDirectoryOffsetFormattedScan && buffer[index + 0x00] != 0x2E && buffer[index + 0x20] != 0x2E && buffer[index + 0x20 + 0x01] != 0x2E) // 32
                    {
                        isSuccessful = false;
                        return isSuccessful;
                    }

                    if (buffer[index + 0x00] == 0x2E && buffer[index + 0x20] == 0x2E && buffer[index + 0x20 + 0x01] == 0x2E) // 32
                    {
                        index += 0x40;     //64
                    }
                    else
                    {
                        index += 0x0B;      //11
                        if (buffer[index - 0x0B] == 0x00)
                        {
                            break;
                        }
                        else if (buffer[index] == 0x08)
                        {
                            index -= 0x0B;      //11
                            index += 0x20;      //32
                        }
                        else if ((buffer[index] & 0x0F) == 0x0F) //Long Name
                        {
                            index -= 0x0B;      //11
                            String partialName = "";
                            if (name == null)
                                name = "";
                            Byte[] namePart = new Byte[0x0A]; // 10
                            Array.Copy(buffer, index + 0x01, namePart, 0, 0x0A); // 1 & 10
                            this.Replace(ref namePart);
                            partialName += Encoding.Unicode.GetString(namePart);
                            namePart = null;
                            namePart = new Byte[0x0C];      //12
                            Array.Copy(buffer, index + 14, namePart, 0, 0x0C);      // 14 & 12
                            this.Replace(ref namePart);
                            partialName += Encoding.Unicode.GetString(namePart);
                            namePart = null;
                            namePart = new Byte[4];
                            Array.Copy(buffer, index + 28, namePart, 0, 4);
                            this.Replace(ref namePart);
                            partialName += Encoding.Unicode.GetString(namePart);
                            partialName = partialName.Replace("\0", String.Empty);
                            namePart = null;
                            name = partialName + name;
                            this._partialName = name;
                            index += 0x20;      //32
                            isLongName = true;
                        }
                        else if ((buffer[index] & 0x10) == 0x10) //Directory
                        {
                            try
                            {
                                isSuccessful = this.ReadDirectoryFromFATEntryFormattedScan(index, parentNodeNumber, buffer, isLongName, name, isDeleted);
                            }
                            catch (Exception) // on reading invalid folders
                            {
                            }

                            isLongName = false;
                            name = null;
                            index -= 0x0B;      //11
                            index += 0x20;      //32
                        }
                        else if ((buffer[index] & 0x10) != 0x10)
                        {
                            try
                            {
                                isSuccessful = this.ReadFileFromFATEntryFormattedScan(index, parentNodeNumber, buffer, isLongName, name, isDeleted);
                            }
                            catch (Exception) // on reading invalid files
                            {
                            }
                            isLongName = false;
                            name = null;
                            index -= 0x0B;      //11
                            index += 0x20;      //32
                        }
                    }
                }
                if (index >= buffer.Length)
                {
                    UInt32 nextClusterNumber = 0x0FFFFFFF;
                    isSuccessful = this.ReadNextClusterFromFAT(currentClusterNumber, out nextClusterNumber);
                    if (!this.IsClusterChainEnd(nextClusterNumber))
                    {
                        Int64 diskOffset = -1;
                        isSuccessful = this.GetDiskOffsetFrom(nextClusterNumber, out diskOffset);
                        if (isSuccessful)
                        {
                            isSuccessful = this._sysStorageReaderInstance.Read(out buffer, diskOffset, Convert.ToInt32(this._currentPartitionInfo.BytesPerCluster));
                            if (this._allProcessedDiskOffsets == null)
                                this._allProcessedDiskOffsets = new HashSet<Int64>();
                            if (!this._allProcessedDiskOffsets.Contains(diskOffset))
                                this._allProcessedDiskOffsets.Add(diskOffset);
                            if (isSuccessful)
                                this.ReadAllEntriesFormattedScan(ref buffer, parentNodeNumber, nextClusterNumber, isDeleted, true, isLongName);
                        }
                    }
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Same parsing as ReadFileFromFATEntry. A bad date is first written to the failed-items
        /// report when error reports are on, then rethrown so ReadAllEntriesFormattedScan skips the
        /// entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadFileFromFATEntryFormattedScan(Int32 startIndex, Int64 parentNodeNumber, Byte[] buffer, Boolean isLongName, String name, Boolean isDeleted)
        {
            Boolean isSuccessful = true;
            startIndex -= 0x0B; //0x0B is 11
            SysFile file = new SysFile();

            if (0xE5 == buffer[startIndex + 0x00])
                file.Deleted = true;
            else
                file.Deleted = isDeleted;

            file.FileID = new FileID();
            file.FileID.FileNodeNumber = this._nodeIterator;
            file.FileID.ParentFolderID = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), Convert.ToString(parentNodeNumber));
            this._nodeIterator++;

            if (isLongName)
                file.Name = name.Trim();
            file.ShortName = Encoding.ASCII.GetString(buffer, startIndex + 0x00, 0x08).Trim() + "." + Encoding.ASCII.GetString(buffer, startIndex + 0x08, 0x03).Trim();
            this.ValidateName(file);
            file.Attributes = Convert.ToInt32(buffer[startIndex + 0x0B]);
            try // invalid dates in unallocated entries throw here
            {
                UInt16 time, date;
                time = BitConverter.ToUInt16(buffer, startIndex + 0x0E);
                date = BitConverter.ToUInt16(buffer, startIndex + 0x10);
                file.Created = new DateTime((date >> 9) + 1980, (date & 0x1E0) >> 5, date & 0x1F, time >> 11, (time & 0x7E0) >> 5, (time & 0x1F) * 2);
                time = BitConverter.ToUInt16(buffer, startIndex + 0x12);
                date = BitConverter.ToUInt16(buffer, startIndex + 0x12);
                file.LastAccess = new DateTime((time >> 9) + 1980, (time & 0x1E0) >> 5, time & 0x1F);
                time = BitConverter.ToUInt16(buffer, startIndex + 0x16);
                date = BitConverter.ToUInt16(buffer, startIndex + 0x18);
                file.Modified = new DateTime((date >> 9) + 1980, (date & 0x1E0) >> 5, date & 0x1F, time >> 11, (time & 0x7E0) >> 5, (time & 0x1F) * 2);
            }
            catch (Exception ex)
            {
                if (ConfigurationSettings.IsErrorReportsGenerated)
                {
                    Boolean isReportGenerated = true;
                    if (isReportGenerated)
                    {
                        this._csvWriter[0].AddRow(file, ex.Message);
                    }
                }
                throw;
            }
            UInt32 startCluster = (UInt32)BitConverter.ToUInt16(buffer, startIndex + 0x14) << 16;
            startCluster = startCluster + BitConverter.ToUInt16(buffer, startIndex + 0x1A);
            file.ReaderStream = startCluster;
            file.ActualSize = file.SizeOnDisk = BitConverter.ToUInt32(buffer, startIndex + 0x1C);
            file.IsDataResident = false;
            List<DataRunAttribute> lstDataRuns;
            isSuccessful = this.ConvertFAT16FileClustersChainToDataRuns(file, out lstDataRuns);
            file.VMReaderStream = lstDataRuns;

            if (this.IsShown(file))
                this.RaiseFileFoundEventFormattedScan(file);
            return isSuccessful;
        }

        /// <summary>
        /// Same parsing as ReadDirectoryFromFATEntry, except the folder's node number becomes the
        /// disk offset of its first cluster. Its children then carry that offset as parent, and the
        /// pending-queue keys and the processed-offset set line up with cluster offsets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadDirectoryFromFATEntryFormattedScan(Int32 startIndex, Int64 parentNodeNumber, Byte[] buffer, Boolean isLongName, String name, Boolean isDeleted)
        {
            Boolean isSuccessful = true;
            startIndex -= 0x0B; //0x0B is 11
            SysFolder folder = new SysFolder();

            if (0xE5 == buffer[startIndex + 0x00]) //229 Deleted Folder
                folder.Deleted = true;
            else
                folder.Deleted = isDeleted;
            folder.ParentFolderID = parentNodeNumber;
            folder.FolderID = new FolderID(this.ReaderID, this._currentPartitionInfo.Offset.ToString(), this._nodeIterator.ToString());
            folder.FolderID.FolderNodeNumber = this._nodeIterator;
            folder.FolderID.PartitionID = this._currentPartitionInfo.PartitionID;
            this._nodeIterator++;

            if (isLongName)
                folder.Name = name;
            // We dont have fix 8.3 name
            folder.ShortName = Encoding.ASCII.GetString(buffer, startIndex + 0x00, 0x0B).Trim(); //11 & 11
            this.ValidateName(folder);
            folder.Attributes = Convert.ToInt32(buffer[startIndex + 0x0B]);

            try // invalid dates in unallocated entries throw here
            {
                UInt16 folderCreationTime = BitConverter.ToUInt16(buffer, startIndex + 0x0E);
                UInt16 folderCreationDate = BitConverter.ToUInt16(buffer, startIndex + 0x10);
                folder.Created = new DateTime((folderCreationDate >> 9) + 1980, (folderCreationDate & 0x1E0) >> 5, folderCreationDate & 0x1F, folderCreationTime >> 11, (folderCreationTime & 0x7E0) >> 5, (folderCreationTime & 0x1F) * 2);
                UInt16 folderLastAccessTime = BitConverter.ToUInt16(buffer, startIndex + 0x12);
                folder.LastAccess = new DateTime((folderLastAccessTime >> 9) + 1980, (folderLastAccessTime & 0x1E0) >> 5, folderLastAccessTime & 0x1F);
                UInt16 folderModifiedTime = BitConverter.ToUInt16(buffer, startIndex + 0x16);
                UInt16 folderModifiedDate = BitConverter.ToUInt16(buffer, startIndex + 0x18);
                folder.Modified = new DateTime((folderModifiedDate >> 9) + 1980, (folderModifiedDate & 0x1E0) >> 5, folderModifiedDate & 0x1F, folderModifiedTime >> 11, (folderModifiedTime & 0x7E0) >> 5, (folderModifiedTime & 0x1F) * 2);
            }
            catch (Exception ex)
            {
                if (ConfigurationSettings.IsErrorReportsGenerated)
                {
                    Boolean isReportGenerated = true;
                    if (isReportGenerated)
                    {
                        this._csvWriter[0].AddRow(folder, ex.Message);
                    }
                }
                throw;
            }
            Int64 firstClusterHigh = (Int64)BitConverter.ToUInt16(buffer, startIndex + 0x14) << 16;
            firstClusterHigh = firstClusterHigh + BitConverter.ToUInt16(buffer, startIndex + 0x1A);
            Int64 firstClusterLow = -1;
            // Example with the geometry used for GetDiskOffsetFrom: start cluster 5 gives node
            // number partition offset + 292864.
            isSuccessful = GetDiskOffsetFrom((UInt32)firstClusterHigh, out firstClusterLow);
            folder.FolderID.FolderNodeNumber = firstClusterLow;

            if (!String.IsNullOrEmpty(folder.Name) && String.Equals(folder.Name, "$RECYCLEBIN", StringComparison.InvariantCultureIgnoreCase))
            {
                folder.Name = "$RECYCLE.BIN";
            }

            if (this.IsShown(folder))
            {
                this.RaiseFolderFoundEventFormattedScan(folder);
                this.AddFolderToPendingStateFormattedScan(folder, (UInt32)firstClusterHigh);
            }
            return isSuccessful;
        }

        #endregion FormattedScan

        /// <summary>
        /// Sweeps the data area from the end of the root directory in 32 MiB chunks, cut into
        /// cluster-sized slices. A slice not yet processed is searched for NTFS record signatures.
        /// If it starts with dot entries it becomes a DIR folder and is parsed; otherwise a
        /// raw-data signature queues its offset for ProcessRawFilesUsingThreads. The tail shorter
        /// than a chunk is passed to ReadLastChunk.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean TraverseRemainingBlock_Improved()
        {
            Int64 rootDirectoryDiskOffset;
            Int32 index = 0;
            Int32 position = 0;
            Boolean isSuccessful = false;
            Int64 directoryNodeNumber = 0;
            isSuccessful = this.GetRootDirectoryDiskOffset(out rootDirectoryDiskOffset);

            // The data area begins right after the root directory, the same point
            // GetDiskOffsetFrom uses for cluster 2. Power-of-two cluster sizes divide 32 MiB
            // evenly, so each slice offset is a cluster start that can match offsets recorded by
            // the tree walk.
            Int64 sectionStartOffset = rootDirectoryDiskOffset + this._bootSector.Value.MaximumRootEntries * 0x20;
            // The end comes from TotalSpace, which only the WMI overload of
            // GetPartitionInformation fills; with a TotalSpace of 0 the loop does not run and only
            // ReadLastChunk is tried.
            Int64 totalPartitionSpace = this._currentPartitionInfo.Offset + this._currentPartitionInfo.TotalSpace - this._currentPartitionInfo.BytesPerSectors;
            Int32 percent = 0;
            if (this.eUpdatePercent != null)
                this.eUpdatePercent(percent);

            while (sectionStartOffset + 0x02000000 <= totalPartitionSpace) // reading 32 mb chunk only
            {
                if (this._isStopScan)
                {
                    break;
                }

                Byte[] buffer = null;
                try
                {
                    isSuccessful = this._sysStorageReaderInstance.Read(out buffer, sectionStartOffset, 33554432);
                    index = 0;
                }
                catch (Exception ex) // to handle readling of more volume then sectionStartOffset
                {
                    // A chunk that cannot be read is skipped whole, so none of its clusters are
                    // examined.
                    sectionStartOffset += 0x02000000;
                    continue;
                }

                while (index + this._currentPartitionInfo.BytesPerCluster <= buffer.Length)
                {
                    position = -1;
                    Byte[] bufferCluster = new Byte[this._currentPartitionInfo.BytesPerCluster];
                    Array.Copy(buffer, index, bufferCluster, 0, this._currentPartitionInfo.BytesPerCluster);

                    // Contains is called before the null check below, so the set must already
                    // exist; FormattedScan relies on ReadRootDirectoryFormattedScan having created
                    // it.
                    if (!this._allProcessedDiskOffsets.Contains(sectionStartOffset + index))
                    {
                        if (this._allProcessedDiskOffsets == null)
                            this._allProcessedDiskOffsets = new HashSet<Int64>();
                        if (!this._allProcessedDiskOffsets.Contains(sectionStartOffset + index))
                            this._allProcessedDiskOffsets.Add(sectionStartOffset + index);
                        else
                        {
                            break;
                        }

                        // Every unprocessed slice is searched for NTFS record signatures, whatever
                        // else it turns out to be.
                        isSuccessful = this.ExamineClusterForNTFSFiles(ref bufferCluster, sectionStartOffset + index);
                        isSuccessful = this.IsDirectoryClusterFound(ref bufferCluster);

                        if (isSuccessful)
                            isSuccessful = this.CreateGenericDirectory(out directoryNodeNumber);
                        if (isSuccessful)
                        {
                            // isDeleted is true, so every entry read from a swept directory
                            // cluster is marked deleted.
                            if (isSuccessful)
                                isSuccessful = this.ReadAllEntriesFormattedScan(ref bufferCluster, directoryNodeNumber, 0x02, true, false, false);
                        }
                        else if (FileTypeSignatures.IsRawDataFound(ref bufferCluster, out position) && RawDataReader.CheckDuplication(sectionStartOffset + index))
                        {
                            try
                            {
                                if (FileTypeSignatures.IsRawDataFound(ref bufferCluster, out position) && RawDataReader.CheckDuplication(sectionStartOffset + index))
                                {
                                    if (this.m_longRawFileOffset == null)
                                    {
                                        this.m_longRawFileOffset = new Dictionary<Int64, Int32>();
                                    }
                                    // Dictionary.Add throws when an offset is already queued. The
                                    // catch logs it and advances index itself, because continue
                                    // skips the increment at the bottom of the loop.
                                    this.m_longRawFileOffset.Add(sectionStartOffset + index, position);
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInstance.Error(ex.StackTrace);
                                LoggerInstance.Error(ex.Message);
                                LoggerInstance.Error(ex.InnerException);
                                index = index + (Int32)this._currentPartitionInfo.BytesPerCluster;
                                continue;
                            }
                        }
                    }
                    index += (Int32)this._currentPartitionInfo.BytesPerCluster;
                }
                if (this.eUpdatePercent != null)
                {
                    // The percentage compares absolute offsets, so on a partition that starts deep
                    // in the disk it begins above 0.
                    percent = (Int32)(Convert.ToDouble(sectionStartOffset) * 100 / Convert.ToDouble(totalPartitionSpace));
                    if (percent >= 0 && percent <= 100)
                    {
                        this.eUpdatePercent(percent);
                    }
                }

                sectionStartOffset += buffer.Length; // shifting from 0 to end 
            }


            isSuccessful = this.ReadLastChunk(totalPartitionSpace, sectionStartOffset);
            if (isSuccessful)
                isSuccessful = this.ProcessPendingFoldersFormattedScan(this._allPendingFolders, this._allPendingFolderClusters); // leftover pending folders
            if (this._allPendingFolders != null)
                this._allPendingFolders.Clear();
            if (this._allPendingFolderClusters != null) this._allPendingFolderClusters.Clear();
            return isSuccessful;
        }

        /// <summary>
        /// Splits the queued raw offsets into two chunks when there are at most three, otherwise
        /// into four, starts one thread per chunk, and joins them all. Each chunk takes Count /
        /// chunks offsets, and the last one takes the rest. Example: 10 offsets give chunks of 2,
        /// 2, 2 and 4; 3 give 1 and 2. Any exception is logged and the method still returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ProcessRawFilesUsingThreads()
        {
            Boolean isSuccessful = false;
            try
            {
                if (m_longRawFileOffset != null && m_longRawFileOffset.Count > 0)
                {
                    Dictionary<Int64, Int32> f_dictionaryRawFilesThreading;

                    List<Thread> lstRawFileThreads = new List<Thread>();

                    LoggerInstance.Error("\n" + "Number of Raw Files to be Processed is :" + m_longRawFileOffset.Count + "\n");

                    f_dictionaryRawFilesThreading = null;

                    int f_intRawFileHaveToSkip = 0;
                    int f_intMediumOfRawFileOffsets = 0;
                    int f_noOfRecursions = 0;

                    if (m_longRawFileOffset.Count <= 3)
                        f_noOfRecursions = 2;
                    else
                        f_noOfRecursions = 4;

                    f_intMediumOfRawFileOffsets = (m_longRawFileOffset.Count / f_noOfRecursions);

                    for (Int32 f_intIterator = 0; f_intIterator < f_noOfRecursions; f_intIterator++)
                    {
                        LoggerInstance.Error("\n" + "f_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\t" +
                            "f_intMediumOfRawFileOffsets: " + f_intMediumOfRawFileOffsets + "\n");

                        f_dictionaryRawFilesThreading = m_longRawFileOffset.Skip(f_intRawFileHaveToSkip).
                            Take(f_intMediumOfRawFileOffsets).ToDictionary(RawFileOffsetAndFileTypeID => RawFileOffsetAndFileTypeID.Key,
                            RawFileOffsetAndFileTypeID => RawFileOffsetAndFileTypeID.Value);
                        // The chunk is copied into a local before the lambda so that each thread
                        // captures its own dictionary rather than the reused loop variable.
                        Dictionary<Int64, Int32> rawFilesChunk = f_dictionaryRawFilesThreading;
                        Thread newThread = new Thread(() => ProcessedRawFileOffsets(rawFilesChunk));
                        newThread.Start();
                        lstRawFileThreads.Add(newThread);
                        f_intRawFileHaveToSkip += f_intMediumOfRawFileOffsets;

                        // Before the final pass, the take size is reset to everything still
                        // unassigned, so integer-division leftovers go to the last thread.
                        if (f_intIterator == (f_noOfRecursions - 2))
                        {
                            f_intMediumOfRawFileOffsets = m_longRawFileOffset.Count - f_intRawFileHaveToSkip;
                            LoggerInstance.Error("\n" + "Before Last Iteration:" + "\t" + "f_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\t" +
                                "f_intMediumRawFileOffset: " + f_intMediumOfRawFileOffsets + "\t" +
                                "Total Files: " + m_longRawFileOffset.Count + "\n");
                        }
                    }

                    foreach (Thread Iterator in lstRawFileThreads)
                    {
                        Iterator.Join();
                    }
                    isSuccessful = true;
                }
            }
            catch (Exception Ex)
            {
                LoggerInstance.Error(Ex.StackTrace);
                LoggerInstance.Error(Ex.InnerException);
                LoggerInstance.Error(Ex.Message);
                isSuccessful = true;
                return isSuccessful;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Runs on a worker thread. For each offset, RawDataReader rebuilds a file from the raw
        /// clusters. Under the lock, the "Raw Files" folder is created once, then the per-type
        /// folder if RawDataReader reports it missing, and the file is placed beneath it. A stop
        /// request ends the thread at the next offset, and any other exception ends the chunk after
        /// logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessedRawFileOffsets(Dictionary<Int64, Int32> p_longRawFileOffsetAndFileTypeID)
        {
            SysFile f_objFileFromRaw = null;
            Boolean f_boolIsFileGenerated = false;
            int p_intFileTypeID = 0;

            try
            {
                Dictionary<Int64, Int32>.KeyCollection l_dicKeyCollection = p_longRawFileOffsetAndFileTypeID.Keys;
                foreach (long ChildOffset in l_dicKeyCollection)
                {
                    if (this._isStopScan)
                        return;

                    if (p_longRawFileOffsetAndFileTypeID.ContainsKey(ChildOffset))
                    {
                        try
                        {
                            // The stored int is passed on as the file type id, and
                            // GenerateFileFromRawData may update it through ref before it is used
                            // to choose the folder.
                            p_longRawFileOffsetAndFileTypeID.TryGetValue(ChildOffset, out p_intFileTypeID);
                        }
                        catch (Exception exc)
                        {
                            LoggerInstance.Error(exc.StackTrace);
                            LoggerInstance.Error(exc.Message);
                        }
                    }

                    f_boolIsFileGenerated = RawDataReader.GenerateFileFromRawData(this._sysStorageReaderInstance, this.CurrentPartitionInfo.BytesPerCluster, ChildOffset, out f_objFileFromRaw, ref p_intFileTypeID, ref this._allProcessedDiskOffsets);
                    if (f_boolIsFileGenerated)
                    {
                        lock (objectRawFileFolderLock)
                        {
                            if (!this.m_boolIsRawFilesNodeCreated)
                                f_boolIsFileGenerated = this.CreateRawFilesDirectory();

                            if (f_boolIsFileGenerated)
                            {
                                // The check and the folder creation happen under the same lock, so
                                // two threads finding the same type cannot both create its folder.
                                if (!RawDataReader.CheckIfFolderForExtensionIsCreated(p_intFileTypeID, ref this._allFolders))
                                {
                                    if (this.CreateExtensionFolder(p_intFileTypeID, f_objFileFromRaw.Name))
                                        this.AssignParentFolderToFile(p_intFileTypeID, f_objFileFromRaw);
                                }
                                else
                                    this.AssignParentFolderToFile(p_intFileTypeID, f_objFileFromRaw);
                            }
                        }
                    }
                }
            }
            catch (Exception exl)
            {
                LoggerInstance.Error(exl.StackTrace);
                LoggerInstance.Error(exl.Message);
                LoggerInstance.Error(exl.InnerException);
            }

        }

        /// <summary>
        /// Handles the tail after the last full 32 MiB chunk the same way as the sweep, without the
        /// raw-signature step. It reads in one call everything from p_longStartOffset to the end,
        /// so the length must fit in an int. A failed read logs the error and leaves an empty
        /// buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadLastChunk(Int64 p_longTotalPartitionSpace, Int64 p_longStartOffset)
        {
            Boolean isSuccessful = false;

            Byte[] buffer = null;
            Int32 index = 0;
            Int32 percent = 0;
            Int64 directoryNodeNumber = 0;

            try
            {
                isSuccessful = this._sysStorageReaderInstance.Read(out buffer, p_longStartOffset, (int)(p_longTotalPartitionSpace - p_longStartOffset));
            }
            catch (Exception exc)
            {
                LoggerInstance.Error(exc);
                buffer = new Byte[0];
            }

            while (index + this._currentPartitionInfo.BytesPerCluster <= buffer.Length)
            {
                Byte[] bufferCluster = new Byte[this._currentPartitionInfo.BytesPerCluster];
                Array.Copy(buffer, index, bufferCluster, 0, this._currentPartitionInfo.BytesPerCluster);

                if (!this._allProcessedDiskOffsets.Contains(p_longStartOffset + index))
                {
                    if (this._allProcessedDiskOffsets == null)
                        this._allProcessedDiskOffsets = new HashSet<Int64>();
                    if (!this._allProcessedDiskOffsets.Contains(p_longStartOffset + index))
                        this._allProcessedDiskOffsets.Add(p_longStartOffset + index);
                    else
                    {
                        break;
                    }
                    isSuccessful = this.ExamineClusterForNTFSFiles(ref bufferCluster, p_longStartOffset + index);
                    isSuccessful = this.IsDirectoryClusterFound(ref bufferCluster);
                    if (isSuccessful)
                        isSuccessful = this.CreateGenericDirectory(out directoryNodeNumber);
                    if (isSuccessful)
                    {
                        isSuccessful = this.ReadAllEntriesFormattedScan(ref bufferCluster, directoryNodeNumber, 0x02, true, false, false);
                    }
                }
                index += (Int32)this._currentPartitionInfo.BytesPerCluster;
            }

            if (this.eUpdatePercent != null)
            {
                percent = (Int32)(Convert.ToDouble(p_longStartOffset) * 100 / Convert.ToDouble(p_longTotalPartitionSpace));
                if (percent >= 0 && percent <= 100)
                {
                    this.eUpdatePercent(percent);
                }

            }

            return isSuccessful;
        }

        /// <summary>
        /// Returns true only when at least one stray offset was recorded, and hands out the same
        /// list instance this reader keeps adding to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean ObtainStrayFileOffset(out List<Int64> p_lstStrayFilesOffset)
        {
            Boolean isSuccessful = false;
            p_lstStrayFilesOffset = null;
            if (this.m_lstStrayNTFSFiles != null && this.m_lstStrayNTFSFiles.Count > 0)
            {
                p_lstStrayFilesOffset = this.m_lstStrayNTFSFiles;
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Searches the buffer for the ASCII bytes "FILE0" at every byte position and records the
        /// absolute offset of each match. The counter bound keeps counter + 4 inside the buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Boolean ExamineClusterForNTFSFiles(ref Byte[] p_byteDataBuffer, Int64 p_longOffset)
        {
            Boolean isStrayNTFSFileFound = false;

            if (p_byteDataBuffer != null && p_byteDataBuffer.Length >= 4) //FILE
            {
                for (Int32 counter = 0; counter < p_byteDataBuffer.Length; counter++)
                {
                    if (counter < p_byteDataBuffer.Length - 4)
                        if (p_byteDataBuffer[counter] == 0x46 && p_byteDataBuffer[counter + 1] == 0x49 && p_byteDataBuffer[counter + 2] == 0x4C && p_byteDataBuffer[counter + 3] == 0x45 && p_byteDataBuffer[counter + 4] == 0x30)
                        {
                            isStrayNTFSFileFound = true;
                            if (this.m_lstStrayNTFSFiles == null)
                                this.m_lstStrayNTFSFiles = new List<Int64>();

                            if (!this.m_lstStrayNTFSFiles.Contains(p_longOffset + counter))
                                this.m_lstStrayNTFSFiles.Add(p_longOffset + counter);
                        }
                }
            }
            return isStrayNTFSFileFound;
        }

        /// <summary>
        /// Hands out the three references this reader holds; nothing is copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Boolean CloneReader(out StorageReader p_objStorageReader, out PartitionInfo p_objPartitionInfo, out PrinoVex.IO.SysStorageReader p_objSysStorageReader)
        {
            Boolean isSuccessful = false;
            p_objStorageReader = null;
            p_objPartitionInfo = null;
            p_objSysStorageReader = null;
            try
            {
                p_objStorageReader = this._storageReaderInstance;
                p_objPartitionInfo = this._currentPartitionInfo;
                p_objSysStorageReader = this._sysStorageReaderInstance;
                isSuccessful = true;
            }
            catch (Exception ex)
            {
                throw;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Loads the first FAT copy once and caches it. It starts right after the reserved sectors
        /// and is SectorsPerFAT × bytes per sector long, for example 256 × 512 = 131072 bytes. If
        /// the read fails, null is returned and ReadNextClusterFromFAT reports failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Byte[] GetFileAllocationTable()
        {
            Boolean isSuccessful = true;
            Byte[] tableBuffer = null;
            if (this._fileAllocationTable != null)
                tableBuffer = this._fileAllocationTable;
            else
            {
                Int64 fatStartOffset = this._currentPartitionInfo.Offset + this._bootSector.Value.CountOfReservedLogicalSectors * this._currentPartitionInfo.BytesPerSectors;
                isSuccessful = this._sysStorageReaderInstance.Read(out this._fileAllocationTable, fatStartOffset, this._bootSector.Value.SectorsPerFAT * this._bootSector.Value.BytesPerLogicalSector);

                if (isSuccessful)
                    tableBuffer = this._fileAllocationTable;
            }
            return tableBuffer;
        }

        /// <summary>
        /// Creates the report writers named by report time, partition label and report kind: index
        /// 0 holds failed items when error reports are on, and 1 to 6 hold the kinds from
        /// ConfigurationSettings.ReportIndex when FAT16 CSV reports are on. Callers check the same
        /// flags before writing, so slots that were never created are not used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean CreateCSVReports()
        {
            Boolean isSuccessful = false;

            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForFAT16)
            {

                String reportPath = FAT16Reader.AllCSVReportDirectoryPath.Replace('\\', Path.DirectorySeparatorChar) + ConfigurationSettings.GetDateTimeForReports() + " " + this.CurrentPartitionInfo.PartitionLabel + " - Scan Report(";
                if (ConfigurationSettings.IsErrorReportsGenerated)
                    this._csvWriter[0] = new IO.CSVWriter(reportPath + "Failed Items).csv");
                if (ConfigurationSettings.IsCSVReportGeneratedForFAT16)
                    for (Int32 index = 1; index < this._csvWriter.Length; index++)
                        this._csvWriter[index] = new IO.CSVWriter(reportPath + (ConfigurationSettings.ReportIndex)index + ").csv");
                this._count++;
                isSuccessful = true;
            }

            return isSuccessful;
        }



        /// <summary>
        /// Cluster values 0 and 1 and anything above 0xFFEF (65519) end a chain; in FAT16 the top
        /// values mark bad clusters and end of file. Every value from 2 to 65519 counts as a next
        /// cluster.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsClusterChainEnd(UInt32 nextClusterNumber)
        {
            Boolean isSuccessful = false;
            switch (nextClusterNumber)
            {
                case 0x00:
                case 0x01:
                    isSuccessful = true;
                    break;
                default:
                    if (nextClusterNumber > 0xFFEF)
                        isSuccessful = true;
                    break;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Replaces every byte equal to find, 0xFF by default, with replace. Long-name padding of
        /// 0xFFFF thus becomes a null character that the caller strips. Returns true only if some
        /// byte changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean Replace(ref Byte[] buffer, Byte find = 0xFF, Byte replace = 0x00)
        {
            Boolean isSuccessful = false;

            if (buffer != null && buffer.Length != 0)
            {
                for (Int32 index = 0; index < buffer.Length; index++)
                {
                    if (this._isStopScan)
                    {
                        break;
                    }
                    if (buffer[index] == find)
                    {
                        buffer[index] = replace;
                        isSuccessful = true;
                    }
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Fills an empty display name from the short name. For files the short name always
        /// contains a dot, so only folders whose 11 name bytes are all blank get a generated name,
        /// such as NoName1, in both fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateName(Object fileSystemItem)
        {
            if (fileSystemItem is CDT.FileSystemItems.SysFile)
            {
                if (String.IsNullOrEmpty((fileSystemItem as CDT.FileSystemItems.SysFile).Name))
                {
                    if (String.IsNullOrEmpty((fileSystemItem as CDT.FileSystemItems.SysFile).ShortName))
                    {
                        (fileSystemItem as CDT.FileSystemItems.SysFile).ShortName = (fileSystemItem as CDT.FileSystemItems.SysFile).Name = "NoName" + (++this._noNameFileIterator).ToString();
                    }
                    else
                    { (fileSystemItem as CDT.FileSystemItems.SysFile).Name = (fileSystemItem as CDT.FileSystemItems.SysFile).ShortName; }
                }
            }

            if (fileSystemItem is CDT.FileSystemItems.SysFolder)
            {
                if (String.IsNullOrEmpty((fileSystemItem as CDT.FileSystemItems.SysFolder).Name))
                {
                    if (String.IsNullOrEmpty((fileSystemItem as CDT.FileSystemItems.SysFolder).ShortName))
                    {
                        (fileSystemItem as CDT.FileSystemItems.SysFolder).ShortName = (fileSystemItem as CDT.FileSystemItems.SysFolder).Name = "NoName" + (++this._noNameFileIterator).ToString();

                    }
                    else
                    { (fileSystemItem as CDT.FileSystemItems.SysFolder).Name = (fileSystemItem as CDT.FileSystemItems.SysFolder).ShortName; }
                }
            }
        }

        /// <summary>
        /// Returns true for every item, so every parsed entry is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsShown(Object fileSystemItem)
        {
            Boolean isSuccessful = false;
            isSuccessful = true;
            return isSuccessful;
        }

        /// <summary>
        /// Maps a data cluster to its absolute disk offset: partition start, plus reserved and FAT
        /// sectors, plus the root directory, plus (cluster − 2) clusters. Example: 4 reserved
        /// sectors, 2 FATs of 256 sectors, 512-byte sectors, 512 root entries and 4096-byte
        /// clusters put cluster 5 at 264192 + 16384 + 12288 = 292864 bytes past the partition
        /// start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean GetDiskOffsetFrom(UInt32 startClusterNumber, out Int64 diskOffset)
        {
            Boolean isSuccessful = true;

            diskOffset = -1;
            Int64 startOffsetOfRootDirectory = (this._bootSector.Value.CountOfReservedLogicalSectors + this._bootSector.Value.NumberOfCopiesOfFileAllocationTables * this._bootSector.Value.SectorsPerFAT);
            Int64 rootDirecotrySize = startOffsetOfRootDirectory * this._currentPartitionInfo.BytesPerSectors;
            // Cluster numbers below 2 give a negative offset, before the data area.
            Int64 startClusterOffset = (startClusterNumber - 0x02) * this._currentPartitionInfo.BytesPerCluster;
            diskOffset = this._currentPartitionInfo.Offset + rootDirecotrySize + this._bootSector.Value.MaximumRootEntries * 0x20 + startClusterOffset;
            return isSuccessful;
        }

        /// <summary>
        /// Parses the BIOS parameter block with a running index. Bytes per sector are read at 0x0B,
        /// sectors per cluster at 0x0D, reserved sectors at 0x0E, FAT count at 0x10, root entries
        /// at 0x11, sectors per FAT at 0x16 and the serial at 0x27. It stops early with false when
        /// the storage reader finds no boot signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadBootSector(ref Byte[] buffer, out Core.FAT16Structure.BootSectorOrVBR? bootSector)
        {
            Boolean isSuccessful = false;

            bootSector = null;
            if (this._storageReaderInstance.IsBootSignatureFound(ref buffer))
            {
                Int32 index = 0;
                Core.FAT16Structure.BootSectorOrVBR storage = new Core.FAT16Structure.BootSectorOrVBR();

                storage.JumpInstruction = BitConverter.ToUInt32(buffer, index);
                // The jump field is 3 bytes, so the index moves by 3 even though 4 bytes were read
                // into JumpInstruction.
                index = index + 0x03;   // 3
                storage.OEMName = BitConverter.ToUInt64(buffer, index);
                index = index + 0x08;   //8
                storage.BytesPerLogicalSector = BitConverter.ToUInt16(buffer, index);
                index = index + 0x02;    // 2
                storage.LogicalSectorsPerCluster = buffer[index];
                index = index + 0x01;    // 1
                storage.CountOfReservedLogicalSectors = BitConverter.ToUInt16(buffer, index);
                index = index + 0x02;    // 2
                storage.NumberOfCopiesOfFileAllocationTables = buffer[index];
                index = index + 0x01;    // 1
                storage.MaximumRootEntries = BitConverter.ToUInt16(buffer, index);
                index = index + 0x02;    // 2
                storage.TotalSector16 = BitConverter.ToUInt16(buffer, index);
                index = index + 0x02;    // 2
                storage.MediaDescriptor = buffer[index];
                index = index + 0x01;    // 1
                storage.SectorsPerFAT = BitConverter.ToUInt16(buffer, index);
                index = index + 0x02;    // 2
                storage.SectorsPerTrack = BitConverter.ToUInt16(buffer, index);
                index = index + 0x02;    //2
                storage.NumberOfHeads = BitConverter.ToUInt16(buffer, index);
                index = index + 0x02;    // 2
                storage.NumberOfHiddenSectorsInPartition = BitConverter.ToUInt32(buffer, index);
                index = index + 0x04;    // 4
                storage.NumberOfSectorsInPartition = BitConverter.ToUInt32(buffer, index);
                index = index + 0x04;    // 4
                storage.DriveNumber = buffer[index];
                index = index + 0x01;    // 1
                storage.Reserved1 = buffer[index];
                index = index + 0x01;    // 1
                storage.BootSignature = buffer[index];
                index = index + 0x01;    // 1
                storage.VolumeSerialNumber = BitConverter.ToUInt32(buffer, index);
                index = index + 0x04;    // 4
                storage.VolumeLabel = new Byte[0x0B];
                Array.Copy(buffer, index, storage.VolumeLabel, 0, 0X0B);
                index = index + 0x0B;    //11
                storage.FileSystemType = BitConverter.ToUInt64(buffer, index);
                index = index + 0x08;      // 8
                bootSector = storage;
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Turns a file's cluster chain into one data run per cluster, from the start cluster until
        /// the file size is covered. The last run is cut to the remainder. Example: 10000 bytes
        /// with 4096-byte clusters gives runs of 4096, 4096 and 1808. A zero-length file leaves
        /// dataRuns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ConvertFAT16FileClustersChainToDataRuns(SysFile currentFile, out List<DataRunAttribute> dataRuns)
        {
            Boolean isSuccessful = true;
            Int64 currentSize = 0;
            dataRuns = null;
            UInt32 nextClusterNumber = (UInt32)currentFile.ReaderStream;
            while (currentSize < currentFile.ActualSize)
            {
                if (this._isStopScan)
                {
                    break;
                }
                Int64 diskLocation = -1;
                GetDiskOffsetFrom(nextClusterNumber, out diskLocation);
                currentSize = currentSize + this._currentPartitionInfo.BytesPerCluster;
                DataRunAttribute dataRun = new DataRunAttribute();
                dataRun.VCNOffset = diskLocation;
                dataRun.ClusterLength = this._currentPartitionInfo.BytesPerCluster;
                if (currentSize > currentFile.ActualSize)
                {
                    Int64 clutserDifference = currentSize - currentFile.ActualSize;
                    if (clutserDifference > 0)
                    {
                        dataRun.ClusterLength = dataRun.ClusterLength - clutserDifference;
                    }
                }

                if (dataRuns == null)
                    dataRuns = new List<DataRunAttribute>();

                dataRuns.Add(dataRun);

                // Deleted files are assumed to occupy consecutive clusters, because freed clusters
                // no longer carry a chain in the FAT; live files follow the table entry by entry.
                if (!currentFile.Deleted)
                    isSuccessful = this.ReadNextClusterFromFAT(nextClusterNumber, out nextClusterNumber);
                else
                    nextClusterNumber = nextClusterNumber + 1;
                if (!isSuccessful)
                {
                    break;
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Each FAT16 entry is a little-endian 16-bit word at cluster × 2, so cluster 5 reads bytes
        /// 10 and 11. An index past the table leaves nextClusterNumber at UInt32.MaxValue, which
        /// IsClusterChainEnd treats as an end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ReadNextClusterFromFAT(UInt32 startClusterNumber, out UInt32 nextClusterNumber)
        {
            Boolean isSuccessful = false;
            nextClusterNumber = UInt32.MaxValue;

            Byte[] tableBuffer = this.GetFileAllocationTable();
            if (tableBuffer != null && tableBuffer.Length != 0)
            {
                Int32 index = (Int32)startClusterNumber * 2;
                if ((index >= 0) && (tableBuffer.Length >= (index + 2)))
                {
                    nextClusterNumber = BitConverter.ToUInt16(tableBuffer, index);
                    isSuccessful = true;
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// A cluster counts as a directory when it starts with a "." entry followed by a ".."
        /// entry, tested at bytes 0, 32 and 33; it needs at least 64 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsDirectoryClusterFound(ref Byte[] buffer)
        {
            Boolean isSuccessful = false;
            if (buffer != null && buffer.Length >= 64)
            {
                if (buffer[0x00] == 0x2E && buffer[0x20 + 0x00] == 0x2E && buffer[0x20 + 0x01] == 0x2E)
                {
                    isSuccessful = true;
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Returns the children stored under a folder node, which include the folder itself, and
        /// forwards each file to the storage reader's file callback. An unknown node, or an empty
        /// tree, returns null. The stop flag is cleared before and after.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Object[] GetFolderObjects(FolderID p_objFolderID)
        {
            this._isStopScan = false;
            Object[] objects = null;
            if (this._isStopScan)
            {
                return objects;
            }

            if (this._allFolders != null && this._allFolders.Count > 0)
            {
                Dictionary<Int64, Object> folderChildren = this._allFolders.ContainsKey(p_objFolderID.FolderNodeNumber) ? this._allFolders[p_objFolderID.FolderNodeNumber] : new Dictionary<Int64, Object>();
                foreach (Object fileFolderObject in folderChildren.Values)
                {
                    if (this._isStopScan)
                    {
                        break;
                    }
                    if (fileFolderObject is CDT.FileSystemItems.SysFile) this._storageReaderInstance.FileSystemReader_eFileFoundEvent(fileFolderObject as SysFile);
                }
                if (folderChildren != null && folderChildren.Values != null && folderChildren.Values.Count > 0)
                    objects = folderChildren.Values.ToArray<Object>();
            }

            this._isStopScan = false;
            return objects;
        }

        /// <summary>
        /// Empties the scan collections and rewinds the counters so node numbers start again at 1.
        /// The cached FAT, the raw-file offsets, the stray NTFS offsets and
        /// GenericDirectoryIterator are left as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            if (this._allFiles != null && this._allFiles.Count > 0)
                this._allFiles.Clear();

            if (this._allFolders != null && this._allFolders.Count > 0)
                this._allFolders.Clear();

            if (this._allPendingFiles != null && this._allPendingFiles.Count > 0)
                this._allPendingFiles.Clear();

            if (this._allPendingFolders != null && this._allPendingFolders.Count > 0)
                this._allPendingFolders.Clear();

            if (this._allDuplicateFiles != null && this._allDuplicateFiles.Count > 0)
                this._allDuplicateFiles.Clear();

            if (this._allDuplicateFolders != null && this._allDuplicateFolders.Count > 0)
                this._allDuplicateFolders.Clear();

            if (this._allProcessedFolderNodeNumbers != null && this._allProcessedFolderNodeNumbers.Count > 0)
                this._allProcessedFolderNodeNumbers.Clear();

            if (this._allPendingFolderClusters != null && this._allPendingFolderClusters.Count > 0)
                this._allPendingFolderClusters.Clear();

            if (this.RegisteredPath != null && this.RegisteredPath.Count > 0)
                this.RegisteredPath.Clear();

            if (this._allProcessedDiskOffsets != null && this._allProcessedDiskOffsets.Count > 0)
                this._allProcessedDiskOffsets.Clear();

            this._currentReadBytes = 0;
            this._count = 1;
            this._noNameFileIterator = 0;
            this._nodeIterator = 1;
        }

        /// <summary>
        /// Also sets RawDataReader's static stop flag, so worker threads and the tree walk both
        /// stop at their next check. Partial results stay in the tree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopScan()
        {
            this._isStopScan = true;
            RawDataReader.m_boolIsStopScan = true;
        }

        #region IFileSystemreader

        /// <summary>
        /// Throws NotSupportedException, like every member in this region; this reader delivers
        /// results through its events and GetFolderObjects.
        /// </summary>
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveFile(object p_objParam)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Serialize(string p_filePath)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllFiles()
        {
            throw new NotSupportedException();
        }

        #endregion IFileSystemreader

        #region AIM2
        /// <summary>
        /// Same per-cluster run building as ConvertFAT16FileClustersChainToDataRuns, including the
        /// consecutive-cluster assumption for deleted files and the trimmed last run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ConvertFAT16FileClustersChainToVHDXDataRuns(SysFile currentFile, out List<DataRunAttribute> dataRuns)
        {
            Boolean isSuccessful = true;
            dataRuns = null;
            Int64 currentSize = 0;
            UInt32 nextClusterNumber = (UInt32)currentFile.ReaderStream;
            while (currentSize < currentFile.ActualSize)
            {
                if (this._isStopScan)
                {
                    break;
                }
                Int64 diskLocation = -1;
                GetDiskOffsetFrom(nextClusterNumber, out diskLocation);
                currentSize = currentSize + this._currentPartitionInfo.BytesPerCluster;
                DataRunAttribute dataRun = new DataRunAttribute();
                dataRun.VCNOffset = diskLocation;
                dataRun.ClusterLength = this._currentPartitionInfo.BytesPerCluster;
                if (currentSize > currentFile.ActualSize)
                {
                    Int64 clutserDifference = currentSize - currentFile.ActualSize;
                    if (clutserDifference > 0)
                    {
                        dataRun.ClusterLength = dataRun.ClusterLength - clutserDifference;
                    }
                }

                if (dataRuns == null)
                    dataRuns = new List<DataRunAttribute>();

                dataRuns.Add(dataRun);

                if (!currentFile.Deleted)
                    isSuccessful = this.ReadNextClusterFromFAT(nextClusterNumber, out nextClusterNumber);
                else
                    nextClusterNumber = nextClusterNumber + 1;
                if (!isSuccessful)
                {
                    break;
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Per-sector sweep from the root directory start to the partition end. At each sector step
        /// it reads one cluster, records NTFS signatures, and parses any directory cluster under
        /// the orphan folder, draining pending folders right away. The processed-offset set must
        /// exist before the first Contains call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean TraverseRemainingBlock()
        {
            Boolean isSuccessful = false;
            Int64 startOffset;
            isSuccessful = this.GetRootDirectoryDiskOffset(out startOffset);

            if (this.eUpdatePercent != null)
                this.eUpdatePercent(0);
            Int64 totalPartitionSpace = this._currentPartitionInfo.Offset + this._currentPartitionInfo.TotalSpace - this._currentPartitionInfo.BytesPerSectors;
            Int32 percent = 0;

            while (startOffset < totalPartitionSpace)
            {
                if (this._isStopScan)
                {
                    break;
                }
                if (!this._allProcessedDiskOffsets.Contains(startOffset))
                {
                    Byte[] buffer = null;
                    isSuccessful = this._sysStorageReaderInstance.Read(out buffer, startOffset, (Int32)this._currentPartitionInfo.BytesPerCluster);

                    if (buffer != null && buffer.Length >= 4) //FILE
                    {
                        for (Int32 counter = 0; counter < buffer.Length; counter++)
                        {
                            if (counter < buffer.Length - 4)
                                if (buffer[counter] == 0x46 && buffer[counter + 1] == 0x49 && buffer[counter + 2] == 0x4C && buffer[counter + 3] == 0x45 && buffer[counter + 4] == 0x30)
                                {
                                    if (this.m_lstStrayNTFSFiles == null)
                                        this.m_lstStrayNTFSFiles = new List<Int64>();

                                    if (!this.m_lstStrayNTFSFiles.Contains(startOffset + counter))
                                        this.m_lstStrayNTFSFiles.Add(startOffset + counter);
                                }
                        }
                    }

                    if (this._allProcessedDiskOffsets == null)
                        this._allProcessedDiskOffsets = new HashSet<Int64>();

                    if (!this._allProcessedDiskOffsets.Contains(startOffset))
                        this._allProcessedDiskOffsets.Add(startOffset);
                    else
                    {
                        break;
                    }

                    isSuccessful = this.IsDirectoryClusterFound(ref buffer);
                    if (isSuccessful)
                    {
                        isSuccessful = this.ReadAllEntriesFormattedScan(ref buffer, -1, 0x02, true, false, false);  // parent -1 places the entries under the orphan folder

                        if (isSuccessful)
                            isSuccessful = this.ProcessPendingFoldersFormattedScan(this._allPendingFolders, this._allPendingFolderClusters);
                        if (this._allPendingFolders != null) this._allPendingFolders.Clear();
                        if (this._allPendingFolderClusters != null)
                            this._allPendingFolderClusters.Clear();
                    }
                }
                // The step is one sector although a whole cluster is read, so clusters are
                // examined at every sector offset, not only on cluster boundaries.
                startOffset += this._currentPartitionInfo.BytesPerSectors;
                if (this.eUpdatePercent != null)
                {
                    percent = (Int32)(Convert.ToDouble(startOffset) * 100 / Convert.ToDouble(totalPartitionSpace));
                    if (percent >= 0 && percent <= 100)
                    {
                        this.eUpdatePercent(percent);
                    }
                }
            }

            return isSuccessful;
        }
        #endregion AIM2
    }
}
