using CDT.FileSystemItems;

namespace CDT.Storage
{
    /// <summary>
    /// Handles a partition that the storage reader found.
    /// </summary>
    /// <param name="p_objPartitionInfo">the partition</param>
    public delegate void PartitionFound(PartitionInfo p_objPartitionInfo);
}
