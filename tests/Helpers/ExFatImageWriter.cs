using System;
using System.IO;
using System.Text;

namespace PrinoVex.Storage.Tests.Helpers
{
    /// <summary>
    /// Writes folders and files into an exFAT volume made by mkfs.exfat, which no tool here can fill without mounting:
    /// directory entry sets (file 0x85, stream extension 0xC0, file names 0xC1; 0x05/0x40/0x41 when deleted) with their
    /// SetChecksum and NameHash, allocation bitmap bits, and FAT chains for folders. Files are contiguous and marked
    /// NoFatChain, as Windows writes them, unless fragmented; a folder's clusters are chained through the FAT, and a full
    /// folder grows by a cluster.
    /// </summary>
    internal sealed class ExFatImageWriter : IDisposable
    {
        /// <summary>Created, modified and accessed time of everything written (exFAT keeps times in 2 s steps).</summary>
        internal static readonly DateTime Stamp = new DateTime(2024, 5, 17, 10, 20, 30);

        private readonly FileStream m_objVolume;
        private readonly int m_intBytesPerCluster;
        private readonly long m_lngFatOffset;
        private readonly long m_lngClusterHeapOffset;
        private readonly uint m_uintBitmapCluster;
        private uint m_uintNextFreeCluster;

        /// <summary>The first cluster of the root directory.</summary>
        internal uint RootCluster { get; private set; }

        /// <summary>
        /// Makes p_strImage with an MBR whose one partition (type 7, from 1 MiB) holds an exFAT volume of p_intVolumeInMiB
        /// labelled p_strLabel, lets p_actionFill write into the volume, and puts the volume in place.
        /// </summary>
        internal static void Make(string p_strImage, int p_intVolumeInMiB, string p_strLabel, Action<ExFatImageWriter> p_actionFill)
        {
            DiskImages.MakeMbr(p_strImage, p_intVolumeInMiB + 1, "7");
            string volume = p_strImage + ".volume";
            DiskImages.MakeEmptyFile(volume, p_intVolumeInMiB * 1024L * 1024L);
            DiskImages.Run("mkfs.exfat", "-L " + p_strLabel + " " + volume);
            using (ExFatImageWriter writer = new ExFatImageWriter(volume))
                p_actionFill(writer);
            DiskImages.PutVolume(volume, p_strImage, DiskImages.PartitionOffset);
        }

        private ExFatImageWriter(string p_strVolume)
        {
            m_objVolume = new FileStream(p_strVolume, FileMode.Open, FileAccess.ReadWrite);
            byte[] boot = DiskImages.ReadAt(m_objVolume, 0, 512);
            // Boot sector bytes 108 and 109 are the log2 of bytes per sector and of sectors per
            // cluster, e.g. 9 and 3 give 4 KiB clusters.
            int bytesPerSector = 1 << boot[108];
            m_intBytesPerCluster = bytesPerSector << boot[109];
            // FAT and cluster heap offsets are stored in sectors; they are converted to bytes
            // here.
            m_lngFatOffset = BitConverter.ToUInt32(boot, 80) * (long)bytesPerSector;
            m_lngClusterHeapOffset = BitConverter.ToUInt32(boot, 88) * (long)bytesPerSector;
            RootCluster = BitConverter.ToUInt32(boot, 96);
            byte[] root = DiskImages.ReadAt(m_objVolume, ClusterOffset(RootCluster), m_intBytesPerCluster);
            int entry = 0;
            // Scans the root for the allocation bitmap entry (0x81). mkfs.exfat writes it into the
            // root, so the scan stays inside the first cluster.
            while (root[entry] != 0x81)
                entry += 32;
            // Byte 20 of the bitmap entry is the bitmap's first cluster.
            m_uintBitmapCluster = BitConverter.ToUInt32(root, entry + 20);
            // New clusters are handed out upward from just after the root cluster, and are never
            // reused.
            m_uintNextFreeCluster = RootCluster + 1;
        }

        /// <summary>
        /// Adds a folder of p_intClusters clusters, each one cluster apart from the next, chained through the FAT;
        /// returns its first cluster. A deleted folder's entry set is marked deleted and its clusters free.
        /// </summary>
        internal uint AddFolder(uint p_uintParentCluster, string p_strName, int p_intClusters = 1, bool p_isDeleted = false)
        {
            uint first = m_uintNextFreeCluster;
            for (int index = 0; index < p_intClusters; index++)
            {
                // Clusters two apart make the folder fragmented, so it can be read only through
                // its FAT chain; the clusters in between stay free.
                uint cluster = first + (uint)(2 * index);
                DiskImages.WriteAt(m_objVolume, ClusterOffset(cluster), new byte[m_intBytesPerCluster]);
                SetAllocated(cluster, !p_isDeleted);
                // Each cluster points to the one two further on, and the last holds the
                // end-of-chain mark 0xFFFFFFFF. The chain is written even for a deleted folder.
                DiskImages.WriteAt(m_objVolume, m_lngFatOffset + 4L * cluster, BitConverter.GetBytes(index + 1 < p_intClusters ? cluster + 2 : 0xFFFFFFFF));
            }
            m_uintNextFreeCluster = first + (uint)(2 * p_intClusters);
            AddEntrySet(p_uintParentCluster, EntrySet(p_strName, 0x10, first, (long)p_intClusters * m_intBytesPerCluster, false, p_isDeleted));
            return first;
        }

