using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace PrinoVex.Storage.Tests.Helpers
{
    /// <summary>
    /// Makes an NTFS disk image holding a small tree. ntfscp copies files into the root only and nothing here makes
    /// folders or deletes without mounting, so the tree is shaped afterwards in the MFT records that ntfscp wrote: a
    /// record becomes a folder (directory flag), a record is moved under a folder (the parent reference of its
    /// $FILE_NAME), or is deleted (in-use flag cleared; its data stays, as after a delete). The reader walks the MFT
    /// records, not the folder indexes, so these are the fields it reads.
    /// </summary>
    internal static class NtfsImages
    {
        /// <summary>Where the recycled file was deleted from, as its $I entry (version 2, Windows 10) keeps it.</summary>
        internal const string RecycledOriginalPath = @"C:\Docs\report.txt";

        /// <summary>
        /// Writes a 17 MiB image (MBR, NTFS "NTFSVOL" from 1 MiB) and returns each file's bytes by the name the reader
        /// gives it: small.txt (6 bytes) and Docs\note.txt (300 bytes, its data resident in the record past byte 510,
        /// where the update-sequence fixup applies); big.bin (200000 bytes, non-resident); frag.bin (150000 bytes) in two
        /// runs, the second before the first, because fill0.bin and fill1.bin take the free space but 30 clusters
        /// ahead of the MFT zone; the deleted Docs\gone.bin; and $RECYCLE.BIN\S-1-5-21-1-2-3-1001 with the pair
        /// $IAB12CD.txt (resident) and $RAB12CD.txt, which the reader names report.txt.
        /// </summary>
        internal static Dictionary<string, byte[]> MakeNtfsTree(string p_strImage)
        {
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            // The fixed seed keeps the returned bytes the same on every run.
            Random random = new Random(9);
            Func<int, byte[]> randomBytes = size =>
            {
                byte[] bytes = new byte[size];
                random.NextBytes(bytes);
                return bytes;
            };
            DiskImages.MakeNtfs(p_strImage, 17, "NTFSVOL", volume =>
            {
                Copy(volume, "small.txt", contents["small.txt"] = Encoding.ASCII.GetBytes("hello\n"));
                Copy(volume, "big.bin", contents["big.bin"] = randomBytes(200000));
                // Empty files that MakeFolder later flags as folders.
                Copy(volume, "Docs", new byte[0]);
                // 30 copies of "note line\n" make the 300 bytes.
                Copy(volume, "note.txt", contents["note.txt"] = Encoding.ASCII.GetBytes(new StringBuilder().Insert(0, "note line\n", 30).ToString()));
                Copy(volume, "gone.bin", contents["gone.bin"] = randomBytes(10000));
                Copy(volume, "$RECYCLE.BIN", new byte[0]);
                Copy(volume, "S-1-5-21-1-2-3-1001", new byte[0]);
                MemoryStream entry = new MemoryStream();
                using (BinaryWriter writer = new BinaryWriter(entry))
                {
                    writer.Write(2L);
                    writer.Write(5000L);
                    writer.Write(new DateTime(2024, 5, 17, 10, 20, 30, DateTimeKind.Utc).ToFileTimeUtc());
                    writer.Write(RecycledOriginalPath.Length + 1);
                    writer.Write(Encoding.Unicode.GetBytes(RecycledOriginalPath + "\0"));
                }
                Copy(volume, "$IAB12CD.txt", entry.ToArray());
                Copy(volume, "$RAB12CD.txt", contents["report.txt"] = randomBytes(5000));
                // frag.bin needs 37 clusters for its 150000 bytes, more than the 30 left free, so
                // it cannot lie in one run.
                FillFreeSpace(volume, 30);
                Copy(volume, "frag.bin", contents["frag.bin"] = randomBytes(150000));

                // The record edits come after every ntfscp copy, since Find looks up the records
                // those copies wrote.
                using (FileStream stream = new FileStream(volume, FileMode.Open, FileAccess.ReadWrite))
                {
                    MakeFolder(stream, "Docs");
                    MakeFolder(stream, "$RECYCLE.BIN");
                    MakeFolder(stream, "S-1-5-21-1-2-3-1001");
                    Move(stream, "note.txt", "Docs");
                    Move(stream, "gone.bin", "Docs");
                    Move(stream, "S-1-5-21-1-2-3-1001", "$RECYCLE.BIN");
                    Move(stream, "$IAB12CD.txt", "S-1-5-21-1-2-3-1001");
                    Move(stream, "$RAB12CD.txt", "S-1-5-21-1-2-3-1001");
                    Delete(stream, "gone.bin");
                }
            });
            return contents;
        }

        /// <summary>
        /// Copies the bytes into the root of the volume as p_strName.
        /// </summary>
        internal static void Copy(string p_strVolume, string p_strName, byte[] p_btData)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, p_btData);
            DiskImages.Run("ntfscp", "-q \"" + p_strVolume + "\" \"" + file + "\" \"" + p_strName + "\"");
            File.Delete(file);
        }

        /// <summary>
        /// Fills each free stretch of 64 clusters or more, but the first (the MFT zone, which is allocated last), with
        /// files fill0.bin, fill1.bin, ... and leaves p_intClustersLeft clusters free at the end of the last one.
        /// </summary>
        private static void FillFreeSpace(string p_strVolume, int p_intClustersLeft)
        {
            ProcessStartInfo start = new ProcessStartInfo("ntfscat", "-f \"" + p_strVolume + "\" $Bitmap")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            MemoryStream bitmap = new MemoryStream();
            using (Process process = Process.Start(start))
            {
                process.StandardOutput.BaseStream.CopyTo(bitmap);
                process.WaitForExit();
            }
            byte[] bits = bitmap.ToArray();
            // 4096-byte clusters are assumed, counted over the whole volume file.
            long clusters = new FileInfo(p_strVolume).Length / 4096;
            List<long> stretches = new List<long>();
            long free = 0;
            // The extra pass at cluster == clusters closes a free stretch that reaches the end.
            for (long cluster = 0; cluster <= clusters; cluster++)
            {
                // One bit per cluster, lowest bit first; 0 means free.
                if (cluster < clusters && (bits[cluster / 8] & (1 << (int)(cluster % 8))) == 0)
                    free++;
                else
                {
                    if (free >= 64)
                        stretches.Add(free);
                    free = 0;
                }
            }
            // The first stretch in disk order is kept free. With no stretch of 64 or more
            // clusters, this throws.
            stretches.RemoveAt(0);
            stretches.Sort();
            stretches.Reverse();
            for (int index = 0; index < stretches.Count; index++)
                Copy(p_strVolume, "fill" + index + ".bin", new byte[(stretches[index] - (index == stretches.Count - 1 ? p_intClustersLeft : 0)) * 4096]);
        }

        private static void MakeFolder(FileStream p_objVolume, string p_strName)
        {
            long record = Find(p_objVolume, p_strName);
            byte[] flags = DiskImages.ReadAt(p_objVolume, record + 0x16, 1);
            // In the record header flags at 0x16, 0x01 marks the record in use and 0x02 marks a
            // folder.
            flags[0] |= 0x02;
            DiskImages.WriteAt(p_objVolume, record + 0x16, flags);
        }

        /// <summary>
        /// Marks the MFT record whose $FILE_NAME is p_strName as deleted: its in-use flag cleared, its data left in place.
        /// </summary>
        internal static void Delete(FileStream p_objVolume, string p_strName)
        {
            long record = Find(p_objVolume, p_strName);
            byte[] flags = DiskImages.ReadAt(p_objVolume, record + 0x16, 1);
            flags[0] &= 0xFE;
            DiskImages.WriteAt(p_objVolume, record + 0x16, flags);
        }

        /// <summary>
        /// Points the parent reference of the record's $FILE_NAME at the folder's record (number and sequence number).
        /// </summary>
        private static void Move(FileStream p_objVolume, string p_strName, string p_strFolder)
        {
            long record = Find(p_objVolume, p_strName);
            long folder = Find(p_objVolume, p_strFolder);
            byte[] reference = new byte[8];
            // The parent reference is the 48-bit record number from 0x2C, with bytes 4 and 5 left
            // zero, then the sequence number from 0x10 in bytes 6 and 7. It fills the first 8
            // bytes of the $FILE_NAME content.
            BitConverter.GetBytes(BitConverter.ToUInt32(DiskImages.ReadAt(p_objVolume, folder + 0x2C, 4), 0)).CopyTo(reference, 0);
            Array.Copy(DiskImages.ReadAt(p_objVolume, folder + 0x10, 2), 0, reference, 6, 2);
            DiskImages.WriteAt(p_objVolume, FileNameContent(p_objVolume, record), reference);
        }

        /// <summary>
        /// The disk offset of the MFT record whose $FILE_NAME is p_strName (records from 16 on, in the MFT's first run).
        /// </summary>
        private static long Find(FileStream p_objVolume, string p_strName)
        {
            byte[] boot = DiskImages.ReadAt(p_objVolume, 0, 512);
            // The MFT cluster from 0x30, times bytes per sector at 11, times sectors per cluster
            // at 13. Records are taken as 1024 bytes and contiguous.
            long mft = BitConverter.ToInt64(boot, 0x30) * BitConverter.ToUInt16(boot, 11) * boot[13];
            for (long record = mft + 16 * 1024; ; record += 1024)
            {
                if (Encoding.ASCII.GetString(DiskImages.ReadAt(p_objVolume, record, 4)) != "FILE")
                    throw new InvalidOperationException(p_strName + " has no MFT record");
                long content = FileNameContent(p_objVolume, record);
                if (content < 0)
                    continue;
                /// <summary>
                /// The name length in characters is at +64, and the UTF-16 name follows at +66.
                /// </summary>
                byte[] name = DiskImages.ReadAt(p_objVolume, content + 66, 2 * DiskImages.ReadAt(p_objVolume, content + 64, 1)[0]);
                if (Encoding.Unicode.GetString(name) == p_strName)
                    return record;
            }
        }

        private static long FileNameContent(FileStream p_objVolume, long p_lngRecord)
        {
            // The first attribute starts at the offset stored at 0x14. Type 0x30 is $FILE_NAME and
            // 0xFFFFFFFF ends the list, giving -1 when there is no name.
            long attribute = p_lngRecord + BitConverter.ToUInt16(DiskImages.ReadAt(p_objVolume, p_lngRecord + 0x14, 2), 0);
            uint type;
            while ((type = BitConverter.ToUInt32(DiskImages.ReadAt(p_objVolume, attribute, 4), 0)) != 0x30)
            {
                if (type == 0xFFFFFFFF)
                    return -1;
                attribute += BitConverter.ToUInt32(DiskImages.ReadAt(p_objVolume, attribute + 4, 4), 0);
            }
            // The content offset of the resident attribute is at +0x14.
            return attribute + BitConverter.ToUInt16(DiskImages.ReadAt(p_objVolume, attribute + 0x14, 2), 0);
        }
    }
}
