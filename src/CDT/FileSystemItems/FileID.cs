using System.Runtime.CompilerServices;

namespace CDT.FileSystemItems
{
    /// <summary>
    /// Identity of a file: its node number and the folder that holds it.
    /// </summary>
    public class FileID
    {
        /// <summary>
        /// Node number of the file.
        /// </summary>
        public long FileNodeNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Folder that holds the file.
        /// </summary>
        public FolderID ParentFolderID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
