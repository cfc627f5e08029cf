// ReSharper disable once CheckNamespace
namespace PrinoVex.Storage
{
    /// <summary>
    /// Only 0 and 6 are defined, and 6 equals PAYLOAD_BLOCK_FULLY_PRESENT in the payload enum.
    /// </summary>
    public enum SectorBitmapBATEntryState
    {
        SB_BLOCK_NOT_PRESENT = 0,
        SB_BLOCK_PRESENT = 6
    }

    /// <summary>
    /// Values fit in three bits, 0 to 7; 4 and 5 are unassigned.
    /// </summary>
    public enum PayLoadBATEntryState
    {
        PAYLOAD_BLOCK_NOT_PRESENT = 0,
        PAYLOAD_BLOCK_UNDEFINED = 1,
        PAYLOAD_BLOCK_ZERO = 2,
        PAYLOAD_BLOCK_UNMAPPED = 3,
        PAYLOAD_BLOCK_FULLY_PRESENT = 6,
        PAYLOAD_BLOCK_PARTIALLY_PRESENT = 7        
    }
}
