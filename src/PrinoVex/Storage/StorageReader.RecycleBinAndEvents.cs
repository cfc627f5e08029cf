using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;

using log4net;
using CDT.FileSystemReader;
using CDT.FileSystemItems;
using CDT.Storage;

namespace PrinoVex.Storage
{
    public partial class StorageReader : IStorageReader, IDisposable
    {
        #region Stupid Recycle Bin Optmization

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ChangeINameWithRName(Dictionary<long, long> mappingINodeToRNodeNames)
        {
            bool isSuccess = false;

            Dictionary<Int64, RecycledBinChangedFolderClass> changedFolderNameAndPath = null;
            try
            {
                if (mappingINodeToRNodeNames != null)
                {
                    foreach (var fileNumber in mappingINodeToRNodeNames.Keys)
                    {
                        if (_isStopGetFolderObjects)
                        {
                            break;
                        }
                        // A map key that is missing from _allRecycleBinFiles throws
                        // KeyNotFoundException here, and the outer catch then skips all remaining
                        // renames and drain steps.
                        var currentIFile = _allRecycleBinFiles[fileNumber];
                        isSuccess = GetOrignalFileNameFromIFileEntryFromDeletedFile(currentIFile);

                        if (isSuccess && !string.IsNullOrEmpty(currentIFile.SavedFilePath))
                        {
                            // Example: a stored path of C:\Users\Docs\report.txt yields
                            // report.txt. A path with no backslash gives one part and is skipped,
                            // so the $R entry keeps its name.
                            var arrNames = currentIFile.SavedFilePath.Split('\\');
                            if (arrNames != null && arrNames.Length > 1)
                            {
                                var desiredFolderOrFileName = arrNames[(arrNames.Length - 1)];
                                // The $R node is looked for among cached folders first, then among
                                // cached files; a node in neither cache is left as it is.
                                if (_allRecycleBinFolders != null && _allRecycleBinFolders.ContainsKey(mappingINodeToRNodeNames[fileNumber]))
                                {
                                    RecycledBinChangedFolderClass changedFolderNameAndPathInfo = new RecycledBinChangedFolderClass()
                                    {
                                        FolderNodeNumber = mappingINodeToRNodeNames[fileNumber],
                                        OlderSysFolderName = _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].Name,
                                        OlderSysFolderPath = _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].FolderPath,
                                    };
                                    changedFolderNameAndPathInfo.ChangedSysFolderName = _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].Name = desiredFolderOrFileName;
                                    // The folder's own PathSequence entry, indexed by its own node
                                    // number, takes the new name as well.
                                    _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].PathSequence[mappingINodeToRNodeNames[fileNumber]] = desiredFolderOrFileName;

                                    // Everything after the last backslash is replaced. Example:
                                    // X\S\$RAB12 with the new name Docs becomes X\S\ after
                                    // Remove(index + 1) and X\S\Docs after the append. A path
                                    // without a backslash is not changed, and no change is
                                    // recorded for it.
                                    var index = _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].FolderPath.LastIndexOf("\\");
                                    if (index != -1)
                                    {
                                        _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].FolderPath = _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].FolderPath.Remove(index + 1);
                                        changedFolderNameAndPathInfo.ChangedSysFolderPath = _allRecycleBinFolders[mappingINodeToRNodeNames[fileNumber]].FolderPath += desiredFolderOrFileName;

                                        if (changedFolderNameAndPath == null)
                                            changedFolderNameAndPath = new Dictionary<long, RecycledBinChangedFolderClass>();
                                        if (!changedFolderNameAndPath.ContainsKey(mappingINodeToRNodeNames[fileNumber]))
                                            changedFolderNameAndPath.Add(mappingINodeToRNodeNames[fileNumber], changedFolderNameAndPathInfo);
                                        isSuccess = true;
                                    }
                                }
                                else if (_allRecycleBinFiles != null && _allRecycleBinFiles.ContainsKey(mappingINodeToRNodeNames[fileNumber]))
                                {
                                    // Files get the same last-segment rewrite, but nothing is
                                    // recorded, so no other path is patched after a file rename.
                                    _allRecycleBinFiles[mappingINodeToRNodeNames[fileNumber]].Name = desiredFolderOrFileName;

                                    var index = _allRecycleBinFiles[mappingINodeToRNodeNames[fileNumber]].FolderPath.LastIndexOf("\\");
                                    if (index != -1)
                                    {
                                        _allRecycleBinFiles[mappingINodeToRNodeNames[fileNumber]].FolderPath = _allRecycleBinFiles[mappingINodeToRNodeNames[fileNumber]].FolderPath.Remove(index + 1);
                                        _allRecycleBinFiles[mappingINodeToRNodeNames[fileNumber]].FolderPath += desiredFolderOrFileName;
                                        isSuccess = true;
                                    }
                                }
                            }
                        }
                    }
                }
                if (mappingINodeToRNodeNames != null)
                {
                    foreach (var fileNumber in mappingINodeToRNodeNames.Keys)
                    {
                        if (_isStopGetFolderObjects)
                        {
                            break;
                        }
                        if (_allRecycleBinFiles != null && _allRecycleBinFiles.ContainsKey(fileNumber))
                        {
                            var currentIFile = _allRecycleBinFiles[fileNumber];
                            IFileSystemReader reader = GetFileSystemReaderFrom(currentIFile.FileID.ParentFolderID.ReaderID);
                            if (reader is NTFSReader)
                                (reader as NTFSReader).Remove(currentIFile.FileID);
                            else if (reader is FAT32Reader)
                                (reader as FAT32Reader).Remove(currentIFile.FileID);
                            else if (reader is FAT16Reader)
                                (reader as FAT16Reader).Remove(currentIFile.FileID);

                            if (!_DALInstance.m_isDataBaseExists)
                            {
                                _DALInstance.Delete(currentIFile, null);
                            }
                            _allRecycleBinFiles.Remove(fileNumber);
                        }
                    }
                    mappingINodeToRNodeNames.Clear();
                }
                mappingINodeToRNodeNames = null;

                // Order matters: ProcessingRecycledBinFolders patches paths and moves the folders
                // into _allRecycleBinPendingFolders, which the next call reports. Files come last,
                // and their step clears the change list, so running it earlier would leave the
                // folders unpatched.
                isSuccess = ProcessingRecycledBinFolders(changedFolderNameAndPath);
                isSuccess = ProcessPendingRecycledbinFolders();
                isSuccess = ProcessingRecycledBinFiles(changedFolderNameAndPath);
            }
            catch (Exception exep)
            {
                Logger.Error(exep.StackTrace);
                Logger.Error(exep);
            }
            return isSuccess;
        }

        /// <summary>
        /// Empties _allRecycleBinPendingFolders, raising eFolderFound for each folder and inserting
        /// it in scanning mode when no database existed. Each pass picks the key at the last
        /// position of the enumeration. Reported node numbers go into addedFolderNodeNumber. This
        /// loop does not check _isStopGetFolderObjects. If the dictionary is null, the Count access
        /// throws and the catch returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ProcessPendingRecycledbinFolders()
        {
            bool isSuccess = false;
            List<Int64> addedFolderNodeNumber = new List<Int64>();
            try
            {
                while (_allRecycleBinPendingFolders.Count > 0)
                {

                    long nodeNumber = (_allRecycleBinPendingFolders.Keys).ElementAt(_allRecycleBinPendingFolders.Count - 1);
                    SysFolder currentProcessingFolder = _allRecycleBinPendingFolders[nodeNumber];
                    // When the parent was already reported, the walk below follows ParentFolderID
                    // through folders still pending and reports the last one reached. Otherwise
                    // the chosen folder itself is reported.
                    if (addedFolderNodeNumber.Contains(currentProcessingFolder.ParentFolderID))
                    {
                        while (_allRecycleBinPendingFolders.ContainsKey(currentProcessingFolder.ParentFolderID))
                        {
                            currentProcessingFolder = _allRecycleBinPendingFolders[currentProcessingFolder.ParentFolderID];
                        }

                        addedFolderNodeNumber.Add(currentProcessingFolder.FolderID.FolderNodeNumber);
                        if (eFolderFound != null) eFolderFound(currentProcessingFolder);
                        if (_scanningModeOn && !_DALInstance.m_isDataBaseExists)
                            _DALInstance.Insert(currentProcessingFolder, null);
                        _allRecycleBinPendingFolders.Remove(currentProcessingFolder.FolderID.FolderNodeNumber);
                    }
                    else
                    {
                        addedFolderNodeNumber.Add(currentProcessingFolder.FolderID.FolderNodeNumber);
                        if (eFolderFound != null) eFolderFound(currentProcessingFolder);
                        if (_scanningModeOn && !_DALInstance.m_isDataBaseExists)
                            _DALInstance.Insert(currentProcessingFolder, null);
                        _allRecycleBinPendingFolders.Remove(currentProcessingFolder.FolderID.FolderNodeNumber);
                    }
                }
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Moves every cached recycle-bin folder into _allRecycleBinPendingFolders, from the last
        /// enumerated key backwards. Before each move it applies every recorded rename whose old
        /// path the folder's path contains. Setting _allRecycleBinFolders to null afterwards drops
        /// any folders left behind by a stop request. The method always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ProcessingRecycledBinFolders(Dictionary<Int64, RecycledBinChangedFolderClass> changedFolderNameAndPath)
        {
            bool isSuccess = true;
            if (_allRecycleBinFolders != null && _allRecycleBinFolders.Count > 0)
            {
                while (_allRecycleBinFolders.Count > 0)
                {
                    if (_isStopGetFolderObjects)
                    {
                        break;
                    }
                    long nodeNumber = (_allRecycleBinFolders.Keys).ElementAt(_allRecycleBinFolders.Keys.Count - 1);
                    SysFolder folder = _allRecycleBinFolders[nodeNumber];

                    if (changedFolderNameAndPath != null)
                    {
                        foreach (var key in changedFolderNameAndPath.Keys)
                        {
                            if (_isStopGetFolderObjects)
                            {
                                break;
                            }
                            // Example: with a recorded rename of S\$RAB12 to S\Docs, the child
                            // path S\$RAB12\Sub becomes S\Docs\Sub. Contains is a case-sensitive
                            // substring test.
                            if (folder.FolderPath.Contains(changedFolderNameAndPath[key].OlderSysFolderPath))
                            {
                                if (folder.PathSequence.ContainsKey(key))
                                    folder.PathSequence[key] = changedFolderNameAndPath[key].ChangedSysFolderName;
                                folder.FolderPath = folder.FolderPath.Replace(changedFolderNameAndPath[key].OlderSysFolderPath, changedFolderNameAndPath[key].ChangedSysFolderPath);
                            }
                        }
                    }

                    if (_allRecycleBinPendingFolders == null) _allRecycleBinPendingFolders = new Dictionary<Int64, SysFolder>();
                    // Add throws ArgumentException on a node number that is already pending.
                    // Nothing here catches it, so it reaches the catch in ChangeINameWithRName.
                    _allRecycleBinPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);

                    _allRecycleBinFolders.Remove(nodeNumber);
                }
            }
            _allRecycleBinFolders = null;
            return isSuccess;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ProcessingRecycledBinFiles(Dictionary<Int64, RecycledBinChangedFolderClass> changedFolderNameAndPath)
        {
            bool isSuccess = true;
            if (_allRecycleBinFiles != null && _allRecycleBinFiles.Count > 0)
            {
                while (_allRecycleBinFiles.Count > 0)
                {
                    if (_isStopGetFolderObjects)
                    {
                        break;
                    }
                    long nodeNumber = (_allRecycleBinFiles.Keys).ElementAt(_allRecycleBinFiles.Keys.Count - 1);
                    SysFile file = _allRecycleBinFiles[nodeNumber];
                    if (changedFolderNameAndPath != null)
                    {
                        foreach (var key in changedFolderNameAndPath.Keys)
                        {
                            if (_isStopGetFolderObjects)
                            {
                                break;
                            }
                            if (file.FolderPath.Contains(changedFolderNameAndPath[key].OlderSysFolderPath))
                            {
                                file.FolderPath = file.FolderPath.Replace(changedFolderNameAndPath[key].OlderSysFolderPath, changedFolderNameAndPath[key].ChangedSysFolderPath);
                            }
                        }
                    }
                    if (eFileFound != null) eFileFound(file);
                    if (_scanningModeOn && !_DALInstance.m_isDataBaseExists)
                    {
                        if (!_lstAllFolderContainsItem.Contains(file.FileID.ParentFolderID.FolderNodeNumber))
                            _lstAllFolderContainsItem.Add(file.FileID.ParentFolderID.FolderNodeNumber);
                        _DALInstance.Insert(file, null);
                    }
                    _allRecycleBinFiles.Remove(nodeNumber);
                }
            }
            if (changedFolderNameAndPath != null)
                changedFolderNameAndPath.Clear();
            changedFolderNameAndPath = null;
            _allRecycleBinFiles = null;
            return isSuccess;
        }

        /// <summary>
        /// Compares two names case-insensitively, character by character, starting at index 2, so
        /// the first two characters are ignored: $RAB12.txt and $IAB12.txt count as equal. The loop
        /// runs over rName's length only. iFileName must therefore be at least as long, or indexing
        /// throws IndexOutOfRangeException, and any extra characters in it are ignored. A stop
        /// request returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsEqual(string rName, string iFileName)
        {
            bool isSuccess = true;

            for (int index = 2; index < rName.Length; index++)
            {
                if (_isStopGetFolderObjects)
                {
                    break;
                }
                Char rNameChar = rName[index];
                Char iFileNameChar = iFileName[index];
                if (!string.Equals(rNameChar.ToString(), iFileNameChar.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    isSuccess = false;
                    break;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads the entry's whole content, skips the first 24 bytes, decodes the rest as UTF-16
        /// little-endian, trims trailing NULs and stores the text as SavedFilePath. Entries with
        /// ActualSize zero are not read and return false. A null buffer or one shorter than 24
        /// bytes throws, and the catch returns false. An empty decoded string is still stored and
        /// returns true, so ChangeINameWithRName tests SavedFilePath itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GetOrignalFileNameFromIFileEntryFromDeletedFile(SysFile currentIFile)
        {
            bool isSuccess = false;
            string fileName = null;
            byte[] data = null;
            try
            {
                SysFileIOMonitor.Instance().Reset();
                if (currentIFile.ActualSize > 0)
                {
                    Read(currentIFile.FileID, out data, 0, 0);
                    fileName = Encoding.Unicode.GetString(data, 24, data.Length - 24);
                    fileName = fileName.TrimEnd('\0');
                    if (string.IsNullOrEmpty(fileName))
                        isSuccess = false;
                    currentIFile.SavedFilePath = fileName;
                    isSuccess = true;
                }
            }
            catch (Exception)
            {
                Logger.Error("");
            }
            return isSuccess;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsFileDeleted(SysFile file)
        {
            bool isInRecycleBinFolder = false;
            int index = 0;
            int pathCount = 0;
            string slicedFolderPath = file.FolderPath;
            if (!_isScanningInProgress)
                return isInRecycleBinFolder;
            // The first two backslash-separated segments are stripped:
            // A\B\Partition(NTFS)\$RECYCLE.BIN\S becomes Partition(NTFS)\$RECYCLE.BIN\S and
            // matches. A path ending at $RECYCLE.BIN itself has no trailing backslash and does not
            // match. If no backslash remains, IndexOf gives -1 and Substring(0) leaves the string
            // unchanged.
            while (pathCount < 2)
            {
                if (_isStopGetFolderObjects)
                {
                    break;
                }
                index = slicedFolderPath.IndexOf('\\');
                slicedFolderPath = slicedFolderPath.Substring(index + 1);

                pathCount++;
            }
            if (ConfigurationSettings.IsRecycledBinFileNameShown
                && file != null
                && !string.IsNullOrEmpty(slicedFolderPath)
                && (slicedFolderPath.ToLower().StartsWith("Partition(FAT16)\\$RECYCLE.BIN\\".ToLower())
                || slicedFolderPath.ToLower().StartsWith("Partition(FAT32)\\$RECYCLE.BIN\\".ToLower())
                || slicedFolderPath.ToLower().StartsWith("Partition(exFAT)\\$RECYCLE.BIN\\".ToLower())
                || slicedFolderPath.ToLower().StartsWith("Partition(NTFS)\\$RECYCLE.BIN\\".ToLower())))
            {
                if (_allRecycleBinFiles == null)
                    _allRecycleBinFiles = new Dictionary<long, SysFile>();
                // A node number that is already cached keeps its first SysFile, yet the method
                // still returns true, so the caller holds the file back again.
                if (!_allRecycleBinFiles.ContainsKey(file.FileID.FileNodeNumber))
                    _allRecycleBinFiles.Add(file.FileID.FileNodeNumber, file);
                if (file.Name.Length > 2 && file.Name[0] == '$' && (file.Name[1] == 'I' || file.Name[1] == 'i'))
                {
                    if (_allIFilesNodeNumbers == null) _allIFilesNodeNumbers = new HashSet<Int64>();
                    if (!_allIFilesNodeNumbers.Contains(file.FileID.FileNodeNumber))
                        _allIFilesNodeNumbers.Add(file.FileID.FileNodeNumber);

                    // These inserts do not depend on scanning mode or m_isDataBaseExists.
                    _DALInstance.Insert(file, null);
                }
                else if (file.Name.Length > 2 && file.Name[0] == '$' && (file.Name[1] == 'R' || file.Name[1] == 'r'))
                {
                    if (_allRNodeNumbers == null) _allRNodeNumbers = new HashSet<Int64>();
                    if (!_allRNodeNumbers.Contains(file.FileID.FileNodeNumber))
                        _allRNodeNumbers.Add(file.FileID.FileNodeNumber);
                }
                isInRecycleBinFolder = true;
            }
            return isInRecycleBinFolder;
        }

        /// <summary>
        /// Works like IsFileDeleted, with the same two-segment strip and prefix test. Matching
        /// folders are cached by node number, and $R-named ones are noted in _allRNodeNumbers. No
        /// insert happens here; ProcessPendingRecycledbinFolders inserts folders when it reports
        /// them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsFolderDeleted(SysFolder folder)
        {
            bool isInRecycleBinFolder = false;
            string slicedFolderPath = folder.FolderPath;
            int index = 0;
            int pathCount = 0;
            if (!_isScanningInProgress)
                return isInRecycleBinFolder;
            while (pathCount < 2)
            {
                if (_isStopGetFolderObjects)
                {
                    break;
                }
                index = slicedFolderPath.IndexOf('\\');
                slicedFolderPath = slicedFolderPath.Substring(index + 1);
                pathCount++;
            }
            if (ConfigurationSettings.IsRecycledBinFileNameShown
                && folder != null
                && !string.IsNullOrEmpty(slicedFolderPath)
                && (slicedFolderPath.ToLower().StartsWith("Partition(FAT16)\\$RECYCLE.BIN\\".ToLower())
                || slicedFolderPath.ToLower().StartsWith("Partition(FAT32)\\$RECYCLE.BIN\\".ToLower())
                || slicedFolderPath.ToLower().StartsWith("Partition(exFAT)\\$RECYCLE.BIN\\".ToLower())
                || slicedFolderPath.ToLower().StartsWith("Partition(NTFS)\\$RECYCLE.BIN\\".ToLower())))
            {
                if (_allRecycleBinFolders == null)
                    _allRecycleBinFolders = new Dictionary<long, SysFolder>();
                if (!_allRecycleBinFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    _allRecycleBinFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                if (folder.Name.Length > 2 && folder.Name[0] == '$' && (folder.Name[1] == 'R' || folder.Name[1] == 'r'))
                {
                    if (_allRNodeNumbers == null) _allRNodeNumbers = new HashSet<Int64>();
                    if (!_allRNodeNumbers.Contains(folder.FolderID.FolderNodeNumber))
                        _allRNodeNumbers.Add(folder.FolderID.FolderNodeNumber);
                }
                isInRecycleBinFolder = true;
            }
            return isInRecycleBinFolder;
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FileSystemReader_eUpdatePercent(int Percent)
        {
            if (eUpdatePercent != null)
            {
                eUpdatePercent(Percent);
            }
        }

        /// <summary>
        /// Raise Percentage Event
        /// </summary>
        /// <param name="percentage"> current percentage</param>
        /// <returns>yes or no</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RaisePercentageEvent(int percentage)
        {
            bool isSuccess = true;
            // Values outside 0 to 100 are ignored, and the method returns true either way.
            if (percentage < 0 || percentage > 100)
            {

            }
            else
            {
                // Progress only moves forward. With CurrentPercentage at 40, a call with 35 or 40
                // does nothing, and 41 stores 41 and raises the event even if no one is
                // subscribed.
                if (CurrentPercentage < percentage)
                {
                    CurrentPercentage = percentage;
                    if (eUpdatePercent != null)
                        eUpdatePercent(percentage);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Raise Partition Found Events 
        /// </summary>
        /// <param name="partitionTable"> partition Table          </param>
        /// <returns>yes or no</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool RaisePartitionFoundEvents(PartitionInfo[] partitionTable)
        {
            bool isSuccess = false;

            // Returns true for a table with any entries, subscribed or not, and false for a null
            // or empty table.
            if (partitionTable != null)
            {
                for (int index = 0; index < partitionTable.Length; index++)
                {
                    if (ePartitionFound != null)
                        ePartitionFound(partitionTable[index]);
                    isSuccess = true;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Maps a row position onto 0 to 95 with integer arithmetic and raises eUpdatePercent only
        /// when the value exceeds previousPercentage. The returned value serves as the next call's
        /// previousPercentage. Example: row 50 of 200 gives 4750 / 200 = 23.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int UpdateProgressPercent(int totalrowCnt, int previousPercentage, int p_CurrentRow)
        {
            int currentPercentage = 0;
            try
            {
                // A zero totalrowCnt throws DivideByZeroException, caught with 0 returned. An
                // unsubscribed eUpdatePercent throws NullReferenceException, caught with the
                // computed value returned. Without overflow checking, p_CurrentRow * 95 wraps
                // negative once p_CurrentRow exceeds 22,605,091.
                currentPercentage = (p_CurrentRow * 95) / totalrowCnt;
                if (currentPercentage > previousPercentage)
                    eUpdatePercent(currentPercentage);
            }
            catch (Exception)
            {
            }
            return currentPercentage;
        }

        /// <summary>
        /// With no eFolderFound subscriber nothing happens at all, so recycle-bin folders are not
        /// cached either. Otherwise recycle-bin folders are held back for
        /// ProcessPendingRecycledbinFolders. All other folders are reported now and inserted when
        /// scanning mode is on and no database existed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FileSystemReader_eFolderFoundEvent(SysFolder objFolder)
        {
            if (eFolderFound != null)
            {
                if (!IsFolderDeleted(objFolder))
                {
                    eFolderFound(objFolder);
                    if (_scanningModeOn && !_DALInstance.m_isDataBaseExists)
                        _DALInstance.Insert(objFolder, null);
                }
            }
        }

        /// <summary>
        /// Files get the same treatment as folders. Recycle-bin files are cached by IsFileDeleted.
        /// Other files are reported at once, with the same parent bookkeeping and insert that
        /// ProcessingRecycledBinFiles does for held-back files.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FileSystemReader_eFileFoundEvent(SysFile objFile)
        {
            if (eFileFound != null)
            {
                if (!IsFileDeleted(objFile))
                {
                    eFileFound(objFile);

                    if (_scanningModeOn && !_DALInstance.m_isDataBaseExists)
                    {
                        if (!_lstAllFolderContainsItem.Contains(objFile.FileID.ParentFolderID.FolderNodeNumber))
                        {
                            _lstAllFolderContainsItem.Add(objFile.FileID.ParentFolderID.FolderNodeNumber);
                        }
                        _DALInstance.Insert(objFile, null);
                    }
                }
            }
        }

        #region Initialization and Wait related.



        /// <summary>
        /// Lists disk drives through WMI, reads the property names in WMIClassesPropertiesEnum, and
        /// keys each drive by its Index. The mode decides which drives are kept: removable or
        /// USB-model drives for pen-drive recovery, solid-state ones for SSD recovery, and all
        /// drives for HDD recovery. deviceDetails stays null if WMI returns no drives, and is empty
        /// if none match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadWMIDeviceDetails(out Dictionary<string, Dictionary<string, string>> deviceDetails)
        {
            deviceDetails = null;


            // Class and property names are enum member names, so this query reads SELECT * FROM
            // Win32_DiskDrive, and renaming an enum member changes what WMI is asked for.
            String wmiClass = Enum.GetName(typeof(PrinoVex.WMI.WMIClassesEnum), PrinoVex.WMI.WMIClassesEnum.Win32_DiskDrive);
            string[] propertyNames = Enum.GetNames(typeof(PrinoVex.WMI.WMIClassesPropertiesEnum));
            string queryString = "SELECT * FROM " + wmiClass;
            string primaryKeyPropertyName = Enum.GetName(typeof(PrinoVex.WMI.WMIClassesPropertiesEnum), PrinoVex.WMI.WMIClassesPropertiesEnum.Index);
            WqlObjectQuery query = new WqlObjectQuery(queryString);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

            foreach (ManagementObject managementObject in searcher.Get())
            {
                if (_isStopGetFolderObjects)
                {
                    break;
                }
                if (deviceDetails == null)
                    deviceDetails = new Dictionary<string, Dictionary<string, string>>();

                try
                {
                    // A drive without an Index value, or with a duplicate key, throws and is
                    // skipped by the outer catch.
                    string key = managementObject[primaryKeyPropertyName].ToString();
                    Dictionary<string, string> propertyValues = null;
                    foreach (string propName in propertyNames)
                    {
                        if (_isStopGetFolderObjects)
                        {
                            break;
                        }
                        if (propertyValues == null)
                            propertyValues = new Dictionary<string, string>();
                        try
                        {
                            bool isSSD = false;
                            // MediaType needs DeviceID to have been read already. Enum.GetNames
                            // lists names in value order, so DeviceID must come earlier in the
                            // enum; otherwise the lookup throws and MediaType is left out.
                            if (propName.Equals("MediaType"))
                            {
                                isSSD = QueryForSSD(propertyValues["DeviceID"]);
                                if (isSSD) propertyValues.Add(propName, "Solid State Drive");
                                else propertyValues.Add(propName, managementObject[propName].ToString());
                            }
                            else propertyValues.Add(propName, managementObject[propName].ToString());
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // These checks index propertyValues directly. A drive missing MediaType or
                    // Model throws KeyNotFoundException and is dropped. ContainsKey stops a
                    // removable USB-model drive from being added twice.
                    if (ConfigurationSettings.ToolIsPenDriveRecovery)
                    {
                        if (string.Equals(propertyValues[WMI.WMIClassesPropertiesEnum.MediaType.ToString()],
                            "Removable Media"))
                            deviceDetails.Add(key, propertyValues);

                        if (propertyValues[WMI.WMIClassesPropertiesEnum.Model.ToString()].Contains("USB Device"))
                        {
                            if (!deviceDetails.ContainsKey(key))
                                deviceDetails.Add(key, propertyValues);
                        }
                    }
                    else if (ConfigurationSettings.ToolIsSSDRecovery)
                    {
                        if (string.Equals(propertyValues[WMI.WMIClassesPropertiesEnum.MediaType.ToString()],
                            "Solid State Drive"))
                            deviceDetails.Add(key, propertyValues);
                        Logger.Error("SSD Device Added Succesfully!!!");
                    }
                    else if (ConfigurationSettings.ToolIsHDDRecovery)
                    {
                        deviceDetails.Add(key, propertyValues);
                    }
                }
                catch (Exception exep)
                {
                    Logger.Error(exep.StackTrace);
                    Logger.Error(exep.Message);
                }
            }
        }

        /// <summary>
        /// Lists logical disks through WMI and keeps every property named in
        /// WMIClassesPropertiesEnum, keyed by VolumeSerialNumber, with no filtering. Missing
        /// properties are skipped one at a time. A duplicate key is dropped by the outer catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadWMIPartitionLogicalDetails(out Dictionary<string, Dictionary<string, string>> partitionDetails)
        {
            partitionDetails = null;

            String wmiClass = Enum.GetName(typeof(PrinoVex.WMI.WMIClassesEnum), PrinoVex.WMI.WMIClassesEnum.Win32_LogicalDisk);
            string[] propertyNames = Enum.GetNames(typeof(PrinoVex.WMI.WMIClassesPropertiesEnum));
            string queryString = "SELECT * FROM " + wmiClass;
            string primaryKeyPropertyName = Enum.GetName(typeof(PrinoVex.WMI.WMIClassesPropertiesEnum), PrinoVex.WMI.WMIClassesPropertiesEnum.VolumeSerialNumber);
            WqlObjectQuery query = new WqlObjectQuery(queryString);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            Logger.Error("In ReadWMIPartitionLogicalDetails ");
            foreach (ManagementObject managementObject in searcher.Get())
            {
                if (_isStopGetFolderObjects)
                {
                    break;
                }
                if (partitionDetails == null)
                    partitionDetails = new Dictionary<string, Dictionary<string, string>>();

                try
                {
                    string key = string.Empty;
                    // A disk without a serial number gets a fresh GUID as its key, so it is still
                    // stored.
                    try
                    {
                        key = managementObject[primaryKeyPropertyName].ToString();
                    }
                    catch (Exception)
                    {
                        key = Guid.NewGuid().ToString();
                    }

                    Dictionary<string, string> propertyValues = null;
                    foreach (string propName in propertyNames)
                    {
                        if (_isStopGetFolderObjects)
                        {
                            break;
                        }
                        if (propertyValues == null)
                            propertyValues = new Dictionary<string, string>();
                        try
                        {
                            propertyValues.Add(propName, managementObject[propName].ToString());
                        }
                        catch (Exception)
                        {
                        }
                    }
                    partitionDetails.Add(key, propertyValues);
                }
                catch (Exception exep)
                {
                    Logger.Error(exep.StackTrace);
                    Logger.Error(exep.Message);
                }
            }
            Logger.Error("Partition Details Count : " + partitionDetails.Count);
        }

        /// <summary>
        /// Probes \\.\PhysicalDrive0, 1, 2 and so on until a drive fails to open. Each drive's
        /// first 32 MiB are read, and only a full-length read is parsed. Extended partitions are
        /// dropped, and the rest get volume boot record details and readers. Per-drive exceptions
        /// are logged and probing continues. The returned flag is simply the last value assigned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GetPartitionTable(out PartitionInfo[] partitionTable, out Dictionary<string, CDT.FileSystemReader.IFileSystemReader> fileSystemReaders)
        {
            bool isSuccess = true;
            partitionTable = null;
            fileSystemReaders = null;
            int phyDevCount = 0;
            List<PartitionInfo> totalReadPatitions = null;
            List<PrinoVex.IO.SysStorageReader> lstStorageReader = new List<PrinoVex.IO.SysStorageReader>();

            while (true)
            {
                try
                {
                    string driveName = "\\\\.\\PhysicalDrive" + phyDevCount;
                    PrinoVex.IO.SysStorageReader objStorageReader = new PrinoVex.IO.SysStorageReader(driveName, -1);
                    if (!objStorageReader.Open())
                    {
                        break;
                    }
                    lstStorageReader.Add(objStorageReader);

                    if (objStorageReader != null)
                    {
                        //Attempting to read whole 32 Mega Byte - As this is the preallocated space.
                        byte[] data = null;
                        isSuccess = objStorageReader.Read(out data, 0, (32 * 1024 * 1024));
                        // 32 * 1024 * 1024 is 33,554,432 bytes; a shorter buffer means this
                        // drive's partitions are not parsed.
                        if (data != null && data.Length == 32 * 1024 * 1024)
                        {
                            //32 MB is read.
                            List<PartitionInfo> allPartitions = null;
                            isSuccess = ReadPartitions
                                (objStorageReader
                                , 0
                                , ref data
                                , out allPartitions
                                , null
                                , 0);
                            // Extended entries are removed before the table is kept, so the log
                            // below also shows the filtered list.
                            allPartitions = RemoveAllExtendedPartitionsIfAny(allPartitions);
                            if (isSuccess && allPartitions != null && allPartitions.Count > 0)
                            {
                                //AllPartitions that are read is available.
                                partitionTable = allPartitions.ToArray();
                                //We again process the volume boot records of all presentable partitions.
                                isSuccess = ReadPartitionPartialInformation(objStorageReader, ref partitionTable, ref fileSystemReaders);
                                isSuccess = true; //We should proceed, even if only one partition had issue.

                                if (partitionTable != null && partitionTable.Length > 0)
                                {
                                    if (totalReadPatitions == null)
                                        totalReadPatitions = new List<PartitionInfo>();
                                    // InsertRange(0, …) puts later drives first: drive 0 with A
                                    // and B, then drive 1 with C, gives C, A, B.
                                    totalReadPatitions.InsertRange(0, partitionTable);
                                }
                            }
                            if (allPartitions != null && allPartitions.Count > 0)
                            {
                                Logger.Error("Partitions : ");
                                Display(allPartitions.ToArray());
                            }
                        }
                    }
                }
                catch (Exception exep)
                {
                    Logger.Error(exep.StackTrace);
                    Logger.Error(exep.Message);
                }
                phyDevCount++;
                // The offset lists are cleared and nulled after every drive, whether it succeeded
                // or threw, so the next drive starts with none.
                if (_partitionOffsets != null)
                    _partitionOffsets.Clear();
                _partitionOffsets = null;
                if (_partitionExtendedOffsets != null)
                    _partitionExtendedOffsets.Clear();
                _partitionExtendedOffsets = null;
            }

            if (totalReadPatitions != null && totalReadPatitions.Count > 0)
                partitionTable = totalReadPatitions.ToArray();

            return isSuccess;
        }

        #endregion
    }
}
