/*
 * Recovers files from a partition by carving its raw bytes rather than reading file-system
 * structures. FormattedScan first emits a root folder (node 5) and an orphan folder (node -1).
 * ProcessRawFiles then reads the partition in 32 MiB chunks, tests each 4096-byte block for a
 * known signature and lets RawDataReader build a SysFile from it, filing it under a per-extension
 * folder beneath a Raw Files folder. Every folder and file passes through RaiseFolderFoundEvent or
 * RaiseFileFoundEvent, which register it in _allFolders, _allFiles and RegisteredPath before
 * raising the public events. ReadPath builds display paths by walking parent links in _allFolders,
 * so a parent must be registered before its children.
 */
#region Namespace
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using PrinoVex.Storage;
using PrinoVex.Storage.IO;
using CDT.FileSystemReader;
using CDT.FileSystemItems;
using PrinoVex.IO;
#endregion

namespace PrinoVex.Storage
{
    public class APFSReader : IFileSystemReader
    {
        #region Variables

        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(APFSReader));
        private StorageReader _storageReaderInstance;
        private PartitionInfo _currentPartitionInfo;
        private SysStorageReader _sysStorageReaderInstance;
        /// <summary>
        /// Two slots indexed by ReportTypes.FolderNodes and ReportTypes.FileNodes; each slot is
        /// checked for null before a row is written, so a missing writer just means no CSV row.
        /// </summary>
        private CSVWriter[] _csvWriter = new CSVWriter[2];
        /// <summary>
        /// Volatile so a StopScan call from another thread is seen by the scan loops, which test it
        /// before each chunk, before each 4 KB block and inside the ReadPath walks.
        /// </summary>
        private volatile bool _isStopScan;

        /// <summary>
        /// Set once the Raw Files folder has been emitted, so ProcessRawFiles creates that folder
        /// lazily, on the first carved file only.
        /// </summary>
        private bool m_boolIsRawFilesNodeCreated;

        /// <summary>
        /// Next node number for a carved file; AssignParentFolderToFile hands out 1, 2, 3 … and
        /// increments it once per file.
        /// </summary>
        private long _nodeIterator = 1;
        /// <summary>
        /// Source of replacement node numbers when a requested folder or file number is already
        /// taken; the first collision gets 4294967295, the next 4294967296, and so on.
        /// </summary>
        private long _mftNodeNumber = 4294967295;
        /// <summary>
        /// Node numbers of every registered file, used to renumber a file whose number is already
        /// taken.
        /// </summary>
        private HashSet<long> _allFiles;        //To detect duplicate file
        /// <summary>
        /// Every FolderPath accepted by AddFile or AddFolder; a later folder or file whose computed
        /// path equals any entry here is rejected. The list is scanned linearly.
        /// </summary>
        private List<string> RegisteredPath;        //To detect duplicate file
        /// <summary>
        /// Node number of the top "Partition" folder; items whose parent is this number are
        /// accepted without looking the parent up.
        /// </summary>
        public const long RootFolderNodeNumberInRAW = 5;
        /// <summary>
        /// Keyed by folder node number. The inner dictionary holds the folder object under its own
        /// node number plus the files filed under it, so _allFolders[n][n] is how ReadPath fetches
        /// folder n.
        /// </summary>
        private Dictionary<long, Dictionary<long, object>> _allFolders; //To Save All Folders Present in Drive , Seq Wise Foldr Nodes Array

        //To Handle Duplicate Data
        private Dictionary<long, SysFolder> _allDuplicateFolders;
        /// <summary>
        /// Files whose parent folder was not yet registered when they arrived, keyed by node
        /// number; the first file per number is kept.
        /// </summary>
        private Dictionary<long, SysFile> _allPendingFiles;
        /// <summary>
        /// Folders whose parent was not yet registered, keyed by node number; the first folder per
        /// number is kept.
        /// </summary>
        private Dictionary<long, SysFolder> _allPendingFolders;        
       
        private Dictionary<long, SysFile> _allDuplicateFiles;

        #endregion

        #region Events

