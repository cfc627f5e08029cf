using CDT.FileSystemItems;

namespace CDT.Storage
{
    /// <summary>
    /// Handles a file that the storage reader found.
    /// </summary>
    /// <param name="p_objFile">the file</param>
    public delegate void FileFound(SysFile p_objFile);
}
