namespace CDT.FileSystemReader
{
    /// <summary>
    /// Handles the progress of a file system reader's scan.
    /// </summary>
    /// <param name="p_intPercent">percentage done</param>
    public delegate void UpdatePercent(int p_intPercent);
}
