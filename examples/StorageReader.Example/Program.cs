/*
 * Runs one job on disk images: it parses "--disk" images and a command, saves the images under
 * physical drive keys in the exe's appSettings, then creates a reader through the factory and
 * lists partitions or scans one partition or all. The reader's events fill the shared static
 * folder and file lists, which the files, recover and search commands read after the scan.
 * m_isQuiet stops the handlers from printing while they still collect. Exit code 2 means bad usage
 * and 0 means the job ran.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using CDT.Storage;
using PrinoVex.Storage;

namespace StorageReader.Example
{
    /// <summary>
    /// A small host for the StorageReader library: it points the physical drives at disk images, creates the reader
    /// through the factory and runs one job on it, printing what comes back.
    /// </summary>
    internal static class Program
    {
        private const string Usage =
            "usage: StorageReader.Example.exe --disk IMAGE [--disk IMAGE]... COMMAND\n" +
            "  partitions                                list the partitions of all disks\n" +
            "  scan P|all [normal|formatted]             scan partition P (its number in 'partitions') or all\n" +
            "  files P FOLDER [normal|formatted]         scan P, then list the files of folder node FOLDER\n" +
            "  recover P NAME OUTDIR [normal|formatted]  scan P, then read each file whose name holds NAME (* for all) into OUTDIR\n" +
            "  search P TEXT [created|modified|accessed FROM TO]  scan P, then search its folders";

        /// <summary>
        /// Filled by the eFolderFound handler during Scan and any later call; the files, recover
        /// and search commands read it.
        /// </summary>
        private static readonly List<SysFolder> m_listFolders = new List<SysFolder>();
        /// <summary>
        /// Filled by the eFileFound handler; it is cleared before folder listings so that it then
        /// holds only what those listings report.
        /// </summary>
        private static readonly List<SysFile> m_listFiles = new List<SysFile>();
        /// <summary>
        /// While true, the folder and file handlers still collect items but print nothing.
        /// </summary>
        private static bool m_isQuiet;

        private static int Main(string[] args)
        {
            List<string> disks = new List<string>();
            List<string> words = new List<string>();
            for (int index = 0; index < args.Length; index++)
            {
                // A trailing "--disk" with no image after it is kept as a command word.
                if (args[index] == "--disk" && index + 1 < args.Length)
                    disks.Add(Path.GetFullPath(args[++index]));
                else
                    words.Add(args[index]);
            }
            // Both at least one image and a command are needed; "--disk a.img" alone prints the
            // usage and exits with 2.
            if (disks.Count == 0 || words.Count == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            // Runs before the factory is called, so the drive keys are already saved and refreshed
            // when the reader is created.
            PointPhysicalDrivesAt(disks);

            using (IStorageReader reader = new StorageReaderFactory().CreateInstance(new StorageParams()))
            {
                // All handlers are attached before GetPartitions and Scan, so the events those
                // calls raise are caught.
                reader.ePartitionFound += found => Console.WriteLine("partition found: " + Describe(found));
                reader.eFolderFound += folder => { m_listFolders.Add(folder); if (!m_isQuiet) Console.WriteLine(Describe(folder)); };
                reader.eFileFound += file => { m_listFiles.Add(file); if (!m_isQuiet) Console.WriteLine(Describe(file)); };
                reader.eUpdatePercent += percent => { if (percent == 100) Console.WriteLine("progress: 100%"); };
                // A hit that is not a SysFile is cast to EDBFile and printed by its name.
                reader.hp += found => Console.WriteLine("search hit: " + (found is SysFile ? Describe((SysFile)found) : ((EDBFile)found).Name));

                // A null result becomes an empty array, so "partitions" then prints nothing.
                PartitionInfo[] partitions = reader.GetPartitions() ?? new PartitionInfo[0];
                if (words[0] == "partitions")
                {
                    for (int index = 0; index < partitions.Length; index++)
                        Console.WriteLine(index + ": " + Describe(partitions[index]));
                    return 0;
                }
                if (words.Count < 2)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                // "all" passes a null partition to scan them all; otherwise the number indexes the
                // list that "partitions" prints, so "scan 1" picks the second entry.
                PartitionInfo partition = words[1] == "all" ? null : partitions[int.Parse(words[1])];
                // The scan type sits after the command's own words: words[2] for scan, words[3]
                // for files, words[4] for recover; search always scans normally. "recover 0 * out
                // formatted" gives words[4] = "formatted", so FormattedScan; any other word gives
                // NormalScan.
                string scanWord = words[0] == "scan" ? (words.Count > 2 ? words[2] : "normal")
                    : words[0] == "files" ? (words.Count > 3 ? words[3] : "normal")
                    : words[0] == "recover" ? (words.Count > 4 ? words[4] : "normal") : "normal";
                // Only "scan" prints each item while scanning; the other commands collect silently
                // and print their own results afterwards.
                m_isQuiet = words[0] != "scan";
                bool scanned = reader.Scan(new FSReaderScanParams
                {
                    CurrentPartitionInfoToScan = partition,
                    ScanType = scanWord == "formatted" ? ScanType.FormattedScan : ScanType.NormalScan
                });
                Console.WriteLine("scan: " + scanned + ", " + m_listFolders.Count + " folders, " + m_listFiles.Count + " files");
                m_isQuiet = false;

                switch (words[0])
                {
                    case "scan":
                        break;
                    case "files":
                        // The node is first looked up among the scanned folders; if none matches,
                        // an identity is built from the partition's reader id, its offset and the
                        // node number.
                        SysFolder listed = m_listFolders.FirstOrDefault(folder => folder.FolderID.FolderNodeNumber == long.Parse(words[2]));
                        FolderID folderID = listed != null ? listed.FolderID
                            : new FolderID(partition.PartitionID.ReaderId, partition.PartitionID.PartitionIdOrOffset.ToString(), words[2]);
                        // Emptied so that the files reported by GetFolderFiles are the only ones
                        // in the list.
                        m_listFiles.Clear();
                        Console.WriteLine("folder files: " + reader.GetFolderFiles(folderID));
                        break;
                    case "recover":
                        Recover(reader, words[2], words[3]);
                        break;
                    case "search":
                        Search(reader, words);
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Points the appSettings keys \\.\PhysicalDriveN at the images, in order, and drops those of a former run.
        /// </summary>
        private static void PointPhysicalDrivesAt(List<string> p_listImages)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Keys from an earlier run are removed, so a run with one image after a run with three
            // leaves only PhysicalDrive0.
            foreach (string key in config.AppSettings.Settings.AllKeys.Where(key => key.StartsWith(@"\\.\PhysicalDrive")).ToList())
                config.AppSettings.Settings.Remove(key);
            // Images are numbered in argument order: two images become PhysicalDrive0 and
            // PhysicalDrive1.
            for (int index = 0; index < p_listImages.Count; index++)
                config.AppSettings.Settings.Add(@"\\.\PhysicalDrive" + index, p_listImages[index]);
            config.Save(ConfigurationSaveMode.Modified);
            // Makes the next appSettings read load the saved file again, not the cached section.
            ConfigurationManager.RefreshSection("appSettings");
        }

        private static void Recover(IStorageReader p_objReader, string p_strName, string p_strOutput)
        {
            Directory.CreateDirectory(p_strOutput);
            // A partition scanned before replays only its folders: its files come from the folder listings.
            m_isQuiet = true;
            m_listFiles.Clear();
            // Iterates a copy because GetFolderFiles can raise eFolderFound, whose handler adds to
            // m_listFolders.
            foreach (SysFolder folder in m_listFolders.ToList())
                p_objReader.GetFolderFiles(folder.FolderID);
            m_isQuiet = false;
            // "*" takes every file; otherwise the match is a case-sensitive substring, and a null
            // name counts as empty. The copy matters because GetFiles can add to m_listFiles
            // through eFileFound.
            foreach (SysFile found in m_listFiles.Where(file => p_strName == "*" || (file.Name ?? "").Contains(p_strName)).ToList())
            {
                SysFile[] details = p_objReader.GetFiles(new[] { found.FileID });
                // Falls back to the listed file when GetFiles returns null, an empty array or a
                // null first entry.
                SysFile file = details != null && details.Length > 0 && details[0] != null ? details[0] : found;
                Console.WriteLine("details: " + Describe(file));
                // The node-number prefix keeps files with the same name apart: node 42 named "a:b"
                // is written as "42_a_b".
                string target = Path.Combine(p_strOutput, file.FileID.FileNodeNumber + "_" + SafeFileName(file.Name));
                // Serves as the read offset passed to Read and as the byte count that is printed.
                long written = 0;
                using (FileStream output = File.Create(target))
                {
                    byte[] buffer;
                    int length;
                    // Resident data comes back whole on every call: stop at the file's size.
                    while (written < file.ActualSize && (length = p_objReader.Read(file.FileID, out buffer, written, 0)) > 0)
                    {
                        output.Write(buffer, 0, length);
                        written += length;
                    }
                }
                Console.WriteLine("recovered: " + target + " (" + written + " bytes)");
            }
        }

        private static string SafeFileName(string p_strName)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            // Each character that cannot appear in a file name becomes '_'; a null name gives an
            // empty string, so the target is named "N_".
            return new string((p_strName ?? "").Select(ch => invalid.Contains(ch) ? '_' : ch).ToArray());
        }

        private static void Search(IStorageReader p_objReader, List<string> p_listWords)
        {
            // Searches every folder collected so far; with only "search P" the text is null.
            SearchReaderParams search = new SearchReaderParams
            {
                FoldersToSearch = m_listFolders.Cast<object>().ToList(),
                TextToSearch = p_listWords.Count > 2 ? p_listWords[2] : null,
                FilterType = SearchFilterType.EVERYTHING
            };
            // A date filter is used only when the kind, FROM and TO are all given; any kind other
            // than created or modified selects LASTACCESS.
            if (p_listWords.Count > 5)
            {
                search.FilterType = p_listWords[3] == "created" ? SearchFilterType.CREATIONTIME
                    : p_listWords[3] == "modified" ? SearchFilterType.MODIFIEDTIME : SearchFilterType.LASTACCESS;
                // DateTime.Parse reads the current culture's format and throws FormatException on
                // text it cannot read.
                search.From = DateTime.Parse(p_listWords[4]);
                search.To = DateTime.Parse(p_listWords[5]);
            }
            p_objReader.Search(search);
        }

        private static string Describe(PartitionInfo p_objPartition)
        {
            return p_objPartition.FileSystemType + " offset " + p_objPartition.Offset + " size " + p_objPartition.TotalSpace +
                   " label '" + p_objPartition.PartitionLabel + "' letter " + p_objPartition.PartitionLetter +
                   " device " + p_objPartition.DeviceID + " (" + p_objPartition.DeviceModel + ", " + p_objPartition.DeviceMediaType + ")";
        }

        private static string Describe(SysFolder p_objFolder)
        {
            return "folder " + p_objFolder.FolderID.FolderNodeNumber + " parent " + p_objFolder.ParentFolderID + " " +
                   p_objFolder.FolderPath + " | " + p_objFolder.Name + (p_objFolder.Deleted ? " (deleted)" : "");
        }

        private static string Describe(SysFile p_objFile)
        {
            // The parent is shown as "?" when the file has no ParentFolderID.
            return "file " + p_objFile.FileID.FileNodeNumber + " in " +
                   (p_objFile.FileID.ParentFolderID != null ? p_objFile.FileID.ParentFolderID.FolderNodeNumber.ToString() : "?") + " " +
                   p_objFile.FolderPath + " | " + p_objFile.Name + " " + p_objFile.ActualSize + " bytes, created " + p_objFile.Created +
                   ", modified " + p_objFile.Modified + ", accessed " + p_objFile.LastAccess + (p_objFile.Deleted ? " (deleted)" : "");
        }
    }
}
