/*
 * Flag values for a private header and for table-of-contents regions; only the region flags are
 * marked as combinable.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Storage.Dynamic.Blocks
{
    public enum PrivateHeaderFlags : uint
    {
        Shared       = 0x01,
        NoAutoImport = 0x02
    }

    [Flags]
    public enum TocRegionFlags : ushort
    {
        NotExist = 0x01,
        New      = 0x02,
        Delete   = 0x04,
        Disabled = 0x08
    }
}
