// Stand-in for a device query (the drive's rotation-rate query), which a disk image or a block device opened as a file
// cannot answer.

using System.Runtime.CompilerServices;

namespace CDT.Utilities
{
    /// <summary>
    /// Queries about the kind of a physical drive
    /// </summary>
    public static class PhysicalDriveType
    {
        /// <summary>
        /// Tells whether the drive reports a nominal media rotation rate of "non-rotating", i.e. is a solid state drive.
        /// The devices read here are disk images and block devices opened as files, which cannot answer the
        /// drive query, so they count as not solid state.
        /// </summary>
        /// <param name="p_strDrive">Device name, e.g. \\.\PHYSICALDRIVE0</param>
        /// <returns>false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasNominalMediaRotationRate(string p_strDrive)
        {
            return false;
        }
    }
}
