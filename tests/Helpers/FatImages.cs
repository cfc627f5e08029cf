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
        /// Writes the image (FAT16 in a type 4 partition, FAT32 in a type b partition, from 1 MiB) and returns the bytes
        /// of each file whose data is still on the volume, by the name the reader gives it:
        /// ROOT.TXT; DIR1\LongFileName_Multi.bin; DIR1\Sub\DEEP.TXT; DIR2\S1.BIN, S3.BIN and FRAG.BIN, which fills the
        /// clusters of the deleted S2.BIN and goes on past S3.BIN; the deleted DIR1\GONE.TXT ("?ONE.TXT") and
        /// Gone_Long_Name.txt; and DELDIR\INNER.TXT, deleted with its folder ("?ELDIR\?NNER.TXT").
        /// The deleted DIR2\S4.BIN ("?4.BIN") is listed too, but FRAG.BIN took its clusters.
        /// </summary>
        internal static Dictionary<string, byte[]> MakeFatTree(string p_strImage, int p_intFatSize, string p_strSerial)
        {
            DiskImages.MakeMbr(p_strImage, 40, p_intFatSize == 32 ? "b" : "4");
            DiskImages.Run("mkfs.fat", "-F " + p_intFatSize + " -n TEST" + p_intFatSize + " -i " + p_strSerial + " --offset 2048 " + p_strImage + " " + 39 * 1024);
            string volume = p_strImage + "@@1M";
            string source = Path.Combine(Path.GetTempPath(), "fattree" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(source);
            Random random = new Random(p_intFatSize);
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            Func<string, int, DateTime, string> write = (name, size, time) =>
            {
                byte[] bytes = new byte[size];
                random.NextBytes(bytes);
                string path = Path.Combine(source, name);
                File.WriteAllBytes(path, bytes);
                File.SetLastWriteTime(path, time);
                contents[name] = bytes;
                return "'" + path + "'";
            };
            try
            {
                DiskImages.Run("mmd", "-i " + volume + " ::/DIR1 ::/DIR1/Sub ::/DIR2");
                DiskImages.Run("mcopy", "-m -i " + volume + " " + write("ROOT.TXT", 700, Stamp) + " ::/");
                DiskImages.Run("mcopy", "-m -i " + volume + " " + write("LongFileName_Multi.bin", 10000, Stamp) + " ::/DIR1/");
                DiskImages.Run("mcopy", "-m -i " + volume + " " + write("DEEP.TXT", 5, Stamp) + " ::/DIR1/Sub/");
                for (int index = 1; index <= 4; index++)
                    DiskImages.Run("mcopy", "-m -i " + volume + " " + write("S" + index + ".BIN", 1500, Stamp) + " ::/DIR2/");
                DiskImages.Run("mdel", "-i " + volume + " ::/DIR2/S2.BIN ::/DIR2/S4.BIN");
                if (p_intFatSize == 32)
                    ResetNextFreeCluster(p_strImage);
                DiskImages.Run("mcopy", "-m -i " + volume + " " + write("FRAG.BIN", 9000, FragmentedStamp) + " ::/DIR2/");
                DiskImages.Run("mcopy", "-m -i " + volume + " " + write("GONE.TXT", 3000, Stamp) + " " + write("Gone_Long_Name.txt", 2100, Stamp) + " ::/");
                DiskImages.Run("mmd", "-i " + volume + " ::/DELDIR");
                DiskImages.Run("mcopy", "-m -i " + volume + " " + write("INNER.TXT", 2500, Stamp) + " ::/DELDIR/");
                DiskImages.Run("mdel", "-i " + volume + " ::/GONE.TXT ::/Gone_Long_Name.txt");
                DiskImages.Run("mdeltree", "-i " + volume + " ::/DELDIR");
            }
            finally
            {
                Directory.Delete(source, true);
            }
            contents["?ONE.TXT"] = contents["GONE.TXT"];
            contents["?NNER.TXT"] = contents["INNER.TXT"];
            contents.Remove("GONE.TXT");
            contents.Remove("INNER.TXT");
            contents.Remove("S2.BIN");
            contents.Remove("S4.BIN");
            return contents;
        }

        /// <summary>
        /// Sets the FAT32 FSInfo "next free cluster" hint back to 2, so that mtools fills the freed clusters first.
        /// </summary>
        private static void ResetNextFreeCluster(string p_strImage)
        {
            using (FileStream stream = new FileStream(p_strImage, FileMode.Open, FileAccess.ReadWrite))
            {
                byte[] sector = new byte[2];
                stream.Position = DiskImages.PartitionOffset + 0x30;
                stream.Read(sector, 0, 2);
                stream.Position = DiskImages.PartitionOffset + BitConverter.ToUInt16(sector, 0) * 512L + 492;
                stream.Write(BitConverter.GetBytes(2), 0, 4);
            }
        }
    }
}
