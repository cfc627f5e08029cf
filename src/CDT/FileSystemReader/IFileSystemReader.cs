using CDT.FileSystemItems;

namespace CDT.FileSystemReader
{
    /// <summary>
    /// A reader of one file system on one partition. The storage reader keeps one per partition, scans through it and
    /// lists the objects of a folder through it; the reader raises what it finds through its events.
    /// </summary>
    public interface IFileSystemReader
    {
        /// <summary>
        /// Raised for each file the reader finds.
        /// </summary>
        event DelFileFound eFileFoundEvent;

        /// <summary>
        /// Raised for each folder the reader finds.
        /// </summary>
        event DelFolderFound eFolderFoundEvent;

        /// <summary>
        /// Raised as the scan progresses, with the percentage done.
        /// </summary>
        event UpdatePercent eUpdatePercent;

        /// <summary>
        /// Raised when the reader wants data from the disk.
        /// </summary>
        event DelGetBuffer eGetBufferEvent;

        /// <summary>
        /// Raised when the reader wants the actual offset of a virtual offset.
        /// </summary>
        event DelGetActualOffset eGetActualOffset;

        /// <summary>
        /// Id of the reader (the reader id of its partition).
        /// </summary>
        string ReaderID { get; set; }

        /// <summary>
        /// Offset of the reader's partition on the disk in bytes.
        /// </summary>
        long PartitionOffset { get; set; }

        /// <summary>
        /// Scans the partition's file system for its folders and files, deleted ones included.
        /// </summary>
        /// <param name="p_objScanParams">what to scan</param>
        /// <returns>true if the scan ran</returns>
        bool NormalScan(FSReaderScanParams p_objScanParams);

        /// <summary>
        /// Scans a formatted partition for the remains of folders and files and carves files by signature.
        /// </summary>
        /// <param name="p_objScanParams">what to scan</param>
        /// <returns>true if the scan ran</returns>
        bool FormattedScan(FSReaderScanParams p_objScanParams);

        /// <summary>
        /// Gives the folders and files that a folder holds.
        /// </summary>
        /// <param name="p_objFolderID">the folder</param>
        /// <returns>its folders and files</returns>
        object[] GetFolderObjects(FolderID p_objFolderID);

        /// <summary>
        /// Stops a running scan.
        /// </summary>
        void StopScan();
    }
}
