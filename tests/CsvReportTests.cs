using System;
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
    public class CsvReportTests
    {
        /// <summary>
        /// With the report settings on, a normal scan of a FAT32 and of an NTFS partition writes each report under the
        /// Reports folder: a header, then one row per folder and per file that the scan raised.
        /// </summary>
        [Fact]
        public void NormalScanWritesEachReportUnderReportsFolderWhenSettingsTurnThemOn()
        {
            // A reader left by an earlier test clears the readers' shared partition table when it is finalized.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            string content = Path.GetFullPath("report-content.txt");
            File.WriteAllText(content, "report");
            string fat = DiskImages.MakeFat("disk0.img", 40, 32, "FATVOL");
            DiskImages.Run("mmd", "-i " + fat + " ::/Docs");
            DiskImages.Run("mcopy", "-i " + fat + " " + content + " ::/a.txt");
            DiskImages.Run("mcopy", "-i " + fat + " " + content + " ::/Docs/b.txt");
            DiskImages.MakeNtfs("disk1.img", 8, "NTFSVOL", volume => DiskImages.Run("ntfscp", volume + " " + content + " c.txt"));
            DiskImages.DeleteDatabases();
            if (Directory.Exists("Reports"))
                Directory.Delete("Reports", true);
            bool[] saved = { ConfigurationSettings.IsErrorReportsGenerated, ConfigurationSettings.IsCSVReportGeneratedForFAT32,
                ConfigurationSettings.IsCSVReportGeneratedForNTFS, ConfigurationSettings.IsReportGeneratedForOrphans };
            try
            {
                using (IStorageReader reader = new StorageReaderFactory().CreateInstance(new StorageParams()))
                {
                    ConfigurationSettings.IsErrorReportsGenerated = true;
                    ConfigurationSettings.IsCSVReportGeneratedForFAT32 = true;
                    ConfigurationSettings.IsCSVReportGeneratedForNTFS = true;
                    ConfigurationSettings.IsReportGeneratedForOrphans = true;
                    List<SysFolder> folders = new List<SysFolder>();
                    List<SysFile> files = new List<SysFile>();
                    reader.eFolderFound += folder => folders.Add(folder);
                    reader.eFileFound += file => files.Add(file);
                    PartitionInfo[] partitions = reader.GetPartitions();

                    foreach (FileSystemType type in new[] { FileSystemType.FAT32, FileSystemType.NTFS })
                    {
                        folders.Clear();
                        files.Clear();
                        Assert.True(reader.Scan(new FSReaderScanParams
                        {
                            CurrentPartitionInfoToScan = partitions.Single(partition => partition.FileSystemType == type),
                            ScanType = ScanType.NormalScan
                        }));
                        string[] reports = Directory.GetFiles("Reports", "*.csv");

                        Assert.Contains(files, file => file.Name.ToLower() == "b.txt" || file.Name == "c.txt");
                        Assert.Equal(new[] { "Name , Path , Message" }.Concat(folders.Select(folder => folder.Name + "," + folder.FolderPath + ",")),
                            File.ReadAllLines(reports.Single(report => report.EndsWith(" - Scan Report(Folders).csv"))));
                        Assert.Equal(new[] { "Name , Path , Message" }.Concat(files.Select(file => file.Name + "," + file.FileID.FileNodeNumber + "," +
                            file.FileID.ParentFolderID.FolderNodeNumber + "," + file.FolderPath)),
                            File.ReadAllLines(reports.Single(report => report.EndsWith(" - Scan Report(Files).csv"))));
                        Assert.Equal(new[] { "Name , Path , Message" }, File.ReadAllLines(reports.Single(report => report.EndsWith(" - Scan Report(Failed Items).csv"))));
                        Assert.Equal(type == FileSystemType.FAT32 ? 7 : 8, reports.Length);
                        Directory.Delete("Reports", true);
                    }
                    Assert.Empty(Directory.GetFiles(".", "*Scan Report*"));
                }
            }
            finally
            {
                ConfigurationSettings.IsErrorReportsGenerated = saved[0];
                ConfigurationSettings.IsCSVReportGeneratedForFAT32 = saved[1];
                ConfigurationSettings.IsCSVReportGeneratedForNTFS = saved[2];
                ConfigurationSettings.IsReportGeneratedForOrphans = saved[3];
                File.Delete(content);
                File.Delete("disk0.img");
                File.Delete("disk1.img");
                DiskImages.DeleteDatabases();
                if (Directory.Exists("Reports"))
                    Directory.Delete("Reports", true);
            }
        }
    }
}
