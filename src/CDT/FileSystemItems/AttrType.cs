namespace CDT.FileSystemItems
{
    /// <summary>
    /// Attribute flags that are tested against the int Attributes of a file or folder.
    /// </summary>
    public static class AttrType
    {
        /// <summary>
        /// The item is an index view (NTFS file name flag 0x20000000).
        /// </summary>
        public const int IndexedAttr = 0x20000000;
    }
}
