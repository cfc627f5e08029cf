using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CDT.FileSystemItems
{
    /// <summary>
    /// A file found by a file system reader: its identity, names, sizes, times and where its data lies.
    /// </summary>
    public class SysFile : ICloneable
    {
        /// <summary>
        /// Node number of the file and the folder that holds it.
        /// </summary>
        public FileID FileID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Name of the file.
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Short (8.3) name of the file, where the file system has one.
        /// </summary>
        public string ShortName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Paths under which the file is found.
        /// </summary>
        public List<string> FilePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Path of the folder that holds the file.
        /// </summary>
        public string FolderPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Path of the file once it is saved by the host.
        /// </summary>
        public string SavedFilePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Size of the file's data in bytes.
        /// </summary>
        public long ActualSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Bytes the file takes on the disk (whole clusters).
        /// </summary>
        public long SizeOnDisk
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Attribute flags of the file as the file system stores them.
        /// </summary>
        public int Attributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the file was created.
        /// </summary>
        public DateTime Created
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the file was last modified.
        /// </summary>
        public DateTime Modified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the file was last accessed.
        /// </summary>
        public DateTime LastAccess
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Whether the file is deleted.
        /// </summary>
        public bool Deleted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Whether the file's data lies inside its file record.
        /// </summary>
        public bool IsDataResident
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Where the reader finds the file (start cluster or record offset).
        /// </summary>
        public object ReaderStream
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Where the file's data lies: its data runs, or the offset of resident data.
        /// </summary>
        public object VMReaderStream
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Makes a member-wise copy of the file that has its own FileID, so that the copy can be given another parent folder.
        /// </summary>
        /// <returns>the copy</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            SysFile copy = (SysFile)MemberwiseClone();
            if (FileID != null)
            {
                copy.FileID = new FileID();
                copy.FileID.FileNodeNumber = FileID.FileNodeNumber;
                if (FileID.ParentFolderID != null)
                {
                    copy.FileID.ParentFolderID = new FolderID();
                    copy.FileID.ParentFolderID.ReaderID = FileID.ParentFolderID.ReaderID;
                    copy.FileID.ParentFolderID.PartitionID = FileID.ParentFolderID.PartitionID;
                    copy.FileID.ParentFolderID.FolderNodeNumber = FileID.ParentFolderID.FolderNodeNumber;
                }
            }
            return copy;
        }
    }
}
