using System;
using Utilities;

namespace Storage.Dynamic.Database.Records
{
    /// <summary>
    /// Disk record of the LDM database
    /// </summary>
    public class DiskRecord : DatabasesRecord
    {
        /// <summary>
        /// revision 3 stores the disk GUID as a string, revision 4 as 16 bytes
        /// </summary>
        private const byte GuidStringRevision = 3;

        /// <summary>
        /// constructor parsing a disk record
        /// </summary>
        /// <param name="record">the record: VBLK header followed by the record data</param>
        internal DiskRecord(byte[] record) : base(record)
        {
            int offset = m_fieldsOffset;
            if (RecordRevision == GuidStringRevision)
            {
                Guid diskGuid;
                Guid.TryParse(ReadVarString(record, ref offset), out diskGuid);
                DiskGuid = diskGuid;
            }
            else
            {
                DiskGuid = BigEndianConverter.ToGuid(record, offset);
            }
        }

        /// <summary>
        /// GUID of the disk, as its private header names it
        /// </summary>
        public Guid DiskGuid
        {
            get;
            set;
        }
    }
}
