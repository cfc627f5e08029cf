using System;
using System.Diagnostics;
using System.IO;

// The reader keeps static state (its readers, the database) and the disk images have fixed names: run tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PrinoVex.Storage.Tests.Helpers
{
    /// <summary>
    /// Makes disk images for the tests with the machine's tools: an MBR (sfdisk) around a FAT (mkfs.fat, mtools) or
    /// NTFS (mkntfs, ntfscp) file system written at the partition's offset.
    /// </summary>
    internal static class DiskImages
    {
        internal const long PartitionOffset = 1024 * 1024;

        internal static void Run(string p_strTool, string p_strArguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(p_strTool, p_strArguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(p_strTool + " " + p_strArguments + ": " + output);
            }
        }

        /// <summary>
        /// Writes an image of the given size with one MBR partition of the given type from 1 MiB to the end.
        /// </summary>
        internal static void MakeMbr(string p_strImage, int p_intSizeInMiB, string p_strType)
        {
            File.Delete(p_strImage);
            using (FileStream stream = File.Create(p_strImage))
                stream.SetLength(p_intSizeInMiB * 1024L * 1024L);
            string script = Path.GetTempFileName();
            File.WriteAllText(script, "label: dos\nstart=2048, type=" + p_strType + "\n");
            Run("/bin/sh", "-c \"sfdisk -q '" + p_strImage + "' < '" + script + "'\"");
            File.Delete(script);
        }

        /// <summary>
        /// A FAT image (FAT32 with type b, FAT16 with type 4) whose partition is reached by mtools as image@@1M.
        /// </summary>
        internal static string MakeFat(string p_strImage, int p_intSizeInMiB, int p_intFatSize, string p_strLabel)
        {
            MakeMbr(p_strImage, p_intSizeInMiB, p_intFatSize == 32 ? "b" : "4");
            long blocks = (p_intSizeInMiB - 1) * 1024L;
            Run("mkfs.fat", "-F " + p_intFatSize + " -n " + p_strLabel + " --offset 2048 " + p_strImage + " " + blocks);
            return p_strImage + "@@1M";
        }

        /// <summary>
        /// An NTFS image; p_actionFill gets the path of the bare volume to fill (ntfscp) before it is put in place.
        /// </summary>
        internal static void MakeNtfs(string p_strImage, int p_intSizeInMiB, string p_strLabel, Action<string> p_actionFill)
        {
            MakeMbr(p_strImage, p_intSizeInMiB, "7");
            string volume = p_strImage + ".volume";
            File.Delete(volume);
            using (FileStream stream = File.Create(volume))
                stream.SetLength((p_intSizeInMiB - 1) * 1024L * 1024L);
            Run("mkntfs", "-q -F -L " + p_strLabel + " -p 2048 -S 63 -H 255 " + volume);
            if (p_actionFill != null)
                p_actionFill(volume);
            using (FileStream target = new FileStream(p_strImage, FileMode.Open, FileAccess.Write))
            using (FileStream source = File.OpenRead(volume))
            {
                target.Position = PartitionOffset;
                source.CopyTo(target);
            }
            File.Delete(volume);
        }

        // Partition tables: several partitions per image, each file system written at its own start sector.

        /// <summary>
        /// Writes a sparse image of the given size and the partition table of the sfdisk script (lines of
        /// start=, size=, type=) on it.
        /// </summary>
        internal static void MakeTable(string p_strImage, int p_intSizeInMiB, string p_strScript)
        {
            File.Delete(p_strImage);
            using (FileStream stream = File.Create(p_strImage))
                stream.SetLength(p_intSizeInMiB * 1024L * 1024L);
            string script = Path.GetTempFileName();
            File.WriteAllText(script, p_strScript);
            Run("/bin/sh", "-c \"sfdisk -q '" + p_strImage + "' < '" + script + "'\"");
            File.Delete(script);
        }

        /// <summary>
        /// Writes a FAT32 file system (one sector a cluster; 34 MiB or more) at the start sector, holding
        /// \Docs\p_strFileName with the label as its text.
        /// </summary>
        internal static void PutFat32(string p_strImage, long p_longStartSector, long p_longSectors, string p_strLabel, string p_strFileName)
        {
            Run("mkfs.fat", "-F 32 -s 1 -n " + p_strLabel + " --offset " + p_longStartSector + " " + p_strImage + " " + p_longSectors / 2);
            string volume = p_strImage + "@@" + p_longStartSector * 512;
            string file = Path.Combine(Path.GetTempPath(), p_strFileName);
            File.WriteAllText(file, p_strLabel);
            Run("mmd", "-i " + volume + " ::/Docs");
            Run("mcopy", "-i " + volume + " " + file + " ::/Docs/" + p_strFileName);
            File.Delete(file);
        }

        /// <summary>
        /// Writes an NTFS file system (a fresh serial number each) at the start sector, holding p_strFileName in
        /// its root with the label as its text.
        /// </summary>
        internal static void PutNtfs(string p_strImage, long p_longStartSector, long p_longSectors, string p_strLabel, string p_strFileName)
        {
            string volume = p_strImage + ".volume";
            File.Delete(volume);
            using (FileStream stream = File.Create(volume))
                stream.SetLength(p_longSectors * 512);
            Run("mkntfs", "-q -F -L " + p_strLabel + " -p " + p_longStartSector + " -S 63 -H 255 " + volume);
            Run("ntfslabel", "-q --new-serial " + volume);
            string file = Path.Combine(Path.GetTempPath(), p_strFileName);
            File.WriteAllText(file, p_strLabel);
            Run("ntfscp", "-q " + volume + " " + file + " " + p_strFileName);
            File.Delete(file);
            using (FileStream target = new FileStream(p_strImage, FileMode.Open, FileAccess.Write))
            using (FileStream source = File.OpenRead(volume))
            {
                target.Position = p_longStartSector * 512;
                source.CopyTo(target);
            }
            File.Delete(volume);
        }

        /// <summary>
        /// Removes the databases that earlier scans left in the working folder.
        /// </summary>
        internal static void DeleteDatabases()
        {
            foreach (string file in Directory.GetFiles(Environment.CurrentDirectory, "SysData*.sqlite"))
                File.Delete(file);
        }
    }
}
