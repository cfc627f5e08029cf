namespace CDT.Storage
{
    /// <summary>
    /// Sizes of the records at the start of a disk.
    /// </summary>
    public static class DiskConstants
    {
        /// <summary>
        /// Size of the master (or extended) boot record in bytes: the partition entries end before it.
        /// </summary>
        public const int RecordSize = 512;

        /// <summary>
        /// Number of bytes read for a boot record.
        /// </summary>
        public const int BootRecordLength = 512;
    }
}
