using System.Runtime.CompilerServices;
using System.Text;

namespace Storage.Dynamic.Database.Records
{
    /// <summary>
    /// A record of the LDM database, assembled from one or more VBLK blocks.
    /// Every record starts with its object id and its name, both of variable length.
    /// </summary>
    public abstract class DatabasesRecord
    {
        /// <summary>
        /// offsets in the assembled record: flags, type (low nibble) and the first field (the object id)
        /// </summary>
        private const int RecordFlagsOffset = 0x12;
        private const int RecordTypeOffset = 0x13;
        private const int FirstFieldOffset = 0x18;

        /// <summary>
        /// offset of the first field after the name, where the fields of the record type start
        /// </summary>
        protected int m_fieldsOffset;

        /// <summary>
        /// constructor reading the record header, the object id and the name
        /// </summary>
        /// <param name="record">the record: VBLK header followed by the record data</param>
        protected DatabasesRecord(byte[] record)
        {
            RecordFlags = record[RecordFlagsOffset];
            RecordRevision = (byte)(record[RecordTypeOffset] >> 4);
            RecordType = (RecordType)(record[RecordTypeOffset] & 0x0F);

            m_fieldsOffset = FirstFieldOffset;
            Id = ReadVarULong(record, ref m_fieldsOffset);
            Name = ReadVarString(record, ref m_fieldsOffset);
        }

        /// <summary>
        /// type of the record
        /// </summary>
        public RecordType RecordType
        {
            get;
            set;
        }

        /// <summary>
        /// object id of the record
        /// </summary>
        public ulong Id
        {
            get;
            set;
        }

        /// <summary>
        /// name of the object (e.g. Volume1, Disk1)
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// flags of the record, telling which optional fields are present
        /// </summary>
        protected byte RecordFlags
        {
            get;
            set;
        }

        /// <summary>
        /// revision of the record type (high nibble of the type byte)
        /// </summary>
        protected byte RecordRevision
        {
            get;
            set;
        }

        /// <summary>
        /// method to read a number of variable length: one length byte, then that many bytes big-endian
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static ulong ReadVarULong(byte[] record, ref int offset)
        {
            int length = record[offset++];
            ulong value = 0;
            for (int index = 0; index < length; index++)
                value = (value << 8) | record[offset++];
            return value;
        }

        /// <summary>
        /// method to read a string of variable length: one length byte, then that many ASCII characters
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string ReadVarString(byte[] record, ref int offset)
        {
            int length = record[offset++];
            string value = Encoding.ASCII.GetString(record, offset, length);
            offset += length;
            return value;
        }
    }
}
