namespace CDT.FileSystemItems
{
    /// <summary>
    /// Node numbers of the folders that a reader makes itself.
    /// </summary>
    public enum DirectoryTypes
    {
        /// <summary>The partition (root) folder.</summary>
        PartitionFolder = 0,

        /// <summary>The folder of files whose parent folder is lost.</summary>
        OrphanFolder = -1,

        /// <summary>The folder of the files carved by signature ("Raw Files").</summary>
        RawFilesFolder = -2,

        /// <summary>First node number of the generic "DIRn" folders; n is the node number modulo this value.</summary>
        GenericDirectory = 10000
    }
}
