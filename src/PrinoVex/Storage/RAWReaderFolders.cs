using System.Collections.Generic;
using System.Linq;
using CDT.FileSystemItems;
using System.Runtime.CompilerServices;

namespace PrinoVex.Storage
{
    /// <summary>
    /// Partition offset and folder listing of the raw reader
    /// </summary>
    internal partial class RAWReader
    {
        /// <summary>
        /// Gets or sets the absolute offset of the partition on the disk
        /// </summary>
        public long PartitionOffset
        {
            get { return _currentPartitionInfo.Offset; }
            // Reading the offset needs the partition info to exist already. Setting it creates the
            // info on first use, so the offset can be assigned before any partition is loaded.
            set
            {
                if (_currentPartitionInfo == null)
                    _currentPartitionInfo = new PartitionInfo();
                _currentPartitionInfo.Offset = value;
            }
        }

        /// <summary>
        /// Gets the folders and files that the scan found in the given folder, and raises the storage reader's file found event for each file of it
        /// </summary>
        /// <param name="p_objFolderID">Folder whose items are wanted</param>
        /// <returns>the folder's items; null if the scan found none</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] GetFolderObjects(FolderID p_objFolderID)
        {
            // The stop flag is cleared on entry so that a stop left over from an earlier scan does
            // not cut this listing short. It is cleared again on exit so that a stop during the
            // listing does not carry into the next call.
            _isStopScan = false;
            object[] folderObjects = null;
            if (_allFolders != null && _allFolders.Count > 0)
            {
                // The folder number must be registered; an unknown number makes the indexer throw
                // KeyNotFoundException.
                Dictionary<long, object> folderItems = _allFolders[p_objFolderID.FolderNodeNumber];
                foreach (object item in folderItems.Values)
                {
                    if (_isStopScan)
                        break;
                    if (item is SysFile)
                        _storageReaderInstance.FileSystemReader_eFileFoundEvent(item as SysFile);
                }
                // An empty folder gives null, not an empty array.
                if (folderItems.Values.Count > 0)
                    folderObjects = folderItems.Values.ToArray();
            }
            _isStopScan = false;
            return folderObjects;
        }
    }
}
