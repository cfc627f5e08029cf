/*
 * Tests the HFS+, APFS and ReFS readers end to end. Each test builds disk0.img with a
 * MacAndReFSImages maker and opens a reader through the inherited Open, so raised folders and
 * files land in m_listFolders and m_listFiles; it then lists partitions, scans, or reads. The
 * constructor clears databases before each test and Dispose removes images and databases after it,
 * and xunit runs the tests of one collection one after another, so each test starts from its own
 * image. The private Scan overload opens, lists, scans and runs an optional callback before
 * disposal, and AssertPdfCarved checks the one file raised under Raw Files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using CDT.Storage;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    /// <summary>
    /// The HFS+, APFS and ReFS readers through the factory, as the host drives them: partitions, scans and reads.
    /// </summary>
    [Collection("PhysicalDrive0 image")]
    public class HfsApfsRefsTests : ScanHost, IDisposable
    {
        public HfsApfsRefsTests()
        {
            // Databases left by an earlier test are removed first, so a scan here starts without
            // stored records.
            DiskImages.DeleteDatabases();
        }

        public void Dispose()
        {
            // xunit disposes the instance after each test, pass or fail, so the next test always
            // makes its own disk0.img.
            DiskImages.DeleteImagesAndDatabases();
        }

        [Fact]
        public void HfsPlusPartitionInGptIsListedWithTheVolumeNameAndBlockSize()
        {
            MacAndReFSImages.MakeHfsPlus("disk0.img");
            using (IStorageReader reader = Open())
            {
                PartitionInfo partition = reader.GetPartitions().Single();

                Assert.Equal(FileSystemType.HFSPlus, partition.FileSystemType);
                Assert.Equal(MacAndReFSImages.HfsLabel, partition.PartitionLabel);
                Assert.Equal(DiskImages.PartitionOffset, partition.Offset);
                // In GPT the reported size may fall up to one sector short of the partition's
                // sectors, so a range is allowed; the MBR test below expects the exact size.
                Assert.InRange(partition.TotalSpace, (MacAndReFSImages.HfsPartitionSectors - 1) * 512, MacAndReFSImages.HfsPartitionSectors * 512);
                Assert.Equal(2048, partition.BytesPerCluster);
            }
        }

        [Fact]
        public void HfsPlusPartitionInMbrOfTypeAFIsListedWithTheVolumeNameAndScanned()
        {
            // The true argument makes the MBR layout of the test's name instead of GPT.
            MacAndReFSImages.MakeHfsPlus("disk0.img", true);
            using (IStorageReader reader = Open())
            {
                PartitionInfo partition = reader.GetPartitions().Single();

                Assert.Equal(FileSystemType.HFSPlus, partition.FileSystemType);
                Assert.Equal(MacAndReFSImages.HfsLabel, partition.PartitionLabel);
                Assert.Equal(DiskImages.PartitionOffset, partition.Offset);
                Assert.Equal(MacAndReFSImages.HfsPartitionSectors * 512, partition.TotalSpace);
                Assert.True(Scan(reader, partition));
            }
            // FolderPath ends with the file's own name: the label with "()", the partition folder,
            // the volume label as the root folder, then top.txt. It is read from the collected
            // list after the reader is disposed.
            Assert.Equal(@"\" + MacAndReFSImages.HfsLabel + @"()\Partition(HFS+)\" + MacAndReFSImages.HfsLabel + @"\top.txt", FileNamed("top.txt").FolderPath);
        }

        [Fact]
        public void HfsPlusNormalScanRaisesEachFolderAndFileUnderItsOwnParent()
        {
            MacAndReFSImages.MakeHfsPlus("disk0.img");
            // One minute back and, in the range checks below, one minute ahead, give slack between
            // the image's timestamps and this clock.
            DateTime start = DateTime.UtcNow.AddMinutes(-1);
            Assert.True(Scan(ScanType.NormalScan, null));

            string root = @"\" + MacAndReFSImages.HfsLabel + @"()\Partition(HFS+)\" + MacAndReFSImages.HfsLabel;
            Assert.Contains(m_listFolders, folder => folder.FolderPath == root + @"\dirA\sub" && folder.Name == "sub");
            SysFolder dirB = m_listFolders.Single(folder => folder.FolderPath == root + @"\dirB");
            // The same name in two folders: each file under its own folder with its own size.
            SysFile inA = m_listFiles.Single(file => file.FolderPath == root + @"\dirA\same.txt");
            SysFile inB = m_listFiles.Single(file => file.FolderPath == root + @"\dirB\same.txt");
            Assert.Equal(100, inA.ActualSize);
            Assert.Equal(5000, inB.ActualSize);
            // The file in dirB must point back to dirB's node, not to dirA's folder that holds a
            // file of the same name.
            Assert.Equal(dirB.FolderID.FolderNodeNumber, inB.FileID.ParentFolderID.FolderNodeNumber);
            Assert.NotEqual(inA.FileID.FileNodeNumber, inB.FileID.FileNodeNumber);
            // Every file the image holds is raised, and no file twice.
            Assert.Equal(MacAndReFSImages.HfsFiles().Count, m_listFiles.Count);
            SysFile deep = FileNamed("deep.bin");
            Assert.Equal(root + @"\dirA\sub\deep.bin", deep.FolderPath);
            Assert.InRange(deep.Modified, start, DateTime.UtcNow.AddMinutes(1));
            Assert.InRange(deep.Created, start, DateTime.UtcNow.AddMinutes(1));
        }

        [Fact]
        public void HfsPlusFormattedScanAfterANormalScanOfTheSameReaderAlsoCarvesThePdfIntoRawFiles()
        {
            MacAndReFSImages.MakeHfsPlus("disk0.img");
            using (IStorageReader reader = Open())
            {
                PartitionInfo partition = reader.GetPartitions().Single();
                Assert.True(Scan(reader, partition));
                // Clearing after the normal scan leaves only what the formatted scan raises, so
                // the checks below see that scan alone.
                m_listFiles.Clear();
                Assert.True(Scan(reader, partition, ScanType.FormattedScan));
            }

            // The formatted scan still raises the named files, besides the carved one.
            Assert.Contains(m_listFiles, file => file.FolderPath.EndsWith(@"\dirA\doc.pdf"));
            AssertPdfCarved(@"\Partition(HFS+)\Raw Files\");
        }

        [Fact]
        public void HfsPlusReadReturnsTheBytesOfEveryFileInTheFoldersTheScanRaised()
        {
            MacAndReFSImages.MakeHfsPlus("disk0.img");
            Dictionary<string, byte[]> expected = MacAndReFSImages.HfsFiles();
            int read = 0;
            // The callback runs while the reader is still open, which the reads inside it need.
            Assert.True(Scan(ScanType.NormalScan, reader =>
            {
                // As the host does: the files of each raised folder, listed by its folder id, then read chunk by chunk.
                m_listFiles.Clear();
                // GetFolderFiles raises files into m_listFiles through the handler set in Open, so
                // both loops go over copies rather than the lists being filled.
                foreach (SysFolder folder in m_listFolders.ToList())
                    reader.GetFolderFiles(folder.FolderID);
                foreach (SysFile file in m_listFiles.ToList())
                {
                    // Drops everything up to and including "\label\": with label L,
                    // "\L()\Partition(HFS+)\L\dirA\same.txt" gives "dirA\same.txt"; "\L(" does not
                    // match, and the +2 skips both backslashes. The backslashes are then turned
                    // into slashes to match the keys of HfsFiles.
                    string path = file.FolderPath.Substring(file.FolderPath.IndexOf(@"\" + MacAndReFSImages.HfsLabel + @"\") + MacAndReFSImages.HfsLabel.Length + 2);
                    Assert.Equal(expected[path.Replace('\\', '/')], ReadAll(reader, file));
                    read++;
                }
            }));
            // The count proves every expected file was reached, not only that the files read
            // matched.
            Assert.Equal(expected.Count, read);
        }

        [Fact]
        public void ApfsPartitionInGptIsListedWithTheContainersBlockSize()
        {
            MacAndReFSImages.MakeApfs("disk0.img");
            using (IStorageReader reader = Open())
            {
                PartitionInfo partition = reader.GetPartitions().Single();

                Assert.Equal(FileSystemType.APFS, partition.FileSystemType);
                // APFS takes its label from the GPT partition name, not from a volume name.
                Assert.Equal(MacAndReFSImages.GptName, partition.PartitionLabel);
                Assert.Equal(DiskImages.PartitionOffset, partition.Offset);
                // The partition may be up to one sector short of 128 MiB.
                Assert.InRange(partition.TotalSpace, 128L * 1024 * 1024 - 512, 128L * 1024 * 1024);
                Assert.Equal(4096, partition.BytesPerCluster);
            }
        }

        /// <summary>APFSReader's normal scan is its formatted scan: both carve.</summary>
        [Fact]
        public void ApfsScanCarvesThePdfFromAFreeBlockIntoRawFiles()
        {
            MacAndReFSImages.MakeApfs("disk0.img");
            Assert.True(Scan(ScanType.NormalScan, null));

            // The scan raises the Orphan-Folder next to the carved Raw Files.
            Assert.Contains(m_listFolders, folder => folder.FolderPath.EndsWith(@"\Partition(ApFS)\Orphan-Folder"));
            AssertPdfCarved(@"\Partition(ApFS)\Raw Files\");
        }

        [Fact]
        public void ReFSPartitionInMbrIsListedWithTheLabelOfItsVolumeInformationTable()
        {
            MacAndReFSImages.MakeReFS("disk0.img");
            using (IStorageReader reader = Open())
            {
                PartitionInfo partition = reader.GetPartitions().Single();

                Assert.Equal(FileSystemType.ReFS, partition.FileSystemType);
                Assert.Equal(MacAndReFSImages.ReFSLabel, partition.PartitionLabel);
                Assert.Equal("1122334455667788", partition.PartitionID.ReaderId);
                Assert.Equal(DiskImages.PartitionOffset, partition.Offset);
                Assert.Equal(39L * 1024 * 1024, partition.TotalSpace);
                Assert.Equal(4096, partition.BytesPerCluster);
            }
        }

        /// <summary>ReFSReader's normal scan is its formatted scan: both carve.</summary>
        [Fact]
        public void ReFSScanCarvesThePdfIntoRawFiles()
        {
            MacAndReFSImages.MakeReFS("disk0.img");
            Assert.True(Scan(ScanType.NormalScan, null));

            Assert.Contains(m_listFolders, folder => folder.FolderPath == @"\" + MacAndReFSImages.ReFSLabel + @"()\Partition(ReFS)\Orphan-Folder");
            AssertPdfCarved(@"\Partition(ReFS)\Raw Files\");
        }

        /// <summary>
        /// Lists the partitions, scans the only one, then runs p_actionAfter on the reader before it is disposed.
        /// </summary>
        private bool Scan(ScanType p_enumScanType, Action<IStorageReader> p_actionAfter)
        {
            using (IStorageReader reader = Open())
            {
                // Single fails the test if the image shows anything but one partition.
                bool scanned = Scan(reader, reader.GetPartitions().Single(), p_enumScanType);
                if (p_actionAfter != null)
                    p_actionAfter(reader);
                return scanned;
            }
        }

        private void AssertPdfCarved(string p_strRawFiles)
        {
            // Exactly one file may lie under Raw Files, and its size must be the PDF's.
            SysFile carved = m_listFiles.Single(file => file.FolderPath.Contains(p_strRawFiles));
            Assert.Equal(MacAndReFSImages.Pdf().Length, carved.ActualSize);
            // The folder that holds the carved file must have been raised too: its path plus a
            // backslash and the file's name gives the file's path.
            Assert.Contains(m_listFolders, folder => folder.FolderPath + @"\" + carved.Name == carved.FolderPath);
        }
    }
}
