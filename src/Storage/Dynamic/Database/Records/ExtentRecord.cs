using Utilities;

namespace Storage.Dynamic.Database.Records
{
    /// <summary>
    /// Extent (partition) record of the LDM database: a run of sectors of one disk that belongs to a component
    /// </summary>
    public class ExtentRecord : DatabasesRecord
    {
        /// <summary>
        /// flag telling that the column index field is present
        /// </summary>
        private const byte ColumnIndexFlag = 0x08;

        /// <summary>
        /// constructor parsing an extent record
        /// </summary>
        /// <param name="record">the record: VBLK header followed by the record data</param>
        internal ExtentRecord(byte[] record) : base(record)
        {
            int offset = m_fieldsOffset;
            offset += 12;                           // flags and commit transaction id
            DiskOffsetLBA = BigEndianConverter.ToUInt64(record, offset);
            offset += 8;
            OffsetInColumnLBA = BigEndianConverter.ToUInt64(record, offset);
            offset += 8;
            SizeLBA = ReadVarULong(record, ref offset);
            ComponentId = ReadVarULong(record, ref offset);
            DiskId = ReadVarULong(record, ref offset);
            if ((RecordFlags & ColumnIndexFlag) != 0)
                ColumnIndex = (uint)ReadVarULong(record, ref offset);
        }

        /// <summary>
        /// first sector of the extent, relative to the public region start of its disk
        /// </summary>
        public ulong DiskOffsetLBA
        {
            get;
            set;
        }

        /// <summary>
        /// offset of the extent within its column (within the volume for a spanned volume), in sectors
        /// </summary>
        public ulong OffsetInColumnLBA
        {
            get;
            set;
        }

        /// <summary>
        /// size of the extent in sectors
        /// </summary>
        public ulong SizeLBA
        {
            get;
            set;
        }

        /// <summary>
        /// id of the component the extent belongs to
        /// </summary>
        public ulong ComponentId
        {
            get;
            set;
        }

        /// <summary>
        /// id of the disk record of the disk holding the extent
        /// </summary>
        public ulong DiskId
        {
            get;
            set;
        }

        /// <summary>
        /// column of a striped component the extent belongs to
        /// </summary>
        public uint ColumnIndex
        {
            get;
            set;
        }
    }
}
