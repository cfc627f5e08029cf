using System;
using System.Runtime.CompilerServices;

namespace CDT.FileSystemItems
{
    /// <summary>
    /// An EDB item that a reader can list among the objects of a folder; Search matches it by name and times.
    /// </summary>
    public class EDBFile
    {
        /// <summary>
        /// Name of the item.
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the item was created.
        /// </summary>
        public DateTime Created
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the item was last modified.
        /// </summary>
        public DateTime Modified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Time the item was last accessed.
        /// </summary>
        public DateTime LastAccess
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
