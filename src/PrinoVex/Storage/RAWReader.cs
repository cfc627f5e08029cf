using System;
using System.Collections.Generic;
using System.IO;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using System.Runtime.CompilerServices;
using log4net;

namespace PrinoVex.Storage
{
    /// <summary>
    /// Implements the Raw Scan for the partition and discovers the files not listed in MFT
    /// </summary>
    internal partial class RAWReader : IFileSystemReader
    {
        /// <summary>
        /// Object of Logger
        /// </summary>
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(RAWReader));

        /// <summary>
        /// Creates the raw reader for the given partition
        /// </summary>
        /// <param name="storageReaderInstance">Storage reader instance</param>
        /// <param name="partitionInfo">Partition info</param>
        /// <param name="sysStorageReaderInstance">IO storage reader instance</param>
        public RAWReader(StorageReader storageReaderInstance, PartitionInfo partitionInfo, PrinoVex.IO.SysStorageReader sysStorageReaderInstance)
        {
            log4net.Config.DOMConfigurator.Configure();
            // Both are dereferenced for every path and ID built later. sysStorageReaderInstance is
            // not checked here, and ProcessRawFiles uses it directly.
            if (storageReaderInstance == null || partitionInfo == null)
                throw new NotImplementedException("Parameters null exception");
            _storageReaderInstance = storageReaderInstance;
            _currentPartitionInfo = partitionInfo;
            _sysStorageReaderInstance = sysStorageReaderInstance;
        }

        #region Event Handler Region

        /// <summary>
        /// Set this variable to true to stop the scan associated with the reader instance
        /// </summary>
        public void StopScan()
        {
            // Sets both flags. The loops in this class poll only _isStopScan.
            _isStopScan = true;
            RawDataReader.m_boolIsStopScan = true;
        }

        #endregion

        #region Private Function Region

        /// <summary>
        /// This is the main scan function. This echos all the call backs, generates the list of files and folders and returns true if success
        /// </summary>
        /// <param name="p_objScanParams">parameter to pass to sub scans</param>
        /// <returns></returns>
        private bool Scan(FSReaderScanParams p_objScanParams)
        {
            try
            {
                // Cleared at the start so a reader stopped earlier can scan again. Only this flag
                // is cleared here; the one on RawDataReader is not.
                _isStopScan = false;
                // The root (5) is created before the orphan folder (-1), and both before
                // ProcessRawFiles, because path building for raw items reads them from
                // _allFolders.
                if (CreateRootFolder() == true)
                {
                    if (CreateOrphanFolder() == true)
                    {

                        ProcessRawFiles();
                        // StopScan also runs after a full pass, so both stop flags are left set
                        // once Scan returns normally.
                        StopScan();
                        return true;
                    }
                }
            }
            catch (Exception) { }
            // Any failure, including an exception, ends here with false. FormattedScan and
            // NormalScan discard this result.
            return false;
        }


