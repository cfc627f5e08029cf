using System.Runtime.CompilerServices;

namespace CDT.FileSystemItems
{
    /// <summary>
    /// A partition (volume) of a disk: where it lies, its file system, its geometry, labels and the device that holds it.
    /// </summary>
    public class PartitionInfo
    {
        /// <summary>
        /// Identity of the partition: its reader and offset.
        /// </summary>
        public PartitionId PartitionID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// File system (partition type) of the partition.
        /// </summary>
        public FileSystemType FileSystemType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Offset of the partition on the disk in bytes.
        /// </summary>
        public long Offset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Offset of the partition on the disk in sectors.
        /// </summary>
        public long OffsetInSectors
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Size of the partition in bytes.
        /// </summary>
        public long TotalSpace
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Free space of the partition in bytes.
        /// </summary>
        public ulong FreeSpace
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Bytes per sector.
        /// </summary>
        public long BytesPerSectors
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Sectors per cluster.
        /// </summary>
        public long SectorsPerCluster
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Bytes per cluster.
        /// </summary>
        public long BytesPerCluster
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Boot sector (volume boot record) of the partition.
        /// </summary>
        public byte[] BootSector
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Label of the partition.
        /// </summary>
        public string PartitionLabel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Label of the partition as WMI gives it.
        /// </summary>
        public string PartitionLabelWMI
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Drive letter of the partition.
        /// </summary>
        public string PartitionLetter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// GUID of the partition.
        /// </summary>
        public string PartitionGUID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Device that holds the partition.
        /// </summary>
        public string DeviceID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Media type of the device.
        /// </summary>
        public string DeviceMediaType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Model of the device.
        /// </summary>
        public string DeviceModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Size of the device in bytes.
        /// </summary>
        public ulong DeviceSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Signature of the disk (MBR bytes 440-443).
        /// </summary>
        public uint DiskSignature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