        /// <summary>
        /// Adds a file with its data in contiguous clusters (none for empty data), or, fragmented, each cluster one
        /// cluster apart from the next and chained through the FAT; a deleted file keeps its data but its entry set is
        /// marked deleted and its clusters free.
        /// </summary>
        internal void AddFile(uint p_uintFolderCluster, string p_strName, byte[] p_btData, bool p_isDeleted = false, bool p_isFragmented = false)
        {
            uint first = 0;
            // Rounds up, e.g. 5000 bytes at 4 KiB clusters needs 2 clusters. Empty data gets none
            // and first cluster 0.
            int clusters = (p_btData.Length + m_intBytesPerCluster - 1) / m_intBytesPerCluster;
            uint step = p_isFragmented ? 2u : 1u;
            if (clusters > 0)
            {
                first = m_uintNextFreeCluster;
                m_uintNextFreeCluster += (uint)clusters * step;
                for (int index = 0; index < clusters; index++)
                {
                    uint cluster = first + step * (uint)index;
                    // The last cluster takes only the remaining bytes, e.g. 5000 - 4096 = 904.
                    int length = Math.Min(m_intBytesPerCluster, p_btData.Length - index * m_intBytesPerCluster);
                    m_objVolume.Position = ClusterOffset(cluster);
                    m_objVolume.Write(p_btData, index * m_intBytesPerCluster, length);
                    SetAllocated(cluster, !p_isDeleted);
                    if (p_isFragmented)
                        DiskImages.WriteAt(m_objVolume, m_lngFatOffset + 4L * cluster, BitConverter.GetBytes(index + 1 < clusters ? cluster + step : 0xFFFFFFFF));
                }
            }
            // NoFatChain is set only for non-empty contiguous data; a fragmented file keeps its
            // FAT chain.
            AddEntrySet(p_uintFolderCluster, EntrySet(p_strName, 0x20, first, p_btData.Length, clusters > 0 && !p_isFragmented, p_isDeleted));
        }

        /// <summary>
        /// The entry set of a file or folder: file entry, stream extension and one name entry per 15 characters.
        /// </summary>
        private byte[] EntrySet(string p_strName, ushort p_ushortAttributes, uint p_uintFirstCluster, long p_lngLength, bool p_isNoFatChain, bool p_isDeleted)
        {
            // 15 UTF-16 characters per name entry, rounded up: "LongName_b.bin" (14 characters)
            // needs one, so the set is 96 bytes.
            int nameEntries = (p_strName.Length + 14) / 15;
            byte[] set = new byte[32 * (2 + nameEntries)];
            set[0] = 0x85;
            // The secondary count is the stream extension plus the name entries.
            set[1] = (byte)(1 + nameEntries);
            BitConverter.GetBytes(p_ushortAttributes).CopyTo(set, 4);
            // exFAT timestamp: year - 1980 in bits 25 and up, then month, day, hour and minute,
            // and seconds / 2 in the low 5 bits; 2024 is stored as 44.
            uint stamp = (uint)((Stamp.Year - 1980) << 25 | Stamp.Month << 21 | Stamp.Day << 16 | Stamp.Hour << 11 | Stamp.Minute << 5 | Stamp.Second / 2);
            for (int field = 8; field <= 16; field += 4)
                BitConverter.GetBytes(stamp).CopyTo(set, field);
            set[32] = 0xC0;
            // Flag 0x01 marks allocation possible, and 0x02 adds NoFatChain.
            set[33] = (byte)(p_isNoFatChain ? 0x03 : 0x01);
            set[35] = (byte)p_strName.Length;
            BitConverter.GetBytes(NameHash(p_strName)).CopyTo(set, 36);
            // Valid data length (40) and data length (56) are equal: the whole length counts as
            // written.
            BitConverter.GetBytes(p_lngLength).CopyTo(set, 40);
            BitConverter.GetBytes(p_uintFirstCluster).CopyTo(set, 52);
            BitConverter.GetBytes(p_lngLength).CopyTo(set, 56);
            byte[] name = Encoding.Unicode.GetBytes(p_strName);
            for (int index = 0; index < nameEntries; index++)
            {
                set[64 + 32 * index] = 0xC1;
                // Each name entry carries 30 bytes of name from its byte 2; the last one may be
                // shorter and stays zero-padded.
                Array.Copy(name, 30 * index, set, 66 + 32 * index, Math.Min(30, name.Length - 30 * index));
            }
            ushort checksum = 0;
            // The checksum rotates right and adds every byte of the set except bytes 2 and 3,
            // where it is stored.
            for (int index = 0; index < set.Length; index++)
                if (index != 2 && index != 3)
                    checksum = (ushort)(((checksum & 1) != 0 ? 0x8000 : 0) + (checksum >> 1) + set[index]);
            BitConverter.GetBytes(checksum).CopyTo(set, 2);
            if (p_isDeleted)
                for (int index = 0; index < set.Length; index += 32)
                    set[index] &= 0x7F;
            return set;
        }

