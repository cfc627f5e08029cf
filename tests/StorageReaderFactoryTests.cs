/*
 * Builds a FAT32 image as disk0.img and an NTFS image as disk1.img. A reader from
 * StorageReaderFactory with default StorageParams must then list one partition from each, with the
 * right type, offset, size and device ID.
 */
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using CDT.Storage;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    [Collection("PhysicalDrive0 image")]
    public class StorageReaderFactoryTests
    {
        [Fact]
        public void GetPartitionsListsFat32AndNtfsPartitionsOfTwoDisks()
        {
            DiskImages.MakeFat("disk0.img", 40, 32, "FATVOL");
            DiskImages.MakeNtfs("disk1.img", 40, "NTFSVOL", null);
            try
            {
                // With default StorageParams the one reader covers both images, so the list spans
                // two disks.
                using (IStorageReader reader = new StorageReaderFactory().CreateInstance(new StorageParams()))
                {
                    PartitionInfo[] partitions = reader.GetPartitions();

                    Assert.Equal(2, partitions.Length);
                    PartitionInfo fat = partitions.Single(partition => partition.PartitionLabel == "FATVOL");
                    PartitionInfo ntfs = partitions.Single(partition => partition.PartitionLabel == "NTFSVOL");
                    Assert.Equal(FileSystemType.FAT32, fat.FileSystemType);
                    Assert.Equal(FileSystemType.NTFS, ntfs.FileSystemType);
                    Assert.Equal(DiskImages.PartitionOffset, fat.Offset);
                    Assert.Equal(DiskImages.PartitionOffset, ntfs.Offset);
                    // The 40 given to MakeFat leads to a 39 MiB partition.
                    Assert.Equal(39L * 1024 * 1024, fat.TotalSpace);
                    // disk1.img is reported as physical drive 1.
                    Assert.Equal(@"\\.\PHYSICALDRIVE1", ntfs.DeviceID);
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }
    }
}
