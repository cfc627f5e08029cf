using Storage.Dynamic.Database.Records;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Storage.Dynamic.Database
{
    /// <summary>
    /// Look-ups in the records of the LDM database
    /// </summary>
    public static class VolumeManagerDatabase
    {
        /// <summary>
        /// method to find the components of a volume
        /// </summary>
        /// <param name="volumeId">id of the volume</param>
        /// <param name="componentRecords">all component records</param>
        /// <returns>the components of that volume</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ComponentRecord> FindComponentsByVolumeID(ulong volumeId, List<ComponentRecord> componentRecords)
        {
            return componentRecords.FindAll(componentRecord => componentRecord.VolumeId == volumeId);
        }
    }
}
