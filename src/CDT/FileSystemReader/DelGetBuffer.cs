namespace CDT.FileSystemReader
{
    /// <summary>
    /// Gives a file system reader data from the disk.
    /// </summary>
    /// <param name="p_btBuffer">the data read</param>
    /// <param name="p_lngOffset">offset on the disk in bytes</param>
    /// <param name="p_intSize">number of bytes to read</param>
    /// <returns>true if the data was read</returns>
    public delegate bool DelGetBuffer(out byte[] p_btBuffer, long p_lngOffset, int p_intSize);
}
