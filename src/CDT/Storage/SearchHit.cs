namespace CDT.Storage
{
    /// <summary>
    /// Handles an item that a search found: a SysFile or an EDBFile.
    /// </summary>
    /// <param name="p_objFound">the item found</param>
    public delegate void SearchHit(object p_objFound);
}
