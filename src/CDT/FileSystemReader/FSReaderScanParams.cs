using System.Runtime.CompilerServices;
using CDT.FileSystemItems;

namespace CDT.FileSystemReader
{
    /// <summary>
    /// What a scan is to do: the partition to scan and the kind of scan.
    /// </summary>
    public class FSReaderScanParams
    {
        /// <summary>
        /// Partition to scan; null scans all partitions.
        /// </summary>
        public PartitionInfo CurrentPartitionInfoToScan
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Kind of scan.
        /// </summary>
        public ScanType ScanType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
