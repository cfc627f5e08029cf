/*
 * Reads a partition's boot sector to fill in its geometry, serial number and volume label for the
 * FAT16, FAT32, exFAT and NTFS families, and for NTFS walks the master file table to report the
 * files and folders it finds through events. GetPartitionInformation must run first, because it
 * stores the parsed boot sector, the partition info and, for NTFS, MFTStartOffset, which
 * NormalScan and the label readers depend on. NormalScan raises a synthetic root folder and a
 * lost-files folder, then parses each 1024-byte MFT record into a SysFile or SysFolder. Each entry
 * is either accepted at once or parked in a pending dictionary until its parent folder is known.
 * Accepted folders live in m_DictAllFolders, which the path builders walk upward to form each
 * item's path. Progress goes through the storage reader as 0–50 for the MFT pass, 50–75 for
 * pending folders and 75–100 for pending files, and StopScan sets a flag that the scanning loops
 * check so they can end early.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;
using CDT.FileSystemReader;
using PrinoVex.Storage.Core;
using System.Collections.Generic;

namespace PrinoVex.Storage
{
    using log4net;
    using log4net.Config;
    using log4net.Appender;

    using PrinoVex.IO;
    using PrinoVex.Storage.Core.exFATStructure;
    using FAT16Structure = PrinoVex.Storage.Core.FAT16Structure;
    using FAT32Structure = PrinoVex.Storage.Core.FAT32Structure;
    using exFATStructure = PrinoVex.Storage.Core.exFATStructure;

    /// <summary>
    /// Holds one partition's state for the life of the object: the three readers given to the
    /// constructor, whichever boot sector structure was parsed last, and the accepted and pending
    /// dictionaries that NormalScan fills.
    /// </summary>
    public class GenericReader : IFileSystemReader
    {

        #region [ Private Member(s) ]


        #region [ Dependency Object(s) ]

        /// <summary>
        /// Storage Reader Instance Object
        /// </summary>
        private StorageReader m_objStorageReaderInstance;

        /// <summary>
        /// Partition being read. The constructor sets it and the GetPartitionInformation_* methods
        /// replace it. The offset and path calculations read its Offset, BytesPerCluster,
        /// PartitionLabel and FileSystemType, and ReaderID reads and writes through it.
        /// </summary>
        private PartitionInfo m_objCurrentPartitionInfo;

        /// <summary>
        /// Performs the raw disk reads. Each Read call here takes an absolute disk offset and a
        /// byte count, hands the bytes back through an out parameter, and returns a Boolean for
        /// success.
        /// </summary>
        private SysStorageReader m_objSysStorageReaderInstance;

        #endregion

        #region [ Sector Boot(s) ]

        /// <summary>
        /// Set by ReadBootSector_FAT16 and read through .Value by GetRootDirectoryDiskOffset and
        /// the FAT16 branch of GetPartitionInformation_FAT. It stays null until a FAT16-family boot
        /// sector has parsed, so those reads must follow a successful parse.
        /// </summary>
        private Nullable<FAT16Structure.BootSectorOrVBR> m_objFat16BootSector;

        /// <summary>
        /// FAT32 counterpart of m_objFat16BootSector. It is filled by ReadBootSector_FAT32 and is
        /// only non-null after a FAT32-family boot sector has parsed.
        /// </summary>
        private Nullable<FAT32Structure.BootSectorOrVBR> m_objFat32BootSector;

        /// <summary>
        /// exFAT volume boot record. GetRootDirectoryDiskOffset and GetClusterHeapOffsetInBytes
        /// test it for null before use, and otherwise return false with an offset of -1.
        /// </summary>
        private Nullable<exFATStructure.VolumeBootRecord> m_objExFatBootSector;

        #endregion
        
        #region [ Data Structures ]

        /// <summary>
        /// Accepted folders, keyed by node number. Each value is an inner dictionary keyed by the
        /// same number whose single entry is the SysFolder, so lookups are written
        /// m_DictAllFolders[n][n]. Key -1 is the lost-files folder. The path builders start from it
        /// when a parent is unknown, so CreateOrphanDirectory must run before any path is built.
        /// </summary>
        private Dictionary<long, Dictionary<long, object>> m_DictAllFolders;

        /// <summary>
        /// Files whose parent folder had not been accepted when they were found, keyed by
        /// FileNodeNumber. A later file with the same number is dropped, so the first one wins.
        /// ProcessPendingFileEntries drains it.
        /// </summary>
        private Dictionary<long, SysFile> m_DictAllPendingFiles;

        /// <summary>
        /// Folders still waiting for their parent, keyed by FolderNodeNumber.
        /// ProcessPendingFolderEntries drains it, and may put an entry back while it handles that
        /// entry's parent first.
        /// </summary>
        private Dictionary<long, SysFolder> m_DictAllPendingFolders;

        #endregion

        #region [ Miscellaneous Member(s) ]

        /// <summary>
        /// Next number given to a folder whose node number is already taken in m_DictAllFolders. It
        /// starts at 10 and only grows, so the first renumbered folder gets 10 and the next gets
        /// 11.
        /// </summary>
        private long m_longFolderIterator;

        /// <summary>
        /// Counter for the names given to records whose file name decodes as empty. It is
        /// pre-incremented, so the first such entry is named NoName1.
        /// </summary>
        private long m_longNamelessFileIterator;


        /// <summary>
        /// Shared log4net logger. The catch blocks in this class write exceptions here instead of
        /// rethrowing them.
        /// </summary>
        private static readonly log4net.ILog ErrorLogger = log4net.LogManager.GetLogger(typeof(GenericReader));
        
        /// <summary>
        /// Cancellation flag set by StopScan. The scanning loops test it on each pass and break,
        /// leaving whatever results were gathered so far. It is volatile, so a write made on
        /// another thread is read fresh by the loops.
        /// </summary>
        private volatile bool m_boolStopScanning;

        #endregion

        #endregion

        #region [ Public Member(s) ]

        #region [ MFTStartOffset ]

        /// <summary>
        /// Absolute disk offset of the first MFT record, equal to the partition offset plus the MFT
        /// start cluster times the cluster size. Only GetPartitionLabel_NTFS sets it;
        /// ReadMasterFileTable and ReadBTree read it. NTFS partition information must therefore be
        /// read before NormalScan.
        /// </summary>
        public long MFTStartOffset { get; private set; }

        #endregion
        #region [ PartitionOffset ]

        /// <summary>
        /// Both accessors throw NotImplementedException. The partition offset used throughout the
        /// class comes from m_objCurrentPartitionInfo.Offset.
        /// </summary>
        public long PartitionOffset
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion
        #region [ ReaderID ]

        /// <summary>
        /// Used to get or set for ReaderID
        /// </summary>
        public String ReaderID 
        {
            get
            {
                // Reads through the current partition info, so after GetVolumeSerialNumber has run
                // it returns the volume serial string. It also forms the first part of each
                // FolderID this class creates.
                return m_objCurrentPartitionInfo.PartitionID.ReaderId;
            }
            set
            {
                m_objCurrentPartitionInfo.PartitionID.ReaderId = value;
            }
        }

        #endregion
        #region [ eFileFoundEvent ]

        /// <summary>
        /// Raised with a file once its parent folder has been accepted or, during the pending pass,
        /// once the file has been moved under the lost-files folder. Its path is built before the
        /// event fires.
        /// </summary>
        public event DelFileFound eFileFoundEvent;

        #endregion
        #region [ eFolderFoundEvent ]

        /// <summary>
        /// Raised with a folder at the moment it enters m_DictAllFolders, after its FolderPath has
        /// been built.
        /// </summary>
        public event DelFolderFound eFolderFoundEvent;

        #endregion
        #region [ eGetActualOffset ]

        public event DelGetActualOffset eGetActualOffset;

        #endregion
        #region [ eGetBufferEvent ]

        public event DelGetBuffer eGetBufferEvent;

        #endregion
        #region [ eUpdatePercent ]

        public event UpdatePercent eUpdatePercent;

        #endregion

        #endregion
        
        #region [ Public Method(s) ]

        #region [ GenericReader(StorageReader p_objStorageReaderInstance, PartitionInfo p_objStartOffset, SysStorageReader p_objSysStorageReaderInstance) ]

        /// <summary>
        /// Constructor
        /// </summary>
        public GenericReader( StorageReader p_objStorageReaderInstance, PartitionInfo p_objPartitionInfo, SysStorageReader p_objSysStorageReaderInstance )
        {
            m_objStorageReaderInstance      = null;
            m_objCurrentPartitionInfo       = null;
            m_objSysStorageReaderInstance   = null;

            m_objFat16BootSector = null;
            m_objFat32BootSector = null;
            m_objExFatBootSector = null;

            m_DictAllFolders        = null;
            m_DictAllPendingFiles   = null;
            m_DictAllPendingFolders = null;

            m_longFolderIterator        = 10;
            m_longNamelessFileIterator  = 0;

            m_boolStopScanning = false;

            // Loads the log4net settings from the application's configuration file on each
            // construction, before any logging takes place.
            XmlConfigurator.Configure();

            // All three dependencies are required. If any one is null the constructor throws
            // NotImplementedException with the message "Constructor Parameters Null".
            if( p_objStorageReaderInstance != null && p_objPartitionInfo != null && p_objSysStorageReaderInstance != null )
            {
                m_objStorageReaderInstance      = p_objStorageReaderInstance;
                m_objCurrentPartitionInfo       = p_objPartitionInfo;
                m_objSysStorageReaderInstance   = p_objSysStorageReaderInstance;
            }
            else
            {
                throw new NotImplementedException( "Constructor Parameters Null" );
            }
        }

        #endregion
        #region [ Destructor ]

        ~GenericReader()
        {
        }

        #endregion
        
        #region [ GetPartitionInformation ]

        /// <summary>
        /// Dispatches on the file system type already detected in p_objCurrentPartitionInfo and
        /// fills that object through the ref parameter. For Ext, HFS and any unlisted type the case
        /// does nothing, so the method returns false.
        /// </summary>
        public Boolean GetPartitionInformation(ref  PartitionInfo p_objCurrentPartitionInfo, Dictionary<String, Dictionary<String, String>> p_dictPartitionDetails)
        {
            Boolean boolResult = false;

            switch (p_objCurrentPartitionInfo.FileSystemType)
            {

                //  NTFs 
                //      OR
                //  exFat
                case FileSystemType.eExFATorNTFS:

                    // The combined type is split here. A boot sector carrying the exFAT signature
                    // is relabelled eExFAT and parsed as FAT. Anything else is read as NTFS and
                    // keeps eExFATorNTFS, which is the value NormalScan later switches on to run
                    // the MFT scan.
                    if (m_objStorageReaderInstance.IsexFATSignatureFound(p_objCurrentPartitionInfo.BootSector))
                    {
                        p_objCurrentPartitionInfo.FileSystemType = FileSystemType.eExFAT;

                        boolResult = GetPartitionInformation_FAT(ref p_objCurrentPartitionInfo);
                    }
                    else
                    {
                        boolResult = GetPartitionInformation_NTFS(ref p_objCurrentPartitionInfo);
                    }
                    break;
                
                //  FAT16
                //  FAT16B
                //  FAT16Raid
                case FileSystemType.eFAT16:
                case FileSystemType.eFAT16B:
                case FileSystemType.eFAT16Raid:

                    boolResult = GetPartitionInformation_FAT(ref p_objCurrentPartitionInfo);

                    break;

                //  FAT32
                //  FAT32 - exFat
                case FileSystemType.eFAT32:
                case FileSystemType.eFAT32X:
   
                    boolResult = GetPartitionInformation_FAT(ref p_objCurrentPartitionInfo);

                    break;

                //  exFAT
                case FileSystemType.eExFAT:
       
                    boolResult = GetPartitionInformation_FAT(ref p_objCurrentPartitionInfo);

                    break;

                // Ext and HFS types fall through with the result still false.
                case FileSystemType.eExt2:
                    break;
                case FileSystemType.eExt3:
                    break;

                case FileSystemType.eExt4:
                    break;
                case FileSystemType.eHFSOrHFSPlus:
                    break;
                case FileSystemType.eHFSX:
                    break;

                default:
                    break;
            }

            return boolResult;
        }

        /// <summary>
        /// Parses the boot sector into the matching family's structure, then fills serial, geometry
        /// and label. strFsType records which family parsed, so the second step reads the right
        /// nullable field. For a type outside the three families no parser runs and the method
        /// returns false, but the argument is still stored in m_objCurrentPartitionInfo.
        /// </summary>
        public Boolean GetPartitionInformation_FAT(ref PartitionInfo p_objCurrentPartitionInfo)
        {

            Boolean boolResult = false;
            String strVolumeSerialNumber = String.Empty;
            String strFsType = String.Empty;
            Object objBootSector = null;

            Byte[] byteBuffer = p_objCurrentPartitionInfo.BootSector;

            switch (p_objCurrentPartitionInfo.FileSystemType)
            {
                //  FAT16
                //  FAT16B
                //  FAT16Raid
                case FileSystemType.eFAT16:
                case FileSystemType.eFAT16B:
                case FileSystemType.eFAT16Raid:

                    boolResult = ReadBootSector_FAT16(ref byteBuffer, out m_objFat16BootSector);

                    strFsType = "FAT16FAMILY";

                    break;

                //  FAT32
                //  FAT32 - exFat
                case FileSystemType.eFAT32:
                case FileSystemType.eFAT32X:

                    boolResult = ReadBootSector_FAT32(ref byteBuffer, out m_objFat32BootSector);

                    strFsType = "FAT32FAMILY";

                    break;

                //  exFat
                case FileSystemType.eExFAT:

                    boolResult = ReadBootSector_exFAT(ref byteBuffer, out m_objExFatBootSector);

                    strFsType = "exFATFAMILY";

                    break;
            }

            // This block is only reached after the family's boot signature check passed, so the
            // .Value reads below always meet a populated structure.
            if( boolResult == true )
            {
                // The serial offset follows the type: 0x27 (byte 39) for the FAT16 types, 0x43
                // (67) for FAT32 and 0x64 (100) for exFAT. These are the same offsets where the
                // ReadBootSector_* parsers read VolumeSerialNumber or SerialNumberOfPartition.
                p_objCurrentPartitionInfo.PartitionID.ReaderId = GetVolumeSerialNumber( byteBuffer, p_objCurrentPartitionInfo.FileSystemType );

                if( String.Equals( strFsType, "FAT16FAMILY" ) == true )
                {
                    p_objCurrentPartitionInfo.BytesPerSectors   = m_objFat16BootSector.Value.BytesPerLogicalSector;
                    p_objCurrentPartitionInfo.SectorsPerCluster = m_objFat16BootSector.Value.LogicalSectorsPerCluster;
                    p_objCurrentPartitionInfo.BytesPerCluster   = p_objCurrentPartitionInfo.BytesPerSectors * p_objCurrentPartitionInfo.SectorsPerCluster;

                    // GetPartitionLabel_FAT finds the root directory through
                    // m_objCurrentPartitionInfo, the field set by the constructor. This argument
                    // is only copied into that field after the label has been read.
                    p_objCurrentPartitionInfo.PartitionLabel = GetPartitionLabel_FAT( );

                }
                else if (String.Equals(strFsType, "FAT32FAMILY") == true)
                {
                    p_objCurrentPartitionInfo.BytesPerSectors   = m_objFat32BootSector.Value.BytesPerLogicalSector;
                    p_objCurrentPartitionInfo.SectorsPerCluster = m_objFat32BootSector.Value.LogicalSectorsPerCluster;
                    p_objCurrentPartitionInfo.BytesPerCluster   = p_objCurrentPartitionInfo.BytesPerSectors * p_objCurrentPartitionInfo.SectorsPerCluster;

                    p_objCurrentPartitionInfo.PartitionLabel = GetPartitionLabel_FAT( );
                }
                else if (String.Equals(strFsType, "exFATFAMILY") == true)
                {
                    // exFAT stores sector and cluster sizes as powers of two. A BytesPerSector of
                    // 9 and a SectorsPerCluster of 3 give 2^9 = 512 bytes per sector, 2^3 = 8
                    // sectors per cluster, and 4096 bytes per cluster.
                    p_objCurrentPartitionInfo.BytesPerSectors   = ( long )Math.Pow( 2, m_objExFatBootSector.Value.BytesPerSector );
                    p_objCurrentPartitionInfo.SectorsPerCluster = ( long )Math.Pow( 2, m_objExFatBootSector.Value.SectorsPerCluster );
                    p_objCurrentPartitionInfo.BytesPerCluster   = p_objCurrentPartitionInfo.BytesPerSectors * p_objCurrentPartitionInfo.SectorsPerCluster;

                    // GetPartitionLabel_EXFAT computes the root directory position from
                    // BytesPerSectors and BytesPerCluster, read through m_objCurrentPartitionInfo.
                    p_objCurrentPartitionInfo.PartitionLabel = GetPartitionLabel_EXFAT( );
                }

                boolResult = true;

            }

            // Stored whether or not parsing succeeded, so later calls work on this partition.
            m_objCurrentPartitionInfo = p_objCurrentPartitionInfo;

            return boolResult;
        }

        /// <summary>
        /// Reads the little-endian 32-bit serial at a per-type offset in the boot sector and
        /// formats it as eight uppercase hex digits. For a type with no case, intOffset stays 0 and
        /// the first four bytes of the buffer are formatted instead.
        /// </summary>
        private String GetVolumeSerialNumber( Byte[] p_byteDataBuffer, FileSystemType p_FSType )
        {
            String strVolumeSerialNumberInHex = String.Empty;

            Int32 intOffset = 0;

            switch( p_FSType )
            {
                // NTFs
                // Or exFat
                case FileSystemType.eExFATorNTFS:
                    intOffset = 0x48;
                    break;

                //  FAT16
                //  FAT16B
                //  FAT16Raid
                case FileSystemType.eFAT16:
                case FileSystemType.eFAT16B:
                case FileSystemType.eFAT16Raid:
                    intOffset = 0x27;
                    break;

                //  FAT32
                //  FAT32 - exFat
                case FileSystemType.eFAT32:
                case FileSystemType.eFAT32X:
                    intOffset = 0x43;
                    break;

                //  exFat
                case FileSystemType.eExFAT:
                    intOffset = 0x64;
                    break;

                case FileSystemType.eExt2:
                    break;
                case FileSystemType.eExt3:
                    break;

                case FileSystemType.eExt4:
                    break;
                case FileSystemType.eHFSOrHFSPlus:
                    break;
                case FileSystemType.eHFSX:
                    break;

                default:
                    break;
            }

            // ToString("X") drops leading zeros, so a serial of 0x001A2B3C first becomes "1A2B3C",
            // and the loop below pads it back to "001A2B3C". A 32-bit value never needs more than
            // eight digits, so the pad length is never negative.
            strVolumeSerialNumberInHex = BitConverter.ToUInt32( p_byteDataBuffer, intOffset ).ToString( "X" );

            if( strVolumeSerialNumberInHex.Length != 8 )
            {
                Int32 intPadLength = 8 - strVolumeSerialNumberInHex.Length;

                for( Int32 intLoopCount = 0; intLoopCount < intPadLength; ++intLoopCount )
                {
                    strVolumeSerialNumberInHex = "0" + strVolumeSerialNumberInHex;
                }
            }

            return strVolumeSerialNumberInHex;
        }

        /// <summary>
        /// Reads the first 512 bytes of the root directory. If the first 32-byte entry carries the
        /// volume label attribute, its name is returned; otherwise an empty string. Only entry 0 is
        /// examined. If Read fails, the label stays empty.
        /// </summary>
        private String GetPartitionLabel_FAT( )
        {

            String strPartitionLabel = String.Empty;
            Int64 longPartitionOffset = 0;
            Byte[] p_byteDataBuffer = null;

            this.GetRootDirectoryDiskOffset( out longPartitionOffset, m_objCurrentPartitionInfo.FileSystemType );

            Boolean boolResult = m_objSysStorageReaderInstance.Read( out p_byteDataBuffer, longPartitionOffset, 512 );

            if( boolResult == true )
            {

                Byte byteAttribute = p_byteDataBuffer[ 11 ];
                    

                // Volume label attribute
                if( ( byteAttribute & 0x08 ) == 0x08 )
                {
                    // The first 11 bytes of the entry hold the label padded with spaces. Trim
                    // removes the padding, so "DATA       " becomes "DATA".
                    strPartitionLabel = Encoding.ASCII.GetString( p_byteDataBuffer, 0, 11 );

                    strPartitionLabel = strPartitionLabel.Trim( );

                }
            }

            return strPartitionLabel;
        }

        /// <summary>
        /// Computes the absolute disk offset of the root directory from the parsed boot sector. It
        /// returns false and -1 for non-FAT types, and also for exFAT when no volume boot record
        /// has been parsed.
        /// </summary>
        private Boolean GetRootDirectoryDiskOffset( out Int64 p_longRootDirectoryOffset, FileSystemType p_FSType )
        {
            Boolean boolResult = false;

            p_longRootDirectoryOffset = -1;

            switch( p_FSType )
            {
                //  FAT16
                //  FAT16B
                //  FAT16Raid
                case FileSystemType.eFAT16:
                case FileSystemType.eFAT16B:
                case FileSystemType.eFAT16Raid:
                    
                    // The area examined lies after the reserved sectors and all FAT copies. With 4
                    // reserved sectors, 2 FATs of 200 sectors and 512-byte sectors, it is (4 + 2 ×
                    // 200) × 512 = 206848 bytes past the partition start. The Int64 cast makes the
                    // whole product 64-bit.
                    p_longRootDirectoryOffset =
                        m_objCurrentPartitionInfo.Offset +
                        ( ( m_objFat16BootSector.Value.CountOfReservedLogicalSectors + 
                        ( ( Int64 )m_objFat16BootSector.Value.NumberOfCopiesOfFileAllocationTables * m_objFat16BootSector.Value.SectorsPerFAT ) ) *
                        m_objFat16BootSector.Value.BytesPerLogicalSector );

                    boolResult = true;

                    break;

                //  FAT32
                //  FAT32 - exFat
                case FileSystemType.eFAT32:
                case FileSystemType.eFAT32X:

                    // Same layout as FAT16, but using the 32-bit NumberOfSectorsPerFAT, which
                    // gives the start of the area that follows the FATs.
                    p_longRootDirectoryOffset =
                        m_objCurrentPartitionInfo.Offset +
                        ( ( m_objFat32BootSector.Value.CountOfReservedLogicalSectors + 
                        ( ( Int64 )m_objFat32BootSector.Value.NumberOfCopiesOfFileAllocationTables * m_objFat32BootSector.Value.NumberOfSectorsPerFAT ) ) *
                        m_objFat32BootSector.Value.BytesPerLogicalSector );

                    boolResult = true;

                    break;

                //  exFat
                case FileSystemType.eExFAT:
                    
                    if( m_objExFatBootSector != null )
                    {
                        // The out value first receives the cluster heap offset in bytes, relative
                        // to the partition start, and is then extended below.
                        boolResult = GetClusterHeapOffsetInBytes( m_objExFatBootSector, out p_longRootDirectoryOffset );

                        if( boolResult == true )
                        {
                            // Cluster index inside the heap: a first-cluster value of 2 is used as
                            // 2, and any other value has 2 subtracted. A first cluster of 6
                            // therefore puts the root 4 clusters into the heap. A configured start
                            // cluster overrides both.
                            Int64 longRootDirectoryStartCluster = m_objExFatBootSector.Value.RootDirectoryFirstCluster == 2u
                                                                    ? 2u : m_objExFatBootSector.Value.RootDirectoryFirstCluster - 2u;

                            if( ConfigurationSettings.IsExFATRootDirectoryStartClusterSet == true )
                                longRootDirectoryStartCluster = ConfigurationSettings.ExFATRootDirectoryStartCluster;

                            // Adds the partition offset and the cluster position to the heap
                            // offset. A heap at 2048 sectors of 512 bytes (1048576) plus 4
                            // clusters of 4096 bytes (16384) gives 1064960 bytes past the
                            // partition start.
                            p_longRootDirectoryOffset += ( m_objCurrentPartitionInfo.Offset + ( longRootDirectoryStartCluster * m_objCurrentPartitionInfo.BytesPerCluster ) );
                        }
                    }

                    break;
            }

            return boolResult;

        }

        /// <summary>
        /// Fills sector size, cluster size, label and serial from the NTFS boot sector, and sets
        /// MFTStartOffset through the label reader. The result is true whenever it completes, and
        /// FileSystemType keeps the value eExFATorNTFS.
        /// </summary>
        public Boolean GetPartitionInformation_NTFS(ref PartitionInfo p_objCurrentPartitionInfo)
        {
            Boolean boolResult  = false;
            Int32   intOffset   = 0;

            Byte[] byteBuffer = p_objCurrentPartitionInfo.BootSector;

            intOffset += 11; // Start from 0x0B

            // Bytes per sector is the 16-bit value at 0x0B and sectors per cluster is the byte at
            // 0x0D. For example, 512 × 8 gives 4096-byte clusters.
            p_objCurrentPartitionInfo.BytesPerSectors = BitConverter.ToInt16( byteBuffer, intOffset );

            intOffset += 2; // i.e. 0x0D

            p_objCurrentPartitionInfo.SectorsPerCluster = byteBuffer[intOffset];

            intOffset++; // i.e. 0x0E

            p_objCurrentPartitionInfo.BytesPerCluster = p_objCurrentPartitionInfo.BytesPerSectors * p_objCurrentPartitionInfo.SectorsPerCluster;

            // GetPartitionLabel_NTFS also sets MFTStartOffset, so this call must happen before any
            // MFT scan.
            p_objCurrentPartitionInfo.PartitionLabel = GetPartitionLabel_NTFS( byteBuffer, p_objCurrentPartitionInfo.Offset, p_objCurrentPartitionInfo.BytesPerCluster );
            p_objCurrentPartitionInfo.PartitionLabel = p_objCurrentPartitionInfo.PartitionLabel.Trim( );

            // With the type still eExFATorNTFS, the serial is read from boot sector offset 0x48.
            p_objCurrentPartitionInfo.PartitionID.ReaderId = GetVolumeSerialNumber( byteBuffer, p_objCurrentPartitionInfo.FileSystemType );

            m_objCurrentPartitionInfo = p_objCurrentPartitionInfo;

            boolResult = true;

            return boolResult;
        }

        /// <summary>
        /// Finds the MFT from the 64-bit cluster number at boot sector offset 0x30 and records its
        /// absolute offset in MFTStartOffset. It then reads one 0x400-byte record 0xC00 bytes
        /// further on, three records past the start, and pulls the label out of it. The cluster
        /// size used here is m_objCurrentPartitionInfo.BytesPerCluster, not the
        /// p_longBytesPerCluster argument.
        /// </summary>
        private String GetPartitionLabel_NTFS(Byte[] p_byteDataBuffer, Int64 p_longPartitionOffset, Int64 p_longBytesPerCluster )
        {
            Boolean boolResult  = false;
            Int32   intOffset   = 0;

            String strPartitionLabel = String.Empty;

            intOffset += 48; // Start from 0x30

            // The eight bytes at 0x30 must lie inside the buffer. Otherwise the label stays empty
            // and MFTStartOffset is left unchanged.
            if( intOffset + 8 < p_byteDataBuffer.Length )
            {
                Int32   intMftRecordSize   = ( 0x400 );

                Int64 longMftStartClusterNumber = BitConverter.ToInt64( p_byteDataBuffer, intOffset );

                // An MFT start cluster of 786432 with 4096-byte clusters puts the MFT 3221225472
                // bytes into the partition. Int64 arithmetic keeps such values from overflowing.
                Int64 longMftOffset = longMftStartClusterNumber * m_objCurrentPartitionInfo.BytesPerCluster;

                MFTStartOffset = longMftOffset + p_longPartitionOffset;

                Int64 longOffset = longMftOffset + p_longPartitionOffset;
                
                longOffset += ( 0xC00 );

                // The out argument reuses p_byteDataBuffer, so from here on it holds the MFT
                // record rather than the boot sector passed in.
                boolResult = m_objSysStorageReaderInstance.Read( out p_byteDataBuffer, longOffset, intMftRecordSize );

                if( boolResult == true )
                {
                    strPartitionLabel = GetPartitionLabelFromMFTRecord( p_byteDataBuffer );

                }
            }

            return strPartitionLabel;
        }

        /// <summary>
        /// Walks the attributes of an MFT record, starting from the first-attribute offset stored
        /// at 0x14. The walk stops at a type or length of zero, at the end of the buffer, or at the
        /// first attribute of type 0x60. If that attribute is resident, its value is decoded as
        /// UTF-16 and returned, with Common.DefaultPartitionLabel used when it decodes empty.
        /// Otherwise an empty string is returned.
        /// </summary>
        private String GetPartitionLabelFromMFTRecord( Byte[] p_byteMFTRecord )
        {
            String strPartitionLabel    = String.Empty;

            Int32   intOffset           = 0x14;
            UInt32  intAttributeLength  = 0;

            intOffset = BitConverter.ToInt16( p_byteMFTRecord, intOffset );

            UInt32 intAttributeType = BitConverter.ToUInt32( p_byteMFTRecord, intOffset );

            // intOffset now points at the attribute's length field, four bytes in. The loop keeps
            // this position for each attribute it visits.
            intOffset += 4;
            
            // Search for 0x60
            while( intOffset < p_byteMFTRecord.Length )
            {
                if( m_boolStopScanning == true )
                {
                    break;
                }

                if( intAttributeType == 0 )
                {
                    break;
                }

                if( intAttributeType == 0x60 )
                {
                    intAttributeLength = BitConverter.ToUInt32( p_byteMFTRecord, intOffset );

                    intOffset += 4;

                    // Byte 8 of an attribute is 0 when the attribute is resident. Only then is the
                    // value stored inside the record and read here.
                    if( p_byteMFTRecord[intOffset] == 0x00 )
                    {
                        // intFlags holds the attribute's start (current position minus 8), and the
                        // value offset read below is relative to it.
                        Int32   intFlags                = intOffset - 0x8;
                        UInt32  intAttrbuteValueLength  = 0;

                        intOffset += 8;

                        // At attribute +0x10 is the value length in bytes, and at +0x14 the value
                        // offset. A value length of 10 decodes five UTF-16 characters.
                        intAttrbuteValueLength = BitConverter.ToUInt32( p_byteMFTRecord, intOffset );

                        intOffset += 4;

                        UInt32  intAttributeOffset  = 0;

                        intAttributeOffset = BitConverter.ToUInt32( p_byteMFTRecord, intOffset );

                        intOffset += 4;

                        strPartitionLabel = System.Text.UnicodeEncoding.Unicode.GetString( p_byteMFTRecord, ( Int32 )( intFlags + intAttributeOffset ), ( Int32 )intAttrbuteValueLength );

                        if( String.IsNullOrEmpty( strPartitionLabel ) )
                            strPartitionLabel = Common.DefaultPartitionLabel;
                    }

                    intOffset += ( Int32 )intAttributeLength;

                    break;
                }

                // For other types, the length at attribute +4 moves the walk. Stepping back four
                // bytes to the attribute start and adding the length lands on the next attribute's
                // type field. A zero length would leave the walk in place, so it ends the loop.
                intAttributeLength = BitConverter.ToUInt32( p_byteMFTRecord, intOffset );

                if( intAttributeLength == 0 )
                    break;

                intOffset -= 4;
                
                intOffset += ( Int32 )intAttributeLength;

                intAttributeType = BitConverter.ToUInt32( p_byteMFTRecord, intOffset );

                intOffset += 4;
            }

            return strPartitionLabel;
        }

        /// <summary>
        /// Parses the classic FAT16 boot sector field by field at fixed little-endian offsets once
        /// the storage reader confirms the boot signature; otherwise it returns false with a null
        /// structure. The offset advances by each field's width: bytes per sector at 11, reserved
        /// sectors at 14, sectors per FAT at 22, serial at 39 and label at 43, ending at 62.
        /// </summary>
        private Boolean ReadBootSector_FAT16(ref Byte[] p_byteBuffer, out Nullable<FAT16Structure.BootSectorOrVBR> p_objBootSector)
        {
            Boolean boolResult  = false;
            Int32   intOffset   = 0;

            p_objBootSector = null;

            if( m_objStorageReaderInstance.IsBootSignatureFound( ref p_byteBuffer ) == true )
            {
                FAT16Structure.BootSectorOrVBR objBootSector;
                
                objBootSector                               = new FAT16Structure.BootSectorOrVBR();
                objBootSector.JumpInstruction               = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                // The offset moves by three after JumpInstruction, so OEMName is read from byte 3
                // and BytesPerLogicalSector from byte 11.
                intOffset += 3;

                objBootSector.OEMName                       = BitConverter.ToUInt64( p_byteBuffer, intOffset );

                intOffset += 8;

                objBootSector.BytesPerLogicalSector         = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.LogicalSectorsPerCluster      = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.CountOfReservedLogicalSectors = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.NumberOfCopiesOfFileAllocationTables  = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.MaximumRootEntries    = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.TotalSector16         = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.MediaDescriptor       = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.SectorsPerFAT         = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.SectorsPerTrack          = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.NumberOfHeads            = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.NumberOfHiddenSectorsInPartition    = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.NumberOfSectorsInPartition    = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.DriveNumber                   = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.Reserved1                     = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.BootSignature                 = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.VolumeSerialNumber            = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.VolumeLabel                   = new byte[11];
                // Array.Copy places the 11 label bytes from offset 43 in their own array, separate
                // from the sector buffer.
                Array.Copy( p_byteBuffer, intOffset, objBootSector.VolumeLabel, 0, 11 );

                intOffset += 11;

                objBootSector.FileSystemType            = BitConverter.ToUInt64( p_byteBuffer, intOffset );

                intOffset += 8;

                p_objBootSector = objBootSector;

                boolResult = true;
            }

            return boolResult;
        }

        /// <summary>
        /// Parses the FAT32 boot sector. The first 36 bytes match the FAT16 layout; after them come
        /// the 32-bit FAT size at 36, the root cluster at 44, the serial at 67, the volume name at
        /// 71 and the FAT name at 82. Skipping 420 bytes from 90 reaches the two-byte signature at
        /// 510, the end of a 512-byte sector.
        /// </summary>
        private Boolean ReadBootSector_FAT32(ref Byte[] p_byteBuffer, out Nullable<FAT32Structure.BootSectorOrVBR> p_objBootSector)
        {
            Boolean boolResult = false;
            Int32 intOffset    = 0;

            p_objBootSector = null;

            if( m_objStorageReaderInstance.IsBootSignatureFound( ref p_byteBuffer ) == true )
            {
                FAT32Structure.BootSectorOrVBR objBootSector;
                
                objBootSector                               = new FAT32Structure.BootSectorOrVBR();
                objBootSector.JumpInstruction               = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 3;

                objBootSector.OEMName                       = BitConverter.ToUInt64( p_byteBuffer, intOffset );

                intOffset += 8;

                objBootSector.BytesPerLogicalSector         = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.LogicalSectorsPerCluster      = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.CountOfReservedLogicalSectors = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.NumberOfCopiesOfFileAllocationTables  = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.MaximumRootEntries    = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.Unused                = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.MediaDescriptor       = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.SectorsPerFAT         = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.SectorsPerTrack          = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.NumberOfHeads            = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.NumberOfHiddenSectorsInPartition    = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.NumberOfSectorsInPartition    = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.NumberOfSectorsPerFAT         = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.Flags = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.VersionOfFAT32Drive = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.StartClusterNumberOfRootDirectory = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.FileInformationSectorNumber = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.BackupBootSectorNumber = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                objBootSector.Reserved = new byte[12];
                Array.Copy( p_byteBuffer, intOffset, objBootSector.Reserved, 0, 12 );

                intOffset += 12;

                objBootSector.LogicalDriveNumberOfPartition = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.Unused1 = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.ExtendedSignature = p_byteBuffer[intOffset];

                intOffset += 1;

                objBootSector.SerialNumberOfPartition = BitConverter.ToUInt32( p_byteBuffer, intOffset );

                intOffset += 4;

                objBootSector.VolumeNameOfPartition = new byte[11];
                Array.Copy( p_byteBuffer, intOffset, objBootSector.VolumeNameOfPartition, 0, 11 );

                intOffset += 11;

                objBootSector.FATName = BitConverter.ToUInt64( p_byteBuffer, intOffset );

                intOffset += 8;

                // 90 + 420 = 510, so BootRecordSignature is read from the last two bytes of the
                // sector.
                intOffset += 420;

                objBootSector.BootRecordSignature = BitConverter.ToUInt16( p_byteBuffer, intOffset );

                intOffset += 2;

                p_objBootSector = objBootSector;

                boolResult = true;
            }

            return boolResult;
        }

        /// <summary>
        /// Parses the exFAT volume boot record. After the 3-byte jump and the 8-byte name, it reads
        /// the partition offset, volume length, FAT offset and length, cluster heap offset (88),
        /// cluster count, root first cluster (96), serial (100), revision, flags, and the two
        /// power-of-two shift counts for sector and cluster size at 108 and 109.
        /// </summary>
        private Boolean ReadBootSector_exFAT(ref Byte[] p_byteBuffer, out Nullable<exFATStructure.VolumeBootRecord> p_objVolumeBootRecord)
        {
            Boolean boolResult = false;
            Int32 intOffset = 0;

            p_objVolumeBootRecord = null;

            if (m_objStorageReaderInstance.IsBootSignatureFound(ref p_byteBuffer))
            {
                exFATStructure.VolumeBootRecord objVolumeBootRecord;

                objVolumeBootRecord = new exFATStructure.VolumeBootRecord();
                objVolumeBootRecord.JumpBoot = BitConverter.ToUInt32(p_byteBuffer, intOffset);

                intOffset += 3;

                objVolumeBootRecord.FileSystemName = BitConverter.ToUInt64(p_byteBuffer, intOffset);

                intOffset += 8;
                // Skips 53 bytes so that PartitionOffset is read at offset 64 (3 + 8 + 53).
                intOffset += 53;

                objVolumeBootRecord.PartitionOffset = BitConverter.ToUInt64(p_byteBuffer, intOffset);

                intOffset += 8;

                objVolumeBootRecord.VolumeLength = BitConverter.ToUInt64(p_byteBuffer, intOffset);

                intOffset += 8;

                objVolumeBootRecord.FATOffset = BitConverter.ToUInt32(p_byteBuffer, intOffset);

                intOffset += 4;

                objVolumeBootRecord.FATLength = BitConverter.ToUInt32(p_byteBuffer, intOffset);

                intOffset += 4;

                objVolumeBootRecord.ClusterHeapOffset = BitConverter.ToUInt32(p_byteBuffer, intOffset);

                intOffset += 4;

                objVolumeBootRecord.ClusterCount = BitConverter.ToUInt32(p_byteBuffer, intOffset);

                intOffset += 4;

                objVolumeBootRecord.RootDirectoryFirstCluster = BitConverter.ToUInt32(p_byteBuffer, intOffset);

                intOffset += 4;

                objVolumeBootRecord.VolumeSerialNumber = BitConverter.ToUInt32(p_byteBuffer, intOffset);

                intOffset += 4;

                objVolumeBootRecord.FileSystemRevision = BitConverter.ToUInt16(p_byteBuffer, intOffset);

                intOffset += 2;

                objVolumeBootRecord.VolumeFlags = BitConverter.ToUInt16(p_byteBuffer, intOffset);

                intOffset += 2;

                objVolumeBootRecord.BytesPerSector = p_byteBuffer[intOffset];

                intOffset += 1;

                objVolumeBootRecord.SectorsPerCluster = p_byteBuffer[intOffset];

                intOffset += 1;

                objVolumeBootRecord.NumberOfFATS = p_byteBuffer[intOffset];

                intOffset += 1;

                objVolumeBootRecord.DriveSelect = p_byteBuffer[intOffset];

                intOffset += 1;

                objVolumeBootRecord.PercentageInUse = p_byteBuffer[intOffset];

                intOffset += 1;

                p_objVolumeBootRecord = objVolumeBootRecord;

                boolResult = true;
            }

            return boolResult;
        }

        /// <summary>
        /// Reads 512 bytes at the root directory and scans them in 32-byte entries. The scan stops
        /// at an entry whose type byte is 0, or at one whose type byte is 0x83. For 0x83, the next
        /// byte is the label length in UTF-16 characters and the label starts at +2, so a length of
        /// 5 decodes 10 bytes. With no such entry in those 512 bytes, an empty string is returned.
        /// </summary>
        private String GetPartitionLabel_EXFAT( )
        {

            String strPartitionLabel            = String.Empty;

            Int64 longPartitionOffset           = 0;
            Byte[] p_byteDataBuffer   = null;

            this.GetRootDirectoryDiskOffset( out longPartitionOffset, m_objCurrentPartitionInfo.FileSystemType );

            Boolean boolResult = m_objSysStorageReaderInstance.Read( out p_byteDataBuffer, longPartitionOffset, 512 );

            if( boolResult == true )
            {

                if( p_byteDataBuffer != null && p_byteDataBuffer.Length > 0 )
                {
                    for( int intLoopCount = 0; intLoopCount < p_byteDataBuffer.Length; intLoopCount += 32 )
                    {
                        if( m_boolStopScanning == true )
                        {
                            break;
                        }

                        if( p_byteDataBuffer[intLoopCount] == 0x00 )
                        {
                            break;
                        }
                        else if( p_byteDataBuffer[intLoopCount] == 0x83 )
                        {
                            int intVolumeLabelLength    = ( p_byteDataBuffer[intLoopCount + 1] ) * 2;

                            strPartitionLabel           = System.Text.UnicodeEncoding.Unicode.GetString( p_byteDataBuffer, intLoopCount + 2, intVolumeLabelLength );

                            boolResult                  = true;

                            break;
                        }
                    }
                }
            }

            return strPartitionLabel;
        }

        /// <summary>
        /// Converts the cluster heap offset, stored in sectors, into bytes relative to the
        /// partition start: 2048 sectors of 512 bytes give 1048576. Returns false and -1 when no
        /// record is supplied.
        /// </summary>
        private Boolean GetClusterHeapOffsetInBytes( Nullable<exFATStructure.VolumeBootRecord> p_objExFATBootSector, out Int64 p_longDataRegionStartOffset )
        {
            Boolean boolResult = false;

            p_longDataRegionStartOffset = -1;

            if( p_objExFATBootSector != null )
            {
                p_longDataRegionStartOffset = p_objExFATBootSector.Value.ClusterHeapOffset * m_objCurrentPartitionInfo.BytesPerSectors;
                boolResult = true;
            }

            return boolResult;
        }

        #endregion

        #region [ NormalScan ]

        /// <summary>
        /// Rebuilds the folder tree for one scan. It clears the accepted folders and raises the
        /// root and lost-files folders, in that order because the lost-files folder's parent is the
        /// root. For eExFATorNTFS it then reads the MFT and drains pending folders before pending
        /// files, so each file's parent has had its chance to be accepted. Other types do nothing
        /// and return false.
        /// </summary>
        public Boolean NormalScan( FSReaderScanParams p_objScanParams )
        {
            Boolean boolResult = false;

            // Reset only clears m_DictAllFolders. The pending dictionaries and
            // m_longFolderIterator carry over from any earlier scan on this object.
            Reset( );

            CreateRootDirectory( p_objScanParams.CurrentPartitionInfoToScan.FileSystemType );
            
            CreateOrphanDirectory( p_objScanParams.CurrentPartitionInfoToScan.FileSystemType );

            switch( p_objScanParams.CurrentPartitionInfoToScan.FileSystemType )
            {
                // NTFs
                // Or exFat
                case FileSystemType.eExFATorNTFS:

                    // The MFT pass either raises each entry or queues it as pending. The two
                    // passes below then settle the queues, folders first.
                    Boolean boolMftResult = ReadMasterFileTable( );

                    boolResult = ProcessPendingFolderEntries( null );

                    // The scan result is true only when both the pending-file pass and the MFT
                    // read succeeded; the pending-folder result assigned above is replaced here.
                    boolResult = ProcessPendingFileEntries( null ) && boolMftResult;

                    break;

                //  FAT16
                //  FAT16B
                //  FAT16Raid
                case FileSystemType.eFAT16:
                case FileSystemType.eFAT16B:
                case FileSystemType.eFAT16Raid:
                    break;

                //  FAT32
                //  FAT32 - exFat
                case FileSystemType.eFAT32:
                case FileSystemType.eFAT32X:
                    break;

                //  exFat
                case FileSystemType.eExFAT:
                    break;

                case FileSystemType.eExt2:
                    break;
                case FileSystemType.eExt3:
                    break;

                case FileSystemType.eExt4:
                    break;
                case FileSystemType.eHFSOrHFSPlus:
                    break;
                case FileSystemType.eHFSX:
                    break;

                default:
                    break;
            }

            return boolResult;
        }

        #endregion

        #region [ FormattedScan ]

        public Boolean FormattedScan( FSReaderScanParams p_objScanParams )
        {
            // Throws NotImplementedException for any input.
            throw new NotImplementedException( );
        }

        #endregion

        #region [ CreateRootDirectory ]

        /// <summary>
        /// Builds the synthetic root folder and raises it. Its node number, chosen per type, is
        /// also its own parent number. IsFolderARootDirectory recognises that number, so the root
        /// is accepted at once and path building stops at it.
        /// </summary>
        private Boolean CreateRootDirectory( FileSystemType p_FSType )
        {
            Boolean boolResult = false;

            Int64 longRootNodeNumber;

            SysFolder objRootDirectory = new SysFolder( );

            // The enum name appears in the folder name, for example "Existing Partition(eFAT32)".
            // ReadPathForFolder and ReadPathForFile rebuild this same text when forming paths.
            objRootDirectory.Name       = "Existing Partition(" + p_FSType.ToString( ) + ")";
            objRootDirectory.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\" + objRootDirectory.Name;

            objRootDirectory.FolderType = SysFolderType.eFolderObject;

            // Each family gets its own root number: 5 for eExFATorNTFS, 2 for the FAT16 types, 3
            // for FAT32 and 4 for exFAT. Any other type gets -1.
            switch( p_FSType )
            {
                // NTFs
                // Or exFat
                case FileSystemType.eExFATorNTFS:

                    longRootNodeNumber = 5;

                    break;

                //  FAT16
                //  FAT16B
                //  FAT16Raid
                case FileSystemType.eFAT16:
                case FileSystemType.eFAT16B:
                case FileSystemType.eFAT16Raid:

                    longRootNodeNumber = 2;

                    break;

                //  FAT32
                //  FAT32 - exFat
                case FileSystemType.eFAT32:
                case FileSystemType.eFAT32X:

                    longRootNodeNumber = 3;

                    break;

                //  exFat
                case FileSystemType.eExFAT:
                    
                    longRootNodeNumber = 4;

                    break;

                default:
                    
                    longRootNodeNumber = -1;

                    break;
            }

            // FolderID combines the reader ID, the partition's ID or offset, and the node number
            // as text. The numeric FolderNodeNumber is set separately on the next lines.
            FolderID objFolderID = new FolderID( ReaderID, m_objCurrentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), longRootNodeNumber.ToString() );
            objRootDirectory.FolderID = objFolderID;

            objFolderID.FolderNodeNumber = longRootNodeNumber;

            objRootDirectory.ParentFolderID = longRootNodeNumber;
            
            RaiseFolderFoundEvent( objRootDirectory );

            return boolResult;

        }

        #endregion

        #region [ CreateOrphanDirectory ]

        /// <summary>
        /// Builds the "Other Lost Files" folder with the fixed node number -1 under the type's
        /// root. ProcessPendingFileEntries moves files here when their parent never shows up, and
        /// the path builders start from entry -1 when a parent is not accepted, so this folder must
        /// be raised before any other path is built.
        /// </summary>
        private Boolean CreateOrphanDirectory(FileSystemType p_FSType)
        {
            Boolean boolResult = false;

            Int64 longOrphanParentRootNodeNumber;

            SysFolder objOrphanDirectory = new SysFolder( );

            objOrphanDirectory.Name       = "Other Lost Files";
            objOrphanDirectory.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\" + objOrphanDirectory.Name;

            switch( p_FSType )
            {
                // NTFs
                // Or exFat
                case FileSystemType.eExFATorNTFS:

                    longOrphanParentRootNodeNumber = 5;

                    break;

                //  FAT16
                //  FAT16B
                //  FAT16Raid
                case FileSystemType.eFAT16:
                case FileSystemType.eFAT16B:
                case FileSystemType.eFAT16Raid:

                    longOrphanParentRootNodeNumber = 2;

                    break;

                //  FAT32
                //  FAT32 - exFat
                case FileSystemType.eFAT32:
                case FileSystemType.eFAT32X:

                    longOrphanParentRootNodeNumber = 3;

                    break;

                //  exFat
                case FileSystemType.eExFAT:

                    longOrphanParentRootNodeNumber = 4;

                    break;

                default:
                    
                    longOrphanParentRootNodeNumber = -1;

                    break;
            }

            objOrphanDirectory.FolderType = SysFolderType.eFolderObject;

            // Right after Reset and the root, -1 is still free, so the folder keeps that number.
            // The [-1][-1] lookups in the path builders depend on it.
            FolderID objFolderID = new FolderID( ReaderID, m_objCurrentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), ( -1L ).ToString() );
            objOrphanDirectory.FolderID = objFolderID;
            
            objFolderID.FolderNodeNumber = -1;

            objOrphanDirectory.ParentFolderID = longOrphanParentRootNodeNumber;

            RaiseFolderFoundEvent( objOrphanDirectory );

            return boolResult;

        }

        #endregion

        #region [ RaiseFolderFoundEvent ]

        /// <summary>
        /// Accepts a folder into m_DictAllFolders and raises eFolderFoundEvent when the folder is a
        /// root, its parent is a root, or its parent is already accepted. Otherwise it parks the
        /// folder in m_DictAllPendingFolders, unless that node number is already pending.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        private void RaiseFolderFoundEvent( SysFolder p_objSysFolder )
        {
            try
            {
                if( p_objSysFolder != null )
                {
                    if( m_DictAllFolders == null )
                        m_DictAllFolders = new Dictionary<long, Dictionary<long, object>>( );

                    // A node number already in use is replaced with the next value of
                    // m_longFolderIterator, repeating until a free number is found. With the
                    // counter at 10, a second folder numbered 20 becomes 10.
                    while( m_DictAllFolders.ContainsKey( p_objSysFolder.FolderID.FolderNodeNumber ) == true )
                    {
                        FolderID objFolderID = p_objSysFolder.FolderID;
                        long lngFolderId = m_longFolderIterator++;
                        objFolderID.FolderNodeNumber = lngFolderId;
                    }

                    // After the renumbering loop the folder's own number is never in the
                    // dictionary, so the third condition comes down to whether the parent is
                    // already accepted.
                    if( IsFolderARootDirectory( p_objSysFolder.FolderID.FolderNodeNumber ) == true ||
                            IsFolderARootDirectory( p_objSysFolder.ParentFolderID ) == true ||
                            ( m_DictAllFolders.ContainsKey( p_objSysFolder.ParentFolderID ) == true && m_DictAllFolders.ContainsKey( p_objSysFolder.FolderID.FolderNodeNumber ) == false ) )
                    {
                        AddFolder( p_objSysFolder, ref m_DictAllFolders );

                        if( eFolderFoundEvent != null )
                        {
                            eFolderFoundEvent(p_objSysFolder);
                        }
                    }
                    else
                    {
                        // A folder whose number is already pending is ignored, so the first one
                        // queued under a number is the one processed later.
                        if( m_DictAllPendingFolders == null )
                            m_DictAllPendingFolders = new Dictionary<long, SysFolder>();

                        if( m_DictAllPendingFolders.ContainsKey( p_objSysFolder.FolderID.FolderNodeNumber ) == false )
                        { 
                            m_DictAllPendingFolders.Add( p_objSysFolder.FolderID.FolderNodeNumber, p_objSysFolder );
                        }
                    }
                }
            }
            catch( Exception objException )
            {
                ErrorLogger.Error( objException );
            }    
        }

        #endregion

        #region [ RaiseFileFoundEvent ]

        private void RaiseFileFoundEvent( SysFile p_objSysFile )
        {
            if( p_objSysFile != null )
            {
                // A file is accepted when its parent is node 5 or an accepted folder. The
                // ContainsKey call relies on m_DictAllFolders existing, which the root folder
                // raised by NormalScan provides.
                if( ( p_objSysFile.FileID.ParentFolderID.FolderNodeNumber == 5 ) ||
                    ( m_DictAllFolders.ContainsKey( p_objSysFile.FileID.ParentFolderID.FolderNodeNumber ) == true ) )
                {
                    AddFile( p_objSysFile );

                    if( eFileFoundEvent != null )
                    {
                        eFileFoundEvent(p_objSysFile);  
                    }
                }
                else
                {
                    if( m_DictAllPendingFiles == null )
                        m_DictAllPendingFiles = new Dictionary<long, SysFile>();

                    if( m_DictAllPendingFiles.ContainsKey( p_objSysFile.FileID.FileNodeNumber ) == false )
                    { 
                        m_DictAllPendingFiles.Add( p_objSysFile.FileID.FileNodeNumber, p_objSysFile );
                    }
                }
            }
        }

        #endregion

        #region [ AddFile ]

        /// <summary>
        /// Accepting a file means building its path; files are not added to m_DictAllFolders.
        /// </summary>
        private void AddFile( SysFile p_objFile )
        {
            if( p_objFile != null )
            {
                ReadPath( p_objFile );
            }
        }

        #endregion

        #region [ IsFolderARootDirectory ]

        /// <summary>
        /// True for 2, 3, 4 and 5, the root numbers CreateRootDirectory uses, whatever the current
        /// file system type. NTFS records numbered 2, 3 or 4 are therefore also treated as roots by
        /// the accept logic and the path builders.
        /// </summary>
        private Boolean IsFolderARootDirectory( long p_longFolderNodeNumber )
        {
            Boolean boolResult = false;

            if( p_longFolderNodeNumber == 5 ||
                p_longFolderNodeNumber == 2 ||
                p_longFolderNodeNumber == 3 ||
                p_longFolderNodeNumber == 4 )
                boolResult = true;

            return boolResult;
        }


        #endregion

        #region [ AddFolder ]

        /// <summary>
        /// Builds the folder's path, then stores the folder under its node number, renumbering
        /// first if that number is taken. Because the path is built before insertion, the folder's
        /// own entry is not yet visible to ReadPath. Returns false only for a null folder.
        /// </summary>
        private bool AddFolder( SysFolder p_objSysFolder, ref Dictionary<long, Dictionary<long, object>> p_dictAllFolders )
        {
            Boolean boolResult = false;

            if( p_objSysFolder != null )
            {
                if( p_dictAllFolders == null )
                    p_dictAllFolders = new Dictionary< long, Dictionary< long, object > >();

                ReadPath( p_objSysFolder );

                while( p_dictAllFolders.ContainsKey( p_objSysFolder.FolderID.FolderNodeNumber ) == true )
                {
                    FolderID objFolderID = p_objSysFolder.FolderID;
                    long lngFolderNumber = m_longFolderIterator++;
                    objFolderID.FolderNodeNumber = lngFolderNumber;
                }

                if( p_dictAllFolders.ContainsKey( p_objSysFolder.FolderID.FolderNodeNumber ) == false )
                    p_dictAllFolders.Add( p_objSysFolder.FolderID.FolderNodeNumber, null );

                if( p_dictAllFolders[p_objSysFolder.FolderID.FolderNodeNumber] == null )
                    p_dictAllFolders[p_objSysFolder.FolderID.FolderNodeNumber] = new Dictionary<long, object>();

                // After the loop above the inner dictionary is newly created for this number, so
                // the single Add never meets a duplicate key.
                p_dictAllFolders[p_objSysFolder.FolderID.FolderNodeNumber].Add( p_objSysFolder.FolderID.FolderNodeNumber, p_objSysFolder );

                boolResult = true;
            }

            return boolResult;
        }

        #endregion

        #region [ ReadPath ]

        /// <summary>
        /// Dispatches to the folder or file path builder. Any other object type returns false, and
        /// an exception such as a KeyNotFoundException from a dictionary lookup is logged and also
        /// returns false.
        /// </summary>
        private Boolean ReadPath( object p_objNode )
        {
            Boolean boolResult = false;

            try
            {
                if( p_objNode is SysFolder )
                {
                    boolResult = ReadPathForFolder( p_objNode ); 
                }
                else if( p_objNode is SysFile )
                {
                    boolResult = ReadPathForFile( p_objNode );
                }

                
            }
            catch( Exception objException )
            {
                ErrorLogger.Error( objException );
            }

            return boolResult;
        }

        /// <summary>
        /// Sets FolderPath by walking parent links in m_DictAllFolders until it reaches a root
        /// number, prefixing "\label\Existing Partition(type)". Trace with root 5, folder A (20,
        /// parent 5) and folder B (30, parent 20): A gets "\L\Existing Partition(eExFATorNTFS)\A".
        /// For B the walk starts at A, adds "\A" to the suffix, moves to root 5 and stops, giving
        /// "\L\Existing Partition(eExFATorNTFS)\A\B".
        /// </summary>
        private Boolean ReadPathForFolder( object p_objNode )
        {
            Boolean boolResult = false;

            SysFolder objFolder = p_objNode as SysFolder;

            if( objFolder.PathSequence == null )
                objFolder.PathSequence = new Dictionary<long, string>();

            if( IsFolderARootDirectory( objFolder.ParentFolderID ) == true )
            {
            
                if( IsFolderARootDirectory( objFolder.FolderID.FolderNodeNumber ) == true )
                {
                    objFolder.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\Existing Partition(" + m_objCurrentPartitionInfo.FileSystemType.ToString( ) + ")";
                }
                else
                {
                    objFolder.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\Existing Partition(" + m_objCurrentPartitionInfo.FileSystemType + ")" + "\\" + objFolder.Name;
                }

                boolResult = true;
            }
            else
            {
                boolResult = true;

                String strNameSuffix  = String.Empty;

                // The walk starts at the lost-files folder (-1) unless the parent is accepted, so
                // a folder with an unaccepted parent ends up under "Other Lost Files". Entry -1
                // must exist, or this lookup throws.
                SysFolder objRootNode = m_DictAllFolders[-1][-1] as SysFolder;

                if( m_DictAllFolders.ContainsKey( objFolder.ParentFolderID ) == true )
                {
                    // When the parent is accepted, the walk starts there and the folder's own
                    // number and name are entered first in PathSequence.
                    objRootNode = m_DictAllFolders[objFolder.ParentFolderID][objFolder.ParentFolderID] as SysFolder;

                    objFolder.PathSequence.Add( objFolder.FolderID.FolderNodeNumber, objFolder.Name );
                }
    

                while( boolResult == true )
                {
                    if( m_boolStopScanning == true )
                    {
                        break;
                    }

                    // Reaching any root number ends the walk with the root-anchored path, and that
                    // root is added to PathSequence.
                    if( IsFolderARootDirectory( objRootNode.FolderID.FolderNodeNumber ) == true )
                    {
                        objFolder.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\Existing Partition(" + m_objCurrentPartitionInfo.FileSystemType + ")" + strNameSuffix + "\\" + objFolder.Name;
                    
                        objFolder.PathSequence.Add( objRootNode.FolderID.FolderNodeNumber, objRootNode.Name );

                        break;
                    }

                    // Names are prepended, so after visiting C and then its parent B the suffix is
                    // "\B\C", in root-to-leaf order.
                    strNameSuffix  = "\\" + objRootNode.Name + strNameSuffix;

                    if( m_DictAllFolders.ContainsKey( objRootNode.ParentFolderID ) == true )
                        objRootNode = m_DictAllFolders[objRootNode.ParentFolderID][objRootNode.ParentFolderID] as SysFolder;
                    else
                    {
                        // When a node's parent is not accepted, the path is anchored at that
                        // node's own FolderPath. Substring removes the leading "\" plus the node's
                        // name from the suffix, because FolderPath already ends with it. A node X
                        // with path "\L\P\X" and suffix "\X\C" gives "\L\P\X\C\" followed by the
                        // folder name.
                        objFolder.FolderPath = objRootNode.FolderPath + strNameSuffix.Substring( objRootNode.Name.Length + 1 ) + "\\" + objFolder.Name;
                    
                        objFolder.PathSequence.Add( objRootNode.FolderID.FolderNodeNumber, objRootNode.Name );

                        break;
                    }

                }

                boolResult = true;
            }

            return boolResult;
            
        }

        /// <summary>
        /// Builds a file's full path, file name included, into FolderPath and appends it to
        /// FilePath. The walk mirrors ReadPathForFolder, but it starts from the parent folder's
        /// parent and inserts the parent's name separately. A file whose parent is not accepted is
        /// placed under the lost-files folder.
        /// </summary>
        private Boolean ReadPathForFile( object p_objNode )
        {
            Boolean boolResult = false;

            SysFile objFile = p_objNode as SysFile;

            SysFolder objRootNode = m_DictAllFolders[-1][-1] as SysFolder;
            
            if( m_DictAllFolders.ContainsKey( objFile.FileID.ParentFolderID.FolderNodeNumber ) == true )
            {
                objRootNode = m_DictAllFolders[objFile.FileID.ParentFolderID.FolderNodeNumber][objFile.FileID.ParentFolderID.FolderNodeNumber] as SysFolder;
            }

            // A root parent gives "\L\Existing Partition(type)\file". A parent directly under the
            // root gives "...\parent\file", so f.txt in folder A above becomes "\L\Existing
            // Partition(eExFATorNTFS)\A\f.txt".
            if( IsFolderARootDirectory( objRootNode.ParentFolderID ) == true )
            {
            
                if( IsFolderARootDirectory( objRootNode.FolderID.FolderNodeNumber ) == true )
                {
                    objFile.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\Existing Partition(" + m_objCurrentPartitionInfo.FileSystemType + ")" + "\\" + objFile.Name;
                }
                else
                {
                    objFile.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\Existing Partition(" + m_objCurrentPartitionInfo.FileSystemType + ")" + "\\" + objRootNode.Name + "\\" + objFile.Name;
                }

                boolResult = true;
            }
            else
            {
                boolResult = true;

                String strNameSuffix  = String.Empty;

                SysFolder objSearchNode = m_DictAllFolders[-1][-1] as SysFolder;

                // The search begins at the grandparent, or at the lost-files folder if the
                // grandparent is not accepted.
                if( m_DictAllFolders.ContainsKey( objRootNode.ParentFolderID ) == true )
                {
                    objSearchNode = m_DictAllFolders[objRootNode.ParentFolderID][objRootNode.ParentFolderID] as SysFolder;
                }
    

                while( boolResult == true )
                {
                    if( m_boolStopScanning == true )
                    {
                        break;
                    }

                    if( IsFolderARootDirectory( objSearchNode.FolderID.FolderNodeNumber ) == true )
                    {
                        objFile.FolderPath = "\\" + m_objCurrentPartitionInfo.PartitionLabel + "\\Existing Partition(" + m_objCurrentPartitionInfo.FileSystemType + ")" + strNameSuffix + "\\" + objRootNode.Name + "\\" + objFile.Name;

                        break;
                    }

                    strNameSuffix  = "\\" + objSearchNode.Name + strNameSuffix;

                    if( m_DictAllFolders.ContainsKey( objSearchNode.ParentFolderID ) == true )
                        objSearchNode = m_DictAllFolders[objSearchNode.ParentFolderID][objSearchNode.ParentFolderID] as SysFolder;
                    else
                    {
                        // Same anchoring as in ReadPathForFolder, with the parent folder's name
                        // inserted before the file name.
                        objFile.FolderPath = objSearchNode.FolderPath + strNameSuffix.Substring( objSearchNode.Name.Length + 1 ) + "\\" + objRootNode.Name + "\\" + objFile.Name;

                        break;
                    }

                }

                boolResult = true;
            }

            if( objFile.FilePath == null )
            {
                objFile.FilePath = new List<string>();
            }

            // FilePath accumulates: each call appends one more path.
            objFile.FilePath.Add( objFile.FolderPath );

            return boolResult;
        }

        #endregion

        #region [ ProcessPendingFolderEntries ]

        /// <summary>
        /// Drains m_DictAllPendingFolders by repeatedly taking the entry at the last position of
        /// the key enumeration and accepting it, after first handling any parent that is itself
        /// still pending. Progress runs from 50 to 75: with 40 pending folders, the 20th pass
        /// raises 50 + (20 × 100 / 40) / 4 = 50 + 12 = 62.
        /// </summary>
        private Boolean ProcessPendingFolderEntries( SysFolder p_objCurrentFolder )
        {
            Boolean boolResult = false;

            int intProgress = 0;
            int intTotalItems = 0;

            if (m_DictAllPendingFolders != null)
                intTotalItems = m_DictAllPendingFolders.Count;

            // 50 is raised once before the loop when there is work; with nothing pending, no
            // percentage is raised here.
            if (m_DictAllPendingFolders != null && m_DictAllPendingFolders.Count > 0)
                m_objStorageReaderInstance.RaisePercentageEvent(50);

            while ( m_DictAllPendingFolders != null && m_DictAllPendingFolders.Count > 0 )
            {
                if( m_boolStopScanning == true )
                {
                    break;
                }

                intProgress++;

                if (intProgress <= intTotalItems)
                {
                    int intCurrPercent = 50 + (int)((intProgress * 100 / intTotalItems) / 4);
                    m_objStorageReaderInstance.RaisePercentageEvent(intCurrPercent);

                }

                if( p_objCurrentFolder == null )
                {
                    // The chosen entry is removed before it is examined, so an exception below
                    // leaves it out of the dictionary.
                    p_objCurrentFolder = m_DictAllPendingFolders[m_DictAllPendingFolders.Keys.ElementAt( m_DictAllPendingFolders.Keys.Count - 1 )];

                    boolResult = m_DictAllPendingFolders.Remove( p_objCurrentFolder.FolderID.FolderNodeNumber );
                }

                try
                {
                    if( p_objCurrentFolder != null )
                    {

                        // If the parent is still pending, the child goes back into the dictionary
                        // and the parent is removed and handled next, because p_objCurrentFolder
                        // is not cleared. Ancestors are therefore accepted before their
                        // descendants. These steps also count toward intProgress, which can exceed
                        // intTotalItems; the guard above then stops raising percentages past 75.
                        if( IsParentPending( m_DictAllPendingFolders, p_objCurrentFolder ) == true )
                        {
                            m_DictAllPendingFolders.Add( p_objCurrentFolder.FolderID.FolderNodeNumber, p_objCurrentFolder );
                        
                            Int64 longParentNodeNumber = p_objCurrentFolder.ParentFolderID;

                            p_objCurrentFolder = m_DictAllPendingFolders[longParentNodeNumber];

                            boolResult = m_DictAllPendingFolders.Remove( p_objCurrentFolder.FolderID.FolderNodeNumber );

                            continue;
                        }
                        else if( m_DictAllFolders.ContainsKey( p_objCurrentFolder.FolderID.FolderNodeNumber ) == true && m_DictAllFolders.ContainsKey( p_objCurrentFolder.ParentFolderID ) == true )
                        {
                            p_objCurrentFolder = null;

                            continue;
                        }

                        // Any other folder is accepted even when its parent is not.
                        // ReadPathForFolder then places it under the lost-files folder.
                        AddFolder( p_objCurrentFolder, ref m_DictAllFolders );

                        if( eFolderFoundEvent != null )
                        {
                            eFolderFoundEvent(p_objCurrentFolder);
                        }
                    }
                }
                catch( Exception objException )
                {
                    ErrorLogger.Error( objException );
                }

                p_objCurrentFolder = null;
            }

            return boolResult;
        }

        #endregion

        #region [ ProcessPendingFileEntries ]

        /// <summary>
        /// Drains m_DictAllPendingFiles in the same last-position order. Each file whose parent is
        /// now accepted is accepted; any other file is moved to the lost-files folder by setting
        /// its parent node number to -1. Progress runs from 75 to 100 and is raised only when the
        /// value grows: with 8 files, the 3rd raises 75 + (300 / 8) / 4 = 75 + 9 = 84.
        /// </summary>
        private Boolean ProcessPendingFileEntries( SysFile p_objCurrentFile )
        {
            Boolean boolResult          = true;
            int intProgress = 0;
            int intTotalItems = 0;
            int intLastPercent = 0;

            if (m_DictAllPendingFiles != null)
                intTotalItems = m_DictAllPendingFiles.Count;

            if (m_DictAllPendingFiles != null && m_DictAllPendingFiles.Count > 0)
                m_objStorageReaderInstance.RaisePercentageEvent(75);

            while ( m_DictAllPendingFiles != null && m_DictAllPendingFiles.Count > 0 )
            {
                if( m_boolStopScanning == true )
                {
                    break;
                }

                intProgress++;

                if (intProgress <= intTotalItems)
                {
                    int intCurrPercent = 75 + (int)((intProgress * 100 / intTotalItems) / 4);
                    if (intCurrPercent > intLastPercent)
                    {
                        intLastPercent = intCurrPercent;
                        m_objStorageReaderInstance.RaisePercentageEvent(intLastPercent);
                    }
                }

                if( p_objCurrentFile == null )
                {
                    p_objCurrentFile = m_DictAllPendingFiles[m_DictAllPendingFiles.Keys.ElementAt( m_DictAllPendingFiles.Keys.Count - 1 )];

                    boolResult = m_DictAllPendingFiles.Remove( p_objCurrentFile.FileID.FileNodeNumber );
                }

                if( p_objCurrentFile != null )
                {
                    if( IsParentAlreadyFoundIn( m_DictAllFolders, p_objCurrentFile ) == true )
                    {
                        AddFile( p_objCurrentFile );

                        if( eFileFoundEvent != null )
                        {
                            eFileFoundEvent(p_objCurrentFile);
                        }
                    }
                    else
                    {
                        if (!m_DictAllFolders.ContainsKey( p_objCurrentFile.FileID.ParentFolderID.FolderNodeNumber) )
                        {
                            // move the file to the orphan folder
                            p_objCurrentFile.FileID.ParentFolderID.FolderNodeNumber = -1;

                            // The path is built through the lost-files folder, giving "\L\Existing
                            // Partition(type)\Other Lost Files\name".
                            AddFile( p_objCurrentFile );

                            if( eFileFoundEvent != null )
                            {
                                eFileFoundEvent(p_objCurrentFile);
                            }
                        }
                        else
                        {
                            p_objCurrentFile = null;

                            continue;
                        }
                    }
                }

                p_objCurrentFile = null;
            }

            return boolResult;
        }

        #endregion

        #region [ IsParentAlreadyFoundIn ]

        /// <summary>
        /// True when the child's parent node number is a key in the given folder dictionary. A null
        /// or empty dictionary gives false.
        /// </summary>
        private Boolean IsParentAlreadyFoundIn( Dictionary<long, Dictionary<long, object>> p_DictAllFolders, object p_objChild )
        {
            Boolean boolResult = false;

            if( p_objChild is SysFolder )
            {
                SysFolder objSysFolder = p_objChild as SysFolder;

                if( p_DictAllFolders != null && p_DictAllFolders.Count > 0 &&
                    p_DictAllFolders.ContainsKey( objSysFolder.ParentFolderID ) == true )
                    boolResult = true;

            }
            else if( p_objChild is SysFile )
            {
                SysFile objSysFile = p_objChild as SysFile;

                if( p_DictAllFolders != null && p_DictAllFolders.Count > 0 &&
                    p_DictAllFolders.ContainsKey( objSysFile.FileID.ParentFolderID.FolderNodeNumber ) == true )
                    boolResult = true;
            }

            return boolResult;
        }

        #endregion

        #region [ IsParentPending ]

        /// <summary>
        /// True when the folder's parent number is itself waiting in the pending dictionary. A null
        /// or empty dictionary gives false.
        /// </summary>
        private Boolean IsParentPending( Dictionary<long, SysFolder> p_DictPendingFolders, SysFolder p_objChild )
        {
            Boolean boolResult = false;

            if( p_DictPendingFolders != null && p_DictPendingFolders.Count > 0 &&
                p_DictPendingFolders.ContainsKey( p_objChild.ParentFolderID ) == true )
                boolResult = true;

            return boolResult;
        }


        #endregion

        #region [ ReadMasterFileTable ]

        /// <summary>
        /// Reads the first 1024-byte MFT record at MFTStartOffset, parses it, and passes the entry
        /// to ReadBTree, which uses that entry's data runs to reach the rest of the table.
        /// Exceptions from ReadBTree are logged with their stack trace and do not change the
        /// result, which reflects only the read and parse of the first record.
        /// </summary>
        private Boolean ReadMasterFileTable( )
        {
            Boolean boolResult = false;

            Byte[] p_byteDataBuffer = null;

            boolResult = m_objSysStorageReaderInstance.Read( out p_byteDataBuffer, MFTStartOffset, 1024 );

            // Progress restarts at 0 for the MFT pass.
            m_objStorageReaderInstance.RaisePercentageEvent( 0 );
            
            if( boolResult == true )
            {
                Object objMftNode = null;

                // The first record is parsed from index 0 of its own buffer, with MFTStartOffset
                // as the record's disk offset.
                boolResult = GetMFTFile
                            (
                                MFTStartOffset,
                                0,
                                ref p_byteDataBuffer,
                                out objMftNode,
                                0
                            );

                try
                {
                    if( boolResult == true )
                    {
                        ReadBTree( objMftNode );
                    }
                }
                catch( Exception objException )
                {
                    ErrorLogger.Error( objException.StackTrace );
                    ErrorLogger.Error( objException );
                }
            }

            return boolResult;
        }


        #endregion

        #region [ ReadBTree ]

        /// <summary>
        /// Raises the MFT's own entry if it is shown. For a non-resident data attribute, it then
        /// reads each data run of that entry and parses the buffer in 1024-byte records through
        /// GetMFTFile and RaiseMftEntry. It returns true as soon as the bytes counted reach
        /// ActualSize; otherwise it returns the result of the last read or parse.
        /// </summary>
        private Boolean ReadBTree( Object p_objMftNode )
        {
            Boolean boolResult          = false;
            Byte[] p_byteDataBuffer     = null;

            SysFile objFileEntry = p_objMftNode as SysFile;

            if( IsMFTEntryShown( p_objMftNode ) == true )
            {
                RaiseFileFoundEvent( p_objMftNode as SysFile );
            }

            // ActualSize is the data size ReadData recorded for this entry. It bounds how many
            // records are parsed.
            Int64   longActualSize  = ( p_objMftNode as SysFile ).ActualSize;
            Int32   intBytesRead    = 1024;
            Int64   longBytesRead   = 0;

            // A resident data attribute carries no runs, so only the entry itself is reported.
            if (!objFileEntry.IsDataResident)
            {
                Int64 i64OffSet = 0;

                // VMReaderStream holds the sliced run list that ReadData stored for a non-resident
                // entry.
                List< DataRunAttribute > listDataRuns = objFileEntry.VMReaderStream as List<DataRunAttribute>;

                // The first record has already been parsed, so counting starts at 1024 and the
                // first buffer is entered at index 1024. intBytesRead is set back to 0 after each
                // run, so later buffers are parsed from their start.
                longBytesRead = 1024;
                intBytesRead  = 1024;

                Int64 physicalOffSet = intBytesRead;

                foreach( DataRunAttribute eachDataRun in listDataRuns )
                {
                    if( m_boolStopScanning == true )
                    {
                        break;
                    }

                    i64OffSet = eachDataRun.VCNOffset;

                    // DoDataRunSlices has already cut each run to at most DefaultChunckSizeToWrite
                    // bytes and trimmed the last one to the data size, so a run's ClusterLength is
                    // the byte count read here.
                    boolResult = m_objSysStorageReaderInstance.Read( out p_byteDataBuffer, i64OffSet, ( Int32 )eachDataRun.ClusterLength );

                    // A run starting at MFTStartOffset holds the record that has already been
                    // parsed, so the disk offset passed with the next record is moved 0x400 on.
                    // physicalOffSet then advances 1024 bytes per record.
                    if( i64OffSet == MFTStartOffset )
                        physicalOffSet = i64OffSet + 0x400;
                    else 
                        physicalOffSet = i64OffSet;

                    if( boolResult == true && p_byteDataBuffer != null && p_byteDataBuffer.Length > 0 )
                    {
                        while( intBytesRead < p_byteDataBuffer.Length )
                        {
                            if( m_boolStopScanning == true )
                            {
                                break;
                            }

                            // Parsing stops once ActualSize bytes have been counted, even in the
                            // middle of a buffer, and the method returns true at that point.
                            if( longBytesRead >= objFileEntry.ActualSize )
                                return true;


                            // Progress for this pass stays in the 0–50 range. With an ActualSize
                            // of 262144, after 131072 bytes the percentage is 50 and 25 is raised.
                            int intPercent = Convert.ToInt32( ( longBytesRead * 100 ) / objFileEntry.ActualSize );
                            if( ( intPercent > 0 ) && ( intPercent <= 100 ) )
                                m_objStorageReaderInstance.RaisePercentageEvent( intPercent / 2 );

                            boolResult = GetMFTFile(
                                                        physicalOffSet,
                                                        intBytesRead,
                                                        ref p_byteDataBuffer,
                                                        out p_objMftNode,
                                                        0
                                                    );

                            // An ArrayList result is raised element by element with the same
                            // status; any other object is raised as it is.
                            if( p_objMftNode is ArrayList )
                            {
                                foreach( Object objObjectInArrayList in p_objMftNode as ArrayList )
                                {
                                    if( m_boolStopScanning == true )
                                    {
                                        break;
                                    }

                                    RaiseMftEntry( boolResult, objObjectInArrayList );
                                }
                            }
                            else
                            {
                                RaiseMftEntry( boolResult, p_objMftNode );
                            }

                            // Buffer index, byte count and disk offset move together by one
                            // 1024-byte record.
                            intBytesRead   += 1024;
                            longBytesRead  += 1024;
                            physicalOffSet += 1024;
                        }

                        intBytesRead = 0;

                    }               
                }
            }

            return boolResult;

        }

        #endregion

        #region [ GetMFTFile ]

        /// <summary>
        /// Parses one 1024-byte MFT record starting at p_intStartIndex in the buffer into a SysFile
        /// or SysFolder. It checks the "FILE" tag, reads the header, then walks the attributes,
        /// passing standard information, file name and data to their readers. It returns false when
        /// the tag is not found, when none of those three attributes was seen, or when the entry
        /// ends with no name at all. Exceptions are logged.
        /// </summary>
        private Boolean GetMFTFile( Int64 p_longCurrentFileOffset, Int32 p_intStartIndex, ref Byte[] p_byteDataBuffer, out Object p_objMftNode, Int64 p_longBufferStartOffset )
        {
            Boolean boolResult      = false;
            Boolean boolIsStandardInformationFound  = false;
            Boolean boolIsFileNameFound             = false;   
            Boolean boolIsDataAttributeFound        = false;

            Int32 intLocalIndex             = p_intStartIndex;

            Int32 intMftIndex               = 0;
            Int32 intDataAttributeCounter   = 0;

            p_objMftNode = null;

            try
            {
                boolResult = IsFILE0IdentifierFound( p_intStartIndex, ref p_byteDataBuffer );

                if( boolResult == true )
                {
                    Int32 intAttributeStartIndex = 0;
                    Int16 intFlags = 0;
                    Boolean boolIsDirectory = false;

                    // ObtainAttributeStartOffset moves p_intStartIndex to the first attribute.
                    // Through intAttributeStartIndex it returns the 32-bit value at record offset
                    // 0x2C, which InitializeMFTObject uses as the node number; intMftIndex starts
                    // as the first attribute's offset inside the record. The Boolean from this
                    // call is replaced by InitializeMFTObject's result.
                    boolResult = ObtainAttributeStartOffset
                                (
                                    ref p_byteDataBuffer,
                                    ref p_intStartIndex,
                                    ref intLocalIndex,
                                    out intAttributeStartIndex,
                                    out intMftIndex,
                                    out intFlags
                                );

                    boolResult = InitializeMFTObject
                                    (
                                        ref p_objMftNode,
                                        intFlags,
                                        ref boolIsDirectory,
                                        intAttributeStartIndex
                                    );
                    
                    // The walk stays within 1024 bytes of the record start (intLocalIndex) and
                    // ends early on an unknown type or a zero length. For each attribute, intIndex
                    // keeps the attribute start while p_intStartIndex is moved past the type and
                    // length fields to byte 8, which the readers test for residency.
                    while( boolResult == true && p_intStartIndex <= ( intLocalIndex + 1024 ) && m_boolStopScanning == false )
                    {
                        Int32 intIndex              = p_intStartIndex;

                        // Attribute type and length are the first two 32-bit fields of each
                        // attribute header.
                        UInt32 uintAttributeIdentifier  = BitConverter.ToUInt32( p_byteDataBuffer, p_intStartIndex );

                        p_intStartIndex += 4;

                        UInt32 uintAttributeLength  = BitConverter.ToUInt32( p_byteDataBuffer, p_intStartIndex );

                        p_intStartIndex += 4;

                        // Standard Information
                        if( uintAttributeIdentifier == 0x10 )
                        {
                            boolIsStandardInformationFound = true;

                            boolResult = ReadStandardInformation( p_intStartIndex, ref p_byteDataBuffer, intIndex, ref p_objMftNode, boolIsDirectory );
                        }
                        // File Name
                        else if( uintAttributeIdentifier == 0x30 )
                        {
                            boolIsFileNameFound = true;

                            Int64 longUnknownMFTRecordNumber;

                            // A record can hold several file name attributes. Each one overwrites
                            // Name or ShortName, chosen by its namespace byte, and also the parent
                            // number, so the last one of each kind wins.
                            boolResult = ReadFileName( p_intStartIndex, ref p_byteDataBuffer, intIndex, ref p_objMftNode, boolIsDirectory, out longUnknownMFTRecordNumber );
                        }
                        // Data
                        else if( uintAttributeIdentifier == 0x80 )
                        {
                            intDataAttributeCounter++;

                            boolIsDataAttributeFound = true;

                            // intDataAttributeCounter numbers the data attributes in record order,
                            // starting at 1. ReadData only parses the one that matches
                            // ConfigurationSettings.ConsiderNTFSDataAttributeIndex.
                            boolResult = ReadData( p_longCurrentFileOffset, intMftIndex, p_intStartIndex, ref p_byteDataBuffer, intIndex, boolIsDirectory, ref p_objMftNode, intDataAttributeCounter );
                        }

                        else if( IsValidAttributeIdentifier( uintAttributeIdentifier ) == false )
                        {
                            break;
                        }

                        if( uintAttributeLength == 0 )
                            break;

                        // The next attribute starts at this attribute's start plus its length.
                        // intMftIndex moves by the same amount, so it stays the attribute's offset
                        // inside the record, which resident data needs.
                        p_intStartIndex = intIndex;
                        p_intStartIndex += ( Int32 )uintAttributeLength;

                        intMftIndex += ( Int32 )uintAttributeLength;
                    }

                    // An entry that has only a short name takes it as its Name; an entry with
                    // neither is rejected.
                    if( boolIsDirectory == true )
                    {
                        if( String.IsNullOrEmpty( ( p_objMftNode as SysFolder ).Name ) == true )
                            if( String.IsNullOrEmpty( ( p_objMftNode as SysFolder ).ShortName ) == true )
                                boolResult = false;
                            else
                                ( p_objMftNode as SysFolder ).Name = ( p_objMftNode as SysFolder ).ShortName;
                    }
                    else
                    {
                        if( String.IsNullOrEmpty( ( p_objMftNode as SysFile ).Name ) == true )
                            if( String.IsNullOrEmpty( ( p_objMftNode as SysFile ).ShortName ) == true )
                                boolResult = false;
                            else
                                ( p_objMftNode as SysFile ).Name = ( p_objMftNode as SysFile ).ShortName;
                    }
                }

                if( boolIsStandardInformationFound == false && boolIsFileNameFound == false && boolIsDataAttributeFound == false )
                {
                    boolResult = false;
                }
            }
            catch( Exception objException )
            {
                ErrorLogger.Error( objException );
            }

            return boolResult;
        }

        /// <summary>
        /// Forwards a parsed entry when parsing succeeded and IsMFTEntryShown allows it. Files go
        /// to RaiseFileFoundEvent, and folders go to RaiseFolderFoundEvent unless the folder is
        /// named "." in any letter case.
        /// </summary>
        private void RaiseMftEntry( Boolean p_boolStatus, Object p_objMftNode )
        {
            if( p_boolStatus == true )
            {
                if( p_boolStatus == true && p_objMftNode is SysFolder )
                {
                    if(( p_objMftNode as SysFolder ).Name.Equals("$Recycle") == true )
                        p_boolStatus = true;
                }
                    
                // The status is replaced by IsMFTEntryShown here, so a successfully parsed entry
                // is forwarded only if it is shown.
                p_boolStatus = IsMFTEntryShown( p_objMftNode );

            }

            if( p_boolStatus == true && p_objMftNode is SysFile )
                RaiseFileFoundEvent( p_objMftNode as SysFile );
            else if( p_boolStatus == true && p_objMftNode is SysFolder )
            {
                if( String.Compare( ( p_objMftNode as SysFolder ).Name, ".", true ) != 0 )
                    RaiseFolderFoundEvent( p_objMftNode as SysFolder );
            }
        }

        /// <summary>
        /// Checks for the four ASCII bytes F, I, L, E at p_intStartIndex. A null buffer or one
        /// shorter than four bytes gives false.
        /// </summary>
        private Boolean IsFILE0IdentifierFound( Int32 p_intStartIndex, ref Byte[] p_byteBuffer )
        {
            Boolean boolResult = false;

            if( p_byteBuffer != null && p_byteBuffer.Length >= 4 )
            {
                if( p_byteBuffer[p_intStartIndex ]== 'F' && p_byteBuffer[p_intStartIndex + 1] == 'I' && p_byteBuffer[p_intStartIndex + 2] == 'L' && p_byteBuffer[p_intStartIndex + 3] == 'E' )
                    boolResult = true;
            }

            return boolResult;
        }

        /// <summary>
        /// Reads the record header at p_intBufferOffset: the 16-bit offset at +0x04, the 32-bit
        /// number at +0x2C, the first-attribute offset at +0x14 and the flags at +0x16. It leaves
        /// p_intStartIndex on the first attribute and p_intCurrentMftIndex at that attribute's
        /// offset inside the record. Exceptions are logged.
        /// </summary>
        private Boolean ObtainAttributeStartOffset( ref Byte[]  p_byteDataBuffer,
                                                    ref Int32   p_intStartIndex,
                                                    ref Int32   p_intBufferOffset,
                                                    out Int32   p_int32MftRecordNumber,
                                                    out Int32   p_intCurrentMftIndex,
                                                    out Int16   p_int16Flags
                                                  )
        {
            Boolean boolResult = false;

            p_int32MftRecordNumber  = 0;
            p_intCurrentMftIndex    = 0;
            p_int16Flags            = 0;

            try
            {
                UInt16 int16AttributeOffset = BitConverter.ToUInt16( p_byteDataBuffer, p_intBufferOffset + 0x04 );

                // Bytes 510 and 511 of the record are overwritten with the two bytes that follow
                // the first entry of the NTFS update sequence array, which restores the last two
                // bytes of the first 512-byte sector. With the array at 0x30, the bytes at +0x32
                // and +0x33 go to +510 and +511.
                p_byteDataBuffer[p_intBufferOffset + 510] = p_byteDataBuffer[p_intBufferOffset + ( int16AttributeOffset + 2 )];
                p_byteDataBuffer[p_intBufferOffset + 511] = p_byteDataBuffer[p_intBufferOffset + ( int16AttributeOffset + 3 )];

                // This 32-bit value becomes the entry's node number in InitializeMFTObject.
                p_int32MftRecordNumber = BitConverter.ToInt32( p_byteDataBuffer, p_intBufferOffset + 0x2C );

                p_intStartIndex += 20; //0x14;

                UInt16 uint32AttributeOffset = BitConverter.ToUInt16( p_byteDataBuffer, p_intStartIndex );

                p_intStartIndex += 2;

                p_int16Flags = BitConverter.ToInt16( p_byteDataBuffer, p_intStartIndex );

                // p_intStartIndex now points at the first attribute. A first-attribute offset of
                // 0x38 in a record at buffer index 1024 gives 1080.
                p_intStartIndex = p_intBufferOffset + ( Int32 )uint32AttributeOffset;

                p_intCurrentMftIndex += ( Int32 )uint32AttributeOffset;

            }
            catch( Exception objException )
            {
                ErrorLogger.Error( objException );
            }

            return boolResult;
        }

        /// <summary>
        /// Creates the entry object from the record flags. Bit 0x02 makes it a SysFolder and its
        /// absence a SysFile; bit 0x01 clear marks it Deleted, so flags of 3 give an active folder
        /// and 0 a deleted file. The parent node number starts at -1 and is only replaced when a
        /// file name attribute is read, so an entry without one is placed under the lost-files
        /// folder.
        /// </summary>
        private Boolean InitializeMFTObject( ref Object p_objMftNode, Int16 p_shortRecordFlag, ref Boolean p_boolIsDirectory, Int32 p_intMftRecordNumber )
        {
            // set default value to true.
            Boolean boolResult  = true;

            Boolean boolIsActiveFile = ( p_shortRecordFlag & 1 ) == 1 ? true : false;

            if( ( 2 == ( p_shortRecordFlag & 2 ) ) == true )
            {
                p_boolIsDirectory = true;

                p_objMftNode = new SysFolder();

                ( p_objMftNode as SysFolder ).FolderID = new FolderID(ReaderID, m_objCurrentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), p_intMftRecordNumber.ToString());
                ( p_objMftNode as SysFolder ).FolderID.FolderNodeNumber = p_intMftRecordNumber;
                ( p_objMftNode as SysFolder ).ParentFolderID            = -1;
                ( p_objMftNode as SysFolder ).Deleted                   = boolIsActiveFile ? false : true;
            }
            else
            {
                p_boolIsDirectory = false;

                p_objMftNode = new SysFile();

                ( p_objMftNode as SysFile ).FileID                                  = new FileID();
                ( p_objMftNode as SysFile ).FileID.ParentFolderID                   = new FolderID(ReaderID, m_objCurrentPartitionInfo.PartitionID.PartitionIdOrOffset.ToString(), p_intMftRecordNumber.ToString());
                ( p_objMftNode as SysFile ).FileID.FileNodeNumber                   = p_intMftRecordNumber;
                ( p_objMftNode as SysFile ).FileID.ParentFolderID.FolderNodeNumber  = -1;
                ( p_objMftNode as SysFile ).Deleted                                 = boolIsActiveFile ? false : true;

            }

            return boolResult;

        }

        /// <summary>
        /// Accepts the 16 attribute type codes listed. Any other value, such as the 0xFFFFFFFF
        /// found after the last attribute, ends GetMFTFile's walk.
        /// </summary>
        private Boolean IsValidAttributeIdentifier( UInt32 p_uintAttributeIdentifier )
        {
            Boolean boolResult = false;

            if( p_uintAttributeIdentifier == 0x20
                || p_uintAttributeIdentifier == 0x80
                || p_uintAttributeIdentifier == 0xE0
                || p_uintAttributeIdentifier == 0xB0
                || p_uintAttributeIdentifier == 0x30
                || p_uintAttributeIdentifier == 0x50
                || p_uintAttributeIdentifier == 0xA0
                || p_uintAttributeIdentifier == 0xD0
                || p_uintAttributeIdentifier == 0x70
                || p_uintAttributeIdentifier == 0x40
                || p_uintAttributeIdentifier == 0x60
                || p_uintAttributeIdentifier == 0x90
                || p_uintAttributeIdentifier == 0xC0
                || p_uintAttributeIdentifier == 0xF0
                || p_uintAttributeIdentifier == 0x100 
                || p_uintAttributeIdentifier == 0x10
              )
                boolResult = true;

            return boolResult;

        }

        /// <summary>
        /// For a resident attribute (byte 8 is 0), reads from a fixed 0x18 past the attribute start
        /// the creation time, the modification time, an 8-byte field that is skipped, the last
        /// access time and the 32-bit flags, and stores them on the file or folder.
        /// DateTime.FromFileTime converts the times to local time; a value it rejects throws, is
        /// logged, and leaves the node unchanged with a result of false.
        /// </summary>
        private Boolean ReadStandardInformation( Int32 p_intStartIndex, ref Byte[] p_byteDataBuffer, Int32 p_intAttributeStartIndex, ref Object p_objMftNode, Boolean p_boolIsDirectory )
        {
            Boolean boolResult = false;

            Int32 flags = 0x80;

            if( p_byteDataBuffer[p_intStartIndex] == 0x00 )
            {
                try
                {

                    // The value is read from 0x18 past the attribute start, without consulting the
                    // value offset stored in the header.
                    p_intStartIndex = p_intAttributeStartIndex + 0x18;

                    Int64 longCreatedDate           = BitConverter.ToInt64( p_byteDataBuffer, p_intStartIndex );
                    p_intStartIndex += 8;

                    Int64 longModifiedDate          = BitConverter.ToInt64( p_byteDataBuffer, p_intStartIndex );
                    p_intStartIndex += 8;

                    p_intStartIndex += 8;

                    Int64 longLastAccessDate        = BitConverter.ToInt64( p_byteDataBuffer, p_intStartIndex );
                    p_intStartIndex += 8;

                    flags                           = BitConverter.ToInt32( p_byteDataBuffer, p_intStartIndex );

                    DateTime dtCreatedDate          = DateTime.FromFileTime(longCreatedDate);
                    DateTime dtModifiedDate         = DateTime.FromFileTime(longModifiedDate);
                    DateTime dtLastAccessDate       = DateTime.FromFileTime(longLastAccessDate);

                    if( p_boolIsDirectory == false )
                    {
                        ( p_objMftNode as SysFile ).Created      = dtCreatedDate;
                        ( p_objMftNode as SysFile ).LastAccess   = dtLastAccessDate;
                        ( p_objMftNode as SysFile ).Modified     = dtModifiedDate;

                        ( p_objMftNode as SysFile ).Attributes = flags;
                    }
                    else
                    {
                        ( p_objMftNode as SysFolder ).Created    = dtCreatedDate;
                        ( p_objMftNode as SysFolder ).LastAccess = dtLastAccessDate;
                        ( p_objMftNode as SysFolder ).Modified   = dtModifiedDate;

                        ( p_objMftNode as SysFolder ).Attributes = flags;
                    }

                    boolResult = true;

                }
                catch( Exception objException )
                {
                    ErrorLogger.Error( objException );
                }
            }

            return boolResult;
        }

        /// <summary>
        /// For a resident attribute, reads the value offset at +0x14 and takes the first four bytes
        /// of the value as the parent record number. Relative to the value start, it then reads the
        /// 32-bit flags at 0x38, the name length in characters at 0x40, the namespace byte at 0x41
        /// and the UTF-16 name from 0x42. With a value offset of 0x18 and a length of 8, the 16
        /// bytes from attribute +0x5A decode to an eight-character name.
        /// </summary>
        private Boolean ReadFileName( Int32 p_intStartIndex, ref Byte[] p_byteDataBuffer, Int32 p_intAttributeStartIndex, ref Object p_objMftNode, Boolean p_boolIsDirectory, out Int64 p_longParentMftRecordNumber )
        {
            Boolean boolResult = false;

            p_longParentMftRecordNumber = -1;

            Boolean boolIsShortName     = false;

            if( p_byteDataBuffer[p_intStartIndex] == 0x00 )
            {
                try
                {
                    // +0x14 holds the 16-bit value offset. Adding 4 moves to +0x18, where the
                    // parent number is read.
                    p_intStartIndex                 = p_intAttributeStartIndex + 0x14;

                    UInt16 uint32AttributeOffset    = BitConverter.ToUInt16( p_byteDataBuffer, p_intStartIndex );
                    p_intStartIndex                 += 4;

                    // Four bytes are read into a long, giving the parent record number that the
                    // folder lookups and pending logic key on.
                    p_longParentMftRecordNumber     = BitConverter.ToUInt32( p_byteDataBuffer, p_intStartIndex ); // Reading 4 Bytes

                    p_intStartIndex                 = p_intAttributeStartIndex + uint32AttributeOffset;

                    p_intStartIndex                 += 0x38;

                    UInt32 uint32Attributes         = BitConverter.ToUInt32( p_byteDataBuffer, p_intStartIndex );

                    // Directory flag
                    Boolean boolIsDirectory         =  ( uint32Attributes & 0x10000000u ) == 0x10000000u ? true : false;
                    if( boolIsDirectory != p_boolIsDirectory )
                        boolResult = false;

                    p_intStartIndex                 = p_intAttributeStartIndex + uint32AttributeOffset;

                    p_intStartIndex                 += 0x40;

                    Int32 intNameLength             = p_byteDataBuffer[p_intStartIndex];
                    p_intStartIndex                 += 2;

                    // A namespace byte of 2 sends the name to ShortName; any other value sends it
                    // to Name.
                    if( p_byteDataBuffer[p_intAttributeStartIndex + uint32AttributeOffset + 0x41] == 0x02 )
                        boolIsShortName             = true;
                    else
                        boolIsShortName             = false;

                    String strFileName = System.Text.UnicodeEncoding.Unicode.GetString( p_byteDataBuffer, p_intStartIndex, intNameLength * 2 );
                    if( String.IsNullOrEmpty( strFileName ) )
                    {
                        // An empty name gets a numbered placeholder, so every name read by this
                        // method is non-empty.
                        strFileName = "NoName" + ( ++m_longNamelessFileIterator ).ToString();
                    }

                    if( p_boolIsDirectory )
                    {
                        ( p_objMftNode as SysFolder ).ParentFolderID = p_longParentMftRecordNumber;

                        if( boolIsShortName == true )
                            ( p_objMftNode as SysFolder ).ShortName = strFileName;
                        else
                            ( p_objMftNode as SysFolder ).Name = strFileName;
                    }
                    else if( !p_boolIsDirectory )
                    {
                        ( p_objMftNode as SysFile ).FileID.ParentFolderID.FolderNodeNumber = p_longParentMftRecordNumber;

                        if( boolIsShortName == true )
                            ( p_objMftNode as SysFile ).ShortName = strFileName;
                        else
                            ( p_objMftNode as SysFile ).Name = strFileName;

                    }

                    boolResult = true;
                }
                catch( Exception objException )
                {
                    ErrorLogger.Error( objException );
                }
            }

            return boolResult;
        }

        /// <summary>
        /// Fills size and location data from a file's data attribute. Only the data attribute whose
        /// position matches ConfigurationSettings.ConsiderNTFSDataAttributeIndex is used; the
        /// others return true without changes, and folders are left unchanged. A non-resident
        /// attribute records allocated and actual size and stores the decoded, sliced data runs in
        /// VMReaderStream. A resident one records the value length as ActualSize and 1024 as
        /// SizeOnDisk, and stores the record's disk offset and the value's position inside it.
        /// </summary>
        private Boolean ReadData( Int64 p_longCurrentMftRecordOffset, Int32 p_intCurrentMftIndex, Int32 p_intStartIndex, ref Byte[] p_byteDataBuffer, Int32 f_intAttributeStartIndex, Boolean f_boolIsDirectory, ref Object p_objectMftNode, Int32 p_intDataAttributeCounter )
        {
            Boolean boolResult = true;

            Boolean boolIsDataResident = false;

            // Byte 8 of the attribute is 0 for resident data; any other value is treated as
            // non-resident.
            if( p_byteDataBuffer[p_intStartIndex] == 0x00 )
            {
                boolIsDataResident = true;
            }
            else
            {
                boolIsDataResident = false;
            }

            Int16 int16ResidentFlag = BitConverter.ToInt16( p_byteDataBuffer, f_intAttributeStartIndex + 14 );

            // With the setting at 1, only the first data attribute in the record is parsed.
            if( p_intDataAttributeCounter != ConfigurationSettings.ConsiderNTFSDataAttributeIndex )
                return true;

            if( boolIsDataResident == false && f_boolIsDirectory == false )
            {
                p_intStartIndex = f_intAttributeStartIndex + 0x28;

                // Non-resident header fields: allocated size at +0x28, actual size at +0x30 and
                // run list offset at +0x20.
                Int64 uint64AllocatedSize = BitConverter.ToInt64( p_byteDataBuffer, p_intStartIndex );
                p_intStartIndex += 8;
                        
                Int64 int64ActualSize = BitConverter.ToInt64( p_byteDataBuffer, p_intStartIndex );
                p_intStartIndex += 8;

                p_intStartIndex = f_intAttributeStartIndex + 0x04;


                // The 16-bit value at +0x04, the low half of the attribute length, is used as the
                // end of the run list relative to the attribute start.
                Int32 int32MappingOffset = BitConverter.ToInt16( p_byteDataBuffer, p_intStartIndex );

                p_intStartIndex = f_intAttributeStartIndex + 0x20;
                    
                Int16 int16DataRunOffset = BitConverter.ToInt16( p_byteDataBuffer, p_intStartIndex );

                // The run list start is relative to the attribute start: a run offset of 0x40 in
                // an attribute at 0x98 puts it at 0xD8.
                Int32 int32DataRunStartOffset = f_intAttributeStartIndex + int16DataRunOffset;
                    
                List< DataRunAttribute > listDataRuns = null;

                // Runs are only stored when decoding returns true with a non-empty list; otherwise
                // VMReaderStream is left as it was.
                if( ReadDataRun
                    (
                        p_byteDataBuffer,
                        f_intAttributeStartIndex + int32MappingOffset,
                        int32DataRunStartOffset,
                        out listDataRuns
                    ) == true )
                {
                    if( listDataRuns != null && listDataRuns.Count > 0 )
                    {
                        if( f_boolIsDirectory == false )
                        {
                            // Slicing uses the actual size, so runs extending past the end of the
                            // data are trimmed before they are stored.
                            DoDataRunSlices( int64ActualSize, ref listDataRuns );

                            ( p_objectMftNode as SysFile ).VMReaderStream = listDataRuns;
                        }
                    }
                }
                ( p_objectMftNode as SysFile ).IsDataResident = boolIsDataResident;
                ( p_objectMftNode as SysFile ).ActualSize = int64ActualSize;
                ( p_objectMftNode as SysFile ).SizeOnDisk = uint64AllocatedSize;
            }
            else
            {
                // For resident data, VMReaderStream holds an int: the attribute's offset inside
                // the record plus 0x18, where the value is taken to start. With the data attribute
                // at 0x98 this gives 0xB0, and ReaderStream holds the record's disk offset.
                if( f_boolIsDirectory == false )
                {
                    ( p_objectMftNode as SysFile ).IsDataResident = boolIsDataResident;
                    ( p_objectMftNode as SysFile ).ActualSize = BitConverter.ToUInt32( p_byteDataBuffer, f_intAttributeStartIndex + 0x10 );

                    ( p_objectMftNode as SysFile ).SizeOnDisk = 1024;

                    ( p_objectMftNode as SysFile ).ReaderStream = p_longCurrentMftRecordOffset;

                    ( p_objectMftNode as SysFile ).VMReaderStream = p_intCurrentMftIndex + 0x18;
                }
            }

            return boolResult;

        }

        /// <summary>
        /// Decodes an NTFS run list byte by byte. The low nibble of each header byte gives how many
        /// bytes hold the run length in clusters, and the high nibble how many hold the starting
        /// cluster, stored signed and relative to the previous run. Both values are converted to
        /// bytes, and starts are made absolute by adding the partition offset. A zero header or
        /// reaching p_intAttributeLength ends the list. Runs with no start bytes are skipped, and
        /// the method returns true only when at least one run was kept.
        /// </summary>
        private Boolean ReadDataRun( Byte[] p_byteDataBuffer, Int32 p_intAttributeLength, Int32 p_intDataRunStartOffsetInMftRecord, out List< DataRunAttribute > f_listDataRuns )
        {
            Boolean boolResult = false;

            f_listDataRuns = null;

            try
            {
                while( p_intDataRunStartOffsetInMftRecord < p_intAttributeLength )
                {
                    if( m_boolStopScanning == true )
                    {
                        break;
                    }

                    DataRunAttribute objCurrentDataRun = new DataRunAttribute();

                    // Each run opens with one header byte, and the index moves past it before the
                    // fields are read.
                    Byte byteHeaderByte = p_byteDataBuffer[p_intDataRunStartOffsetInMftRecord];

                    p_intDataRunStartOffsetInMftRecord++;

                    if( byteHeaderByte == 0x00 )
                    {
                        break;
                    }

                    Byte lowerNibble    = ( Byte )( byteHeaderByte & 0x0F );
                    Byte upperNibble    = ( Byte )( ( byteHeaderByte & 0xF0 ) >> 4 );

                    // handling data - length
                    if( lowerNibble > 0 )
                    {
                        Byte[] clusterLength = new Byte[8];

                        try
                        {
                            // Bytes are copied into a zeroed 8-byte array so BitConverter reads
                            // them as a little-endian Int64. Header 0x21 followed by 0x18 gives 24
                            // clusters, which is 98304 bytes with 4096-byte clusters.
                            Array.Copy( p_byteDataBuffer, p_intDataRunStartOffsetInMftRecord, clusterLength, 0, lowerNibble );

                            objCurrentDataRun.LogicalClusterLength  = BitConverter.ToInt64( clusterLength, 0 );
                            objCurrentDataRun.ClusterLength         = objCurrentDataRun.LogicalClusterLength * m_objCurrentPartitionInfo.BytesPerCluster;
                        }
                        catch( Exception objException )
                        {
                            ErrorLogger.Error( objException );
                        }

                    }

                    // The index moves past the length bytes, by zero when the length field is zero
                    // bytes wide.
                    p_intDataRunStartOffsetInMftRecord += lowerNibble;

                    // handling VCNOffset
                    if( upperNibble > 0 )
                    {
                        Byte[] VCNOffset = new Byte[8];

                        try
                        {
                            Array.Copy( p_byteDataBuffer, p_intDataRunStartOffsetInMftRecord, VCNOffset, 0, upperNibble );

                            objCurrentDataRun.LogicalVCNOffsetInCluster = BitConverter.ToInt64( VCNOffset, 0 );
                            // Continuing the example, start bytes 0x34 0x56 give cluster 0x5634
                            // (22068), so VCNOffset is 22068 × 4096 plus the partition offset.
                            objCurrentDataRun.VCNOffset = objCurrentDataRun.LogicalVCNOffsetInCluster * m_objCurrentPartitionInfo.BytesPerCluster + m_objCurrentPartitionInfo.Offset;
                        }
                        catch( Exception objException )
                        {
                            ErrorLogger.Error( objException );
                        }

                        // The last start byte carries the sign. Above 0x7F the value is negative,
                        // and DoTwosComplement turns it into its magnitude, so a one-byte 0xF0
                        // becomes 16 and is recorded with eMinus.
                        if( p_byteDataBuffer[p_intDataRunStartOffsetInMftRecord + upperNibble -1] > 0x7F )
                        {

                            objCurrentDataRun.OffsetRealtiveToPreviousOperation = DataRunAttribute.Operation.eMinus;
                            objCurrentDataRun.LogicalVCNOffsetInCluster         = DoTwosComplement( objCurrentDataRun.LogicalVCNOffsetInCluster );
                            objCurrentDataRun.VCNOffset                         = objCurrentDataRun.LogicalVCNOffsetInCluster * m_objCurrentPartitionInfo.BytesPerCluster + m_objCurrentPartitionInfo.Offset;

                        }
                        else
                        {

                            objCurrentDataRun.OffsetRealtiveToPreviousOperation = DataRunAttribute.Operation.ePlus;
                        }

                        // Every run after the first is relative to the previous one: ePlus adds
                        // the previous run's cluster, eMinus subtracts the magnitude, and
                        // VCNOffset is recomputed from the result. After 0x5634, a start of 0xF0
                        // gives 0x5634 − 16 = 0x5624. A negative offset throws; the outer catch
                        // logs it, and the method returns false.
                        if( f_listDataRuns != null && f_listDataRuns.Count > 0 )
                        {

                            if( objCurrentDataRun.OffsetRealtiveToPreviousOperation == DataRunAttribute.Operation.ePlus )
                            {
                                objCurrentDataRun.VCNOffset += f_listDataRuns[f_listDataRuns.Count - 1].VCNOffset;
                                objCurrentDataRun.LogicalVCNOffsetInCluster += f_listDataRuns[f_listDataRuns.Count - 1].LogicalVCNOffsetInCluster;
                                objCurrentDataRun.VCNOffset = objCurrentDataRun.LogicalVCNOffsetInCluster * m_objCurrentPartitionInfo.BytesPerCluster + m_objCurrentPartitionInfo.Offset;
                            }
                            else if( objCurrentDataRun.OffsetRealtiveToPreviousOperation == DataRunAttribute.Operation.eMinus )
                            {
                                objCurrentDataRun.VCNOffset = f_listDataRuns[f_listDataRuns.Count - 1].VCNOffset - objCurrentDataRun.VCNOffset;
                                objCurrentDataRun.LogicalVCNOffsetInCluster = f_listDataRuns[f_listDataRuns.Count - 1].LogicalVCNOffsetInCluster - objCurrentDataRun.LogicalVCNOffsetInCluster;
                                objCurrentDataRun.VCNOffset = objCurrentDataRun.LogicalVCNOffsetInCluster * m_objCurrentPartitionInfo.BytesPerCluster + m_objCurrentPartitionInfo.Offset;

                                if( objCurrentDataRun.VCNOffset < 0 )
                                {
                                    throw new NotImplementedException( "Unknown Sceneriofound -> Data Run has a negative offset" );
                                }
                            }
                        }
                    }

                    // The index moves past the start bytes whether or not the run is kept.
                    p_intDataRunStartOffsetInMftRecord += upperNibble;

                    if( f_listDataRuns == null )
                        f_listDataRuns = new List< DataRunAttribute >();

                    if( upperNibble > 0 )
                    {
                        // Each kept run is also appended to its own DataRuns list by the other
                        // ReadDataRun overload.
                        ReadDataRun( ref objCurrentDataRun );

                        f_listDataRuns.Add( objCurrentDataRun );
                    }
                }

                if( f_listDataRuns != null && f_listDataRuns.Count > 0 )
                    boolResult = true;
            }
            catch( Exception objException )
            {
                ErrorLogger.Error( objException );

            }

            return boolResult;
        }

        /// <summary>
        /// Appends the run to its own DataRuns list, creating the list first if needed. Always
        /// returns true.
        /// </summary>
        private Boolean ReadDataRun( ref DataRunAttribute p_objCurrentDataRun )
        {
            Boolean boolResult = false;

            if( p_objCurrentDataRun.DataRuns == null )
                p_objCurrentDataRun.DataRuns = new List< DataRunAttribute >();

            p_objCurrentDataRun.DataRuns.Add( p_objCurrentDataRun );


            boolResult = true;

            return boolResult;

        }

        /// <summary>
        /// Trims the runs so their total equals the file's actual size, then rewrites the list so
        /// that no run is longer than ConfigurationSettings.DefaultChunckSizeToWrite bytes. Runs
        /// within the limit are reused as they are; a longer run is replaced by consecutive chunks
        /// of the limit, with the last chunk shortened. The new list replaces p_listDataRuns
        /// through the ref parameter.
        /// </summary>
        private Boolean DoDataRunSlices( Int64 p_longActualSize, ref List< DataRunAttribute > p_listDataRuns )
        {
            Boolean boolResult = false;

            List< DataRunAttribute > listDataRunsForRec = null;

            if( p_listDataRuns == null )
                return boolResult;

            Int64 DataClusterSizeTillDataRuns = 0;

            // A single run is trimmed, never lengthened: 8192 bytes with an actual size of 5000
            // becomes 5000.
            if( p_listDataRuns.Count == 1 )
            {
                if( p_longActualSize < p_listDataRuns[p_listDataRuns.Count - 1].ClusterLength )
                    p_listDataRuns[p_listDataRuns.Count - 1].ClusterLength = p_longActualSize;
            }
            else
            {
                foreach( DataRunAttribute eachObject in p_listDataRuns )
                {
                    if( m_boolStopScanning == true )
                    {
                        break;
                    }

                    DataClusterSizeTillDataRuns += eachObject.ClusterLength;
                }

                // With runs of 8192 and 8192 bytes and an actual size of 10000, the total of 16384
                // is larger, so the last run becomes 10000 − (16384 − 8192) = 1808.
                if( p_longActualSize < DataClusterSizeTillDataRuns )
                {
                    p_listDataRuns[p_listDataRuns.Count - 1].ClusterLength = p_longActualSize - ( DataClusterSizeTillDataRuns - p_listDataRuns[p_listDataRuns.Count - 1].ClusterLength );
                }
            }

            foreach( DataRunAttribute eachObject in p_listDataRuns )
            {
                if( m_boolStopScanning == true )
                {
                    break;
                }

                Int64 longVCNOffset = eachObject.VCNOffset;

                // With a limit of 1048576 bytes, a run of 2621440 bytes yields chunks at +0,
                // +1048576 and +2097152. The loop total reaches 3145728, so the last chunk is cut
                // to 2621440 − (3145728 − 1048576) = 524288.
                if( eachObject.ClusterLength > ConfigurationSettings.DefaultChunckSizeToWrite )
                {
                    Int64 i64TotalLengthInThisRun = 0;

                    while( i64TotalLengthInThisRun < eachObject.ClusterLength )
                    {
                        if( m_boolStopScanning == true )
                        {
                            break;
                        }

                        // Each chunk starts where the previous one ended, one limit's worth of
                        // bytes further on.
                        i64TotalLengthInThisRun += ConfigurationSettings.DefaultChunckSizeToWrite;

                        DataRunAttribute objCurrentDataRun      = new DataRunAttribute();

                        objCurrentDataRun.VCNOffset             = longVCNOffset;
                        objCurrentDataRun.ClusterLength         = ConfigurationSettings.DefaultChunckSizeToWrite;

                        if( listDataRunsForRec == null )
                            listDataRunsForRec = new List< DataRunAttribute >();

                        listDataRunsForRec.Add( objCurrentDataRun );

                        longVCNOffset += ConfigurationSettings.DefaultChunckSizeToWrite;
                    }

                    if( i64TotalLengthInThisRun > eachObject.ClusterLength )
                    {
                        if( listDataRunsForRec != null && listDataRunsForRec.Count > 0 )
                        {
                            listDataRunsForRec[listDataRunsForRec.Count - 1].ClusterLength = eachObject.ClusterLength - ( i64TotalLengthInThisRun - ConfigurationSettings.DefaultChunckSizeToWrite );
                        }
                    }

                }
                else
                {

                    if( listDataRunsForRec == null )
                        listDataRunsForRec = new List<DataRunAttribute>();

                    listDataRunsForRec.Add( eachObject );

                }
            }

            // If the stop flag ends the loop before any run has been handled, the list handed back
            // is null.
            p_listDataRuns = listDataRunsForRec;


            return boolResult;
        }

        /// <summary>
        /// Returns the magnitude of a negative value that was decoded from fewer than eight bytes.
        /// It counts zero nibbles from the top byte downward until a byte whose high nibble is set,
        /// negates the whole 64-bit number, then clears that many nibbles from the top. For 0xF0
        /// the seven high bytes give 14 zero nibbles; −240 is 0xFFFFFFFFFFFFFF10, and clearing 14
        /// nibbles leaves 0x10, so 16 is returned.
        /// </summary>
        public Int64 DoTwosComplement( Int64 p_longOffset )
        {
            Byte[] offsetBytes = null;

            offsetBytes = BitConverter.GetBytes( p_longOffset );

            int index = offsetBytes.Length - 1;

            int zeroNibbleCount = 0;

            while( index >= 0 )
            {
                if( m_boolStopScanning == true )
                {
                    break;
                }

                if( ( offsetBytes[index] & 0xF0 ) == 0 )
                {
                    zeroNibbleCount++;

                    if( ( offsetBytes[index] & 0xF ) == 0 )
                        zeroNibbleCount++;
                }
                else
                {
                    break;
                }

                index--;
            }

            // Two's-complement negation of the full 64-bit value, which fills the high bytes with
            // 0xF nibbles.
            Int64 longNewOffset = ~p_longOffset + 1;
            offsetBytes         = BitConverter.GetBytes( longNewOffset ); // as reassigned

            index = offsetBytes.Length - 1;

            // Clears nibbles from the top byte downward. An even count clears the high nibble of
            // the current byte; an odd count clears its low nibble and steps to the next lower
            // byte.
            for( int loopCounter = 0; loopCounter < zeroNibbleCount; loopCounter++ )
            {
                if( m_boolStopScanning == true )
                {
                    break;
                }

                if( loopCounter == 0 || loopCounter % 2 == 0 )
                {
                    offsetBytes[index] = ( byte )(offsetBytes[index] & 0x0F);
                }
                else
                {
                    offsetBytes[index] = ( byte )(offsetBytes[index] & 0xF0);
                    index--;
                }
            }

            longNewOffset   = BitConverter.ToInt64( offsetBytes, 0 );

            return longNewOffset;

        }

        #endregion

        #region [ IsMFTEntryShown ]

        /// <summary>
        /// Entries whose Attributes have bit 0x04 set are withheld from the events, and so are
        /// objects that are neither a SysFile nor a SysFolder.
        /// </summary>
        private Boolean IsMFTEntryShown( Object p_objMftNode )
        {
            Boolean boolResult      = false;

            if( p_objMftNode is SysFile )
            {
                if( ( ( p_objMftNode as SysFile ).Attributes & 0x04 ) == 0x04 )
                    boolResult = false;
                else
                    boolResult = true;
            }
            else if( p_objMftNode is SysFolder )
            {
                if( ( ( p_objMftNode as SysFolder ).Attributes & 0x04 ) == 0x04 )
                    boolResult = false;
                else
                    boolResult = true;

            }

            return boolResult;
        }

        #endregion

        //It has to be Implemented By CDT FileSystemReader
        #region [ IFilesSystemReader Implement Methods]

        public bool DeSerialize(string p_filePath)
        {
            // This method throws NotImplementedException, as do the interface methods below down
            // to Serialize. Scan results reach callers through the events and the partition info
            // filled in place.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Get All files from Reader
        /// </summary>
        public void GetAllFiles()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Get Files Folders
        /// </summary>
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Load Partition Information
        /// </summary>
        public PartitionInfo GetPartitionInfo(byte[] p_btBootSector, long p_lngRelativeOffset)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Get All Files Present in Root Folder
        /// </summary>
        public List<SysFile> GetRootDirectoryFiles()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Read File's Buffer
        /// </summary>
        public int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Read File Node
        /// </summary>
        public SysFile[] ReadFileNodes(FileID[] p_objFileIDs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Save a File to Disk
        /// </summary>
        public bool SaveFile(object p_objParam)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to Save Current Read Object
        /// </summary>
        public bool Serialize(string p_filePath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only sets the flag; the loops notice it at their next check and break. Nothing in this
        /// class sets it back to false, so later scans on this object stop at their first check as
        /// well.
        /// </summary>
        public void StopScan()
        {
            m_boolStopScanning = true;
        }

        #endregion

        #endregion // End of Public Method(s)

        #region [ Private Method(s) ]

        #region [ Reset ]

        /// <summary>
        /// Empties the accepted-folder dictionary so a scan starts with no folders; NormalScan
        /// raises the roots again right afterwards.
        /// </summary>
        private void Reset()
        {
            if( m_DictAllFolders != null && m_DictAllFolders.Count > 0 )
                m_DictAllFolders.Clear( );
        }

        #endregion

        #region [ GetPartitionInformation_FAT32 ]

        /// <summary>
        /// Same steps as the FAT32 branch of GetPartitionInformation_FAT, without the family
        /// dispatch. The argument is stored in m_objCurrentPartitionInfo whether or not parsing
        /// succeeded.
        /// </summary>
        private Boolean GetPartitionInformation_FAT32(ref PartitionInfo p_objCurrentPartitionInfo)
        {

            Boolean boolResult                  = false;

            Byte[] byteBuffer                   = p_objCurrentPartitionInfo.BootSector;

            boolResult = ReadBootSector_FAT32( ref byteBuffer, out m_objFat32BootSector );

            if( boolResult == true )
            {
                // The serial offset follows the stored FileSystemType, which is 0x43 for eFAT32
                // and eFAT32X.
                p_objCurrentPartitionInfo.PartitionID.ReaderId  = GetVolumeSerialNumber( byteBuffer, p_objCurrentPartitionInfo.FileSystemType );

                p_objCurrentPartitionInfo.BytesPerSectors       = m_objFat32BootSector.Value.BytesPerLogicalSector;
                p_objCurrentPartitionInfo.SectorsPerCluster     = m_objFat32BootSector.Value.LogicalSectorsPerCluster;
                p_objCurrentPartitionInfo.BytesPerCluster       = p_objCurrentPartitionInfo.BytesPerSectors * p_objCurrentPartitionInfo.SectorsPerCluster;

                p_objCurrentPartitionInfo.PartitionLabel = GetPartitionLabel_FAT();

                boolResult       = true;

            }

            m_objCurrentPartitionInfo = p_objCurrentPartitionInfo;

            return boolResult;
        }

        #endregion

        #region [ GetPartitionInformation_FAT16 ]

        /// <summary>
        /// Same steps as the FAT16 branch of GetPartitionInformation_FAT, without the family
        /// dispatch. The argument is stored in m_objCurrentPartitionInfo whether or not parsing
        /// succeeded.
        /// </summary>
        public Boolean GetPartitionInformation_FAT16(ref PartitionInfo p_objCurrentPartitionInfo)
        {

            Boolean boolResult                  = false;
            String strVolumeSerialNumber        = String.Empty;

            Byte[] byteBuffer                   = p_objCurrentPartitionInfo.BootSector;

            boolResult = ReadBootSector_FAT16( ref byteBuffer, out m_objFat16BootSector );

            if( boolResult == true )
            {
                p_objCurrentPartitionInfo.PartitionID.ReaderId  = GetVolumeSerialNumber( byteBuffer, p_objCurrentPartitionInfo.FileSystemType );

                p_objCurrentPartitionInfo.BytesPerSectors       = m_objFat16BootSector.Value.BytesPerLogicalSector;
                p_objCurrentPartitionInfo.SectorsPerCluster     = m_objFat16BootSector.Value.LogicalSectorsPerCluster;
                p_objCurrentPartitionInfo.BytesPerCluster       = p_objCurrentPartitionInfo.BytesPerSectors * p_objCurrentPartitionInfo.SectorsPerCluster;

                p_objCurrentPartitionInfo.PartitionLabel        = GetPartitionLabel_FAT();

                boolResult       = true;

            }

            m_objCurrentPartitionInfo = p_objCurrentPartitionInfo;

            return boolResult;
        }

        #endregion

        #region [ GetPartitionLabel_FAT16 ]

        /// <summary>
        /// Same steps as GetPartitionLabel_FAT: it returns the name of the first root directory
        /// entry when that entry has the volume label attribute, and an empty string otherwise.
        /// </summary>
        private String GetPartitionLabel_FAT16( )
        {

            String strPartitionLabel = String.Empty;

            Int64 longPartitionOffset = 0;

            Byte[] p_byteDataBuffer = null;

            this.GetRootDirectoryDiskOffset( out longPartitionOffset, m_objCurrentPartitionInfo.FileSystemType );

            Boolean boolResult = m_objSysStorageReaderInstance.Read( out p_byteDataBuffer, longPartitionOffset, 512 );

            if( boolResult == true )
            {

                Byte byteAttribute = p_byteDataBuffer[ 11 ];
                    

                // Volume label attribute
                if( ( byteAttribute & 0x08 ) == 0x08 )
                {
                    strPartitionLabel = Encoding.ASCII.GetString( p_byteDataBuffer, 0, 11 );

                    strPartitionLabel = strPartitionLabel.Trim( );

                }
            }

            return strPartitionLabel;
        }

        #endregion

        #endregion // End of Private Method(s)

    } // End of Class GenericReader

} // End of Namespace PrinoVex.Storage
