using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PrinoVex.Storage.Tests.Helpers
{
    /// <summary>
    /// Makes disk images with an HFS+ volume (xorriso), an APFS container (mkapfs) or the minimal ReFS structure that
    /// ReFSReader reads (built here, no formatter exists), each in a partition at 1 MiB that leads GetPartitions to its
    /// reader: HFS+ and APFS in a GPT (their type comes from the volume's signature), HFS+ also in an MBR entry of type
    /// 0xAF, ReFS in an MBR entry of type 7.
    /// </summary>
    internal static class MacAndReFSImages
    {
        internal const string HfsLabel = "MACVOL";
        internal const string ReFSLabel = "MYREFS";
        internal const string GptName = "MACPART";
        internal const long HfsPartitionSectors = 4096;
        /// <summary>
        /// This is a 4096-byte block index: 8192 * 4096 is 32 MiB into the partition.
        /// </summary>
        internal const long ApfsBlockOfPdf = 8192;
        /// <summary>
        /// The PDF starts at 100 * 4096 = 409600 bytes, in the last cluster of the volume MakeReFS
        /// builds.
        /// </summary>
        internal const long ReFSClusterOfPdf = 100;

        /// <summary>
        /// The files put on the HFS+ volume, by path under its root: nested folders and the same name in two folders.
        /// </summary>
        internal static Dictionary<string, byte[]> HfsFiles()
        {
            return new Dictionary<string, byte[]>
            {
                { "top.txt", Encoding.ASCII.GetBytes("hello from the top\n") },
                { "dirA/same.txt", Pattern(100, 1) },
                { "dirA/doc.pdf", Pdf() },
                { "dirA/sub/deep.bin", Pattern(3000, 2) },
                { "dirB/same.txt", Pattern(5000, 3) }
            };
        }

        /// <summary>
        /// An image with a GPT (or, with p_blnInMbr, an MBR entry of type 0xAF) whose one partition holds the HFS+ volume
        /// that xorriso writes for HfsFiles.
        /// </summary>
        internal static void MakeHfsPlus(string p_strImage, bool p_blnInMbr = false)
        {
            string source = Path.Combine(Path.GetTempPath(), "hfs-" + Guid.NewGuid().ToString("N"));
            string iso = source + ".iso";
            try
            {
                foreach (KeyValuePair<string, byte[]> file in HfsFiles())
                {
                    string path = Path.Combine(source, file.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, file.Value);
                }
                DiskImages.Run("xorriso", "-as mkisofs -hfsplus -V " + HfsLabel + " -o " + iso + " " + source);
                byte[] image = File.ReadAllBytes(iso);
                // The Apple partition map (512-byte entries from sector 1) names where the HFS+ volume lies.
                for (int entry = 512; entry + 512 <= image.Length && image[entry] == 'P' && image[entry + 1] == 'M'; entry += 512)
                {
                    if (Encoding.ASCII.GetString(image, entry + 48, 9) != "Apple_HFS")
                        continue;
                    // The start and length fields are big-endian 512-byte block counts. The loop
                    // ends at the first entry without "PM".
                    long start = BigEndian(image, entry + 8) * 512;
                    long length = BigEndian(image, entry + 12) * 512;
                    if (p_blnInMbr)
                        DiskImages.MakeTable(p_strImage, 40, "label: dos\nstart=2048, size=" + HfsPartitionSectors + ", type=af\n");
                    else
                        MakeGpt(p_strImage, 40, HfsPartitionSectors, "48465300-0000-11AA-AA11-00306543ECAC", GptName);
                    // The int casts need the ISO to stay under 2 GiB.
                    DiskImages.WriteAt(p_strImage, DiskImages.PartitionOffset, image.Skip((int)start).Take((int)length).ToArray());
                    return;
                }
                throw new InvalidOperationException("xorriso wrote no Apple_HFS partition");
            }
            finally
            {
                if (Directory.Exists(source))
                    Directory.Delete(source, true);
                // File.Delete does not throw on a missing file, so this also runs when xorriso
                // failed before writing the ISO.
                File.Delete(iso);
            }
        }

        /// <summary>
        /// An image with a GPT whose one partition holds a 128 MiB APFS container (mkapfs) with a PDF in a free block.
        /// </summary>
        internal static void MakeApfs(string p_strImage)
        {
            string container = Path.Combine(Path.GetTempPath(), "apfs-" + Guid.NewGuid().ToString("N"));
            try
            {
                DiskImages.MakeEmptyFile(container, 128L * 1024 * 1024);
                DiskImages.Run("mkapfs", "-L MACAPFS " + container);
                // A 128 MiB partition from 1 MiB inside a 130 MiB image leaves room for the GPT at
                // both ends. 128 MiB / 512 = 262144 sectors.
                MakeGpt(p_strImage, 130, 128L * 1024 * 1024 / 512, "7C3457EF-0000-11AA-AA11-00306543ECAC", GptName);
                // Only the blocks mkapfs wrote are copied, so the image stays sparse.
                using (FileStream source = File.OpenRead(container))
                using (FileStream target = new FileStream(p_strImage, FileMode.Open, FileAccess.Write))
                {
                    byte[] block = new byte[4096];
                    // The copy stops at the first short read. The 128 MiB container is a whole
                    // number of 4096-byte blocks, so every block is checked.
                    for (long offset = 0; source.Read(block, 0, block.Length) == block.Length; offset += block.Length)
                        if (!block.All(value => value == 0))
                            DiskImages.WriteAt(target, DiskImages.PartitionOffset + offset, block);
                }
                // The PDF is written after the container copy, so the copy cannot overwrite it.
                DiskImages.WriteAt(p_strImage, DiskImages.PartitionOffset + ApfsBlockOfPdf * 4096, Pdf());
            }
            finally
            {
                File.Delete(container);
            }
        }

        /// <summary>
        /// An image with an MBR entry of type 7 whose partition holds what ReFSReader reads, with 4 KiB clusters: the
        /// boot sector, the superblock (cluster 30), a checkpoint (32), the object table (40) naming the volume
        /// information table (48) and the root directory table (52), the label, and a PDF at cluster 100.
        /// </summary>
        internal static void MakeReFS(string p_strImage)
        {
            const int cluster = 4096;
            // The volume is 101 clusters, 413696 bytes, with the PDF cluster last.
            byte[] volume = new byte[(ReFSClusterOfPdf + 1) * cluster];
            Put(volume, 3, Encoding.ASCII.GetBytes("ReFS"));
            Put(volume, 16, Encoding.ASCII.GetBytes("FSRS"));
            // 512 bytes per sector times 8 sectors per cluster must stay equal to cluster.
            Put(volume, 32, BitConverter.GetBytes(512));
            Put(volume, 36, BitConverter.GetBytes(8));
            Put(volume, 0x38, BitConverter.GetBytes(0x1122334455667788UL));

            int superblock = 30 * cluster;
            Put(volume, superblock, Encoding.ASCII.GetBytes("SUPB"));
            // The superblock's checkpoint list sits at 0xA0 and has 2 entries. Only cluster 32
            // gets a checkpoint written.
            Put(volume, superblock + 0x70, BitConverter.GetBytes(0xA0));
            Put(volume, superblock + 0x74, BitConverter.GetBytes(2));
            Put(volume, superblock + 0xA0, BitConverter.GetBytes(32UL));
            Put(volume, superblock + 0xA8, BitConverter.GetBytes(33UL));

            int checkpoint = 32 * cluster;
            Put(volume, checkpoint, Encoding.ASCII.GetBytes("CHKP"));
            // These offsets point inside the checkpoint, to 0x100 and 0x108, where the table
            // cluster numbers 40 and 44 are stored.
            Put(volume, checkpoint + 148, BitConverter.GetBytes(0x100));
            Put(volume, checkpoint + 168, BitConverter.GetBytes(0x108));
            Put(volume, checkpoint + 0x100, BitConverter.GetBytes((ushort)40));
            Put(volume, checkpoint + 0x108, BitConverter.GetBytes((ushort)44));

            // Table 2 maps table 0x500 to cluster 48 and 0x600 to cluster 52. Nothing is written
            // at cluster 52.
            PutTable(volume, 40 * cluster, 2, TableRow(0x500, 48, null), TableRow(0x600, 52, null));
            // The label is the value of the only row, in UTF-16LE.
            PutTable(volume, 48 * cluster, 0x500, TableRow(0, 0, Encoding.Unicode.GetBytes(ReFSLabel)));
            Put(volume, (int)ReFSClusterOfPdf * cluster, Pdf());

            DiskImages.MakeMbr(p_strImage, 40, "7");
            DiskImages.WriteAt(p_strImage, DiskImages.PartitionOffset, volume);
        }

        /// <summary>
        /// A whole small PDF, which the carving finds by its header and ends at its %%EOF trailer.
        /// </summary>
        internal static byte[] Pdf()
        {
            return Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [] /Count 0 >> endobj\ntrailer << /Root 1 0 R >>\n%%EOF\n");
        }

        private static void MakeGpt(string p_strImage, int p_intSizeInMiB, long p_lngSectors, string p_strType, string p_strName)
        {
            DiskImages.MakeTable(p_strImage, p_intSizeInMiB, "label: gpt\nstart=2048, size=" + p_lngSectors + ", type=" + p_strType + ", name=" + p_strName + "\n");
        }

        /// <summary>
        /// A B+ tree page as ReFSReader walks it: "MSB+", the table id at 0x48, the index root size at 80, the node
        /// header after it (rows' offset array start at +16, row count at +20) and rows 256 bytes apart.
        /// </summary>
        private static void PutTable(byte[] p_btVolume, int p_intOffset, int p_intTableId, params byte[][] p_arrRows)
        {
            const int indexRoot = 0x28;
            const int arrayStart = 0x28;
            // The node header follows the 0x28-byte index root at offset 80, so it starts 120
            // bytes into the page.
            int node = p_intOffset + 80 + indexRoot;
            Put(p_btVolume, p_intOffset, Encoding.ASCII.GetBytes("MSB+"));
            Put(p_btVolume, p_intOffset + 0x48, BitConverter.GetBytes(p_intTableId));
            Put(p_btVolume, p_intOffset + 80, BitConverter.GetBytes(indexRoot));
            Put(p_btVolume, node + 16, BitConverter.GetBytes(arrayStart));
            Put(p_btVolume, node + 20, BitConverter.GetBytes(p_arrRows.Length));
            for (int row = 0; row < p_arrRows.Length; row++)
            {
                // Rows are 0x100 apart, starting at node + 0x100. The 4-byte offset array from
                // node + 0x28 stays below the first row for up to 54 rows.
                int rowOffset = 0x100 * (row + 1);
                Put(p_btVolume, node + arrayStart + 4 * row, BitConverter.GetBytes(rowOffset));
                Put(p_btVolume, node + rowOffset, p_arrRows[row]);
            }
        }

        /// <summary>
        /// A row: key at +0x10 (its id 8 bytes in), value at +0x20 (a cluster number 32 bytes in, or the given bytes).
        /// </summary>
        private static byte[] TableRow(long p_lngKey, ushort p_ushCluster, byte[] p_btValue)
        {
            byte[] row = new byte[0x60];
            // Row header: total length, key offset and length, then value offset and length. A
            // cluster value reports 0x40 bytes.
            Put(row, 0, BitConverter.GetBytes(row.Length));
            Put(row, 4, BitConverter.GetBytes((short)0x10));
            Put(row, 6, BitConverter.GetBytes((short)8));
            Put(row, 10, BitConverter.GetBytes((short)0x20));
            Put(row, 12, BitConverter.GetBytes((short)(p_btValue != null ? p_btValue.Length : 0x40)));
            // The key's id is 8 bytes into the key at 0x10. A cluster number is 32 bytes into the
            // value at 0x20. Given value bytes must fit in the 64 bytes after 0x20.
            Put(row, 0x18, BitConverter.GetBytes(p_lngKey));
            if (p_btValue != null)
                Put(row, 0x20, p_btValue);
            else
                Put(row, 0x40, BitConverter.GetBytes(p_ushCluster));
            return row;
        }

        private static byte[] Pattern(int p_intLength, int p_intSeed)
        {
            byte[] bytes = new byte[p_intLength];
            for (int index = 0; index < bytes.Length; index++)
                bytes[index] = (byte)(index * 31 + p_intSeed * 17 + index / 256);
            return bytes;
        }

        private static long BigEndian(byte[] p_btData, int p_intOffset)
        {
            return ((long)p_btData[p_intOffset] << 24) | ((long)p_btData[p_intOffset + 1] << 16) |
                   ((long)p_btData[p_intOffset + 2] << 8) | p_btData[p_intOffset + 3];
        }

        private static void Put(byte[] p_btTarget, int p_intOffset, byte[] p_btValue)
        {
            Array.Copy(p_btValue, 0, p_btTarget, p_intOffset, p_btValue.Length);
        }
    }
}
