using System;
using System.Configuration;

namespace PrinoVex.Storage
{
    /// <summary>
    /// Holds fixed sizes, signatures, names and folder paths for the storage code. Most members are
    /// const, so their values are compiled into callers, and a change needs those callers rebuilt.
    /// </summary>
    public class Common
    {
        #region Constants

        /// <summary>
        /// metadata header is 32 Bytes
        /// </summary>
        public const int MetaDataHeaderSize = 32;

        /// <summary>
        /// This is a fixed size of 512 bytes
        /// </summary>
        public const int BootSectorSize = 512;

        /// <summary>
        /// This is a fixed size of 512 bytes
        /// </summary>
        public const int DiskSectorSize = 512;

        /// <summary>
        /// This is a fixed size of 512 bytes, the sector size that partition table offsets and lengths count in
        /// </summary>
        public const int BytesPerSector = 512;

        /// <summary>
        /// Size of one partition record in the MBR partition table: 16 bytes
        /// </summary>
        public const int RecordSize = 16;

        /// <summary>
        /// RIFF based files: the 8 bytes of the "RIFF" signature and the size field, which the RIFF size does not count
        /// </summary>
        public const int RIFFBASED8BYTEEXTRA = 8;

        public const int DiskClustorSize = 8;

        public const string DefaultAllocationSize = "DefaultAllocationSize";

        /// <summary>
        /// This is a fixed string "vhdxfile" in LE format 
        /// </summary>
        public const ulong FileIdentifierSignature = 0x656C696678646876;

        /// <summary>
        /// identified by "regi" signature
        /// </summary>
        public const uint RegionTableHeaderSignature = 0x69676572;


        /// <summary>
        /// Identified by "metadata" signature in LE format
        /// </summary>
        public const ulong MetaDataRegionHeaderSignature = 0x617461646174656D;

        public const char PathSeperatorCharacter = '\\';

        public const char NullTerminatedCharacter = '\0';

        public const string PathSeperator = "\\";

        public const string TempStorageFolderName = "Temp";

        public const string RootFolderPath = @"\Root-Folder";

        public const string RootFolderName = @"Partition";

        /// <summary>
        /// Built from RootFolderPath, giving "\Root-Folder\Orphan-Folder".
        /// </summary>
        public const string OrphanFolderPath = RootFolderPath + @"\Orphan-Folder";

        public const string OrphanFolderName = @"Orphan-Folder";

        public const string LostPartitionFolderPath = @"\";

        public const string LostPartitionFolderName = @"Lost-Partition";

        public const string RAWPartitionFolderName = "RAW-Partition:";

        /// <summary>
        /// Gives "\Lost-Partition\DIR".
        /// </summary>
        public const string GenericParentFolderPath = @"\" + LostPartitionFolderName + @"\DIR";

        public const string GenericParentFolderName = @"DIR";

        /// <summary>
        /// Refers to a const declared below, which is allowed for constants and gives "\Raw Files".
        /// The same forward reference between static fields would read null.
        /// </summary>
        public const string RawFilesParentFolderPath = @"\"+ RawFilesParentFolderName ;

        public const string RawFilesParentFolderName = "Raw Files";

        public const long RawFilesParentFolderID = -2;

        /// <summary>
        /// 1024 bytes, which is two 512-byte sectors.
        /// </summary>
        public const short MFTRecordSize = 1024;

        public const uint MFTFILEIdentifier = 0x454C4946;

        public const string MFTFileName = "$MFT";

        private static int Count = 0;
        public static string DefaultPartitionLabel = "Device";

        // Excel
        public static string OOXMLContentTypeName = "[Content_Types].xml";
        public static string OOXMLOverrideAttributeName = "Override";
        public static string OOXMLPartNameAttribute = "PartName";
        public static string OOXMLContentTypeAttribute = "ContentType";
        public static string OOXMLDefaultExtensionAttributeName = "Default";

