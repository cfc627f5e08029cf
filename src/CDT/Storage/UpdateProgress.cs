namespace CDT.Storage
{
    /// <summary>
    /// Handles the progress of the storage reader's scan.
    /// </summary>
    /// <param name="p_intPercent">percentage done</param>
    public delegate void UpdateProgress(int p_intPercent);
}
