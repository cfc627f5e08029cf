/*
 * Builds exFAT images with ExFatImageWriter, opens them through ScanHost's reader, and checks what
 * the host receives. The first test lists an exFAT image and an NTFS image, then looks into
 * StorageReader's private reader table to see which reader class serves each partition. The second
 * test scans a small tree, then compares the folder listing, the details by id and the recovered
 * bytes with the contents that were written. The third test arranges entry sets so they end
 * exactly at, or run across, a folder cluster boundary. Each test deletes the images and databases
 * before and after it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using CDT.Storage;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    /// <summary>
    /// exFAT through the factory, as the host drives it: partitions (with NTFS beside it), scan, browse, details, recover;
    /// then the entry sets that cross a folder's cluster boundary.
    /// </summary>
    [Collection("PhysicalDrive0 image")]
    public class ExFatTests : ScanHost
    {
        /// <summary>
        /// This name is longer than the 15 characters an exFAT name entry holds, so its entry set
        /// needs several name entries.
        /// </summary>
        private const string LongName = "A rather long file name for the exFAT test.txt";

        [Fact]
        public void GetPartitionsListsExFatAndNtfsPartitionsWithTheirReaderLabelAndSize()
        {
            DiskImages.DeleteImagesAndDatabases();
            // An empty callback leaves the exFAT volume with no files.
            ExFatImageWriter.Make("disk0.img", 8, "EXFATVOL", writer => { });
            DiskImages.MakeNtfs("disk1.img", 17, "NTFSVOL", null);
            try
            {
                using (IStorageReader reader = Open())
                {
                    PartitionInfo[] partitions = reader.GetPartitions();

                    Assert.Equal(2, partitions.Length);
                    PartitionInfo exFat = partitions.Single(partition => partition.PartitionLabel == "EXFATVOL");
                    PartitionInfo ntfs = partitions.Single(partition => partition.PartitionLabel == "NTFSVOL");
                    Assert.Equal(FileSystemType.FS_EXFAT, exFat.FileSystemType);
                    Assert.Equal(FileSystemType.FS_NTFS, ntfs.FileSystemType);
                    // The exFAT size matches the 8 MiB passed to Make.
                    Assert.Equal(8L * 1024 * 1024, exFat.TotalSpace);
                    Assert.Equal(16L * 1024 * 1024, ntfs.TotalSpace);
                    Assert.Equal(DiskImages.PartitionOffset, exFat.Offset);
                    // The second image, disk1.img, is listed under drive 1's device id.
                    Assert.Equal(@"\\.\PHYSICALDRIVE1", ntfs.DeviceID);
                    // The field is private and static, so it is read by reflection with a null
                    // target; it maps each partition's reader id to the reader that serves it.
                    Dictionary<string, IFileSystemReader> readers = (Dictionary<string, IFileSystemReader>)typeof(StorageReader)
                        .GetField("_newfileSystemReaders", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    Assert.IsType<exFATReader>(readers[exFat.PartitionID.ReaderId]);
                    Assert.IsType<NTFSReader>(readers[ntfs.PartitionID.ReaderId]);
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void NormalScanRaisesAndStoresTheTreeThenListsDetailsAndRecoversEachFile()
        {
            DiskImages.DeleteImagesAndDatabases();
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>
            {
                { "readme.txt", Encoding.ASCII.GetBytes("readme of the exFAT volume\n") },
                { "photo.bin", new byte[20000] },
                { LongName, Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 500).Select(line => "long file line " + line + "\n"))) },
                { "old.bin", new byte[6000] }
            };
            // Fixed seeds make the random file contents the same on every run.
            new Random(9).NextBytes(contents["photo.bin"]);
            new Random(10).NextBytes(contents["old.bin"]);
            ExFatImageWriter.Make("disk0.img", 8, "EXFATVOL", writer =>
            {
                uint docs = writer.AddFolder(writer.RootCluster, "Docs");
                writer.AddFile(writer.RootCluster, "readme.txt", contents["readme.txt"]);
                writer.AddFile(writer.RootCluster, "photo.bin", contents["photo.bin"]);
                writer.AddFile(docs, LongName, contents[LongName]);
                // The true argument writes old.bin as deleted, which the Deleted check below
                // expects.
                writer.AddFile(docs, "old.bin", contents["old.bin"], true);
            });
            try
            {
                using (IStorageReader reader = Open())
                {
                    // Folders and files, the deleted one included, with names, paths, sizes and dates.
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));
                    // Besides Docs, the scan raises an Orphan-Folder and a Partition(exFAT)
                    // folder.
                    Assert.Equal(new[] { "Docs", "Orphan-Folder", "Partition(exFAT)" }, m_listFolders.Select(folder => folder.Name).OrderBy(name => name, StringComparer.Ordinal));
                    Assert.Equal(contents.Keys.OrderBy(name => name, StringComparer.Ordinal), m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));
                    foreach (SysFile file in m_listFiles)
                    {
                        Assert.Equal(contents[file.Name].Length, file.ActualSize);
                        Assert.Equal(file.Name == "old.bin", file.Deleted);
                        Assert.Equal(ExFatImageWriter.Stamp, file.Created);
                        Assert.Equal(ExFatImageWriter.Stamp, file.Modified);
                        Assert.Equal(ExFatImageWriter.Stamp, file.LastAccess);
                    }
                    Assert.EndsWith(@"\Partition(exFAT)\Docs\" + LongName, FileNamed(LongName).FolderPath);
                    Assert.EndsWith(@"\Partition(exFAT)\readme.txt", FileNamed("readme.txt").FolderPath);

                    // The folder's files come from the database.
                    List<SysFile> scanned = m_listFiles.ToList();
                    m_listFiles.Clear();
                    Assert.True(reader.GetFolderFiles(FolderNamed("Docs").FolderID));
                    // Only Docs' two files come back, the deleted old.bin included.
                    Assert.Equal(new[] { LongName, "old.bin" }, m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));

                    // Details by id; each file's bytes, the deleted one's too.
                    SysFile[] details = reader.GetFiles(scanned.Select(file => file.FileID).ToArray());
                    // Details return in the order of the ids asked for, so the joined name, size
                    // and modified date match line for line.
                    Assert.Equal(scanned.Select(file => file.Name + " " + file.ActualSize + " " + file.Modified), details.Select(file => file.Name + " " + file.ActualSize + " " + file.Modified));
                    foreach (SysFile file in details)
                        Assert.Equal(contents[file.Name], ReadAll(reader, file));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void EntrySetsEndingAtOrCrossingAClusterEndKeepTheirNamesAndAFragmentedFileReadsWhole()
        {
            DiskImages.DeleteImagesAndDatabases();
            byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("entry set data\n", 300)));
            List<string> names = new List<string>();
            ExFatImageWriter.Make("disk0.img", 8, "EXFATVOL", writer =>
            {
                // A folder of three 4 KiB clusters (128 entries each), chained through the FAT with gaps between them.
                uint many = writer.AddFolder(writer.RootCluster, "Many", 3);
                Action<string, byte[]> add = (name, bytes) => { names.Add(name); writer.AddFile(many, name, bytes); };
                // 40 sets of 3 entries and 2 of 4 fill the first cluster exactly: the last set ends at its end.
                for (int index = 0; index < 40; index++)
                    add("a" + index + ".txt", new byte[0]);
                // Each of these 29-character names needs two name entries, which makes a set of 4:
                // 40 × 3 + 2 × 4 = 128, the entries of one cluster.
                add("Ends the first cluster, 1.txt", data);
                add("Ends the first cluster, 2.txt", data);
                // 42 sets of 3 entries, then a set of 5 whose name entries lie in the third cluster.
                for (int index = 0; index < 42; index++)
                    add("b" + index + ".txt", new byte[0]);
                // Its 34 characters need three name entries, which makes a set of 5. The 42 × 3 =
                // 126 entries before it leave two slots in the second cluster, for the file and
                // stream entries.
                add("Crosses into the third cluster.txt", data);
                // A short set after the crossing one shows that reading goes on past it.
                add("after.txt", new byte[0]);
                // The root grows past its first cluster; a fragmented file there is chained through the FAT.
                for (int index = 0; index < 45; index++)
                {
                    names.Add("r" + index + ".txt");
                    writer.AddFile(writer.RootCluster, "r" + index + ".txt", new byte[0]);
                }
                names.Add("Fragmented file in the root.txt");
                // false keeps the file live; the last argument makes its clusters fragmented.
                writer.AddFile(writer.RootCluster, "Fragmented file in the root.txt", data, false, true);
            });
            try
            {
                using (IStorageReader reader = Open())
                {
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));

                    Assert.Equal(names.OrderBy(name => name, StringComparer.Ordinal), m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));
                    // The names over 15 characters are exactly the four files written with data;
                    // all the others are empty.
                    foreach (string name in names.Where(name => name.Length > 15))
                        Assert.Equal(data, ReadAll(reader, FileNamed(name)));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }
    }
}
