namespace PrinoVex.Storage.Core.exFATStructure
{
    #region VolumeBootRecord
    public  struct VolumeBootRecord
    {
        /// <summary>
        /// On-disk sizes at right differ from the field types (a 3-byte jump in a uint, 7 bytes in
        /// a ulong), so fill fields from the listed offsets rather than overlaying the struct.
        /// </summary>
        public uint JumpBoot;                           //Offset 0, 3 bytes, RO
        public ulong FileSystemName;                    //Offset 3, 8 bytes, 
        public byte[] MustBeZero;                       //Offset 11, 53 bytes, RO
        public ulong PartitionOffset;                   //Offset 64, 8 bytes, RO
        public ulong VolumeLength;                      //Offset 72, 8 bytes, RO
        public uint FATOffset;                          //Offset 80, 4 bytes, RO
        public uint FATLength;                          //Offset 84, 4 bytes, RO
        /// <summary>
        /// Counted in sectors; cluster N starts at ClusterHeapOffset + (N − 2) × sectors per
        /// cluster.
        /// </summary>
        public uint ClusterHeapOffset;                  //Offset 88, 4 bytes, RO
        public uint ClusterCount;                       //Offset 92, 4 bytes, RO
        public uint RootDirectoryFirstCluster;          //Offset 96, 4 bytes, RO
        public uint VolumeSerialNumber;                 //Offset 100, 4 bytes
        public ushort FileSystemRevision;               //Offset 104, 2 bytes,
        public ushort VolumeFlags;                      //Offset 106, 2 bytes
        /// <summary>
        /// Both are log2 values: 9 and 3 give 512-byte sectors and 4096-byte clusters.
        /// </summary>
        public byte BytesPerSector;                     //Offset 108, 1 byte, RO
        public byte SectorsPerCluster;                  //Offset 109, 1 byte, RO
        public byte NumberOfFATS;                       //Offset 110, 1 byte, RO
        public byte DriveSelect;                        //Offset 111, 1 byte
        public byte PercentageInUse;                    //Offset 112, 1 byte
        public ulong Reserved;                          //Offset 113, 7 bytes
        public byte[] BootCode;                         //Offset 120, 390 bytes
        public ushort BootSignature;                    //Offset 510, 2 bytes, RO
        /// <summary>
        /// The rest of a sector larger than 512 bytes: 3584 bytes for a 4096-byte sector.
        /// </summary>
        public byte[] Excess;                           //Offset 512, Variable Bytes                      
    }
    #endregion
}
