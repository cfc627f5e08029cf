// ReSharper disable once CheckNamespace
namespace Storage.Dynamic.Database
{
    /// <summary>
    /// Not a flags enum: Commit (0x03) equals Clean | Change bitwise, so compare states for
    /// equality rather than testing bits.
    /// </summary>
    public enum DatabaseHeaderUpdateStatus : ushort
    {
        Clean   = 0x01,
        Change  = 0x02,
        Commit  = 0x03,
        Abort   = 0x04,
        New     = 0x05,
        Stale   = 0x06,
        Offline = 0x08
    }

    /// <summary>
    /// Implicit values: ActivePendingDeletion is 1 and PendingActivation is 2.
    /// </summary>
    public enum DatabaseRecordUpdateStatus : ushort
    {
        Active = 0,
        ActivePendingDeletion,
        PendingActivation
    }

    public enum RecordType : byte
    {
        None      = 0,
        Volume    = 1,
        Component = 2,
        Extent    = 3,
        Disk      = 4,
        DiskGroup = 5
    }
}
