using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CDT.Storage
{
    /// <summary>
    /// What a search looks for: the folders to search, the text of the names and the date window.
    /// </summary>
    public class SearchReaderParams
    {
        /// <summary>
        /// Folders (SysFolder) to search.
        /// </summary>
        public List<object> FoldersToSearch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Start of the date window.
        /// </summary>
        public DateTime From
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// End of the date window.
        /// </summary>
        public DateTime To
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Which time of a file the date window is compared with.
        /// </summary>
        public SearchFilterType FilterType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Text that a file's name has to contain.
        /// </summary>
        public string TextToSearch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
