namespace CDT.FileSystemItems
{
    /// <summary>
    /// Attribute flags of a file or folder.
    /// </summary>
    public enum Attributes
    {
        /// <summary>The item is hidden.</summary>
        HiddenFile = 0x02
    }
}
