using System;

namespace Storage.Dynamic.Blocks
{
    /// <summary>
    /// LDM private header (PRIVHEAD) of a dynamic disk: locates the private region (the LDM database)
    /// and the public region (the space the volumes' extents are counted from)
    /// </summary>
    public class PrivateHeader
    {
        /// <summary>
        /// GUID of this disk, as the disk record of the database names it
        /// </summary>
        public Guid DiskGuid
        {
            get;
            set;
        }

        /// <summary>
        /// first sector of the public region; extent offsets are relative to it
        /// </summary>
        public ulong PublicRegionStartLBA
        {
            get;
            set;
        }

        /// <summary>
        /// first sector of the private region (the LDM database)
        /// </summary>
        public ulong PrivateRegionStartLBA
        {
            get;
            set;
        }

        /// <summary>
        /// sector of the primary TOCBLOCK, relative to the private region start
        /// </summary>
        public ulong PrimaryTocLBA
        {
            get;
            set;
        }
    }
}
