// ReSharper disable once CheckNamespace
namespace PrinoVex.Storage.Core.GPT
{
    #region Structures
    /// <summary>
    /// Fields in on-disk order with their byte sizes noted; the two byte-array fields mean it
    /// carries decoded values rather than overlaying raw sector bytes.
    /// </summary>
    public struct GPTHeaderStructure
    {
        public long Signature; //=============(8 bytes)
        public int Revision; //==============(4 bytes)
        public int HeaderSize; //============(4 bytes)
        /// <summary>
        /// Under the GPT standard the header CRC32 covers HeaderSize bytes, with this field counted
        /// as zero while it is computed.
        /// </summary>
        public int CRC32OrzlibHeader; //=====(4 bytes)
        public int Reserved1; //=============(4 bytes)
        public long CurrentLBA; //===========(8 bytes)
        public long BackupLBA; //============(8 bytes)
        public long FirstUsableLBAforPartitions; //(8 bytes)
        public long LastUsableLBAforPartitions; //(8 bytes)
        public byte[] DiskGUID; //===========(16 bytes)
        public long StartingLBAofArrayOfPartitions; //(8 bytes)
        public long NumberOfPartitions; //===(4 bytes)
        public int SizeOfSinglePartitionEntry; //(4 bytes)
        public int CRC32zlibOfPartitions; //=(4 bytes)
        public byte[] Reserved2; //==========(420 bytes)
    };

    /// <summary>
    /// FirstLBA and LastLBA are both inclusive, so a partition running from 2048 to 4095 covers
    /// 2048 sectors.
    /// </summary>
    public  struct GPTPartitionEntryStructure
    {
        public byte[] PartitionTypeGUID; //(16 bytes)
        public byte[] UniquePartitionGUID;
        public long FirstLBA;
        public long LastLBA;
        public long AttributeFlags; //8 bytes
        /// <summary>
        /// Under the standard this holds up to 36 UTF-16 characters, which take 72 bytes.
        /// </summary>
        public byte[] PartitionName;
    };
    #endregion

    #region Enums
    /// <summary>
    /// ReservedForFutureUse and UsedByIndividualPartitionType are masks over bit ranges rather than
    /// single bits; the last four members are bits 60 to 63, inside the top 16-bit range.
    /// </summary>
    public enum PartitionAttributeBitEnum : ulong
    {
        PlatformRequired = 0x0000000000000001,
        EFIFirmware = 0x0000000000000002,
        LegacyBIOSBootable = 0x0000000000000004,
        ReservedForFutureUse = 0x0000FFFFFFFFFFF8,
        UsedByIndividualPartitionType = 0xFFFF000000000000,
        ReadOnly = 0x1000000000000000,
        ShadowCopyOfAnotherPartition = 0x2000000000000000,
        Hidden = 0x4000000000000000,
        NoDriveLetterOrDoNotMount = 0x8000000000000000
    }
    #endregion
}
