using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using PrinoVex.Storage;

namespace PrinoVex.IO
{
    /// <summary>
    /// Windows calls and the names of the drive media types
    /// </summary>
    public class DLLImportClass
    {
        #region Variables

        private static DLLImportClass m_objInstance;
        private readonly Dictionary<int, string> m_dictMediaDetails;

        #endregion

        #region Constructor

        /// <summary>
        /// Only keys 0, 11 and 12 are filled, so any other media type misses. Look it up with
        /// TryGetValue.
        /// </summary>
        private DLLImportClass()
        {
            m_dictMediaDetails = new Dictionary<int, string>();
            m_dictMediaDetails.Add(0, "Format is unknown");
            m_dictMediaDetails.Add(11, Common.RemovableMediumTypeLabel);
            m_dictMediaDetails.Add(12, "Fixed hard disk media");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the single instance
        /// </summary>
        /// <returns>the instance</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DLLImportClass Instance()
        {
            // Made on the first call and then kept for the life of the process.
            if (m_objInstance == null)
                m_objInstance = new DLLImportClass();
            return m_objInstance;
        }

        /// <summary>
        /// Display names of the drive media types (Win32 MEDIA_TYPE: Unknown, RemovableMedia, FixedMedia)
        /// </summary>
        public Dictionary<int, string> MediaDetails
        {
            // Every call returns the same dictionary, so a change made by one caller is seen by
            // all.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_dictMediaDetails; }
        }

        /// <summary>
        /// Retrieves the drive letters and mounted folder paths of a volume (kernel32)
        /// </summary>
        /// <param name="lpszVolumeName">Volume GUID path, \\?\Volume{GUID}\</param>
        /// <param name="lpszVolumePathNames">Buffer that receives the paths</param>
        /// <param name="cchBufferLength">Length of the buffer in characters</param>
        /// <param name="lpcchReturnLength">Length needed or written, in characters</param>
        /// <returns>true on success</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetVolumePathNamesForVolumeNameW(string lpszVolumeName, [Out] char[] lpszVolumePathNames, uint cchBufferLength, ref uint lpcchReturnLength);

        #endregion
    }
}