        public static string XLSXIdentifierInOOXML = "xl";
        public static string DOCXIdentifierInOOXML = "word";
        public static string PPTXIdentifierInOOXML = "ppt";
        public static string XPSIdentifierInOOXML = "docProps";

        public static string DOCMIdentifierInOOXML = "vnd.ms-word.document.macroEnabled";
        public static string DOTXIdentifierInOOXML = "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml";
        public static string DOTMIdentifierInOOXML = "application/vnd.ms-word.template.macroEnabledTemplate.main+xml";

        public static string XLSBIdentifierInOOXML = "application/vnd.ms-excel.sheet.binary.macroEnabled.main";
        public static string XLTXIdentifierInOOXML = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
        public static string XLTMIdentifierInOOXML = "application/vnd.ms-excel.template.macroEnabled.main+xml";
        public static string XLSMIdentifierInOOXML = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";


        /// <summary>
        /// 32 * 1024 * 1024 = 33554432 bytes, the same as BlockSize.
        /// </summary>
        public const int DefaultBufferSize = 32 * 1024 * 1024;
        /// <summary>
        /// 512 * 1024 = 524288 bytes, which is 1024 sectors of DiskSectorSize.
        /// </summary>
        public const int BufferSize = 512 * 1024;
        public const int PartitionEntrySizeInBootRecord = 16;
        public const int BlockSize = 32 * 1024 * 1024;
        /// <summary>
        /// Parsed when Common's static fields are first initialized. A missing or non-integer
        /// ExportBufferSize key makes that fail with TypeInitializationException, and every later
        /// use of the static fields throws as well. Const members are unaffected, since they are
        /// compiled in.
        /// </summary>
        public static int ExportBufferSize = Int32.Parse(ConfigurationManager.AppSettings["ExportBufferSize"]);

        /// <summary>
        /// Each substring ends in a backslash, so it matches paths of items inside the recycle bin
        /// folder, not the folder itself.
        /// </summary>
        public const string DeletedFolderPathSubString = @"Partition\$RECYCLE.BIN\";
        public const string DeletedFolderPathSubString_FAT16 = @"Partition(FAT16)\$RECYCLE.BIN\";
        public const string DeletedFolderPathSubString_FAT32 = @"Partition(FAT32)\$RECYCLE.BIN\";
        public const string DeletedFolderPathSubString_EXFAT = @"Partition(exFAT)\$RECYCLE.BIN\";
        public const string DeletedFolderPathSubString_NTFS = @"Partition(NTFS)\$RECYCLE.BIN\";
        /// <summary>
        /// The NTFS recycle bin name has a dot, while the FAT folder name below has none.
        /// </summary>
        public const string RecycleBinName = "$RECYCLE.BIN";
        public const string RecycledBinFATFolderName = "$RECYCLEBIN";
        public const string NTFS_Label = "NTFS";
        public const string FAT32_Label = "FAT32";
        public const string FAT_Label = "FAT16";
        public const string exFAT_Label = "exFAT";
        public const string RAW_Label = "RAW";
        public const string APFS_Label = "ApFS";
        public const string RemovableMediumTypeLabel = "Removable Media";
        public const string ExternalHardDiskMedia = "External hard disk media";
        public const string USBDeviceLabel = "USB Device";
        public const string HFSPlus_Label = "HFS+";
        public const string ReFS_Label = "ReFS";
        public const string RootDirectoryName_GR = "Existing Partition";
        public const string OrphanDirectoryName_GR = "Other Lost Files";
        public const int CreatorLength = 256;
        /// <summary>
        /// The header area is 1 MiB. The file identifier, two headers and two region tables take 64
        /// KiB each, 5 * 64 KiB, and 11 * 64 KiB are reserved, making 16 * 64 KiB = 1024 KiB.
        /// Changing one size breaks the start offsets below.
        /// </summary>
        public const Int32 HeaderTotalSize = 1024 * 1024;
        public const Int32 HeaderFileIdentifier = 64 * 1024;
        public const Int32 HeaderSize = 64 * 1024;
        public const Int32 HeaderRegionTableSize = 64 * 1024;
        public const Int32 HeaderReservedSize = 11 * 64 * 1024;

