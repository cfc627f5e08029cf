using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CDT.FileSystemItems;
using CDT.Storage;
using log4net;
using PrinoVex.IO;
using PrinoVex.Storage;
using PrinoVex.Storage.Core.NTFS;

namespace CDT.FileSystemReader
{
    /// <summary>
    /// Hands out the data of a non-resident file chunk after chunk, following the file's data runs.
    /// A chunk is made of whole data runs, at most ConfigurationSettings.DefaultChunckSizeToWrite bytes (the size the
    /// readers cut longer runs to; a single longer run makes one chunk); the caller's counter holds the number of
    /// data runs already handed out.
    /// </summary>
    public class SysFileIOMonitor
    {
        #region Variables

        /// <summary>
        /// Object of Logger
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SysFileIOMonitor));

        private static SysFileIOMonitor m_objInstance;
        private SysFile m_objCurrentSysFile;
        private IStorageReader m_objStorageReaderInstance;
        private SysFile m_objTransferFile;

        #endregion

        #region Constructor

        private SysFileIOMonitor()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The file being read for recovery
        /// </summary>
        public SysFile CurrentSysFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_objCurrentSysFile; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_objCurrentSysFile = value; }
        }

        /// <summary>
        /// The storage reader that reads the file
        /// </summary>
        public IStorageReader StorageReaderInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_objStorageReaderInstance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_objStorageReaderInstance = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the single instance
        /// </summary>
        /// <returns>the instance</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SysFileIOMonitor Instance()
        {
            if (m_objInstance == null)
                m_objInstance = new SysFileIOMonitor();
            return m_objInstance;
        }

        /// <summary>
        /// Forgets the file being read, so that the next read starts at the beginning of a file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            m_objCurrentSysFile = null;
            m_objStorageReaderInstance = null;
            m_objTransferFile = null;
        }

        /// <summary>
        /// Reads the next chunk of a non-resident file: the data runs from numberOfClustersRead on, as many whole runs
        /// as fit in ConfigurationSettings.DefaultChunckSizeToWrite bytes, cut at the file's ActualSize.
        /// A file other than the one read before starts at its first run.
        /// </summary>
        /// <param name="storageReader">Device the file lies on</param>
        /// <param name="file">File whose VMReaderStream holds its List of DataRunAttribute (absolute byte offsets and byte lengths)</param>
        /// <param name="buffer">The chunk read</param>
        /// <param name="numberOfClustersRead">Number of data runs already read; advanced past the runs of this chunk, and set back to 0 when the file is done</param>
        /// <returns>true if a chunk was read, false when the file is done or cannot be read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDataBufferFromNonResidentData(SysStorageReader storageReader, SysFile file, out byte[] buffer, ref long numberOfClustersRead)
        {
            buffer = null;
            try
            {
                if (!IsSameFile(m_objTransferFile, file))
                {
                    m_objTransferFile = file;
                    numberOfClustersRead = 0;
                }

                List<DataRunAttribute> dataRuns = file.VMReaderStream as List<DataRunAttribute>;
                long bytesRead = 0;
                int runIndex = 0;
                if (dataRuns != null)
                {
                    for (; runIndex < numberOfClustersRead && runIndex < dataRuns.Count; runIndex++)
                        bytesRead += dataRuns[runIndex].ClusterLength;
                }
                if (dataRuns == null || runIndex >= dataRuns.Count || bytesRead >= file.ActualSize)
                {
                    m_objTransferFile = null;
                    numberOfClustersRead = 0;
                    return false;
                }

                long chunkSize = 0;
                int lastRunIndex = runIndex;
                do
                {
                    chunkSize += dataRuns[lastRunIndex].ClusterLength;
                    lastRunIndex++;
                }
                while (lastRunIndex < dataRuns.Count && chunkSize + dataRuns[lastRunIndex].ClusterLength <= ConfigurationSettings.DefaultChunckSizeToWrite);
                chunkSize = Math.Min(chunkSize, file.ActualSize - bytesRead);

                buffer = new byte[chunkSize];
                long bufferOffset = 0;
                for (int i = runIndex; i < lastRunIndex && bufferOffset < chunkSize; i++)
                {
                    byte[] runData = null;
                    int runLength = (int)Math.Min(dataRuns[i].ClusterLength, chunkSize - bufferOffset);
                    if (runLength <= 0)
                        continue;
                    if (!storageReader.Read(out runData, dataRuns[i].VCNOffset, runLength))
                    {
                        Logger.Error("Data run at " + dataRuns[i].VCNOffset + " of " + file.Name + " could not be read");
                        buffer = null;
                        m_objTransferFile = null;
                        numberOfClustersRead = 0;
                        return false;
                    }
                    Array.Copy(runData, 0, buffer, bufferOffset, runLength);
                    bufferOffset += runLength;
                }
                numberOfClustersRead = lastRunIndex;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
                buffer = null;
                m_objTransferFile = null;
                numberOfClustersRead = 0;
                return false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tells whether two file objects stand for the same file: the same node number on the same partition reader
        /// </summary>
        private static bool IsSameFile(SysFile p_objFirstFile, SysFile p_objSecondFile)
        {
            if (p_objFirstFile == null || p_objSecondFile == null)
                return false;
            if (ReferenceEquals(p_objFirstFile, p_objSecondFile))
                return true;
            if (p_objFirstFile.FileID == null || p_objSecondFile.FileID == null)
                return false;
            return p_objFirstFile.FileID.FileNodeNumber == p_objSecondFile.FileID.FileNodeNumber
                && ReaderIdOf(p_objFirstFile) == ReaderIdOf(p_objSecondFile);
        }

        private static string ReaderIdOf(SysFile p_objFile)
        {
            return p_objFile.FileID.ParentFolderID?.PartitionID?.ReaderId;
        }

        #endregion
    }
}
