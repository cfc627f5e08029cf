namespace CDT.FileSystemItems
{
    /// <summary>
    /// File system of a partition. A member that stands for an MBR partition type equals that type's byte, so the
    /// partition-table code can cast the raw byte to this enum and back. The readers of the different versions name
    /// the types differently (plain, Fat*, FS_*, FileSystemType*, e*); names that stand for the same type share one value.
    /// File systems that are only found by their boot-sector signature, and the other types that no partition-type byte
    /// stands for, take bytes that no published partition-type list assigns (0x5D-0x60, 0x79-0x7D), so that they fit a
    /// byte and match no partition entry in use.
    /// </summary>
    public enum FileSystemType
    {
        /// <summary>0x00: empty partition entry, no file system.</summary>
        Unused = 0x00,
        FS_NONE = Unused,
        FileSystemTypeUnknown = Unused,

        /// <summary>0x01: FAT12.</summary>
        Fat12 = 0x01,
        FS_FAT12 = Fat12,

        /// <summary>0x04: FAT16 (up to 32 MB); also the type given to a FAT16 boot-sector signature.</summary>
        FAT16 = 0x04,
        FAT = FAT16,
        Fat16 = FAT16,
        FS_FAT16 = FAT16,
        FileSystemTypeFAT16 = FAT16,
        eFAT16 = FAT16,

        /// <summary>0x05: extended partition (CHS).</summary>
        Extended = 0x05,
        FileSystemTypeExtended = Extended,
        FSListedInExtendedRecordDetailGroup7 = Extended,

        /// <summary>0x06: FAT16B (over 32 MB).</summary>
        FileSystemTypeFAT16B = 0x06,
        eFAT16B = FileSystemTypeFAT16B,

        /// <summary>0x07: IFS, HPFS, NTFS or exFAT; also the type given to an NTFS boot-sector signature.</summary>
        NTFS = 0x07,
        IFS = NTFS,
        ExFAT_IFS = NTFS,
        FS_NTFS = NTFS,
        FileSystemTypeNTFS = NTFS,
        eNTFS = NTFS,
        eExFATorNTFS = NTFS,

        /// <summary>0x0A: OS/2 Boot Manager.</summary>
        OS2DiscardableBootManager = 0x0A,

        /// <summary>0x0B: FAT32 (CHS); also the type given to a FAT32 boot-sector signature.</summary>
        FAT32 = 0x0B,
        Fat32 = FAT32,
        FS_FAT32 = FAT32,
        FileSystemTypeFAT32 = FAT32,
        eFAT32 = FAT32,

        /// <summary>0x0C: FAT32 with INT 13h extensions (LBA).</summary>
        FAT32_Extended = 0x0C,
        FS_FAT32_0X0c = FAT32_Extended,
        eFAT32X = FAT32_Extended,

        /// <summary>0x0E: FAT16 with INT 13h extensions (LBA).</summary>
        FS_FAT16_N = 0x0E,
        eFAT16Raid = FS_FAT16_N,

        /// <summary>0x0F: extended partition with INT 13h extensions (LBA).</summary>
        Extended13H = 0x0F,
        MBR = Extended13H,

        /// <summary>0x42: Windows dynamic disk (LDM).</summary>
        LDM = 0x42,
        DynamicDisk = LDM,

        /// <summary>0x82: Linux swap.</summary>
        LinuxSwap = 0x82,

        /// <summary>0x83: Linux native (ext2).</summary>
        Linux = 0x83,
        eExt2 = Linux,

        /// <summary>0x8E: Linux LVM.</summary>
        LinuxLVM = 0x8E,

        /// <summary>0xAF: HFS / HFS+; also the type given to an HFS+ volume header signature.</summary>
        HFSPlus = 0xAF,
        FS_HFS_PLUS = HFSPlus,
        eHFSOrHFSPlus = HFSPlus,

        /// <summary>0xEE: GPT protective MBR entry.</summary>
        Gpt = 0xEE,

        /// <summary>exFAT, found by its boot-sector signature.</summary>
        exFAT = 0x79,
        EXFAT = exFAT,
        eExFAT = exFAT,
        FS_EXFAT = exFAT,
        FileSystemTypeExFAT = exFAT,

        /// <summary>ReFS, found by its boot-sector signature.</summary>
        ReFS = 0x7A,
        FS_REFS = ReFS,
        FileSystemTypeReFS = ReFS,

        /// <summary>APFS, found by its container superblock signature.</summary>
        APFS = 0x7B,
        FS_APFS = APFS,
        APFS_Volume = APFS,

        /// <summary>HFSX.</summary>
        eHFSX = 0x7C,

        /// <summary>ext3.</summary>
        eExt3 = 0x7D,

        /// <summary>ext4.</summary>
        eExt4 = 0x5D,
        eEXT4 = eExt4,

        /// <summary>A type that the GPT partition list accepts; no code here gives it.</summary>
        FS_Heinz = 0x5E,

        /// <summary>A type that the GPT partition list accepts; no code here gives it.</summary>
        FS_Promise = 0x5F,

        /// <summary>A partition entry whose type byte is none of the above.</summary>
        Unallocated = 0x60
    }
}
