using CDT.FileSystemItems;

namespace CDT.FileSystemReader
{
    /// <summary>
    /// Handles a file that a file system reader found.
    /// </summary>
    /// <param name="p_objFile">the file</param>
    public delegate void DelFileFound(SysFile p_objFile);
}