        public event DelFileFound eFileFoundEvent;
        public event DelFolderFound eFolderFoundEvent;
        public event DelGetBuffer eGetBufferEvent;
        public event UpdatePercent eUpdatePercent;
        public event DelGetActualOffset eGetActualOffset;

        #endregion

        #region Constructor

        /// <summary>
        /// Both storageReaderInstance and partitionInfo must be non-null or the constructor throws;
        /// sysStorageReaderInstance is stored as given and is the reader ProcessRawFiles uses for
        /// every chunk.
        /// </summary>
        public APFSReader(StorageReader storageReaderInstance, PartitionInfo partitionInfo, SysStorageReader sysStorageReaderInstance)
        {
            // Loads the log4net configuration on each construction before anything is logged.
            log4net.Config.DOMConfigurator.Configure();
            if (storageReaderInstance == null || partitionInfo == null)
                throw new NotImplementedException("Parameters null exception");

            _storageReaderInstance = storageReaderInstance;
            _currentPartitionInfo = partitionInfo;
            _sysStorageReaderInstance = sysStorageReaderInstance;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the ReaderId of the current partition; every FolderID and FileID built
        /// in this class takes it as its first argument.
        /// </summary>
        public string ReaderID
        {
            get { return _currentPartitionInfo.PartitionID.ReaderId; }
            set { _currentPartitionInfo.PartitionID.ReaderId = value; }
        }
        /// <summary>
        /// Offset is the absolute byte position where ProcessRawFiles starts scanning.
        /// </summary>
        public long PartitionOffset
        {
            get { return _currentPartitionInfo.Offset; }
            set
            {
                bool bExists = false;
                if (_currentPartitionInfo == null) _currentPartitionInfo = new PartitionInfo();
                else _currentPartitionInfo.Offset = value;
            }
        }

        public SysStorageReader CurrentSysStorageReaderInstance
        {
            get { return _sysStorageReaderInstance; }
        }

        #endregion

        #region Functions

        public List<SysFile> GetRootDirectoryFiles()
        {
            throw new NotImplementedException();
        }

        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new NotImplementedException();
        }

        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Derives the reader id from the boot sector and sets sector and cluster sizes; returns
        /// true only when the first eight bytes are not all zero.
        /// </summary>
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo, Dictionary<string, Dictionary<string, string>> partitionDetails)
        {
            bool rtnValue = false;
            LoggerInstance.Error("In APFS partition Information");
            int iOffset = 0;
            Byte[] bSector = currentPartitionInfo.BootSector;
            // The first eight bytes are read as a little-endian UInt64 and written as uppercase
            // hex without leading zeros.
            String strpartitionID = System.BitConverter.ToUInt64(bSector, 0).ToString("X");

            if (strpartitionID != "0")
            {
                // Left-pads to eight hex digits; for example 0xABC gives "ABC", the loop runs 8 -
                // 3 = 5 times and the id becomes "00000ABC". Strings already eight or more digits
                // long are kept as they are.
                if (strpartitionID.Length != 8)
                    for (int iCount = 8 - strpartitionID.Length, i = 0; i < iCount; i++)
                    {
                        strpartitionID = "0" + strpartitionID;
                    }

                currentPartitionInfo.PartitionID.ReaderId = strpartitionID;
                rtnValue= true;
            }
            // Sector size is fixed at 512, and the cluster size comes from the UInt32 at byte 36
            // of the boot sector, whether or not an id was found.
            iOffset = iOffset + 36;
            currentPartitionInfo.BytesPerSectors = 512;
            currentPartitionInfo.BytesPerCluster = (long)System.BitConverter.ToUInt32(bSector, iOffset);
            
            return rtnValue;
        }

        /// <summary>
        /// Resets the stop flag, then runs the steps in a fixed order: root folder, orphan folder,
        /// raw carving. The orphan folder must exist before any path is built, because ReadPath
        /// falls back to _allFolders[-1]. Every path returns true, including after an exception.
        /// </summary>
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            bool rtnValue = false;
            _isStopScan = false;
            try
            {
                if (CreateRootFolder())
                {
                    if (this.CreateOrphanFolder())
                    {
                        this.ProcessRawFiles();
                        // Raises the stop flag once carving finishes, which also sets
                        // RawDataReader's flag.
                        this.StopScan();
                        return true;
                    }
                }
                else
                    rtnValue = true;

            }
            catch (Exception)
            {
            }
            return rtnValue = true;
            
        }

        /// <summary>
        /// Create APFS Parent Fodler
        /// </summary>
        /// <returns></returns>
        private bool CreateRootFolder()
        {
            // Registers node 5 with parent 5, so RaiseFolderFoundEvent accepts it even though
            // _allFolders is empty. AddFolder then renames it "Partition (ApFS)", and ReadPath
            // replaces the path set below with "\Label(Letter)\Partition(ApFS)".
            bool rtnValue = true;
            SysFolder folder = new SysFolder();
            folder.Name = "Partition";
            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + folder.Name + "(ApFS)";
            folder.FolderType = SysFolderType.Deleted;
            FolderID objFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RootFolderNodeNumberInRAW.ToString());
            folder.FolderID = objFolderID;
            objFolderID.FolderNodeNumber = RootFolderNodeNumberInRAW;
            folder.ParentFolderID = RootFolderNodeNumberInRAW;
            RaiseFolderFoundEvent(folder);
            return rtnValue;
        }

        public bool Serialize(string p_filePath)
        {
            throw new NotImplementedException();
        }

        public void GetAllFiles()
        {
            throw new NotImplementedException();
        }

        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the same carving scan as FormattedScan and ignores its result.
        /// </summary>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            this.FormattedScan(p_objScanParams);
            return true;
        }

        /// <summary>
        /// Create OrphanFolder
        /// </summary>
        /// <returns></returns>
        private bool CreateOrphanFolder()
        {
            // The orphan folder takes node -1 under the root. ReadPath looks up
            // _allFolders[-1][-1] whenever a parent is missing, so this folder has to be
            // registered before any deeper folder or any file.
            bool rtnValue = true;
            SysFolder folder = new SysFolder();
            folder.Name = "Orphan-Folder";
            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + folder.Name;
            folder.FolderType = SysFolderType.Deleted;
            FolderID objFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-1).ToString());
            objFolderID.FolderNodeNumber = -1;
            folder.FolderID = objFolderID;
            folder.ParentFolderID = RootFolderNodeNumberInRAW;
            RaiseFolderFoundEvent(folder);
            return rtnValue;
        }

        /// <summary>
        /// Registers a folder and raises eFolderFoundEvent, or parks it as pending when its parent
        /// is unknown. Errors are logged and swallowed, so a caller cannot tell whether the folder
        /// was accepted.
        /// </summary>
        private void RaiseFolderFoundEvent(SysFolder folder)
        {            
            bool blnIsFolder = false, blnIsPending = false, blnIsDuplicateFound=false;
            try
            {
                if(folder!=null)
                {
                    // Created lazily, so the first folder, normally the root, sets up the map.
                    if (_allFolders == null) _allFolders = new Dictionary<long, Dictionary<long, object>>();
                    
                    // Takes the next number from _mftNodeNumber while the requested number is in
                    // use; if node 5 already exists, a second folder asking for 5 becomes
                    // 4294967295.
                    while (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        folder.FolderID.FolderNodeNumber = _mftNodeNumber++;

                    // Accepted when the folder is the root, hangs directly under the root, or has
                    // a registered parent; otherwise it goes to the pending branch below.
                    if ((folder.FolderID.FolderNodeNumber == RootFolderNodeNumberInRAW || folder.ParentFolderID == RootFolderNodeNumberInRAW 
                        || _allFolders.ContainsKey(folder.ParentFolderID) ) && !_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        // AddFolder returns false when the computed path is already registered; in
                        // that case no event is raised and no CSV row is written.
                        if (!AddFolder(folder, ref _allFolders)) return;
                        else
                        {
                            if (eFolderFoundEvent != null)
                            {
                                this.eFolderFoundEvent(folder);
                                this.Logging(folder);
                            }
                        }
                        blnIsFolder = true;
                    }
                    else
                    {
                        if (_allPendingFolders == null) _allPendingFolders = new Dictionary<long, SysFolder>();
                        blnIsPending = true;
                        if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                            _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        else
                            blnIsPending = true;

                        if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            if (_allDuplicateFolders == null) _allDuplicateFolders = new Dictionary<long, SysFolder>();

                            _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                            blnIsDuplicateFound = true;
                        }
                    }
                    // Only accepted folders get a CSV row; pending ones do not.
                    if (ConfigurationSettings.IsCSVReportGeneratedForRAW)
                    {
                        if (blnIsFolder)
                        {
                            if (_csvWriter[(int)ReportTypes.FolderNodes] != null)
                                _csvWriter[(int)ReportTypes.FolderNodes].AddRow(folder);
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
        /// Create Raw file
        /// </summary>
        /// <returns></returns>
        private bool CreateRawFilesDirectory()
        {
            // Registers the Raw Files folder under the root with node RawDataReader.RawFolderID,
            // which is the parent number CreateExtensionFolder gives every extension folder. The
            // path set here is replaced by ReadPath during registration.
            bool rtnValue = true;
            SysFolder folder = new SysFolder();
            folder.Deleted = true;
            folder.Name = "Raw Files";
            folder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\" + folder.Name;
            folder.FolderType = SysFolderType.Deleted;
            FolderID objFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.RawFolderID.ToString());
            objFolderID.FolderNodeNumber = RawDataReader.RawFolderID;
            folder.FolderID = objFolderID;
            folder.ParentFolderID = RootFolderNodeNumberInRAW;
            RaiseFolderFoundEvent(folder);

            m_boolIsRawFilesNodeCreated = true;
            return rtnValue;
        }

        /// <summary>
        /// Walks the partition from Offset to 512 bytes before its end, carving a file at each 4 KB
        /// block whose bytes match a signature.
        /// </summary>
        private void ProcessRawFiles()
        {
            HashSet<long> _hashExtensionFiles = null; // to save current files already inserted in the hashlist.
            int iProgress = 0;
            bool res = false;

            // The last 512 bytes of the partition are excluded from the loop bound.
            long sectorEnd = _currentPartitionInfo.Offset + _currentPartitionInfo.TotalSpace - (512);
            long start = _currentPartitionInfo.Offset;            
            int extPatern,locPatern;
            byte[] btData = null;
            byte[] b4KB = null;
            try
            {
                while (start < sectorEnd)
                {
                    btData = null;
                    // check for cancel request
                    if (_isStopScan)
                        return;
                    // Requests 33554432 bytes (32 MiB) per call; on a failed read btData stays
                    // null and the chunk is skipped.
                    if (this._sysStorageReaderInstance.Read(out btData, start, 33554432))
                    {
                        locPatern = 0;
                        // One 4 KB buffer per chunk, overwritten for each block;
                        // FileTypeSignatures receives it by ref.
                        b4KB = new byte[4096];
                        // Steps through the chunk in 4096-byte blocks, so a signature is only
                        // found when it starts on a 4 KB boundary relative to the chunk start.
                        for (; locPatern < btData.Length; locPatern += 4096)
                        {
                            // check for cancel request
                            if (_isStopScan)
                                return;
                            try
                            {
                                System.Array.Copy(btData, locPatern, b4KB, 0, 4096);
                            }
                            catch (Exception)
                            {
                                ;
                            }
                            // check for file signature
                            if (FileTypeSignatures.IsRawDataFound(ref b4KB, out extPatern))
                            {
                                // Passes the absolute offset of the block so that RawDataReader
                                // can skip an offset it has already handled.
                                if (RawDataReader.CheckDuplication(start + locPatern))
                                {
                                    SysFile fileFromRaw = null;

                                    // Builds the file from that offset using the partition's
                                    // cluster size; extPatern is passed by ref and is the type id
                                    // used for the folder lookups below.
                                    if (RawDataReader.GenerateFileFromRawData(_sysStorageReaderInstance, _currentPartitionInfo.BytesPerCluster, start + locPatern, out fileFromRaw, ref extPatern, ref _hashExtensionFiles))
                                        {
                                            res = true;
                                        // The Raw Files folder must exist before any extension
                                        // folder, because extension folders name it as their
                                        // parent.
                                        if (!m_boolIsRawFilesNodeCreated) res = CreateRawFilesDirectory();
                                        if (res)
                                        {
                                            // The extension folder is created once per type; if
                                            // creating it fails, the file is not filed at all.
                                            if (!RawDataReader.CheckIfFolderForExtensionIsCreated(extPatern, ref _allFolders))
                                            {
                                                if (CreateExtensionFolder(extPatern, fileFromRaw.Name))
                                                AssignParentFolderToFile(extPatern, fileFromRaw);
                                            }
                                            else
                                                AssignParentFolderToFile(extPatern, fileFromRaw);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Advances by the bytes actually read, or by a full 32 MiB after a failed
                    // read, so an unreadable region is stepped over instead of retried.
                    start = start + (btData != null ? btData.Length : 33554432);

                    if (eUpdatePercent != null)
                    {
                        // Uses the absolute position and then halves it, so carving reports at
                        // most about 50. For example, with Offset 0 and sectorEnd of 1 GiB, start
                        // = 512 MiB gives (50) / 2 = 25.
                        iProgress = (int)((start * 100d) / sectorEnd) / 2;

                        if (iProgress > 0 && iProgress <= 100)
                            eUpdatePercent(iProgress);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.Message);
            }
        }

        /// <summary>
        /// Numbers a carved file from _nodeIterator and sets its parent to InverseID of its type
        /// id, the same node number CreateExtensionFolder gave that type's folder.
        /// </summary>
        private void AssignParentFolderToFile(int p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            long lngFolderID = -1;
            lngFolderID = RawDataReader.InverseID(p_intFileTypeID);
            f_objFileFromRaw.Deleted = true;
            f_objFileFromRaw.FileID = new FileID();
            f_objFileFromRaw.FileID.FileNodeNumber = _nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), lngFolderID.ToString());
            _nodeIterator++;
            // Hidden files are filtered out here and never reach RaiseFileFoundEvent.
            if (IsMFTEntryShown(f_objFileFromRaw))
                RaiseFileFoundEvent(f_objFileFromRaw);
        }

        /// <summary>
        /// Registers a file and raises eFileFoundEvent when its parent is the root or a registered
        /// folder; otherwise the file is parked as pending.
        /// </summary>
        private void RaiseFileFoundEvent(SysFile file)
        {
            bool blnIsFile = false, blnIsPending = false, blnIsDuplicateFound = false;
            if (file != null)
            {
                if (_allFiles == null) _allFiles = new HashSet<long>();
                // Renumbers from _mftNodeNumber while the number is already used by a registered
                // file.
                while (_allFiles.Contains(file.FileID.FileNodeNumber))
                        file.FileID.FileNodeNumber = _mftNodeNumber++;

                if ((file.FileID.ParentFolderID.FolderNodeNumber == RootFolderNodeNumberInRAW || _allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    && (!_allFiles.Contains(file.FileID.FileNodeNumber)))
                {
                    // AddFile computes the path and rejects a file whose path is already
                    // registered; such a file produces no event and no CSV row.
                    if (!AddFile(file, ref _allFiles)) return;
                    blnIsFile = true;

                    if (eFileFoundEvent != null)
                    {
                        this.eFileFoundEvent(file);
                        this.Logging(file);
                    }
                }
                else
                {
                    if (_allPendingFiles == null) _allPendingFiles = new Dictionary<long, SysFile>();

                    blnIsPending = true;
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null) _allDuplicateFiles = new Dictionary<long, SysFile>();
                        
                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        blnIsDuplicateFound = true;
                    }
                }
                if (ConfigurationSettings.IsCSVReportGeneratedForRAW)
                {
                    if (blnIsFile)
                    {
                        if (_csvWriter[(int)ReportTypes.FileNodes] != null)
                            _csvWriter[(int)ReportTypes.FileNodes].AddRow(file);
                    }
                }

            }


       }


        /// <summary>
        /// Builds the file's path through ReadPath, rejects it if that path is already registered,
        /// then files it in its parent's inner dictionary and records both its node number and its
        /// path.
        /// </summary>
        private bool AddFile(SysFile file, ref HashSet<long> allFiles)
        {
            bool AddFile = false;

            if (file != null)
            {
                if (allFiles == null) allFiles = new HashSet<long>();
                if (file.FilePath == null) file.FilePath = new List<String>();
                // Sets FolderPath and appends it to FilePath; the duplicate check below compares
                // that result, so two carved files whose name and folder match keep only the
                // first.
                ReadPath(file);
                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (String strPath in RegisteredPath)
                    {
                        if (String.Equals(strPath, file.FolderPath)) return false;
                    }
                }

                while (allFiles.Contains(file.FileID.FileNodeNumber))
                        file.FileID.FileNodeNumber = _mftNodeNumber++;

                // If the parent is unknown, creates an inner dictionary for it that holds no
                // folder object under its own key.
                if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber)) _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);
                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null) _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();
                try
                {
                    // A file number already in the parent's dictionary throws; the exception is
                    // swallowed and registration carries on.
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);
                }
                catch (Exception)
                {
                }
                // Writes to the _allFiles field rather than the allFiles parameter; from
                // RaiseFileFoundEvent both refer to the same set.
                _allFiles.Add(file.FileID.FileNodeNumber);
                if (RegisteredPath == null) RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(file.FolderPath);
                AddFile = true;
            }

            return AddFile;
        }

        /// <summary>
        /// Returns false for any SysFile or SysFolder with the HiddenFile bit set, because the
        /// local show flag is always false; any other object also returns false.
        /// </summary>
        private bool IsMFTEntryShown(object mftNode)
        {
            bool blnResult = false;
            bool _blnShowHiddenAndSystemFiles = false;

            if (mftNode is SysFile)
            {
                if (!((((mftNode as SysFile).Attributes & (int)Attributes.HiddenFile) == (int)Attributes.HiddenFile) && (!_blnShowHiddenAndSystemFiles)))
                    blnResult = true;
            }
            else if (mftNode is SysFolder)
            {
                if (!((((mftNode as SysFolder).Attributes & (int)Attributes.HiddenFile) == (int)Attributes.HiddenFile) && (!_blnShowHiddenAndSystemFiles)))
                    blnResult = true;
            }
            return blnResult;
        }

        private bool CreateExtensionFolder(int f_intFileTypeID, string p_strFileName)
        {
            bool rtnValue = false;
            try
            {
                SysFolder folder = new SysFolder();
                folder.Deleted = true;
                // The folder name is the text after the last dot, in upper case; "x.jpg" gives
                // "JPG", and a name with no dot gives the whole name because LastIndexOf returns
                // -1 and the substring starts at 0.
                folder.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                folder.FolderPath = "\\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + "\\" + folder.Name;
                folder.FolderType = SysFolderType.Deleted;
                // The node number comes from InverseID of the type id, so AssignParentFolderToFile
                // can find this folder again without a lookup.
                FolderID objFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(f_intFileTypeID).ToString());
                objFolderID.FolderNodeNumber = RawDataReader.InverseID(f_intFileTypeID);
                folder.FolderID = objFolderID;
                folder.ParentFolderID = RawDataReader.RawFolderID;
                RaiseFolderFoundEvent(folder);
                // Still true when RaiseFolderFoundEvent rejected the folder, since that method
                // handles its own errors; false only when building the folder throws, for example
                // on a null file name.
                rtnValue = true;
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
            }
            return rtnValue;
        }



        private bool Logging(object sysObject)
        {
            bool blnResult = false;
            return blnResult;
        }

        public bool DeSerialize(string p_filePath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets both this reader's flag and RawDataReader's flag, which is static and therefore
        /// shared by every reader. FormattedScan clears only this reader's flag at its start.
        /// </summary>
        public void StopScan()
        {
            _isStopScan = true;
            RawDataReader.m_boolIsStopScan = true;
        }

        /// <summary>
        /// To Add Folder
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="allFolders"></param>
        /// <returns></returns>
        private bool AddFolder(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool AddFolder = false;

            if (folder != null)
            {
                if (allFolders == null) allFolders = new Dictionary<long, Dictionary<long, object>>();

                // The root is renamed before ReadPath runs, so its PathSequence entry carries the
                // new name.
                if (folder.FolderID.FolderNodeNumber == RootFolderNodeNumberInRAW) folder.Name = "Partition (ApFS)";
                // The path is computed before the duplicate check and before renumbering, so the
                // path does not depend on the final node number.
                ReadPath(folder);
                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (String strPath in RegisteredPath)
                    {
                        if (String.Equals(strPath, folder.FolderPath)) return false;
                    }
                }
                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        folder.FolderID.FolderNodeNumber = _mftNodeNumber++;

                if (!allFolders.ContainsKey(folder.FolderID.FolderNodeNumber)) allFolders.Add(folder.FolderID.FolderNodeNumber, null);
                if (allFolders[folder.FolderID.FolderNodeNumber] == null) allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();
                // Stores the folder in its own inner dictionary under its own number; ReadPath
                // relies on this _allFolders[n][n] layout.
                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);
                if (RegisteredPath == null) RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(folder.FolderPath);
                AddFolder = true;
            }

            return AddFolder;
        }

        /// <summary>
        /// To Read SYSPath
        /// </summary>
        /// <param name="mftNode"></param>
        /// <returns></returns>
        private bool ReadPath(object mftNode)
        {
            bool sysFilePath = false;
            try
            {
                if (mftNode is SysFolder)
                {
                    SysFolder sysFolder = mftNode as SysFolder;
                    if (sysFolder.PathSequence == null) sysFolder.PathSequence = new Dictionary<long, string>();
                    #region Read Path
                    // A folder directly under the root gets "\Label(Letter)\Partition(ApFS)\Name";
                    // the root itself gets the same path without the name.
                    if (sysFolder.ParentFolderID == RootFolderNodeNumberInRAW)
                    {
                        if (sysFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInRAW)
                        {
                            sysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\Partition(ApFS)";
                        }
                        else
                        {
                            sysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\Partition(ApFS)\" + sysFolder.Name;
                        }

                        sysFolder.PathSequence.Add(sysFolder.FolderID.FolderNodeNumber, sysFolder.Name);

                        // When the root is being registered it is not yet in _allFolders, so only
                        // its own entry goes into PathSequence.
                        if (_allFolders.ContainsKey(sysFolder.ParentFolderID))
                        {
                            sysFolder.PathSequence.Add(sysFolder.ParentFolderID, (_allFolders[sysFolder.ParentFolderID][sysFolder.ParentFolderID] as SysFolder).Name);
                        }
                    }
                    else
                    {
                        sysFilePath = true;
                        string sPath = "";

                        // Starts from the parent, or from the orphan folder when the parent is
                        // unknown; if the orphan folder is missing, this lookup throws and is
                        // logged below.
                        SysFolder localSysFolder = _allFolders[-1][-1] as SysFolder;

                        if (_allFolders.ContainsKey(sysFolder.ParentFolderID))
                            localSysFolder = _allFolders[sysFolder.ParentFolderID][sysFolder.ParentFolderID] as SysFolder;

                        sysFolder.PathSequence.Add(sysFolder.FolderID.FolderNodeNumber, sysFolder.Name);
                        while (sysFilePath)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }
                            // Worked case: folder C with parent B, B's parent A, A's parent the
                            // root. sPath grows to "\B" and then "\A\B", and on reaching the root
                            // the path becomes "\Label(Letter)\Partition(ApFS)\A\B\C".
                            if (localSysFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInRAW)
                            {
                                sysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\Partition(ApFS)" + sPath + @"\" + sysFolder.Name;
                                sysFolder.PathSequence.Add(localSysFolder.FolderID.FolderNodeNumber, localSysFolder.Name);
                                break;
                            }
                            else
                            {
                                sPath = @"\" + localSysFolder.Name + sPath;
                                sysFolder.PathSequence.Add(localSysFolder.FolderID.FolderNodeNumber, localSysFolder.Name);
                                if (_allFolders.ContainsKey(localSysFolder.ParentFolderID))
                                    localSysFolder = _allFolders[localSysFolder.ParentFolderID][localSysFolder.ParentFolderID] as SysFolder;
                                else
                                {
                                    // When an ancestor's parent is unknown, the walk stops there
                                    // and builds on that ancestor's own FolderPath, placed after
                                    // the label prefix.
                                    sysFolder.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\" + localSysFolder.FolderPath + @"\" + sysFolder.Name;
                                    sysFolder.PathSequence.Add(localSysFolder.FolderID.FolderNodeNumber, localSysFolder.Name);
                                    break;
                                }
                            }
                        }
                        sysFilePath = true;
                    }
                    #endregion
                }
                else if (mftNode is SysFile)
                {
                    SysFile sysFile = mftNode as SysFile;
                    #region Read Path

                    // A file whose parent is unregistered is placed relative to the orphan folder.
                    SysFolder localSysFolder = _allFolders[-1][-1] as SysFolder;

                    if (_allFolders.ContainsKey(sysFile.FileID.ParentFolderID.FolderNodeNumber))
                    {
                        localSysFolder = _allFolders[sysFile.FileID.ParentFolderID.FolderNodeNumber][sysFile.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                    }
                    // If the parent is the root, or a folder directly under it, the path has at
                    // most one folder level between Partition(ApFS) and the file name.
                    if (localSysFolder.ParentFolderID == RootFolderNodeNumberInRAW)
                    {
                        if (localSysFolder.FolderID.FolderNodeNumber == RootFolderNodeNumberInRAW)
                        {
                            sysFile.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\Partition(ApFS)\" + sysFile.Name;
                        }
                        else
                        {
                            sysFile.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\Partition(ApFS)\" + localSysFolder.Name + @"\" + sysFile.Name;
                        }
                    }
                    else
                    {
                        sysFilePath = true;
                        string sPath = "";
                        SysFolder localSubSysFolder = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(localSysFolder.ParentFolderID))
                            localSubSysFolder = _allFolders[localSysFolder.ParentFolderID][localSysFolder.ParentFolderID] as SysFolder;

                        // Runs once and uses only the parent and grandparent names. For example,
                        // x.jpg in folder JPG, whose parent is the Raw Files folder under the
                        // root, gets "\Label(Letter)\Partition(ApFS)\Raw Files\JPG\x.jpg".
                        while (sysFilePath)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }
                            sysFile.FolderPath = @"\" + this._currentPartitionInfo.PartitionLabel + "(" + this._currentPartitionInfo.PartitionLetter + ")" + @"\Partition(ApFS)" + sPath + @"\" + localSubSysFolder.Name + @"\" + localSysFolder.Name + @"\" + sysFile.Name;
                            break;                            
                        }
                        sysFilePath = true;
                    }
                    if (sysFile.FilePath == null) sysFile.FilePath = new List<String>();
                    // Fallback used when no branch set a path; the path is then the parent's path
                    // plus the separator and the file name.
                    if (sysFile.FolderPath == null) sysFile.FolderPath = localSysFolder.FolderPath + Path.DirectorySeparatorChar + sysFile.Name;
                    // Each call appends the path, so FilePath keeps every path computed for this
                    // file.
                    sysFile.FilePath.Add(sysFile.FolderPath);
                    #endregion
                }
            }
            catch (Exception Ex)
            {
                LoggerInstance.Error(Ex.StackTrace);
                LoggerInstance.Error(Ex.Message);
            }
            return sysFilePath;
        }

        public bool SaveFile(object p_objParam)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ignores both arguments and returns the PartitionInfo supplied to the constructor,
        /// including any changes made by GetPartitionInformation or PartitionOffset.
        /// </summary>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            return this._currentPartitionInfo;

        }

        #endregion
    }
}
