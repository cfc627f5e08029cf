/*
 * Finds the partitions on the attached storage, builds a file system reader for each one, and runs
 * those readers as a scan whose results are stored through a data access layer. GetPartitions
 * fills the partition table and the reader map, and puts the map in the static
 * _newfileSystemReaders; Scan and StopScan use only that static map, so GetPartitions has to run
 * before a scan can find any reader. Scan either runs every reader or only the reader of one
 * chosen partition. Each run attaches the reader's events to this instance's handlers and creates
 * a database for the partition. If a database for a chosen partition already exists, Scan reads
 * its folders from that database instead of scanning again. After any scan, Scan commits, can pair
 * recycle-bin entries in ProcessIEntries, updates folder IDs and reports progress as 99 and then
 * 100. The static fields are shared by every StorageReader instance.
 */
namespace PrinoVex.Storage
{
    using CDT.FileSystemItems;
    using CDT.FileSystemReader;
    using CDT.Storage;
    using log4net;
    using PrinoVex.IO;
    using PrinoVex.Storage.DAL;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Management;
    using System.Runtime.CompilerServices;

    public partial class StorageReader : IStorageReader, IDisposable
    {
        /// <summary>
        /// Set by GetPartitions and returned as it stands, even after a failure, so a caller can
        /// get null or the table from an earlier call. Scan passes it to RaisePartitionFoundEvents
        /// when no single partition is chosen.
        /// </summary>
        private PartitionInfo[] _partitionTable;
        /// <summary>
        /// Set again from DataAccessLayerClass.Instance() for each reader that Scan starts. It
        /// stays null when no reader ran, and the later null checks in Scan skip the commits in
        /// that case.
        /// </summary>
        public DataAccessLayerClass _DALInstance;
        /// <summary>
        /// Recycle-bin folders and files keyed by node number. ProcessIEntries compares names
        /// between these maps, then clears and nulls them in its finally block.
        /// </summary>
        private Dictionary<long, SysFolder> _allRecycleBinFolders;
        private Dictionary<long, SysFolder> _allRecycleBinPendingFolders;
        private Dictionary<long, SysFile> _allRecycleBinFiles;
        /// <summary>
        /// Filled through out parameters by the WMI readers in GetPartitions and passed on to the
        /// overload of GetPartitionTable that takes these details.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _partitionDetails;
        private Dictionary<string, Dictionary<string, string>> _partitionPhysicalDetails;
        private Dictionary<string, Dictionary<string, string>> _deviceDetails;
        /// <summary>
        /// This instance's readers keyed by reader ID. ProcessNTFSonFATPartitions adds its nested
        /// NTFS reader here under a reversed ID.
        /// </summary>
        private Dictionary<string, IFileSystemReader> _fileSystemReaders;
        /// <summary>
        /// These offset sets are needed only while the partition table is built, and GetPartitions
        /// clears and nulls them afterwards.
        /// </summary>
        private HashSet<long> _partitionOffsets;
        private HashSet<long> _partitionOffsetsInSectors;
        private HashSet<long> _partitionExtendedOffsets;
        /// <summary>
        /// Node numbers paired by ProcessIEntries. Both sets are cleared and dropped once it has
        /// run.
        /// </summary>
        private HashSet<long> _allIFilesNodeNumbers;
        private HashSet<long> _allRNodeNumbers;
        /// <summary>
        /// Replaced with a new empty list at the start of every Scan.
        /// </summary>
        private List<long> _lstAllFolderContainsItem;
        private List<long> m_ListNextPartitionOffset;
        private bool _isScanningInProgress;
        /// <summary>
        /// True from the start of Scan until its end. Only while it is true does Scan run
        /// UpdateDatabaseForFolderID.
        /// </summary>
        public bool _scanningModeOn;
        /// <summary>
        /// StopScan sets this to true, and Scan sets it back to false just after calling StopScan.
        /// ProcessIEntries checks it to leave its loops early.
        /// </summary>
        private bool _isStopGetFolderObjects;
        public static SysFile m_objActiveTransferFile;
        private string _tempStoragePath;
        private Stopwatch _stopWatch;
        internal static readonly ILog Logger = LogManager.GetLogger(typeof(StorageReader));
        private long _currentReadBytes;
        private long NumberOfClustersRead;
        private long Extended13HBlock_OffsetInSector;
        /// <summary>
        /// Static, so every instance shares it. Scan sets it to 0 at the start and again at the
        /// end.
        /// </summary>
        private static int CurrentPercentage;
        private int _driveIterator;
        private int driveLetter;
        /// <summary>
        /// Static map shared by all instances, and the only map Scan and StopScan iterate. Because
        /// it is static, readers built by one instance can be scanned or stopped by another.
        /// </summary>
        private static Dictionary<string, IFileSystemReader> _newfileSystemReaders;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartitionInfo[] GetPartitions()
        {
            // Any exception is logged and swallowed, so the method still returns whatever
            // _partitionTable holds at that point.
            try
            {
                // The WMI path reads the device details first and the logical partition details
                // second, because this overload of GetPartitionTable takes both.
                if (ConfigurationSettings.IsWMIUseForPartitions)
                {
                    this.ReadWMIDeviceDetails(out this._deviceDetails);
                    this.ReadWMIPartitionLogicalDetails(out this._partitionDetails);
                    this.GetPartitionTable(this._deviceDetails, this._partitionDetails, out this._partitionTable, out this._fileSystemReaders);
                    try
                    {
                        // On the WMI path the static map is always replaced by this instance's
                        // readers.
                        _newfileSystemReaders = this._fileSystemReaders;
                    }
                    catch (Exception)
                    {
                        Logger.Error("NewFileSystemRedaer : " + _newfileSystemReaders);
                    }
                }
                else
                {
                    Logger.Error(" NOT Have WMI");
                    // The fallback overload builds the table and the readers without the WMI
                    // detail maps.
                    this.GetPartitionTable(out this._partitionTable, out this._fileSystemReaders);

                    try
                    {
                        // Here the static map is replaced only when none exists or the new map has
                        // more readers. For example, with 3 readers already stored and 2 just
                        // built, the 3 are kept, so Scan keeps using readers from the earlier
                        // call.
                        if (_newfileSystemReaders == null || _fileSystemReaders.Count > _newfileSystemReaders.Count)
                            _newfileSystemReaders = _fileSystemReaders;
                    }
                    catch (Exception)
                    {
                        Logger.Error("NewFileSystemRedaer : " + _newfileSystemReaders);
                    }
                }
                // The offset sets are cleared and then set to null, so the next GetPartitions
                // starts without them.
                if (this._partitionOffsets != null)
                {
                    this._partitionOffsets.Clear();
                }
                if (this._partitionExtendedOffsets != null)
                {
                    this._partitionExtendedOffsets.Clear();
                }
                this._partitionOffsets = null;
                this._partitionExtendedOffsets = null;
            }
            catch (Exception exception)
            {
                Logger.Error(exception.StackTrace);
                Logger.Error(exception);
            }
            return this._partitionTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Scan(FSReaderScanParams p_objScanParams)
        {
            // Refreshes the cached information of the current Process object before the scan.
            Process.GetCurrentProcess().Refresh();
            // StopScan detaches this instance's handlers from every reader in the static map and
            // stops each reader. Without this step, the += below could attach the handlers twice
            // to a reader from an earlier scan. StopScan also sets _isStopGetFolderObjects, which
            // is cleared right after.
            this.StopScan();
            bool flag = true;
            this._scanningModeOn = true;
            this._isScanningInProgress = true;
            StorageReader.CurrentPercentage = 0;
            this._isStopGetFolderObjects = false;
            this._lstAllFolderContainsItem = new List<long>();
            this._stopWatch.Reset();
            this._stopWatch.Start();
            // A null partition means every reader in the static map is scanned in turn, each into
            // its own database.
            if (p_objScanParams.CurrentPartitionInfoToScan == null)
            {
                this.RaisePartitionFoundEvents(this._partitionTable);
                if ((_newfileSystemReaders != null) && (_newfileSystemReaders.Count > 0))
                {
                    foreach (IFileSystemReader current in _newfileSystemReaders.Values)
                    {
                        if (this.eUpdatePercent != null)
                        {
                            this.eUpdatePercent(0);
                            Logger.Error("UpdatePercent(0)");
                        }
                        current.eFileFoundEvent += new DelFileFound(this.FileSystemReader_eFileFoundEvent);
                        current.eFolderFoundEvent += new DelFolderFound(this.FileSystemReader_eFolderFoundEvent);
                        current.eUpdatePercent += new UpdatePercent(this.FileSystemReader_eUpdatePercent);
                        this._DALInstance = DataAccessLayerClass.Instance();
                        // The partition ID is built from the reader ID and the decimal string of
                        // the partition offset. A reader whose scan type is neither NormalScan nor
                        // FormattedScan gets a database but no scan.
                        this._DALInstance.CreateDataBase(new PartitionId(current.ReaderID, current.PartitionOffset.ToString()), p_objScanParams.ScanType);
                        if (p_objScanParams.ScanType == ScanType.NormalScan)
                        {
                            current.NormalScan(p_objScanParams);
                        }
                        else if (p_objScanParams.ScanType == ScanType.FormattedScan)
                        {
                            current.FormattedScan(p_objScanParams);
                        }
                    }
                }
                else
                {
                    // With no readers to run, Scan still commits, processes recycle-bin entries
                    // and reports progress, but returns false.
                    flag = false;
                }
            }
            else
            {
                try
                {
                    // Stays false unless the reader ID of the requested partition is a key in the
                    // static map.
                    flag = false;
                    if (_newfileSystemReaders != null && _newfileSystemReaders.Count > 0 && (p_objScanParams.CurrentPartitionInfoToScan.PartitionID) != null)
                    {
                        if (_newfileSystemReaders.ContainsKey(p_objScanParams.CurrentPartitionInfoToScan.PartitionID.ReaderId))
                        {
                            flag = true;
                            IFileSystemReader currentFSReader = _newfileSystemReaders[p_objScanParams.CurrentPartitionInfoToScan.PartitionID.ReaderId];
                            if (this.eUpdatePercent != null)
                            {
                                this.eUpdatePercent(0);
                                Logger.Error("UpdatePercent(0)");
                            }
                            Logger.Error("Test-1");
                            // Removing the handlers before adding them keeps each handler attached
                            // at most once from this instance, even if they were attached before.
                            currentFSReader.eFileFoundEvent -= new DelFileFound(this.FileSystemReader_eFileFoundEvent);
                            currentFSReader.eFolderFoundEvent -= new DelFolderFound(this.FileSystemReader_eFolderFoundEvent);
                            currentFSReader.eUpdatePercent -= new UpdatePercent(this.FileSystemReader_eUpdatePercent);
                            currentFSReader.eFileFoundEvent += new DelFileFound(this.FileSystemReader_eFileFoundEvent);
                            currentFSReader.eFolderFoundEvent += new DelFolderFound(this.FileSystemReader_eFolderFoundEvent);
                            currentFSReader.eUpdatePercent += new UpdatePercent(this.FileSystemReader_eUpdatePercent);
                            try
                            {
                                Logger.Error("Test-2");
                                this._DALInstance = DataAccessLayerClass.Instance();
                                // The database is keyed by the requested partition's own ID, not
                                // by one rebuilt from the reader.
                                this._DALInstance.CreateDataBase(p_objScanParams.CurrentPartitionInfoToScan.PartitionID, p_objScanParams.ScanType);
                                Logger.Error("Test-3");
                                // A new database gets the partition record inserted and committed
                                // before the scan writes into it. An existing one skips the insert
                                // and, below, the scan itself.
                                if (!this._DALInstance.m_isDataBaseExists)
                                {
                                    this._DALInstance.Insert(p_objScanParams.CurrentPartitionInfoToScan, null);
                                    this._DALInstance.commitTransaction();
                                }
                                Logger.Error("Test-4");
                            }
                            catch (Exception exception)
                            {
                                Logger.Error(exception.StackTrace);
                                Logger.Error(exception.Message);
                                // Returning here skips the final commits, ProcessIEntries, the 99
                                // and 100 progress reports and the flag resets, so
                                // _isScanningInProgress and _scanningModeOn stay true.
                                return false;
                            }
                            if (!this._DALInstance.m_isDataBaseExists)
                            {
                                // Resets the static sweep flag so the new scan starts a fresh pass
                                // over the volume.
                                RawDataReader.m_IsFirstSweepThroughVolumeComplete = false;
                                if (p_objScanParams.ScanType == ScanType.NormalScan)
                                {
                                    currentFSReader.NormalScan(p_objScanParams);
                                }
                                else
                                {
                                    if (p_objScanParams.ScanType == ScanType.FormattedScan)
                                    {
                                        currentFSReader.FormattedScan(p_objScanParams);
                                        //Process NTFS partition found on FAT partition.
                                        if (bool.Parse(ConfigurationManager.AppSettings["CrossFormatSupported"]))
                                        {
                                            if ((currentFSReader is FAT16Reader) ||
                                                (currentFSReader is FAT32Reader) ||
                                                (currentFSReader is exFATReader))
                                                this.ProcessNTFSonFATPartitions(currentFSReader);
                                        }
                                    }
                                }
                                // The static set of processed offsets is cleared once the scan of
                                // this partition is over.
                                if (RawDataReader.m_ProcessedDiskOffsets != null)
                                    RawDataReader.m_ProcessedDiskOffsets.Clear();
                            }
                            else
                            {
                                // An existing database is loaded instead of scanning the partition
                                // again.
                                this.readFoldersFromDataBase();                                 
                            }                            
                        }                        
                    }                   
                }
                catch (Exception exception2)
                {
                    Logger.Error(exception2.StackTrace);
                    Logger.Error(exception2);
                }
            }
            Logger.Error("Test-5");
            // 0x63 is 99. The last step is held back until the commits and the recycle-bin
            // processing below are done.
            if (this.eUpdatePercent != null)
            {
                this.eUpdatePercent(0x63);
                Logger.Error("UpdatePercent(99)");
            }
            // Committing both before and after ProcessIEntries keeps the scanned data separate
            // from the renames made there.
            if (this._DALInstance != null)
                this._DALInstance.commitTransaction();
            this._isScanningInProgress = false;
            // ProcessIEntries runs only when that setting is on. When it is off, the recycle-bin
            // maps stay filled.
            if (ConfigurationSettings.IsRecycledBinFileNameShown)
            {
                this.ProcessIEntries();
            }
            if (this._DALInstance != null)
                this._DALInstance.commitTransaction();
            // Folder IDs are updated only for a database created by this scan, not for one read
            // back from disk.
            if (this._scanningModeOn && this._DALInstance != null && !this._DALInstance.m_isDataBaseExists)
            {
                this.UpdateDatabaseForFolderID();
            }
            if (this.eUpdatePercent != null)
            {
                this.eUpdatePercent(100);
                Logger.Error("UpdatePercent(100)");
            }
            StorageReader.CurrentPercentage = 0;
            this._scanningModeOn = false;
            this._stopWatch.Stop();
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessNTFSonFATPartitions(IFileSystemReader p_currentFileSystemReader)
        {
            Logger.Error("Test-5.I");
            // One flag is reused across the stages, so the value returned comes from the last
            // stage reached. If ObtainStrayFileOffset fails, nothing is cloned and the result is
            // false.
            bool flag = false;
            List<long> lstPList = null;
            StorageReader srNBReader = null;
            PartitionInfo pi = null;
            SysStorageReader sysStgReader = null;
            //get the list of probable partition offsets on the parent partition.
            if (p_currentFileSystemReader is FAT16Reader)
                flag = (p_currentFileSystemReader as FAT16Reader).ObtainStrayFileOffset(out lstPList);
            else if (p_currentFileSystemReader is FAT32Reader)
                flag = (p_currentFileSystemReader as FAT32Reader).ObtainStrayFileOffset(out lstPList);
            else if (p_currentFileSystemReader is exFATReader)
                flag = (p_currentFileSystemReader as exFATReader).ObtainStrayFileOffset(out lstPList);

            if (flag)
            {
                //try to clone respective file system reader parameters by renaming only PartitionInfo..
                try
                {
                    // The clone gives the parts needed to build an NTFSReader over the same
                    // storage as the FAT or exFAT reader.
                    if (p_currentFileSystemReader is FAT16Reader)
                        flag = (p_currentFileSystemReader as FAT16Reader).CloneReader(out srNBReader,
                                                                out pi, out sysStgReader);
                    else if (p_currentFileSystemReader is FAT32Reader)
                        flag = (p_currentFileSystemReader as FAT32Reader).CloneReader(out srNBReader,
                                                                out pi, out sysStgReader);
                    else if (p_currentFileSystemReader is exFATReader)
                        flag = (p_currentFileSystemReader as exFATReader).CloneReader(out srNBReader,
                                                                out pi, out sysStgReader);

                    if (flag)
                    {
                        NTFSReader nbReader = new NTFSReader(srNBReader, pi, sysStgReader);
                        //first add new reader to _fileSystemReaders collection.
                        string lstrOriginalReaderId = nbReader.ReaderID;
                        // The reversed ID is a separate key from the parent reader's. For example,
                        // "ab12" becomes "21ba". The nested reader keeps this ID while it scans,
                        // so its data is stored under that key.
                        char[] lstrOriginalReaderIDArray = nbReader.ReaderID.ToCharArray();
                        Array.Reverse(lstrOriginalReaderIDArray);
                        string lstrNewReaderID = new string(lstrOriginalReaderIDArray);
                        nbReader.ReaderID = lstrNewReaderID;
                        if (!_fileSystemReaders.ContainsKey(lstrNewReaderID))
                        {
                            _fileSystemReaders.Add(lstrNewReaderID, nbReader);
                        }
                        else
                        {
                            // Dictionary.Add throws on a duplicate key, so an older reader with
                            // the same key is removed first and then replaced.
                            _fileSystemReaders.Remove(lstrNewReaderID);
                            _fileSystemReaders.Add(lstrNewReaderID, nbReader);
                        }
                        //attach the required portions from main file system reader events.
                        nbReader.eFileFoundEvent -= new DelFileFound(this.FileSystemReader_eFileFoundEvent);
                        nbReader.eFolderFoundEvent -= new DelFolderFound(this.FileSystemReader_eFolderFoundEvent);
                        nbReader.eUpdatePercent -= new UpdatePercent(this.FileSystemReader_eUpdatePercent);

                        nbReader.eFileFoundEvent += new DelFileFound(this.FileSystemReader_eFileFoundEvent);
                        nbReader.eFolderFoundEvent += new DelFolderFound(this.FileSystemReader_eFolderFoundEvent);
                        nbReader.eUpdatePercent += new UpdatePercent(this.FileSystemReader_eUpdatePercent);
                        //process individual stray file offsets
                        foreach (long item in lstPList)
                        {
                            try
                            {
                                object aNodeObj = null;
                                flag = nbReader.ProcessStrayFiles(item, out aNodeObj);
                                //Check whether obtained node is match this offset..
                                if (flag && aNodeObj != null)
                                {
                                    // CheckForMFTOffset is called only for a SysFile or SysFolder
                                    // that has a name. Any other node keeps the true result from
                                    // ProcessStrayFiles.
                                    if ((aNodeObj is SysFile && (aNodeObj as SysFile).Name != null) || 
                                        (aNodeObj is SysFolder && (aNodeObj as SysFolder).Name != null))
                                        flag = nbReader.CheckForMFTOffset(aNodeObj);
                                }
                                else flag = false;

                                if (flag)
                                {
                                    try
                                    {
                                        // The DefaultAllocationSize setting overrides the cluster
                                        // size before StartScan reads from this offset.
                                        nbReader.CurrentPartitionInfo.BytesPerCluster = long.Parse(ConfigurationManager.AppSettings["DefaultAllocationSize"]);
                                        nbReader.StartScan(item);
                                    }
                                    catch (Exception e)
                                    {
                                        // If the scan fails, the original ID is put back, and the
                                        // break that follows still stops the search.
                                        nbReader.ReaderID = lstrOriginalReaderId;
                                        Logger.Error("Test-5Excep : " + e.StackTrace);
                                    }
                                    break;
                                }
                            }
                            catch (Exception) { }
                        }
                        // Only the reader's ID is restored. It stays in _fileSystemReaders under
                        // the reversed key.
                        nbReader.ReaderID = lstrOriginalReaderId;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.StackTrace);
                    Logger.Error(ex);
                }
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopScan()
        {
            // This flag makes the loops in ProcessIEntries stop early.
            this._isStopGetFolderObjects = true;
            SysFileIOMonitor.Instance().Reset();
            if ((_newfileSystemReaders != null) && (_newfileSystemReaders.Count > 0))
            {
                // Only the readers' events are changed, not the dictionary, so iterating its keys
                // here is allowed.
                foreach (string key in _newfileSystemReaders.Keys)
                {
                    _newfileSystemReaders[key].eFileFoundEvent -= new DelFileFound(this.FileSystemReader_eFileFoundEvent);
                    _newfileSystemReaders[key].eFolderFoundEvent -= new DelFolderFound(this.FileSystemReader_eFolderFoundEvent);
                    _newfileSystemReaders[key].eUpdatePercent -= new UpdatePercent(this.FileSystemReader_eUpdatePercent);
                    _newfileSystemReaders[key].StopScan();
                }
            }            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessIEntries()
        {
            // Each number in _allIFilesNodeNumbers is paired with the first number in
            // _allRNodeNumbers whose recycle-bin folder, or failing that whose recycle-bin file,
            // has a name that IsEqual matches. The pairs go to ChangeINameWithRName. The work is
            // quadratic: 1000 numbers in each set can take up to 1,000,000 comparisons.
            bool flag = false;
            Dictionary<long, long> dictionary = null;
            try
            {
                if (this._allIFilesNodeNumbers != null)
                {
                    foreach (long num in this._allIFilesNodeNumbers)
                    {
                        if (this._isStopGetFolderObjects)
                        {
                            break;
                        }
                        if (this._allRNodeNumbers != null)
                        {
                            foreach (long num2 in this._allRNodeNumbers)
                            {
                                if (this._isStopGetFolderObjects)
                                {
                                    break;
                                }
                                if ((((this._allRecycleBinFolders != null) && this._allRecycleBinFolders.ContainsKey(num2)) && this._allRecycleBinFiles.ContainsKey(num)) && this.IsEqual(this._allRecycleBinFolders[num2].Name, this._allRecycleBinFiles[num].Name))
                                {
                                    if (dictionary == null)
                                    {
                                        dictionary = new Dictionary<long, long>();
                                    }
                                    // The keys come from a HashSet and each one stops at its first
                                    // match, so Add never sees a duplicate key.
                                    dictionary.Add(num, num2);
                                    flag = true;
                                    break;
                                }
                                if (((this._allRecycleBinFiles != null) && this._allRecycleBinFiles.ContainsKey(num2)) && (this._allRecycleBinFiles.ContainsKey(num) && this.IsEqual(this._allRecycleBinFiles[num2].Name, this._allRecycleBinFiles[num].Name)))
                                {
                                    if (dictionary == null)
                                    {
                                        dictionary = new Dictionary<long, long>();
                                    }
                                    dictionary.Add(num, num2);
                                    flag = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Called even when nothing matched, in which case dictionary is null. Its result
                // replaces the flag set by the matching loop.
                flag = this.ChangeINameWithRName(dictionary);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
            }
            finally
            {
                // The finally block drops all four collections, even after an exception. A second
                // call therefore finds nothing to pair until they are filled again.
                if (this._allIFilesNodeNumbers != null)
                {
                    this._allIFilesNodeNumbers.Clear();
                }
                this._allIFilesNodeNumbers = null;
                if (this._allRNodeNumbers != null)
                {
                    this._allRNodeNumbers.Clear();
                }
                this._allRNodeNumbers = null;
                if (this._allRecycleBinFiles != null)
                {
                    this._allRecycleBinFiles.Clear();
                }
                this._allRecycleBinFiles = null;
                if (this._allRecycleBinFolders != null)
                {
                    this._allRecycleBinFolders.Clear();
                }
                this._allRecycleBinFolders = null;
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StorageReader(StorageParams p_objStorageParams)
        {
            this._partitionTable = null;
            this._DALInstance = null;
            this._allRecycleBinFolders = null;
            this._allRecycleBinPendingFolders = null;
            this._allRecycleBinFiles = null;
            this._partitionDetails = null;
            this._partitionPhysicalDetails = null;
            this._deviceDetails = null;
            this._fileSystemReaders = null;
            this._partitionOffsets = null;
            this._partitionOffsetsInSectors = null;
            this._partitionExtendedOffsets = null;
            this._allIFilesNodeNumbers = null;
            this._allRNodeNumbers = null;
            this._lstAllFolderContainsItem = null;
            this.m_ListNextPartitionOffset = null;
            this._isScanningInProgress = false;
            this._scanningModeOn = false;
            this._isStopGetFolderObjects = false;
            this._tempStoragePath = null;
            this._stopWatch = new Stopwatch();
            this._currentReadBytes = 0L;
            this.NumberOfClustersRead = 0L;
            this.Extended13HBlock_OffsetInSector = 0L;
            this._driveIterator = 0;
            this.driveLetter = 90;
            // Sets up log4net from the application's configuration before the first log call
            // below.
            log4net.Config.DOMConfigurator.Configure();
            // Logs the reader mode returned by SetupReaderForProduct, and then the settings are
            // initialized.
            Logger.Error("Reader Mode :  " + ConfigurationSettings.SetupReaderForProduct());
            ConfigurationSettings.InitializeSettings();
            //change the update percent to 0 when scanning begins.
            if (this.eUpdatePercent != null)
                this.eUpdatePercent(0);
            //Assign a reader id to the instance.
            this.ReaderID = System.Guid.NewGuid().ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~StorageReader()
        {
            // The finalizer hands off to Dispose.
            Dispose();
        }

        public PrinoVex.Storage.Core.DiskTypeEnum CurrentDiskType { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public long CurrentReadBytes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._currentReadBytes;
            }
        }

        public string ReaderID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public event FileFound eFileFound;

        public event FolderFound eFolderFound;

        public event PartitionFound ePartitionFound;

        /// <summary>
        /// Scan raises this with 0 before each reader runs, and later with 99 and 100.
        /// </summary>
        public event UpdateProgress eUpdatePercent;

        public event SearchHit hp;
    }
}
