// Stand-in for the Windows WMI service (System.Management): WMI does not exist on this machine.

namespace System.Management
{
    /// <summary>
    /// A WQL query, e.g. SELECT * FROM Win32_DiskDrive
    /// </summary>
    public class WqlObjectQuery
    {
        /// <summary>
        /// Creates the query from its text
        /// </summary>
        /// <param name="query">WQL text</param>
        public WqlObjectQuery(string query)
        {
            QueryString = query;
        }

        /// <summary>
        /// WQL text of the query
        /// </summary>
        internal string QueryString { get; private set; }
    }
}
