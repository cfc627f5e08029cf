using System.Runtime.CompilerServices;

namespace CDT.FileSystemItems
{
    /// <summary>
    /// Identity of a partition: the id of its reader and its offset (or id).
    /// </summary>
    public class PartitionId
    {
        /// <summary>
        /// Offset (or id) of the partition.
        /// </summary>
        public long PartitionIdOrOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Id of the file system reader of the partition.
        /// </summary>
        public string ReaderId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Creates an empty partition identity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartitionId()
        {
        }

        /// <summary>
        /// Creates the identity of a partition.
        /// </summary>
        /// <param name="p_strReaderId">id of the file system reader</param>
        /// <param name="p_strPartitionIdOrOffset">offset (or id) of the partition as text</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartitionId(string p_strReaderId, string p_strPartitionIdOrOffset)
        {
            ReaderId = p_strReaderId;
            PartitionIdOrOffset = long.Parse(p_strPartitionIdOrOffset);
        }
    }
}
