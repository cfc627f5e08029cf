using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Storage.Dynamic.Database.Records
{
    /// <summary>
    /// Component record of the LDM database: one plex of a volume, made of extents
    /// </summary>
    public class ComponentRecord : DatabasesRecord
    {
        /// <summary>
        /// constructor parsing a component record
        /// </summary>
        /// <param name="record">the record: VBLK header followed by the record data</param>
        internal ComponentRecord(byte[] record) : base(record)
        {
            int offset = m_fieldsOffset;
            ReadVarString(record, ref offset);      // state: "ACTIVE"
            ExtentLayout = (ExtentLayoutName)record[offset];
            offset += 1;
            offset += 4;                            // component flags
            NumberOfExtents = (uint)ReadVarULong(record, ref offset);
            offset += 16;                           // commit transaction id and zeros
            VolumeId = ReadVarULong(record, ref offset);
        }

        /// <summary>
        /// layout of the component's extents: striped, concatenated or RAID-5
        /// </summary>
        public ExtentLayoutName ExtentLayout
        {
            get;
            set;
        }

        /// <summary>
        /// number of extents of the component
        /// </summary>
        public uint NumberOfExtents
        {
            get;
            set;
        }

        /// <summary>
        /// id of the volume the component belongs to
        /// </summary>
        public ulong VolumeId
        {
            get;
            set;
        }

        /// <summary>
        /// method to find the extents of a component
        /// </summary>
        /// <param name="componentId">id of the component</param>
        /// <param name="extentRecords">all extent records</param>
        /// <returns>the extents of that component</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ExtentRecord> FindExtentsByComponentID(ulong componentId, List<ExtentRecord> extentRecords)
        {
            return extentRecords.FindAll(extentRecord => extentRecord.ComponentId == componentId);
        }
    }
}
