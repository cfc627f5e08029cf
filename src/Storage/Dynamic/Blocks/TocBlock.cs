namespace Storage.Dynamic.Blocks
{
    /// <summary>
    /// LDM table of contents (TOCBLOCK): locates the "config" region that holds the VMDB and its VBLKs
    /// </summary>
    public class TocBlock
    {
        /// <summary>
        /// first sector of the config region, relative to the private region start
        /// </summary>
        public ulong ConfigStartLBA
        {
            get;
            set;
        }

        /// <summary>
        /// size of the config region in sectors
        /// </summary>
        public ulong ConfigSizeLBA
        {
            get;
            set;
        }
    }
}
