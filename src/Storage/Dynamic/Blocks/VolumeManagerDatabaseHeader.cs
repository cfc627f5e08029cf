namespace Storage.Dynamic.Blocks
{
    /// <summary>
    /// LDM volume manager database header (VMDB) at the start of the config region
    /// </summary>
    public class VolumeManagerDatabaseHeader
    {
        /// <summary>
        /// number of VBLK blocks in the database, the blocks taken by this header included
        /// </summary>
        public uint NumberOfVBlks
        {
            get;
            set;
        }

        /// <summary>
        /// size of one VBLK block in bytes
        /// </summary>
        public uint BlockSize
        {
            get;
            set;
        }

        /// <summary>
        /// size of this header in bytes: the first VBLK block follows it
        /// </summary>
        public uint HeaderSize
        {
            get;
            set;
        }
    }
}
