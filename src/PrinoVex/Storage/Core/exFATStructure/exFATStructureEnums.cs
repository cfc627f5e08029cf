namespace PrinoVex.Storage.Core.exFATStructure
{
    #region EntryTypeEnum
    /*
     * Entry Type Encodings for exFAT
     * 
     *  TypeCode        TypeImportance  TypeCategory            Value Description
     *  0x00            DC              NC                      Indicates end-of-directory
     *  0x81            P               P                       Allocation Bitmap
     *  0x82            P               P                       Up-case Table
     *  0xA0            P               P                       Volume GUID
     *  0xA1            P               P                       Texfat Pdding
     *  
     *  0x85            C               P                       File
     *  
     *  0xC0            P               S                       Stream Extension
     *  0xC1            P               S                       File Name
     *  
     *  0x83            P               C                       Volume Label
     *  
     *  0xE5            BE              NC                      Unused Directory Entry
     *  0xE0            BE              NC                      Reserved
     *  0x05            BE              C                       File
     *  0xE2            BE              NC                      Windows CE Access Control Table
     *  0x40            BE              S                       Stream Extension
     *  0x41            BE              S                       File Name
     *  
     *  Legend:
     * 
     *  TypeCode (8-bit field - 
     *          bits 0-4 TypeCode, 
     *          5 - TypeImportance, 
     *          6 - TypeCategory, 
     *          7 - InUse):        Specifies the entry type. Note that the entry type should not be interpreted as a uint value. 
     *                          Rather, the bits inside the byte define whether the entry represents a valid DirectoryEntry and, if so, 
     *                          its associated InUse, TypeCategory, TypeImportance, and TypeCode (in most to least significant bit order).
     *  Normal Entry (BE, NC):  Could possibly be legible. Set the entry to unused if illegal entry.
     *  Critical Entry (DC):    Not legible or legible with wrong data
     *  Benign Entry (C):       Similar to critical
     *
     *  */
    public enum EntryTypeEnum
    {
        //Corrupted
        None = 0x00,

        //Volume Label
        VolumeLabelDirectory = 0x83,

        //Volume Entry Not Existing
        NoVolumeLabel = 0x03,

        //Allocation Bitmap
        AllocationBitmapDirectory = 0x81,

        //Up-Case Table
        UPCaseTableDirectory = 0x82,

        //Volume GUID
        VolumeGUIDDirectory = 0xA0,

        //Texfat Padding
        TexFATPaddingDirectory = 0xA1,

        //Windows CE access control table
        WindowsCEAccessControlTableDirectory = 0xE2,

        //File Directory
        FileDirectory = 0x85,

        //Deleted or renamed file
        DeletedORRenamedFileDirectory = 0x05,

        //Stream Extension Directory
        StreamExtensionDirectory = 0xC0,
        /// <summary>
        /// Deleted codes are the live codes with bit 7 (InUse) cleared: 0xC0 &amp; 0x7F = 0x40, and
        /// likewise 0x85→0x05, 0xC1→0x41, 0x83→0x03. 0x00 ends the directory.
        /// </summary>
        DeletedStreamExtensionDirectory = 0x40,

        //File Name Extension Directory
        FileNameExtensionDirectory = 0xC1,
        DeletedFileNameExtensionDirectory = 0x41
    }
    #endregion
    #region FileAttributesMaskEnum
    /// <summary>
    /// Same bit values as the FAT attribute byte; test FileAttributes with &amp;.
    /// </summary>
    public enum FileAttributesMaskEnum : ushort
    {
        Archive = 0x20,
        Directory = 0x10,
        System = 0x04,
        Hidden = 0x02,
        ReadOnly = 0x01
    }
    #endregion
    #region VolumeFlagsEnum
    /// <summary>
    /// These values are bit positions in VolumeFlags, not masks: dirty is (flags &gt;&gt; 1) &amp;
    /// 1. ActiveFAT = 0 cannot serve as a mask.
    /// </summary>
    public enum VolumeFlagsEnum : ushort
    {
        ActiveFAT = 0,
        VolumeDirty,
        MediaFailure,
        ClearToZero,
        Reserved
    }
    #endregion
    #region AllocationBitMapDirectoryEntryStructure
    /// <summary>
    /// One bit per cluster, starting with cluster 2: 1000 clusters need 125 bytes.
    /// </summary>
    public  struct AllocationBitMapDirectoryEntryStructure
    {
        public byte EntryType;                          //1 Offset 0, 0x81, RO
        /// <summary>
        /// Bit 0 selects which of two FATs this bitmap belongs to.
        /// </summary>
        public byte BitMapFlags;                        //1 Offset 1, RO
        public byte[] Reserved;                         //18 Offset 2
        public uint ClusterAddressOfFirstDataBlock;     //4 Offset 20
        public uint LengthOfTheData;                    //4 Offset 24
    }
    #endregion
    #region UpCaseTableTableDirectoryEntryStructure
    public  struct UpCaseTableTableDirectoryEntryStructure
    {
        public byte EntryType;
    }
    #endregion
    #region VolumeLabelDirectoryEntryStructure
    public  struct VolumeLabelDirectoryEntryStructure
    {
        public byte EntryType;                          //1 byte, Offset 0, 0x83
        /// <summary>
        /// Characters are UTF-16, so a count of 5 uses the first 10 of the 22 bytes.
        /// </summary>
        public byte CharacterCount;                     //1 byte, Offset 1, Character Count.11 Max
        public byte[] VolumeLabel;                      //22 bytes, Volume Label.
        public byte[] Reserved;                         //8 bytes
    }
    #endregion
    #region StreamExtensionDirectoryEntryStructure
    public  struct StreamExtensionDirectoryEntryStructure
    {
        public byte EntryType;                          //1 byte, Offset 0, 0xC0
        /// <summary>
        /// Bit 1 (NoFatChain) set means the clusters are contiguous and the FAT is not followed.
        /// </summary>
        public byte GeneralSecondaryFlags;              //1 byte, Offset 1
        public byte Reserved1;                          //1 byte
        /// <summary>
        /// Counted in characters, 15 per file-name entry: 20 characters need 2 entries.
        /// </summary>
        public byte NameLength;                         //1 byte, Offset 3, Name Length
        public ushort NameHash;                         //2 bytes, Offset 4, For Quick Selection
        public ushort Reserved2;                        //2 bytes
        /// <summary>
        /// Bytes between ValidDataLength and DataLength read as zero.
        /// </summary>
        public ulong ValidDataLength;                   //8 bytes, Offset 8, Always <= DataLength
        public uint Reserved3;                          //4 bytes
        public uint FirstCluster;                       //4 bytes, Offset 20
        public ulong DataLength;                        //8 bytes, Offset 24, Size Allocated in Bytes
    }
    #endregion
    #region FileNameExtentionDirectoryEntryStructure
    public  struct FileNameExtensionDirectoryEntryStructure
    {
        public byte EntryType;                          //1 byte, Offset 0, 0xc1
        public byte GeneralSecondaryFlags;              //1 byte, Offset 1
        /// <summary>
        /// Holds 15 UTF-16 characters.
        /// </summary>
        public byte[] FileName;                         //30 bytes, Offset 2
    }
    #endregion
    #region FileDirectoryEntryStructure
    public  struct FileDirectoryEntryStructure
    {
        public byte EntryType;                          //1 byte, Offset 0, 0x85, RO
        /// <summary>
        /// One stream entry plus the name entries, so a 20-character name gives 3.
        /// </summary>
        public byte SecondaryCount;                     //1 byte, Offset 1, RO, Has to be >= 0x02
        /// <summary>
        /// A sum over all 32 × (SecondaryCount + 1) bytes of the set, skipping these two bytes.
        /// </summary>
        public ushort SetChecksum;                      //2 bytes, Offset 2
        public ushort FileAttributes;                   //2 bytes, Offset 4
        public ushort Reserved1;                        //2 bytes
        public uint Create;                             //4 bytes, Offset 8
        public uint LastModified;                       //4 bytes, Offset 12
        public uint LastAccessed;                       //4 bytes, Offset 16
        /// <summary>
        /// Ranges 0–199, adding up to 1.99 s to the time, which has only 2-second resolution.
        /// </summary>
        public byte Create10ms;                         //1 byte, Offset 20, Create Time in 10 ms increments
        public byte LastModified10ms;                   //1 byte, Offset 21, LMT in 10 ms increments
        public ushort CreateTZOffset;                   //2 bytes, Offset 22, Create TimeZone
        /// <summary>
        /// Bit 7 marks the offset valid; the low 7 bits are a signed count of 15-minute steps.
        /// </summary>
        public byte LastModifiedTZOffset;               //1 byte, Offset 24, LMT TZ Offset
        public byte LastAccessedTZOffset;               //1 byte, Offset 25, LastAccessed 
        public byte[] Reserved2;                        //6 bytes
    }
    #endregion
}
