/*
 * Checks that scans write their CSV reports under a Reports folder, with rows that match what each
 * scan gathered. Helper tools build a FAT32 image and an NTFS image, and one reader scans each
 * partition through a shared lambda. The lambda clears the host's folder and file lists, sets the
 * error-report flag and scans. It then compares each report with a header plus one row per
 * gathered item, and deletes Reports before the next scan. An HFS+ image then replaces the first
 * two and is scanned the same way. The static settings are saved first and restored in finally.
 */
using System;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.Storage;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    /// <summary>
    /// Tests in this collection run one after another, since the images have fixed names such as
    /// disk0.img.
    /// </summary>
    [Collection("PhysicalDrive0 image")]
    public class CsvReportTests : ScanHost
    {
        /// <summary>
        /// With the report settings on, a normal scan of a FAT32 and of an NTFS partition writes each report under the
        /// Reports folder: a header, then one row per folder and per file that the scan raised. The NTFS scan runs with
        /// its CSV setting on and the error reports off: it writes its scan reports and no Failed Items report; so does
        /// an HFS+ scan, whose rows the NTFS setting turns on.
        /// </summary>
        [Fact]
        public void NormalScanWritesEachReportUnderReportsFolderWhenSettingsTurnThemOn()
        {
            // A reader left by an earlier test clears the readers' shared partition table when it is finalized.
            GC.Collect();
            // Waiting for finalizers makes that clearing happen now, before this test opens its
            // reader, not midway through its scans.
            GC.WaitForPendingFinalizers();
            byte[] content = System.Text.Encoding.ASCII.GetBytes("report");
            // 40 MiB image with a FAT32 partition at 1 MiB; mtools reaches it through the returned
            // image@@1M path.
            string fat = DiskImages.MakeFat("disk0.img", 40, 32, "FATVOL");
            DiskImages.Run("mmd", "-i " + fat + " ::/Docs");
            FatImages.Copy(fat, "::/a.txt", content);
            FatImages.Copy(fat, "::/Docs/b.txt", content);
            DiskImages.MakeNtfs("disk1.img", 8, "NTFSVOL", volume => NtfsImages.Copy(volume, "c.txt", content));
            DiskImages.DeleteDatabases();
            // Old reports left here would break the Single lookups and the count of seven below.
            if (Directory.Exists("Reports"))
                Directory.Delete("Reports", true);
            // These settings are static, so their values are kept for the finally block.
            bool[] saved = { ConfigurationSettings.IsErrorReportsGenerated, ConfigurationSettings.IsCSVReportGeneratedForFAT32,
                ConfigurationSettings.IsCSVReportGeneratedForNTFS, ConfigurationSettings.IsReportGeneratedForOrphans };
            Action<IStorageReader, PartitionInfo, bool> scanAndCheckReports = (reader, partition, errorReports) =>
            {
                // Clearing makes each report compare only with the items of this one scan.
                m_listFolders.Clear();
                m_listFiles.Clear();
                ConfigurationSettings.IsErrorReportsGenerated = errorReports;
                Assert.True(Scan(reader, partition));
                string[] reports = Directory.GetFiles("Reports", "*.csv");

                // Each expected row is name, comma, folder path, comma, leaving the Message column
                // empty.
                Assert.Equal(new[] { "Name , Path , Message" }.Concat(m_listFolders.Select(folder => folder.Name + "," + folder.FolderPath + ",")),
                    File.ReadAllLines(reports.Single(report => report.EndsWith(" - Scan Report(Folders).csv"))));
                Assert.Equal(new[] { "Name , Path , Message" }.Concat(m_listFiles.Select(file => file.Name + "," + file.FolderPath + ",")),
                    File.ReadAllLines(reports.Single(report => report.EndsWith(" - Scan Report(Files).csv"))));
                // With error reports off, no Failed Items report is looked for, yet the count
                // still asks for seven files.
                if (errorReports)
                    Assert.Equal(new[] { "Name , Path , Message" }, File.ReadAllLines(reports.Single(report => report.EndsWith(" - Scan Report(Failed Items).csv"))));
                Assert.Equal(7, reports.Length);
                // Removing the folder keeps the next scan's reports apart from these.
                Directory.Delete("Reports", true);
            };
            try
            {
                using (IStorageReader reader = Open())
                {
                    ConfigurationSettings.IsErrorReportsGenerated = true;
                    ConfigurationSettings.IsCSVReportGeneratedForFAT32 = true;
                    ConfigurationSettings.IsCSVReportGeneratedForNTFS = true;
                    ConfigurationSettings.IsReportGeneratedForOrphans = true;
                    PartitionInfo[] partitions = reader.GetPartitions();

                    scanAndCheckReports(reader, partitions.Single(partition => partition.FileSystemType == FileSystemType.FAT32), true);
                    // ToLower lets the name match in whatever case the scan gives it.
                    Assert.Contains(m_listFiles, file => file.Name.ToLower() == "b.txt");
                    scanAndCheckReports(reader, partitions.Single(partition => partition.FileSystemType == FileSystemType.NTFS), false);
                    Assert.Contains(m_listFiles, file => file.Name == "c.txt");
                }
                // The first reader is disposed before its images are deleted and disk0.img is
                // reused for HFS+.
                DiskImages.DeleteImagesAndDatabases();
                MacAndReFSImages.MakeHfsPlus("disk0.img", true);
                using (IStorageReader reader = Open())
                {
                    // The FAT32 flag stays on from before; the lambda sets the error flag itself.
                    ConfigurationSettings.IsCSVReportGeneratedForNTFS = true;
                    ConfigurationSettings.IsReportGeneratedForOrphans = true;
                    scanAndCheckReports(reader, reader.GetPartitions().Single(), false);
                    // The scan must raise exactly as many files as the HFS+ helper lists.
                    Assert.Equal(MacAndReFSImages.HfsFiles().Count, m_listFiles.Count);
                }
                // No report may land in the working folder itself, only under Reports.
                Assert.Empty(Directory.GetFiles(".", "*Scan Report*"));
            }
            finally
            {
                // Restoring the saved values keeps later tests from seeing this test's settings.
                ConfigurationSettings.IsErrorReportsGenerated = saved[0];
                ConfigurationSettings.IsCSVReportGeneratedForFAT32 = saved[1];
                ConfigurationSettings.IsCSVReportGeneratedForNTFS = saved[2];
                ConfigurationSettings.IsReportGeneratedForOrphans = saved[3];
                DiskImages.DeleteImagesAndDatabases();
                if (Directory.Exists("Reports"))
                    Directory.Delete("Reports", true);
            }
        }
    }
}
