using System;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using log4net;

namespace PrinoVex.IO
{
    /// <summary>
    /// Reads raw bytes from a storage device opened read-only: a disk image file or a block device.
    /// A device name such as \\.\PhysicalDrive0 is pointed at an image by the appSettings key of that name;
    /// a name without such a key is opened as a path.
    /// </summary>
    public class SysStorageReader : ISysReader
    {
        #region Variables

        /// <summary>
        /// Object of Logger
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SysStorageReader));

        private readonly object m_objReadLock = new object();
        private readonly string m_strName;
        private long m_longSize;
        private uint m_uintDiskSignature;
        private FileStream m_objDeviceStream;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the reader for a device
        /// </summary>
        /// <param name="p_strName">Device name (e.g. \\.\PhysicalDrive0) or path of the device</param>
        /// <param name="p_longSize">Size of the device in bytes, -1 when it is to be learned from the device</param>
        public SysStorageReader(string p_strName, long p_longSize)
        {
            m_strName = p_strName;
            m_longSize = p_longSize;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Device name as given to the constructor
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_strName; }
        }

        /// <summary>
        /// Size of the device in bytes
        /// </summary>
        public long Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_longSize; }
        }

        /// <summary>
        /// Disk signature read from the MBR (offset 440)
        /// </summary>
        public uint DiskSignature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_uintDiskSignature; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_uintDiskSignature = value; }
        }

        /// <summary>
        /// Drive geometry of the device; null, as an image or a block device opened as a file cannot report one
        /// </summary>
        public DiskGeometry? DiskGeometry
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the device read-only
        /// </summary>
        /// <returns>true if the device is open, false if it is not there or cannot be opened</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Open()
        {
            if (m_objDeviceStream != null)
                return true;
            try
            {
                string devicePath = ConfigurationManager.AppSettings[m_strName];
                if (string.IsNullOrEmpty(devicePath))
                    devicePath = m_strName;
                if (!File.Exists(devicePath))
                    return false;

                m_objDeviceStream = new FileStream(devicePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (m_longSize == -1)
                    m_longSize = m_objDeviceStream.Seek(0, SeekOrigin.End);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Device " + m_strName + " could not be opened: " + ex.Message);
                Close();
                return false;
            }
        }

        /// <summary>
        /// Reads bytes from the device. The buffer always has the size asked for: it holds the device's bytes
        /// from the offset on, and zeroes for the part that lies past the end of the device.
        /// </summary>
        /// <param name="dataBuffer">Bytes read</param>
        /// <param name="offset">Absolute byte offset on the device</param>
        /// <param name="size">Number of bytes to read</param>
        /// <returns>true if bytes were read from the device, false if the offset lies past its end or the read failed</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Read(out byte[] dataBuffer, long offset, int size)
        {
            dataBuffer = new byte[size > 0 ? size : 0];
            if (m_objDeviceStream == null || size <= 0 || offset < 0)
                return false;
            try
            {
                int bytesRead = 0;
                lock (m_objReadLock)
                {
                    m_objDeviceStream.Seek(offset, SeekOrigin.Begin);
                    int count = 0;
                    while (bytesRead < size && (count = m_objDeviceStream.Read(dataBuffer, bytesRead, size - bytesRead)) > 0)
                        bytesRead += count;
                }
                return bytesRead > 0;
            }
            catch (Exception ex)
            {
                Logger.Error("Read of " + size + " bytes at " + offset + " on " + m_strName + " failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Closes the device
        /// </summary>
        /// <returns>true</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Close()
        {
            lock (m_objReadLock)
            {
                if (m_objDeviceStream != null)
                    m_objDeviceStream.Dispose();
                m_objDeviceStream = null;
            }
            return true;
        }

        /// <summary>
        /// Closes the device
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Close();
        }

        #endregion
    }
}
