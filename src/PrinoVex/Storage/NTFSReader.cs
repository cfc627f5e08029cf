using System;
using System.Management;
using log4net;
using log4net.Config;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;
using CDT.FileSystemReader;
using System.Runtime.CompilerServices;
using PrinoVex.Storage.IO;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using PrinoVex.WMI;
using System.Text;
using System.Security.Cryptography;

namespace PrinoVex.Storage
{
    /// <summary>
    /// One instance serves one partition: the partition info, tree collections and counters below
    /// belong to the instance, while AllCSVReportDirectoryPath and RawDataReader's sweep flag are
    /// static and shared with every other reader in the process.
    /// </summary>
    public class NTFSReader : IFileSystemReader
    {
        #region : Instance Variables :
        /// <summary>
        /// Owning reader. It receives the MFT-walk and pending-pass progress through
        /// RaisePercentageEvent, and GetFolderObjects forwards each file of a folder to it.
        /// </summary>
        private StorageReader _storageReaderInstance = null;

        /// <summary>
        /// Geometry, label, offsets and IDs of the partition being scanned. Every path string and
        /// FolderID built in this class reads from it, and GetPartitionInformation replaces it.
        /// </summary>
        private PartitionInfo _currentPartitionInfo = null;

        /// <summary>
        /// Source of all raw reads. Each Read call here passes an absolute disk byte offset and a
        /// length and gets the bytes back through an out buffer together with a success flag.
        /// </summary>
        private PrinoVex.IO.SysStorageReader _sysStorageReaderInstance = null;

        /// <summary>
        /// Eight report writers filled by CreateCSVReports. Slot 0 takes failed items, slot 1
        /// accepted files, slot 2 folders and slot 7 orphans. A slot stays null when its report is
        /// switched off, and each AddRow call here is guarded by the matching configuration flag.
        /// </summary>
        private PrinoVex.Storage.IO.CSVWriter[] _csvWriter = new PrinoVex.Storage.IO.CSVWriter[8];

        /// <summary>
        /// Node numbers of every file already accepted into the tree. RaiseFileFoundEvent and
        /// AddFile move a new file to a fresh number from _mftNodeNumber while its number is in
        /// this set, so one number belongs to one file.
        /// </summary>
        private HashSet<long> _allFiles = null;

        public List<int> f_objRecordNo = new List<int>();
        #region VHD
        /// <summary>
        /// Absolute disk offsets of the data runs met in non-resident data attributes while records
        /// are parsed. ReadAttributeData fills it, and ProcessedRawFileOffsets passes it by
        /// reference to RawDataReader.GenerateFileFromRawData. Reset does not clear it.
        /// </summary>
        private HashSet<long> m_VHDInternalData = null;
        #endregion
        //Stores all Folders
        //Folder-Node Number(C.F.S) and the Folder (C.F.S)
        private Dictionary<long, Dictionary<long, object>> _allFolders = null;

        //Stores all duplicate Files
         
        private Dictionary<long,SysFile> _allDuplicateFiles = null;

        //Stores all duplicate Folders
         
        private Dictionary<long, SysFolder> _allDuplicateFolders = null;

        //Store home all pending Folders
        //Used to maintain, to be processed folders (Folders whose parent in not found)
         
        private Dictionary<long, SysFolder> _allPendingFolders = null;

        //Store home all pending Files
        //Used to maintain, to be processed Files (Files whose parent in not found)
         
        private Dictionary<long, SysFile> _allPendingFiles = null;

        //Store all Raw Files
        //Used to process Raw Files
         
        private Dictionary<long, KeyValuePair<int, SysFile>> _RawFiles = null;

        /// <summary>
        /// Absolute disk offset of each 1024-byte slot that matched a file-type signature during
        /// the first sweep, mapped to the signature index from FileTypeSignatures.IsRawDataFound.
        /// The raw-file workers divide this map between them, and Reset empties it.
        /// </summary>
        private Dictionary<long, int> m_longRawFileOffset = null;

        #region VHD
        /// <summary>
        /// Inclusive byte ranges added by RegisterVHDRegion and tested by IsSectorBelongingToVHD.
        /// FormattedScan sets it back to null when it finishes.
        /// </summary>
        private List<KeyValuePair<long, long>> OffsetsToIgnore_VHD = null;
        #endregion

        /// <summary>
        /// Paths already placed, from folders and files alike. AddFolder and AddFile reject an
        /// entry whose computed path equals one of these, so two records that resolve to the same
        /// path give one tree entry. The check scans the whole list each time.
        /// </summary>
        private List<string> RegisteredPath = null;

        /// <summary>
        /// Record 5 is the root directory in NTFS. The synthetic root folder takes this node number
        /// and also uses it as its own parent, and ReadPath stops climbing when it reaches it.
        /// </summary>
        public const long RootFolderNodeNumberInNTFS = 5;

        /// <summary>
        /// Node number of the "Raw Files" folder. Every per-extension folder made during raw
        /// recovery takes it as parent.
        /// </summary>
        public const long LostPartitionNodeNumberInNTFS = -2;
        //used to find actual volume size 
        #region AdvanceScan_Declaration
        private long _currentBytesRead = 0;

        /// <summary>
        /// Next synthetic node number handed out when a folder or file number is already taken. It
        /// starts at 0xFFFFFFFF (4294967295), above any positive record number read from the signed
        /// 32-bit field at record offset 44, so reassigned numbers cannot meet real ones. Reset
        /// restores the start value.
        /// </summary>
        private long _mftNodeNumber = 0xFFFFffff;

        //Used to assign node numbers for NodeBuilding:
        private int _count = 1;

         
        /// <summary>
        /// Counter appended to NoName when a file-name attribute has zero characters, giving
        /// NoName1, NoName2 and so on. Reset leaves it alone, so the numbering continues from one
        /// scan to the next.
        /// </summary>
        private int _noNameFileNameIter = 0;

        //Used to stop the scan
        private volatile bool _isStopScan = false;

        //Used to decide whether to Show System File or not
        public const bool IsSystemFileShown = false;

        //Used to check if RAW File Folder is created
        private bool m_boolIsRawFilesNodeCreated = false;

        /// <summary>
        /// Node numbers for files rebuilt from raw data. AssignParentFolderToFile hands them out
        /// from 1 upward; in the threaded path this happens under objectRawFileFolderLock. Reset
        /// leaves it alone.
        /// </summary>
        private long _nodeIterator = 1;

        #endregion       
        #region FinalScan_Declaration
        public const string NoName = "NoName";
        #endregion
        #region FinalScan_CSVReport_Declaration 
        public const string AllOrphanCSVReportHeader = "Name, MFT Record Number, Parent MFT Record Number";
        /// <summary>
        /// Static, so shared by every instance. GetDestinationReportPath appends the partition
        /// label to it each time it runs. CreateCSVReports builds its paths from
        /// FAT16Reader.AllCSVReportDirectoryPath instead of this field.
        /// </summary>
        public static string AllCSVReportDirectoryPath = "Reports\\";
        private string _orphansReportFileName = string.Empty;
        #endregion
        /// <summary>
        /// Serialises the raw-file workers while they create the Raw Files and extension folders
        /// and assign parents. Those steps share _allFolders, _allFiles, _nodeIterator,
        /// m_boolIsRawFilesNodeCreated and the report writers.
        /// </summary>
        private readonly object objectRawFileFolderLock = new object();
        private readonly object ObjectNodeIterator = new object();

        // Provide the ILog for the Class.
         
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(NTFSReader));

        private HashSet<long> _AllProcessedOffset = new HashSet<long>();

