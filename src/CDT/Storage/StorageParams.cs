namespace CDT.Storage
{
    /// <summary>
    /// Parameters with which the host creates a storage reader.
    /// </summary>
    public class StorageParams
    {
    }
}
