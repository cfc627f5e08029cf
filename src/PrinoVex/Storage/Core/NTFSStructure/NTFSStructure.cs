/*
 * Lays out the fixed header of a non-resident NTFS data attribute at explicit offsets. It ends
 * with three 8-byte size fields at 40, 48 and 56, so the header spans 64 bytes. An internal enum
 * numbers the two file-name storage kinds.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace PrinoVex.Storage.Core.NTFSStructure
{
    #region Structures
    /*
     * *
        * Refer NTFS Documentation Chapter 9: Directories
        * http://docs.fedoraproject.org/en-US/Fedora/12/html/Storage_Administration_Guide/ntfs1-s1-dirindex.html
        * http://www.linuxdoc.org/HOWTO/mini/BitsNBytes.html
        * http://www.linuxjournal.com/article/6503?page=0,1
        * */
    [StructLayout(LayoutKind.Explicit)]
    public  struct DataAttributeStructure
    {
        [FieldOffset(0)]
        public uint TypeIdentifier; //4 bytes
        [FieldOffset(4)]
        public uint AttributeLength; //4 bytes
        [FieldOffset(8)]
        public byte FormCode; //1 byte, Resident == 0, Non-Resident == 1
        [FieldOffset(9)]
        public byte NameLength; //1 byte
        [FieldOffset(10)]
        public ushort NameOffset; //2 bytes
        [FieldOffset(12)]
        public ushort Flags; //2 bytes
        [FieldOffset(14)]
        public ushort AttributeIdentifier; //2 byte
        /// <summary>
        /// The start and end VCNs are inclusive, so 0 to 15 covers 16 clusters.
        /// </summary>
        [FieldOffset(16)]
        public ulong StartVirtualClusterNumber; //8 bytes
        [FieldOffset(24)]
        public ulong EndingVirtualClusterNumber; //8 bytes
        /// <summary>
        /// The run list starts this many bytes from the start of the attribute, not from the end of
        /// this header.
        /// </summary>
        [FieldOffset(32)]
        public ushort RunlistOffset; //2 bytes
        [FieldOffset(34)]
        public ushort CompressionUnitSize; //2 bytes
        [FieldOffset(36)]
        public uint Unknown1; //4 bytes, Padding
        [FieldOffset(40)]
        public ulong SizeOfAttributeContent; //8 bytes
        [FieldOffset(48)]
        public ulong SizeOnDiskAttributeContent; //8 bytes
        [FieldOffset(56)]
        public ulong InitializedSizeOfAttributeContent; //8 bytes
    };

    #endregion

    #region Enums
    internal enum FileNameStorageTypeEnum
    {
        UnicodeName = 1,
        /// <summary>
        /// Takes the value 2 by following UnicodeName.
        /// </summary>
        DOSOldName
    }
    #endregion
}
