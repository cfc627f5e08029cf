/*
 * Builds disk images with DiskImages and LdmImageWriter, opens them through the reader Open gives,
 * and checks what GetPartitions returns for each partition: file system type, byte offset, size,
 * label and device ID. Each test then scans one listed partition to show that its files can be
 * found from that offset. Every test builds disk0.img before its try block and deletes images and
 * databases in finally, so a failing assertion still leaves nothing behind for the next test in
 * the shared collection. Table positions are 512-byte sectors, so a byte offset is sector × 512.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.Storage;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    /// <summary>
    /// GetPartitions on each partition scheme (MBR with logical drives, GPT, dynamic disks, a bare volume, a RAW disk),
    /// and a normal scan of a partition that the table gives.
    /// </summary>
    [Collection("PhysicalDrive0 image")]
    public class PartitionTableTests : ScanHost
    {
        private const long MiB = 1024 * 1024;

        /// <summary>
        /// Deletes the databases DiskImages manages before listing, so every test lists partitions
        /// with none of them present.
        /// </summary>
        private static PartitionInfo[] GetPartitions(IStorageReader p_objReader)
        {
            DiskImages.DeleteDatabases();
            return p_objReader.GetPartitions();
        }

        /// <summary>
        /// Runs a normal scan of the partition with a reader made by Open and returns the names of the files it raised.
        /// </summary>
        private List<string> ScanFileNames(IStorageReader p_objReader, PartitionInfo p_objPartition)
        {
            // The scan must succeed before the names are read; m_listFiles holds the files that
            // scan raised.
            Assert.True(Scan(p_objReader, p_objPartition));
            return m_listFiles.Select(file => file.Name).ToList();
        }

        /// <summary>
        /// Offset and size are compared in bytes.
        /// </summary>
        private static void AssertPartition(PartitionInfo p_objPartition, FileSystemType p_enumType, long p_longOffset, long p_longSize)
        {
            Assert.Equal(p_enumType, p_objPartition.FileSystemType);
            Assert.Equal(p_longOffset, p_objPartition.Offset);
            Assert.Equal(p_longSize, p_objPartition.TotalSpace);
            // Every test here builds only disk0.img, so each partition must report drive 0.
            Assert.Equal(@"\\.\PHYSICALDRIVE0", p_objPartition.DeviceID);
        }

        [Fact]
        public void MbrListsThreePrimaryPartitionsAnd0x0CTypeAndBothLogicalDrivesOfA0x05ExtendedPartition()
        {
            // Logical drives' EBR links are relative to the start of a 0x05 extended partition as well as a 0x0F one;
            // a FAT32 primary partition of type 0x0C (LBA) is listed like one of type 0x0B.
            DiskImages.MakeTable("disk0.img", 53, "label: dos\nstart=2048, size=69632, type=c\nstart=71680, size=8192, type=7\n" +
                "start=79872, size=8192, type=7\nstart=88064, size=20480, type=5\nstart=90112, size=8192, type=7\nstart=100352, size=8192, type=7\n");
            // Sector layout: the FAT32 primary partition starts at 2048 and runs 69632 sectors.
            // The 0x05 extended partition starts at 88064, and its logical drives start at 90112
            // (88064 + 2048) and 100352 (88064 + 12288), each 8192 sectors long.
            DiskImages.PutFat32("disk0.img", 2048, 69632, "FAT1", "fat1.txt");
            DiskImages.PutNtfs("disk0.img", 71680, 8192, "NTFS2", "ntfs2.txt");
            DiskImages.PutNtfs("disk0.img", 79872, 8192, "NTFS3", "ntfs3.txt");
            DiskImages.PutNtfs("disk0.img", 90112, 8192, "NTFS5", "ntfs5.txt");
            DiskImages.PutNtfs("disk0.img", 100352, 8192, "NTFS6", "ntfs6.txt");
            try
            {
                using (IStorageReader reader = Open())
                {
                    PartitionInfo[] partitions = GetPartitions(reader);

                    // Sorting makes the check independent of listing order. Six table rows give
                    // five labels because the extended partition itself is not listed.
                    Assert.Equal(new[] { "FAT1", "NTFS2", "NTFS3", "NTFS5", "NTFS6" }, partitions.Select(partition => partition.PartitionLabel).OrderBy(label => label));
                    // 2048 × 512 = 1,048,576 bytes = 1 MiB, and 69632 × 512 = 34 MiB. Type 0x0C
                    // comes back as FAT32_Extended.
                    AssertPartition(partitions.Single(partition => partition.PartitionLabel == "FAT1"), FileSystemType.FAT32_Extended, 2048 * 512, 34 * MiB);
                    AssertPartition(partitions.Single(partition => partition.PartitionLabel == "NTFS3"), FileSystemType.NTFS, 79872 * 512, 4 * MiB);
                    // The expected offset is absolute on the disk, so it only matches if the EBR
                    // link was added to the extended partition's start of 88064.
                    AssertPartition(partitions.Single(partition => partition.PartitionLabel == "NTFS5"), FileSystemType.NTFS, 90112 * 512, 4 * MiB);
                    PartitionInfo last = partitions.Single(partition => partition.PartitionLabel == "NTFS6");
                    AssertPartition(last, FileSystemType.NTFS, 100352 * 512, 4 * MiB);
                    // Scanning the last logical drive checks that its offset leads to a readable
                    // NTFS volume.
                    Assert.Contains("ntfs6.txt", ScanFileNames(reader, last));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void GptListsBothPartitionsWithTheirWholeSize()
        {
            // The GPT entry's last LBA is inclusive.
            DiskImages.MakeTable("disk0.img", 40, "label: gpt\nstart=2048, size=69632, type=EBD0A0A2-B9E5-4433-87C0-68B6B72699C7\n" +
                "start=71680, size=8192, type=EBD0A0A2-B9E5-4433-87C0-68B6B72699C7\n");
            DiskImages.PutFat32("disk0.img", 2048, 69632, "GPTFAT", "gptfat.txt");
            DiskImages.PutNtfs("disk0.img", 71680, 8192, "GPTNTFS", "gptntfs.txt");
            try
            {
                using (IStorageReader reader = Open())
                {
                    PartitionInfo[] partitions = GetPartitions(reader);

                    // If the last LBA were treated as exclusive, the FAT partition would come out
                    // one sector short: 34 MiB − 512.
                    Assert.Equal(2, partitions.Length);
                    PartitionInfo fat = partitions.Single(partition => partition.PartitionLabel == "GPTFAT");
                    // Under GPT the FAT32 volume is reported as FAT32, while the MBR type 0x0C
                    // partition above was FAT32_Extended.
                    AssertPartition(fat, FileSystemType.FAT32, 2048 * 512, 34 * MiB);
                    AssertPartition(partitions.Single(partition => partition.PartitionLabel == "GPTNTFS"), FileSystemType.NTFS, 71680 * 512, 4 * MiB);
                    // The scan raises the file under its upper-case name, even though it was put
                    // as gptfat.txt.
                    Assert.Contains("GPTFAT.TXT", ScanFileNames(reader, fat));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DynamicDiskListsItsSimpleVolume(bool p_isGpt)
        {
            long volumeOffset;
            // Writes an MBR or GPT dynamic disk depending on the parameter, returning the image
            // path and the simple volume's byte offset.
            string written = p_isGpt ? LdmImageWriter.WriteGptDisk(out volumeOffset) : LdmImageWriter.WriteMbrDisk(out volumeOffset);
            // File.Move throws if the destination exists, so any earlier disk0.img is removed
            // first.
            File.Delete("disk0.img");
            File.Move(written, "disk0.img");
            // PutNtfs takes sectors, so the byte offset is divided by 512. The volume fills
            // ExtentSizeLBA sectors.
            DiskImages.PutNtfs("disk0.img", volumeOffset / 512, LdmImageWriter.ExtentSizeLBA, "DYNVOL", "dynamic.txt");
            try
            {
                using (IStorageReader reader = Open())
                {
                    // Single requires exactly one listed entry, the simple volume.
                    PartitionInfo partition = GetPartitions(reader).Single();

                    AssertPartition(partition, FileSystemType.NTFS, volumeOffset, LdmImageWriter.ExtentSizeLBA * 512);
                    Assert.Equal("DYNVOL", partition.PartitionLabel);
                    Assert.Contains("dynamic.txt", ScanFileNames(reader, partition));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void MbrListsAFat16PrimaryPartitionOfType0x0E()
        {
            // The FAT16 LBA type is read by FAT16Reader like type 0x04.
            DiskImages.MakeMbr("disk0.img", 40, "e");
            // mkfs.fat takes --offset in sectors and the block count in KiB: 39 × 1024 KiB = 39
            // MiB, starting at sector 2048.
            DiskImages.Run("mkfs.fat", "-F 16 -n FAT16LBA --offset 2048 disk0.img " + 39 * 1024);
            // "@@1M" gives mtools the volume's start, 1 MiB in, which is the same place as sector
            // 2048.
            FatImages.Copy("disk0.img@@1M", "::/LBA.TXT", new byte[] { 1, 2, 3 });
            try
            {
                using (IStorageReader reader = Open())
                {
                    PartitionInfo partition = GetPartitions(reader).Single();

                    AssertPartition(partition, FileSystemType.FS_FAT16_N, 2048 * 512, 39 * MiB);
                    Assert.Equal("FAT16LBA", partition.PartitionLabel);
                    Assert.Contains("LBA.TXT", ScanFileNames(reader, partition));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void VolumeWithoutPartitionTableIsOnePartitionFromSectorZero()
        {
            // A 40 MiB zero-filled file with no partition table.
            using (FileStream stream = File.Create("disk0.img"))
                stream.SetLength(40 * MiB);
            // The FAT32 volume starts at sector 0 and covers 40 × 2048 = 81920 sectors, which is
            // the whole 40 MiB.
            DiskImages.PutFat32("disk0.img", 0, 40 * 2048, "BAREFAT", "bare.txt");
            try
            {
                using (IStorageReader reader = Open())
                {
                    PartitionInfo partition = GetPartitions(reader).Single();

                    // With no table, the one partition starts at byte 0 and spans the whole image.
                    AssertPartition(partition, FileSystemType.FAT32, 0, 40 * MiB);
                    Assert.Equal("BAREFAT", partition.PartitionLabel);
                    Assert.Contains("BARE.TXT", ScanFileNames(reader, partition));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void DiskWithNothingRecognisableIsOneRawPartitionThatCarvesFiles()
        {
            // 4 MiB of zeros, with no table and no volume in it.
            byte[] image = new byte[4 * MiB];
            // Two byte runs are placed at 1 MiB and 100 bytes later; the scan is expected to carve
            // them as a file named with .png.
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }.CopyTo(image, MiB);
            new byte[] { 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 }.CopyTo(image, MiB + 100);
            File.WriteAllBytes("disk0.img", image);
            try
            {
                using (IStorageReader reader = Open())
                {
                    PartitionInfo partition = GetPartitions(reader).Single();

                    // The RAW partition has type Unused, offset 0 and the whole image size.
                    AssertPartition(partition, FileSystemType.Unused, 0, 4 * MiB);
                    Assert.Equal("RAW", partition.PartitionLetter);
                    Assert.Contains(ScanFileNames(reader, partition), name => name.EndsWith(".png"));
                    SysFile png = m_listFiles.Single(file => file.Name.EndsWith(".png"));
                    // The carved file's parent folder node must match a folder the scan raised.
                    SysFolder folder = m_listFolders.Single(found => found.FolderID.FolderNodeNumber == png.FileID.ParentFolderID.FolderNodeNumber);
                    // The file's FolderPath includes its own name: folder path + "\" + name.
                    Assert.Equal(folder.FolderPath + @"\" + png.Name, png.FolderPath);
                    Assert.Contains(@"\Raw Files\", png.FolderPath);
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }
    }
}
