namespace CDT.Storage
{
    /// <summary>
    /// Makes the storage reader that the host drives.
    /// </summary>
    public abstract class IStorageFactory
    {
        /// <summary>
        /// Creates a storage reader.
        /// </summary>
        /// <param name="p_objStorageParams">parameters of the storage reader</param>
        /// <returns>the storage reader</returns>
        public abstract IStorageReader CreateInstance(StorageParams p_objStorageParams);
    }
}