        /// <summary>
        /// The NameHash of the stream extension: over the up-cased name's UTF-16 bytes (ASCII names here).
        /// </summary>
        private static ushort NameHash(string p_strName)
        {
            ushort hash = 0;
            foreach (byte value in Encoding.Unicode.GetBytes(p_strName.ToUpperInvariant()))
                hash = (ushort)(((hash & 1) != 0 ? 0x8000 : 0) + (hash >> 1) + value);
            return hash;
        }

        /// <summary>
        /// Writes the set into the first free entries of the folder, following its FAT chain (a set may span two clusters).
        /// </summary>
        private void AddEntrySet(uint p_uintFolderCluster, byte[] p_btSet)
        {
            uint cluster = p_uintFolderCluster;
            int entry = 0;
            // A type byte of 0 marks the end of the folder. Deleted entries are non-zero, so new
            // sets go after them and never over them.
            while (DiskImages.ReadAt(m_objVolume, ClusterOffset(cluster) + entry, 1)[0] != 0)
                Next(ref cluster, ref entry);
            for (int index = 0; index < p_btSet.Length; index += 32)
            {
                m_objVolume.Position = ClusterOffset(cluster) + entry;
                m_objVolume.Write(p_btSet, index, 32);
                // Advancing after every entry lets a set cross into the folder's next cluster.
                Next(ref cluster, ref entry);
            }
        }

        private void Next(ref uint p_uintCluster, ref int p_intEntry)
        {
            p_intEntry += 32;
            // Only on reaching the end of a cluster does the FAT get consulted.
            if (p_intEntry == m_intBytesPerCluster)
            {
                p_intEntry = 0;
                uint next = BitConverter.ToUInt32(DiskImages.ReadAt(m_objVolume, m_lngFatOffset + 4L * p_uintCluster, 4), 0);
                // At the end of the chain, the folder grows by a zeroed, allocated cluster linked
                // from the current one.
                if (next == 0xFFFFFFFF)
                {
                    next = m_uintNextFreeCluster++;
                    DiskImages.WriteAt(m_objVolume, ClusterOffset(next), new byte[m_intBytesPerCluster]);
                    SetAllocated(next, true);
                    DiskImages.WriteAt(m_objVolume, m_lngFatOffset + 4L * p_uintCluster, BitConverter.GetBytes(next));
                    DiskImages.WriteAt(m_objVolume, m_lngFatOffset + 4L * next, BitConverter.GetBytes(0xFFFFFFFF));
                }
                p_uintCluster = next;
            }
        }

        private void SetAllocated(uint p_uintCluster, bool p_isAllocated)
        {
            // Bitmap bit n stands for cluster n + 2, e.g. cluster 10 is bit 0 of byte 1.
            long offset = ClusterOffset(m_uintBitmapCluster) + (p_uintCluster - 2) / 8;
            byte bits = DiskImages.ReadAt(m_objVolume, offset, 1)[0];
            byte bit = (byte)(1 << (int)((p_uintCluster - 2) % 8));
            // The byte is read, changed and rewritten, so bits of neighbouring clusters keep their
            // values.
            DiskImages.WriteAt(m_objVolume, offset, new[] { p_isAllocated ? (byte)(bits | bit) : (byte)(bits & ~bit) });
        }

        private long ClusterOffset(uint p_uintCluster)
        {
            // The cluster heap begins with cluster 2.
            return m_lngClusterHeapOffset + (p_uintCluster - 2L) * m_intBytesPerCluster;
        }

        public void Dispose()
        {
            // Closing the stream is needed before Make copies the volume into the image.
            m_objVolume.Dispose();
        }
    }
}
