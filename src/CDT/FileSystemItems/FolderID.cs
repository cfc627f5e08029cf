using System.Runtime.CompilerServices;

namespace CDT.FileSystemItems
{
    /// <summary>
    /// Identity of a folder: its reader, its partition and its node number.
    /// </summary>
    public class FolderID
    {
        /// <summary>
        /// Node number of the folder.
        /// </summary>
        public long FolderNodeNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Partition that holds the folder.
        /// </summary>
        public PartitionId PartitionID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Id of the file system reader of the folder.
        /// </summary>
        public string ReaderID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Creates an empty folder identity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderID()
        {
        }

        /// <summary>
        /// Creates the identity of a folder.
        /// </summary>
        /// <param name="p_strReaderId">id of the file system reader</param>
        /// <param name="p_strPartitionIdOrOffset">offset (or id) of the partition as text</param>
        /// <param name="p_strFolderNodeNumber">node number of the folder as text</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderID(string p_strReaderId, string p_strPartitionIdOrOffset, string p_strFolderNodeNumber)
        {
            ReaderID = p_strReaderId;
            PartitionID = new PartitionId(p_strReaderId, p_strPartitionIdOrOffset);
            FolderNodeNumber = long.Parse(p_strFolderNodeNumber);
        }
    }
}