        /// <summary>
        /// This folder will be visible as a special folder in the node tree - called "Partition" ; it is called "Root Folder" in the code to avoid confusion with an NTFS partition
        /// </summary>
        /// <returns></returns>
        private bool CreateRootFolder()
        {
            bool boolResult = true;

            SysFolder folder = new SysFolder();
            // AddFolder renames node 5 to "Partition (RAW)", and ReadPath rewrites its path as
            // "\Label(Letter)\Partition(RAW)". The name and path set here are therefore not what
            // gets registered.
            folder.Name = "Partition";
            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + folder.Name + "(RAW)";
            folder.FolderType = SysFolderType.Normal;
            // Node 5 is the root and is its own parent. RaiseFolderFoundEvent admits it without a
            // registered parent, and later folders hang off it.
            FolderID id = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), 5.ToString());
            folder.FolderID = id;
            id.FolderNodeNumber = 5;
            folder.ParentFolderID = 5;
            RaiseFolderFoundEvent(folder);

            return boolResult;
        }

        /// <summary>
        /// This folder is created to avoild orphan, or unparented items. If any MFT item has the issue where no parent folder can be identified then that item will placed under this folder
        /// </summary>
        /// <returns></returns>
        private bool CreateOrphanFolder()
        {
            bool boolResult = true;

            SysFolder folder = new SysFolder();
            folder.Name = "Orphan-Folder";
            folder.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + @"\" + folder.Name;
            folder.FolderType = SysFolderType.Normal;
            // Node -1 is the fallback parent that ReadPath reads directly. This folder must be
            // registered before any file, and before any folder whose parent is not node 5.
            FolderID id = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-1).ToString());
            id.FolderNodeNumber = -1;
            folder.FolderID = id;
            folder.ParentFolderID = 5;
            RaiseFolderFoundEvent(folder);

            return boolResult;
        }


        /// <summary>
        /// Destructor of the class
        /// </summary>
        ~RAWReader()
        {
            Reset();
        }

        /// <summary>
        /// Reset all the member collection
        /// </summary> 
        private void Reset()
        {
        }


        /// <summary>
        /// Check whether given offset belongs to MFT identifier
        /// </summary>
        /// <param name="startIndex">Start index</param>
        /// <param name="dataBuffer">MFT data buffer</param>
        /// <returns></returns>
        private bool IsMFTFileIdentifierFound(int startIndex, ref byte[] dataBuffer)
        {
            bool isMFThFileIdentifierFound = false;
            if ((dataBuffer == null) || (dataBuffer.Length < 4))
                return isMFThFileIdentifierFound;

            // Compares the four bytes starting at startIndex. Only Length < 4 is rejected, so the
            // caller must keep startIndex + 3 within the buffer.
            if (dataBuffer[startIndex] == 0x46 && dataBuffer[startIndex + 1] == 0x49 && dataBuffer[startIndex + 2] == 0x4C && dataBuffer[startIndex + 3] == 0x45)
            {
                isMFThFileIdentifierFound = true;
            }
            return isMFThFileIdentifierFound;
        }


        /// <summary>
        /// Check whether given offset belongs to Partition found
        /// </summary>
        /// <param name="dataBuffer">data buffer</param>
        /// <returns></returns>
        private bool isPartitionFound(byte[] dataBuffer)
        {
            return false;
        }

        /// <summary>
        /// Raw processes the drive and search for files
        /// </summary>
        private void ProcessRawFiles()
        {
            HashSet<long> allSignatures = null;
            int percent = 0;
            bool blnRes = false;
            long offset = 0x00L;
            int i = 0x00, fileTypeID = -1;

            byte[] readBuffer = null;
            byte[] buffer = null;

            PrinoVex.IO.SysStorageReader instance = _sysStorageReaderInstance;
            try
            {
                // Only sectors ending strictly before Size are read. With Size = 2048, the sectors
                // at 0, 512 and 1024 are scanned and the one at 1536 is not.
                while (instance.Size > (offset + 0x200))
                {
                    readBuffer = null;
                    if (_isStopScan)
                        return;
                    if (_sysStorageReaderInstance.Read(out readBuffer, offset, 0x200))
                    {
                        i = 0x00;
                        buffer = new byte[0x200];
                        // Every byte position in the sector is tried as a file start, which means
                        // 512 checks per sector.
                        for (; i < readBuffer.Length; i++)
                        {
                            if (_isStopScan)
                                return;
                            try
                            {
                                // Slides a window across the sector: bytes i..511 are copied to
                                // the start of buffer. The buffer is reused for the whole sector,
                                // so its tail keeps bytes from earlier copies. At i = 16,
                                // buffer[0..495] are new and buffer[496..511] hold bytes from
                                // earlier positions. A copy that throws is ignored, and the check
                                // then runs on the previous contents.
                                System.Array.Copy(readBuffer, i, buffer, 0x00, (0x200 - i));
                            }
                            catch (Exception) { }
                            if (FileTypeSignatures.IsRawDataFound(ref buffer, out fileTypeID))
                            {
                                // The candidate start is the absolute byte offset offset + i. A
                                // file is generated only when CheckDuplication returns true for
                                // it.
                                if (RawDataReader.CheckDuplication((offset + i)))
                                {
                                    SysFile fileFromRaw = null;
                                    // allSignatures starts null and is passed by reference to
                                    // every call in this scan.
                                    blnRes = RawDataReader.GenerateFileFromRawData(_sysStorageReaderInstance, _currentPartitionInfo.BytesPerCluster, (offset + i), out fileFromRaw, ref fileTypeID, ref allSignatures);
                                    // Raw Files (-2) is created once, after the first file is
                                    // generated. It must be registered before any extension
                                    // folder, because those have parent -2. Without it,
                                    // RaiseFolderFoundEvent parks each extension folder in
                                    // _allPendingFolders, and their files then stay pending too.
                                    if (blnRes)
                                        if (!m_boolIsRawFilesNodeCreated)
                                            blnRes = CreateRawFilesDirectory();
                                    if (blnRes)
                                    {
                                        // There is one extension folder per file type. Its node
                                        // number is InverseID(fileTypeID), the same value
                                        // AssignParentFolderToFile uses as the file's parent, and
                                        // that is what ties each file to its folder. If the folder
                                        // cannot be created, the file is not registered.
                                        if (!RawDataReader.CheckIfFolderForExtensionIsCreated(fileTypeID, ref _allFolders))
                                        {
                                            if ((CreateExtensionFolder(fileTypeID, fileFromRaw.Name)))
                                                AssignParentFolderToFile(fileTypeID, fileFromRaw);
                                        }
                                        else
                                            AssignParentFolderToFile(fileTypeID, fileFromRaw);
                                    }
                                }
                            }
                        }
                    }
                    offset += 0x200;
                    // Progress is offset * 100 / Size, halved, so this scan reports 0 to 50.
                    // Example: after the sector at 512 on a 2048-byte device, offset is 1024 and
                    // percent is 50, so 25 is reported. A value of 0 is never reported.
                    percent = (int)((offset * 100L) / instance.Size);
                    if ((percent > 0) && (percent <= 100))
                        _storageReaderInstance.RaisePercentageEvent(percent / 0x02);

                }
            }
            catch(Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.Message);
            }
        }

        #region RawData

        /// <summary>
        /// Used to create the Raw Files Directory
        /// </summary>
        /// <returns></returns>
        private bool CreateRawFilesDirectory()
        {
            bool blnRet = true;
            SysFolder folder = new SysFolder();
            folder.Deleted = true;
            folder.Name = "Raw Files";
            folder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + "\\" + folder.Name;
            folder.FolderType = SysFolderType.Normal;
            FolderID id = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-2).ToString());
            id.FolderNodeNumber = -2;
            folder.FolderID = id;
            folder.ParentFolderID = 5;
            RaiseFolderFoundEvent(folder);
            m_boolIsRawFilesNodeCreated = true;

            return blnRet;
        }

        #endregion

        /// <summary>
        /// This private function adds a file object to the dictionary and to the List of files
        /// </summary>
        /// <param name="file">System File object</param>
        /// <param name="allFiles">List to all files</param>
        /// <returns>true if added successfully</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFile(SysFile file, ref HashSet<Int64> allFiles)
        {
            bool boolRet = false;


            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<Int64>();
                if (file.FilePath == null)
                    file.FilePath = new List<string>();

                ReadPath(file);
                // Files and folders share RegisteredPath, and the check is a linear scan. An item
                // whose path is already present is rejected, and the caller then raises no event
                // for it.
                if (RegisteredPath != null)
                {
                    if (RegisteredPath.Count > 0)
                    {
                        foreach (string item in RegisteredPath)
                        {
                            if (string.Equals(item, file.FolderPath))
                                return false;
                        }
                    }
                }
                // Same renumbering as in RaiseFileFoundEvent, so node numbers in _allFiles stay
                // unique.
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    file.FileID.FileNodeNumber = _mftNodeNumber++;
                }

                // Creates a bucket for the parent even when no folder object exists for it. The
                // file is stored there under its own node number.
                if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);
                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();
                try
                {
                    // Adding a node number already in the bucket throws. That is ignored, and the
                    // file is still recorded in _allFiles.
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);
                }
                catch (Exception) { }
                _allFiles.Add(file.FileID.FileNodeNumber);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(file.FolderPath);

                boolRet = true;
            }

            return boolRet;
        }

        /// <summary>
        /// This function populates the path of the current folder by traversing the parent link
        /// </summary>
        /// <param name="mftNode">MFT Node</param>
        /// <returns>true if operation is successful</returns>
        private bool ReadPath(object mftNode)
        {
            bool blnIterate = false;
            try
            {
                if (mftNode is SysFolder)
                {
                    SysFolder folderObj = mftNode as SysFolder;
                    if (folderObj.PathSequence == null)
                        folderObj.PathSequence = new Dictionary<long, string>();
                    // for 5th folder, set the folder path explicitly
                    if (folderObj.ParentFolderID == 5)
                    {
                        if (folderObj.FolderID.FolderNodeNumber == 5)
                            folderObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\Partition(RAW)";
                        else
                            folderObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\Partition(RAW)" + @"\" + folderObj.Name;
                        folderObj.PathSequence.Add(folderObj.FolderID.FolderNodeNumber, folderObj.Name);
                        if (_allFolders.ContainsKey(folderObj.ParentFolderID))
                        {
                            folderObj.PathSequence.Add(folderObj.ParentFolderID, ((_allFolders[folderObj.ParentFolderID])[folderObj.ParentFolderID] as SysFolder).Name);
                        }
                    }
                    else
                    {
                        blnIterate = true;
                        string strPath = "";

                        // Each folder is stored in its own bucket under its own node number, so
                        // _allFolders[n][n] yields the folder object. The orphan folder (-1) is
                        // the fallback parent, so this lookup needs CreateOrphanFolder to have run
                        // first. Otherwise it throws, the catch below logs it, and the path is
                        // left unset.
                        SysFolder folder = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(folderObj.ParentFolderID))
                            folder = ((_allFolders[folderObj.ParentFolderID])[folderObj.ParentFolderID] as SysFolder);
                        folderObj.PathSequence.Add(folderObj.FolderID.FolderNodeNumber, folderObj.Name);
                        while (blnIterate)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }
                            if (folder.FolderID.FolderNodeNumber == 5)
                            {
                                folderObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\Partition(RAW)" + strPath + @"\" + folderObj.Name;
                                folderObj.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);
                                break;
                            }
                            strPath = @"\" + folder.Name + strPath;
                            folderObj.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);
                            if (_allFolders.ContainsKey(folder.ParentFolderID))
                                folder = ((_allFolders[folder.ParentFolderID])[folder.ParentFolderID] as SysFolder);
                            else
                            {
                                folderObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\" + folder.FolderPath + @"\" + folderObj.Name;
                                folderObj.PathSequence.Add(folder.FolderID.FolderNodeNumber, folder.Name);
                                break;
                            }
                        }
                        blnIterate = true;
                    }
                }
                else if (mftNode is SysFile)
                {

                    SysFile fileObj = mftNode as SysFile;
                    // A file whose parent node is not a key in _allFolders is placed under the
                    // orphan folder (-1), which must already be registered.
                    SysFolder folderObj = _allFolders[-1][-1] as SysFolder;
                    if (_allFolders.ContainsKey(fileObj.FileID.ParentFolderID.FolderNodeNumber))
                    {
                        folderObj = ((_allFolders[fileObj.FileID.ParentFolderID.FolderNodeNumber])[fileObj.FileID.ParentFolderID.FolderNodeNumber] as SysFolder);
                    }
                    // for 5th folder, set the folder path explicitly
                    if (folderObj.ParentFolderID == 5)
                    {
                        if (folderObj.FolderID.FolderNodeNumber == 5)
                            fileObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\Partition(RAW)" + @"\" + fileObj.Name;
                        else
                            fileObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\Partition(RAW)" + @"\" + folderObj.Name + @"\" + fileObj.Name;
                    }
                    else
                    {
                        blnIterate = true;
                        string strPath = "";

                        SysFolder folder = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(folderObj.ParentFolderID))
                            folder = ((_allFolders[folderObj.ParentFolderID])[folderObj.ParentFolderID] as SysFolder);
                        // Walks parent links upward, prepending each ancestor name, until node 5
                        // or an unregistered parent is reached. Example: file "a.ext" under
                        // extension folder EXT (parent -2), with Raw Files (-2, parent 5), gives
                        // "\Label(C)\Partition(RAW)\Raw Files\EXT\a.ext".
                        while (blnIterate)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }
                            if (folder.FolderID.FolderNodeNumber == 5)
                            {
                                fileObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\Partition(RAW)" + strPath + @"\" + folderObj.Name + @"\" + fileObj.Name;
                                break;
                            }
                            strPath = @"\" + folder.Name + strPath;
                            if (_allFolders.ContainsKey(folder.ParentFolderID))
                                folder = ((_allFolders[folder.ParentFolderID])[folder.ParentFolderID] as SysFolder);
                            else
                            {
                                fileObj.FolderPath = @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\Partition(RAW)" + strPath + @"\" + folderObj.Name + @"\" + fileObj.Name;
                                break;
                            }
                        }
                        blnIterate = true;
                    }
                    if (fileObj.FilePath == null)
                        fileObj.FilePath = new List<string>();
                    if (fileObj.FolderPath == null)
                        fileObj.FolderPath = folderObj.FolderPath + Path.DirectorySeparatorChar + fileObj.Name;
                    // A file's FolderPath ends with the file name, and that full path is what
                    // FilePath receives.
                    fileObj.FilePath.Add(fileObj.FolderPath);
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.Message);
            }

            return blnIterate;
        }

        /// <summary>
        /// This private function adds a folder object to the dictionary and to the List of folders
        /// </summary>
        /// <param name="folder">System folder object</param>
        /// <param name="allFolders">List to all folders</param>
        /// <returns>true if added successfully</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddFolder(SysFolder folder, ref Dictionary<Int64, Dictionary<Int64, object>> allFolders)
        {
            bool boolRet = false;

            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<Int64, Dictionary<Int64, object>>();
                // Node 5 is always registered under this name, whatever name the caller set.
                if (folder.FolderID.FolderNodeNumber == 5)
                    folder.Name = "Partition (RAW)";
                ReadPath(folder);
                if (RegisteredPath != null)
                {
                    if (RegisteredPath.Count > 0)
                    {
                        foreach (string item in RegisteredPath)
                        {
                            if (string.Equals(item, folder.FolderPath))
                                return false;
                        }
                    }
                }
                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                {
                    folder.FolderID.FolderNodeNumber = _mftNodeNumber++;
                }

                if (!allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    allFolders.Add(folder.FolderID.FolderNodeNumber, null);
                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                // Each folder goes into its own bucket under its own node number. ReadPath relies
                // on this to fetch folders as _allFolders[n][n].
                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(folder.FolderPath);

                boolRet = true;
            }

            return boolRet;
        }

        /// <summary>
        /// Logging hook for a found file or folder
        /// </summary>
        /// <param name="sysObject">Found file or folder</param>
        /// <returns>always false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Logging(object sysObject)
        {
            bool boolRet = false;
            return boolRet;
        }

        /// <summary>
        /// This private method registers the folder and invokes the folder found event. Folders whose parent folder is not found yet are kept pending.
        /// </summary>
        /// <param name="folder">System folder object</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            bool boolWriteCsv = false;
            bool boolRaiseEvent = false;
            bool boolIsDuplicatePresent = false;
            try
            {
                if (folder != null)
                {
                    if (_allFolders == null)
                        _allFolders = new Dictionary<Int64, Dictionary<Int64, object>>();
                    // A node number already in use is replaced with one from _mftNodeNumber, which
                    // starts at UInt32.MaxValue (4294967295) and counts up, above any 32-bit node
                    // number. After this loop the node number is free, so admission below depends
                    // only on the parent.
                    while (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        folder.FolderID.FolderNodeNumber = _mftNodeNumber++;
                    }
                    // A folder is registered and announced only if it is node 5, a child of node
                    // 5, or its parent is already registered. Any other folder waits in
                    // _allPendingFolders keyed by node number, and the first one stored under a
                    // number is kept.
                    if (((folder.FolderID.FolderNodeNumber == 5) || (folder.ParentFolderID == 5) || (_allFolders.ContainsKey(folder.ParentFolderID))) && (!_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber)))
                    {
                        if (!AddFolder(folder, ref _allFolders))
                            return;
                        if (eFolderFoundEvent != null)
                        {
                            eFolderFoundEvent(folder);
                            Logging(folder);
                        }
                        boolRaiseEvent = true;
                    }
                    else
                    {
                        if (_allPendingFolders == null)
                            _allPendingFolders = new Dictionary<Int64, SysFolder>();
                        boolWriteCsv = true;
                        if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        }
                        else
                            boolWriteCsv = true;
                        if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            if (_allDuplicateFolders == null)
                                _allDuplicateFolders = new Dictionary<long, SysFolder>();
                            _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                            boolIsDuplicatePresent = true;
                        }
                    }
                    // Only folders admitted above get a CSV row, and a writer slot that is null is
                    // skipped.
                    if (ConfigurationSettings.IsCSVReportGeneratedForRAW)
                    {
                        if (boolRaiseEvent)
                        {
                            if (_csvWriter[(int)ProcessedReportType.Folder] != null)
                                _csvWriter[(int)ProcessedReportType.Folder].AddRow(folder);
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
        /// Assigns parent name to the files acquired from RAW Scan
        /// </summary>
        /// <param name="p_intFileTypeID">File Type ID</param>
        /// <param name="f_objFileFromRaw">File info as obtained from RAW Scan</param>
        private void AssignParentFolderToFile(Int32 p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            Int64 fileTypeID = -1;
            fileTypeID = RawDataReader.InverseID(p_intFileTypeID);
            f_objFileFromRaw.Deleted = true;
            f_objFileFromRaw.FileID = new FileID();
            // Raw files get sequential node numbers from _nodeIterator, starting at 1. The counter
            // advances even when the file is filtered out below, so numbers can skip.
            f_objFileFromRaw.FileID.FileNodeNumber = _nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), fileTypeID.ToString());
            _nodeIterator++;
            // Only files without IndexedAttr are registered and announced.
            if (IsMFTEntryShown(f_objFileFromRaw))
                RaiseFileFoundEvent(f_objFileFromRaw);
        }


        /// <summary>
        /// Creates a Folder with Extension Name as its name
        /// </summary>
        /// <param name="p_intFileTypeID">File Type ID</param>
        /// <param name="p_strFileName">Name of the File</param>
        /// <returns>True, if folder creation completed successfully.</returns>
        private bool CreateExtensionFolder(Int32 p_intFileTypeID, string p_strFileName)
        {
            bool blnRet = false;
            try
            {
                SysFolder folder = new SysFolder();
                folder.Deleted = true;
                // The folder name is the text after the last dot, upper-cased, so "a.b.jpg" gives
                // "JPG". A name with no dot is used whole, upper-cased. A null name throws, which
                // is logged, and the method returns false.
                folder.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                folder.FolderPath = "\\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + "\\" + folder.Name;
                folder.FolderType = SysFolderType.Normal;
                FolderID id = new FolderID(this.ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(p_intFileTypeID).ToString());
                id.FolderNodeNumber = RawDataReader.InverseID(p_intFileTypeID);
                folder.FolderID = id;
                // Parent -2 is the Raw Files folder, which must already be registered for this
                // folder to be admitted.
                folder.ParentFolderID = -2;
                RaiseFolderFoundEvent(folder);
                blnRet = true;
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
            }
            return blnRet;
        }


        /// <summary>
        /// This private method just checks if the IndexedAttr attribute is not set. 
        /// </summary>
        /// <param name="mftNode">MFT Node which is to be shown on the tree</param>
        /// <returns>true if attribute is not set</returns>
        private bool IsMFTEntryShown(object mftNode)
        {
            bool blnIsMFTEntryShown = false;
            bool blnIsDollarData = false;
            if (mftNode is SysFile)
            {

                if (!((((SysFile)mftNode).Attributes & AttrType.IndexedAttr) == AttrType.IndexedAttr))
                    blnIsMFTEntryShown = true;
            }
            else if (mftNode is SysFolder)
            {
                if (!((((SysFolder)mftNode).Attributes & AttrType.IndexedAttr) == AttrType.IndexedAttr))
                    blnIsMFTEntryShown = true;
            }
            return blnIsMFTEntryShown;
        }

        /// <summary>
        /// This private function registers the file and invokes the event when a file is found. Files whose folder is not found yet are kept pending.
        /// </summary>
        /// <param name="file">System File object to be registered</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseFileFoundEvent(SysFile file)
        {
            bool boolWriteCsv = false;
            bool boolRaiseEvent = false;
            bool boolIsDuplicatePresent = false;
            if (file != null)
            {
                if (_allFiles == null)
                    _allFiles = new HashSet<Int64>();
                while (_allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    file.FileID.FileNodeNumber = _mftNodeNumber++;
                }

                // Files follow the same rule as folders: the parent must be node 5 or already
                // registered. Otherwise the file waits in _allPendingFiles, first one per node
                // number kept, and no event is raised.
                if (((file.FileID.ParentFolderID.FolderNodeNumber == 5) || (_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))) && (!_allFiles.Contains(file.FileID.FileNodeNumber)))
                {
                    if (!AddFile(file, ref _allFiles))
                        return;
                    boolRaiseEvent = true;
                    if (eFileFoundEvent != null)
                    {
                        eFileFoundEvent(file);
                        Logging(file);
                    }
                }
                else
                {
                    if (_allPendingFiles == null)
                        _allPendingFiles = new Dictionary<Int64, SysFile>();
                    boolWriteCsv = true;
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }

                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {
                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<Int64, SysFile>();
                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        boolIsDuplicatePresent = true;
                    }
                }
                if (ConfigurationSettings.IsCSVReportGeneratedForRAW)
                {
                    if (boolRaiseEvent)
                    {
                        if (_csvWriter[(int)ProcessedReportType.File] != null)
                            _csvWriter[(int)ProcessedReportType.File].AddRow(file);
                    }
                }
            }
        }


        /// <summary>
        /// This function removes the file entry from its parent folder.
        /// </summary>
        /// <param name="fileID">Unique FileID object</param>
        /// <returns>true if operation is successful</returns>
        public bool Remove(FileID fileID)
        {
            bool boolRet = false;

            // The parent node number must be a key in _allFolders, or the indexer throws. Returns
            // false when the file is not in its parent's bucket.
            if ((_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null) &&
                (_allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber)))
            {
                _allFolders[fileID.ParentFolderID.FolderNodeNumber].Remove(fileID.FileNodeNumber);
                boolRet = true;
            }


            return boolRet;
        }
        #endregion
        #region Implementation
        /// <summary>
        /// This event is raised when the reader finds a file entry.
        /// </summary>
        public event DelFileFound eFileFoundEvent;

        /// <summary>
        /// This event is raised when the reader finds a folder entry.
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;

        /// <summary>
        /// This event is raised when the reader wants to get data from disk.
        /// </summary>
        public event DelGetBuffer eGetBufferEvent;

        /// <summary>
        /// This event is used by the reader to update the scan percentage.
        /// </summary>
        public event UpdatePercent eUpdatePercent;

        /// <summary>
        /// This event is used by the reader to get the current offset of the scan on the hard drive.
        /// </summary>
        public event DelGetActualOffset eGetActualOffset;

        /// <summary>
        /// Reader ID of the current partition
        /// </summary>
        public string ReaderID
        {
            // The value is stored on the PartitionInfo passed to the constructor, so setting it
            // changes that object.
            get { return _currentPartitionInfo.PartitionID.ReaderId; }
            set { _currentPartitionInfo.PartitionID.ReaderId = value; }
        }

        /// <summary>
        /// Current IO Storage Reader instance
        /// </summary>
        public PrinoVex.IO.SysStorageReader CurrentSysStorageReaderInstance
        {
            get { return _sysStorageReaderInstance; }
        }

        /// <summary>
        /// Runs the raw scan
        /// </summary>
        /// <param name="p_objScanParams">parameter to pass to sub scans</param>
        /// <returns>always true</returns>
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            Scan(p_objScanParams);
            return true;
        }

        /// <summary>
        /// Runs the raw scan
        /// </summary>
        /// <param name="p_objScanParams">parameter to pass to sub scans</param>
        /// <returns>always true</returns>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            Scan(p_objScanParams);
            return true;
        }

        /// <summary>
        /// This is flag to stop scan associated with instance
        /// </summary>
        private volatile bool _isStopScan = false;

        /// <summary>
        /// To check whether RAWScan already searched for files
        /// </summary>
        private bool m_boolIsRawFilesNodeCreated = false;

        /// <summary>
        /// Used for the node iterator
        /// </summary>
        private Int64 _nodeIterator = 1;

        /// <summary>
        /// Used for the MFT node number
        /// </summary>
        private Int64 _mftNodeNumber = UInt32.MaxValue;

        /// <summary>
        /// Instance of storage reader
        /// </summary> 
        private StorageReader _storageReaderInstance = null;

        /// <summary>
        /// Instance of the current partition info
        /// </summary>
        private PartitionInfo _currentPartitionInfo = null;

        /// <summary>
        /// Represents Storage Reader instance
        /// </summary>
        private PrinoVex.IO.SysStorageReader _sysStorageReaderInstance = null;

        /// <summary>
        /// Holds all files found
        /// </summary> 
        HashSet<Int64> _allFiles = null;


        /// <summary>
        /// Normalized path of files/folders
        /// </summary> 
        List<string> RegisteredPath = null;

        /// <summary>
        /// Holds all the CSV Writers
        /// </summary>
        private PrinoVex.Storage.IO.CSVWriter[] _csvWriter = new PrinoVex.Storage.IO.CSVWriter[2];

        /// <summary>
        /// Hash map of the folders and their items
        /// </summary>
        private Dictionary<long, Dictionary<long, object>> _allFolders = null;

        /// <summary>
        /// Hash map of the duplicate folders
        /// </summary>
        private Dictionary<long, SysFolder> _allDuplicateFolders = null;

        /// <summary>
        /// Hash map of the pending files
        /// </summary>
        private Dictionary<long, SysFile> _allPendingFiles = null;

        /// <summary>
        /// Hash map of the pending folders
        /// </summary>
        private Dictionary<long, SysFolder> _allPendingFolders = null;

        /// <summary>
        /// Hash map of the duplicate files
        /// </summary>
        private Dictionary<long, SysFile> _allDuplicateFiles = null;
        #endregion Implementation
    }
}
