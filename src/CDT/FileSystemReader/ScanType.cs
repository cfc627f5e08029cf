namespace CDT.FileSystemReader
{
    /// <summary>
    /// Kind of scan.
    /// </summary>
    public enum ScanType
    {
        /// <summary>Reads the file system's own structures.</summary>
        NormalScan = 0,

        /// <summary>Looks for the remains of a formatted file system and carves files by signature.</summary>
        FormattedScan = 1
    }
}
