/*
 * Drives DataAccessLayerClass directly. It creates a database for a partition and scan type,
 * inserts a partition, folders and files, commits them, then reads the rows back by column index
 * with the casts the reader applies. The second test shows that CreateDataBase reports whether a
 * database for that partition and scan type already existed. All calls in a test go through one
 * instance and one partition id, and Dispose removes the database files named after that id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using PrinoVex.Storage.Core.NTFS;
using PrinoVex.Storage.DAL;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    /// <summary>
    /// Stores items the way a scan does and reads them back with the casts of the StorageReader.
    /// A private instance and a new reader id per test keep the database files apart from other tests.
    /// </summary>
    public class DataAccessLayerTests : IDisposable
    {
        /// <summary>
        /// The true argument lets Activator call a non-public parameterless constructor.
        /// </summary>
        private readonly DataAccessLayerClass _dal = (DataAccessLayerClass)Activator.CreateInstance(typeof(DataAccessLayerClass), true);
        /// <summary>
        /// A fresh GUID per test instance keeps the file names unique; the offset 1048576 comes
        /// back as column 6 of each file row.
        /// </summary>
        private readonly PartitionId _partitionId = new PartitionId { ReaderId = Guid.NewGuid().ToString(), PartitionIdOrOffset = 1048576 };

        public void Dispose()
        {
            // Deletes every file whose name starts with SysData_ and this test's reader id,
            // whatever the rest of the name holds.
            foreach (string file in Directory.GetFiles(Directory.GetCurrentDirectory(), "SysData_" + _partitionId.ReaderId + "_*"))
                File.Delete(file);
        }

        private FolderID Folder(long nodeNumber)
        {
            return new FolderID { FolderNodeNumber = nodeNumber, PartitionID = _partitionId };
        }

        [Fact]
        public void FolderAndFilesComeBackWithTheColumnsTheReaderUnboxes()
        {
            Assert.True(_dal.CreateDataBase(_partitionId, ScanType.NormalScan));
            Assert.False(_dal.m_isDataBaseExists);
            // DeviceSize at ulong.MaxValue, a value beyond the range of long, must still insert.
            Assert.True(_dal.Insert(new PartitionInfo { PartitionID = _partitionId, DeviceSize = ulong.MaxValue }, null));
            DateTime created = new DateTime(2021, 3, 4, 5, 6, 7);
            SysFolder folder = new SysFolder { FolderID = Folder(40), ParentFolderID = 5, Name = "dir", FolderPath = @"\L(C)\Partition(NTFS)\dir", Created = created };
            Assert.True(_dal.Insert(folder, null));
            Assert.True(_dal.Insert(new SysFolder { FolderID = Folder(41), ParentFolderID = 5, Name = "empty", FolderPath = @"\L(C)\Partition(NTFS)\empty" }, null));
            List<DataRunAttribute> runs = new List<DataRunAttribute>
            {
                new DataRunAttribute { VCNOffset = 4096, ClusterLength = 8192, LogicalClusterLength = 2 },
                new DataRunAttribute { VCNOffset = 65536, ClusterLength = 4096, LogicalVCNOffsetInCluster = 2, LogicalClusterLength = 1, OffsetRealtiveToPreviousOperation = DataRunAttribute.Operation.relativeMinus },
            };
            // big is deleted and non-resident: its VMReaderStream holds the two data runs, and its
            // ReaderStream holds a uint.
            SysFile big = new SysFile { FileID = new FileID { FileNodeNumber = 64, ParentFolderID = Folder(40) }, Name = "big.bin", FolderPath = folder.FolderPath + @"\big.bin", ActualSize = 12000, SizeOnDisk = 12288, Attributes = 0x20, Deleted = true, VMReaderStream = runs, ReaderStream = 7u };
            // small is resident, with a long in ReaderStream and an int in VMReaderStream; both
            // come back as long columns.
            SysFile small = new SysFile { FileID = new FileID { FileNodeNumber = 65, ParentFolderID = Folder(40) }, Name = "a.txt", FolderPath = folder.FolderPath + @"\a.txt", ActualSize = 5, IsDataResident = true, ReaderStream = 123456L, VMReaderStream = 0x98 + 24 };
            Assert.True(_dal.Insert(big, null));
            Assert.True(_dal.Insert(small, null));
            // The inserts are committed before any of the reads below.
            _dal.commitTransaction();
            // Marks folder 40; column 12 of the folder rows then reads true for it and false for
            // folder 41.
            Assert.True(_dal.InsertIntoFolderItem(40));
            // This id has no folder row; the result is not checked, only that the call returns.
            _dal.InsertIntoFolderItem(-100);

            DataRowCollection folders = _dal.getAllFoldersFromDatabase().Tables[0].Rows;
            Assert.Equal(2, folders.Count);
            // Each folder row has thirteen columns: 1 is Created, 3 the node number, 4 the parent
            // and 6 the reader id.
            Assert.Equal(13, folders[0].ItemArray.Length);
            Assert.Equal(created, (DateTime)folders[0][1]);
            Assert.Equal(40L, (Int64)folders[0][3]);
            Assert.Equal(5L, (Int64)folders[0][4]);
            Assert.Equal(_partitionId.ReaderId, (String)folders[0][6]);
            Assert.Equal("", (String)folders[0][11]);
            Assert.True((bool)folders[0][12]);
            Assert.False((bool)folders[1][12]);

            DataRowCollection files = _dal.getFolderFilesFromDataBase(Folder(40), folder.FolderPath).Tables[0].Rows;
            Assert.Equal(2, files.Count);
            DataRow dr = files[0];
            // Each file row has eighteen columns; column 17 is the key that the data-run query
            // takes.
            Assert.Equal(18, dr.ItemArray.Length);
            Assert.Equal(12000L, (long)dr[0]);
            Assert.Equal(0x20, (int)dr[1]);
            Assert.True((bool)dr[3]);
            Assert.Equal(64L, (long)dr[4]);
            Assert.Equal(1048576L, (long)dr[6]);
            Assert.False((bool)dr[9]);
            Assert.Equal("big.bin", (string)dr[12]);
            Assert.Equal(12288L, (long)dr[15]);
            Assert.Equal(7L, (long)dr[16]);
            // Runs come back in insert order: row 1 holds the second run's VCN offset and cluster
            // length, and its column 5 repeats row 0's column 0.
            DataRowCollection runRows = _dal.getDataRunAttributesFromDataBase((string)dr[17]).Tables[0].Rows;
            Assert.Equal(2, runRows.Count);
            Assert.Equal(65536L, (long)runRows[1][2]);
            Assert.Equal(4096L, (long)runRows[1][4]);
            Assert.Equal((long)runRows[0][0], (long)runRows[1][5]);
            Assert.Equal(-1L, (long)runRows[1][6]);
            Assert.Equal(DataRunAttribute.Operation.relativeMinus, (DataRunAttribute.Operation)runRows[1][7]);

            // Looks the resident file up by id and path; column 9 is the resident flag, and
            // columns 13 and 16 hold the two stream values.
            DataRowCollection resident = _dal.getFileFromDataBase(small.FileID, small.FolderPath).Tables[0].Rows;
            Assert.Equal(1, resident.Count);
            Assert.True((bool)resident[0][9]);
            Assert.Equal(0x98L + 24, (long)resident[0][13]);
            Assert.Equal(123456L, (long)resident[0][16]);
            // The overload without a path, used for folder 41, which holds no files, gives an
            // empty table.
            Assert.Empty(_dal.getFolderFilesFromDataBase(Folder(41)).Tables[0].Rows);

            // Deleting big removes its file row and also the data-run rows stored under its column
            // 17 key.
            Assert.True(_dal.Delete(big, null));
            _dal.commitTransaction();
            Assert.Empty(_dal.getFileFromDataBase(big.FileID).Tables[0].Rows);
            Assert.Empty(_dal.getDataRunAttributesFromDataBase((string)dr[17]).Tables[0].Rows);
        }

        [Fact]
        public void PartitionAndScanTypeSeenBeforeReportThatTheDatabaseExists()
        {
            Assert.True(_dal.CreateDataBase(_partitionId, ScanType.NormalScan));
            Assert.True(_dal.Insert(new SysFolder { FolderID = Folder(5), ParentFolderID = -1, Name = "root" }, null));
            _dal.commitTransaction();
            // Another scan type counts as a new database, even for the same partition.
            Assert.True(_dal.CreateDataBase(_partitionId, ScanType.FormattedScan));
            Assert.False(_dal.m_isDataBaseExists);
            // Repeating the first pair returns false and sets m_isDataBaseExists, and the
            // committed root folder stays readable, with its name in column 10.
            Assert.False(_dal.CreateDataBase(_partitionId, ScanType.NormalScan));
            Assert.True(_dal.m_isDataBaseExists);
            Assert.Equal("root", (String)_dal.getAllFoldersFromDatabase().Tables[0].Rows[0][10]);
        }
    }
}
