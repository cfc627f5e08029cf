/*
 * Tests the NTFS reader end to end on an image from NtfsImages.MakeNtfsTree, then checks data-run
 * decoding on a record built by hand. The first test removes images and databases before it starts
 * and in finally afterwards, because this class has no Dispose. Between those steps it scans and
 * checks names, the recycled file's name, the deleted and resident flags and frag.bin's run order.
 * It then lists Docs, fetches details by id and reads back every file's bytes. The second test
 * passes a 1024-byte record straight to NTFSReader.GetMFTFile and checks that signed run offsets
 * add up from run to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CDT.FileSystemItems;
using CDT.Storage;
using PrinoVex.Storage.Core.NTFS;
using PrinoVex.Storage.Tests.Helpers;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    /// <summary>
    /// NTFS through the factory, as the host drives it: scan (recycle-bin names on), browse, details and recover, with
    /// resident, non-resident, fragmented and deleted data; then the data-run rule for a run that goes back.
    /// </summary>
    [Collection("PhysicalDrive0 image")]
    public class NtfsTests : ScanHost
    {
        [Fact]
        public void NormalScanNamesRecycledFilesThenListsDetailsAndRecoversEachFile()
        {
            DiskImages.DeleteImagesAndDatabases();
            Dictionary<string, byte[]> contents = NtfsImages.MakeNtfsTree("disk0.img");
            try
            {
                using (IStorageReader reader = Open())
                {
                    // Folders and files, the deleted one included; the $R file under its name from the $I entry,
                    // the $I file itself no longer listed.
                    Assert.True(Scan(reader, reader.GetPartitions().Single()));
                    // Besides the folders made in the image, the reader raises $Extend,
                    // Orphan-Folder and its partition folder; ordinal order puts the "$" names
                    // first.
                    Assert.Equal(new[] { "$Extend", "$RECYCLE.BIN", "Docs", "Orphan-Folder", "Partition (NTFS)", "S-1-5-21-1-2-3-1001" },
                        m_listFolders.Select(folder => folder.Name).OrderBy(name => name, StringComparer.Ordinal));
                    // The filler files are raised as well, and $IAB12CD.txt is absent because its
                    // $R partner is listed as report.txt.
                    Assert.Equal(contents.Keys.Concat(new[] { "fill0.bin", "fill1.bin" }).OrderBy(name => name, StringComparer.Ordinal),
                        m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));
                    Assert.EndsWith(@"\Partition(NTFS)\$RECYCLE.BIN\S-1-5-21-1-2-3-1001\report.txt", FileNamed("report.txt").FolderPath);
                    Assert.EndsWith(@"\Partition(NTFS)\Docs\note.txt", FileNamed("note.txt").FolderPath);
                    Assert.True(FileNamed("gone.bin").Deleted);
                    Assert.False(FileNamed("big.bin").Deleted);
                    foreach (string name in contents.Keys)
                    {
                        Assert.Equal(contents[name].Length, FileNamed(name).ActualSize);
                        // All files were copied during this test, so their creation times lie
                        // within the last hour.
                        Assert.InRange(FileNamed(name).Created, DateTime.Now.AddHours(-1), DateTime.Now);
                        Assert.Equal(FileNamed(name).Created, FileNamed(name).Modified);
                    }

                    // Resident data lies in the MFT record, note.txt's across byte 510, which the update sequence covers;
                    // frag.bin's second run lies before its first.
                    Assert.True(FileNamed("small.txt").IsDataResident);
                    Assert.True(FileNamed("note.txt").IsDataResident);
                    // For resident data VMReaderStream holds the data's offset, so for note.txt's
                    // 300 bytes any offset above 212 reaches past 512, across the fixup point.
                    Assert.True((int)FileNamed("note.txt").VMReaderStream + FileNamed("note.txt").ActualSize > 512);
                    Assert.False(FileNamed("big.bin").IsDataResident);
                    // For non-resident data VMReaderStream holds the decoded runs instead.
                    List<DataRunAttribute> runs = (List<DataRunAttribute>)FileNamed("frag.bin").VMReaderStream;
                    Assert.Equal(2, runs.Count);
                    Assert.True(runs[1].VCNOffset < runs[0].VCNOffset);

                    // The folder's files come from the database.
                    List<SysFile> scanned = m_listFiles.Where(file => contents.ContainsKey(file.Name)).ToList();
                    m_listFiles.Clear();
                    Assert.True(reader.GetFolderFiles(FolderNamed("Docs").FolderID));
                    Assert.Equal(new[] { "gone.bin", "note.txt" }, m_listFiles.Select(file => file.Name).OrderBy(name => name, StringComparer.Ordinal));

                    // Details by id; each file's bytes, resident, non-resident, fragmented, deleted and recycled.
                    SysFile[] details = reader.GetFiles(scanned.Select(file => file.FileID).ToArray());
                    // Details come back in the order of the ids asked for, with the same name,
                    // size and time as the scan gave.
                    Assert.Equal(scanned.Select(file => file.Name + " " + file.ActualSize + " " + file.Created), details.Select(file => file.Name + " " + file.ActualSize + " " + file.Created));
                    foreach (SysFile file in details)
                        Assert.Equal(contents[file.Name], ReadAll(reader, file));
                }
            }
            finally
            {
                DiskImages.DeleteImagesAndDatabases();
            }
        }

        [Fact]
        public void DataRunsWithANegativeOffsetStepBackFromThePreviousRun()
        {
            // A file record with $FILE_NAME and a non-resident $DATA of three runs: 30 clusters at 0x7E1, 7 clusters
            // -0x7CA from there (2-byte offset), 2 clusters -0x10 from there (3-byte offset).
            byte[] record = new byte[1024];
            Encoding.ASCII.GetBytes("FILE").CopyTo(record, 0);
            BitConverter.GetBytes((ushort)0x30).CopyTo(record, 4);
            // Update sequence at 0x30 with 3 entries: the sequence number and one for each
            // 512-byte sector of the record.
            BitConverter.GetBytes((ushort)3).CopyTo(record, 6);
            BitConverter.GetBytes((ushort)0x38).CopyTo(record, 0x14);
            // Flags 1 marks the record as in use; 0x2C holds record number 70.
            BitConverter.GetBytes((ushort)1).CopyTo(record, 0x16);
            BitConverter.GetBytes(70).CopyTo(record, 0x2C);
            int attribute = 0x38;
            BitConverter.GetBytes(0x30).CopyTo(record, attribute);
            BitConverter.GetBytes(0x68).CopyTo(record, attribute + 4);
            BitConverter.GetBytes(0x4C).CopyTo(record, attribute + 0x10);
            BitConverter.GetBytes((ushort)0x18).CopyTo(record, attribute + 0x14);
            // The parent reference is record 5, the NTFS root folder; the name length of 8 sits at
            // +64, the Win32 namespace at +65 and the UTF-16 name at +66.
            BitConverter.GetBytes(5L).CopyTo(record, attribute + 0x18);
            record[attribute + 0x18 + 64] = 8;
            record[attribute + 0x18 + 65] = 1;
            Encoding.Unicode.GetBytes("frag.bin").CopyTo(record, attribute + 0x18 + 66);
            attribute += 0x68;
            BitConverter.GetBytes(0x80).CopyTo(record, attribute);
            BitConverter.GetBytes(0x50).CopyTo(record, attribute + 4);
            // The non-resident flag; the run list starts 0x40 into the attribute, and allocated
            // and real sizes both hold the 39 clusters that 30+7+2 runs cover.
            record[attribute + 8] = 1;
            BitConverter.GetBytes((ushort)0x40).CopyTo(record, attribute + 0x20);
            BitConverter.GetBytes(39L * 4096).CopyTo(record, attribute + 0x28);
            BitConverter.GetBytes(39L * 4096).CopyTo(record, attribute + 0x30);
            // 0x21 means a 1-byte length and a 2-byte offset: 30 at 0x7E1; then 7 at 0xF836, that
            // is -0x7CA, giving 0x17; 0x31 takes a 3-byte offset 0xFFFFF0, -0x10, giving 0x07;
            // 0x00 ends the list.
            new byte[] { 0x21, 0x1E, 0xE1, 0x07, 0x21, 0x07, 0x36, 0xF8, 0x31, 0x02, 0xF0, 0xFF, 0xFF, 0x00 }.CopyTo(record, attribute + 0x40);
            // The end-of-attributes marker right after the 0x50-byte $DATA attribute.
            BitConverter.GetBytes(0xFFFFFFFF).CopyTo(record, attribute + 0x50);

            PartitionInfo partition = new PartitionInfo
            {
                Offset = DiskImages.PartitionOffset,
                BytesPerCluster = 4096,
                PartitionID = new PartitionId { ReaderId = "CAFEBABE", PartitionIdOrOffset = DiskImages.PartitionOffset }
            };
            using (IStorageReader reader = Open())
            {
                NTFSReader ntfsReader = new NTFSReader((StorageReader)reader, partition, null);
                object node;
                Assert.True(ntfsReader.GetMFTFile(0, 0, ref record, out node, 0));

                List<DataRunAttribute> runs = (List<DataRunAttribute>)((SysFile)node).VMReaderStream;
                // Run positions come back as disk byte offsets, so the partition offset is taken
                // off and the result divided by the cluster size to get cluster numbers.
                Assert.Equal(new[] { 0x7E1L, 0x17L, 0x07L }, runs.Select(run => (run.VCNOffset - DiskImages.PartitionOffset) / 4096));
                Assert.Equal(new[] { 30L * 4096, 7L * 4096, 2L * 4096 }, runs.Select(run => run.ClusterLength));
            }
        }
    }
}