        public static long MirrorImageFAT32 = 3 * 1024;

        /// <summary>
        /// The first 64KB of the file contains identification information that MUST be at the beginning of the file.
        /// </summary>
        public const int StartOffsetOfFileIdentifier = 0;

        /// <summary>
        /// Offset 64KB - Offset of the first header
        /// </summary>
        public const int StartOffsetOfHeader1 = 64 * 1024;

        /// <summary>
        /// Offset 128KB - Offset of the second header
        /// </summary>
        public const int StartOffsetOfHeader2 = 128 * 1024;

        /// <summary>
        /// Offset 192KB - Offset of the region table 1
        /// </summary>
        public const int StartOffsetOfRegionTable1 = 3 * 64 * 1024;

        /// <summary>
        /// Offset 256KB - Offset of the region table 2
        /// </summary>
        public const int StartOffsetOfRegionTable2 = 4 * 64 * 1024;

        /// <summary>
        /// 192KB and 16 bytes - Offset of the region entries
        /// </summary>
        public const int StartOffsetOfRegionTable1Entries = 3 * 64 * 1024 + 16;

        /// <summary>
        /// 256KB and 16 bytes - Offset of the reqion entries
        /// </summary> 
        public const int StartOffsetOfRegionTable2Entries = 4 * 64 * 1024 + 16;

        /// <summary>
        /// Property names read from WMI results, which must match the WMI property names exactly.
        /// </summary>
        public const string DiskTypeInWMI = "MediaType";

        public const string DeviceIDWMI = "DeviceID";

        public const string SSD_Label = "Solid State Drive";

        ///Block Allocation Table Region - 2DC27766F62342009D64115E9BFD4A08
        public static ulong[] BlockAllocationTableRegion = new ulong[] { 0x2DC27766, 0xF623, 0x4200, 0x084AFD9B5E11649D };

        ///Metadata Region              8B7CA206-4790-4B9A-B8FE-575F050F886E
        public static ulong[] MetaDataRegion = new ulong[] { 0x8B7CA206, 0x4790, 0x4B9A, 0x6E880F055F57FEB8 };

        ///File Parameters metadata     CAA16737-FA36-4D43-B3B6-33F0AA44E76B
        public static ulong[] FileParametersMetaData = new ulong[] { 0xCAA16737, 0xFA36, 0x4D43, 0x6BE744AAF033B6B3 };

        ///Virtual disk size metadata   2FA54224-CD1B-4876-B211-5DBED83BF4B8
        public static ulong[] VirtualDiskSizeMetaData = new ulong[] { 0x2FA54224, 0xCD1B, 0x4876, 0xB8F43BD8BE5D11B2 };

        ///Page83Data metadata          BECA12AB-B2E6-4523-93EF-C309E000C746
        public static ulong[] Page83DataMetaData = new ulong[] { 0xBECA12AB, 0xB2E6, 0x4523, 0x46C700E009C3EF93 };

        ///Logical sector size metadata 8141BF1D-A96F-4709-BA47-F233A8FAAB5F
        public static ulong[] LogicalSectorSizeMetaData = new ulong[] { 0x8141BF1D, 0xA96F, 0x4709, 0x5FABFAA833F247BA };

        ///Physical sector size metadata CDA348C7-445D-4471-9CC9-E9885251C556
        public static ulong[] PhysicalSectorSizeMetaData = new ulong[] { 0xCDA348C7, 0x445D, 0x4471, 0x56C5515288E9C99C };

        ///Parent Locator metadata      A8D35F2D-B30B-454D-ABF7-D3D84834AB0C
        public static ulong[] ParentLocatorMetaData = new ulong[] { 0xA8D35F2D, 0xB30B, 0x454D, 0x0CAB3448D8D3F7AB };

        #endregion
    }
}
