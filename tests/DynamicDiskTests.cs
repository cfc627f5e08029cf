/*
 * Reads dynamic disks that LdmImageWriter writes to a temporary file. The MBR test walks the
 * header chain by hand: each step of DynamicHeadersReading takes the results of the steps before
 * it, from the private header to the TOC block, then the database header, then the records. The
 * records are then joined by id, from volume to component to extents to disk, and SimpleVolume
 * turns that chain into one PartitionInfo. The GPT test checks the partition-type test and the
 * single call that lists the volume of a GPT dynamic disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CDT.FileSystemItems;
using PrinoVex.IO;
using PrinoVex.Storage.Tests.Helpers;
using Storage.Dynamic;
using Storage.Dynamic.Blocks;
using Storage.Dynamic.Database;
using Storage.Dynamic.Database.Records;
using Storage.Dynamic.GPT;
using Storage.Dynamic.Volumes;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    public class DynamicDiskTests
    {
        [Fact]
        public void DynamicHeadersReadingAssemblesTheDatabaseRecordsAndSimpleVolumeListsTheVolume()
        {
            string path = LdmImageWriter.WriteMbrDisk(out long volumeOffset);
            SysStorageReader reader = new SysStorageReader(path, -1);
            try
            {
                Assert.True(reader.Open());
                DynamicHeadersReading reading = new DynamicHeadersReading();
                // Order matters: the TOC needs the private header, the database header needs both,
                // and the records need all three.
                PrivateHeader privateHeader = reading.PrivateHeaderReading(reader);
                TocBlock tocBlock = reading.TOCBlockReading(reader, privateHeader);
                VolumeManagerDatabaseHeader vmdbHeader = reading.VolumeManagerDatabaseHeaderReading(reader, privateHeader, tocBlock);
                List<DatabasesRecord> records = reading.DatabaseRecordReading(reader, privateHeader, tocBlock, vmdbHeader);

                Assert.Equal(LdmImageWriter.DiskGuid, privateHeader.DiskGuid);
                Assert.Equal(63UL, privateHeader.PublicRegionStartLBA);
                VolumeRecord volume = records.OfType<VolumeRecord>().Single();
                Assert.Equal(RecordType.Volume, volume.RecordType);
                Assert.Equal(LdmImageWriter.VolumeName, volume.Name);
                Assert.Equal(1U, volume.NumberOfComponents);
                // Links are by id: the volume's id selects its component, the component's id
                // selects its extents, and each extent's DiskId must match the disk record.
                ComponentRecord component = VolumeManagerDatabase.FindComponentsByVolumeID(volume.Id, records.OfType<ComponentRecord>().ToList()).Single();
                Assert.Equal(ExtentLayoutName.Concatenated, component.ExtentLayout);
                Assert.Equal(1U, component.NumberOfExtents);
                List<ExtentRecord> extents = ComponentRecord.FindExtentsByComponentID(component.Id, records.OfType<ExtentRecord>().ToList());
                DiskRecord disk = records.OfType<DiskRecord>().Single();
                Assert.Equal(LdmImageWriter.DiskGuid, disk.DiskGuid);
                Assert.Equal(disk.Id, extents.Single().DiskId);
                Assert.Equal(1985UL, extents.Single().DiskOffsetLBA);

                PartitionInfo partitionInfo = null;
                HashSet<long> offsets = new HashSet<long>();
                List<PartitionInfo> table = new List<PartitionInfo>();
                // Both calls pass the same ref arguments; the table still holds one entry after
                // the second call, so a repeat does not add the volume twice.
                for (int call = 0; call < 2; call++)
                    SimpleVolume.GetSimpleVolume(component, volume, extents, records.OfType<DiskRecord>().ToList(), privateHeader,
                        ref partitionInfo, ref offsets, ref table, reader);

                PartitionInfo partition = table.Single();
                Assert.Equal(volumeOffset, partition.Offset);
                // OffsetInSectors is the byte offset divided by 512-byte sectors.
                Assert.Equal(volumeOffset / 512, partition.OffsetInSectors);
                // The size is the extent length in sectors times 512.
                Assert.Equal(LdmImageWriter.ExtentSizeLBA * 512, partition.TotalSpace);
                Assert.Equal(FileSystemType.NTFS, partition.FileSystemType);
                Assert.Equal(LdmImageWriter.VolumeName, partition.PartitionLabel);
                // The ref partitionInfo ends up as the very object placed in the table.
                Assert.Same(partition, partitionInfo);
            }
            finally
            {
                // The reader is closed before the image file is deleted.
                reader.Close();
                File.Delete(path);
            }
        }

        [Fact]
        public void GptDynamicReaderListsTheVolumeOfAGptDynamicDisk()
        {
            // A partition with the first type GUID marks the disk as dynamic; a partition with the
            // second does not.
            Assert.True(GptDynamicReader.IsDynamicGPT(new List<PartitionInfo> { new PartitionInfo { PartitionGUID = "5808c8aa-7e8f-42e0-85d2-e1e90434cfb3" } }));
            Assert.False(GptDynamicReader.IsDynamicGPT(new List<PartitionInfo> { new PartitionInfo { PartitionGUID = "ebd0a0a2-b9e5-4433-87c0-68b6b72699c7" } }));

            string path = LdmImageWriter.WriteGptDisk(out long volumeOffset);
            SysStorageReader reader = new SysStorageReader(path, -1);
            try
            {
                Assert.True(reader.Open());
                // A single call reads the GPT dynamic disk and lists exactly one partition.
                PartitionInfo partition = GptDynamicReader.getDynamicPartition(reader).Single();
                Assert.Equal(volumeOffset, partition.Offset);
                Assert.Equal(LdmImageWriter.ExtentSizeLBA * 512, partition.TotalSpace);
                Assert.Equal(FileSystemType.NTFS, partition.FileSystemType);
            }
            finally
            {
                reader.Close();
                File.Delete(path);
            }
        }
    }
}
