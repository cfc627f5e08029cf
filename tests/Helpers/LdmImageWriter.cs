/*
 * Builds an 8 MiB dynamic disk image in memory, writes it to a temporary file, and returns the
 * path and the volume's byte offset, which is 1 MiB in both layouts. WriteMbrDisk and WriteGptDisk
 * lay down their partition table. They then hand WriteLdm three values: the PRIVHEAD sector, the
 * start of the public region, and the extent's offset inside that region. WriteLdm fills the last
 * 2048 sectors with the LDM database and stamps an NTFS signature where the extent begins. Records
 * are built with the length-prefixed and big-endian encoders and split into 128-byte VBLK blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PrinoVex.Storage.Tests.Helpers
{
    /// <summary>
    /// Writes a small dynamic (LDM) disk image holding one simple NTFS volume: the partition table
    /// (MBR with a 0x42 entry, or GPT with the LDM metadata and data partitions), PRIVHEAD, TOCBLOCK, VMDB and
    /// the VBLK records of one disk, volume, component and extent. The volume record is long enough to span two VBLKs.
    /// </summary>
    internal static class LdmImageWriter
    {
        internal const int SectorSize = 512;
        internal const long DiskSectors = 16384;
        /// <summary>
        /// The private region is the last 2048 sectors, 14336 to 16383; both layouts and the
        /// private size of 2048 written into PRIVHEAD depend on this.
        /// </summary>
        internal const long PrivateRegionStart = DiskSectors - 2048;
        /// <summary>
        /// Volume length in sectors (4 MiB), written into both the volume record and the extent
        /// record.
        /// </summary>
        internal const long ExtentSizeLBA = 8192;
        internal const string VolumeName = "Volume1 on a dynamic disk, long enough to span two VBLKs";
        internal static readonly Guid DiskGuid = new Guid("1b77da20-c717-11d0-a5be-00a0c91db73c");

        /// <summary>
        /// Sector of the config region inside the private region, as the TOCBLOCK states it;
        /// BlockSize is the VBLK size also written into the VMDB header.
        /// </summary>
        private const long ConfigStart = 17;
        private const int BlockSize = 128;
        /// <summary>
        /// Ids the records use to point at each other: the extent names the component and the disk,
        /// and the component names the volume.
        /// </summary>
        private const ulong DiskId = 0x11, VolumeId = 0x22, ComponentId = 0x23, ExtentId = 0x24;

        /// <summary>
        /// Writes an MBR dynamic disk: public region from sector 63, the volume at sector 2048.
        /// </summary>
        internal static string WriteMbrDisk(out long volumeOffset)
        {
            byte[] image = new byte[DiskSectors * SectorSize];
            // The public region runs from 63 up to the private region, 14273 sectors.
            WriteMbrEntry(image, 0x42, 63, PrivateRegionStart - 63);
            volumeOffset = 2048L * SectorSize;
            // PRIVHEAD goes at sector 6; the extent starts 1985 sectors into the public region, so
            // 63 + 1985 = 2048, which matches volumeOffset.
            WriteLdm(image, 6, 63, 2048 - 63);
            return WriteFile(image);
        }

        /// <summary>
        /// Writes a GPT dynamic disk: PRIVHEAD in the last sector of the LDM metadata partition, public region from sector 0.
        /// </summary>
        internal static string WriteGptDisk(out long volumeOffset)
        {
            byte[] image = new byte[DiskSectors * SectorSize];
            // A protective entry covering the whole disk after the MBR sector.
            WriteMbrEntry(image, 0xEE, 1, DiskSectors - 1);
            Put(image, SectorSize, Encoding.ASCII.GetBytes("EFI PART"));
            // GPT header fields: the partition entries start at LBA 2, with 128 entries of 128
            // bytes each.
            BitConverter.GetBytes(2L).CopyTo(image, SectorSize + 0x48);
            BitConverter.GetBytes(128).CopyTo(image, SectorSize + 0x50);
            BitConverter.GetBytes(128).CopyTo(image, SectorSize + 0x54);
            // Entry 0 spans the private region and entry 1 the area from sector 34 up to it; the
            // last LBAs are inclusive.
            WriteGptEntry(image, 0, new Guid("5808C8AA-7E8F-42E0-85D2-E1E90434CFB3"), PrivateRegionStart, PrivateRegionStart + 2047);
            WriteGptEntry(image, 1, new Guid("AF9B60A0-1431-4F62-BC68-3311714A69AD"), 34, PrivateRegionStart - 1);
            volumeOffset = 2048L * SectorSize;
            // The public region starts at sector 0 here, so the extent offset 2048 is also the
            // absolute sector.
            WriteLdm(image, PrivateRegionStart + 2047, 0, 2048);
            return WriteFile(image);
        }

        private static void WriteLdm(byte[] image, long privateHeaderSector, long publicRegionStart, long extentDiskOffset)
        {
            // PRIVHEAD
            long at = privateHeaderSector * SectorSize;
            Put(image, at, Encoding.ASCII.GetBytes("PRIVHEAD"));
            Put(image, at + 0x0C, BigEndian(2, 2), BigEndian(12, 2));
            Put(image, at + 0x30, Encoding.ASCII.GetBytes(DiskGuid.ToString()));
            // The 8-byte fields run back to back: public start, public size, private start,
            // private size and a 1. For the MBR disk these are 63, 14273, 14336 and 2048.
            Put(image, at + 0x11B, BigEndian(publicRegionStart, 8), BigEndian(PrivateRegionStart - publicRegionStart, 8),
                BigEndian(PrivateRegionStart, 8), BigEndian(2048, 8), BigEndian(1, 8));

            // TOCBLOCK at sector 1 of the private region: the config and log regions
            at = (PrivateRegionStart + 1) * SectorSize;
            Put(image, at, Encoding.ASCII.GetBytes("TOCBLOCK"));
            Put(image, at + 0x24, Encoding.ASCII.GetBytes("config"));
            // Config spans 1472 sectors from 17, and the log follows right after: 17 + 1472 =
            // 1489, and 1489 + 224 = 1713, still inside the 2048-sector region.
            Put(image, at + 0x2E, BigEndian(ConfigStart, 8), BigEndian(1472, 8));
            Put(image, at + 0x46, Encoding.ASCII.GetBytes("log"));
            Put(image, at + 0x50, BigEndian(1489, 8), BigEndian(224, 8));

            // VBLK records, then the VMDB counting its own 4 blocks
            List<byte[]> records = new List<byte[]>
            {
                Record(0x44, DiskId, "Disk1", DiskGuidBytes()),
                Record(0x51, VolumeId, VolumeName, Var("gen"), new byte[] { 0 }, Padded("ACTIVE", 14), new byte[] { 1 }, Var(1),
                    new byte[4], Var(1), new byte[16], Var((ulong)ExtentSizeLBA), new byte[4], new byte[] { 0x07 }, Guid.NewGuid().ToByteArray()),
                Record(0x32, ComponentId, "Volume1-01", Var("ACTIVE"), new byte[] { 2 }, new byte[4], Var(1), new byte[16], Var(VolumeId)),
                Record(0x33, ExtentId, "Disk1-01", new byte[12], BigEndian(extentDiskOffset, 8), BigEndian(0, 8), Var((ulong)ExtentSizeLBA),
                    Var(ComponentId), Var(DiskId)),
            };
            long vmdb = (PrivateRegionStart + ConfigStart) * SectorSize;
            // Blocks 0 to 3 belong to the VMDB, so the first VBLK has sequence 4; each record gets
            // its own group number, starting from 1.
            uint sequence = 4, group = 1;
            foreach (byte[] record in records)
            {
                // Each block holds 16 header bytes and 112 data bytes, so this is the ceiling of
                // length / 112. The volume record is 135 bytes, giving 2 parts of 112 and 23; the
                // other three records fit in one, so sequence ends at 9.
                int parts = (record.Length + BlockSize - 17) / (BlockSize - 16);
                for (int part = 0; part < parts; part++, sequence++)
                {
                    long block = vmdb + sequence * BlockSize;
                    // The 16-byte header: magic, sequence, group, this part's index and the part
                    // count.
                    Put(image, block, Encoding.ASCII.GetBytes("VBLK"), BigEndian(sequence, 4), BigEndian(group, 4), BigEndian(part, 2), BigEndian(parts, 2));
                    int length = Math.Min(BlockSize - 16, record.Length - part * (BlockSize - 16));
                    Array.Copy(record, part * (BlockSize - 16), image, block + 16, length);
                }
                group++;
            }
            // The first field rounds the next sequence up to a multiple of 4: (9 + 3) / 4 * 4 =
            // 12.
            Put(image, vmdb, Encoding.ASCII.GetBytes("VMDB"), BigEndian((sequence + 3) / 4 * 4, 4), BigEndian(BlockSize, 4), BigEndian(512, 4),
                BigEndian(1, 2), BigEndian(4, 2), BigEndian(10, 2));

            // an NTFS boot sector at the start of the volume
            at = (publicRegionStart + extentDiskOffset) * SectorSize;
            // Only the OEM name and the 0x55AA signature are written, at sector publicRegionStart
            // + extentDiskOffset, which is 2048 in both layouts.
            Put(image, at + 3, Encoding.ASCII.GetBytes("NTFS    "));
            Put(image, at + 510, new byte[] { 0x55, 0xAA });
        }

        /// <summary>
        /// A record after the VBLK header: status, flags, type, data length, object id, name, then the type's fields.
        /// </summary>
        private static byte[] Record(byte type, ulong id, string name, params byte[][] fields)
        {
            // The data is the object id, the name, then the fields; its byte count goes into the
            // 4-byte big-endian length after the four header bytes.
            List<byte> data = new List<byte>(Var(id));
            data.AddRange(Var(name));
            foreach (byte[] field in fields)
                data.AddRange(field);
            List<byte> record = new List<byte> { 0, 0, 0, type };
            record.AddRange(BigEndian(data.Count, 4));
            record.AddRange(data);
            return record.ToArray();
        }

        private static byte[] DiskGuidBytes()
        {
            // Guid.ToByteArray swaps the byte order of the first three groups, so the hex of the
            // "N" text is parsed instead, keeping the bytes in written order.
            return Hex(DiskGuid.ToString("N"));
        }

        private static byte[] Hex(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int index = 0; index < bytes.Length; index++)
                bytes[index] = Convert.ToByte(hex.Substring(index * 2, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Length-prefixed big-endian with no leading zero bytes: 8192 gives 02 20 00, and 0 gives
        /// 01 00 because the loop runs once.
        /// </summary>
        private static byte[] Var(ulong value)
        {
            List<byte> bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            } while (value != 0);
            bytes.Insert(0, (byte)bytes.Count);
            return bytes.ToArray();
        }

        private static byte[] Var(string value)
        {
            List<byte> bytes = new List<byte> { (byte)value.Length };
            bytes.AddRange(Encoding.ASCII.GetBytes(value));
            return bytes.ToArray();
        }

        /// <summary>
        /// Zero-padded to a fixed width; a value longer than the length makes CopyTo throw.
        /// </summary>
        private static byte[] Padded(string value, int length)
        {
            byte[] bytes = new byte[length];
            Encoding.ASCII.GetBytes(value).CopyTo(bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Fills from the last byte backwards and drops high bytes that don't fit: BigEndian(2048,
        /// 8) is six zero bytes, then 08 00.
        /// </summary>
        private static byte[] BigEndian(long value, int length)
        {
            byte[] bytes = new byte[length];
            for (int index = length - 1; index >= 0; index--, value >>= 8)
                bytes[index] = (byte)value;
            return bytes;
        }

        private static void Put(byte[] image, long offset, params byte[][] fields)
        {
            foreach (byte[] field in fields)
            {
                field.CopyTo(image, offset);
                offset += field.Length;
            }
        }

        /// <summary>
        /// Fills only the first MBR partition entry at 446, leaving its CHS fields zero, and sets
        /// the 0x55AA boot signature.
        /// </summary>
        private static void WriteMbrEntry(byte[] image, byte type, long start, long sectors)
        {
            image[446 + 4] = type;
            BitConverter.GetBytes((uint)start).CopyTo(image, 446 + 8);
            BitConverter.GetBytes((uint)sectors).CopyTo(image, 446 + 12);
            image[510] = 0x55;
            image[511] = 0xAA;
        }

        private static void WriteGptEntry(byte[] image, int index, Guid type, long first, long last)
        {
            // Entries are 128 bytes each from LBA 2. Each gets a new random unique GUID, and
            // Guid.ToByteArray already gives GPT's mixed-endian GUID layout.
            long at = 2 * SectorSize + index * 128;
            Put(image, at, type.ToByteArray(), Guid.NewGuid().ToByteArray(), BitConverter.GetBytes(first), BitConverter.GetBytes(last));
        }

        private static string WriteFile(byte[] image)
        {
            // Nothing here deletes the file.
            string path = Path.Combine(Path.GetTempPath(), "ldm-" + Guid.NewGuid().ToString("N") + ".img");
            File.WriteAllBytes(path, image);
            return path;
        }
    }
}
