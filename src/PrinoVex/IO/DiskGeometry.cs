namespace PrinoVex.IO
{
    /// <summary>
    /// Geometry of a physical drive, as the drive reports it (Win32 DISK_GEOMETRY)
    /// </summary>
    public struct DiskGeometry
    {
        /// <summary>
        /// Media type of the drive (Win32 MEDIA_TYPE); key into DLLImportClass.MediaDetails
        /// </summary>
        public int MediaType;
    }
}
