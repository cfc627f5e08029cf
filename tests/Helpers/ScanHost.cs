using System.Collections.Generic;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using CDT.Storage;
using Xunit;

namespace PrinoVex.Storage.Tests.Helpers
{
    /// <summary>
    /// The host's side of a test class: a reader made through the factory whose raised folders and files are collected,
    /// a scan of one partition, and a file's bytes read as the host reads them. xunit makes a new instance per test, so
    /// each test starts with empty lists.
    /// </summary>
    public abstract class ScanHost
    {
        /// <summary>The folders that the readers made by <see cref="Open"/> raised.</summary>
        protected readonly List<SysFolder> m_listFolders = new List<SysFolder>();

        /// <summary>The files that the readers made by <see cref="Open"/> raised.</summary>
        protected readonly List<SysFile> m_listFiles = new List<SysFile>();

        /// <summary>
        /// Creates a reader through the factory, as the host does, whose raised folders and files go to m_listFolders
        /// and m_listFiles.
        /// </summary>
        protected IStorageReader Open()
        {
            // Uses default StorageParams, so every test gets the reader the factory gives the
            // host, not one built directly.
            IStorageReader reader = new StorageReaderFactory().CreateInstance(new StorageParams());
            // The handlers only append, so raised items pile up across every scan or listing made
            // with this reader. A test that wants one call's items must clear the lists first.
            reader.eFolderFound += folder => m_listFolders.Add(folder);
            reader.eFileFound += file => m_listFiles.Add(file);
            return reader;
        }

        /// <summary>
        /// Scans the partition, a normal scan unless another type is given.
        /// </summary>
        protected static bool Scan(IStorageReader p_objReader, PartitionInfo p_objPartition, ScanType p_enumScanType = ScanType.NormalScan)
        {
            return p_objReader.Scan(new FSReaderScanParams { CurrentPartitionInfoToScan = p_objPartition, ScanType = p_enumScanType });
        }

        /// <summary>
        /// Reads a file's bytes as the host does: chunk after chunk up to its size, since NTFS gives resident data whole on
        /// every call. Past the end of data that is not resident the reader must give nothing more (0, or -1 for an
        /// offset past the end).
        /// </summary>
        protected static byte[] ReadAll(IStorageReader p_objReader, SysFile p_objFile)
        {
            MemoryStream recovered = new MemoryStream();
            byte[] buffer;
            int length;
            // The offset is the count of bytes recovered so far. The size bound is what stops
            // resident data, which comes back whole on every call: a 700-byte resident file is
            // read once and the loop ends at 700. A result of 0 or less also ends the loop.
            while (recovered.Length < p_objFile.ActualSize && (length = p_objReader.Read(p_objFile.FileID, out buffer, recovered.Length, 0)) > 0)
                recovered.Write(buffer, 0, length);
            // Skipped for resident data, because another call would return it all again.
            if (!p_objFile.IsDataResident)
                Assert.True(p_objReader.Read(p_objFile.FileID, out buffer, recovered.Length, 0) <= 0);
            return recovered.ToArray();
        }

        /// <summary>
        /// The one raised file of that name.
        /// </summary>
        protected SysFile FileNamed(string p_strName)
        {
            // Single throws if no raised file has that name or if more than one does.
            return m_listFiles.Single(file => file.Name == p_strName);
        }

        /// <summary>
        /// The one raised folder of that name.
        /// </summary>
        protected SysFolder FolderNamed(string p_strName)
        {
            return m_listFolders.Single(folder => folder.Name == p_strName);
        }
    }
}
