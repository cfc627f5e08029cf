/*
 * Runs formatted scans over disk images built by DiskImages and checks what the scan lists and
 * reads back. It covers deleted files and folders left in the file system's own structures, files
 * carved from free clusters into per-type folders under "Raw Files", directory remains outside any
 * known folder, and NTFS remains inside a FAT partition. Each test builds disk0.img, then
 * FormattedScan clears earlier databases and result lists, opens a reader, scans the first
 * partition and hands the reader to the test's checks. A finally block removes the images and
 * databases after every test.
 */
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
    /// xUnit runs classes that share this collection name one after another, since they use the
    /// same image file.
    /// </summary>
    [Collection("PhysicalDrive0 image")]
    public class FormattedScanTests : ScanHost
    {
        private const string Image = "disk0.img";

        /// <summary>
        /// Creates a reader through the factory, runs a formatted scan of the first partition of disk0.img (what an
        /// earlier scan raised forgotten) and hands the reader to p_actionCheck.
        /// </summary>
        private void FormattedScan(System.Action<IStorageReader> p_actionCheck)
        {
            DiskImages.DeleteDatabases();
            // Emptied before each scan so a repeated scan's entries do not add to the last one's,
            // which the Single lookups below would reject.
            m_listFolders.Clear();
            m_listFiles.Clear();
            using (IStorageReader reader = Open())
            {
                Assert.True(Scan(reader, reader.GetPartitions()[0], ScanType.FormattedScan));
                p_actionCheck(reader);
            }
        }

        /// <summary>
        /// Reads a found file's bytes as the host does: its details by id (GetFiles), then Read chunk by chunk.
        /// </summary>
        private static byte[] ReadAllFromDetails(IStorageReader p_objReader, SysFile p_objFile)
        {
            // GetFiles is asked for one id and its first result is read, so the bytes come from
            // the details the reader looks up, not from the listed SysFile.
            return ReadAll(p_objReader, p_objReader.GetFiles(new[] { p_objFile.FileID })[0]);
        }

        [Theory]
        [InlineData("FAT16")]
        [InlineData("FAT32")]
        [InlineData("exFAT")]
        [InlineData("NTFS")]
        public void FormattedScanFindsRemainsAndCarvesFilesByteForByteTwice(string p_strFileSystem)
        {
            if (p_strFileSystem == "FAT16" || p_strFileSystem == "FAT32")
                DiskImages.MakeFormattedFat(Image, p_strFileSystem == "FAT16" ? 16 : 32);
            else if (p_strFileSystem == "exFAT")
                DiskImages.MakeFormattedExFat(Image);
            else
                DiskImages.MakeFormattedNtfs(Image);
            try
            {
                // Two full scans of the same image, each starting from deleted databases, must
                // give the same results.
                for (int scan = 0; scan < 2; scan++)
                {
                    FormattedScan(reader =>
                    {
                        SysFile remains = FileNamed("LongName_b.bin");
                        Assert.True(remains.Deleted);
                        Assert.Equal(DiskImages.RemainsFile(), ReadAllFromDetails(reader, remains));
                        // The NTFS image holds LongName_b.bin in its root with no Gone folder, so
                        // only the other file systems check the folder link.
                        if (p_strFileSystem != "NTFS")
                        {
                            SysFolder gone = FolderNamed("Gone");
                            Assert.True(gone.Deleted);
                            Assert.Equal(gone.FolderID.FolderNodeNumber, remains.FileID.ParentFolderID.FolderNodeNumber);
                            Assert.EndsWith(@"\Gone\LongName_b.bin", remains.FolderPath);
                            // The exFAT image is written without RemainsModified, so only FAT
                            // compares the modification time.
                            if (p_strFileSystem != "exFAT")
                                Assert.Equal(DiskImages.RemainsModified, remains.Modified);
                        }

                        Assert.Contains(m_listFolders, folder => folder.Name == "Raw Files" && folder.FolderID.FolderNodeNumber == -2);
                        foreach (KeyValuePair<string, byte[]> carved in DiskImages.CarvedFiles())
                        {
                            // Exactly one file per type folder is expected, and its bytes must
                            // equal the carved file, so the carved extent has to end at the
                            // trailer instead of running into the zero fill behind it.
                            SysFile file = m_listFiles.Single(found => found.FolderPath.Contains(@"\Raw Files\" + carved.Key + @"\"));
                            SysFolder folder = m_listFolders.Single(found => found.FolderID.FolderNodeNumber == file.FileID.ParentFolderID.FolderNodeNumber);
                            Assert.Equal(carved.Key, folder.Name);
                            Assert.Equal(-2, folder.ParentFolderID);
                            Assert.Equal(carved.Value, ReadAllFromDetails(reader, file));
                        }
                    });
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no image or database is left for the next
                // test.
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Theory]
        [InlineData(16)]
        [InlineData(32)]
        public void FatDirectoryRemainsAfterTheWhole32MiBChunksStayInTheirGenericFolder(int p_intFatSize)
        {
            DiskImages.MakeFat(Image, 64, p_intFatSize, "FMT" + p_intFatSize);
            // The lost directory goes 40 MiB into the partition, beyond its first whole 32 MiB
            // chunk.
            DiskImages.WriteAt(Image, DiskImages.PartitionOffset + 40 * 1024 * 1024, DiskImages.LostFatDirectory());
            try
            {
                FormattedScan(reader =>
                {
                    // The deleted 8.3 entry starts with 0xE5, so its first character is listed as
                    // a question mark.
                    SysFile lost = FileNamed("?OST.TXT");
                    SysFolder folder = m_listFolders.Single(found => found.FolderID.FolderNodeNumber == lost.FileID.ParentFolderID.FolderNodeNumber);
                    // A FAT directory holds only its own entries, not its name, so with no parent
                    // entry the folder gets a generic name starting with DIR.
                    Assert.StartsWith("DIR", folder.Name);
                    Assert.True(folder.Deleted && lost.Deleted);
                });
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void FormattedScanOfFatListsNtfsRemainsInItsClusters()
        {
            DiskImages.MakeFat(Image, 64, 16, "FMT16");
            // The first 4 MiB of an NTFS volume is written 12 MiB into the FAT16 partition's free
            // space.
            DiskImages.WriteAt(Image, DiskImages.PartitionOffset + 12 * 1024 * 1024, DiskImages.NtfsRemains("ntfs remains\n"));
            try
            {
                FormattedScan(reader =>
                {
                    SysFile remains = FileNamed("NtfsRemain.txt");
                    Assert.Contains(@"\Partition(NTFS)\NtfsRemain.txt", remains.FolderPath);
                    // 13 is the length of "ntfs remains\n"; the file is resident, so its content
                    // sits in its MFT record.
                    Assert.Equal(13, remains.ActualSize);
                    Assert.Contains(m_listFolders, folder => folder.FolderPath.EndsWith(@"\Partition(NTFS)"));
                    byte[] buffer;
                    // Read returns the number of bytes read, here all 13 of the resident content.
                    Assert.Equal(13, reader.Read(reader.GetFiles(new[] { remains.FileID })[0].FileID, out buffer, 0, 0));
                    Assert.Equal("ntfs remains\n", System.Text.Encoding.ASCII.GetString(buffer));
                });
            }
            finally
            {
                // Runs even when an assertion fails, so the next test starts without disk0.img or
                // old databases.
                DiskImages.DeleteImagesAndDatabases();
            }
        }
    }
}
