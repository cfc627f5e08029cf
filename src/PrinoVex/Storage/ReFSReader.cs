using CDT.FileSystemItems;
using CDT.FileSystemReader;
using PrinoVex.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using PrinoVex.Storage.IO;
using PrinoVex.Storage;
using log4net;
using log4net.Config;

namespace PrinoVex.Storage
{
    /// <summary>
    /// Keeps every found folder and file in memory keyed by node number, so GetFile,
    /// GetFolderObjects and Remove only see items that passed through the found-event methods of
    /// this same instance.
    /// </summary>
    class ReFSReader : IFileSystemReader
    {
        #region Private Fields

        /// <summary>
        /// Receives each SysFile that GetFolderObjects returns to a caller; the constructor refuses
        /// a null value.
        /// </summary>
        StorageReader _storageReaderInstance = null;
        /// <summary>
        /// Partition state shared by every step: its offset and cluster size drive all device
        /// reads, and its label and letter form the first segment of every built path.
        /// GetPartitionInformation replaces it with the object it fills.
        /// </summary>
        PartitionInfo _currentPartitionInfo = null;
        /// <summary>
        /// Source of all device reads; the offsets passed to it are absolute, so each read here
        /// adds the partition offset itself. The constructor does not check it for null.
        /// </summary>
        SysStorageReader _sysStorageReaderInstance = null;
        /// <summary>
        /// Report writers by slot: CreateCSVReports fills slot 0, file events add rows to slot 1
        /// and folder events to slot 2, each only when that slot holds a writer.
        /// </summary>
        private CSVWriter[] _csvWriter = new CSVWriter[3];
        /// <summary>
        /// Node numbers of every accepted file, used by RaiseFileFoundEvent and AddFile to detect a
        /// number already in use; created on the first file and set to null by Reset.
        /// </summary>
        HashSet<long> _allFiles;
        public List<Int32> f_objRecordNo = new List<Int32>();
        /// <summary>
        /// Passed by reference into each RawDataReader.GenerateFileFromRawData call, so whatever
        /// that call stores here is seen by later offsets and by the other carving threads.
        /// </summary>
        HashSet<long> m_VHDInternalData = null;
        /// <summary>
        /// Folder registry: the key is a folder's node number and the value maps child node numbers
        /// to objects. Each folder sits in its own inner dictionary under its own number, which is
        /// why lookups read _allFolders[id][id] to get the SysFolder; files go into their parent's
        /// inner dictionary.
        /// </summary>
        Dictionary<long, Dictionary<long, object>> _allFolders = null;
        Dictionary<long, SysFolder> _tempAllFolders;
        Dictionary<long, SysFile> _tempAllFiles;
        Dictionary<long, SysFile> _allDuplicateFiles;
        Dictionary<long, SysFolder> _allDuplicateFolders;
        /// <summary>
        /// Folders whose parent was not registered when they were raised, keyed by node number;
        /// only the first one per number is kept.
        /// </summary>
        Dictionary<long, SysFolder> _allPendingFolders;
        /// <summary>
        /// Files held back the same way when their parent folder was not registered at the time
        /// they were raised.
        /// </summary>
        Dictionary<long, SysFile> _allPendingFiles;
        Dictionary<long, KeyValuePair<int, SysFile>> _RawFiles;
        private List<KeyValuePair<long, long>> OffsetsToIgnore_VHD;
        /// <summary>
        /// Every FolderPath accepted so far, for files and folders alike. AddFile and AddFolder
        /// scan it linearly and reject any item whose computed path equals an entry under ordinal,
        /// case-sensitive comparison.
        /// </summary>
        List<string> RegisteredPath;
        long _currentBytesRead = 0;
        /// <summary>
        /// Next replacement node number, starting at 4294967295 (UInt32.MaxValue) so replacements
        /// sit above the 32-bit range; each collision takes the current value and increments it.
        /// </summary>
        long _mftNodeNumber = UInt32.MaxValue;
        /// <summary>
        /// Incremented when CreateCSVReports creates a writer; Reset sets it to 0.
        /// </summary>
        int _count = 1;
        int _noNameFileNameIter = 0;
        /// <summary>
        /// Stop request read by the scan loops, the path walk and the carving threads; volatile so
        /// a write made by StopScan on another thread is seen by loops already running.
        /// </summary>
        volatile bool _isStopScan = false;
        /// <summary>
        /// Set once the Raw Files folder has been raised; read and written only inside
        /// objectRawFileFolderLock, so only one carving thread creates that folder.
        /// </summary>
        bool m_boolIsRawFilesNodeCreated = false;
        /// <summary>
        /// Node number for the next carved file, starting at 1; AssignParentFolderToFile advances
        /// it while the lock is held.
        /// </summary>
        long _nodeIterator = 1;
        /// <summary>
        /// Relative report folder; the static constructor assigns the same value again.
        /// </summary>
        public static string AllCSVReportDirectoryPath = "Reports\\";
        private string _orphansReportFileName = string.Empty;
        private static readonly log4net.ILog LoggerInstance = log4net.LogManager.GetLogger(typeof(ReFSReader));
        #endregion

        #region Private Methods

        private HashSet<long> _AllProcessedOffset = new HashSet<long>();

        /// <summary>
        /// Read length in bytes for table pages, and the stride used for the second location
        /// ReadSUPBBlock tries.
        /// </summary>
        public ulong pageSize = 16384; //Page Size
        public ulong pageHeaderSize = 80; //Page Header Size
        /// <summary>
        /// Serializes folder creation and file registration by the carving threads, because the
        /// registry dictionaries and counters are shared among them.
        /// </summary>
        private readonly object objectRawFileFolderLock = new object();
        /// <summary>
        /// Absolute device offset of each carved hit mapped to the file-type id reported for it;
        /// null until ProcessRawFiles finds the first hit, then read by the carving threads.
        /// </summary>
        private Dictionary<long, int> m_longRawFileOffset = null;

        #endregion

        #region Global Methods

        /// <summary>
        /// Ignores both arguments and returns the current partition info unchanged.
        /// </summary>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            return _currentPartitionInfo;
        }

        public PartitionInfo CurrentPartitionInfo
        {
            get { return _currentPartitionInfo; }
        }

        public long MFTStartOffset { get; private set; }

        public SysStorageReader CurrentSysStorageReaderInstance
        {
            get
            {
                return _sysStorageReaderInstance;
            }
        }

        public long PartitionOffset
        {
            get
            {
                return _currentPartitionInfo.Offset;
            }
            set
            {
                bool NTFSPartInfo = false;
                if (_currentPartitionInfo == null)
                    _currentPartitionInfo = new PartitionInfo();
                else
                    _currentPartitionInfo.Offset = value;
            }
        }

        /// <summary>
        /// Reads and writes the reader id on the current partition's id; it is the first argument
        /// of every FolderID built here, so the value at scan time appears in all of them.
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

        #region Public Events

        /// <summary>
        /// Raised once per accepted file, after it enters the registry; not raised for pending
        /// items or for items rejected by path.
        /// </summary>
        public event DelFileFound eFileFoundEvent;
        /// <summary>
        /// Raised once per accepted folder after AddFolder succeeds; pending folders and path
        /// duplicates do not raise it.
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;
        public event DelGetActualOffset eGetActualOffset;
        public event DelGetBuffer eGetBufferEvent;
        /// <summary>
        /// Receives progress from ProcessRawFiles, which halves its value so the sweep reports at
        /// most 50.
        /// </summary>
        public event UpdatePercent eUpdatePercent;

        #endregion

        /// <summary>
        /// Configures logging, rejects a null storage reader or partition info with an exception
        /// and keeps the three references; no device access happens here.
        /// </summary>
        public ReFSReader(StorageReader storageReaderInstance, PartitionInfo partitionInfo, SysStorageReader sysStorageReaderInstance)
        {
            // Loads log4net settings from the application configuration on every construction.
            XmlConfigurator.Configure();

            if (storageReaderInstance == null || partitionInfo == null)
                throw new NotImplementedException("Parameters null exception");

            _storageReaderInstance = storageReaderInstance;
            _currentPartitionInfo = partitionInfo;
            _sysStorageReaderInstance = sysStorageReaderInstance;
        }

