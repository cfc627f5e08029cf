using CDT.FileSystemItems;

namespace CDT.FileSystemReader
{
    /// <summary>
    /// Handles a folder that a file system reader found.
    /// </summary>
    /// <param name="p_objFolder">the folder</param>
    public delegate void DelFolderFound(SysFolder p_objFolder);
}
