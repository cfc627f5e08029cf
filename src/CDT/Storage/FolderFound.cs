using CDT.FileSystemItems;

namespace CDT.Storage
{
    /// <summary>
    /// Handles a folder that the storage reader found.
    /// </summary>
    /// <param name="p_objFolder">the folder</param>
    public delegate void FolderFound(SysFolder p_objFolder);
}
