/*
 * Checks that SysFileIOMonitor hands back a file's non-resident data over repeated calls. The data
 * must follow the order of the file's run list rather than disk order, and the last chunk must be
 * cut at ActualSize. The file and its runs are built by hand over a temp image of seeded bytes, so
 * this class needs no shared collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using PrinoVex.IO;
using PrinoVex.Storage.Core.NTFS;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    public class SysFileIOMonitorTests
    {
        private const int MiB = 1024 * 1024;

        [Fact]
        public void ReturnsAFragmentedFileInOrderAcrossCallsAndStopsAtItsSize()
        {
            // Three runs out of disk order; 20 + 16 MiB do not fit one 30 MiB chunk, 16 + 4 MiB do.
            long[][] runs = { new long[] { 40 * MiB, 20 * MiB }, new long[] { 1 * MiB, 16 * MiB }, new long[] { 20 * MiB, 4 * MiB } };
            // 20 + 16 MiB + 1000 bytes covers the first two runs in full and only 1000 bytes of
            // the third.
            long actualSize = 36 * MiB + 1000;
            // 60 MiB, so that the first run (40 + 20 MiB) ends exactly at the image end.
            byte[] image = SysStorageReaderTests.Pattern(60 * MiB);
            string imagePath = Path.GetTempFileName();
            File.WriteAllBytes(imagePath, image);
            try
            {
                SysFile file = new SysFile();
                file.Name = "fragmented.bin";
                file.FileID = new FileID();
                file.FileID.FileNodeNumber = 42;
                file.ActualSize = actualSize;
                List<DataRunAttribute> dataRuns = new List<DataRunAttribute>();
                foreach (long[] run in runs)
                {
                    DataRunAttribute dataRun = new DataRunAttribute();
                    dataRun.VCNOffset = run[0];
                    dataRun.ClusterLength = run[1];
                    dataRuns.Add(dataRun);
                }
                // The runs are listed in this order, which is not their order on the image.
                file.VMReaderStream = dataRuns;

                using (SysStorageReader reader = new SysStorageReader(imagePath, -1))
                {
                    Assert.True(reader.Open());
                    SysFileIOMonitor monitor = SysFileIOMonitor.Instance();
                    // Instance returns a shared object, so Reset clears any state left from
                    // earlier use before the first call.
                    monitor.Reset();
                    long numberOfClustersRead = 0;
                    MemoryStream recovered = new MemoryStream();
                    byte[] buffer;

                    Assert.True(monitor.GetDataBufferFromNonResidentData(reader, file, out buffer, ref numberOfClustersRead));
                    // 20 MiB fits the chunk, but 20 + 16 = 36 MiB does not, so only the first run
                    // comes back and the counter reads 1.
                    Assert.Equal(20 * MiB, buffer.Length);
                    Assert.Equal(1, numberOfClustersRead);
                    recovered.Write(buffer, 0, buffer.Length);

                    Assert.True(monitor.GetDataBufferFromNonResidentData(reader, file, out buffer, ref numberOfClustersRead));
                    // 16 + 4 MiB fits, but the size cap keeps only 1000 bytes of the third run;
                    // the counter reaches 3.
                    Assert.Equal(16 * MiB + 1000, buffer.Length);
                    Assert.Equal(3, numberOfClustersRead);
                    recovered.Write(buffer, 0, buffer.Length);

                    // Once the data is used up, the call returns false and the counter is set back
                    // to 0.
                    Assert.False(monitor.GetDataBufferFromNonResidentData(reader, file, out buffer, ref numberOfClustersRead));
                    Assert.Equal(0, numberOfClustersRead);

                    // The expected bytes take each run's VCNOffset and ClusterLength as a byte
                    // position and length in the image.
                    MemoryStream expected = new MemoryStream();
                    expected.Write(image, 40 * MiB, 20 * MiB);
                    expected.Write(image, 1 * MiB, 16 * MiB);
                    expected.Write(image, 20 * MiB, 1000);
                    Assert.True(expected.ToArray().SequenceEqual(recovered.ToArray()));
                }
            }
            finally
            {
                File.Delete(imagePath);
            }
        }
    }
}