        /// <summary>
        /// Both arguments are ignored. The method returns whatever partition info the instance
        /// already holds, which may differ from what the boot sector passed in would describe.
        /// </summary>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            return _currentPartitionInfo;
        }
        #endregion
        #region : Public Properties : 
        public PartitionInfo CurrentPartitionInfo
        {
             
            get
            {
                return _currentPartitionInfo;
            }
        }

        /// <summary>
        /// Absolute disk offset of MFT record 0. GetNTFSPartitionLabel sets it from the boot sector
        /// and StartScan sets it directly. ReadMasterFileTable reads from it, so one of those must
        /// run before a normal scan.
        /// </summary>
        public long MFTStartOffset { get; private set; }

        public PrinoVex.IO.SysStorageReader CurrentSysStorageReaderInstance
        {
             
            get
            {
                return _sysStorageReaderInstance;
            }
        }
        // The partition (or today adapter) offset
         
        public long PartitionOffset
        {
             
            get
            {
                return _currentPartitionInfo.Offset;
            }
             
            set
            {
                bool boolIsBBA = false;
                if (_currentPartitionInfo == null)
                    _currentPartitionInfo = new PartitionInfo();
                else
                    _currentPartitionInfo.Offset = value;
            }
        }

        // This is the id that identifies THIS adapter (today, the partition)
         
        public string ReaderID
        {
             
            // ReaderId lives on the partition's ID. GetPartitionInformation stores the eight-digit
            // hex value from the boot sector there, and every FolderID built in this class copies
            // it.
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

        #region : Events :
        /// <summary>
        /// Raised only after AddFile has placed the file in _allFolders and _allFiles: from
        /// RaiseFileFoundEvent and from both branches of the pending-file pass.
        /// </summary>
        public event DelFileFound eFileFoundEvent;

        public event DelFolderFound eFolderFoundEvent;

        public event DelGetActualOffset eGetActualOffset;

        public event DelGetBuffer eGetBufferEvent;

        /// <summary>
        /// Used only by the sweep methods, with values from 0 to 50. The MFT walk and the pending
        /// passes report progress through the storage reader instead.
        /// </summary>
        public event UpdatePercent eUpdatePercent;
        #endregion

        #region : Public Methods :
        /// <summary>
        /// Loads log4net settings from the application configuration on every construction. A null
        /// storage reader or null partition info throws NotImplementedException; the system storage
        /// reader is stored without a check.
        /// </summary>
        public NTFSReader(StorageReader storageReaderInstance, PartitionInfo partitionInfo, PrinoVex.IO.SysStorageReader sysStorageReaderInstance)
        {
            XmlConfigurator.Configure();
            #region dd
            if (storageReaderInstance == null || partitionInfo == null)
                throw new System.NotImplementedException("Parameters null exception");
            #endregion
            _storageReaderInstance = storageReaderInstance;
            _currentPartitionInfo = partitionInfo;
            _sysStorageReaderInstance = sysStorageReaderInstance;
        }

        /// <summary>
        /// Runs Reset when the reader is collected, emptying its collections.
        /// </summary>
        ~NTFSReader()
        {
            Reset();
        }

        /// <summary>
        /// The scan parameters are not read. CreateCSVReports needs the partition label already
        /// known, Reset empties the previous tree, and the root and then the orphan folder must
        /// exist before any record is placed, because ReadPath falls back on _allFolders[-1]. The
        /// method returns the result of the pending-file pass; the results of the MFT read and the
        /// folder pass are overwritten.
        /// </summary>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {

            // Clears any stop request left over from an earlier scan so the loops below run.
            _isStopScan = false;
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForNTFS || ConfigurationSettings.IsReportGeneratedForOrphans)
            {
                CreateCSVReports();

            }
            bool boolScanResult = false;
            Reset();
            boolScanResult = CreateRootFolder();
            if (boolScanResult)
            {
                boolScanResult = CreateOrphanFolder();
                if (boolScanResult)
                {
                    // Entries whose parent is known are added as they are read; the rest go to the
                    // pending dictionaries handled by the next two calls. Folders are placed
                    // before files so that each file's folder can already be in _allFolders.
                    boolScanResult = ReadMasterFileTable();
                    boolScanResult = ProcessPendingMFTFolderEntries(null);
                    boolScanResult = ProcessPendingMFTFileEntries(null);
                }
            }
            return boolScanResult;
        }

        /// <summary>
        /// The root gets node 5 and is its own parent. RaiseFolderFoundEvent accepts it because its
        /// number is the root number; AddFolder renames it "Partition (NTFS)", and ReadPath
        /// replaces the path set here. The method returns true in every case.
        /// </summary>
        private bool CreateRootFolder()
        {
            bool boolScanResult = true;
            SysFolder rootFolder = new SysFolder();
            rootFolder.Name = "Partition";
            rootFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + rootFolder.Name + "(NTFS)";
            rootFolder.FolderType = SysFolderType.eDISK;
            FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RootFolderNodeNumberInNTFS.ToString());
            rootFolder.FolderID = folderID;
            folderID.FolderNodeNumber = RootFolderNodeNumberInNTFS;
            rootFolder.ParentFolderID = RootFolderNodeNumberInNTFS;
            RaiseFolderFoundEvent(rootFolder);
            return boolScanResult;

        }

        /// <summary>
        /// Node -1 under the root. The pending passes re-parent to it any folder or file whose
        /// parent never appears, and ReadPath reads _allFolders[-1][-1] as its starting fallback.
        /// It must therefore exist before any entry with a parent other than the root is added.
        /// </summary>
        private bool CreateOrphanFolder()
        {
            bool boolResult = true;
            SysFolder folder = new SysFolder();
            folder.Name = "Orphan-Folder";
            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + folder.Name;
            folder.FolderType = SysFolderType.eDISK;
            FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-1).ToString());
            folderID.FolderNodeNumber = -1;
            folder.FolderID = folderID;
            folder.ParentFolderID = RootFolderNodeNumberInNTFS;
            RaiseFolderFoundEvent(folder);
            return boolResult;
        }

        /// <summary>
        /// Node -2 under the root, marked deleted. m_boolIsRawFilesNodeCreated is set whatever
        /// RaiseFolderFoundEvent did with the folder, so callers create it once per instance; Reset
        /// does not clear the flag.
        /// </summary>
        private bool CreateRawFilesDirectory()
        {
            bool boolResult = true;
            SysFolder folder = new SysFolder();
            folder.Deleted = true;
            folder.Name = "Raw Files";
            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + folder.Name;
            folder.FolderType = SysFolderType.eDISK;
            FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-2).ToString());
            folderID.FolderNodeNumber = LostPartitionNodeNumberInNTFS;
            folder.FolderID = folderID;
            folder.ParentFolderID = RootFolderNodeNumberInNTFS;
            RaiseFolderFoundEvent(folder);
            m_boolIsRawFilesNodeCreated = true;
            return boolResult;
        }

        /// <summary>
        /// The folder name is the text after the last dot, upper-cased: "photo.jpg" gives "JPG". A
        /// name with no dot makes LastIndexOf return -1, so the whole name is upper-cased. The node
        /// number is RawDataReader.InverseID of the type id, which AssignParentFolderToFile also
        /// uses as the parent, linking the two. An exception is logged and reported as false, and
        /// callers then skip the file.
        /// </summary>
        private bool CreateExtensionFolder(int f_intFileTypeID,string p_strFileName)
        {
            bool boolReturn = false;
            try
            {
                SysFolder folder = new SysFolder();
                folder.Deleted = true;
                folder.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + folder.Name;
                folder.FolderType = SysFolderType.eDISK;
                FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(f_intFileTypeID).ToString());
                folderID.FolderNodeNumber = RawDataReader.InverseID(f_intFileTypeID);
                folder.FolderID = folderID;
                folder.ParentFolderID = NTFSReader.LostPartitionNodeNumberInNTFS;
                RaiseFolderFoundEvent(folder);
                boolReturn = true;
            }
            catch (System.Exception ex)
            {
                LoggerInstance.Error(ex);
            }
            return boolReturn;
        }

        /// <summary>
        /// Gives the file a new FileID numbered from _nodeIterator whose parent is the extension
        /// folder InverseID(type id). The file is raised only if its system attribute bit is clear,
        /// and RaiseFileFoundEvent may still move it to a synthetic number if that number is taken.
        /// </summary>
        private void AssignParentFolderToFile(int p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            long Id = -1;

            Id = RawDataReader.InverseID(p_intFileTypeID);

            f_objFileFromRaw.Deleted = true;

            f_objFileFromRaw.FileID = new FileID();
            f_objFileFromRaw.FileID.FileNodeNumber = this._nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(this.ReaderID, this._currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), Id.ToString());
            this._nodeIterator++;

            if (this.IsMFTEntryShown(f_objFileFromRaw))
                this.RaiseFileFoundEvent(f_objFileFromRaw);
        }

        /// <summary>
        /// _allFolders maps each folder's node number to an inner dictionary that holds the folder
        /// itself under its own number, plus the files placed in it keyed by file node number.
        /// Subfolders are not listed under their parent, and _allFolders[n][n] fetches folder n.
        /// The method returns false for a null folder or for a path that is already registered;
        /// AddFolder takes the dictionary by reference so it can create it when null.
        /// </summary>
        private bool AddFolder(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            //Folder-Node Number(C.F.S) and the Folder (C.F.S)
            bool operationStatus = false;

            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();

                // The root is renamed each time it is added, replacing the "Partition" name set by
                // CreateRootFolder.
                if (folder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                    folder.Name = "Partition (NTFS)";

                // ReadPath sets FolderPath and PathSequence from the parents already in
                // _allFolders, so the parent has to be added before the child for the path to be
                // complete. The duplicate-path check below compares this computed path.
                ReadPath(folder);
                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (string strPath in RegisteredPath)
                    {
                        if (string.Equals(strPath, folder.FolderPath))
                            return false;
                    }
                }

                // Moves the folder to a fresh synthetic number when its number is taken; a second
                // folder numbered 40 becomes 4294967295 if that is the next free value. The
                // FolderID is changed in place, so the caller and the events see the new number.
                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    folder.FolderID.FolderNodeNumber = _mftNodeNumber++;
                }

                if (!allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                // Self entry: the folder is stored in its own inner dictionary under its own
                // number. ReadPath and GetFolderObjects rely on it.
                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                if (this.RegisteredPath == null)
                    this.RegisteredPath = new List<string>();

                // Registering the path after adding makes a later entry with the same path fail
                // the check above.
                if (this.RegisteredPath != null)this.RegisteredPath.Add(folder.FolderPath);
  
                operationStatus = true;
            }

            return operationStatus;
        }

        /// <summary>
        /// Counterpart of AddFolder for files. The file goes into its parent's inner dictionary
        /// under its file node number and into _allFiles. The path check compares file.FolderPath,
        /// which ReadPath sets to the full path ending in the file name. An exception, such as an
        /// Add on a key already present or a missing orphan folder inside ReadPath, is logged and
        /// gives false.
        /// </summary>
        private bool AddFile(SysFile file, ref HashSet<long> allFiles)
        {
            bool operationStatus = false;
            try
            {
                if (file != null)
                {
                    if (allFiles == null)
                        allFiles = new HashSet<long>();

                    // ReadPath appends the full path to FilePath, so the list has to exist first.
                    if (file.FilePath == null)
                        file.FilePath = new List<string>();

                    ReadPath(file);
                    if (RegisteredPath != null && RegisteredPath.Count > 0)
                    {
                        foreach (string strPath in RegisteredPath)
                        {
                            if (string.Equals(strPath, file.FolderPath))
                                return false;
                        }
                    }

                    // Same renumbering as for folders, against the set of file numbers only.
                    while (allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        file.FileID.FileNodeNumber = _mftNodeNumber++;
                    }

                    // A parent number missing from _allFolders gets an empty inner dictionary
                    // here, without the folder's self entry.
                    if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                        _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                    if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                        _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();

                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);

                    // Adds to the field. It is the same set as allFiles because each caller in
                    // this class passes ref _allFiles.
                    _allFiles.Add(file.FileID.FileNodeNumber);
                    if (this.RegisteredPath == null)
                        this.RegisteredPath = new List<string>();

                    if (this.RegisteredPath != null)this.RegisteredPath.Add(file.FolderPath);

                    operationStatus = true;
                }
            }
            catch (System.Exception ex)
            {
                LoggerInstance.Error("\nMessage :" + ex.Message + " Inner Exception: " + ex.InnerException + "\n");
                operationStatus = false;
                return operationStatus;
            }
            return operationStatus;
        }

        /// <summary>
        /// Reads record 0 at MFTStartOffset and parses it as $MFT, then uses its data size as the
        /// number of record bytes to walk. Each data run of $MFT is read whole and cut into
        /// 1024-byte records, each parsed by GetMFTFile and raised by RaiseMFTEntry. Progress goes
        /// to the storage reader in the 0 to 50 range. The method returns true as soon as the
        /// walked bytes reach the $MFT size, or otherwise the status of the last step.
        /// </summary>
        private bool ReadMasterFileTable()
        {
            bool status = false;
            byte[] dataBuffer = null;
            status = _sysStorageReaderInstance.Read(out dataBuffer, MFTStartOffset, 1024);
            _currentBytesRead += dataBuffer.Length;
            _storageReaderInstance.RaisePercentageEvent(0);
            if (status)
            {
                object mftNode = null;
                status = GetMFTFile(MFTStartOffset, 0, ref dataBuffer, out mftNode, MFTStartOffset);
                if (status)
                {
                    SysFile fileMFT = mftNode as SysFile;
                    if (IsMFTEntryShown(mftNode))
                        RaiseFileFoundEvent(mftNode as SysFile);

                    // Number of record bytes to walk: with an ActualSize of 262144 the walk stops
                    // after 256 records of 1024 bytes.
                    long totalVolumeSize = (mftNode as SysFile).ActualSize;//FileSizeofMFT
                    int currentBytes = 1024;
                    long currentVolumeSize = 0;

                    // A resident $MFT has no runs, so nothing beyond record 0 is read in that
                    // case.
                    if (!fileMFT.IsDataResident)
                    {
                        // VMReaderStream holds the run list for non-resident data, where
                        // ReadAttributeData stores a List<DataRunAttribute>, and an int offset for
                        // resident data; hence the residency check above.
                        List<DataRunAttribute> dataRuns = fileMFT.VMReaderStream as List<DataRunAttribute>;
                        currentBytes = 1024;
                        long vcnOffset = 0;
                        currentVolumeSize = 1024;
                        int percent = 0;
                        long recordOffset = 1024;

                        foreach (DataRunAttribute dataRun in dataRuns)
                        {
                            if (_isStopScan)
                                break;
                            vcnOffset = dataRun.VCNOffset;
                            // Each run is read in one call of ClusterLength bytes. DoDataRunSlices
                            // has already trimmed the runs to the data size and split them into
                            // chunks, and the length is cast to int for the read.
                            status = _sysStorageReaderInstance.Read(out dataBuffer, vcnOffset, (int)dataRun.ClusterLength);
                            // Record 0 sits at the start of the run that begins at MFTStartOffset
                            // and was parsed above, so that run's record offsets start 1024 bytes
                            // in, matching currentBytes starting at 1024.
                            if (vcnOffset == MFTStartOffset)
                                recordOffset = vcnOffset + 1024;
                            else
                                recordOffset = vcnOffset;
                            if (status && dataBuffer != null && dataBuffer.Length != 0)
                            {
                                while (currentBytes < dataBuffer.Length)
                                {
                                    if (_isStopScan)
                                        break;
                                    if (currentVolumeSize >= totalVolumeSize)
                                        return true;

                                    // Example: 65536 of 262144 bytes walked gives 25 percent,
                                    // reported as 12, because the MFT walk fills the first half of
                                    // the progress range and the pending passes the second half.
                                    percent = (int)((currentVolumeSize * 100) / totalVolumeSize);
                                    if (percent > 0 && percent <= 100)
                                        _storageReaderInstance.RaisePercentageEvent(percent/2);
                                    
                                    // recordOffset is this record's disk position and vcnOffset
                                    // the buffer's start. A record with several distinct parents
                                    // comes back as an ArrayList of clones, one per parent, and
                                    // each clone is raised on its own.
                                    status = GetMFTFile(recordOffset, currentBytes, ref dataBuffer, out mftNode, vcnOffset);
                                    if (mftNode is ArrayList)
                                    {
                                        foreach (object subMFTNode in (mftNode as ArrayList))
                                        {
                                            if (_isStopScan)
                                                break;
                                            RaiseMFTEntry(status, subMFTNode);
                                        }
                                    }
                                    else
                                        RaiseMFTEntry(status, mftNode);

                                    currentBytes += 1024;
                                    currentVolumeSize += 1024;
                                    recordOffset += 1024;
                                }
                                // Later runs are walked from their first byte, so only the first
                                // buffer skips a record.
                                currentBytes = 0;
                            }
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Sweeps the whole partition for record-shaped slots instead of following the MFT, then
        /// rebuilds raw files, then runs the pending passes. The scan parameters are not read. The
        /// method returns the result of the pending-file pass.
        /// </summary>
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            _isStopScan = false;
            // CreateCSVReports checks the report flags itself, so this unconditional call creates
            // writers only for the reports that are switched on.
            CreateCSVReports();
            bool boolScanResult = false;
            Reset();
            boolScanResult = CreateRootFolder();
            if (boolScanResult)
            {
                boolScanResult = CreateOrphanFolder();
                if (boolScanResult)
                {
                    //Advance Scan
                    boolScanResult = ReadFormattedData();
                    // Raw files are rebuilt after the sweep has collected every signature offset
                    // and before the pending passes.
                    boolScanResult =ProcessRawFilesUsingThreads();
                    boolScanResult = ProcessPendingMFTFolderEntries(null);
                    boolScanResult = ProcessPendingMFTFileEntries(null);
                    #region VHD
                    OffsetsToIgnore_VHD = null;
                    #endregion
                }
                // Static and shared by all instances. Once it is true, ReadFormattedData skips
                // signature matching for slots that are not records, so m_longRawFileOffset is not
                // filled again while the flag stays set. It is set even when CreateOrphanFolder
                // returns false.
                RawDataReader.m_IsFirstSweepThroughVolumeComplete = true;
            }
            return boolScanResult;
        }

        /// <summary>
        /// Splits m_longRawFileOffset the same way as ProcessRawFilesUsingThreads, but hands each
        /// chunk to a thread-pool task through Task.Run.
        /// </summary>
        private bool ProcessRawFilesUsingTasks()
        {
            bool boolReturn = false;
            try
            {
                if (m_longRawFileOffset != null && m_longRawFileOffset.Count > 0)
                {
                    List<Task> Tasks = new List<Task>();

                    LoggerInstance.Error("\nNumber of Raw Files to be Processed is :" + m_longRawFileOffset.Count.ToString() + "\n");

                    Dictionary<long, int> f_dictionaryRawFilesThreading;

                    f_dictionaryRawFilesThreading = null;

                    int f_intMediumOfRawFileOffsets = 0;

                    int f_intRawFileHaveToSkip = 0;

                    int f_intNumberOfThreadsCreated = 0;

                    if (m_longRawFileOffset.Count <= 3)
                        f_intNumberOfThreadsCreated = 2;
                    else
                        f_intNumberOfThreadsCreated = 4;

                    f_intMediumOfRawFileOffsets = m_longRawFileOffset.Count / f_intNumberOfThreadsCreated;

                    for (int f_intCurrentIndex = 0; f_intCurrentIndex < f_intNumberOfThreadsCreated; f_intCurrentIndex++)
                    {
                        LoggerInstance.Error("\nf_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\tf_intMediumOfRawFileOffsets: " + f_intMediumOfRawFileOffsets + "\n");
                        f_dictionaryRawFilesThreading = m_longRawFileOffset.Skip(f_intRawFileHaveToSkip).Take(f_intMediumOfRawFileOffsets).ToDictionary(RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Key, RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Value);
                        var uniqueDataRuns = Task.Run(() => ProcessedRawFileOffsets(f_dictionaryRawFilesThreading));
                        Tasks.Add(uniqueDataRuns);

                        f_intRawFileHaveToSkip += f_intMediumOfRawFileOffsets;
                        if (f_intCurrentIndex == f_intNumberOfThreadsCreated - 2)
                        {
                            f_intMediumOfRawFileOffsets = m_longRawFileOffset.Count - f_intRawFileHaveToSkip;
                            LoggerInstance.Error("\nBefore Last Iteration:\tf_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\tf_intMediumRawFileOffset: " + f_intMediumOfRawFileOffsets + "\tTotal Files: " + m_longRawFileOffset.Count + "\n");
                        }
                    }
                    Task.WhenAll(Tasks.ToArray());
                    boolReturn = true;
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.InnerException);
                LoggerInstance.Error(ex.Message);
                boolReturn = true;
                return boolReturn;
            }
            return boolReturn;

        }

        /// <summary>
        /// Splits the signature offsets into two or four contiguous chunks and runs
        /// ProcessedRawFileOffsets on each in its own thread, then joins them all. It returns false
        /// when there are no offsets and true otherwise, including after a logged exception.
        /// </summary>
        private bool ProcessRawFilesUsingThreads()
        {
            bool boolReturn = false;
            try
            {
                if (m_longRawFileOffset != null && m_longRawFileOffset.Count > 0)
                {
                    List<Thread> Tasks = new List<Thread>();

                    LoggerInstance.Error("\nNumber of Raw Files to be Processed is :" + m_longRawFileOffset.Count.ToString() + "\n");

                    Dictionary<long, int> f_dictionaryRawFilesThreading;

                    f_dictionaryRawFilesThreading = null;

                    int f_intMediumOfRawFileOffsets = 0;

                    int f_intRawFileHaveToSkip = 0;

                    int f_intNumberOfThreadsCreated = 0;

                    // Two threads for up to three offsets, four otherwise.
                    if (m_longRawFileOffset.Count <= 3)
                        f_intNumberOfThreadsCreated = 2;
                    else
                        f_intNumberOfThreadsCreated = 4;

                    // Base chunk size by integer division. With 10 offsets and 4 threads the base
                    // is 2; the chunks are 2, 2 and 2, and the last takes the remaining 10 - 6 =
                    // 4. With 3 offsets and 2 threads the chunks are 1 and 2. With 1 offset the
                    // base is 0, the first chunk is empty and the last holds the offset.
                    f_intMediumOfRawFileOffsets = m_longRawFileOffset.Count / f_intNumberOfThreadsCreated;

                    for (int f_intCurrentIndex = 0; f_intCurrentIndex < f_intNumberOfThreadsCreated; f_intCurrentIndex++)
                    {
                        LoggerInstance.Error("\nf_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\tf_intMediumOfRawFileOffsets: " + f_intMediumOfRawFileOffsets + "\n");
                        f_dictionaryRawFilesThreading = m_longRawFileOffset.Skip(f_intRawFileHaveToSkip).Take(f_intMediumOfRawFileOffsets).ToDictionary(RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Key, RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Value);
                        // Copied into a variable declared inside the loop so each lambda captures
                        // its own chunk. A lambda capturing f_dictionaryRawFilesThreading, which
                        // is declared outside the loop, could see a later iteration's chunk when
                        // its thread starts.
                        Dictionary<long, int> f_dictionaryCurrentChunk = f_dictionaryRawFilesThreading;
                        Thread t1 = new Thread(() => ProcessedRawFileOffsets(f_dictionaryCurrentChunk));

                        t1.Start();
                        Tasks.Add(t1);

                        f_intRawFileHaveToSkip += f_intMediumOfRawFileOffsets;
                        // At the second-to-last iteration the size of the final chunk becomes
                        // everything not yet taken, so the remainder of the integer division goes
                        // to the last thread.
                        if (f_intCurrentIndex == f_intNumberOfThreadsCreated - 2)
                        {
                            f_intMediumOfRawFileOffsets = m_longRawFileOffset.Count - f_intRawFileHaveToSkip;
                            LoggerInstance.Error("\nBefore Last Iteration:\tf_intRawFileHaveToSkip: " + f_intRawFileHaveToSkip + "\tf_intMediumRawFileOffset: " + f_intMediumOfRawFileOffsets + "\tTotal Files: " + m_longRawFileOffset.Count + "\n");
                        }
                    }
                    // Waiting for every worker lets the pending passes that follow see the
                    // complete raw-file tree.
                    foreach (var thread in Tasks)
                    {
                        thread.Join();
                    }
                    boolReturn = true;
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.InnerException);
                LoggerInstance.Error(ex.Message);
                boolReturn = true;
                return boolReturn;
            }
            return boolReturn;

        }

        /// <summary>
        /// Worker body for one chunk of signature offsets. Rebuilding a file from raw data runs
        /// outside the lock so workers overlap there. Creating the Raw Files folder, creating the
        /// extension folder and raising the file run under objectRawFileFolderLock because they
        /// change the shared tree. Any exception ends this worker's chunk and is logged.
        /// </summary>
        private void ProcessedRawFileOffsets(Dictionary<long, int> p_longRawFileOffsetAndFileTypeID)
        {
            SysFile f_objFileFromRaw = null;
            bool f_boolCouldFindFile = false;
            int f_intFileTypeID = 0;
            try
            {
                Dictionary<long, int>.KeyCollection keyColl = p_longRawFileOffsetAndFileTypeID.Keys;
                foreach (long long_RawFileStartOffset in keyColl)
                {
                    if (_isStopScan)
                        return;
                    if (p_longRawFileOffsetAndFileTypeID.ContainsKey(long_RawFileStartOffset))
                    {
                        try
                        {
                            // The signature index for this offset. GenerateFileFromRawData takes
                            // it by ref and may change it, and the folder steps below use the
                            // changed value.
                            p_longRawFileOffsetAndFileTypeID.TryGetValue(long_RawFileStartOffset, out f_intFileTypeID);
                        }
                        catch (Exception ex)
                        {
                            LoggerInstance.Error(ex.StackTrace);
                            LoggerInstance.Error(ex.Message);
                        }
                    }

                    // Reads the data at the offset with the partition's cluster size and produces
                    // a SysFile when one can be built. The VHD run-offset set is shared by
                    // reference with every worker.
                    f_boolCouldFindFile = RawDataReader.GenerateFileFromRawData(_sysStorageReaderInstance,CurrentPartitionInfo.BytesPerCluster,long_RawFileStartOffset, out f_objFileFromRaw, ref f_intFileTypeID,ref m_VHDInternalData);
                    if (f_boolCouldFindFile)
                    {
                        lock (objectRawFileFolderLock)
                        {
                            // Check and create under the same lock, so only one worker creates the
                            // Raw Files folder.
                            if (!m_boolIsRawFilesNodeCreated)
                                this.CreateRawFilesDirectory();

                            if (m_boolIsRawFilesNodeCreated)
                            {
                                // The first file of a type creates its extension folder and is
                                // attached only if that creation succeeded; later files of the
                                // type attach to the existing folder that RawDataReader finds in
                                // _allFolders.
                                if (!RawDataReader.CheckIfFolderForExtensionIsCreated(f_intFileTypeID, ref _allFolders))
                                {
                                    if (this.CreateExtensionFolder(f_intFileTypeID, f_objFileFromRaw.Name))
                                        this.AssignParentFolderToFile(f_intFileTypeID, f_objFileFromRaw);
                                }
                                else
                                    this.AssignParentFolderToFile(f_intFileTypeID, f_objFileFromRaw);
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
        /// Places the files held in _RawFiles under Raw Files and per-extension folders, then
        /// clears and drops _RawFiles. The Raw Files folder is created when a file with a type
        /// other than 3 arrives and the folder does not exist yet. Folders are made and parents
        /// assigned only while f_boolReturn is true, which inside the loop only
        /// CreateRawFilesDirectory sets. The method returns true unless an exception is logged.
        /// </summary>
        private bool ProcessRawFiles()
        {
            bool f_boolReturn = false;

            try
            {
                if (_RawFiles != null && _RawFiles.Count > 0)
                {
                    SysFile f_objRawFile = null;
                    int f_intFileTypeID = 3;//Default Value
                    foreach (KeyValuePair<int, SysFile> keyValuePair in _RawFiles.Values)
                    {
                        f_objRawFile = keyValuePair.Value;
                        f_intFileTypeID = keyValuePair.Key;
                        if (f_objRawFile != null && f_intFileTypeID != 3)
                            if (!m_boolIsRawFilesNodeCreated)
                                f_boolReturn = this.CreateRawFilesDirectory();

                        if (f_boolReturn)
                        {
                            if (!RawDataReader.CheckIfFolderForExtensionIsCreated(f_intFileTypeID, ref _allFolders))
                            {
                                if (CreateExtensionFolder(f_intFileTypeID, f_objRawFile.Name))
                                    AssignParentFolderToFile(f_intFileTypeID, f_objRawFile);
                            }
                            else
                                AssignParentFolderToFile(f_intFileTypeID, f_objRawFile);
                        }
                    }
                }
                if (_RawFiles != null)
                {
                    _RawFiles.Clear();
                    _RawFiles = null;
                }
                f_boolReturn = true;
            }
            catch (System.Exception exp)
            {
                LoggerInstance.Error(exp);
            }

            return f_boolReturn;
        }

        /// <summary>
        /// Splits the partition's TotalSpace among worker threads, each running
        /// ProcessedAdvanceScan over a byte range, and joins them. An exception is logged and gives
        /// false; the log line reads ex.InnerException.Message.
        /// </summary>
        private bool ReadFormattedDataUsingTasks()
        {
            bool boolIsReadingSuccessful = false;
            long startOffset = _currentPartitionInfo.Offset;
            long EndOffset = 0;
            int f_intWorkersRequired = 0;
            List<Thread> EvalThreads = new List<Thread>();
            
            // 53687091200 bytes is 50 GiB and 107374182400 is 100 GiB. A partition of up to 50 GiB
            // gets two workers, one of at least 100 GiB four, and anything in between one: 75 GiB
            // gets one worker, while 200 GiB gets four ranges of 50 GiB.
            if (_currentPartitionInfo.TotalSpace <= 53687091200)
                f_intWorkersRequired = 2;
            else if (_currentPartitionInfo.TotalSpace >= 107374182400)
                f_intWorkersRequired = 4;
            else 
                f_intWorkersRequired = 1;

            long f_longTaskChunkSize = _currentPartitionInfo.TotalSpace / f_intWorkersRequired;
            try
            {
                for (int intCurrentWorker = 0; intCurrentWorker < f_intWorkersRequired; intCurrentWorker++)
                {
                    if (f_intWorkersRequired != 1 && intCurrentWorker == f_intWorkersRequired - 1 && (f_intWorkersRequired * f_longTaskChunkSize != _currentPartitionInfo.TotalSpace))
                    {
                        EndOffset += _currentPartitionInfo.TotalSpace;
                        startOffset += intCurrentWorker * f_longTaskChunkSize;
                    }
                    else
                    {
                        EndOffset += f_longTaskChunkSize;
                        if (intCurrentWorker == 0)
                            startOffset = 0;
                        else
                            startOffset += f_longTaskChunkSize;
                    }
                    Thread advancedSacnThread = new Thread(() => ProcessedAdvanceScan(startOffset, EndOffset));
                    advancedSacnThread.Start();
                    EvalThreads.Add(advancedSacnThread);
                }

                foreach (Thread workerThread in EvalThreads)
                    workerThread.Join();

                boolIsReadingSuccessful = true;
            }
            catch (Exception ex)
            {
                boolIsReadingSuccessful = false;
                LoggerInstance.Error("\n" + ex.Message + "\n" + ex.InnerException.Message + "\nThe Exception Caught in ReadFormattedDataUsingTask()");
            }
            return boolIsReadingSuccessful;
        }

        /// <summary>
        /// Sweeps the given byte range in 32 MiB reads, parses every whole 1024-byte slot as a
        /// record and raises the ones that parse. It does no signature matching. Progress is the
        /// end of the last read over TotalSpace, halved: 16 GiB of 64 GiB gives 25, reported as 12.
        /// An exception ends the range and is logged.
        /// </summary>
        private void ProcessedAdvanceScan(long p_longStartOffset, long p_longEndOffset)
        {
            long f_longDataRunStartOffset = -1;
            int f_intDataRunLength = 0;
            bool f_boolStatus = false;
            int intCurrentMFTIndex = -1;
            try
            {
                while (p_longStartOffset < p_longEndOffset)
                {
                    if (_isStopScan)
                        break;
                    byte[] dataBuffer = null;
                    f_boolStatus = _sysStorageReaderInstance.Read(out dataBuffer, p_longStartOffset, 33554432);

                    f_longDataRunStartOffset = p_longStartOffset;
                    bool toAdvance = true;
                    int iteratorForMFTRecord = 0;
                    while (!(iteratorForMFTRecord + 1024 > dataBuffer.Length))
                    {
                        object f_objMFTNode = null;
                        if (_isStopScan)
                            break;
                        byte[] mftRecord = new byte[512];
                        f_boolStatus = GetMFTFile(f_longDataRunStartOffset, iteratorForMFTRecord, ref dataBuffer, out f_objMFTNode, p_longStartOffset);
                        intCurrentMFTIndex = 0;
                        if (f_objMFTNode != null)
                        {
                            if (f_objMFTNode is ArrayList)
                            {
                                foreach (object item in (f_objMFTNode as ArrayList))
                                {
                                    if (_isStopScan)
                                        break;
                                    RaiseMFTEntry(f_boolStatus, item);
                                }
                            }
                            else
                                RaiseMFTEntry(f_boolStatus, f_objMFTNode);
                        }

                        iteratorForMFTRecord += 1024;

                        f_longDataRunStartOffset += 1024;
                    }
                    p_longStartOffset += (long)dataBuffer.Length;
                    if (eUpdatePercent != null)
                    {
                        f_intDataRunLength = (int)((p_longStartOffset * 100d) / _currentPartitionInfo.TotalSpace);
                        f_intDataRunLength = f_intDataRunLength / 2;
                        if (f_intDataRunLength >= 0 && f_intDataRunLength <= 50)
                        {
                            eUpdatePercent(f_intDataRunLength);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error("\n" + ex.Message + "\n");
            }
        }

        /// <summary>
        /// Sweep used by FormattedScan. It reads the partition in 32 MiB blocks and tries every
        /// 1024-byte slot as a record. Slots that are not records are, on the first sweep only,
        /// tested against file-type signatures, and matching offsets are stored for the raw-file
        /// workers. The method returns the status of the last read or parse.
        /// </summary>
        private bool ReadFormattedData()
        {
            bool f_boolStatus = false;
            // The sweep starts at the partition's first byte and stops 512 bytes short of its end;
            // both bounds are absolute disk offsets.
            long f_longEndOffset = _currentPartitionInfo.Offset + _currentPartitionInfo.TotalSpace - 512;

            long f_longStartOffset = (long)_currentPartitionInfo.Offset;
            long f_longDataRunStartOffset = -1;
            int f_intPercent = 0;
            int f_intMFTIndex = -1;
            if (eUpdatePercent != null)
                eUpdatePercent(f_intPercent);
            while (f_longStartOffset < f_longEndOffset)
            {
                if (_isStopScan)
                    break;
                byte[] dataBuffer = null;
                f_boolStatus = _sysStorageReaderInstance.Read(out dataBuffer, f_longStartOffset, 33554432);

                f_longDataRunStartOffset = f_longStartOffset;
                if (f_boolStatus)
                {
                    int iteratorForMFTRecord = 0;
                    // Only whole slots are examined. A full 32 MiB buffer holds 32768 slots, and a
                    // shorter final buffer loses any trailing part under 1024 bytes.
                    while (!(iteratorForMFTRecord + 1024 > dataBuffer.Length))
                    {
                        object f_objMFTNode = null;
                        if (_isStopScan)
                            break;
                        byte[] mftRecord = new byte[512];
                        f_boolStatus = GetMFTFile(f_longDataRunStartOffset, iteratorForMFTRecord, ref dataBuffer, out f_objMFTNode, f_longStartOffset);
                        f_intMFTIndex = 0;
                        if (f_objMFTNode != null)
                        {
                            if (f_objMFTNode is ArrayList)
                            {
                                foreach (object item in (f_objMFTNode as ArrayList))
                                {
                                    if (_isStopScan)
                                        break;

                                    RaiseMFTEntry(f_boolStatus, item);
                                }
                            }
                            else
                                RaiseMFTEntry(f_boolStatus, f_objMFTNode);
                        }
                        else
                        {
                            // After the first formatted scan in the process the shared flag is
                            // set, and slots that are not records are simply stepped over.
                            if(RawDataReader.m_IsFirstSweepThroughVolumeComplete == true)
                            {
                                iteratorForMFTRecord += 1024;
                                f_longDataRunStartOffset += 1024;
                                continue;
                            }

                            try
                            {
                                byte[] data = new byte[1024];
                                // The slot is copied out so the signature test sees exactly the
                                // 1024 bytes starting at the slot; the test returns the matching
                                // signature index through its out argument.
                                Array.Copy(dataBuffer, iteratorForMFTRecord, data, 0, 1024);

                                if (FileTypeSignatures.IsRawDataFound(ref data, out f_intMFTIndex))
                                {
                                    // The key is the slot's absolute disk offset, and
                                    // RawDataReader.CheckDuplication filters it first. Add throws
                                    // if the offset is already a key; the catch below logs it and
                                    // moves on to the next slot.
                                    if (RawDataReader.CheckDuplication(f_longStartOffset + iteratorForMFTRecord))
                                    {
                                        if (m_longRawFileOffset == null)
                                        {
                                            m_longRawFileOffset = new Dictionary<long, int>();
                                        }
                                        m_longRawFileOffset.Add(f_longStartOffset + iteratorForMFTRecord, f_intMFTIndex);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInstance.Error(ex.StackTrace);
                                LoggerInstance.Error(ex.Message);
                                LoggerInstance.Error(ex.InnerException);
                                iteratorForMFTRecord += 1024;
                                f_longDataRunStartOffset += 1024;
                                continue;
                            }
                            iteratorForMFTRecord += 1024;
                            f_longDataRunStartOffset += 1024;
                            continue;
                        }

                        iteratorForMFTRecord += 1024;

                        f_longDataRunStartOffset += 1024;
                    }
                }
                else
                {
                    // A failed read ends the sweep, and the method returns false from that read.
                    break;
                }
                f_longStartOffset += dataBuffer.Length;
                if (eUpdatePercent != null)
                {
                    // The ratio uses absolute disk offsets. A 1 GiB partition starting at 1 GiB
                    // reports 25 after its first 32 MiB block (1.03 GiB of 2 GiB is 51, halved)
                    // and climbs to 50 near the end.
                    f_intPercent = (int)((f_longStartOffset * 100d) / f_longEndOffset);
                    f_intPercent = f_intPercent / 2;
                    if (f_intPercent >= 0 && f_intPercent <= 50)
                    {
                        eUpdatePercent(f_intPercent);
                    }

                }

            }

            return f_boolStatus;
        }

        /// <summary>
        /// Reads a sector count from the boot record and multiplies it by 512: a value of 2048 at
        /// 0x20 for NTFS gives 1048576 bytes. Ext4 reads 8 bytes at 0x28, NTFS and exFAT read 4
        /// bytes at 0x20. Any other type, or a null buffer, gives 0.
        /// </summary>
        private long ObtainTotalSizeFromRecord(ref byte[] p_byteDataBuffer, FileSystemType p_objSystemType)
        {
            long clusters = 0;
            int currentIndex = 0;
            if (p_byteDataBuffer != null)
            {
                if (p_objSystemType == FileSystemType.eEXT4)
                {
                    //in Ext4, the size is present at offset 0x28
                    currentIndex = 40;
                    clusters = BitConverter.ToInt64(p_byteDataBuffer, currentIndex);
                }
                else if (p_objSystemType == FileSystemType.eNTFS)
                {
                    //in NTFS, the size is present at offset 0x20
                    currentIndex = 32;
                    clusters = BitConverter.ToInt32(p_byteDataBuffer, currentIndex);
                }
                else if (p_objSystemType == FileSystemType.eExFAT)
                {
                    //in EXFAT, the size is present at offset 0x20
                    currentIndex = 32;
                    clusters = BitConverter.ToInt32(p_byteDataBuffer, currentIndex);
                }
                clusters = clusters * 512;
            }
            return clusters;
        }

        /// <summary>
        /// Walks the four partition-table entries of a master boot record sector and records the
        /// start and end byte offsets of each entry whose type byte is 0x07, provided the sector
        /// ends with 0x55, 0xAA. The bounds go into PartitionBounds, which is created when null.
        /// The method returns true if any entry was recorded.
        /// </summary>
        private bool CheckForBootSectors(ref byte[] p_byteBootSector, long p_longStartOffset, out long p_longEndOffset, ref Dictionary<long, long> PartitionBounds)
        {
            bool boolFlag = false;

            int index = 0;
            p_longEndOffset = 0;
            long p_longAbsoluteStartOffset = 0;
            // The partition table starts at byte 446 of a master boot record and each entry is 16
            // bytes, with its type byte at entry offset 4. Starting at 450 and stepping by 16
            // visits 450, 466, 482 and 498, and the walk stops at 514.
            index += 450;
            p_longAbsoluteStartOffset = p_longStartOffset;
            while (index < 512)
            {
                // A zero type byte ends the walk, so entries after an empty one are not examined.
                if (p_byteBootSector[index] == 0x00)
                {
                    break;
                }
                if (p_byteBootSector[index] == 0x07)
                {
                    if ((p_byteBootSector[511] == 0xAA) && (p_byteBootSector[510] == 0x55))
                    {
                        int f_intIndex = index;
                        f_intIndex += 4;//+0X04->StartSector
                        // Start sector at entry offset 8 and sector count at offset 12, both
                        // 32-bit little-endian, each multiplied by 512. Start sector 2048 with
                        // 204800 sectors and a zero base gives bounds 1048576 to 105906176.
                        long f_intSectors = BitConverter.ToInt32(p_byteBootSector, f_intIndex);
                        p_longStartOffset += f_intSectors * 512;
                        f_intIndex += 4;//+0x08->SectorsCount
                        long f_intTotalSector = BitConverter.ToInt32(p_byteBootSector, f_intIndex);
                        p_longEndOffset = p_longStartOffset + f_intTotalSector * 512;
                        if(PartitionBounds == null)
                            PartitionBounds = new Dictionary<long, long>();
                        // The range is added unless its start is already a key and its end is
                        // already a value somewhere in the map.
                        if (!PartitionBounds.ContainsKey(p_longStartOffset) || !PartitionBounds.ContainsValue(p_longEndOffset))
                            PartitionBounds.Add(p_longStartOffset, p_longEndOffset);

                        boolFlag = true;
                        // Start and end are zeroed after each match, so a later entry is measured
                        // from zero rather than from the caller's base, and the out end offset
                        // comes back as zero.
                        p_longStartOffset = 0;
                        p_longEndOffset = 0;
                    }
                }
                index += 16;
            }
            return boolFlag;
        }

        /// <summary>
        /// Compares fixed bytes at offsets 3 to 6 and the 0x55, 0xAA pair at 510 and 511. The
        /// buffer must hold at least 512 bytes or indexing throws.
        /// </summary>
        private bool IsNTFSSignatureFound(ref byte[] dataBuffer)
        {
            bool boolIsNTFSSignatureFound = false;

            if (dataBuffer[3] == 0x4e && dataBuffer[4] == 0x54 && dataBuffer[5] == 0x46 && dataBuffer[6] == 0x53 && dataBuffer[510] == 0x55 && dataBuffer[511] == 0xAA)
                boolIsNTFSSignatureFound = true;
            return boolIsNTFSSignatureFound;
        }

        /// <summary>
        /// Compares five fixed bytes at offsets 3 to 7 and no boot signature; the buffer needs at
        /// least 8 bytes.
        /// </summary>
        private bool IsexFATSignatureFound(ref byte[] dataBuffer)
        {
            bool boolIsExFatSignatureFound = false;

            if (dataBuffer[3] == 0x45 && dataBuffer[4] == 0x58 && dataBuffer[5] == 0x46 && dataBuffer[6] == 0x41 && dataBuffer[7] == 0x54)
                boolIsExFatSignatureFound = true;
            return boolIsExFatSignatureFound;
        }

        /// <summary>
        /// Compares five fixed bytes at offsets 82 to 86; the buffer needs at least 87 bytes.
        /// </summary>
        private bool IsFAT32SignatureFound(ref byte[] dataBuffer)
        {
            bool boolIsFAT32Found = false;

            if (dataBuffer[82] == 0x46 && dataBuffer[83] == 0x41 && dataBuffer[84] == 0x54 && dataBuffer[85] == 0x33 && dataBuffer[86] == 0x32)
                boolIsFAT32Found = true;
            return boolIsFAT32Found;
        }

        /// <summary>
        /// Compares five fixed bytes at offsets 54 to 58; the buffer needs at least 59 bytes.
        /// </summary>
        private bool IsFAT16SignatureFound(ref byte[] dataBuffer)
        {
            bool boolIsFAT16SignatureFound = false;

            if (dataBuffer[54] == 0x46 && dataBuffer[55] == 0x41 && dataBuffer[56] == 0x54 && dataBuffer[57] == 0x31 && dataBuffer[58] == 0x36)
                boolIsFAT16SignatureFound = true;
            return boolIsFAT16SignatureFound;
        }

        /// <summary>
        /// Checks the length first, so a null buffer or one shorter than 512 bytes gives false
        /// instead of throwing.
        /// </summary>
        public bool IsBootSignatureFound(ref byte[] dataBuffer)
        {
            bool boolIsBootSignatureFound = false;
            if (dataBuffer != null && dataBuffer.Length >= 512)
            {
                if (dataBuffer[511] == 0xAA && dataBuffer[510] == 0x55)
                    boolIsBootSignatureFound = true;
            }
            return boolIsBootSignatureFound;
        }

        /// <summary>
        /// Widens each range in PartitionBounds by 1 MiB on both sides before storing it: (1048576,
        /// 105906176) becomes (0, 106954752). The stored ranges come from PartitionBounds alone.
        /// </summary>
        private void RegisterVHDRegion(long p_longStartOffset, long p_longEndOffset, Dictionary<long,long> PartitionBounds)
        {
            #region VHD
            if (OffsetsToIgnore_VHD == null)
                OffsetsToIgnore_VHD = new List<KeyValuePair<long, long>>();

            foreach (KeyValuePair<long, long> Bounds in PartitionBounds)
            {
                OffsetsToIgnore_VHD.Add(new KeyValuePair<long,long>(Bounds.Key - 1048576, Bounds.Value + 1048576));
            }

            #endregion

        }

        /// <summary>
        /// True when the offset lies inside any stored range, both ends included; false when no
        /// ranges are stored. Every range is checked even after a match.
        /// </summary>
        private bool IsSectorBelongingToVHD(long offset)
        {
            
            #region VHD
            bool boolIsOffsetToBeIgnored = false;
            if (OffsetsToIgnore_VHD != null)
            {
                foreach (KeyValuePair<long, long> OffsetToIgnore in OffsetsToIgnore_VHD)
                {
                    if (offset >= OffsetToIgnore.Key && offset <= OffsetToIgnore.Value)
                    {
                        boolIsOffsetToBeIgnored = true;
                    }
                }
            }
            return boolIsOffsetToBeIgnored;
            #endregion
        }



        /// <summary>
        /// Reads one 1024-byte block at the given offset and parses it when it carries the record
        /// signature. The method returns true whenever the read succeeded, leaving fileNode null
        /// when the block is not a record; fileNode may be an ArrayList when the record has several
        /// parents.
        /// </summary>
        public bool ProcessStrayFiles(long p_longFileOffset, out object fileNode)
        {
            bool boolReturn = false;
            fileNode = null;
            byte[] mftRecord = null;
            try
            {
                boolReturn = _sysStorageReaderInstance.Read(out mftRecord, p_longFileOffset, 1024);
                if (boolReturn)
                {
                    boolReturn = IsNtfsFile(ref mftRecord);
                    if (boolReturn)
                        GetMFTFile(p_longFileOffset,0, ref mftRecord, out  fileNode, 0);
                    boolReturn = true;
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
            }
            return boolReturn;
        }

        /// <summary>
        /// True only for a SysFile whose name is exactly "$MFT"; the comparison is case-sensitive.
        /// </summary>
        internal bool CheckForMFTOffset(object mftEntry)
        {
            bool f_boolRetun = false;
            try
            {
                if (mftEntry is SysFile)
                    if ((mftEntry as SysFile).Name == "$MFT")
                    {
                        f_boolRetun = true;
                    }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
            }

            return f_boolRetun;
        }

        /// <summary>
        /// Stores the offset in MFTStartOffset and runs a formatted scan with no parameters; the
        /// sweep itself starts from the partition offset.
        /// </summary>
        internal void StartScan(long offset)
        {
            MFTStartOffset = offset;
            FormattedScan(null);
        }

        /// <summary>
        /// Compares the four signature bytes and a fifth byte at the start of the buffer. There is
        /// no length check, so the buffer needs at least five bytes.
        /// </summary>
        private bool IsNtfsFile(ref byte[] p_byteBuffer)
        {
            bool f_boolRetun = false;
            int currentIndex = 0;
            if (p_byteBuffer[currentIndex] == 0x46 && p_byteBuffer[currentIndex + 1] == 0x49 && p_byteBuffer[currentIndex + 2] == 0x4C && p_byteBuffer[currentIndex + 3] == 0x45 && p_byteBuffer[currentIndex + 4] == 0x30)
            {
                f_boolRetun = true;
            }
            return f_boolRetun;
        }


        /// <summary>
        /// The file's parent number must be a key of _allFolders, or the indexer throws
        /// KeyNotFoundException. The method returns null when the file is not under that parent or
        /// the stored entry is not a SysFile.
        /// </summary>
        public SysFile GetFile(FileID fileID)
        {
            //Parent-Folder-Node-Number to Folder Node Number Mapping
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null && _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
                return _allFolders[fileID.ParentFolderID.FolderNodeNumber][fileID.FileNodeNumber] as SysFile;
            else return null;
        }

         
        /// <summary>
        /// Clears the stop flag on entry and again on exit. Every SysFile in the folder's inner
        /// dictionary is forwarded to the storage reader, and the returned array holds all values
        /// of that dictionary, which include the folder itself through its self entry but not its
        /// subfolders. An unknown folder number throws KeyNotFoundException, and the method returns
        /// null when the tree is empty.
        /// </summary>
        public object[] GetFolderObjects(FolderID p_objFolderID)
        { 
            #region vhd
            _isStopScan = false;
            #endregion

            object[] arrObjects = null;
            #region vhd
            if (_isStopScan)
                return arrObjects;
            #endregion
            if (_allFolders != null && _allFolders.Count > 0)
            {
                Dictionary<long, object> dicFolders = _allFolders[p_objFolderID.FolderNodeNumber];

                foreach (object item in dicFolders.Values)
                {
                    if (_isStopScan)
                        break;
                    if (item is SysFile)
                        _storageReaderInstance.FileSystemReader_eFileFoundEvent(item as SysFile);
                }

                if (dicFolders != null && dicFolders.Values != null && dicFolders.Values.Count > 0)
                    arrObjects = dicFolders.Values.ToArray();
            }
            _isStopScan = false;
            return arrObjects;
        }

        /// <summary>
        /// Removes only the entry in the parent's inner dictionary. The number stays in _allFiles,
        /// so a later file with the same number is moved to a synthetic one. The parent number must
        /// be a key of _allFolders.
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

        //Using the Boot-Record: Obtains: PartitionLabel & PartitionID
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo)
        {//Point2
            // Parses the boot sector stored on the partition info: bytes per sector at offset 11
            // and sectors per cluster at 13 give bytes per cluster (512 × 8 = 4096). The label
            // comes from GetNTFSPartitionLabel, which also sets MFTStartOffset. The reader ID is
            // the 32-bit value at offset 72. The method returns false in every case; results
            // travel through the ref argument and _currentPartitionInfo.
            bool status = false;
            int currentIndex = 0;
            byte[] dataBuffer = currentPartitionInfo.BootSector;

            //Obtaining the: BytesPerSector, SectorsPerCluster 
            currentIndex += 11;
            currentPartitionInfo.BytesPerSectors = BitConverter.ToUInt16(dataBuffer, currentIndex);
            currentIndex += 2;
            currentPartitionInfo.SectorsPerCluster = dataBuffer[currentIndex];
            currentIndex += 1;
            // Must be set before GetNTFSPartitionLabel, which multiplies the MFT cluster number by
            // it.
            currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;
           
            #region Parition Label
            currentPartitionInfo.PartitionLabel = GetNTFSPartitionLabel(dataBuffer, ref currentPartitionInfo);
            currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();
            #endregion
            #region  Label
            string hexadecimalNumber = String.Empty;
            // The value at offset 72 as upper-case hex: "A1B2C" is left-padded to "000A1B2C" so
            // the reader ID has eight digits. A zero value leaves ReaderId unchanged and labels
            // the partition "RAW-Partition:". The padding loop here stops early if a stop was
            // requested.
            hexadecimalNumber = BitConverter.ToUInt32(dataBuffer, 72).ToString("X");
            if (hexadecimalNumber != "0")
            {
                if (hexadecimalNumber.Length != 8)
                {
                    int numberOfZeroesToBeAdded = 8 - hexadecimalNumber.Length;
                    for (int index = 0; index < numberOfZeroesToBeAdded; index++)
                    {
                        if (_isStopScan)
                            break;
                        hexadecimalNumber = "0" + hexadecimalNumber;
                    }
                }
                currentPartitionInfo.PartitionID.ReaderId = hexadecimalNumber;
            }
            else
            {
                currentPartitionInfo.PartitionLabel = "RAW-Partition:";
            }
            _currentPartitionInfo = currentPartitionInfo;
            #endregion
            return status;
        }

         
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo, Dictionary<string,Dictionary<string,string>> partitionDetails)
        {//Point2
            // Same boot-sector parsing as the other overload, then the drive details from
            // partitionDetails, looked up by the eight-digit hex string. Each property sits in its
            // own try block, so a missing key or an unparsable value leaves that field unchanged
            // and the other properties are still read. The method returns false in every case.
            bool status = false;
            byte[] dataBuffer = currentPartitionInfo.BootSector;
            int currentIndex = 0;

            //Obtaining the: BytesPerSector, SectorsPerCluster 
            currentIndex += 11;
            currentPartitionInfo.BytesPerSectors = BitConverter.ToUInt16(dataBuffer, currentIndex);
            currentIndex += 2;
            currentPartitionInfo.SectorsPerCluster = dataBuffer[currentIndex];
            currentIndex += 1;
            currentPartitionInfo.BytesPerCluster = currentPartitionInfo.BytesPerSectors * currentPartitionInfo.SectorsPerCluster;
            currentPartitionInfo.PartitionLabel = GetNTFSPartitionLabel(dataBuffer, ref currentPartitionInfo);
            currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();

            _currentPartitionInfo = currentPartitionInfo;

            #region Label
            string hexadecimalNumber = String.Empty;
            hexadecimalNumber = BitConverter.ToUInt32(dataBuffer, 72).ToString("X");
            if (hexadecimalNumber != "0")
            {
                if (hexadecimalNumber.Length != 8)
                {
                    int numberOfZeroesToBeAdded = 8 - hexadecimalNumber.Length;
                    for (int index = 0; index < numberOfZeroesToBeAdded; index++)
                    {
                        hexadecimalNumber = "0" + hexadecimalNumber;
                    }
                }
                currentPartitionInfo.PartitionID.ReaderId = hexadecimalNumber;
            }
            else
            {
                currentPartitionInfo.PartitionLabel = "RAW-Partition:";
            }
            #endregion

            #region Drive Info

            // When the value at offset 72 was zero, the lookup key is "0".
            if (partitionDetails.ContainsKey(hexadecimalNumber))
            {
                try
                {
                    currentPartitionInfo.FreeSpace = UInt64.Parse(partitionDetails[hexadecimalNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.FreeSpace)]);
                }
                catch (Exception ex)
                { }
                try
                {
                    currentPartitionInfo.PartitionLetter = partitionDetails[hexadecimalNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Caption)];
                }
                catch (Exception ex)
                { }
                try
                {
                    // The drive letter falls back from Caption to DeviceID to Name, taking the
                    // first one that is not empty.
                    if (String.IsNullOrEmpty(currentPartitionInfo.PartitionLetter))
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[hexadecimalNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.DeviceID)];
                    }
                }
                catch (Exception ex)
                { }

                try
                {
                    if (String.IsNullOrEmpty(currentPartitionInfo.PartitionLetter))
                    {
                        currentPartitionInfo.PartitionLetter = partitionDetails[hexadecimalNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Name)];
                    }
                }
                catch (Exception ex)
                { }

                try
                {
                    currentPartitionInfo.PartitionLabelWMI = partitionDetails[hexadecimalNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.VolumeName)];

                    // Label rule: with no volume name from WMI and a boot label other than
                    // Common.DefaultPartitionLabel, the label becomes "Removable Media"; a default
                    // label stays as it is; otherwise the WMI volume name replaces the boot label.
                    if(string.IsNullOrEmpty(currentPartitionInfo.PartitionLabelWMI) && currentPartitionInfo.PartitionLabel != Common.DefaultPartitionLabel)
                    {
                        currentPartitionInfo.PartitionLabel = "Removable Media";
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel.Trim();
                    }
                    else if (currentPartitionInfo.PartitionLabel == Common.DefaultPartitionLabel)
                    {
                        currentPartitionInfo.PartitionLabel = Common.DefaultPartitionLabel;
                    }
                    else
                    {
                        currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabelWMI;
                    }
                }
                catch (Exception ex)
                { }

                try
                {
                    string driveSize = partitionDetails[hexadecimalNumber][Enum.GetName(typeof(WMIClassesPropertiesEnum), WMIClassesPropertiesEnum.Size)];
                    // TotalSpace from the WMI Size replaces the previous value; the sweeps use it
                    // for their ranges and progress.
                    currentPartitionInfo.TotalSpace =  Int64.Parse(driveSize);
                }
                catch (Exception ex)
                { }
            }

            #endregion

            return status;
        }

         
        /// <summary>
        /// Parses one 1024-byte record starting at startIndex in dataBuffer. The record's header
        /// flags choose a SysFolder or a SysFile; its attributes are then walked in order, filling
        /// times and attributes, names and parents, and data size and location.
        /// currentMFTRecordDiskOffset is the record's disk offset, kept for resident data. The
        /// buffer is changed in place by the fixup step. The method returns true only when the
        /// signature is present and a name was found; a logged exception returns the status reached
        /// so far.
        /// </summary>
        public bool GetMFTFile(long currentMFTRecordDiskOffset, int startIndex, ref byte[] dataBuffer, out object mftNode, long BufferStartOffset)
        {
            #region _Implementation_Details_
            bool statusReadDataRun = false;
            bool attributeFileNamePresent = false;
            bool attributeStandardInformationPresent = false;
            bool attributeDataPresent = false;
            bool statusMFTFile = false;
            int startOfAttribute = startIndex;
            int currentMFTIndex = 0;
            int mftAttributeDataCounter = 0;//Data-Attribute-Ordinal-Number
            long currentOffset = BufferStartOffset;
            mftNode = null;
            List<long> parentRecordNumbersToCurrentMFTRecord = null;
            #endregion
            try
            {
                statusMFTFile = IsMFTFileIdentifierFound(startIndex, ref dataBuffer);

                #region MFT_Record_Information

                if (statusMFTFile)
                {
                    uint attributeIdentifier;
                    uint attributeLengthIncludingHeader;
                    int currentIndexInAttribute;
                    bool Isdirectory = false;
                    // The ushort at record offset 4 (named firstAttributeOffset here) gives a
                    // position; the two bytes two past it are copied over bytes 510 and 511 of the
                    // record. This restores the end of the first 512-byte sector as NTFS
                    // update-sequence fixups do, so a file-name or data attribute crossing that
                    // point reads true bytes.
                    ushort firstAttributeOffset = BitConverter.ToUInt16(dataBuffer, startOfAttribute + 4);
                    dataBuffer[startOfAttribute + 510] = dataBuffer[startOfAttribute + firstAttributeOffset + 2];
                    dataBuffer[startOfAttribute + 511] = dataBuffer[startOfAttribute + firstAttributeOffset + 3];

                    //MFT Record Number:
                    int mftRecordNumber = BitConverter.ToInt32(dataBuffer, startOfAttribute + 44);
                    //MFT Record Flag: To obtain: Entry, File or Directory
                    startIndex += 20;
                    // Record offset 20 holds the offset of the first attribute (named
                    // firstAttributeLength here) and offset 22 the flags word; offset 44 holds the
                    // record number read above.
                    ushort firstAttributeLength = BitConverter.ToUInt16(dataBuffer, startIndex);
                    startIndex += 2;
                    short mftRecordFlag = BitConverter.ToInt16(dataBuffer, startIndex);//MFT Record Flag
                    //MFT Record End
                    startIndex = startOfAttribute + firstAttributeLength;
                    currentMFTIndex += firstAttributeLength;

                    
                    //MFT Record of Type: File or Folder or Entry Only:in Underlying sub-methods
                    statusMFTFile = InitializeMFTObject(ref mftNode, mftRecordFlag, ref Isdirectory, mftRecordNumber);
                    long parentRecordNumber = -1;
                    // Each pass reads an attribute's type at +0 and its length at +4, handles it,
                    // and then moves from the saved attribute start by that length: a first
                    // attribute at 56 with length 96 puts the next at 152. The walk is bounded by
                    // the record's 1024 bytes and the stop flag.
                    while (statusMFTFile && startIndex <= startOfAttribute + 1024 && !_isStopScan)
                    {
                        currentIndexInAttribute = startIndex;
                        {
                            attributeIdentifier = BitConverter.ToUInt32(dataBuffer, startIndex);
                            startIndex = startIndex + 4;
                            attributeLengthIncludingHeader = BitConverter.ToUInt32(dataBuffer, startIndex);
                            startIndex = startIndex + 4;
                        }

                        #region NTFS_MFT_ATTRIBUTES
                        #region READ_STANDARD_INFORMATION
                        // 16, 48 and 128 are the types 0x10, 0x30 and 0x80 handled in the regions
                        // named for standard information, file name and data.
                        if (attributeIdentifier == 16)
                        {
                            attributeStandardInformationPresent = true;
                            statusMFTFile = ReadAttributeStandardInformation(startIndex, ref dataBuffer, currentIndexInAttribute, ref mftNode, Isdirectory);
                        }
                        #endregion
                        #region READ_FILE_NAME
                        else if (attributeIdentifier == 48)
                        {

                            attributeFileNamePresent = true;
                            // Each file-name attribute yields a parent record number, and only
                            // distinct parents are collected. A second file-name attribute with
                            // the same parent, such as a short-name one, adds nothing to the list.
                            statusMFTFile = ReadAttributeFileName(startIndex, ref dataBuffer, currentIndexInAttribute, ref mftNode, Isdirectory, out parentRecordNumber);
                            if (parentRecordNumbersToCurrentMFTRecord == null)
                                parentRecordNumbersToCurrentMFTRecord = new List<long>();
                            if (!parentRecordNumbersToCurrentMFTRecord.Contains(parentRecordNumber))
                                parentRecordNumbersToCurrentMFTRecord.Add(parentRecordNumber);
                        }
                        #endregion
                        #region READ_DATA
                        else if (attributeIdentifier == 128)//1)Common to File 2)Common to Folder(This is RAW Data)
                        {
                            mftAttributeDataCounter++;
                            attributeDataPresent = true;
                            statusMFTFile = ReadAttributeData(currentMFTRecordDiskOffset, currentMFTIndex, startIndex, ref dataBuffer, currentIndexInAttribute, Isdirectory, ref mftNode, mftAttributeDataCounter);

                        }
                        #endregion
                        #region ATTRIBUTE-INVALID-IDENTIFIER
                        else if (IsValidAttributeIdentifier(attributeIdentifier) == false)
                        {
                            // Reached for a type outside IsValidAttributeIdentifier's list of the
                            // multiples of 0x10 from 0x10 to 0x100, for example the
                            // end-of-attributes marker or garbage; the walk stops there. Known
                            // types that are not handled are stepped over by their length.
                            break;
                        }
                        #endregion
                        #endregion

                        // A zero length would leave the walk on the same attribute forever.
                        if (attributeLengthIncludingHeader == 0)
                            break;
                        startIndex = currentIndexInAttribute;
                        startIndex += (int)attributeLengthIncludingHeader;
                        currentMFTIndex += (int)attributeLengthIncludingHeader;
                    }
                    // The long name is preferred. When only a short name was found it becomes the
                    // name, and a record with neither is reported as invalid.
                    if (Isdirectory)
                    {
                        if (string.IsNullOrEmpty((mftNode as SysFolder).Name))
                        {
                            if (string.IsNullOrEmpty((mftNode as SysFolder).ShortName))
                            {
                                statusMFTFile = false;
                            }
                            else
                            {
                                (mftNode as SysFolder).Name = (mftNode as SysFolder).ShortName;
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty((mftNode as SysFile).Name))
                        {
                            if (string.IsNullOrEmpty((mftNode as SysFile).ShortName))
                            {
                                statusMFTFile = false;
                            }
                            else
                            {
                                (mftNode as SysFile).Name = (mftNode as SysFile).ShortName;
                            }
                        }
                    }
                }
                #endregion
                //Final Condition for Valid MFT Entry:
                if (!attributeStandardInformationPresent && !attributeFileNamePresent && !attributeDataPresent)
                    statusMFTFile = false;
                // A record with more than one distinct parent, as with hard links, is returned as
                // an ArrayList holding one clone per parent.
                if (parentRecordNumbersToCurrentMFTRecord != null && parentRecordNumbersToCurrentMFTRecord.Count > 1)
                {
                    mftNode = CreateMultipleCopiesOfCurrentMFTRecord(parentRecordNumbersToCurrentMFTRecord, mftNode);
                }

            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.Message);
                LoggerInstance.Error(ex.StackTrace);
            }
            return statusMFTFile;
        }

        /// <summary>
        /// Compares the four signature bytes at startIndex; a null buffer or one shorter than 4
        /// bytes gives false.
        /// </summary>
        private bool IsMFTFileIdentifierFound(int startIndex, ref byte[] dataBuffer)
        {
            bool isFound = false;
            if (dataBuffer != null && dataBuffer.Length >= 4)
            {
                if (dataBuffer[startIndex] == 0x46 && dataBuffer[startIndex + 1] == 0x49 && dataBuffer[startIndex + 2] == 0x4C && dataBuffer[startIndex + 3] == 0x45)
                    isFound = true;
            }
            return isFound;
        }

        /// <summary>
        /// Places the folders whose parent was not yet known when they were read. It repeatedly
        /// takes one pending folder; if its parent is also pending it climbs to the parent first,
        /// so ancestors are placed before descendants. Folders whose parent never appeared go under
        /// the orphan folder. Progress is reported from 50 to 75. The currentFolder argument, when
        /// not null, is processed first.
        /// </summary>
        private bool ProcessPendingMFTFolderEntries(SysFolder currentFolder)
        {
            bool operationStatus = true;
            bool addedToMFTFolderEntries = false;
            bool hasDuplicateFolder = false;
            int currentFolderCounter = 0;
            int lastFolderCounter = 0;
            int percentage = 0;
            LoggerInstance.Error("\nAll Folder Count: " + _allFolders.Count.ToString() + "\n");
            if (_allPendingFolders != null)
                lastFolderCounter = _allPendingFolders.Count;
            if (_allPendingFolders != null && _allPendingFolders.Count > 0)
                _storageReaderInstance.RaisePercentageEvent(50);
            while (_allPendingFolders != null && _allPendingFolders.Count > 0)
            {
                if (_isStopScan)
                    break;
                currentFolderCounter++;
                if (currentFolderCounter <= lastFolderCounter)
                {
                    // Example: with 40 pending folders, the 20th pass reports 50 + (20 × 100 / 40)
                    // / 4 = 62. Passes that climb to a parent also count, so reporting is limited
                    // to the original number of passes.
                    percentage = (50 + (int)((currentFolderCounter * 100 / lastFolderCounter) / 4));

                    _storageReaderInstance.RaisePercentageEvent(percentage);
                }
                addedToMFTFolderEntries = false;
                hasDuplicateFolder = false;
                if (currentFolder == null)
                {
                    // Takes the last key in the dictionary's enumeration order and removes that
                    // folder from the pending set.
                    long folderNumber = _allPendingFolders.Keys.ElementAt(_allPendingFolders.Keys.Count - 1);
                    currentFolder = _allPendingFolders[folderNumber];
                    operationStatus = _allPendingFolders.Remove(currentFolder.FolderID.FolderNodeNumber);
                }
                try
                {
                    if (currentFolder != null)
                    {
                        // The current folder goes back into the pending set and its parent is
                        // taken out instead. The continue keeps the parent as currentFolder, so
                        // the next pass works on it without fetching another folder.
                        if (IsParentPending(_allPendingFolders, currentFolder))
                        {
                            _allPendingFolders.Add(currentFolder.FolderID.FolderNodeNumber, currentFolder);
                            long parentFolderID = currentFolder.ParentFolderID;
                            currentFolder = _allPendingFolders[parentFolderID];
                            operationStatus = _allPendingFolders.Remove(currentFolder.FolderID.FolderNodeNumber);
                            continue;
                        }
                        else if (_allFolders.ContainsKey(currentFolder.FolderID.FolderNodeNumber)&& _allFolders.ContainsKey(currentFolder.ParentFolderID))
                        {
                            // Reached when both the folder's number and its parent are already in
                            // the tree; the entry is dropped.
                            currentFolder = null;
                            continue;
                        }
                        else if (!IsParentAlreadyFoundIn(_allFolders, currentFolder))
                        {
                            //Orphan Folders FolderID :-1, FilderNodeNumber:-1
                            if (ConfigurationSettings.IsReportGeneratedForOrphans)
                            {
                                // Reached when the parent was not found: the folder is written to
                                // the orphan report and then attached to node -1.
                                _csvWriter[7].AddRow(currentFolder);
                            }
                            currentFolder.ParentFolderID = -1;
                            addedToMFTFolderEntries = true;
                        }
                        else
                            hasDuplicateFolder = true;

                        // AddFolder may move the folder to a synthetic number, or reject it for a
                        // path already placed; a rejected folder is dropped without an event.
                        if (!AddFolder(currentFolder, ref _allFolders))
                        {
                            currentFolder = null;
                            continue;
                        }

                        //RaiseFile Event
                        if (eFolderFoundEvent != null)
                        {
                            eFolderFoundEvent(currentFolder);
                            Logging(currentFolder);
                        }

                        // Only folders that were added with their parent already in the tree are
                        // marked duplicate, and those are written to report slot 2.
                        if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                        {
                            if (hasDuplicateFolder)
                            {
                                _csvWriter[2].AddRow(currentFolder);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerInstance.Error(ex);
                    if (currentFolder != null)
                    {
                        LoggerInstance.Error("Remaining Count : " + _allPendingFolders.Count);
                        LoggerInstance.Error("FolderNodeNumber : " + currentFolder.FolderID.FolderNodeNumber, ex);
                        LoggerInstance.Error("ParentFolderID : " + currentFolder.ParentFolderID, ex);
                        LoggerInstance.Error(currentFolder, ex);
                    }
                }
                currentFolder = null;
            }

            return operationStatus;
        }

        /// <summary>
        /// Places the files whose parent folder was not known when they were read, after the folder
        /// pass has placed what it can. A file whose parent is now known goes under it; a file
        /// already present under a known parent is dropped; any other file goes under the orphan
        /// folder. Progress runs from 75 to 100 and is raised only when it grows.
        /// </summary>
        private bool ProcessPendingMFTFileEntries(SysFile currentFile)
        {
            bool operationStatus = true;
            bool addedToMFTFileEntries = false;
            int currentFolderCounter = 0;
            int lastFolderCounter = 0;
            int percentage = 0;
            int oldpercentage = 0;
            if (_allPendingFiles != null)
                lastFolderCounter = _allPendingFiles.Count;
            if (_allPendingFiles != null && _allPendingFiles.Count > 0)
                _storageReaderInstance.RaisePercentageEvent(75);
            while (_allPendingFiles != null && _allPendingFiles.Count > 0)
            {
                if (_isStopScan)
                    break;
                currentFolderCounter++;
                if (currentFolderCounter <= lastFolderCounter)
                {
                    // Example: with 200 pending files, the 50th file gives 75 + (50 × 100 / 200) /
                    // 4 = 81.
                    percentage = (75 + (int)((currentFolderCounter * 100 / lastFolderCounter) / 4));

                    if (percentage > oldpercentage)
                    {
                        oldpercentage = percentage;
                        _storageReaderInstance.RaisePercentageEvent(percentage);
                    }
                }
                addedToMFTFileEntries = false;
                if (currentFile == null)
                {
                    // Same choice as for folders: the last key in enumeration order, removed
                    // before processing.
                    long folderNumber = _allPendingFiles.Keys.ElementAt(_allPendingFiles.Keys.Count - 1);
                    currentFile = _allPendingFiles[folderNumber];
                    operationStatus = _allPendingFiles.Remove(currentFile.FileID.FileNodeNumber);
                }
                if (currentFile != null)
                {
                    // The parent folder is in the tree now, usually because the folder pass placed
                    // it.
                    if (IsParentAlreadyFoundIn(_allFolders, currentFile))
                    {
                        if (!AddFile(currentFile, ref _allFiles))
                        {
                            currentFile = null;
                            continue;
                        }

                        //RaiseFile Event
                        if (eFileFoundEvent != null)
                        {
                            eFileFoundEvent(currentFile);
                            Logging(currentFile);
                        }
                        addedToMFTFileEntries = true;
                    }
                    else
                    {
                        if (_allFiles.Contains(currentFile.FileID.FileNodeNumber) && _allFolders.ContainsKey(currentFile.FileID.ParentFolderID.FolderNodeNumber))
                        {
                            // Reached when the file's number is already in _allFiles and its
                            // parent number is a key of _allFolders; the entry is dropped.
                            currentFile = null;
                            continue;
                        }

                        if (ConfigurationSettings.IsReportGeneratedForOrphans)
                        {
                            _csvWriter[7].AddRow(currentFile);
                        }
                        // Attaches the file to the orphan folder by changing its FileID's parent
                        // number in place; ReadPath then builds its path under Orphan-Folder.
                        currentFile.FileID.ParentFolderID.FolderNodeNumber = -1;

                        if (!AddFile(currentFile, ref _allFiles))
                        {
                            currentFile = null;
                            continue;
                        }

                        //RaiseFile Event
                        if (eFileFoundEvent != null)
                        {
                            eFileFoundEvent(currentFile);
                            Logging(currentFile);
                        }
                    }
                    // Only files placed under a parent that was found get a row in slot 1 here;
                    // orphans were written to slot 7 above.
                    if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                    {
                        if (addedToMFTFileEntries)
                        {
                            SysFile file = currentFile as SysFile;
                            _csvWriter[1].AddRow(file);
                        }
                    }
                }
                currentFile = null;
            }

            return operationStatus;
        }

        /// <summary>
        /// Creates the node object for a record from its flags word: bit 0x0001 marks the record in
        /// use and bit 0x0002 a directory. Deleted is the inverse of in use. Folders take the
        /// record number as node number; files take it as file node number, and for files the
        /// parent FolderID's text is built from the record number. The parent is -1 until a
        /// file-name attribute sets it. The method returns true in every case.
        /// </summary>
        private bool InitializeMFTObject(ref object mftNode, short mftRecordFlag, ref bool isDirectory, int mftRecordNumber)
        {
            bool operationStatus = true;

            bool isInUse = (mftRecordFlag & 0x0001) == 0x0001 ? true : false;
            //Directory
            if (0x0002 == (mftRecordFlag & 0x0002))
            {
                isDirectory = true;
                mftNode = new SysFolder();
                (mftNode as SysFolder).FolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), mftRecordNumber.ToString());
                (mftNode as SysFolder).FolderID.FolderNodeNumber = mftRecordNumber;
                (mftNode as SysFolder).ParentFolderID = -1;
                (mftNode as SysFolder).Deleted = !isInUse;
            }
            //File
            else
            {
                isDirectory = false;
                mftNode = new SysFile();
                (mftNode as SysFile).FileID = new FileID();
                (mftNode as SysFile).FileID.ParentFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), mftRecordNumber.ToString());
                (mftNode as SysFile).FileID.FileNodeNumber = mftRecordNumber;
                (mftNode as SysFile).FileID.ParentFolderID.FolderNodeNumber = -1;
                (mftNode as SysFile).Deleted = !isInUse;
            }
            return operationStatus;
        }

        /// <summary>
        /// Raises a parsed entry into the tree. Folders pass whenever parsing succeeded; files pass
        /// only when their system attribute bit is clear. Whether an entry is placed or held as
        /// pending is decided by the raise methods.
        /// </summary>
        private void RaiseMFTEntry(bool status, object mftNode)
        {
            if (status)
            {
                if (mftNode is SysFolder)
                {
                    status = true;
                }
                else
                    status = IsMFTEntryShown(mftNode);
            }
            //Utilized for Moving the MFT Entry to the Required Position in the FileSystemTree UI
            if (status && mftNode is SysFile)
            {
                RaiseFileFoundEvent(mftNode as SysFile);
            }
            else if (status && mftNode is SysFolder)
            {
                // The volume root record is named "." in NTFS. The root already exists from
                // CreateRootFolder, so that record is not raised again.
                if (string.Compare((mftNode as SysFolder).Name, @".", true) != 0)
                    RaiseFolderFoundEvent(mftNode as SysFolder);
            }
        }

        /// <summary>
        /// Bit 0x0004 of the Windows file attributes is the system attribute; entries carrying it
        /// are hidden. Objects of any other type give false.
        /// </summary>
        private bool IsMFTEntryShown(object mftNode)
        {
            bool isTobeRaised = false;
            bool isHidden = false;
            if (mftNode is SysFile)
            {
                if (((mftNode as SysFile).Attributes & 0x0004) != 0x0004)
                    isTobeRaised = true;
            }
            else if (mftNode is SysFolder)
            {
                if (((mftNode as SysFolder).Attributes & 0x0004) != 0x0004)
                    isTobeRaised = true;
            }
            return isTobeRaised;
        }

        /// <summary>
        /// Makes one clone of the parsed node for each distinct parent and sets that clone's parent
        /// number; the original node is not returned. A stop request ends the list early.
        /// </summary>
        private object CreateMultipleCopiesOfCurrentMFTRecord(List<long> parentRecordNumbersToCurrentMFTRecord, object mftNode)
        {
            ArrayList multipleMFTRecordsWithDifferentParents = new ArrayList();
            for (int index = 0; index < parentRecordNumbersToCurrentMFTRecord.Count; index++)
            {
                if (_isStopScan)
                    break;
                if (mftNode is SysFile)
                {
                    SysFile node = mftNode as SysFile;
                    SysFile newMFTNode = node.Clone() as SysFile;
                    newMFTNode.FileID.ParentFolderID.FolderNodeNumber = parentRecordNumbersToCurrentMFTRecord[index];

                    multipleMFTRecordsWithDifferentParents.Add(newMFTNode);
                }
                else if (mftNode is SysFolder)
                {
                    SysFolder node = mftNode as SysFolder;
                    SysFolder newMFTNode = node.Clone() as SysFolder;
                    newMFTNode.ParentFolderID = parentRecordNumbersToCurrentMFTRecord[index];

                    multipleMFTRecordsWithDifferentParents.Add(newMFTNode);
                }
            }
            return multipleMFTRecordsWithDifferentParents;
        }

        /// <summary>
        /// Computes the MFT position from the boot sector and reads the label from the MFT record
        /// at index 3, which is the volume record in the NTFS layout. Example: MFT cluster 786432
        /// at 4096 bytes per cluster is 3221225472 bytes into the partition; with the partition at
        /// 1048576, MFTStartOffset becomes 3222274048 and the label record is read 3072 bytes
        /// later.
        /// </summary>
        private string GetNTFSPartitionLabel(byte[] dataBuffer, ref PartitionInfo currentPartitionInfo)
        {
            bool operationStatus = false;
            string partitionLabel = String.Empty;
            int startIndex = 0;
            startIndex += 48;
            // Offset 48 holds the 64-bit cluster number of the MFT; a buffer too short for it
            // gives an empty label and leaves MFTStartOffset unchanged.
            if (startIndex + 8 < dataBuffer.Length)
            {
                //Obtaining the Physical Offset of the MFT Record
                int MFTRecordSize = 1024;
                //MFT Record transformation on the disk occurs here:
                long physicalOffsetMFTRecord = BitConverter.ToInt64(dataBuffer, startIndex) * currentPartitionInfo.BytesPerCluster;
                MFTStartOffset = physicalOffsetMFTRecord + currentPartitionInfo.Offset;

                //Label MFT Entry Offset
                physicalOffsetMFTRecord +=currentPartitionInfo.Offset+ 1024 * 3;
                // Reassigning dataBuffer here replaces only this method's local reference; the
                // caller's boot-sector array stays as it was.
                operationStatus = _sysStorageReaderInstance.Read(out dataBuffer, physicalOffsetMFTRecord, MFTRecordSize);
                return GetPartitionLabelFromMFTRecord(dataBuffer);
            }
            else
            {
                return partitionLabel;
            }
        }

        /// <summary>
        /// Walks the attributes of the volume record from the first-attribute offset at 20,
        /// stepping by each attribute's length, until it finds type 0x60 or meets type 0 or a zero
        /// length. For 0x60 it decodes the resident content as UTF-16 text. An empty label becomes
        /// Common.DefaultPartitionLabel, and an exception gives "Partition".
        /// </summary>
        private string GetPartitionLabelFromMFTRecord(byte[] mftFileEntry)
        {
            string partitionLabel = string.Empty;
            int currentIndex = 20;
            uint attributeIdentifier = 0;

            try
            {
                currentIndex = BitConverter.ToUInt16(mftFileEntry, currentIndex);
                uint attributeType = BitConverter.ToUInt32(mftFileEntry, currentIndex);
                currentIndex += 4;

                while (currentIndex < mftFileEntry.Length)
                {
                    if (_isStopScan)
                        break;
                    if (attributeType == 0x00000000)
                    {
                        break;
                    }
                    if (attributeType == 0x000000060)
                    {
                        attributeIdentifier = BitConverter.ToUInt32(mftFileEntry, currentIndex);
                        currentIndex += 4;
                        if (mftFileEntry[currentIndex] == 0x00)
                        {
                            // tempIndex is the attribute's start. Content length sits at attribute
                            // offset 16 and content offset at 20, so a label "DATA" stored as 8
                            // bytes is decoded from attribute start plus the content offset.
                            int tempIndex = currentIndex - 8;
                            currentIndex += 8;
                            uint PartitionAttributeLength = BitConverter.ToUInt32(mftFileEntry, currentIndex);
                            currentIndex += 4;
                            uint PartitionAttributeOffset = BitConverter.ToUInt32(mftFileEntry, currentIndex);
                            currentIndex += 4;
                            partitionLabel = Encoding.Unicode.GetString(mftFileEntry, (int)(tempIndex + PartitionAttributeOffset), (int)PartitionAttributeLength);
                            if (string.IsNullOrEmpty(partitionLabel))
                                partitionLabel = Common.DefaultPartitionLabel;
                        }
                        currentIndex += (int)attributeIdentifier;
                        break;
                    }
                    else
                    {
                        // Reads the current attribute's length, steps back 4 bytes to the
                        // attribute's start, jumps by the length and reads the next type.
                        attributeIdentifier = BitConverter.ToUInt32(mftFileEntry, currentIndex);
                        if (attributeIdentifier == 0)
                            break;
                        currentIndex -= 4;
                        currentIndex += (int)attributeIdentifier;
                        attributeType = BitConverter.ToUInt32(mftFileEntry, currentIndex);
                        currentIndex += 4;
                    }
                }
            }
            catch (Exception ex)
            {
                partitionLabel = "Partition";
                LoggerInstance.Error(ex.Message);
                LoggerInstance.Error(ex.StackTrace);
            }

            return partitionLabel;
        }

        /// <summary>
        /// Reads a resident file-name attribute: parent record number, directory flag, name length,
        /// namespace and name. A short name goes to ShortName and any other to Name, and the parent
        /// is set on the node. The method returns true for a resident attribute and false for a
        /// non-resident one, in which case nothing is read.
        /// </summary>
        private bool ReadAttributeFileName(int startIndex, ref byte[] dataBuffer, int attributeStartIndex, ref object mftNode, bool isDirectory, out long parentMFTRecordNumber)
        {
            bool status = false;
            parentMFTRecordNumber = -1;
            //Final Non-Resident State
            if (dataBuffer[startIndex] == 0x00)
            {
                // Content offset at attribute offset 20. The parent is read from attribute offset
                // 24, the usual content start, taking the low 32 bits of the parent reference.
                startIndex = attributeStartIndex + 20;
                ushort StartAttributeOffset = BitConverter.ToUInt16(dataBuffer, startIndex);
                startIndex += 4;
                parentMFTRecordNumber = BitConverter.ToUInt32(dataBuffer, startIndex);

                startIndex = attributeStartIndex + StartAttributeOffset;
                startIndex += 56;
                // Content offset 56 holds the file-name flags; 0x10000000 marks a directory. The
                // comparison with the record's own flag does not change the result, since status
                // is set to true further down.
                uint attributeFlag = BitConverter.ToUInt32(dataBuffer, startIndex);
                bool isAttributeFilenameDirectory = ((attributeFlag & 0x10000000) == 0x10000000) ? true : false;
                if (isAttributeFilenameDirectory != isDirectory)
                    status = false;
                startIndex = attributeStartIndex + StartAttributeOffset + 64;
                // Content offset 64 is the name length in characters and 65 the namespace; the
                // name starts at 66 in UTF-16, so a 5-character name takes 10 bytes.
                int length = dataBuffer[startIndex];
                startIndex += 2;
                bool isShortFile = false;
                // Namespace 2 is the DOS short-name namespace in NTFS; such names fill ShortName,
                // and GetMFTFile falls back to it only when no other name exists.
                if (dataBuffer[attributeStartIndex + StartAttributeOffset + 65] == 0x02)
                    isShortFile = true;
                else
                    isShortFile = false;
                string name = System.Text.Encoding.Unicode.GetString(dataBuffer, startIndex, length * 2);
                if (String.IsNullOrEmpty(name))
                {
                    // A zero-length name becomes NoName plus the next counter value, so each
                    // nameless record gets a distinct name.
                    name = NoName + ++_noNameFileNameIter;
                }
                if (isDirectory)
                {
                    (mftNode as SysFolder).ParentFolderID = parentMFTRecordNumber;
                    if (isShortFile)
                        (mftNode as SysFolder).ShortName = name;
                    else
                        (mftNode as SysFolder).Name = name;
                }
                else if (!isDirectory)
                {
                    (mftNode as SysFile).FileID.ParentFolderID.FolderNodeNumber = parentMFTRecordNumber;
                    if (isShortFile)
                        (mftNode as SysFile).ShortName = name;
                    else
                        (mftNode as SysFile).Name = name;
                }
                status = true;
            }
            return status;
        }

        /// <summary>
        /// Reads a resident standard-information attribute. The content at attribute offset 24
        /// holds creation, modified, record-changed and access times as 64-bit file times, followed
        /// by the 32-bit attribute flags. The record-changed time is skipped. The method returns
        /// false for a non-resident attribute, leaving the node unchanged.
        /// </summary>
        private bool ReadAttributeStandardInformation(int startIndex, ref byte[] dataBuffer, int attributeStartIndex, ref object mftNode, bool isDirectory)
        {
            bool status = false;
            int attribute = 128;
            if (dataBuffer[startIndex] == 0x00)
            {
                startIndex = attributeStartIndex + 24;
                long ms = BitConverter.ToInt64(dataBuffer, startIndex);
                startIndex += 8;
                long ms2 = BitConverter.ToInt64(dataBuffer, startIndex);
                startIndex += 8;
                startIndex += 8;
                long ms3 = BitConverter.ToInt64(dataBuffer, startIndex);
                startIndex += 8;
                // Attribute flags at content offset 32; IsMFTEntryShown tests bit 0x0004 of this
                // value.
                attribute = BitConverter.ToInt32(dataBuffer, startIndex);
                // FromFileTime converts to local time and throws for a negative value, which
                // GetMFTFile's catch logs, ending that record's parse.
                DateTime creationTime = DateTime.FromFileTime(ms);
                DateTime fileModifiedTime = DateTime.FromFileTime(ms2);
                DateTime lastAccessTime = DateTime.FromFileTime(ms3);
                if (!isDirectory)
                {
                    (mftNode as SysFile).Modified = fileModifiedTime;
                    (mftNode as SysFile).LastAccess = lastAccessTime;
                    (mftNode as SysFile).Created = creationTime;
                    (mftNode as SysFile).Attributes = attribute;
                }
                else if (isDirectory)
                {
                    (mftNode as SysFolder).Modified = fileModifiedTime;
                    (mftNode as SysFolder).LastAccess = lastAccessTime;
                    (mftNode as SysFolder).Created = creationTime;
                    (mftNode as SysFolder).Attributes = attribute;
                }
                status = true;
            }
            return status;
        }

        /// <summary>
        /// Fills size and location from a data attribute. For a non-resident file it decodes the
        /// data runs, trims and splits them, records their offsets in the VHD set and stores the
        /// list in VMReaderStream. For a resident file it stores the record's disk offset in
        /// ReaderStream and the offset of the content inside the record in VMReaderStream. Folders
        /// get nothing. The method returns true in every case.
        /// </summary>
        private bool ReadAttributeData(long currentMFTRecordDiskOffset, int currentMFTIndex, int startIndex, ref byte[] dataBuffer, int attributeStartIndex, bool isDirectory, ref object mftNode, int dataAttributeCounter)
        {

            bool operationStatus = true;
            bool isResident = false;
            // The byte at attribute offset 8 is the non-resident flag; zero means the content is
            // resident.
            if (dataBuffer[startIndex] == 0x00)
                isResident = true;
            else
                isResident = false;
            // Only the data attribute whose ordinal (1 for the first one in the record) equals
            // ConfigurationSettings.ConsiderNTFSDataAttributeIndex is parsed; the check just below
            // returns early for every other one.
            short attributeDataOffset = BitConverter.ToInt16(dataBuffer, attributeStartIndex + 14);
            //!!!!Very Imp: To know a MFT Entry has multiple Data-Attributes
            if (dataAttributeCounter != ConfigurationSettings.ConsiderNTFSDataAttributeIndex)
                return true;

            //Non-Resident-State
            if (isResident == false && !isDirectory)
            {
                // The 64-bit values at attribute offsets 40 and 48 become SizeOnDisk and
                // ActualSize.
                startIndex = attributeStartIndex + 40;
                long sizeOnDisk = BitConverter.ToInt64(dataBuffer, startIndex);
                startIndex += 8;
                long actualSize = BitConverter.ToInt64(dataBuffer, startIndex);
                startIndex += 8;
                ulong totalAllocatedSize = BitConverter.ToUInt64(dataBuffer, startIndex);

                // Attribute offset 4 is the attribute's length (named dataRunOffset) and offset 32
                // the offset of the run list (named startOffsetDataRun).
                startIndex = attributeStartIndex + 4;
                int dataRunOffset = BitConverter.ToInt16(dataBuffer, startIndex);
                startIndex = attributeStartIndex + 32;
                short startOffsetDataRun = BitConverter.ToInt16(dataBuffer, startIndex);

                int totalAttributeLength = attributeStartIndex + startOffsetDataRun;
                List<DataRunAttribute> dataRuns = null;
                // ReadDataRun's second parameter is the end bound and its third the start, so the
                // runs are decoded from the start of the run list up to the attribute's end.
                if (ReadDataRun(dataBuffer, attributeStartIndex + dataRunOffset, totalAttributeLength, out dataRuns))
                {
                    if (dataRuns != null && dataRuns.Count > 0)
                    {
                        #region Folder
                        if (!isDirectory)
                        {

                            #region Patch Code
                            // Trims the runs so their total equals the actual size and splits long
                            // runs into chunks; an empty list comes back as null, which the check
                            // below handles.
                            DoDataRunSlices(actualSize, ref dataRuns);
                            #region VHD
                            if (dataRuns != null && dataRuns.Count > 0)
                            {
                                foreach (DataRunAttribute dataRun in dataRuns)
                                {
                                    if (m_VHDInternalData == null)
                                        m_VHDInternalData = new HashSet<long>();
                                    if (!m_VHDInternalData.Contains(dataRun.VCNOffset))
                                        m_VHDInternalData.Add(dataRun.VCNOffset);
                                }
                            }
                            #endregion
                            #endregion
                            (mftNode as SysFile).VMReaderStream = dataRuns;
                        }
                        #endregion
                    }
                }
                (mftNode as SysFile).IsDataResident = isResident;
                (mftNode as SysFile).ActualSize = actualSize;
                (mftNode as SysFile).SizeOnDisk = sizeOnDisk;
            }
            else
            {
                // Resident content: the size is the 32-bit content length at attribute offset 16,
                // SizeOnDisk is one record (1024), and VMReaderStream is the attribute's offset
                // within the record plus 24, where resident content begins when the attribute has
                // no name.
                if (!isDirectory)
                {
                    (mftNode as SysFile).IsDataResident = isResident;
                    (mftNode as SysFile).ActualSize = BitConverter.ToUInt32(dataBuffer, attributeStartIndex + 16);
                    (mftNode as SysFile).SizeOnDisk = 1024;
                    (mftNode as SysFile).ReaderStream = currentMFTRecordDiskOffset;
                    (mftNode as SysFile).VMReaderStream = currentMFTIndex + 24;
                }
            }
            return operationStatus;
        }

         
        /// <summary>
        /// Walks the entries of a resident attribute list from attribute offset 24, reading each
        /// entry's type and length and stepping by that length. For file-name entries it reads the
        /// record number but keeps nothing. The method returns false in every case.
        /// </summary>
        private bool ReadAttributeListData(long currentMFTRecordDiskOffset, int currentMFTRecord, int startIndex, ref byte[] dataBuffer, int attributeStartIndex, bool isDirectory, ref object mftNode, int dataAttributeCounter)
        {
            bool status = false;
            int attributeStarting = startIndex;
            if (dataBuffer[attributeStarting] == 0x00)
            {
                attributeStarting += 8;
                uint AttributeListLength = BitConverter.ToUInt32(dataBuffer, attributeStarting);
                attributeStarting += 4;
                ushort AttributeofAttributeList = BitConverter.ToUInt16(dataBuffer, attributeStarting);
                attributeStarting += 2;
                attributeStarting += 2;
                startIndex = attributeStartIndex + AttributeofAttributeList;
                uint totalAttributeListLength = (uint)attributeStarting + AttributeListLength;
                while (attributeStarting < totalAttributeListLength)
                {
                    if (_isStopScan)
                        break;
                    startIndex = attributeStarting;
                    uint AttributeListOfAttribute = BitConverter.ToUInt32(dataBuffer, startIndex);
                    startIndex += 4;
                    short lengthOfAttributeFromAL = BitConverter.ToInt16(dataBuffer, startIndex);
                    startIndex += 2;
                    if (AttributeListOfAttribute == 0x30)
                    {
                        startIndex += 2;//attributeNameLength
                        startIndex += 8;//Starting - VCN
                        int recordNumberofDataAttribute = BitConverter.ToInt32(dataBuffer, startIndex);//BaseFileReferenceNumberOfAttribute
                    }
                    attributeStarting += lengthOfAttributeFromAL;
                }
            }
            return status;
        }

        /// <summary>
        /// Accepts every multiple of 0x10 from 0x10 to 0x100, which are the sixteen standard NTFS
        /// attribute types; anything else, including the end marker, gives false.
        /// </summary>
        private bool IsValidAttributeIdentifier(uint attributeIdentifier)
        {
            bool status = false;
            #region Notes_Here
            switch (attributeIdentifier)
            {
                case 0x10:
                case 0x80:
                case 0xe0:
                case 0xd0:
                case 0x30:
                case 0xa0:
                case 0x20:
                case 0x90:
                case 0x100:
                case 0x40:
                case 0xf0:
                case 0xc0:
                case 0x50:
                case 0xb0:
                case 0x70:
                case 0x60:
                    {
                        status = true;
                        return status;
                    }
            }
            #endregion
            return status;
        }

        /// <summary>
        /// Trims the runs to the actual size, then splits every run longer than
        /// ConfigurationSettings.DefaultChunckSizeToWrite into chunks of that size. Example with
        /// 10000 bytes in one 12288-byte run and a chunk size of 4096: the run is trimmed to 10000,
        /// then split into 4096, 4096 and 1808 bytes. The result replaces the caller's list through
        /// ref; the method returns false in every case.
        /// </summary>
        private bool DoDataRunSlices(long actualSize, ref List<DataRunAttribute> dataRuns)
        {
            bool boolIsOperationSuccessfull = false;
            List<DataRunAttribute> newDataRuns = null;
            if (dataRuns == null)
                return boolIsOperationSuccessfull;
            
            long totalSizeOfDataRuns = 0;

            // With one run, its length is cut to the actual size when larger.
            if (dataRuns.Count == 1)
            {
                if (actualSize < dataRuns[dataRuns.Count - 1].ClusterLength)
                {
                    dataRuns[dataRuns.Count - 1].ClusterLength = actualSize;
                }
            }
            else
            {
                foreach (DataRunAttribute dataRun in dataRuns)
                {
                    if (_isStopScan)
                        break;
                    totalSizeOfDataRuns += dataRun.ClusterLength;
                }

                if (actualSize < totalSizeOfDataRuns)
                {
                    // With several runs, only the last is shortened: runs of 8192 and 8192 bytes
                    // for a size of 10000 give 16384 in total, so the last becomes 10000 - 8192 =
                    // 1808.
                    dataRuns[dataRuns.Count - 1].ClusterLength = actualSize - (totalSizeOfDataRuns - dataRuns[dataRuns.Count - 1].ClusterLength);
                }
            }

            foreach (DataRunAttribute dataRun in dataRuns)
            {
                if (_isStopScan)
                    break;
                long vcnOffsetForThisDataRun = dataRun.VCNOffset;

                // Chunk offsets advance by the chunk size from the run's start, so chunk n begins
                // n chunk sizes into the run.
                if (dataRun.ClusterLength > ConfigurationSettings.DefaultChunckSizeToWrite)
                {
                    long chunkCoveredUntilNow = 0;
                    while (chunkCoveredUntilNow < dataRun.ClusterLength)
                    {
                        if (_isStopScan)
                            break;
                        chunkCoveredUntilNow += ConfigurationSettings.DefaultChunckSizeToWrite;
                        DataRunAttribute newDataRun = new DataRunAttribute();
                        newDataRun.VCNOffset = vcnOffsetForThisDataRun;
                        newDataRun.ClusterLength = ConfigurationSettings.DefaultChunckSizeToWrite;
                        if (newDataRuns == null)
                            newDataRuns = new List<DataRunAttribute>();
                        newDataRuns.Add(newDataRun);
                        vcnOffsetForThisDataRun += ConfigurationSettings.DefaultChunckSizeToWrite;
                    }
                    if (chunkCoveredUntilNow > dataRun.ClusterLength)
                    {
                        if (newDataRuns != null && newDataRuns.Count > 0)
                        {
                            // The last chunk overshot the run, so it is cut to what remains: a
                            // 10000-byte run in 4096-byte chunks covers 12288, and the third chunk
                            // becomes 10000 - 8192 = 1808.
                            newDataRuns[newDataRuns.Count - 1].ClusterLength = dataRun.ClusterLength - (chunkCoveredUntilNow - ConfigurationSettings.DefaultChunckSizeToWrite);
                        }
                    }
                }
                else
                {
                    if (newDataRuns == null)
                        newDataRuns = new List<DataRunAttribute>();
                    newDataRuns.Add(dataRun);
                }
            }

            dataRuns = newDataRuns;
            return boolIsOperationSuccessfull;
        }

        //Obtaining RAW OFFSET in reference to the volume: Part1
        private bool ReadDataRun(byte[] dataBuffer, int attributeLength, int dataRunStartOffsetInMFTFileRecord, out List<DataRunAttribute> dataRuns)
        {
            //Obtaining RAW OFFSET in reference to the volume: Part1
            bool status = false;
            // Decodes an NTFS run list. Each run starts with a header byte whose low nibble counts
            // the length bytes and whose high nibble counts the offset bytes; both values are
            // little-endian, and offsets after the first are relative to the previous run.
            // Example: 21 18 34 56 gives 24 clusters (98304 bytes at 4096 per cluster) at cluster
            // 0x5634; a following 11 10 F0 gives 16 clusters at 0x5634 - 16. A zero header byte
            // ends the list, and runs without offset bytes are not added.
            dataRuns = null;
            try
            {
                while (dataRunStartOffsetInMFTFileRecord < attributeLength)
                {
                    if (_isStopScan)
                        break;
                    DataRunAttribute dataRun = new DataRunAttribute();
                    // The loop runs from the start argument up to the end argument; the parameter
                    // names are the other way round.
                    byte offsetFlag = dataBuffer[dataRunStartOffsetInMFTFileRecord];
                    dataRunStartOffsetInMFTFileRecord++;
                    if (offsetFlag == 0x00)
                    {
                        break;
                    }
                    //Required Bytes for representing the size: Cluster
                    byte lengthOfClusterLength = (byte)(offsetFlag & 0x0f);
                    //Required Bytes for representing the Starting Virtual Cluster
                    byte lengthOfStartingVirtualClusterNumber = (byte)((offsetFlag & 0xf0) >> 4);
                    //Obtaining the Cluster Size i.e number of clusters used: COnverting the Byte[] to uint, Good Knowledge of Byte[] to uint
                    if (lengthOfClusterLength > 0)
                    {
                        // The value bytes are copied into a zeroed 8-byte array so that one to
                        // eight little-endian bytes read as an unsigned 64-bit value.
                        byte[] byteDataRunAttribute = new byte[8];
                        try
                        {
                            Array.Copy(dataBuffer, dataRunStartOffsetInMFTFileRecord, byteDataRunAttribute, 0, lengthOfClusterLength);
                            dataRun.LogicalClusterLength = BitConverter.ToInt64(byteDataRunAttribute, 0);
                            dataRun.ClusterLength = dataRun.LogicalClusterLength * _currentPartitionInfo.BytesPerCluster;
                        }
                        catch (Exception ex)
                        {
                            LoggerInstance.Error(ex.Message);
                            LoggerInstance.Error(ex.StackTrace);
                        }
                    }
                    //Starting Index to obtain the VCN-Offset: (VC.S-Virtual_Cluster_Starting)
                    dataRunStartOffsetInMFTFileRecord += lengthOfClusterLength;

                    //Obtaining the VCN-Offset in relative to volume Starting: Converting the Byte[] to uint, Good Knowledge of Byte[] to uint
                    if (lengthOfStartingVirtualClusterNumber > 0)
                    {
                        byte[] byteDataRunAttributiii = new byte[8];
                        try
                        {
                            Array.Copy(dataBuffer, dataRunStartOffsetInMFTFileRecord, byteDataRunAttributiii, 0, lengthOfStartingVirtualClusterNumber);
                            dataRun.LogicalVCNOffsetInCluster = BitConverter.ToInt64(byteDataRunAttributiii, 0);
                            // Absolute disk offset: cluster number times bytes per cluster plus
                            // the partition offset, so cluster 0x5634 (22068) at 4096 bytes on a
                            // partition at 1048576 gives 91439104.
                            dataRun.VCNOffset = dataRun.LogicalVCNOffsetInCluster * _currentPartitionInfo.BytesPerCluster + _currentPartitionInfo.Offset;
                        }
                        catch (Exception ex)
                        {
                            LoggerInstance.Error(ex.Message);
                            LoggerInstance.Error(ex.StackTrace);
                        }
                        // The top bit of the most significant offset byte marks a negative delta;
                        // DoTwosComplement turns the zero-extended bytes into the delta's
                        // magnitude, which is later subtracted from the previous run.
                        if (dataBuffer[dataRunStartOffsetInMFTFileRecord + lengthOfStartingVirtualClusterNumber - 1] > 0x7F)//127
                        {
                            dataRun.OffsetRealtiveToPreviousOperation = DataRunAttribute.Operation.Reverse;
                            dataRun.LogicalVCNOffsetInCluster = DoTwosComplement(dataRun.LogicalVCNOffsetInCluster);
                            dataRun.VCNOffset = dataRun.LogicalVCNOffsetInCluster * _currentPartitionInfo.BytesPerCluster + _currentPartitionInfo.Offset;
                        }
                        else
                        {
                            dataRun.OffsetRealtiveToPreviousOperation = DataRunAttribute.Operation.Add;
                        }

                        if (dataRuns != null && dataRuns.Count > 0)
                        {
                            if (dataRun.OffsetRealtiveToPreviousOperation == DataRunAttribute.Operation.Add)
                            {
                                
                                // For a later run, the cluster numbers are summed and the absolute
                                // offset is rebuilt from the sum, which replaces the byte offset
                                // computed on this line.
                                dataRun.VCNOffset += dataRuns[dataRuns.Count - 1].VCNOffset;//Point1 dataRun.VCNOffset = startClusterForTheBaseDataRun+startClusterForTheCurrentDataRun;
                                dataRun.LogicalVCNOffsetInCluster += dataRuns[dataRuns.Count - 1].LogicalVCNOffsetInCluster;
                                dataRun.VCNOffset = dataRun.LogicalVCNOffsetInCluster * _currentPartitionInfo.BytesPerCluster + _currentPartitionInfo.Offset;

                            }
                            else if (dataRun.OffsetRealtiveToPreviousOperation == DataRunAttribute.Operation.Reverse)
                            {
                                //if reverse <-----Then subtract from the Previous VCN Offset
                                dataRun.VCNOffset = dataRuns[dataRuns.Count - 1].VCNOffset - dataRun.VCNOffset;//Another condition is Not Probable
                                dataRun.LogicalVCNOffsetInCluster = dataRuns[dataRuns.Count - 1].LogicalVCNOffsetInCluster - dataRun.LogicalVCNOffsetInCluster;
                                dataRun.VCNOffset = dataRun.LogicalVCNOffsetInCluster * _currentPartitionInfo.BytesPerCluster + _currentPartitionInfo.Offset;
                                if (dataRun.VCNOffset < 0)
                                {
                                    // A computed offset before the disk start throws; the outer
                                    // catch logs it, and the runs decoded before it are still
                                    // returned with a true result.
                                    throw new NotImplementedException("Unknown Sceneriofound i.e current Data Run negative offset");
                                }
                            }
                        }

                    }
                    //Starting Index to obtain the LCN On-Disk to get to know if it's not a trail run 
                    dataRunStartOffsetInMFTFileRecord += lengthOfStartingVirtualClusterNumber;
                    //Processing the Data-Run whose VCN-Offset is Available
                    {
                        //From the Base Data Run Creating its Next child
                        if (dataRuns == null)
                            dataRuns = new List<DataRunAttribute>();
                        // Only runs with offset bytes are listed, so runs with no location stored
                        // are dropped from the result.
                        if (lengthOfStartingVirtualClusterNumber > 0)
                        {
                            ReadDataRun(ref dataRun);
                            dataRuns.Add(dataRun);
                        }
                    }
                }
                // Returns true when at least one run was collected.
                if (dataRuns != null && dataRuns.Count > 0)
                    status = true;
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.Message);
                LoggerInstance.Error(ex.StackTrace);
            }
            return status;
        }

        /// <summary>
        /// Appends the run to its own DataRuns list, creating the list when null; the method
        /// returns true in every case.
        /// </summary>
        private bool ReadDataRun(ref DataRunAttribute currentDataRunAttribute)
        {
            bool f_boolRetuns = false;
            if (currentDataRunAttribute.DataRuns == null)
                currentDataRunAttribute.DataRuns = new List<DataRunAttribute>();
            currentDataRunAttribute.DataRuns.Add(currentDataRunAttribute);
            f_boolRetuns = true;

            return f_boolRetuns;
        }

        //Point1
        public long DoTwosComplement(long offset)
        {
            // Turns the zero-extended bytes of a negative run offset into the offset's magnitude.
            // The empty high nibbles are counted from the top byte down, the value is negated, and
            // that many high nibbles are cleared from the result. Example: a one-byte 0xF0 arrives
            // as 0xF0; seven zero bytes give 14 nibbles, -0xF0 is 0xFF…FF10, and clearing 14
            // nibbles leaves 0x10 = 16, matching 256 - 240. For the two bytes 0xFF00 it gives 256.
            byte[] offsetToInt = null;

            offsetToInt = BitConverter.GetBytes(offset);
            int assignIndex = offsetToInt.Length - 1;
            int numberOfZeroesToBeRemoved = 0;
            //Counting the number of zeroes == Redudant  Bytes in offset, if total Bits are greater than 8 then we have only removed some bits from present byte else we need to remove total byte as the result of >>2
            while (assignIndex >= 0)
            {
                if (_isStopScan)
                    break;
                // A byte with an empty high nibble adds one, and a second one if its low nibble is
                // also empty; the first byte with a non-empty high nibble ends the count.
                if ((offsetToInt[assignIndex] & 0xF0) == 0)
                {
                    numberOfZeroesToBeRemoved++;
                    if ((offsetToInt[assignIndex] & 0x0F) == 0)
                        numberOfZeroesToBeRemoved++;
                }
                else
                {
                    break;
                }
                assignIndex--;
            }
            //The Two Complement because of the Reverse Operation
            long twoComplement = ~offset + 1;
            //Now Getting the sub-MFTDataRun
            offsetToInt = BitConverter.GetBytes(twoComplement);
            assignIndex = offsetToInt.Length - 1;

            for (int index = 0; index < numberOfZeroesToBeRemoved; index++)
            {
                if (_isStopScan)
                    break;

                // Even steps clear the high nibble of the current byte and odd steps clear the low
                // nibble before moving to the next lower byte, so two steps zero one byte.
                if (index == 0 || index % 2 == 0)
                {
                    offsetToInt[assignIndex] &= (0x0F);
                }
                else
                {
                    offsetToInt[assignIndex] &= (0xF0);
                    assignIndex -= 1;
                }
            }

            twoComplement = (long)BitConverter.ToInt64(offsetToInt, 0);
            return twoComplement;
        }

        /// <summary>
        /// Returns false without recording anything; the callers in this class ignore the result.
        /// </summary>
        private bool Logging(object sysObject)
        {
            bool operationStatus = false;
            bool isLogging = true;
            return operationStatus;
        }

        /// <summary>
        /// Appends the partition label to the static report directory each time it is called, so
        /// two calls give "Reports\Label\Label\".
        /// </summary>
        private string GetDestinationReportPath()
        {
            AllCSVReportDirectoryPath = AllCSVReportDirectoryPath + _currentPartitionInfo.PartitionLabel + "\\";
            return AllCSVReportDirectoryPath;
        }

        /// <summary>
        /// Returns true when the directory already exists or was created; a creation failure is
        /// logged and gives false.
        /// </summary>
        private bool CreateDestinationReportPath(string reportPath)
        {
            bool status = Directory.Exists(reportPath);
            if (!status)
            {
                try
                {
                    DirectoryInfo info = Directory.CreateDirectory(reportPath);
                    status = info.Exists;
                }
                catch (Exception ex)
                {
                    LoggerInstance.Error("Failed to create path :" + reportPath);
                    LoggerInstance.Error(ex.StackTrace);
                }
            }
            return status;
        }

        /// <summary>
        /// Creates a writer for each report switched on, naming files after FAT16Reader's report
        /// directory, a timestamp from ConfigurationSettings and the partition label. Slot 0
        /// becomes "... - Scan Report(Failed Items).csv"; slots 1 to 7 are named after their
        /// ReportIndex value. The Orphans slot follows the orphan flag and every other slot the
        /// NTFS CSV flag. The method returns false when no report is switched on.
        /// </summary>
        private bool CreateCSVReports()
        {
            bool status = false;
            if (ConfigurationSettings.IsErrorReportsGenerated || ConfigurationSettings.IsCSVReportGeneratedForNTFS || ConfigurationSettings.IsReportGeneratedForOrphans)
            {
                // The backslashes of the configured directory are replaced by the platform's
                // separator so the path also works where the separator is '/'.
                string reportPath = FAT16Reader.AllCSVReportDirectoryPath.Replace('\\', Path.DirectorySeparatorChar) + ConfigurationSettings.GetDateTimeForReports() + " " + CurrentPartitionInfo.PartitionLabel.ToString() + " - Scan Report(";
                if (ConfigurationSettings.IsErrorReportsGenerated)
                    _csvWriter[0] = new PrinoVex.Storage.IO.CSVWriter(reportPath + "Failed Items).csv");
                for (int index = 1; index < _csvWriter.Length; index++)
                    if ((ConfigurationSettings.ReportIndex)index == ConfigurationSettings.ReportIndex.Orphans ? ConfigurationSettings.IsReportGeneratedForOrphans : ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                        _csvWriter[index] = new PrinoVex.Storage.IO.CSVWriter(reportPath + (ConfigurationSettings.ReportIndex)index + ").csv");
                _count++;
                status = true;
            }
            return status;
        }

        /// <summary>
        /// True when the parent number of the folder or file is a key of _allFolders; a null or
        /// empty dictionary, or any other object type, gives false.
        /// </summary>
        private bool IsParentAlreadyFoundIn(Dictionary<long, Dictionary<long, object>> allFolders, object child)
        {
            bool status = false;
            if (child is SysFolder)
            {
                SysFolder folder = child as SysFolder;
                if (allFolders != null && allFolders.Count > 0 && allFolders.ContainsKey(folder.ParentFolderID))
                    status = true;
            }
            else if (child is SysFile)
            {
                SysFile file = child as SysFile;
                if (allFolders != null && allFolders.Count > 0 && allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    status = true;
            }
            return status;
        }

        /// <summary>
        /// True when the folder's parent number is a key of the pending set; a null or empty set
        /// gives false.
        /// </summary>
        private bool IsParentPending(Dictionary<long, SysFolder> pendingFolders, SysFolder child)
        {
            bool status = false;
            if (pendingFolders != null && pendingFolders.Count > 0 && pendingFolders.ContainsKey(child.ParentFolderID))
                status = true;
            return status;
        }

        /// <summary>
        /// Builds FolderPath for a folder or file by climbing the parents already in _allFolders,
        /// starting from the orphan folder when the parent is unknown. Paths start
        /// "\Label(Letter)\Partition(NTFS)". Each folder records the node numbers and names along
        /// its climb in PathSequence, which throws on a repeated number; files also append the path
        /// to FilePath. Exceptions are logged. The method returns true only on the climbing
        /// branches, and the callers in this class ignore the result.
        /// </summary>
        private bool ReadPath(object mftNode)
        {
            #region NOTES
            //Note//RootNode Has:Parent-Folder-Node-Number equals to Folder-Node-Number
            //UsingMFT Enties for Generating Path 
            #endregion
            bool status = false;
            try
            {
                if (mftNode is SysFolder)
                {
                    SysFolder sysFolder = mftNode as SysFolder;
                    if (sysFolder.PathSequence == null)
                        sysFolder.PathSequence = new Dictionary<long, string>();

                    // A folder directly under the root needs no climb: the root itself maps to
                    // "\Data(D:)\Partition(NTFS)", and any other child maps to that plus "\" and
                    // its own name.
                    if (sysFolder.ParentFolderID == RootFolderNodeNumberInNTFS)
                    {
                        if (sysFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                        {
                            sysFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\Partition(NTFS)";
                        }
                        else
                        {
                            sysFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\Partition(NTFS)\" + sysFolder.Name;
                        }
                        sysFolder.PathSequence.Add(sysFolder.FolderID.FolderNodeNumber, sysFolder.Name);
                        if (_allFolders.ContainsKey(sysFolder.ParentFolderID))
                        {
                            sysFolder.PathSequence.Add(sysFolder.ParentFolderID, (_allFolders[sysFolder.ParentFolderID][sysFolder.ParentFolderID] as SysFolder).Name);
                        }
                    }
                    else
                    {
                        status = true;
                        string path = "";
                        // Fallback start is the orphan folder; without it this indexer throws,
                        // which is why the orphan folder must exist before non-root entries are
                        // added.
                        SysFolder currentParentFolder = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(sysFolder.ParentFolderID))
                            currentParentFolder = _allFolders[sysFolder.ParentFolderID][sysFolder.ParentFolderID] as SysFolder;

                        sysFolder.PathSequence.Add(sysFolder.FolderID.FolderNodeNumber, sysFolder.Name);
                        // Climbs towards the root, prepending each ancestor's name. Folder "b"
                        // under "a" under the root gives "\Data(D:)\Partition(NTFS)\a\b".
                        while (status)
                        {
                            if (_isStopScan)
                                break;
                            if (currentParentFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                            {
                                sysFolder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\Partition(NTFS)" + path + @"\" + sysFolder.Name;
                                sysFolder.PathSequence.Add(currentParentFolder.FolderID.FolderNodeNumber, currentParentFolder.Name);
                                break;
                            }
                            path = @"\" + currentParentFolder.Name + path;
                            sysFolder.PathSequence.Add(currentParentFolder.FolderID.FolderNodeNumber, currentParentFolder.Name);
                            if (_allFolders.ContainsKey(currentParentFolder.ParentFolderID))
                                currentParentFolder = _allFolders[currentParentFolder.ParentFolderID][currentParentFolder.ParentFolderID] as SysFolder;
                            else
                            {
                                // An ancestor whose parent is not in the tree ends the climb; its
                                // stored path is reused and the names collected below it are
                                // appended. For folder "c" under "b", with b's parent unknown, the
                                // path is b's FolderPath plus "\c".
                                sysFolder.FolderPath = currentParentFolder.FolderPath + path.Substring(currentParentFolder.Name.Length + 1) + @"\" + sysFolder.Name;
                                sysFolder.PathSequence.Add(currentParentFolder.FolderID.FolderNodeNumber, currentParentFolder.Name);
                                break;
                            }
                        }
                        status = true;
                    }
                }
                else if (mftNode is SysFile)
                {
                    SysFile sysFile = mftNode as SysFile;

                    // Files start from their parent folder, with the orphan folder as fallback
                    // when the parent is unknown.
                    SysFolder currentParentFolder = _allFolders[-1][-1] as SysFolder;
                    if (_allFolders.ContainsKey(sysFile.FileID.ParentFolderID.FolderNodeNumber))
                    {
                        currentParentFolder = _allFolders[sysFile.FileID.ParentFolderID.FolderNodeNumber][sysFile.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                    }
                    // The root's parent is itself and the orphan folder's parent is the root, so
                    // files in either take this short branch: an orphan file gets
                    // "\Data(D:)\Partition(NTFS)\Orphan-Folder\name".
                    if (currentParentFolder.ParentFolderID == RootFolderNodeNumberInNTFS)
                    {
                        if (currentParentFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                        {
                            sysFile.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\Partition(NTFS)\" + sysFile.Name;
                        }
                        else
                        {
                            sysFile.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\Partition(NTFS)\" + currentParentFolder.Name + @"\" + sysFile.Name;
                        }
                    }
                    else
                    {
                        status = true;
                        string path = "";
                        // The climb starts at the grandparent, because the parent's name is
                        // appended separately when the path is built.
                        SysFolder currentFolder = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(currentParentFolder.ParentFolderID))
                            currentFolder = _allFolders[currentParentFolder.ParentFolderID][currentParentFolder.ParentFolderID] as SysFolder;

                        while (status)
                        {
                            if (_isStopScan)
                                break;
                            if (currentFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS)
                            {
                                sysFile.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + CurrentPartitionInfo.PartitionLetter + ")" + @"\Partition(NTFS)" + path + @"\" + currentParentFolder.Name + @"\" + sysFile.Name;
                                break;
                            }
                            path = @"\" + currentFolder.Name + path;
                            if (_allFolders.ContainsKey(currentFolder.ParentFolderID))
                                currentFolder = _allFolders[currentFolder.ParentFolderID][currentFolder.ParentFolderID] as SysFolder;
                            else
                            {
                                // Same reuse as for folders when an ancestor's parent is unknown:
                                // that ancestor's stored path, the collected names, the parent's
                                // name and the file name.
                                sysFile.FolderPath = currentFolder.FolderPath + path.Substring(currentFolder.Name.Length + 1) + @"\" + currentParentFolder.Name + @"\" + sysFile.Name;
                                break;
                            }
                        }
                        status = true;
                    }
                    if (sysFile.FilePath == null)
                        sysFile.FilePath = new List<string>();
                    // FilePath gathers each full path computed for the file, and AddFile creates
                    // the list beforehand.
                    sysFile.FilePath.Add(sysFile.FolderPath);
                }
            }
            catch (System.Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.Message);
            }
            return status;
        }

        /// <summary>
        /// Places a file under a known parent or holds it as pending. An accepted file goes through
        /// AddFile, fires eFileFoundEvent and, when CSV reports are on, gets a row in slot 1. A
        /// file with an unknown parent waits in _allPendingFiles under its number.
        /// </summary>
        private void RaiseFileFoundEvent(SysFile file)
        {
            bool operationStatus = false;
            bool addedToOrphanSysFileEntries = false;
            bool hasDuplicateFiles = false;
            if (file != null)
            {
                if (_allFiles == null)
                    _allFiles = new HashSet<long>();
                // Moves the file to a synthetic number while its number is taken, so the number is
                // free by the time of the check below.
                while (_allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    file.FileID.FileNodeNumber = _mftNodeNumber++;
                }

                // Accepted when its parent is the root number or a folder already placed.
                if ((file.FileID.ParentFolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS || _allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber)) && !_allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    if (!AddFile(file, ref _allFiles))
                        return;

                    operationStatus = true;
                    //RaiseFile Event
                    if (eFileFoundEvent != null)
                    {
                        eFileFoundEvent(file);
                        Logging(file);
                    }
                }
                else
                {
                    // Pending files are keyed by file number; while one waits, a second file with
                    // the same number is not stored.
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<long, SysFile>();
                    addedToOrphanSysFileEntries = true;
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }
                    //1st Case - File Already exists in AllFileEntries
                    //2nd Case - Drive Completely Parsed and we still end-up with all Orphan-Files
                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<long, SysFile>();
                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        hasDuplicateFiles = true;
                    }
                }

                if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                {
                    if (operationStatus)
                    {
                        _csvWriter[1].AddRow(file);
                    }
                }
            }
        }

        /// <summary>
        /// Places a folder or holds it as pending. It is accepted when its own number is the root
        /// number, its parent is the root, or its parent is already placed; this is how the root,
        /// orphan and Raw Files folders go in at once. Accepted folders fire eFolderFoundEvent and,
        /// when CSV reports are on, get a row in slot 2. Exceptions are logged.
        /// </summary>
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            bool operationStatus = false;
            bool addedToOrphanSysFolderEntries = false;
            bool hasDuplicateFolders = false;
            try
            {
                if (folder != null)
                {
                    if (_allFolders == null)
                        _allFolders = new Dictionary<long, Dictionary<long, object>>();

                    // Moves the folder to a synthetic number while its number is taken, so the
                    // acceptance check below finds its number free.
                    while (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        folder.FolderID.FolderNodeNumber = _mftNodeNumber++;
                    }

                    if ((folder.FolderID.FolderNodeNumber == RootFolderNodeNumberInNTFS || folder.ParentFolderID == RootFolderNodeNumberInNTFS || _allFolders.ContainsKey(folder.ParentFolderID)) && !_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (!AddFolder(folder, ref _allFolders))
                            return;

                        //RaiseFolder Event
                        if (eFolderFoundEvent != null)
                        {
                            eFolderFoundEvent(folder);
                            Logging(folder);
                        }
                        operationStatus = true;
                    }
                    else
                    {
                        // Pending folders are keyed by folder number; while one waits, a second
                        // folder with the same number is not stored.
                        if (_allPendingFolders == null)
                            _allPendingFolders = new Dictionary<long, SysFolder>();

                        addedToOrphanSysFolderEntries = true;
                        if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        }
                        else
                            addedToOrphanSysFolderEntries = true;
                        //1st Case - Folder Already exists in AllFolderEntries
                        //2nd Case - Drive Completely Parsed and we still end-up with all Orphan-Folders
                        if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            if (_allDuplicateFolders == null)
                                _allDuplicateFolders = new Dictionary<long, SysFolder>();
                            _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                            hasDuplicateFolders = true;
                        }
                    }

                    if (ConfigurationSettings.IsCSVReportGeneratedForNTFS)
                    {
                        if (operationStatus)
                        {
                            _csvWriter[2].AddRow(folder);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.Message);
                LoggerInstance.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Empties the tree, pending and duplicate collections and the raw-offset map, and sets
        /// _count, the byte counter and the synthetic numbering back to their start values.
        /// RegisteredPath is cleared but kept. _nodeIterator, _noNameFileNameIter,
        /// m_boolIsRawFilesNodeCreated, m_VHDInternalData and the report writers are left as they
        /// are.
        /// </summary>
        private void Reset()
        {
            if (m_longRawFileOffset != null && m_longRawFileOffset.Count > 0)
                m_longRawFileOffset.Clear();
            m_longRawFileOffset = null;
            
            #region finalscan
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
            _count = 0;
            _currentBytesRead = 0;
            _mftNodeNumber = 0xFFFFffff;
            #endregion
        }

        /// <summary>
        /// Sets the volatile flag polled by the scan loops; each loop breaks at its next check, so
        /// work already started finishes its current step. NormalScan, FormattedScan and
        /// GetFolderObjects clear the flag again.
        /// </summary>
        public void StopScan()
        {
            _isStopScan = true;
        }
        #endregion

        #region FileSystemReader_Members

        /// <summary>
        /// This and the following reader-interface members, except ProcessPendingEntries, throw
        /// NotImplementedException when called.
        /// </summary>
        public bool DeSerialize(string p_filePath)
        {
            throw new System.NotImplementedException();
        }

        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new System.NotImplementedException();
        }

        public List<SysFile> GetRootDirectoryFiles()
        {
            throw new System.NotImplementedException();
        }

        public bool SaveFile(object p_objParam)
        {
            throw new System.NotImplementedException();
        }

        public bool Serialize(string p_filePath)
        {
            throw new System.NotImplementedException();
        }

        public void GetAllFiles()
        {
            throw new System.NotImplementedException();
        }

        private Exception NullReferenceException(string p)
        {
            throw new System.NotImplementedException();
        }

        // p_objFileID - This is the file unique identifier (file node number)
        //in our case the MFT record number.
        // p_btBuffer - this is the buffer to read into
        //p_lngOffset - this is the offset into the file where the reading should start
        //p_intSize - this is how many bytes should be read
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Runs the two pending passes outside a scan, folders first so files can find their
        /// parents.
        /// </summary>
        public void ProcessPendingEntries()
        {
            ProcessPendingMFTFolderEntries(null);
            ProcessPendingMFTFileEntries(null);
        }
        #endregion
    }
}
