using System;
using System.Collections.Generic;
using System.IO;

namespace PrinoVex.Storage.Tests.Helpers
{
    /// <summary>
    /// Makes FAT16 and FAT32 disk images holding a small tree (folders, a nested folder, a long-named multi-cluster file,
    /// a fragmented file, deleted files and a deleted folder) with mkfs.fat and mtools, on an MBR made by DiskImages.
    /// </summary>
    internal static class FatImages
    {
        /// <summary>Created and modified time of every file but FRAG.BIN (FAT keeps times in 2 s steps).</summary>
        internal static readonly DateTime Stamp = new DateTime(2021, 3, 4, 5, 6, 46);

        /// <summary>Created and modified time of FRAG.BIN.</summary>
        internal static readonly DateTime FragmentedStamp = new DateTime(2019, 7, 8, 9, 10, 58);

        /// <summary>
        /// Writes the image (FAT16 in a type 6 partition, FAT32 in a type b partition, from 1 MiB) and returns the bytes
        /// of each file whose data is still on the volume, by the name the reader gives it:
        /// ROOT.TXT, without attribute bits; DIR1\LongFileName_Multi.bin; DIR1\Sub\DEEP.TXT; DIR2\S1.BIN, S3.BIN and FRAG.BIN, which fills the
        /// clusters of the deleted S2.BIN and goes on past S3.BIN; the deleted DIR1\GONE.TXT ("?ONE.TXT") and
        /// Gone_Long_Name.txt; and DELDIR\INNER.TXT, deleted with its folder ("?ELDIR\?NNER.TXT").
        /// The deleted DIR2\S4.BIN ("?4.BIN") is listed too, but FRAG.BIN took its clusters.
        /// </summary>
        internal static Dictionary<string, byte[]> MakeFatTree(string p_strImage, int p_intFatSize, string p_strSerial)
        {
            string volume = DiskImages.MakeFat(p_strImage, 40, p_intFatSize, "TEST" + p_intFatSize, p_strSerial);
            // The Random is seeded with the FAT size, so each size always gets the same bytes and
            // the returned contents match what was written.
            Random random = new Random(p_intFatSize);
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            Action<string, string, int, DateTime> write = (folder, name, size, time) =>
            {
                byte[] bytes = new byte[size];
                random.NextBytes(bytes);
                // Keys are bare file names without the folder, so every name in the tree must be
                // unique or an earlier entry is overwritten.
                contents[name] = bytes;
                Copy(volume, folder + name, bytes, time);
            };
            DiskImages.Run("mmd", "-i " + volume + " ::/DIR1 ::/DIR1/Sub ::/DIR2");
            write("::/", "ROOT.TXT", 700, Stamp);
            // -a clears the archive bit that mcopy sets, which leaves ROOT.TXT with no attribute
            // bits.
            DiskImages.Run("mattrib", "-i " + volume + " -a ::/ROOT.TXT");
            write("::/DIR1/", "LongFileName_Multi.bin", 10000, Stamp);
            write("::/DIR1/Sub/", "DEEP.TXT", 5, Stamp);
            for (int index = 1; index <= 4; index++)
                write("::/DIR2/", "S" + index + ".BIN", 1500, Stamp);
            // Deleting S2 and S4 leaves free holes between S1 and S3 and after S3, which FRAG.BIN
            // must fill.
            DiskImages.Run("mdel", "-i " + volume + " ::/DIR2/S2.BIN ::/DIR2/S4.BIN");
            // Only FAT32 has an FSInfo hint; without the reset mtools would allocate after S4.BIN
            // and FRAG.BIN would not land in the freed clusters.
            if (p_intFatSize == 32)
                ResetNextFreeCluster(p_strImage);
            write("::/DIR2/", "FRAG.BIN", 9000, FragmentedStamp);
            write("::/", "GONE.TXT", 3000, Stamp);
            write("::/", "Gone_Long_Name.txt", 2100, Stamp);
            DiskImages.Run("mmd", "-i " + volume + " ::/DELDIR");
            write("::/DELDIR/", "INNER.TXT", 2500, Stamp);
            DiskImages.Run("mdel", "-i " + volume + " ::/GONE.TXT ::/Gone_Long_Name.txt");
            DiskImages.Run("mdeltree", "-i " + volume + " ::/DELDIR");
            // The '?' keys must be copied before the removals below, which drop the original
            // names.
            contents["?ONE.TXT"] = contents["GONE.TXT"];
            contents["?NNER.TXT"] = contents["INNER.TXT"];
            contents.Remove("GONE.TXT");
            contents.Remove("INNER.TXT");
            // S2 and S4 are dropped because FRAG.BIN now holds their clusters.
            contents.Remove("S2.BIN");
            contents.Remove("S4.BIN");
            return contents;
        }

        /// <summary>
        /// Copies the bytes into the FAT volume (mtools' image@@offset) as p_strPath ("::/Folder/NAME"), modified at
        /// p_dtModified when given, else now.
        /// </summary>
        internal static void Copy(string p_strVolume, string p_strPath, byte[] p_btData, DateTime? p_dtModified = null)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, p_btData);
            if (p_dtModified.HasValue)
                File.SetLastWriteTime(file, p_dtModified.Value);
            DiskImages.Run("mcopy", (p_dtModified.HasValue ? "-m " : "") + "-i " + p_strVolume + " " + file + " \"" + p_strPath + "\"");
            File.Delete(file);
        }

        /// <summary>
        /// Sets the FAT32 FSInfo "next free cluster" hint back to 2, so that mtools fills the freed clusters first.
        /// </summary>
        private static void ResetNextFreeCluster(string p_strImage)
        {
            using (FileStream stream = new FileStream(p_strImage, FileMode.Open, FileAccess.ReadWrite))
            {
                // Offset 0x30 of the FAT32 boot sector holds the FSInfo sector number; 512-byte
                // sectors are assumed. Offset 492 in FSInfo is the next-free-cluster hint.
                long fsInfo = DiskImages.PartitionOffset + BitConverter.ToUInt16(DiskImages.ReadAt(stream, DiskImages.PartitionOffset + 0x30, 2), 0) * 512L;
                DiskImages.WriteAt(stream, fsInfo + 492, BitConverter.GetBytes(2));
            }
        }
    }
}
