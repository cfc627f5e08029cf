namespace CDT.FileSystemReader
{
    /// <summary>
    /// Gives a file system reader the actual offset of a virtual offset.
    /// </summary>
    /// <param name="p_lngVirtualOffset">the virtual offset</param>
    /// <returns>the actual offset</returns>
    public delegate long DelGetActualOffset(long p_lngVirtualOffset);
}
