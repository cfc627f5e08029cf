// Stand-in for the Windows WMI service (System.Management): WMI does not exist on this machine.

using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// One WMI object: its properties by name
    /// </summary>
    public class ManagementObject
    {
        private readonly Dictionary<string, object> m_dictProperties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            m_dictProperties = properties;
        }

        /// <summary>
        /// Value of a property; null if the object has no such property
        /// </summary>
        /// <param name="propertyName">Property name, e.g. DeviceID</param>
        public object this[string propertyName]
        {
            get
            {
                object value;
                return m_dictProperties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }
}
