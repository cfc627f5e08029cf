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
            MakeTable(p_strImage, p_intSizeInMiB, "label: dos\nstart=2048, type=" + p_strType + "\n");
        }

        /// <summary>
        /// Makes an empty file of the given size (sparse), in place of any earlier one.
        /// </summary>
        internal static void MakeEmptyFile(string p_strFile, long p_longBytes)
        {
            using (FileStream stream = File.Create(p_strFile))
                stream.SetLength(p_longBytes);
        }

        /// <summary>
        /// Copies a bare volume into the image at the offset, then deletes the volume.
        /// </summary>
        internal static void PutVolume(string p_strVolume, string p_strImage, long p_longOffset)
        {
            using (FileStream target = new FileStream(p_strImage, FileMode.Open, FileAccess.Write))
            using (FileStream source = File.OpenRead(p_strVolume))
            {
                target.Position = p_longOffset;
                source.CopyTo(target);
            }
            File.Delete(p_strVolume);
        }

        /// <summary>
        /// A FAT image (FAT32 with type b, FAT16 with type 6) whose partition is reached by mtools as image@@1M; the
        /// volume serial number is p_strSerial (8 hex digits) when given.
        /// </summary>
        internal static string MakeFat(string p_strImage, int p_intSizeInMiB, int p_intFatSize, string p_strLabel, string p_strSerial = null)
        {
            MakeMbr(p_strImage, p_intSizeInMiB, p_intFatSize == 32 ? "b" : "6");
            long blocks = (p_intSizeInMiB - 1) * 1024L;
            string serial = p_strSerial != null ? " -i " + p_strSerial : "";
            Run("mkfs.fat", "-F " + p_intFatSize + " -n " + p_strLabel + serial + " --offset 2048 " + p_strImage + " " + blocks);
            return p_strImage + "@@1M";
        }

        /// <summary>
        /// An NTFS image; p_actionFill gets the path of the bare volume to fill (ntfscp) before it is put in place.
        /// </summary>
        internal static void MakeNtfs(string p_strImage, int p_intSizeInMiB, string p_strLabel, Action<string> p_actionFill)
        {
            MakeMbr(p_strImage, p_intSizeInMiB, "7");
            string volume = p_strImage + ".volume";
            MakeEmptyFile(volume, (p_intSizeInMiB - 1) * 1024L * 1024L);
            Run("mkntfs", "-q -F -L " + p_strLabel + " -p 2048 -S 63 -H 255 " + volume);
            if (p_actionFill != null)
                p_actionFill(volume);
            PutVolume(volume, p_strImage, PartitionOffset);
        }

        // Partition tables: several partitions per image, each file system written at its own start sector.

        /// <summary>
        /// Writes a sparse image of the given size and the partition table of the sfdisk script (lines of
        /// start=, size=, type=) on it.
        /// </summary>
        internal static void MakeTable(string p_strImage, int p_intSizeInMiB, string p_strScript)
        {
            MakeEmptyFile(p_strImage, p_intSizeInMiB * 1024L * 1024L);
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
            Run("mmd", "-i " + volume + " ::/Docs");
            FatImages.Copy(volume, "::/Docs/" + p_strFileName, System.Text.Encoding.ASCII.GetBytes(p_strLabel));
        }

        /// <summary>
        /// Writes an NTFS file system (a fresh serial number each) at the start sector, holding p_strFileName in
        /// its root with the label as its text.
        /// </summary>
        internal static void PutNtfs(string p_strImage, long p_longStartSector, long p_longSectors, string p_strLabel, string p_strFileName)
        {
            string volume = p_strImage + ".volume";
            MakeEmptyFile(volume, p_longSectors * 512);
            Run("mkntfs", "-q -F -L " + p_strLabel + " -p " + p_longStartSector + " -S 63 -H 255 " + volume);
            Run("ntfslabel", "-q --new-serial " + volume);
            NtfsImages.Copy(volume, p_strFileName, System.Text.Encoding.ASCII.GetBytes(p_strLabel));
            PutVolume(volume, p_strImage, p_longStartSector * 512);
        }

        // ---- Formatted scan: images with directory remains and whole files that nothing points at ----

        /// <summary>Partition-relative offset of the first carved file: a cluster boundary of every image made here,
        /// inside the first 32 MiB after the root directory.</summary>
        internal const long CarvedFilesOffset = 8 * 1024 * 1024;

        /// <summary>
        /// Small whole JPEG, PNG, PDF, HTML and MP4 files, keyed by the folder under "Raw Files" that they are carved
        /// into. The MP4's boxes are ftyp, mdat and moov; moov starts 2304 bytes into a 4 KiB block, past a 512-byte or
        /// 2 KiB cluster at the block's start.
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
            byte[] mp4 = new byte[0x2A00];
            new byte[] { 0x00, 0x00, 0x00, 0x20, 0x66, 0x74, 0x79, 0x70, 0x69, 0x73, 0x6F, 0x6D }.CopyTo(mp4, 0);
            new byte[] { 0x00, 0x00, 0x28, 0xE0, 0x6D, 0x64, 0x61, 0x74 }.CopyTo(mp4, 0x20);
            for (int index = 0x28; index < 0x2900; index++)
                mp4[index] = (byte)(0x20 + index * 7 % 95);
            new byte[] { 0x00, 0x00, 0x01, 0x00, 0x6D, 0x6F, 0x6F, 0x76 }.CopyTo(mp4, 0x2900);
            string pdf = "%PDF-1.4\n1 0 obj\n<< /Type /Catalog >>\nendobj\n" + new string('x', 2900) + "\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n";
            return new System.Collections.Generic.Dictionary<string, byte[]>
            {
                { "JPEG", jpeg }, { "PNG", png }, { "PDF", System.Text.Encoding.ASCII.GetBytes(pdf) },
                { "HTML", System.Text.Encoding.ASCII.GetBytes("<html><body>remains</body></html>") }, { "MP4", mp4 }
            };
        }

        /// <summary>
        /// Writes bytes at an offset of an image.
        /// </summary>
        internal static void WriteAt(string p_strImage, long p_longOffset, byte[] p_byteData)
        {
            using (FileStream stream = new FileStream(p_strImage, FileMode.Open, FileAccess.Write))
                WriteAt(stream, p_longOffset, p_byteData);
        }

        /// <summary>
        /// Writes bytes at an offset of an open image or volume.
        /// </summary>
        internal static void WriteAt(FileStream p_objStream, long p_longOffset, byte[] p_byteData)
        {
            p_objStream.Position = p_longOffset;
            p_objStream.Write(p_byteData, 0, p_byteData.Length);
        }

        /// <summary>
        /// Reads p_intCount bytes at an offset of an open image or volume.
        /// </summary>
        internal static byte[] ReadAt(FileStream p_objStream, long p_longOffset, int p_intCount)
        {
            byte[] buffer = new byte[p_intCount];
            p_objStream.Position = p_longOffset;
            p_objStream.Read(buffer, 0, p_intCount);
            return buffer;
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
        /// A FAT16 or FAT32 partition holding a deleted folder "Gone" with a deleted file "PLAIN.TXT" without attribute
        /// bits, then a deleted file "LongName_b.bin" (5000 bytes,
        /// <see cref="RemainsFile"/>), and the carved files in its free clusters.
        /// </summary>
        internal static void MakeFormattedFat(string p_strImage, int p_intFatSize)
        {
            string volume = MakeFat(p_strImage, 64, p_intFatSize, "FMT" + p_intFatSize);
            Run("mmd", "-i " + volume + " ::/Gone");
            FatImages.Copy(volume, "::/Gone/PLAIN.TXT", new byte[10]);
            Run("mattrib", "-i " + volume + " -a ::/Gone/PLAIN.TXT");
            FatImages.Copy(volume, "::/Gone/LongName_b.bin", RemainsFile(), RemainsModified);
            Run("mdeltree", "-i " + volume + " ::/Gone");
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
                NtfsImages.Copy(volume, "LongName_b.bin", RemainsFile());
                using (FileStream stream = new FileStream(volume, FileMode.Open, FileAccess.ReadWrite))
                    NtfsImages.Delete(stream, "LongName_b.bin");
            });
            PlaceCarvedFiles(p_strImage, PartitionOffset);
        }

        /// <summary>
        /// An exFAT partition (MBR type 7, mkfs.exfat) whose root holds the deleted folder "Gone" with the deleted file
        /// "LongName_b.bin", written as entry sets since no tool copies files into exFAT without mounting; and the
        /// carved files in its free clusters.
        /// </summary>
        internal static void MakeFormattedExFat(string p_strImage)
        {
            ExFatImageWriter.Make(p_strImage, 63, "FMTEXFAT", writer =>
                writer.AddFile(writer.AddFolder(writer.RootCluster, "Gone", 1, true), "LongName_b.bin", RemainsFile(), true));
            PlaceCarvedFiles(p_strImage, PartitionOffset);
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
            MakeEmptyFile(volume, 4 * 1024 * 1024);
            Run("mkntfs", "-q -F -c 4096 -L REMAINS " + volume);
            NtfsImages.Copy(volume, "NtfsRemain.txt", System.Text.Encoding.ASCII.GetBytes(p_strContent));
            byte[] remains = File.ReadAllBytes(volume);
            File.Delete(volume);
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

        /// <summary>
        /// Removes the disk images (disk0.img, disk1.img) and the databases that the tests leave in the working folder.
        /// </summary>
        internal static void DeleteImagesAndDatabases()
        {
            DeleteDatabases();
            File.Delete("disk0.img");
            File.Delete("disk1.img");
        }
    }
}
