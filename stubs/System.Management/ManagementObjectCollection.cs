// Stand-in for the Windows WMI service (System.Management): WMI does not exist on this machine.

using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// The objects a query answered
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_lstObjects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            m_lstObjects = objects;
        }

        /// <summary>
        /// Enumerates the objects
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_lstObjects.GetEnumerator();
        }
    }
}
