/*
 * Maps names to the bit values of a FAT32 attribute byte; each is one bit except LongFileName.
 */
namespace PrinoVex.Storage.Core.FAT32Structure
{
    public enum AttributeBitEnum
    {
        ReadOnly = 0x01,
        Hidden = 0x02,
        System = 0x04,
        VolumeLabel = 0x08,
        Subdirectory = 0x10,
        Archive = 0x20,
        Device = 0x40,
        Reserved = 0x80,
        /// <summary>
        /// 0x0F is ReadOnly, Hidden, System and VolumeLabel combined (1+2+4+8 = 15), so compare the
        /// whole value rather than testing one bit.
        /// </summary>
        LongFileName = 0x0F,
    }
}
