/*
 * Runs the FAT16 and FAT32 readers end to end on images built by FatImages and DiskImages. A scan
 * fills the host lists, and then folder listing, details by id, recovery, search, progress and
 * stopping are checked against the known tree. A scan of a partition whose database already exists
 * replays only its folders, and its files arrive only when a folder is listed. The tests use this
 * to separate the two paths. Any process-wide setting a test changes is restored in its finally
 * block, and every test deletes its images and databases before and after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using CDT.Storage;
using PrinoVex.Storage.Core.NTFS;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    /// <summary>
    /// FAT16 and FAT32 through the factory, as the host drives them: scan, browse, details, recover, search, reopen, stop.
    /// </summary>
    [Collection("PhysicalDrive0 image")]
    public class FatTests : ScanHost
    {
        /// <summary>
        /// Without inlining, the reader lives only in this method's frame, so once the method
        /// returns no local of the caller keeps it reachable for the later collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ScanAndDispose()
        {
            using (IStorageReader reader = Open())
                Assert.True(Scan(reader, reader.GetPartitions().Single()));
        }

        [Theory]
        [InlineData(16, "1616ABCD")]
        [InlineData(32, "3232ABCD")]
        public void NormalScanRaisesAndStoresTheTreeThenListsDetailsAndRecoversEachFile(int p_intFatSize, string p_strSerial)
        {
            DiskImages.DeleteImagesAndDatabases();
            // Returns the written bytes keyed by file name; names that start with ? are deleted
            // entries.
            Dictionary<string, byte[]> contents = FatImages.MakeFatTree("disk0.img", p_intFatSize, p_strSerial);
            try
            {
                using (IStorageReader reader = Open())
                {
                    // Every folder and file reaches the host with its name, path, size, dates and deleted flag.
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));
                    // ?ELDIR is a deleted folder: the reader puts ? where FAT overwrote the first
                    // character of the name.
                    Assert.Equal(new[] { "?ELDIR", "DIR1", "DIR2", "Orphan-Folder", "Partition(FAT" + p_intFatSize + ")", "Sub" },
                        m_listFolders.Select(folder => folder.Name).OrderBy(name => name, StringComparer.Ordinal));
                    Assert.True(FolderNamed("?ELDIR").Deleted);
                    Assert.False(FolderNamed("Sub").Deleted);
                    Assert.EndsWith(@"\DIR1\Sub", FolderNamed("Sub").FolderPath);
                    // ?4.BIN is raised but has no entry in contents, so the content checks below
                    // skip it.
                    Assert.Equal(contents.Keys.Concat(new[] { "?4.BIN" }).OrderBy(name => name, StringComparer.Ordinal),
                        m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));
                    foreach (string name in contents.Keys)
                    {
                        SysFile file = FileNamed(name);
                        // FRAG.BIN carries its own timestamp, which the date searches rely on.
                        DateTime stamp = name == "FRAG.BIN" ? FatImages.FragmentedStamp : FatImages.Stamp;
                        Assert.Equal(contents[name].Length, file.ActualSize);
                        Assert.Equal(name.StartsWith("?") || name.StartsWith("Gone"), file.Deleted);
                        Assert.Equal(stamp, file.Created);
                        Assert.Equal(stamp, file.Modified);
                        // Only the date is kept for last access, so it equals the stamp's Date.
                        Assert.Equal(stamp.Date, file.LastAccess);
                    }
                    Assert.EndsWith(@"\DIR1\LongFileName_Multi.bin", FileNamed("LongFileName_Multi.bin").FolderPath);
                    Assert.EndsWith(@"\DIR1\Sub\DEEP.TXT", FileNamed("DEEP.TXT").FolderPath);
                    Assert.EndsWith(@"\?ELDIR\?NNER.TXT", FileNamed("?NNER.TXT").FolderPath);
                    // The database file name joins the volume serial, the value 1048576 and the
                    // scan type.
                    Assert.True(File.Exists("SysData_" + p_strSerial + "_1048576_NormalScan.sqlite"));

                    // The long-named file spans clusters; the fragmented one has a gap between its clusters.
                    List<DataRunAttribute> runs = (List<DataRunAttribute>)FileNamed("FRAG.BIN").VMReaderStream;
                    // Pairs each run with the one before it: a run at 20 after one at 4 of length
                    // 8 leaves 20 - (4 + 8) = 8. Any non-zero gap shows fragmentation.
                    Assert.Contains(runs.Skip(1).Zip(runs, (run, previous) => run.VCNOffset - (previous.VCNOffset + previous.ClusterLength)), gap => gap != 0);
                    Assert.True(((List<DataRunAttribute>)FileNamed("LongFileName_Multi.bin").VMReaderStream).Count > 1);

                    // A folder's files come from the database.
                    List<SysFile> scanned = m_listFiles.ToList();
                    m_listFiles.Clear();
                    Assert.True(reader.GetFolderFiles(FolderNamed("DIR2").FolderID));
                    Assert.Equal(new[] { "?4.BIN", "FRAG.BIN", "S1.BIN", "S3.BIN" }, m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));

                    // Details by id; each file's bytes as they were copied in.
                    SysFile[] details = reader.GetFiles(scanned.Select(file => file.FileID).ToArray());
                    // Details come back in the order of the ids asked for.
                    Assert.Equal(scanned.Select(file => file.Name + " " + file.ActualSize), details.Select(file => file.Name + " " + file.ActualSize));
                    foreach (SysFile file in details.Where(file => contents.ContainsKey(file.Name)))
                        Assert.Equal(contents[file.Name], ReadAll(reader, file));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Theory]
        [InlineData(16, "1616ABCD")]
        [InlineData(32, "3232ABCD")]
        public void AfterDisposeASecondScanReplaysTheFoldersFromTheDatabaseAndRecoversFromIt(int p_intFatSize, string p_strSerial)
        {
            DiskImages.DeleteImagesAndDatabases();
            Dictionary<string, byte[]> contents = FatImages.MakeFatTree("disk0.img", p_intFatSize, p_strSerial);
            try
            {
                // The first reader is disposed before the second is made; its finalizer must not run later.
                ScanAndDispose();
                // The first scan leaves its database on disk; its folder paths are kept to compare
                // with the replay.
                List<string> firstFolders = m_listFolders.Select(folder => folder.FolderPath).ToList();
                m_listFolders.Clear();
                m_listFiles.Clear();

                // The folders come back from the database, the files only when a folder is listed.
                using (IStorageReader reader = Open())
                {
                    // With the database present, the scan replays the same folders and raises no
                    // files.
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));
                    Assert.Equal(firstFolders.OrderBy(path => path), m_listFolders.Select(folder => folder.FolderPath).OrderBy(path => path));
                    Assert.Empty(m_listFiles);
                    // Running any pending finalizers now, while this reader is open, shows that
                    // the disposed reader's finalizer leaves the listing and read that follow
                    // working.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Assert.True(reader.GetFolderFiles(FolderNamed("DIR2").FolderID));
                    Assert.Equal(contents["FRAG.BIN"], ReadAll(reader, FileNamed("FRAG.BIN")));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void GetFolderFilesOutsideDataBaseModeRaisesTheFilesTheReaderFound()
        {
            DiskImages.DeleteImagesAndDatabases();
            FatImages.MakeFatTree("disk0.img", 16, "1616ABCD");
            try
            {
                using (IStorageReader reader = Open())
                {
                    // Turns database mode off; finally sets it back to true.
                    ConfigurationSettings.IsDataBaseMode = false;
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));
                    SysFile scanned = FileNamed("DEEP.TXT");
                    m_listFiles.Clear();

                    Assert.True(reader.GetFolderFiles(FolderNamed("Sub").FolderID));

                    // Without the database, the listing raises the very SysFile object the scan
                    // raised.
                    Assert.Same(scanned, m_listFiles.Single());
                }
            }
            finally
            {
                ConfigurationSettings.IsDataBaseMode = true;
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void ScanWithoutAPartitionScansAndStoresEveryPartition()
        {
            DiskImages.DeleteImagesAndDatabases();
            FatImages.MakeFatTree("disk0.img", 16, "1616ABCD");
            FatImages.MakeFatTree("disk1.img", 32, "3232ABCD");
            try
            {
                List<PartitionInfo> found = new List<PartitionInfo>();
                using (IStorageReader reader = Open())
                {
                    reader.ePartitionFound += partition => found.Add(partition);
                    reader.GetPartitions();

                    // The params name no partition, so every partition found is scanned.
                    Assert.True(reader.Scan(new FSReaderScanParams { ScanType = ScanType.NormalScan }));

                    Assert.Equal(new[] { "TEST16", "TEST32" }, found.Select(partition => partition.PartitionLabel).OrderBy(label => label));
                    Assert.Contains(m_listFolders, folder => folder.Name == "Partition(FAT16)");
                    Assert.Contains(m_listFolders, folder => folder.Name == "Partition(FAT32)");
                    // Ten files per tree, the same count the progress test gets from one FAT16
                    // tree: 10 + 10.
                    Assert.Equal(20, m_listFiles.Count);
                }
                m_listFolders.Clear();
                m_listFiles.Clear();
                // A new reader over the same images finds the databases the full scan stored:
                // TEST16's six folders are replayed and no file is raised.
                using (IStorageReader reader = Open())
                {
                    Assert.True(Scan(reader, reader.GetPartitions().Single(partition => partition.PartitionLabel == "TEST16")));
                    Assert.Equal(6, m_listFolders.Count);
                    Assert.Empty(m_listFiles);
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void SearchFindsFilesByNameAndByEachDateWindow()
        {
            DiskImages.DeleteImagesAndDatabases();
            FatImages.MakeFatTree("disk0.img", 32, "3232ABCD");
            try
            {
                using (IStorageReader reader = Open())
                {
                    List<string> hits = new List<string>();
                    // Search hits arrive through the hp event; the lambda below clears them for
                    // each call and returns them sorted and joined.
                    reader.hp += found => hits.Add(((SysFile)found).Name);
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));
                    DateTime day = FatImages.FragmentedStamp.Date;
                    Func<SearchFilterType, string, DateTime, DateTime, string> search = (filter, text, from, to) =>
                    {
                        hits.Clear();
                        reader.Search(new SearchReaderParams { FoldersToSearch = m_listFolders.Cast<object>().ToList(), TextToSearch = text, FilterType = filter, From = from, To = to });
                        return string.Join(",", hits.OrderBy(name => name, StringComparer.Ordinal));
                    };

                    // Name matching ignores case and matches inside the name: "one" hits both
                    // ?ONE.TXT and Gone_Long_Name.txt.
                    Assert.Equal("?ONE.TXT,Gone_Long_Name.txt", search(SearchFilterType.EVERYTHING, "one", DateTime.MinValue, DateTime.MinValue));
                    // Among the tree's files only FRAG.BIN carries FragmentedStamp, so a window
                    // from its day to the next day picks it alone.
                    Assert.Equal("FRAG.BIN", search(SearchFilterType.CREATIONTIME, null, day, day.AddDays(1)));
                    Assert.Equal("FRAG.BIN", search(SearchFilterType.MODIFIEDTIME, null, day, day.AddDays(1)));
                    // Last access holds a date only, so a window whose two ends are both that day
                    // still matches.
                    Assert.Equal("FRAG.BIN", search(SearchFilterType.LASTACCESS, null, day, day));
                    // The text and the date window must both match; S1 matches a name but not this
                    // window, so nothing is found.
                    Assert.Equal("", search(SearchFilterType.MODIFIEDTIME, "S1", day, day.AddDays(1)));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void ProgressClimbsToHundredAndStopScanEndsAScan()
        {
            DiskImages.DeleteImagesAndDatabases();
            FatImages.MakeFatTree("disk0.img", 16, "1616ABCD");
            try
            {
                using (IStorageReader reader = Open())
                {
                    List<int> percents = new List<int>();
                    // Each percent raised is recorded; the list must never go down and must end at
                    // 100.
                    reader.eUpdatePercent += percent => percents.Add(percent);
                    PartitionInfo partition = reader.GetPartitions().Single();

                    Assert.True(Scan(reader, partition));

                    Assert.Equal(100, percents.Last());
                    Assert.Equal(percents.OrderBy(percent => percent), percents);
                    Assert.Equal(10, m_listFiles.Count);
                }
                // A fresh image with no database, so the second scan walks the disk instead of
                // replaying stored folders.
                DiskImages.DeleteImagesAndDatabases();
                FatImages.MakeFatTree("disk0.img", 16, "1616ABCD");
                m_listFolders.Clear();
                m_listFiles.Clear();
                using (IStorageReader reader = Open())
                {
                    // Stops the scan as soon as DIR1 is raised, before its subfolder Sub is
                    // reached.
                    reader.eFolderFound += folder => { if (folder.Name == "DIR1") reader.StopScan(); };

                    // The return value is not checked, only what reached the host.
                    Scan(reader, reader.GetPartitions().Single());

                    Assert.DoesNotContain(m_listFolders, folder => folder.Name == "Sub");
                    // Fewer than the ten files of a full scan.
                    Assert.True(m_listFiles.Count < 10);
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Theory]
        [InlineData(16)]
        [InlineData(32)]
        public void ADirectoryOverSeveralClustersListsEveryLongName(int p_intFatSize)
        {
            // 70 long names take 3 entries each: the directory runs over several clusters, its chain read from the FAT.
            DiskImages.DeleteImagesAndDatabases();
            DiskImages.MakeFat("disk0.img", 40, p_intFatSize, "MANY");
            // A unique temp folder holds the source files for mcopy.
            string source = Path.Combine(Path.GetTempPath(), "fatmany" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(source);
            List<string> names = Enumerable.Range(1, 70).Select(number => "Longish File Name number " + number + ".txt").ToList();
            try
            {
                foreach (string name in names)
                    File.WriteAllText(Path.Combine(source, name), name);
                DiskImages.Run("mmd", "-i disk0.img@@1M ::/BIG");
                // Each path is quoted because the names contain spaces.
                DiskImages.Run("mcopy", "-i disk0.img@@1M " + string.Join(" ", names.Select(name => "'" + Path.Combine(source, name) + "'")) + " ::/BIG/");
                using (IStorageReader reader = Open())
                {
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));

                    Assert.Equal(names.OrderBy(name => name, StringComparer.Ordinal), m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));
                    // Every name was found inside BIG, the directory whose chain spans several
                    // clusters.
                    Assert.All(m_listFiles, file => Assert.EndsWith(@"\BIG\" + file.Name, file.FolderPath));
                }
            }
            finally
            {
                Directory.Delete(source, true);
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Theory]
        [InlineData(16, 1100)]
        [InlineData(32, 40)]
        public void AFullRootClusterOrALargeRootRegionStillLeadsToTheFilesInFolders(int p_intFatSize, int p_intSizeInMiB)
        {
            // FAT32 on 40 MiB: the label, DIR1 and 14 files fill the one 512-byte root cluster, whose FAT entry holds the
            // end marker 0x0FFFFFF8. FAT16 on 1100 MiB: mkfs.fat picks 32 KiB clusters and a root region of 1024 entries.
            DiskImages.DeleteImagesAndDatabases();
            string volume = DiskImages.MakeFat("disk0.img", p_intSizeInMiB, p_intFatSize, "FULL");
            List<string> names = Enumerable.Range(1, 14).Select(number => "R" + number + ".TXT").ToList();
            // 70000 bytes need 3 clusters of 32 KiB on the FAT16 image; the seed differs for each
            // FAT size.
            byte[] deep = new byte[70000];
            new Random(p_intFatSize).NextBytes(deep);
            try
            {
                DiskImages.Run("mmd", "-i " + volume + " ::/DIR1");
                foreach (string name in names)
                    FatImages.Copy(volume, "::/" + name, new byte[100]);
                FatImages.Copy(volume, "::/DIR1/DEEP.BIN", deep);
                using (IStorageReader reader = Open())
                {
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));

                    Assert.Equal(names.Concat(new[] { "DEEP.BIN" }).OrderBy(name => name, StringComparer.Ordinal), m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));
                    Assert.EndsWith(@"\DIR1\DEEP.BIN", FileNamed("DEEP.BIN").FolderPath);
                    // The whole file reads back through its cluster chain, in a folder reached
                    // from the full or large root.
                    Assert.Equal(deep, ReadAll(reader, FileNamed("DEEP.BIN")));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }
    }
}
