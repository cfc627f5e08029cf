using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CDT.FileSystemItems
{
    /// <summary>
    /// A folder found by a file system reader.
    /// </summary>
    public class SysFolder : ICloneable
    {
        /// <summary>
        /// Identity of the folder: reader, partition and node number.
        /// </summary>
        public FolderID FolderID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Node number of the parent folder.
        /// </summary>
        public long ParentFolderID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Name of the folder.
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Short (8.3) name of the folder, where the file system has one.
        /// </summary>
        public string ShortName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Path of the folder.
        /// </summary>
        public string FolderPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Kind of the folder.
        /// </summary>
        public SysFolderType FolderType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Node numbers and names of the folders on the path to this folder.
        /// </summary>
        public Dictionary<long, string> PathSequence
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Attribute flags of the folder as the file system stores them.
        /// </summary>
        public int Attributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the folder was created.
        /// </summary>
        public DateTime Created
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the folder was last modified.
        /// </summary>
        public DateTime Modified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the folder was last accessed.
        /// </summary>
        public DateTime LastAccess
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Whether the folder is deleted.
        /// </summary>
        public bool Deleted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Whether the folder holds any item.
        /// </summary>
        public bool ContainItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Makes a member-wise copy of the folder.
        /// </summary>
        /// <returns>the copy</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
