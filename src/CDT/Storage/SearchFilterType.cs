namespace CDT.Storage
{
    /// <summary>
    /// Which time of a file a search compares with its date window. The first value is always EVERYTHING.
    /// </summary>
    public enum SearchFilterType
    {
        /// <summary>No date window: match by name only.</summary>
        EVERYTHING = 0,

        /// <summary>Compare the creation time.</summary>
        CREATIONTIME = 1,

        /// <summary>Compare the last modification time.</summary>
        MODIFIEDTIME = 2,

        /// <summary>Compare the last access time.</summary>
        LASTACCESS = 3
    }
}
