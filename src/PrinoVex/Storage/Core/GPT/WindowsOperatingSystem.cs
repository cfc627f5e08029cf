using System.Management;
using System.Runtime.CompilerServices;

namespace PrinoVex.Storage.Core.GPT
{
    /// <summary>
    /// To Get The Windows OS Info
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
    public sealed class WindowsOperatingSystem
    {
    }
}
