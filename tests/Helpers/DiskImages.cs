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

        // ---- Formatted scan: images with directory remains and whole files that nothing points at ----

        /// <summary>Partition-relative offset of the first carved file: a cluster boundary of every image made here,
        /// inside the first 32 MiB after the root directory.</summary>
        internal const long CarvedFilesOffset = 8 * 1024 * 1024;

        /// <summary>
        /// Small whole JPEG, PNG, PDF and HTML files, keyed by the folder under "Raw Files" that they are carved into.
        /// </summary>
        internal static System.Collections.Generic.Dictionary<string, byte[]> CarvedFiles()
        {
            byte[] jpeg = new byte[9002];
            new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00 }.CopyTo(jpeg, 0);
            for (int index = 11; index < jpeg.Length - 2; index++)
                jpeg[index] = (byte)(0x20 + index * 7 % 95);
            jpeg[jpeg.Length - 2] = 0xFF;
            jpeg[jpeg.Length - 1] = 0xD9;
            byte[] png =
            {
                0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00,
                0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x00, 0x00, 0x00, 0x00, 0x3A, 0x7E, 0x9B, 0x55, 0x00, 0x00, 0x00,
                0x0A, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x00, 0x00, 0x02, 0x00, 0x01, 0x48, 0xAF, 0xA4,
                0x71, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82
            };
            string pdf = "%PDF-1.4\n1 0 obj\n<< /Type /Catalog >>\nendobj\n" + new string('x', 2900) + "\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n";
            return new System.Collections.Generic.Dictionary<string, byte[]>
            {
                { "JPEG", jpeg }, { "PNG", png }, { "PDF", System.Text.Encoding.ASCII.GetBytes(pdf) },
                { "HTML", System.Text.Encoding.ASCII.GetBytes("<html><body>remains</body></html>") }
            };
        }

        /// <summary>
        /// Writes bytes at an offset of an image.
        /// </summary>
        internal static void WriteAt(string p_strImage, long p_longOffset, byte[] p_byteData)
        {
            using (FileStream stream = new FileStream(p_strImage, FileMode.Open, FileAccess.Write))
            {
                stream.Position = p_longOffset;
                stream.Write(p_byteData, 0, p_byteData.Length);
            }
        }

        /// <summary>
        /// Writes the carved files (<see cref="CarvedFiles"/>) 64 KiB apart from CarvedFilesOffset of the partition at
        /// p_longPartitionOffset, zero-filled behind them.
        /// </summary>
        internal static void PlaceCarvedFiles(string p_strImage, long p_longPartitionOffset)
        {
            long offset = p_longPartitionOffset + CarvedFilesOffset;
            foreach (byte[] data in CarvedFiles().Values)
            {
                WriteAt(p_strImage, offset, data);
                offset += 64 * 1024;
            }
        }

        /// <summary>
        /// A FAT16 or FAT32 partition holding a deleted folder "Gone" with a deleted file "LongName_b.bin" (5000 bytes,
        /// <see cref="RemainsFile"/>), and the carved files in its free clusters.
        /// </summary>
        internal static void MakeFormattedFat(string p_strImage, int p_intFatSize)
        {
            string volume = MakeFat(p_strImage, 64, p_intFatSize, "FMT" + p_intFatSize);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, RemainsFile());
            File.SetLastWriteTime(file, RemainsModified);
            Run("mmd", "-i " + volume + " ::/Gone");
            Run("mcopy", "-m -i " + volume + " " + file + " ::/Gone/LongName_b.bin");
            Run("mdeltree", "-i " + volume + " ::/Gone");
            File.Delete(file);
            PlaceCarvedFiles(p_strImage, PartitionOffset);
        }

        /// <summary>
        /// The modification time of the deleted file "LongName_b.bin" on FAT: FAT keeps seconds in units of two.
        /// </summary>
        internal static readonly DateTime RemainsModified = new DateTime(2021, 3, 4, 5, 6, 46);

        /// <summary>
        /// The content of the deleted file "LongName_b.bin".
        /// </summary>
        internal static byte[] RemainsFile()
        {
            byte[] data = new byte[5000];
            for (int index = 0; index < data.Length; index++)
                data[index] = (byte)('a' + index % 26);
            return data;
        }

        /// <summary>
        /// An NTFS partition holding the deleted file "LongName_b.bin" (copied in, then its record's in-use flag cleared)
        /// and the carved files in its free clusters.
        /// </summary>
        internal static void MakeFormattedNtfs(string p_strImage)
        {
            MakeNtfs(p_strImage, 64, "FMTNTFS", volume =>
            {
                string file = Path.GetTempFileName();
                File.WriteAllBytes(file, RemainsFile());
                Run("ntfscp", "-f " + volume + " " + file + " LongName_b.bin");
                File.Delete(file);
                ClearNtfsInUseFlag(volume, 64);
            });
            PlaceCarvedFiles(p_strImage, PartitionOffset);
        }

        /// <summary>
        /// Marks an MFT record (1 KiB records, contiguous $MFT) of a bare NTFS volume as deleted.
        /// </summary>
        internal static void ClearNtfsInUseFlag(string p_strVolume, int p_intRecord)
        {
            using (FileStream stream = new FileStream(p_strVolume, FileMode.Open, FileAccess.ReadWrite))
            {
                byte[] boot = new byte[512];
                stream.Read(boot, 0, boot.Length);
                long record = BitConverter.ToInt64(boot, 0x30) * BitConverter.ToUInt16(boot, 0x0B) * boot[0x0D] + p_intRecord * 1024L;
                stream.Position = record + 0x16;
                int flags = stream.ReadByte();
                stream.Position = record + 0x16;
                stream.WriteByte((byte)(flags & ~1));
            }
        }

        /// <summary>
        /// An exFAT partition (MBR type 7, mkfs.exfat) whose root holds the deleted folder "Gone" with the deleted file
        /// "LongName_b.bin", written as entry sets since no tool copies files into exFAT without mounting; and the
        /// carved files in its free clusters.
        /// </summary>
        internal static void MakeFormattedExFat(string p_strImage)
        {
            MakeMbr(p_strImage, 64, "7");
            string volume = p_strImage + ".volume";
            File.Delete(volume);
            using (FileStream stream = File.Create(volume))
                stream.SetLength(63 * 1024L * 1024L);
            Run("mkfs.exfat", "-L FMTEXFAT " + volume);
            byte[] boot = new byte[512];
            using (FileStream stream = File.OpenRead(volume))
                stream.Read(boot, 0, boot.Length);
            long bytesPerSector = 1L << boot[108];
            long bytesPerCluster = bytesPerSector << boot[109];
            long heap = BitConverter.ToUInt32(boot, 88) * bytesPerSector;
            Func<uint, long> clusterOffset = cluster => heap + (cluster - 2) * bytesPerCluster;
            long root = clusterOffset(BitConverter.ToUInt32(boot, 96));
            byte[] rootCluster = new byte[bytesPerCluster];
            using (FileStream stream = File.OpenRead(volume))
            {
                stream.Position = root;
                stream.Read(rootCluster, 0, rootCluster.Length);
            }
            int free = 0;
            while (rootCluster[free] != 0)
                free += 32;
            byte[] data = RemainsFile();
            WriteAt(volume, root + free, ExFatEntrySet("Gone", 0x10, 100, bytesPerCluster));
            WriteAt(volume, clusterOffset(100), ExFatEntrySet("LongName_b.bin", 0x20, 101, data.Length));
            WriteAt(volume, clusterOffset(101), data);
            using (FileStream target = new FileStream(p_strImage, FileMode.Open, FileAccess.Write))
            using (FileStream source = File.OpenRead(volume))
            {
                target.Position = PartitionOffset;
                source.CopyTo(target);
            }
            File.Delete(volume);
            PlaceCarvedFiles(p_strImage, PartitionOffset);
        }

        /// <summary>
        /// A deleted exFAT entry set (0x05 file, 0x40 stream extension, 0x41 names) with its set checksum and name hash.
        /// </summary>
        internal static byte[] ExFatEntrySet(string p_strName, ushort p_ushortAttributes, uint p_uintFirstCluster, long p_longSize)
        {
            int nameEntries = (p_strName.Length + 14) / 15;
            byte[] set = new byte[32 * (2 + nameEntries)];
            set[0] = 0x05;
            set[1] = (byte)(1 + nameEntries);
            BitConverter.GetBytes(p_ushortAttributes).CopyTo(set, 4);
            uint timestamp = (46u << 25) | (1u << 21) | (2u << 16) | (12u << 11); // 2026-01-02 12:00:00
            for (int offset = 8; offset <= 16; offset += 4)
                BitConverter.GetBytes(timestamp).CopyTo(set, offset);
            set[32] = 0x40;
            set[33] = 0x03;
            set[35] = (byte)p_strName.Length;
            ushort hash = 0;
            foreach (byte value in System.Text.Encoding.Unicode.GetBytes(p_strName.ToUpperInvariant()))
                hash = (ushort)(((hash << 15) | (hash >> 1)) + value);
            BitConverter.GetBytes(hash).CopyTo(set, 36);
            BitConverter.GetBytes(p_longSize).CopyTo(set, 40);
            BitConverter.GetBytes(p_uintFirstCluster).CopyTo(set, 52);
            BitConverter.GetBytes(p_longSize).CopyTo(set, 56);
            byte[] name = System.Text.Encoding.Unicode.GetBytes(p_strName);
            for (int index = 0; index < nameEntries; index++)
            {
                set[64 + 32 * index] = 0x41;
                Array.Copy(name, 30 * index, set, 64 + 32 * index + 2, Math.Min(30, name.Length - 30 * index));
            }
            ushort checksum = 0;
            for (int index = 0; index < set.Length; index++)
                if (index != 2 && index != 3)
                    checksum = (ushort)(((checksum << 15) | (checksum >> 1)) + set[index]);
            BitConverter.GetBytes(checksum).CopyTo(set, 2);
            return set;
        }

        /// <summary>
        /// The start of a FAT directory cluster that nothing points at: ".", ".." and the deleted 8.3 entry "?OST.TXT"
        /// (its data at cluster 3, 5 bytes), dated 2026-01-02 12:00.
        /// </summary>
        internal static byte[] LostFatDirectory()
        {
            byte[] entries = new byte[96];
            string[] names = { ".          ", "..         ", "\u00E5OST    TXT" };
            for (int index = 0; index < names.Length; index++)
            {
                int entry = 32 * index;
                for (int character = 0; character < 11; character++)
                    entries[entry + character] = (byte)names[index][character];
                entries[entry + 11] = (byte)(index < 2 ? 0x10 : 0x20);
                foreach (int offset in new[] { 0x0E, 0x16 })
                    BitConverter.GetBytes((ushort)(12 << 11)).CopyTo(entries, entry + offset);
                foreach (int offset in new[] { 0x10, 0x12, 0x18 })
                    BitConverter.GetBytes((ushort)((46 << 9) | (1 << 5) | 2)).CopyTo(entries, entry + offset);
            }
            entries[64 + 0x1A] = 3;
            entries[64 + 0x1C] = 5;
            return entries;
        }

        /// <summary>
        /// The first 4 MiB of a bare NTFS volume (4 KiB clusters, $MFT at cluster 4) holding the resident file
        /// "NtfsRemain.txt" with the given content: NTFS remains to write into another file system's free clusters.
        /// </summary>
        internal static byte[] NtfsRemains(string p_strContent)
        {
            string volume = Path.GetTempFileName();
            string file = Path.GetTempFileName();
            using (FileStream stream = File.Create(volume))
                stream.SetLength(4 * 1024 * 1024);
            Run("mkntfs", "-q -F -c 4096 -L REMAINS " + volume);
            File.WriteAllText(file, p_strContent);
            Run("ntfscp", "-f " + volume + " " + file + " NtfsRemain.txt");
            byte[] remains = File.ReadAllBytes(volume);
            File.Delete(volume);
            File.Delete(file);
            return remains;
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
