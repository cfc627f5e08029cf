using System.Collections.Generic;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using CDT.Storage;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    [Collection("PhysicalDrive0 image")]
    public class FormattedScanTests
    {
        private const string Image = "disk0.img";

        private class ScanResult
        {
            internal readonly List<SysFolder> Folders = new List<SysFolder>();
            internal readonly List<SysFile> Files = new List<SysFile>();
        }

        /// <summary>
        /// Creates a reader through the factory, runs a formatted scan of the first partition of disk0.img and hands the
        /// reader and what it raised to p_actionCheck.
        /// </summary>
        private static void FormattedScan(System.Action<IStorageReader, ScanResult> p_actionCheck)
        {
            DiskImages.DeleteDatabases();
            ScanResult result = new ScanResult();
            using (IStorageReader reader = new StorageReaderFactory().CreateInstance(new StorageParams()))
            {
                reader.eFolderFound += folder => result.Folders.Add(folder);
                reader.eFileFound += file => result.Files.Add(file);
                PartitionInfo partition = reader.GetPartitions()[0];
                Assert.True(reader.Scan(new FSReaderScanParams { CurrentPartitionInfoToScan = partition, ScanType = ScanType.FormattedScan }));
                p_actionCheck(reader, result);
            }
        }

        /// <summary>
        /// Reads a found file's bytes as the host does: its details by id (GetFiles), then Read chunk by chunk.
        /// </summary>
        private static byte[] ReadAll(IStorageReader p_objReader, SysFile p_objFile)
        {
            FileID fileID = p_objReader.GetFiles(new[] { p_objFile.FileID })[0].FileID;
            using (MemoryStream output = new MemoryStream())
            {
                byte[] buffer;
                int length;
                while ((length = p_objReader.Read(fileID, out buffer, output.Length, 0)) > 0)
                    output.Write(buffer, 0, length);
                return output.ToArray();
            }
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
                for (int scan = 0; scan < 2; scan++)
                {
                    FormattedScan((reader, result) =>
                    {
                        SysFile remains = result.Files.Single(file => file.Name == "LongName_b.bin");
                        Assert.True(remains.Deleted);
                        Assert.Equal(DiskImages.RemainsFile(), ReadAll(reader, remains));
                        if (p_strFileSystem != "NTFS")
                        {
                            SysFolder gone = result.Folders.Single(folder => folder.Name == "Gone");
                            Assert.True(gone.Deleted);
                            Assert.Equal(gone.FolderID.FolderNodeNumber, remains.FileID.ParentFolderID.FolderNodeNumber);
                            Assert.EndsWith(@"\Gone\LongName_b.bin", remains.FolderPath);
                            if (p_strFileSystem != "exFAT")
                                Assert.Equal(DiskImages.RemainsModified, remains.Modified);
                        }

                        Assert.Contains(result.Folders, folder => folder.Name == "Raw Files" && folder.FolderID.FolderNodeNumber == -2);
                        foreach (KeyValuePair<string, byte[]> carved in DiskImages.CarvedFiles())
                        {
                            SysFile file = result.Files.Single(found => found.FolderPath.Contains(@"\Raw Files\" + carved.Key + @"\"));
                            SysFolder folder = result.Folders.Single(found => found.FolderID.FolderNodeNumber == file.FileID.ParentFolderID.FolderNodeNumber);
                            Assert.Equal(carved.Key, folder.Name);
                            Assert.Equal(-2, folder.ParentFolderID);
                            Assert.Equal(carved.Value, ReadAll(reader, file));
                        }
                    });
                }
            }
            finally
            {
                File.Delete(Image);
                DiskImages.DeleteDatabases();
            }
        }

        [Theory]
        [InlineData(16)]
        [InlineData(32)]
        public void FatDirectoryRemainsAfterTheWhole32MiBChunksStayInTheirGenericFolder(int p_intFatSize)
        {
            DiskImages.MakeFat(Image, 64, p_intFatSize, "FMT" + p_intFatSize);
            DiskImages.WriteAt(Image, DiskImages.PartitionOffset + 40 * 1024 * 1024, DiskImages.LostFatDirectory());
            try
            {
                FormattedScan((reader, result) =>
                {
                    SysFile lost = result.Files.Single(file => file.Name == "?OST.TXT");
                    SysFolder folder = result.Folders.Single(found => found.FolderID.FolderNodeNumber == lost.FileID.ParentFolderID.FolderNodeNumber);
                    Assert.StartsWith("DIR", folder.Name);
                    Assert.True(folder.Deleted && lost.Deleted);
                });
            }
            finally
            {
                File.Delete(Image);
                DiskImages.DeleteDatabases();
            }
        }

        [Fact]
        public void FormattedScanOfFatListsNtfsRemainsInItsClusters()
        {
            DiskImages.MakeFat(Image, 64, 16, "FMT16");
            DiskImages.WriteAt(Image, DiskImages.PartitionOffset + 12 * 1024 * 1024, DiskImages.NtfsRemains("ntfs remains\n"));
            try
            {
                FormattedScan((reader, result) =>
                {
                    SysFile remains = result.Files.Single(file => file.Name == "NtfsRemain.txt");
                    Assert.Contains(@"\Partition(NTFS)\NtfsRemain.txt", remains.FolderPath);
                    Assert.Equal(13, remains.ActualSize);
                    Assert.Contains(result.Folders, folder => folder.FolderPath.EndsWith(@"\Partition(NTFS)"));
                    byte[] buffer;
                    Assert.Equal(13, reader.Read(reader.GetFiles(new[] { remains.FileID })[0].FileID, out buffer, 0, 0));
                    Assert.Equal("ntfs remains\n", System.Text.Encoding.ASCII.GetString(buffer));
                });
            }
            finally
            {
                File.Delete(Image);
                DiskImages.DeleteDatabases();
            }
        }
    }
}
