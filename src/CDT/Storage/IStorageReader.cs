using System;
using System.Collections.Generic;
using CDT.FileSystemItems;
using CDT.FileSystemReader;

namespace CDT.Storage
{
    /// <summary>
    /// The storage reader that the host gets from the factory: it lists the partitions of the disks, scans them, lists
    /// folders, gives file details, reads file data and searches; what it finds reaches the host through its events.
    /// </summary>
    public interface IStorageReader : IDisposable
    {
        /// <summary>
        /// Raised for each file found.
        /// </summary>
        event FileFound eFileFound;

        /// <summary>
        /// Raised for each folder found.
        /// </summary>
        event FolderFound eFolderFound;

        /// <summary>
        /// Raised for each partition found.
        /// </summary>
        event PartitionFound ePartitionFound;

        /// <summary>
        /// Raised as a scan progresses, with the percentage done.
        /// </summary>
        event UpdateProgress eUpdatePercent;

        /// <summary>
        /// Raised for each item that Search finds.
        /// </summary>
        event SearchHit hp;

        /// <summary>
        /// Lists the partitions of all disks.
        /// </summary>
        /// <returns>the partitions</returns>
        PartitionInfo[] GetPartitions();

        /// <summary>
        /// Scans one partition, or all partitions when none is given.
        /// </summary>
        /// <param name="p_objScanParams">what to scan</param>
        /// <returns>true if the scan ran</returns>
        bool Scan(FSReaderScanParams p_objScanParams);

        /// <summary>
        /// Stops a running scan.
        /// </summary>
        void StopScan();

        /// <summary>
        /// Raises the files of a folder.
        /// </summary>
        /// <param name="p_objFolderID">the folder</param>
        /// <returns>true if the folder was read</returns>
        bool GetFolderFiles(FolderID p_objFolderID);

        /// <summary>
        /// Raises the files of a folder, giving them the folder's path.
        /// </summary>
        /// <param name="p_objFolderID">the folder</param>
        /// <param name="FolderPath">path of the folder</param>
        /// <returns>true if the folder was read</returns>
        bool GetFolderFiles(FolderID p_objFolderID, string FolderPath);

        /// <summary>
        /// Gives the details of files by their ids.
        /// </summary>
        /// <param name="p_objFileIDs">ids of the files</param>
        /// <returns>the files</returns>
        SysFile[] GetFiles(FileID[] p_objFileIDs);

        /// <summary>
        /// Gives the details of files by their ids and paths.
        /// </summary>
        /// <param name="p_listFileIDsPath">ids of the files with their paths</param>
        /// <returns>the files</returns>
        SysFile[] GetFiles(List<KeyValuePair<FileID, string>> p_listFileIDsPath);

        /// <summary>
        /// Reads the next chunk of a file's data.
        /// </summary>
        /// <param name="p_objFileID">id of the file</param>
        /// <param name="p_btBuffer">the data read</param>
        /// <param name="p_lngOffset">offset in the file</param>
        /// <param name="p_intSize">number of bytes wanted</param>
        /// <returns>number of bytes read</returns>
        int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize);

        /// <summary>
        /// Reads the next chunk of a file's data, the file being known by its path too.
        /// </summary>
        /// <param name="p_objFileID">id of the file</param>
        /// <param name="p_btBuffer">the data read</param>
        /// <param name="p_lngOffset">offset in the file</param>
        /// <param name="p_intSize">number of bytes wanted</param>
        /// <param name="FilePath">path of the file</param>
        /// <returns>number of bytes read</returns>
        int Read(FileID p_objFileID, out byte[] p_btBuffer, long p_lngOffset, int p_intSize, string FilePath);

        /// <summary>
        /// Searches the given folders for files by name and by a date window.
        /// </summary>
        /// <param name="p_objSearchReaderParams">what to search</param>
        void Search(SearchReaderParams p_objSearchReaderParams);
    }
}
