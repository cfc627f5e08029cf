namespace PrinoVex.Storage
{
    /// <summary>
    /// Index of each CSV report of the FAT32 reader in its array of CSV writers.
    /// </summary>
    public enum CSVFiles
    {
        /// <summary>Items that failed to be read.</summary>
        FailedItems = 0,
        /// <summary>All files found.</summary>
        AllFiles = 1,
        /// <summary>All folders found.</summary>
        AllFolders = 2,
        /// <summary>Files found more than once.</summary>
        DuplicateFiles = 3,
        /// <summary>Folders found more than once.</summary>
        DuplicateFolders = 4,
        /// <summary>Files whose parent was not found yet.</summary>
        PendingFiles = 5,
        /// <summary>Folders whose parent was not found yet.</summary>
        PendingFolders = 6
    }

    /// <summary>
    /// Index of each CSV report of the APFS reader in its array of CSV writers.
    /// </summary>
    public enum ReportTypes
    {
        /// <summary>Folder nodes found.</summary>
        FolderNodes = 0,
        /// <summary>File nodes found.</summary>
        FileNodes = 1
    }

    /// <summary>
    /// Index of each CSV report of the RAW reader in its array of CSV writers.
    /// </summary>
    public enum ProcessedReportType
    {
        /// <summary>Folders processed.</summary>
        Folder = 0,
        /// <summary>Files processed.</summary>
        File = 1
    }
}