        /// <summary>
        /// Runs Reset when the garbage collector finalizes the instance, emptying the registries.
        /// </summary>
        ~ReFSReader()
        {
            Reset();
        }

        /// <summary>
        /// Looks up the parent folder's inner dictionary, then the file's node number inside it.
        /// The parent must be a registered folder, since the dictionary indexer throws
        /// KeyNotFoundException for an unknown key; an unknown file in a known folder gives null.
        /// </summary>
        public SysFile GetFile(FileID fileID)
        {
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null &&
                _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
                return _allFolders[fileID.ParentFolderID.FolderNodeNumber][fileID.FileNodeNumber] as SysFile;
            else
                return null;
        }

        /// <summary>
        /// Returns every object stored under the folder's node number, including the folder itself,
        /// and passes each SysFile among them to the storage reader on the way. Returns null when
        /// nothing is registered or the folder holds no objects; an unregistered folder number
        /// makes the indexer throw.
        /// </summary>
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            // Clearing the flag at entry means only a StopScan made during the loop below cuts it
            // short; it is cleared again before returning.
            _isStopScan = false;
            object[] mainArray = null;
            if (_isStopScan) return mainArray;

            if (_allFolders != null && _allFolders.Count > 0)
            {
                Dictionary<long, object> childObjects = _allFolders[p_objFolderID.FolderNodeNumber];

                foreach (var item in childObjects.Values)
                {
                    if (_isStopScan)
                    {
                        break;
                    }

                    if (item is SysFile)
                        _storageReaderInstance.FileSystemReader_eFileFoundEvent(item as SysFile);
                }
                // Subfolders are not in this dictionary, because AddFolder stores a folder only
                // under its own number, so the array holds the folder's files plus the folder
                // itself.
                if (childObjects != null && childObjects.Values != null && childObjects.Values.Count > 0)
                    mainArray = childObjects.Values.ToArray();
            }
            _isStopScan = false;
            return mainArray;
        }

        /// <summary>
        /// Removes the file from its parent's inner dictionary and returns true only if it was
        /// there. Its node number stays in _allFiles, so a later file with that number is still
        /// renumbered; an unregistered parent makes the indexer throw.
        /// </summary>
        public bool Remove(FileID fileID)
        {
            bool s = false;
            if (_allFolders[fileID.ParentFolderID.FolderNodeNumber] != null &&
                _allFolders[fileID.ParentFolderID.FolderNodeNumber].ContainsKey(fileID.FileNodeNumber))
            {
                _allFolders[fileID.ParentFolderID.FolderNodeNumber].Remove(fileID.FileNodeNumber);
                s = true;
            }
            return s;
        }

        /// <summary>
        /// Fills sector and cluster size from fixed positions in the boot sector and stores the
        /// object as the current partition; always returns false.
        /// </summary>
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo)
        {
            bool partitionInformation = false;

            int currentIndex = 0;

            byte[] datBuffer = currentPartitionInfo.BootSector;

            // The index becomes 0x402 (1026) here and 1066 after the next step, where a big-endian
            // 32-bit value is read as the cluster size.
            currentIndex += 0x402;      // 0x400 + 2

            // Sector size is fixed at 512 bytes rather than read from the buffer.
            currentPartitionInfo.BytesPerSectors = 0x200;

            currentIndex += 40;

            currentPartitionInfo.BytesPerCluster = (long)Utilities.BigEndianConverter.ToUInt32(datBuffer, currentIndex);

            _currentPartitionInfo = currentPartitionInfo;

            return partitionInformation;
        }

        /// <summary>
        /// The JIT will not inline this method. It reads geometry and the reader id from the boot
        /// sector, then runs the metadata chain; each step's result overwrites the previous one, so
        /// the value returned is the device-read result from ReadVolumeInfoTable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetPartitionInformation(ref PartitionInfo currentPartitionInfo, Dictionary<string, Dictionary<string, string>> partitionDetails)
        {
            LoggerInstance.Error("In ReFS partition Information");

            bool partitionInformation = false;

            int currentIndex = 0;

            byte[] datBuffer = currentPartitionInfo.BootSector;

            // The index goes to 24, then 32 for a little-endian 32-bit sector size, then 36 for
            // the sectors-per-cluster count.
            currentIndex += 24;

            currentIndex += 8;
            currentPartitionInfo.BytesPerSectors = BitConverter.ToInt32(datBuffer, currentIndex);

            currentIndex += 4;
            currentPartitionInfo.SectorsPerCluster = BitConverter.ToInt32(datBuffer, currentIndex);

            // Reads the same 32-bit value at index 36 again and multiplies it by the sector size;
            // 512-byte sectors and 8 sectors per cluster give 4096.
            currentPartitionInfo.BytesPerCluster = BitConverter.ToUInt32(datBuffer, currentIndex) * currentPartitionInfo.BytesPerSectors;
            currentIndex = 0x38;
            // The 64-bit value at 0x38 (56) is formatted as uppercase hex without leading zeros,
            // so 0x1A2B becomes 1A2B.
            String Temp_PtnID = BitConverter.ToUInt64(datBuffer, currentIndex).ToString("X");

            // The string is "0" only when all eight bytes are zero; then the reader id is left as
            // it was.
            if (Temp_PtnID != "0")
            {
                if (Temp_PtnID.Length != 8)
                {
                    // Prepends zeros up to eight characters: 1A2B needs four and becomes 00001A2B.
                    // A string longer than eight characters is kept unchanged.
                    for (int i = 8 - Temp_PtnID.Length, j = 0; j < i; ++j)
                    {
                        Temp_PtnID = "0" + Temp_PtnID;
                    }
                }
                currentPartitionInfo.PartitionID.ReaderId = Temp_PtnID;
                LoggerInstance.Error("ReFS Partition ReaderID: " + currentPartitionInfo.PartitionID.ReaderId.ToString());

            }

            // Order matters: ReadCHKPPoints reads the references ReadSUPBBlock sets,
            // ReadObjectTable reads the clusters ReadCHKPPoints sets, and ReadVolumeInfoTable
            // reads the cluster ReadObjectTable sets. All four take offset and cluster size from
            // _currentPartitionInfo, which is replaced by the passed object only after them.
            partitionInformation = ReadSUPBBlock();
            partitionInformation = ReadCHKPPoints();
            partitionInformation = ReadObjectTable();
            partitionInformation = ReadVolumeInfoTable();

            _currentPartitionInfo = currentPartitionInfo;

            return partitionInformation;
        }

        /// <summary>
        /// Reads one cluster at cluster 30 of the partition and, when it carries the expected
        /// signature, fills numberOfCHKP and the two 64-bit references from it. If the signature
        /// check fails it tries 30 × pageSize bytes in instead; with 4096-byte clusters the tries
        /// are 122880 and 491520 bytes past the partition start. Returns the last Read result, not
        /// whether a signature matched.
        /// </summary>
        private bool ReadSUPBBlock()
        {
            bool readSignature = false;
            int currentIndex = 0;
            int SuperBlockOffset = 30;

            byte[] datBuffer = null;
            int valueToJump = 0;
            readSignature = _sysStorageReaderInstance.Read(out datBuffer, CurrentPartitionInfo.BytesPerCluster * SuperBlockOffset + CurrentPartitionInfo.Offset, (int)CurrentPartitionInfo.BytesPerCluster);

            try
            {
                if (IsSUPBSignatureFound(datBuffer))
                {
                    currentIndex = 112;
                    // The 32-bit value at 112 is a byte position within the same block where the
                    // two references sit back to back; the value at 116 goes to numberOfCHKP.
                    valueToJump = BitConverter.ToInt32(datBuffer, currentIndex);

                    currentIndex += 4;
                    numberOfCHKP = BitConverter.ToUInt32(datBuffer, currentIndex);

                    currentIndex = valueToJump;
                    CHKPReference1 = BitConverter.ToUInt64(datBuffer, currentIndex);
                    LoggerInstance.Error("CHKPReference1 : " + CHKPReference1);

                    currentIndex += 8;

                    CHKPReference2 = BitConverter.ToUInt64(datBuffer, currentIndex);
                    LoggerInstance.Error("CHKPReference2 : " + CHKPReference2);
                }
                else
                {
                    // The second try reads cluster-size bytes at the pageSize-based position; if
                    // this also fails the check, the reference properties keep their earlier
                    // values.
                    readSignature = _sysStorageReaderInstance.Read(out datBuffer, (int)pageSize * SuperBlockOffset + CurrentPartitionInfo.Offset, (int)CurrentPartitionInfo.BytesPerCluster);
                    if (IsSUPBSignatureFound(datBuffer))
                    {
                        currentIndex = 112;
                        valueToJump = BitConverter.ToInt32(datBuffer, currentIndex);

                        currentIndex += 4;
                        numberOfCHKP = BitConverter.ToUInt32(datBuffer, currentIndex);

                        currentIndex = valueToJump;
                        CHKPReference1 = BitConverter.ToUInt64(datBuffer, currentIndex);
                        LoggerInstance.Error("CHKPReference1 : " + CHKPReference1);

                        currentIndex += 8;

                        CHKPReference2 = BitConverter.ToUInt64(datBuffer, currentIndex);
                        LoggerInstance.Error("CHKPReference2 : " + CHKPReference2);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse error, such as a null buffer or a position past the buffer end, is
                // logged and swallowed, leaving the properties partly or wholly unset.
                LoggerInstance.Error("Exception in SUPB Block");
            }
            return readSignature;
        }


        /// <summary>
        /// Reads pageSize bytes at cluster objTableOffset and, if the 32-bit value at 0x48 is 2 and
        /// the page carries the expected signature, walks its record list to pick up the cluster
        /// numbers stored for keys 0x500, 0x501 and 0x600. When the check at 0x48 fails it reads
        /// the copy at dupObjTableoffset instead.
        /// </summary>
        private bool ReadObjectTable()
        {
            bool readSignature = false;
            int currentIndex = 0;

            byte[] datBuffer = null;
            int infoOfContinuationOffset = 0;
            long recordNumber = 0;

            long preHeaderSize = 0;
            long recordSize = 0;
            long recKey = 0;
            readSignature = _sysStorageReaderInstance.Read(out datBuffer, CurrentPartitionInfo.BytesPerCluster * (long)objTableOffset + CurrentPartitionInfo.Offset, (int)pageSize);
            try
            {
                if (BitConverter.ToUInt32(datBuffer, 0x48) == 0x02)
                {
                    if (IsMSBSignatureFound(datBuffer))
                    {
                        currentIndex += 80;
                        // The 32-bit value at 80 is a displacement X counted from 80; the header
                        // size is read at 80 + X + 16 and the record count at 80 + X + 20.
                        infoOfContinuationOffset = BitConverter.ToInt32(datBuffer, currentIndex);

                        currentIndex += infoOfContinuationOffset;
                        currentIndex += 16;
                        preHeaderSize = BitConverter.ToUInt32(datBuffer, currentIndex);

                        currentIndex += 4;
                        recordNumber = BitConverter.ToUInt32(datBuffer, currentIndex);
                        // Caps the count at a quarter of the buffer length, 4096 for a 16384-byte
                        // page, before allocating; a larger count throws and is logged by the
                        // catch below.
                        if (recordNumber > datBuffer.Length / 4)
                            throw new InvalidDataException("Record count exceeds page size");

                        int[] recordOffset = new int[recordNumber];
                        currentIndex += 12;
                        recordSize = BitConverter.ToUInt32(datBuffer, currentIndex);

                        // The offset table starts at 80 + X + header size; each entry is 4 bytes,
                        // of which only the low 16 bits are read and then shifted by 80 + X.
                        // Example: X = 40 and header size 32 put the table at 152, and an entry of
                        // 0x100 points at 376.
                        currentIndex = 80 + infoOfContinuationOffset;
                        currentIndex += (int)preHeaderSize;

                        for (int i = 0; i < recordNumber; i++)
                        {
                            recordOffset[i] = BitConverter.ToUInt16(datBuffer, currentIndex) + 80 + infoOfContinuationOffset;
                            currentIndex += 4;
                        }

                        //test for reading
                        for (int j = 0; j < recordNumber; j++)
                        {
                            currentIndex = 0;
                            long valA = 0;
                            long valB = 0;
                            long valC = 0;
                            long valD = 0;
                            long valE = 0;
                            long valF = 0;

                            // Reads the record's leading fields: valB at +4, valC at +6, valD at
                            // +10 and valE at +12; only valB and valD are used below.
                            currentIndex = recordOffset[j];
                            valA = BitConverter.ToUInt32(datBuffer, currentIndex);
                            currentIndex += 4;
                            valB = BitConverter.ToInt16(datBuffer, currentIndex);
                            currentIndex += 2;
                            valC = BitConverter.ToInt16(datBuffer, currentIndex);
                            currentIndex += 4;
                            valD = BitConverter.ToInt16(datBuffer, currentIndex);
                            currentIndex += 2;
                            valE = BitConverter.ToInt16(datBuffer, currentIndex);

                            #region recordoffset + valB + 0x08    8

                            // The record key is the 64-bit value at record start + valB + 8.
                            currentIndex = recordOffset[j] + (int)valB + 0x08;

                            recKey = BitConverter.ToInt64(datBuffer, currentIndex);

                            #endregion

                            #region recordoffset + valD + 32    32

                            // The 16-bit value at record start + valD + 32 is stored as a cluster
                            // number, so it ranges 0 to 65535; keys other than the three listed
                            // are ignored.
                            currentIndex = recordOffset[j] + (int)valD + 32;

                            if (recKey == 0x500)
                                volumeInfoTableOffset = BitConverter.ToUInt16(datBuffer, currentIndex);
                            else if (recKey == 0x501)
                                dupvolumeInfoTableOffset = BitConverter.ToUInt16(datBuffer, currentIndex);
                            else if (recKey == 0x600)
                                rootDirectoryTableOffset = BitConverter.ToUInt16(datBuffer, currentIndex);

                            #endregion
                        }
                    }
                }
                else
                {
                    // Same parsing on the second copy; this branch stores only keys 0x500 and
                    // 0x501, so rootDirectoryTableOffset is set only from the first copy.
                    readSignature = _sysStorageReaderInstance.Read(out datBuffer, CurrentPartitionInfo.BytesPerCluster * (long)dupObjTableoffset + CurrentPartitionInfo.Offset, (int)pageSize);
                    if (BitConverter.ToUInt32(datBuffer, 0x48) == 0x02)
                    {
                        if (IsMSBSignatureFound(datBuffer))
                        {
                            currentIndex += 80;
                            infoOfContinuationOffset = BitConverter.ToInt32(datBuffer, currentIndex);

                            currentIndex += infoOfContinuationOffset;
                            currentIndex += 16;
                            preHeaderSize = BitConverter.ToUInt32(datBuffer, currentIndex);

                            currentIndex += 4;
                            recordNumber = BitConverter.ToUInt32(datBuffer, currentIndex);
                            if (recordNumber > datBuffer.Length / 4)
                                throw new InvalidDataException("Record count exceeds page size");

                            int[] recordOffset = new int[recordNumber];
                            currentIndex += 12;
                            recordSize = BitConverter.ToUInt32(datBuffer, currentIndex);

                            currentIndex = 80 + infoOfContinuationOffset;
                            currentIndex += (int)preHeaderSize;

                            for (int i = 0; i < recordNumber; i++)
                            {
                                recordOffset[i] = BitConverter.ToUInt16(datBuffer, currentIndex) + 80 + infoOfContinuationOffset;
                                currentIndex += 4;
                            }

                            //test for reading
                            for (int j = 0; j < recordNumber; j++)
                            {
                                currentIndex = 0;
                                long valA = 0;
                                long valB = 0;
                                long valC = 0;
                                long valD = 0;
                                long valE = 0;
                                long valF = 0;

                                currentIndex = recordOffset[j];
                                valA = BitConverter.ToUInt32(datBuffer, currentIndex);
                                currentIndex += 4;
                                valB = BitConverter.ToInt16(datBuffer, currentIndex);
                                currentIndex += 2;
                                valC = BitConverter.ToInt16(datBuffer, currentIndex);
                                currentIndex += 4;
                                valD = BitConverter.ToInt16(datBuffer, currentIndex);
                                currentIndex += 2;
                                valE = BitConverter.ToInt16(datBuffer, currentIndex);

                                #region recordoffset + valB + 0x08

                                currentIndex = recordOffset[j] + (int)valB + 0x08;

                                recKey = BitConverter.ToInt64(datBuffer, currentIndex);

                                #endregion

                                #region recordoffset + valD + 32

                                currentIndex = recordOffset[j] + (int)valD + 32;

                                if (recKey == 0x500)
                                    volumeInfoTableOffset = BitConverter.ToUInt16(datBuffer, currentIndex);
                                if (recKey == 0x501)
                                    dupvolumeInfoTableOffset = BitConverter.ToUInt16(datBuffer, currentIndex);

                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures, including an over-large record count or a position past the
                // page, are logged and swallowed; properties set before the failure keep their
                // values.
                LoggerInstance.Error("Exception Found in Object Table");
            }
            return readSignature;
        }

        /// <summary>
        /// Reads pageSize bytes at cluster volumeInfoTableOffset, checks that the 32-bit value at
        /// 0x48 is 0x500 and that the signature matches, parses the header as ReadObjectTable does
        /// and takes the partition label from the first record only. A page with zero records
        /// throws on recordOffset[0], which the catch logs, leaving the label unchanged.
        /// </summary>
        private bool ReadVolumeInfoTable()
        {
            bool readSignature = false;
            int currentIndex = 0;

            byte[] datBuffer = null;
            int infoOfContinuationOffset = 0;
            long recordNumber = 0;

            long preHeaderSize = 0;
            long recordSize = 0;

            readSignature = _sysStorageReaderInstance.Read(out datBuffer, CurrentPartitionInfo.BytesPerCluster * (long)volumeInfoTableOffset + CurrentPartitionInfo.Offset, (int)pageSize);

            try
            {
                if (BitConverter.ToUInt32(datBuffer, 0x48) == 0x500)
                {
                    if (IsMSBSignatureFound(datBuffer))
                    {
                        currentIndex += 80;
                        infoOfContinuationOffset = BitConverter.ToInt32(datBuffer, currentIndex);

                        currentIndex += infoOfContinuationOffset;
                        currentIndex += 16;
                        preHeaderSize = BitConverter.ToUInt32(datBuffer, currentIndex);

                        currentIndex += 4;
                        recordNumber = BitConverter.ToUInt32(datBuffer, currentIndex);
                        if (recordNumber > datBuffer.Length / 4)
                            throw new InvalidDataException("Record count exceeds page size");

                        int[] recordOffset = new int[recordNumber];
                        currentIndex += 12;
                        recordSize = BitConverter.ToUInt32(datBuffer, currentIndex);

                        currentIndex = 80 + infoOfContinuationOffset;
                        currentIndex += (int)preHeaderSize;

                        for (int i = 0; i < recordNumber; i++)
                        {
                            recordOffset[i] = BitConverter.ToUInt16(datBuffer, currentIndex) + 80 + infoOfContinuationOffset;
                            currentIndex += 4;
                        }


                        //test for reading
                        for (int j = 0; j < 1; j++)
                        {
                            currentIndex = 0;
                            long valA = 0;
                            long valB = 0;
                            long valC = 0;
                            long valD = 0;
                            long valE = 0;
                            long valF = 0;

                            currentIndex = recordOffset[j];
                            valA = BitConverter.ToUInt32(datBuffer, currentIndex);
                            currentIndex += 4;
                            valB = BitConverter.ToInt16(datBuffer, currentIndex);//offset
                            currentIndex += 2;
                            valC = BitConverter.ToInt16(datBuffer, currentIndex);//size
                            currentIndex += 4;
                            valD = BitConverter.ToInt16(datBuffer, currentIndex);
                            currentIndex += 2;
                            valE = BitConverter.ToInt16(datBuffer, currentIndex);

                            #region recordoffset + valD

                            // valE is a length in bytes and valD an offset from the record start;
                            // UTF-16 takes two bytes per character, so a length of 10 yields five
                            // characters.
                            string partName = Encoding.Unicode.GetString(datBuffer, (int)valD + recordOffset[j], (int)valE);
                            CurrentPartitionInfo.PartitionLabel = partName;
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error("Exception while reading Volume Label");
            }
            return readSignature;
        }

        /// <summary>
        /// Reads one cluster at CHKPReference1 and, when the signature matches, follows two 32-bit
        /// pointers inside the block (read at 148 and 168) to 16-bit values stored as
        /// objTableOffset and dupObjTableoffset. Without the signature it repeats the same reads on
        /// the cluster at CHKPReference2. Returns the last Read result.
        /// </summary>
        private bool ReadCHKPPoints()
        {
            bool readSignature = false;
            int currentIndex = 0;
            byte[] datBuffer = null;
            int valueToJump = 0;

            readSignature = _sysStorageReaderInstance.Read(out datBuffer, CurrentPartitionInfo.BytesPerCluster * (long)CHKPReference1 + CurrentPartitionInfo.Offset, (int)CurrentPartitionInfo.BytesPerCluster);

            try
            {
                if (IsCHKPSignatureFound(datBuffer))
                {
                    currentIndex += 148;
                    valueToJump = BitConverter.ToInt32(datBuffer, currentIndex);
                    // valueToJump is a byte position within this block, not an absolute offset;
                    // the value read there is two bytes, so the table cluster number ranges 0 to
                    // 65535.
                    objTableOffset = BitConverter.ToUInt16(datBuffer, valueToJump);

                    currentIndex = 168;
                    valueToJump = BitConverter.ToInt32(datBuffer, currentIndex);
                    dupObjTableoffset = BitConverter.ToUInt16(datBuffer, valueToJump);
                }
                else
                {
                    readSignature = _sysStorageReaderInstance.Read(out datBuffer, CurrentPartitionInfo.BytesPerCluster * (long)CHKPReference2 + CurrentPartitionInfo.Offset, (int)CurrentPartitionInfo.BytesPerCluster);

                    if (IsCHKPSignatureFound(datBuffer))
                    {
                        currentIndex += 148;
                        valueToJump = BitConverter.ToInt32(datBuffer, currentIndex);
                        objTableOffset = BitConverter.ToUInt16(datBuffer, valueToJump);

                        currentIndex = 168;
                        valueToJump = BitConverter.ToInt32(datBuffer, currentIndex);
                        dupObjTableoffset = BitConverter.ToUInt16(datBuffer, valueToJump);
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors, such as a null buffer or a pointer past the block end, are logged
                // and leave the properties as they were.
                LoggerInstance.Error("Exception in CHKP.");
            }

            return readSignature;
        }

        /// <summary>
        /// Filled by ReadSUPBBlock; the two references are cluster numbers within the partition
        /// that ReadCHKPPoints reads in turn.
        /// </summary>
        public ulong numberOfCHKP { get; set; }
        public ulong CHKPReference1 { get; set; }
        public ulong CHKPReference2 { get; set; }

        /// <summary>
        /// Filled by ReadCHKPPoints and read by ReadObjectTable as cluster numbers;
        /// volumeInfoTableOffset and the three properties after it are filled by ReadObjectTable.
        /// </summary>
        public ulong objTableOffset { get; set; }
        public ulong dupObjTableoffset { get; set; }
        public ulong volumeInfoTableOffset { get; set; }
        public ulong dupvolumeInfoTableOffset { get; set; }
        public ulong rootDirectoryTableOffset { get; set; }

        /// <summary>
        /// Compares the first four bytes with a fixed signature; a null or shorter buffer throws,
        /// which each caller's try block catches.
        /// </summary>
        internal bool IsSUPBSignatureFound(byte[] dataBuffer)
        {
            bool bSuPBSignatureFound = false;

            if (dataBuffer[0] == 0x53 && dataBuffer[1] == 0x55 && dataBuffer[2] == 0x50 &&
                dataBuffer[3] == 0x42)
            {
                bSuPBSignatureFound = true;
                LoggerInstance.Error("SUPB Signature found");
            }
            return bSuPBSignatureFound;
        }

        /// <summary>
        /// Same four-byte comparison, with the signature ReadCHKPPoints expects.
        /// </summary>
        internal bool IsCHKPSignatureFound(byte[] dataBuffer)
        {
            bool bSCHKPSignatureFound = false;

            if (dataBuffer[0] == 0x43 && dataBuffer[1] == 0x48 && dataBuffer[2] == 0x4B &&
                dataBuffer[3] == 0x50)
            {
                bSCHKPSignatureFound = true;
                LoggerInstance.Error("CHKP Signature found");
            }
            return bSCHKPSignatureFound;
        }

        /// <summary>
        /// Same four-byte comparison, used on table pages by ReadObjectTable and
        /// ReadVolumeInfoTable.
        /// </summary>
        internal bool IsMSBSignatureFound(byte[] dataBuffer)
        {
            bool bSMSBSignatureFound = false;

            if (dataBuffer[0] == 0x4D && dataBuffer[1] == 0x53 && dataBuffer[2] == 0x42 &&
                dataBuffer[3] == 0x2B)
            {
                bSMSBSignatureFound = true;
                LoggerInstance.Error("MSB+ Signature found");
            }
            return bSMSBSignatureFound;
        }
        #region Added for formatted Scan



        /// <summary>
        /// Runs FormattedScan and returns true whatever that scan returned.
        /// </summary>
        public bool NormalScan(FSReaderScanParams p_objScanParams)
        {
            bool success = true;
            FormattedScan(p_objScanParams);
            return success;
        }

        /// <summary>
        /// Raises the top folder with node number 5 and parent 5, the pair RaiseFolderFoundEvent
        /// accepts without any registered parent. AddFolder then renames it and ReadPath replaces
        /// the path set here, so only the number and parent matter for later lookups. Always
        /// returns true.
        /// </summary>
        private bool CreateRootFolder()
        {
            bool success = true;

            SysFolder newFolder = new SysFolder();
            newFolder.Name = "Partition";
            newFolder.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + @"\" + newFolder.Name + "(ReFS)";
            newFolder.FolderType = SysFolderType.Regular;

            FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), 5.ToString());
            newFolder.FolderID = folderID;
            folderID.FolderNodeNumber = 5;
            newFolder.ParentFolderID = 5;

            RaiseFolderFoundEvent(newFolder);

            return success;
        }

        /// <summary>
        /// Raises the folder with node number -1 under the root. ReadPath reads _allFolders[-1][-1]
        /// for every file and for every folder below the top level, so this folder is registered
        /// before carving begins.
        /// </summary>
        private bool CreateOrphanFolder()
        {
            bool success = true;

            SysFolder newFolder = new SysFolder();
            newFolder.Name = "Orphan-Folder";
            newFolder.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + @"\" + newFolder.Name;
            newFolder.FolderType = SysFolderType.Regular;

            FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-1L).ToString());
            folderID.FolderNodeNumber = -1;
            newFolder.FolderID = folderID;
            newFolder.ParentFolderID = 5;

            RaiseFolderFoundEvent(newFolder);

            return success;
        }

        /// <summary>
        /// Sends a file or folder to the matching found event; a folder named "." in any letter
        /// case is dropped.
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
        /// Registers an accepted file: builds its path with ReadPath, returns false if that path is
        /// already in RegisteredPath, renumbers on collision, creates the parent's inner dictionary
        /// when missing and inserts the file there. Because the path is then recorded, a second
        /// file with the same name in the same folder is rejected.
        /// </summary>
        private bool AddFile(SysFile file, ref HashSet<long> allFiles)
        {
            bool success = false;

            if (file != null)
            {
                if (allFiles == null)
                    allFiles = new HashSet<long>();

                if (file.FilePath == null)
                    file.FilePath = new List<string>();
                ReadPath(file);
                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (string path in RegisteredPath)
                    {
                        if (string.Equals(path, file.FolderPath))
                            return false;
                    }
                }
                while (allFiles.Contains(file.FileID.FileNodeNumber))
                    file.FileID.FileNodeNumber = _mftNodeNumber++;

                if (!_allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber))
                    _allFolders.Add(file.FileID.ParentFolderID.FolderNodeNumber, null);

                if (_allFolders[file.FileID.ParentFolderID.FolderNodeNumber] == null)
                    _allFolders[file.FileID.ParentFolderID.FolderNodeNumber] = new Dictionary<long, object>();


                _allFolders[file.FileID.ParentFolderID.FolderNodeNumber].Add(file.FileID.FileNodeNumber, file);
                // Writes to the field, not the ref parameter; RaiseFileFoundEvent passes the
                // field, so both are the same set there.
                _allFiles.Add(file.FileID.FileNodeNumber);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(file.FolderPath);

                success = true;
            }
            return success;
        }

        /// <summary>
        /// Registers an accepted folder under its own node number, inside its own inner dictionary,
        /// after the same path check and renumbering as AddFile. It is not added to its parent's
        /// inner dictionary.
        /// </summary>
        private bool AddFolder(SysFolder folder, ref Dictionary<long, Dictionary<long, object>> allFolders)
        {
            bool success = false;

            if (folder != null)
            {
                if (allFolders == null)
                    allFolders = new Dictionary<long, Dictionary<long, object>>();

                // The root gets a fixed display name here; ReadPath still writes the literal
                // Partition(ReFS) into built paths.
                if (folder.FolderID.FolderNodeNumber == 5)
                    folder.Name = "Partition (ReFS)";

                ReadPath(folder);

                if (RegisteredPath != null && RegisteredPath.Count > 0)
                {
                    foreach (string path in RegisteredPath)
                    {
                        if (string.Equals(path, folder.FolderPath))
                            return false;
                    }
                }

                while (allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    folder.FolderID.FolderNodeNumber = _mftNodeNumber++;

                if (!allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    allFolders.Add(folder.FolderID.FolderNodeNumber, null);

                if (allFolders[folder.FolderID.FolderNodeNumber] == null)
                    allFolders[folder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                allFolders[folder.FolderID.FolderNodeNumber].Add(folder.FolderID.FolderNodeNumber, folder);

                if (RegisteredPath == null)
                    RegisteredPath = new List<string>();
                if (RegisteredPath != null)
                    RegisteredPath.Add(folder.FolderPath);

                success = true;
            }
            return success;
        }

        /// <summary>
        /// Raises the folder with node number -2 under the root, marked deleted, which holds one
        /// folder per carved file type. The flag is set even if the event rejects the folder, so it
        /// is raised at most once per instance.
        /// </summary>
        private bool CreateRawFilesDirectory()
        {
            bool success = true;

            SysFolder newFolder = new SysFolder();
            newFolder.Deleted = true;
            newFolder.Name = "Raw Files";
            newFolder.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" + @"\" + newFolder.Name;
            newFolder.FolderType = SysFolderType.Regular;
            FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), (-2L).ToString());
            folderID.FolderNodeNumber = -2;
            newFolder.FolderID = folderID;
            newFolder.ParentFolderID = 5;

            RaiseFolderFoundEvent(newFolder);

            m_boolIsRawFilesNodeCreated = true;
            return success;
        }

        /// <summary>
        /// Raises a folder named after the text following the last dot of the file name,
        /// uppercased, so a.jpg gives JPG; with no dot LastIndexOf returns -1 and the whole name is
        /// used. Its node number comes from RawDataReader.InverseID for the type id and its parent
        /// is -2. Exceptions, such as a null name, are logged and give false.
        /// </summary>
        private bool CreateExtensionFolder(int f_intFileTypeID, string p_strFileName)
        {
            bool success = false;
            try
            {
                SysFolder newFolder = new SysFolder();
                newFolder.Deleted = true;
                newFolder.Name = p_strFileName.Substring(p_strFileName.LastIndexOf(".") + 1).ToUpper();
                newFolder.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + @"\" + newFolder.Name;
                newFolder.FolderType = SysFolderType.Regular;
                FolderID folderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), RawDataReader.InverseID(f_intFileTypeID).ToString());
                folderID.FolderNodeNumber = (long)RawDataReader.InverseID(f_intFileTypeID);
                newFolder.FolderID = folderID;
                newFolder.ParentFolderID = (-2L);

                RaiseFolderFoundEvent(newFolder);

                success = true;
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex);
            }
            return success;
        }
        /// <summary>
        /// Gives a carved file a new FileID holding the next _nodeIterator value and a parent
        /// FolderID built from RawDataReader.InverseID of its type, marks it deleted and raises it.
        /// Callers hold objectRawFileFolderLock, so two threads never advance the counter at once.
        /// </summary>
        private void AssignParentFolderToFile(int p_intFileTypeID, SysFile f_objFileFromRaw)
        {
            long rawfileRootNodeNumber = -1;
            rawfileRootNodeNumber = RawDataReader.InverseID(p_intFileTypeID);
            f_objFileFromRaw.Deleted = true;
            f_objFileFromRaw.FileID = new FileID();

            f_objFileFromRaw.FileID.FileNodeNumber = _nodeIterator;
            f_objFileFromRaw.FileID.ParentFolderID = new FolderID(ReaderID, _currentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), rawfileRootNodeNumber.ToString());

            _nodeIterator++;
            RaiseFileFoundEvent(f_objFileFromRaw);
        }

        /// <summary>
        /// Sets the shared report folder again when the type is first used.
        /// </summary>
        static ReFSReader()
        {
            AllCSVReportDirectoryPath = @"Reports\";
        }
        /// <summary>
        /// Empties and drops the file and folder registries, pending and duplicate maps, and
        /// restarts the replacement counter at UInt32.MaxValue. RegisteredPath is emptied but the
        /// list object is kept.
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

            _count = 0;
            _currentBytesRead = 0L;
            _mftNodeNumber = UInt32.MaxValue;

        }



        /// <summary>
        /// Sets this reader's flag and the static RawDataReader flag, which is shared by all code
        /// using RawDataReader. FormattedScan calls this at its end, so both flags stay set after a
        /// scan until something clears them.
        /// </summary>
        public void StopScan()
        {
            _isStopScan = true;
            RawDataReader.m_boolIsStopScan = true;
        }

        /// <summary>
        /// The interface members from here to Read throw NotImplementedException when called.
        /// </summary>
        public bool DeSerialize(string p_filePath)
        {
            throw new NotImplementedException();
        }

        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new NotImplementedException();
        }

        public List<SysFile> GetRootDirectoryFiles()
        {
            throw new NotImplementedException();
        }

        public bool SaveFile(object p_objParam)
        {
            throw new NotImplementedException();
        }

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

        #region Support for Logging

        /// <summary>
        /// Returns false without doing anything; callers ignore the result.
        /// </summary>
        bool Logging(object sysObject)
        {
            bool success = false;
            bool bexitWithError = true;
            return success;
        }

        #endregion

        #region CSV Report Specific Methods

        /// <summary>
        /// Appends the partition label and a separator to HFSPlusReader's static report path,
        /// changing it for every user of that field, and returns the new value; each call appends
        /// once more.
        /// </summary>
        private string GetDestinationReportPath()
        {
            HFSPlusReader.AllCSVReportDirectoryPath = HFSPlusReader.AllCSVReportDirectoryPath + _currentPartitionInfo.PartitionLabel + @"\";
            return HFSPlusReader.AllCSVReportDirectoryPath;
        }

        /// <summary>
        /// Returns true if the folder exists or was created; a creation failure is logged and gives
        /// false.
        /// </summary>
        private bool CreateDestinationReportPath(string reportPath)
        {
            bool b = Directory.Exists(reportPath);
            if (!b)
            {
                try
                {
                    DirectoryInfo directory = Directory.CreateDirectory(reportPath);
                    b = directory.Exists;
                }
                catch (Exception ex)
                {
                    LoggerInstance.Error("Failed to create path :" + reportPath);
                    LoggerInstance.Error(ex.StackTrace);
                }
            }
            return b;
        }

        /// <summary>
        /// Only when error reports are enabled in ConfigurationSettings, opens the slot 0 writer
        /// for failed items, named from FAT16Reader's report folder, a date-time string and the
        /// partition label. Returns whether a writer was created.
        /// </summary>
        private bool CreateCSVReports()
        {
            bool b = false;
            if (ConfigurationSettings.IsErrorReportsGenerated)
            {
                _csvWriter[0] = new CSVWriter(FAT16Reader.AllCSVReportDirectoryPath + ConfigurationSettings.GetDateTimeForReports() + " " + CurrentPartitionInfo.PartitionLabel.ToString() + " - Scan Report(Failed Items).csv");
                _count++;
                b = true;
            }
            return b;
        }

        #endregion

        /// <summary>
        /// Assigns an unused node number, then registers and announces the file if its parent is 5
        /// or a registered folder; otherwise keeps it in _allPendingFiles. A folder must have been
        /// raised first, since the parent check reads _allFolders. A file AddFile rejects by path
        /// is dropped with no event and no pending entry.
        /// </summary>
        private void RaiseFileFoundEvent(SysFile file)
        {
            bool handle = false;
            bool pending = false;
            bool duplicate = false;
            if (file != null)
            {
                if (_allFiles == null)
                    _allFiles = new HashSet<long>();

                // Moves a colliding file to fresh numbers until one is free; on an instance that
                // has not renumbered yet, a second file numbered 7 becomes 4294967295. The
                // not-in-_allFiles test below therefore holds after this loop.
                while (_allFiles.Contains(file.FileID.FileNodeNumber))
                    file.FileID.FileNodeNumber = _mftNodeNumber++;

                if ((file.FileID.ParentFolderID.FolderNodeNumber == 5 || _allFolders.ContainsKey(file.FileID.ParentFolderID.FolderNodeNumber)) && !_allFiles.Contains(file.FileID.FileNodeNumber))
                {
                    if (!AddFile(file, ref _allFiles))
                        return;
                    handle = true;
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
                    pending = true;
                    if (!_allPendingFiles.ContainsKey(file.FileID.FileNodeNumber))
                    {
                        _allPendingFiles.Add(file.FileID.FileNodeNumber, file);
                    }
                    if (_allFiles.Contains(file.FileID.FileNodeNumber))
                    {

                        if (_allDuplicateFiles == null)
                            _allDuplicateFiles = new Dictionary<long, SysFile>();
                        _allDuplicateFiles.Add(file.FileID.FileNodeNumber, file);
                        duplicate = true;
                    }
                }

                // A row is written only for accepted files and only when slot 1 holds a writer.
                if (ConfigurationSettings.IsCSVReportGeneratedForRAW)
                {
                    if (handle)
                    {
                        if (_csvWriter[1] != null)
                            _csvWriter[1].AddRow(file);
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers a colliding folder, then registers and announces it if it is node 5, its
        /// parent is 5, or its parent is registered; otherwise stores it in _allPendingFolders.
        /// Exceptions are logged and swallowed, so a failing folder is simply not registered.
        /// </summary>
        private void RaiseFolderFoundEvent(SysFolder folder)
        {
            bool handle = false;
            bool pending = false;
            bool duplicate = false;

            try
            {
                if (folder != null)
                {

                    if (_allFolders == null)
                        _allFolders = new Dictionary<long, Dictionary<long, object>>();

                    // After this loop the number is free, so acceptance depends only on the parent
                    // test.
                    while (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        folder.FolderID.FolderNodeNumber = _mftNodeNumber++;


                    if ((folder.FolderID.FolderNodeNumber == 5 || folder.ParentFolderID == 5
                        || _allFolders.ContainsKey(folder.ParentFolderID)) &&
                        !_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                    {
                        if (!AddFolder(folder, ref _allFolders))
                            return;

                        if (eFolderFoundEvent != null)
                        {
                            eFolderFoundEvent(folder);
                            Logging(folder);
                        }
                        handle = true;
                    }
                    else
                    {
                        if (_allPendingFolders == null)
                            _allPendingFolders = new Dictionary<long, SysFolder>();
                        pending = true;
                        if (!_allPendingFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            _allPendingFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                        }
                        else
                            pending = true;

                        if (_allFolders.ContainsKey(folder.FolderID.FolderNodeNumber))
                        {
                            if (_allDuplicateFolders == null)
                                _allDuplicateFolders = new Dictionary<long, SysFolder>();
                            _allDuplicateFolders.Add(folder.FolderID.FolderNodeNumber, folder);
                            duplicate = true;
                        }

                    }

                    // A row is written only for accepted folders and only when slot 2 holds a
                    // writer.
                    if (ConfigurationSettings.IsCSVReportGeneratedForRAW)
                    {
                        if (handle)
                        {
                            if (_csvWriter[2] != null)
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
        /// Sets FolderPath (for a file, its full path including its own name) and, for folders,
        /// PathSequence from the registry, prefixing each path with \Label(Letter); for files the
        /// path is also appended to FilePath. Exceptions are logged and give false; callers ignore
        /// the result.
        /// </summary>
        private bool ReadPath(object mftNode)
        {
            bool success = false;
            try
            {
                if (mftNode is SysFolder)
                {
                    SysFolder temp = mftNode as SysFolder;
                    if (temp.PathSequence == null)
                        temp.PathSequence = new Dictionary<long, string>();

                    // A top-level folder: the root gets \Label(Letter)\Partition(ReFS) and any
                    // other child of 5 gets that plus its own name.
                    if (temp.ParentFolderID == 5)
                    {
                        if (temp.FolderID.FolderNodeNumber == 5)
                        {
                            temp.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" +
                            @"\" + @"Partition(ReFS)";
                        }
                        else
                        {
                            temp.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" +
                            @"\" + @"Partition(ReFS)" + @"\" + temp.Name;
                        }
                        temp.PathSequence.Add(temp.FolderID.FolderNodeNumber, temp.Name);
                        if (_allFolders.ContainsKey(temp.ParentFolderID))
                        {
                            temp.PathSequence.Add(temp.ParentFolderID, (_allFolders[temp.ParentFolderID][temp.ParentFolderID] as SysFolder).Name);
                        }
                    }
                    else
                    {
                        success = true;
                        string path = "";
                        // Starts from the registered parent, or from the orphan folder when the
                        // parent is unknown; _allFolders[-1][-1] is read first either way.
                        SysFolder tempFolder = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(temp.ParentFolderID))
                            tempFolder = _allFolders[temp.ParentFolderID][temp.ParentFolderID] as SysFolder;

                        temp.PathSequence.Add(temp.FolderID.FolderNodeNumber, temp.Name);
                        // Walks up, prepending each ancestor's name, until it reaches the root.
                        // Example: C under B under A under the root, label Vol, letter E: B gives
                        // \B, A gives \A\B, then the root ends the walk with
                        // \Vol(E)\Partition(ReFS)\A\B\C.
                        while (success)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }

                            if (tempFolder.FolderID.FolderNodeNumber == 5)
                            {
                                temp.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" +
                                    @"\" + @"Partition(ReFS)" + path + @"\" + temp.Name;
                                temp.PathSequence.Add(tempFolder.FolderID.FolderNodeNumber, tempFolder.Name);
                                break;
                            }
                            path = @"\" + tempFolder.Name + path;
                            temp.PathSequence.Add(tempFolder.FolderID.FolderNodeNumber, tempFolder.Name);
                            // If an ancestor's parent is not registered, the path is built from
                            // that ancestor's own FolderPath and the walk ends.
                            if (_allFolders.ContainsKey(tempFolder.ParentFolderID))
                                tempFolder = _allFolders[tempFolder.ParentFolderID][tempFolder.ParentFolderID] as SysFolder;
                            else
                            {
                                temp.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" +
                @"\" + tempFolder.FolderPath + @"\" + temp.Name;
                                temp.PathSequence.Add(tempFolder.FolderID.FolderNodeNumber, tempFolder.Name);
                                break;
                            }
                        }
                        success = true;
                    }
                }
                else if (mftNode is SysFile)
                {
                    // A file is placed under its registered parent folder, or under the orphan
                    // folder when the parent is unknown.
                    SysFile temp = mftNode as SysFile;
                    SysFolder tempFolder = _allFolders[-1][-1] as SysFolder;
                    if (_allFolders.ContainsKey(temp.FileID.ParentFolderID.FolderNodeNumber))
                    {
                        tempFolder = _allFolders[temp.FileID.ParentFolderID.FolderNodeNumber][temp.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
                    }

                    // Files directly in the root or in a child of the root get one or two segments
                    // after Partition(ReFS).
                    if (tempFolder.ParentFolderID == 5)
                    {
                        if (tempFolder.FolderID.FolderNodeNumber == 5)
                        {
                            temp.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" +
                            @"\" + @"Partition(ReFS)" + @"\" + temp.Name;
                        }
                        else
                        {
                            temp.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" +
                            @"\" + @"Partition(ReFS)" + @"\" + tempFolder.Name + @"\" + temp.Name;
                        }
                    }
                    else
                    {
                        // Deeper files use only the parent and grandparent names; the loop body
                        // runs once. A carved file in the JPG folder under Raw Files (-2) gets
                        // \Vol(E)\Partition(ReFS)\Raw Files\JPG\name.
                        success = true;
                        string path = "";
                        SysFolder tempTempFolder = _allFolders[-1][-1] as SysFolder;
                        if (_allFolders.ContainsKey(tempFolder.ParentFolderID))
                            tempTempFolder = _allFolders[tempFolder.ParentFolderID][tempFolder.ParentFolderID] as SysFolder;
                        while (success)
                        {
                            if (_isStopScan)
                            {
                                break;
                            }
                            temp.FolderPath = "" + @"\" + _currentPartitionInfo.PartitionLabel + "(" + _currentPartitionInfo.PartitionLetter + ")" +
                @"\" + @"Partition(ReFS)" + path + @"\" + tempTempFolder.Name + @"\" + tempFolder.Name + @"\" + temp.Name;
                            break;
                        }
                        success = true;
                    }
                    if (temp.FilePath == null)
                        temp.FilePath = new List<string>();

                    if (temp.FolderPath == null)
                        temp.FolderPath = tempFolder.FolderPath + Path.DirectorySeparatorChar + temp.Name;

                    temp.FilePath.Add(temp.FolderPath);
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.Message);
            }
            return success;
        }

        #region FormattedScan

        /// <summary>
        /// This method is to handle formatted scan of ReFS partition
        /// </summary>
        /// <param name="p_objScanParams"></param>
        /// <returns></returns>
        public bool FormattedScan(FSReaderScanParams p_objScanParams)
        {
            // Order matters: the root and the orphan folder come first because acceptance and path
            // building look up nodes 5 and -1, and the sweep collects every offset before the
            // threads read them. The scan parameters are not read, and the closing StopScan leaves
            // both stop flags set.
            bool success = false;
            try
            {
                _isStopScan = false;
                if (CreateRootFolder())
                {
                    if (CreateOrphanFolder())
                    {
                        ProcessRawFiles();
                        // Runs only after the sweep has finished, so m_longRawFileOffset is
                        // complete and no longer written while the threads read it.
                        ProcessRawFilesUsingThreads();

                        StopScan();
                        success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.Message);
                LoggerInstance.Error(ex.StackTrace);
            }
            return success;
        }


        /// <summary>
        /// This method parses all the RawFiles and Raw Folders and adds into logically created node for particular folder type.
        /// </summary>
        /// <returns></returns>
        private bool ProcessRawFilesUsingThreads()
        {
            // Returns false when the sweep found nothing; otherwise gives each chunk of offsets
            // its own thread and waits for all of them.
            bool success = false;
            try
            {
                if (m_longRawFileOffset != null && m_longRawFileOffset.Count > 0)
                {
                    List<Thread> threadList = new List<Thread>();
                    LoggerInstance.Error("\nNumber of Raw Files to be Processed is :" + m_longRawFileOffset.Count + "\n");
                    Dictionary<long, int> dictionaryRawFilesThreading = null;
                    int f_intMediumRawFileOffset = 0;
                    int f_intRawFileHavetoSkip = 0;
                    int f_intThreadsCount = 0;
                    // Four threads for more than three offsets, two otherwise.
                    if (m_longRawFileOffset.Count > 3)
                        f_intThreadsCount = 4;
                    else
                        f_intThreadsCount = 2;

                    // Chunk size is the count divided by threads, rounded down, and the last chunk
                    // takes the remainder. Example: 10 offsets and 4 threads give chunks of 2, 2,
                    // 2 and 4; 1 offset and 2 threads give an empty first chunk and a second
                    // holding the offset.
                    f_intMediumRawFileOffset = m_longRawFileOffset.Count / f_intThreadsCount;

                    for (int index = 0; index < f_intThreadsCount; index++)
                    {
                        LoggerInstance.Error("\nf_intRawFileHaveToSkip: " + f_intRawFileHavetoSkip
                            + "\tf_intMediumOfRawFileOffsets: " + f_intMediumRawFileOffset + "\n");

                        // Skip and Take over the unmodified dictionary give disjoint slices, each
                        // copied into a new dictionary so no thread iterates the shared one.
                        dictionaryRawFilesThreading = m_longRawFileOffset.Skip(f_intRawFileHavetoSkip).Take(f_intMediumRawFileOffset).ToDictionary(RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Key,
                                RawFileOffsetAndFileTypeId => RawFileOffsetAndFileTypeId.Value);
                        // Copies into a loop-local variable so each lambda captures its own chunk
                        // rather than the outer variable reassigned on the next pass.
                        Dictionary<long, int> rawFilesChunk = dictionaryRawFilesThreading;
                        Thread thread7 = new Thread(() => ProcessedRawFileOffsets(rawFilesChunk));
                        thread7.Start();
                        threadList.Add(thread7);
                        f_intRawFileHavetoSkip = f_intRawFileHavetoSkip + f_intMediumRawFileOffset;

                        // On the second-to-last pass the size is reset to everything left, so the
                        // final pass covers the tail.
                        if (index == f_intThreadsCount - 2)
                        {
                            f_intMediumRawFileOffset = m_longRawFileOffset.Count - f_intRawFileHavetoSkip;

                            LoggerInstance.Error("\nBefore Last Iteration:\tf_intRawFileHaveToSkip: " + f_intRawFileHavetoSkip + "\tf_intMediumRawFileOffset: " + f_intMediumRawFileOffset + "\tTotal Files: " + m_longRawFileOffset.Count + "\n");
                        }
                    }
                    foreach (var item in threadList)
                    {
                        // Joins every thread before returning, so FormattedScan's own StopScan
                        // call comes only after all carving has finished.
                        item.Join();
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.InnerException);
                LoggerInstance.Error(ex.Message);
                success = true;
                return success;
            }
            return success;
        }

        /// <summary>
        /// This method creates file nodes which are after scanning raw offset is found
        /// </summary>
        /// <param name="p_longRawFileOffsetAndFileTypeID"></param>
        private void ProcessedRawFileOffsets(Dictionary<long, int> p_longRawFileOffsetAndFileTypeID)
        {
            // Turns each offset of its chunk into a SysFile through RawDataReader and files it.
            // The device read runs outside the lock so threads read in parallel; only folder
            // creation and registration are serialized.
            SysFile f_objFileFromRaw = null;
            bool f_boolIsRawfound = false;
            int f_intfileTypeID = 0;

            try
            {
                Dictionary<long, int>.KeyCollection keys = p_longRawFileOffsetAndFileTypeID.Keys;

                foreach (long offset in keys)
                {
                    // Returning here drops the rest of the chunk once a stop is requested.
                    if (_isStopScan)
                        return;

                    // The key always exists since it comes from the same dictionary; this only
                    // loads the type id.
                    if (p_longRawFileOffsetAndFileTypeID.ContainsKey(offset))
                    {
                        try
                        {
                            p_longRawFileOffsetAndFileTypeID.TryGetValue(offset, out f_intfileTypeID);
                        }
                        catch (Exception ex)
                        {
                            LoggerInstance.Error(ex.StackTrace);
                            LoggerInstance.Error(ex.Message);
                        }
                    }

                    // The type id is passed by reference, so the value after the call is the one
                    // that chooses the type folder.
                    f_boolIsRawfound = RawDataReader.GenerateFileFromRawData(_sysStorageReaderInstance,
                            CurrentPartitionInfo.BytesPerCluster, offset, out f_objFileFromRaw, ref f_intfileTypeID
                            , ref m_VHDInternalData);

                    if (f_boolIsRawfound == true)
                    {
                        lock (objectRawFileFolderLock)
                        {
                            // The first successful file creates the Raw Files folder; the flag is
                            // checked under the lock so two threads cannot both create it.
                            if (!m_boolIsRawFilesNodeCreated)
                                f_boolIsRawfound = CreateRawFilesDirectory();

                            if (f_boolIsRawfound == true)
                            {
                                // Creates the type folder the first time that type is seen; if
                                // creating it fails, the file is dropped.
                                if (!RawDataReader.CheckIfFolderForExtensionIsCreated(f_intfileTypeID, ref _allFolders))
                                {
                                    if (CreateExtensionFolder(f_intfileTypeID, f_objFileFromRaw.Name))
                                        AssignParentFolderToFile(f_intfileTypeID, f_objFileFromRaw);
                                }
                                else
                                    AssignParentFolderToFile(f_intfileTypeID, f_objFileFromRaw);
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
        /// This method is used to scan all the files in the partition and load file offsets into Raw Files Dictionary
        /// If the file is raw file found
        /// </summary>
        private void ProcessRawFiles()
        {
            // Sweeps the partition from its offset to offset + TotalSpace - 512 in 32 MiB reads,
            // tests each 4096-byte block for a file-type signature and records the offset and type
            // of each hit that RawDataReader.CheckDuplication lets through. Progress is halved, so
            // this sweep reports 0 to 50.
            HashSet<long> processedRawHash = null;
            int percentage = 0;
            bool f_boolIsRawfound = false;

            //Remove 512 since it does not contains backup boot sector
            long totalSize = _currentPartitionInfo.Offset + _currentPartitionInfo.TotalSpace - 512;

            long l_lngDeviceOffsetPosition = _currentPartitionInfo.Offset;
            int currentCount = 0;
            int FileType = -1;

            byte[] buffer = null;
            byte[] buffer1 = null;
            try
            {
                while (l_lngDeviceOffsetPosition < totalSize)
                {
                    buffer = null;
                    if (_isStopScan) return;

                    // 33554432 bytes is 32 × 1024 × 1024.
                    if (_sysStorageReaderInstance.Read(out buffer, l_lngDeviceOffsetPosition,
                       33554432))// 32MB
                    {
                        currentCount = 0;
                        // buffer1 is reused for every block; each block is copied into it so
                        // IsRawDataFound sees exactly 4096 bytes.
                        buffer1 = new byte[4096];

                        for (; currentCount < buffer.Length; currentCount = currentCount + 4096)
                        {
                            if (_isStopScan) return;

                            try
                            {
                                Array.Copy(buffer, currentCount, buffer1, 0, 4096);
                            }
                            catch (Exception ex)
                            {
                            }

                            // Hit offsets are absolute: the read position plus the block's index,
                            // so a hit in the third block of a read at 0x100000 is 0x102000.
                            if (FileTypeSignatures.IsRawDataFound(ref buffer1, out FileType)
                                && RawDataReader.CheckDuplication(l_lngDeviceOffsetPosition + currentCount))
                            {
                                try
                                {
                                    if (m_longRawFileOffset == null)
                                    {
                                        m_longRawFileOffset = new Dictionary<long, int>();
                                    }

                                    // Adding an offset already present throws; the catch logs it
                                    // and also skips the next block.
                                    m_longRawFileOffset.Add(l_lngDeviceOffsetPosition + currentCount, FileType);
                                }
                                catch (Exception ex)
                                {
                                    LoggerInstance.Error(ex.StackTrace);
                                    LoggerInstance.Error(ex.Message);
                                    LoggerInstance.Error(ex.InnerException);
                                    currentCount = currentCount + 4096;
                                }
                            }
                        }
                    }
                    // Advances by the number of bytes actually returned, so a shorter final read
                    // still ends the loop.
                    l_lngDeviceOffsetPosition += buffer.Length;

                    if (eUpdatePercent != null)
                    {
                        // Example: after the first 32 MiB of a 1 GiB partition at offset 0, 3.125
                        // truncates to 3 and halves to 1. A value of 0 is not reported.
                        percentage = (int)((l_lngDeviceOffsetPosition * 100d) / totalSize) / 2;
                        if (percentage > 0 && percentage <= 100)
                            eUpdatePercent(percentage);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInstance.Error(ex.StackTrace);
                LoggerInstance.Error(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
