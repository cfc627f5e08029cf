namespace CDT.FileSystemItems
{
    /// <summary>
    /// Kind of a folder that a reader raises. The readers of the different versions name the kinds differently;
    /// names that stand for the same kind share a value.
    /// </summary>
    public enum SysFolderType
    {
        /// <summary>A folder that the reader makes or finds (partition, orphan, raw-file and extension folders).</summary>
        Normal = 0,
        NormalFolder = Normal,
        Regular = Normal,
        NTFS_FOLDER = Normal,
        eFolderObject = Normal,

        /// <summary>A folder shown as deleted.</summary>
        Deleted = 1,

        /// <summary>A folder that stands for the volume (disk) itself.</summary>
        VolumeDirectory = 2,
        eDISK = VolumeDirectory
    }
}
