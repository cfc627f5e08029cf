using System;
using System.Runtime.CompilerServices;
using CDT.FileSystemItems;

namespace PrinoVex.Storage.Core.NTFSStructure
{
    /// <summary>
    /// Stores the information about a NTFS partition
    /// </summary>
    public class NTFSMetaData
    {
        /// <summary>
        /// Basic information about partition
        /// </summary>
        public PartitionInfo PartitionInfoInstance
        {
            // Every accessor here is marked NoInlining, so the JIT never copies a get or set into
            // its caller, and each stays a separate method call.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Offset of the starting of MFT
        /// </summary>
        public Int64 StartMFTOffset
        {
            // Int64 holds offsets and sizes beyond the Int32 limit of about 2 GB.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// size of MFT
        /// </summary>
        public Int64 SizeOfMFT
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
