using System;
using Utilities;

namespace Storage.Dynamic.Database.Records
{
    /// <summary>
    /// Volume record of the LDM database
    /// </summary>
    public class VolumeRecord : DatabasesRecord
    {
        /// <summary>
        /// length of the volume state string ("ACTIVE", null padded)
        /// </summary>
        private const int VolumeStateLength = 14;

        /// <summary>
        /// constructor parsing a volume record
        /// </summary>
        /// <param name="record">the record: VBLK header followed by the record data</param>
        internal VolumeRecord(byte[] record) : base(record)
        {
            int offset = m_fieldsOffset;
            ReadVarString(record, ref offset);      // volume type: "gen" or "raid5"
            ReadVarString(record, ref offset);      // empty field
            offset += VolumeStateLength;
            offset += 1;                            // read policy
            ReadVarULong(record, ref offset);       // volume number
            offset += 4;                            // volume flags
            NumberOfComponents = (uint)ReadVarULong(record, ref offset);
            offset += 16;                           // commit transaction id and one more id
            ReadVarULong(record, ref offset);       // size in sectors
            offset += 4;
            PartitionType = (PartitionType)record[offset];
            offset += 1;
            VolumeGuid = BigEndianConverter.ToGuid(record, offset);
        }

        /// <summary>
        /// number of components (plexes) of the volume
        /// </summary>
        public uint NumberOfComponents
        {
            get;
            set;
        }

        /// <summary>
        /// MBR partition type of the volume (0x07 NTFS, 0x0B FAT32, ...)
        /// </summary>
        public PartitionType PartitionType
        {
            get;
            set;
        }

        /// <summary>
        /// GUID of the volume
        /// </summary>
        public Guid VolumeGuid
        {
            get;
            set;
        }
    }
}
