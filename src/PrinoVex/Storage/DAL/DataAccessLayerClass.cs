/*
 * Stores scan results in a SQLite database file in the current working directory and reads them
 * back as DataSets. A single shared instance from Instance() owns one connection, one optional
 * pending transaction and a counter that numbers data runs across the whole database file.
 * CreateDataBase must run first: it opens or creates the file, builds the schema for a new file
 * and seeds the run counter from rows already stored. Insert writes partitions, files, folders and
 * data runs; a file's list of data runs is numbered, linked and written to its own table before
 * the file row, which refers to them by a text key. The get methods query by node numbers,
 * partition and reader, and Delete removes a file together with its runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using CDT.FileSystemItems;
using CDT.FileSystemReader;
using PrinoVex.Storage.Core.NTFS;

namespace PrinoVex.Storage.DAL
{
    /// <summary>
    /// Implements the DAL using SqLite Database
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812")]
    public class DataAccessLayerClass
    {
        /// <summary>
        /// The one object Instance() hands out; it is assigned only in Instance(), right after the
        /// constructor has cleared it.
        /// </summary>
        private static DataAccessLayerClass DALInstance;

        /// <summary>
        /// Replaced by each CreateDataBase call; every query and command in this class runs on it,
        /// so no other method works before CreateDataBase has run.
        /// </summary>
        private SQLiteConnection _sqliteConnectionInstance;

        /// <summary>
        /// Pending transaction begun by BeginTransaction for Insert and Delete calls that pass a
        /// null transaction; null when none is open, and commitTransaction sets it back to null.
        /// </summary>
        private SQLiteTransaction _sqliteTransactionInstance;

        /// <summary>
        /// Plain file name that GetDataBaseFileName() joins to the current directory. It starts as
        /// SysData.sqlite and is replaced by the partition overload of CreateDataBase, which also
        /// changes the file that later parameterless calls open.
        /// </summary>
        private string _dataBaseFileName = DatabaseFileName;

        /// <summary>
        /// Next StartIndex to hand to a data run. CreateDataBase seeds it with one past the largest
        /// stored StartIndex, and GetQueryForInsertSysFileTable advances it by one per run, so
        /// indexes stay unique within one database file.
        /// </summary>
        private long _dataRunAttributeIndex;

        /// <summary>
        /// Key of the file whose runs are being written: the text form of its first run's index, or
        /// "-1" for an empty run list. Set by GetQueryForInsertSysFileTable and read by the
        /// parameter methods for both data runs and files.
        /// </summary>
        private string _dataRunAttributeKey;

        /// <summary>
        /// True if the database opened by the last CreateDataBase already existed, i.e. the partition was scanned before
        /// </summary>
        public bool m_isDataBaseExists;

        /// <summary>
        /// Name of databse file
        /// </summary>
        public const string DatabaseFileName = "SysData.sqlite";

        /// <summary>
        /// Initializes the DataAccessLayerClass
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataAccessLayerClass()
        {
            // No connection exists until CreateDataBase makes the first one.
            _sqliteConnectionInstance = null;
            // Instance() assigns the new object to this field right after the constructor returns,
            // so its caller never sees the cleared value.
            DALInstance = null;
            _sqliteConnectionInstance = null;
        }

        /// <summary>
        /// Destroyes the DataAccessLayerClass
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~DataAccessLayerClass()
        {
            // at process exit the connection may have been finalized already
            try
            {
                // Only the current connection is closed; no commit is made here, so rows inserted
                // since the last commitTransaction are not committed by this path.
                if (_sqliteConnectionInstance != null)
                    _sqliteConnectionInstance.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Instantiates the DataAccessLayerClass
        /// </summary>
        /// <returns>Instance of DataAccessLayerClass</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataAccessLayerClass Instance()
        {
            // The first call creates the object; later calls return the same one, with its
            // connection, transaction and run counter.
            if (DALInstance == null)
                DALInstance = new DataAccessLayerClass();
            return DALInstance;
        }

        /// <summary>
        /// Creates a database with SysData name in current directory
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateDataBase()
        {
            // True only when this call created the file and its schema.
            bool isDatabaseCreated = false;
            // Built from _dataBaseFileName, the same name the connection string uses, so the
            // existence check and the new connection refer to one file.
            string dBFileName = GetDataBaseFileName();
            // Read before CreateFile runs, so it records whether the file was left by an earlier
            // scan.
            bool fileExist = File.Exists(dBFileName);
            if (_sqliteConnectionInstance != null)
            {
                // The pending transaction belongs to the old connection and needs it open to
                // commit, so the commit comes before Close; otherwise rows inserted since the last
                // commit would not be committed.
                commitTransaction();
                _sqliteConnectionInstance.Close();
            }
            // The new connection stays closed until CreateDatabaseSchema or the Open below opens
            // it.
            _sqliteConnectionInstance = new System.Data.SQLite.SQLiteConnection(GetDatabaseConnectionString());
            if (!fileExist)
            {
                // CreateFile makes an empty file; CreateDatabaseSchema then opens the connection
                // and adds the tables and indexes.
                SQLiteConnection.CreateFile(dBFileName);
                CreateDatabaseSchema();
                isDatabaseCreated = true;
            }
            // On the new-file path CreateDatabaseSchema has already opened the connection, and
            // calling Open on an open connection throws, hence the state check.
            if (_sqliteConnectionInstance.State != System.Data.ConnectionState.Open)
                _sqliteConnectionInstance.Open();
            // Example: the file existed, so isDatabaseCreated stays false and m_isDataBaseExists
            // becomes true.
            m_isDataBaseExists = !isDatabaseCreated;
            // Seeds the run counter so new runs never reuse a stored StartIndex. Example: a
            // largest stored StartIndex of 41 gives 42; on an empty table MAX is NULL, NULL + 1 is
            // NULL, and IFNULL turns that into 0.
            _dataRunAttributeIndex = (long)new SQLiteCommand("SELECT IFNULL(MAX(StartIndex) + 1, 0) FROM DataRunAttribute", _sqliteConnectionInstance).ExecuteScalar();
            return isDatabaseCreated;
        }

        /// <summary>
        /// Creates (or opens, if it exists) the database of one partition and scan type in current directory
        /// </summary>
        /// <param name="partitionId">partition whose items the database holds</param>
        /// <param name="scanType">scan that finds the items</param>
        /// <returns>true if the database is newly created, false if the partition was scanned before (m_isDataBaseExists)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateDataBase(PartitionId partitionId, ScanType scanType)
        {
            // Gives each partition and scan type its own file, so rows of different partitions are
            // not mixed; the name stays in effect for later parameterless CreateDataBase calls.
            _dataBaseFileName = GetDataBaseFileName(partitionId, scanType);
            return CreateDataBase();
        }

        /// <summary>
        /// Inserts an instance in to database table
        /// </summary>
        /// <param name="instance">instance to be inserted</param>
        /// <returns>true if success, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Insert(object instance)
        {
            // Stays false unless a command ran and changed at least one row.
            bool noOfRowsInserted = false;
            string query = null;
            SQLiteCommand command = null;
            // Each branch pairs a query with the AddInsertParameters overload for the same type;
            // the placeholder names in the two must match.
            if (instance is PartitionInfo)
            {
                query = GetQueryForInsertPartitionInfoTable(instance as PartitionInfo);
                command = new SQLiteCommand(query, _sqliteConnectionInstance);
                AddInsertParameters(command, instance as PartitionInfo);
            }
            else if (instance is SysFile)
            {
                // The query is built before AddInsertParameters because building it numbers the
                // file's data runs, writes them through the DataRunAttribute branch of this method
                // and sets _dataRunAttributeKey, which AddInsertParameters reads. Swapping the two
                // calls would bind the key left by the previous file.
                query = GetQueryForInsertSysFileTable(instance as SysFile);
                command = new SQLiteCommand(query, _sqliteConnectionInstance);
                AddInsertParameters(command, instance as SysFile);
            }
            else if (instance is SysFolder)
            {
                query = GetQueryForInsertSysFolderTable(instance as SysFolder);
                command = new SQLiteCommand(query, _sqliteConnectionInstance);
                AddInsertParameters(command, instance as SysFolder);
            }
            else if (instance is DataRunAttribute)
            {
                // Also reached from GetQueryForInsertSysFileTable; called directly, a run is
                // tagged with whatever key the last file insert left in _dataRunAttributeKey.
                query = GetQueryForInsertDataRunAttributeTable(instance as DataRunAttribute);
                command = new SQLiteCommand(query, _sqliteConnectionInstance);
                AddInsertParameters(command, instance as DataRunAttribute);
            }
            // An object of any other type runs nothing and returns false.
            if (command == null)
                return noOfRowsInserted;
            // SQLite errors propagate from here; this method catches nothing.
            int rowsInserted = command.ExecuteNonQuery();
            noOfRowsInserted = (rowsInserted > 0);
            return noOfRowsInserted;
        }

        /// <summary>
        /// Inserts an instance in to database table inside a transaction
        /// </summary>
        /// <param name="instance">instance to be inserted</param>
        /// <param name="transaction">transaction begun on this database, or null to insert in the pending transaction that commitTransaction commits</param>
        /// <returns>true if success, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Insert(object instance, SQLiteTransaction transaction)
        {
            // Only the null case is acted on: it opens the shared pending transaction if none is
            // open, so many inserts go into one commit. A non-null transaction is not attached to
            // the command; the insert runs on the connection as it stands.
            if (transaction == null)
                BeginTransaction();
            return Insert(instance);
        }

        /// <summary>
        /// Deletes a file and its data runs from the database
        /// </summary>
        /// <param name="currentFile">file to be deleted</param>
        /// <param name="transaction">transaction begun on this database, or null to delete in the pending transaction that commitTransaction commits</param>
        /// <returns>true if the file was deleted, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Delete(SysFile currentFile, SQLiteTransaction transaction)
        {
            // Same rule as Insert: null opens the pending transaction that commitTransaction later
            // commits.
            if (transaction == null)
                BeginTransaction();
            // The four columns that together name one file row; both statements below use the same
            // bound values.
            string fileCondition = " WHERE FileNodeNumber = @FileNodeNumber" +
                " AND ParentFolderNodeNumber = @ParentFolderNodeNumber" +
                " AND PartitionID = @PartitionID" +
                " AND ReaderID = @ReaderID";
            // Runs are deleted first because their subquery finds the key through the SysFile row,
            // which the second statement removes; in the other order the subquery would find no
            // row and the runs would stay.
            SQLiteCommand command = new SQLiteCommand("DELETE FROM DataRunAttribute WHERE DataRunAttributeKey IN" +
                " (SELECT DataRunAttributeKey FROM SysFile" + fileCondition + ");" +
                "DELETE FROM SysFile" + fileCondition, _sqliteConnectionInstance);
            // Binds the file's node number plus its parent folder's node number, partition and
            // reader.
            AddFileIDParameters(command, currentFile.FileID);
            int rowsDeleted = command.ExecuteNonQuery();
            return (rowsDeleted > 0);
        }

        /// <summary>
        /// Commits the pending transaction of Insert and Delete
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void commitTransaction()
        {
            // Does nothing when no transaction is pending. After the commit the field is cleared
            // so the next BeginTransaction starts a fresh transaction.
            if (_sqliteTransactionInstance != null)
            {
                _sqliteTransactionInstance.Commit();
                _sqliteTransactionInstance.Dispose();
                _sqliteTransactionInstance = null;
            }
        }

        /// <summary>
        /// Marks the folder as holding items (ContainItems)
        /// </summary>
        /// <param name="folderNodeNumber">node number of the folder, -100 for the root directory</param>
        /// <returns>true if a folder was marked, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertIntoFolderItem(long folderNodeNumber)
        {
            // Matches on FolderNodeNumber alone, so every folder row with that node number in the
            // open database is marked, whatever its partition or reader. Returns false when no
            // such folder row has been stored yet.
            SQLiteCommand command = new SQLiteCommand("UPDATE SysFolder SET ContainItems = 1 WHERE FolderNodeNumber = @FolderNodeNumber", _sqliteConnectionInstance);
            command.Parameters.AddWithValue("@FolderNodeNumber", folderNodeNumber);
            int rowsUpdated = command.ExecuteNonQuery();
            return (rowsUpdated > 0);
        }

        /// <summary>
        /// Gets all folders of the database
        /// </summary>
        /// <returns>a table of folder rows (Attributes .. ShortName, ContainItems)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet getAllFoldersFromDatabase()
        {
            // No filter: every folder row in the open database comes back.
            SQLiteCommand command = new SQLiteCommand(GetQueryForSelectSysFolderTable(), _sqliteConnectionInstance);
            return GetDataSet(command);
        }

        /// <summary>
        /// Gets the files of a folder
        /// </summary>
        /// <param name="folderID">folder whose files are required</param>
        /// <returns>a table of file rows</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet getFolderFilesFromDataBase(FolderID folderID)
        {
            // In SysFile, ParentFolderNodeNumber holds the node number of the folder that contains
            // the file, which AddFolderIDParameters binds under that name.
            SQLiteCommand command = new SQLiteCommand(GetQueryForSelectSysFileTable() +
                " WHERE ParentFolderNodeNumber = @ParentFolderNodeNumber" +
                " AND PartitionID = @PartitionID" +
                " AND ReaderID = @ReaderID", _sqliteConnectionInstance);
            AddFolderIDParameters(command, folderID);
            return GetDataSet(command);
        }

        /// <summary>
        /// Gets the files of a folder that lie under the folder path
        /// </summary>
        /// <param name="folderID">folder whose files are required</param>
        /// <param name="folderPath">FolderPath of the folder</param>
        /// <returns>a table of file rows</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet getFolderFilesFromDataBase(FolderID folderID, string folderPath)
        {
            // Prefix test: the first length(@FolderPath)+1 characters of the stored FolderPath
            // must equal the given path plus a backslash. Example: for "C:\Docs" (7 characters)
            // the first 8 must be "C:\Docs\", so "C:\Docs\a.txt" matches, "C:\DocsOld\b.txt" gives
            // "C:\DocsO" and does not, and a FolderPath of exactly "C:\Docs" is too short to
            // match.
            SQLiteCommand command = new SQLiteCommand(GetQueryForSelectSysFileTable() +
                " WHERE ParentFolderNodeNumber = @ParentFolderNodeNumber" +
                " AND PartitionID = @PartitionID" +
                " AND ReaderID = @ReaderID" +
                " AND substr(FolderPath, 1, length(@FolderPath) + 1) = @FolderPath || '\\'", _sqliteConnectionInstance);
            AddFolderIDParameters(command, folderID);
            // Bound on its own because @FolderPath is not among the identifier parameters.
            command.Parameters.AddWithValue("@FolderPath", Convert.ToString(folderPath));
            return GetDataSet(command);
        }

        /// <summary>
        /// Gets a file
        /// </summary>
        /// <param name="fileID">file which is required</param>
        /// <returns>a table of file rows</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet getFileFromDataBase(FileID fileID)
        {
            // The four columns together identify one file; the DataSet can still hold several rows
            // when the same file was inserted more than once, since Insert does not check for
            // duplicates.
            SQLiteCommand command = new SQLiteCommand(GetQueryForSelectSysFileTable() +
                " WHERE FileNodeNumber = @FileNodeNumber" +
                " AND ParentFolderNodeNumber = @ParentFolderNodeNumber" +
                " AND PartitionID = @PartitionID" +
                " AND ReaderID = @ReaderID", _sqliteConnectionInstance);
            AddFileIDParameters(command, fileID);
            return GetDataSet(command);
        }

        /// <summary>
        /// Gets a file by its FolderPath
        /// </summary>
        /// <param name="fileID">file which is required</param>
        /// <param name="folderPath">FolderPath of the file</param>
        /// <returns>a table of file rows</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet getFileFromDataBase(FileID fileID, string folderPath)
        {
            // Adds an exact FolderPath equality, unlike the prefix test of the folder overload
            // above.
            SQLiteCommand command = new SQLiteCommand(GetQueryForSelectSysFileTable() +
                " WHERE FileNodeNumber = @FileNodeNumber" +
                " AND ParentFolderNodeNumber = @ParentFolderNodeNumber" +
                " AND PartitionID = @PartitionID" +
                " AND ReaderID = @ReaderID" +
                " AND FolderPath = @FolderPath", _sqliteConnectionInstance);
            AddFileIDParameters(command, fileID);
            command.Parameters.AddWithValue("@FolderPath", Convert.ToString(folderPath));
            return GetDataSet(command);
        }

        /// <summary>
        /// Gets the data runs of a file
        /// </summary>
        /// <param name="dataRunAttributeKey">DataRunAttributeKey of the file</param>
        /// <returns>a table of data run rows in run order</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSet getDataRunAttributesFromDataBase(string dataRunAttributeKey)
        {
            // Returns one file's runs in the order they were numbered, because
            // GetQueryForInsertSysFileTable gives a file's runs consecutive StartIndex values in
            // list order. Example: key "42" with runs 42, 43 and 44 comes back in that order,
            // linked by PreviousIndex and NextIndex with -1 at the ends.
            SQLiteCommand command = new SQLiteCommand("SELECT StartIndex," +
                "LogicalVCNOffsetInCluster," +
                "VCNOffset," +
                "LogicalClusterLength," +
                "ClusterLength," +
                "PreviousIndex," +
                "NextIndex," +
                "OffsetRealtiveToPreviousOperation" +
                " FROM DataRunAttribute WHERE DataRunAttributeKey = @DataRunAttributeKey ORDER BY StartIndex", _sqliteConnectionInstance);
            command.Parameters.AddWithValue("@DataRunAttributeKey", dataRunAttributeKey);
            return GetDataSet(command);
        }

        #region private supporting functions

        /// <summary>
        /// Gets the database file name
        /// </summary>
        /// <returns>returns database file path</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDataBaseFileName()
        {
            // Depends on the working directory at call time; if it changes between calls, the next
            // CreateDataBase opens a file in the new directory.
            return Path.Combine(Directory.GetCurrentDirectory(), _dataBaseFileName);
        }

        /// <summary>
        /// Gets the database file name of a partition and scan type: SysData_ReaderId_PartitionIdOrOffset_ScanType.sqlite
        /// </summary>
        /// <param name="partitionId">partition whose items the database holds</param>
        /// <param name="scanType">scan that finds the items</param>
        /// <returns>returns database file name</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDataBaseFileName(PartitionId partitionId, ScanType scanType)
        {
            // Replaces every character of the reader ID other than letters, digits and '-' with
            // '_' so the ID can sit in a file name. Example: "Disk:0/A" becomes "Disk_0_A".
            string readerId = new string(Convert.ToString(partitionId.ReaderId).Select(c => char.IsLetterOrDigit(c) || c == '-' ? c : '_').ToArray());
            // Example: reader "Disk_0_A", partition 2048 and a scan type whose text is "Quick"
            // give "SysData_Disk_0_A_2048_Quick.sqlite". The partition value and scan type go in
            // as their string forms without the character replacement.
            return Path.GetFileNameWithoutExtension(DatabaseFileName) + "_" + readerId + "_" + partitionId.PartitionIdOrOffset + "_" + scanType + Path.GetExtension(DatabaseFileName);
        }

        /// <summary>
        /// provides database connection string
        /// </summary>
        /// <returns>returns the connection string</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDatabaseConnectionString()
        {
            // Version=3 selects SQLite file format 3; the path comes from the same method
            // CreateDataBase uses for its existence check, so the connection opens that file.
            return "Data Source=" + GetDataBaseFileName() + ";Version=3;";
        }

        /// <summary>
        /// Creates database schema ie., columns , keys to acutal tables
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateDatabaseSchema()
        {
            // Starts false and becomes true only after every statement below has run.
            bool schemaCreationSts = false;
            string query = GetQueryForCreatePartitionInfoTable();
            string query1 = GetQueryForCreateSysFileTable();
            string query2 = GetQueryForCreateSysFolderTable();
            string query3 = GetQueryForCreateDataRunAttributeTable();
            // Opens the connection itself, so it expects the new, still closed connection from
            // CreateDataBase. Tables are made before the indexes that refer to them; the counts
            // from ExecuteNonQuery are not checked, and a failing statement throws out of this
            // method.
            if (_sqliteConnectionInstance != null)
            {
                _sqliteConnectionInstance.Open();
                SQLiteCommand command = new SQLiteCommand(query, _sqliteConnectionInstance);
                int rowsInserted = command.ExecuteNonQuery();
                command = new SQLiteCommand(query1, _sqliteConnectionInstance);
                rowsInserted = command.ExecuteNonQuery();
                command = new SQLiteCommand(query2, _sqliteConnectionInstance);
                rowsInserted = command.ExecuteNonQuery();
                command = new SQLiteCommand(query3, _sqliteConnectionInstance);
                rowsInserted = command.ExecuteNonQuery();
                command = new SQLiteCommand(GetQueryForCreateIndexes(), _sqliteConnectionInstance);
                rowsInserted = command.ExecuteNonQuery();
                schemaCreationSts = true;
            }
            return schemaCreationSts;
        }

        /// <summary>
        /// Gets the query to create partition info table
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForCreatePartitionInfoTable()
        {
            // BootSector is not in the insert column list, so inserted rows leave it NULL.
            return "CREATE TABLE PartitionInfo(BootSector BLOB," +
                "BytesPerCluster BIGINT," +
                "BytesPerSectors BIGINT," +
                "DeviceID TEXT," +
                "DeviceMediaType TEXT," +
                "DeviceModel TEXT," +
                "DeviceSize BIGINT," +
                "FileSystemType INT," +
                "FreeSpace BIGINT," +
                "Offset BIGINT," +
                "OffsetInSectors BIGINT," +
                "PartitionID BIGINT," +
                "ReaderId TEXT," +
                "PartitionLabel TEXT," +
                "PartitionLabelWMI TEXT," +
                "PartitionLetter TEXT," +
                "SectorsPerCluster BIGINT," +
                "TotalSpace BIGINT)";
        }

        /// <summary>
        /// gets the query to insert partition in to table
        /// </summary>
        /// <param name="partitionInfo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForInsertPartitionInfoTable(PartitionInfo partitionInfo)
        {
            // Placeholder names must match those bound by AddInsertParameters for PartitionInfo.
            return "INSERT INTO PartitionInfo(" +
                "BytesPerCluster," +
                "BytesPerSectors," +
                "DeviceID," +
                "DeviceMediaType," +
                "DeviceModel," +
                "DeviceSize," +
                "FileSystemType," +
                "FreeSpace," +
                "Offset," +
                "OffsetInSectors," +
                "PartitionID," +
                "ReaderId," +
                "PartitionLabel," +
                "PartitionLabelWMI," +
                "PartitionLetter," +
                "SectorsPerCluster," +
                "TotalSpace)" + "VALUES(" +
                "@BytesPerCluster," +
                "@BytesPerSectors," +
                "@DeviceID," +
                "@DeviceMediaType," +
                "@DeviceModel," +
                "@DeviceSize," +
                "@FileSystemType," +
                "@FreeSpace," +
                "@Offset," +
                "@OffsetInSectors," +
                "@PartitionID," +
                "@ReaderId," +
                "@PartitionLabel," +
                "@PartitionLabelWMI," +
                "@PartitionLetter," +
                "@SectorsPerCluster," +
                "@TotalSpace" +
                ")";
        }

        /// <summary>
        /// Adds the values of a partition to the insert command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="partitionInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInsertParameters(SQLiteCommand command, PartitionInfo partitionInfo)
        {
            command.Parameters.AddWithValue("@BytesPerCluster", partitionInfo.BytesPerCluster);
            command.Parameters.AddWithValue("@BytesPerSectors", partitionInfo.BytesPerSectors);
            command.Parameters.AddWithValue("@DeviceID", Convert.ToString(partitionInfo.DeviceID));
            command.Parameters.AddWithValue("@DeviceMediaType", Convert.ToString(partitionInfo.DeviceMediaType));
            command.Parameters.AddWithValue("@DeviceModel", Convert.ToString(partitionInfo.DeviceModel));
            command.Parameters.AddWithValue("@DeviceSize", partitionInfo.DeviceSize);
            // Stored as its integer value to fit the INT column.
            command.Parameters.AddWithValue("@FileSystemType", (Int32)partitionInfo.FileSystemType);
            command.Parameters.AddWithValue("@FreeSpace", partitionInfo.FreeSpace);
            command.Parameters.AddWithValue("@Offset", partitionInfo.Offset);
            command.Parameters.AddWithValue("@OffsetInSectors", partitionInfo.OffsetInSectors);
            // The PartitionID column takes PartitionIdOrOffset and ReaderId its string form; these
            // are the two values the file and folder queries match on.
            command.Parameters.AddWithValue("@PartitionID", partitionInfo.PartitionID.PartitionIdOrOffset);
            command.Parameters.AddWithValue("@ReaderId", Convert.ToString(partitionInfo.PartitionID.ReaderId));
            command.Parameters.AddWithValue("@PartitionLabel", Convert.ToString(partitionInfo.PartitionLabel));
            command.Parameters.AddWithValue("@PartitionLabelWMI", Convert.ToString(partitionInfo.PartitionLabelWMI));
            command.Parameters.AddWithValue("@PartitionLetter", Convert.ToString(partitionInfo.PartitionLetter));
            command.Parameters.AddWithValue("@SectorsPerCluster", partitionInfo.SectorsPerCluster);
            command.Parameters.AddWithValue("@TotalSpace", partitionInfo.TotalSpace);
        }

        /// <summary>
        /// gets the query to create sysFile table
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForCreateSysFileTable()
        {
            // DataRunAttributeKey joins a file row to its rows in DataRunAttribute, and
            // DataRunAttributeStartIndex holds the first run's StartIndex.
            return "CREATE TABLE SysFile(ActualSize BIGINT," +
                "Attributes INT," +
                "Created DATETIME," +
                "IsDeleted BOOLEAN," +
                "FileNodeNumber BIGINT," +
                "ParentFolderNodeNumber BIGINT," +
                "PartitionID BIGINT," +
                "ReaderID TEXT," +
                "FolderPath TEXT," +
                "IsDataResident BOOLEAN," +
                "LastAccess DATETIME," +
                "Modified DATETIME," +
                "Name TEXT," +
                "DataRunAttributeStartIndex BIGINT," +
                "ShortName TEXT," +
                "SizeOnDisk BIGINT," +
                "VMReaderStream BIGINT," +
                "ReaderStream BIGINT," +
                "DataRunAttributeKey TEXT)";
        }

        /// <summary>
        /// Gets the query to insert sysfile table
        /// </summary>
        /// <param name="currentFile"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForInsertSysFileTable(SysFile currentFile)
        {
            // Only a VMReaderStream that is a List<DataRunAttribute> takes this path; any other
            // value is bound as it is by AddInsertParameters and leaves the run counter and key
            // untouched.
            if (currentFile.VMReaderStream != null)
            {
                //Setting DataRunAttribute to Current SysFile for Table and File Integration
                if (currentFile.VMReaderStream is List<DataRunAttribute>)
                {
                    //Setup Each DataRunAttribute

                    List<DataRunAttribute> datarunAttribute = (currentFile.VMReaderStream as List<DataRunAttribute>);
                    Int64 previousIndex = -1;
                    Int64 nextIndex = -1;
                    // All runs are numbered before linking because the loop below reads the next
                    // run's Index, which must already be set. Example: counter 42 and three runs
                    // give 42, 43 and 44, and the counter ends at 45.
                    for (int i = 0, cnt = datarunAttribute.Count; i < cnt; i++)
                        datarunAttribute[i].Index = _dataRunAttributeIndex++;
                    // The key is the first run's index as text, "42" in the example; an empty list
                    // gives "-1" and writes no runs.
                    _dataRunAttributeKey = (datarunAttribute.Count > 0) ? Convert.ToString(datarunAttribute[0].Index) : Convert.ToString(-1);
                    for (int i = 0, cnt = datarunAttribute.Count; i < cnt; i++)
                    {
                        // The first run has no predecessor and gets -1.
                        if ((i - 1) >= 0)
                            previousIndex = datarunAttribute[i - 1].Index;
                        else
                            previousIndex = -1;
                        // The last run gets -1 as NextIndex. In the example run 43 gets
                        // PreviousIndex 42 and NextIndex 44.
                        if ((i + 1) < cnt)
                            nextIndex = datarunAttribute[i + 1].Index;
                        else
                            nextIndex = -1;
                        datarunAttribute[i].PreviousIndex = previousIndex;
                        datarunAttribute[i].NextIndex = nextIndex;
                        // Written through Insert, so each run row is stored before the file row
                        // and tagged with the key set above.
                        Insert(datarunAttribute[i]);
                    }
                    Int64 dataRunAttributeStartIndex = (datarunAttribute.Count > 0) ? datarunAttribute[0].Index : -1;
                }
            }
            // Column and placeholder names must match AddInsertParameters for SysFile.
            return "INSERT INTO SysFile(ActualSize," +
                    "Attributes," +
                    "Created," +
                    "IsDeleted," +
                    "FileNodeNumber," +
                    "ParentFolderNodeNumber," +
                    "PartitionID," +
                    "ReaderID," +
                    "FolderPath," +
                    "IsDataResident," +
                    "LastAccess," +
                    "Modified," +
                    "Name," +
                    "DataRunAttributeStartIndex," +
                    "ShortName," +
                    "SizeOnDisk," +
                    "VMReaderStream," +
                    "ReaderStream," +
                    "DataRunAttributeKey)" +
                    "VALUES(" +
                    "@ActualSize," +
                    "@Attributes," +
                    "@Created," +
                    "@IsDeleted," +
                    "@FileNodeNumber," +
                    "@ParentFolderNodeNumber," +
                    "@PartitionID," +
                    "@ReaderID," +
                    "@FolderPath," +
                    "@IsDataResident," +
                    "@LastAccess," +
                    "@Modified," +
                    "@Name," +
                    "@DataRunAttributeStartIndex," +
                    "@ShortName," +
                    "@SizeOnDisk," +
                    "@VMReaderStream," +
                    "@ReaderStream," +
                    "@DataRunAttributeKey" +
                    ")";
        }

        /// <summary>
        /// Adds the values of a file to the insert command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="currentFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInsertParameters(SQLiteCommand command, SysFile currentFile)
        {
            // Null when VMReaderStream is not a run list, which selects the "-1" key and the raw
            // VMReaderStream value below.
            List<DataRunAttribute> datarunAttribute = (currentFile.VMReaderStream as List<DataRunAttribute>);
            command.Parameters.AddWithValue("@ActualSize", currentFile.ActualSize);
            command.Parameters.AddWithValue("@Attributes", currentFile.Attributes);
            command.Parameters.AddWithValue("@Created", currentFile.Created);
            // Booleans are stored as 1 or 0.
            command.Parameters.AddWithValue("@IsDeleted", (currentFile.Deleted == true ? 1 : 0));
            command.Parameters.AddWithValue("@FileNodeNumber", currentFile.FileID.FileNodeNumber);
            command.Parameters.AddWithValue("@ParentFolderNodeNumber", currentFile.FileID.ParentFolderID.FolderNodeNumber);
            command.Parameters.AddWithValue("@PartitionID", currentFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset);
            // A null text becomes an empty string, the same rule AddFolderIDParameters applies, so
            // lookups by reader find these rows.
            command.Parameters.AddWithValue("@ReaderID", Convert.ToString(currentFile.FileID.ParentFolderID.PartitionID.ReaderId) ?? String.Empty);
            command.Parameters.AddWithValue("@FolderPath", Convert.ToString(currentFile.FolderPath) ?? String.Empty);
            command.Parameters.AddWithValue("@IsDataResident", (currentFile.IsDataResident == true ? 1 : 0));
            command.Parameters.AddWithValue("@LastAccess", currentFile.LastAccess);
            command.Parameters.AddWithValue("@Modified", currentFile.Modified);
            command.Parameters.AddWithValue("@Name", Convert.ToString(currentFile.Name) ?? String.Empty);
            // NULL when there is no run list or the list is empty; otherwise the first run's
            // index, 42 in the example.
            command.Parameters.AddWithValue("@DataRunAttributeStartIndex", (datarunAttribute != null && datarunAttribute.Count > 0) ? (object)datarunAttribute[0].Index : null);
            command.Parameters.AddWithValue("@ShortName", Convert.ToString(currentFile.ShortName) ?? String.Empty);
            command.Parameters.AddWithValue("@SizeOnDisk", currentFile.SizeOnDisk);
            // With a run list the runs live in DataRunAttribute and this column gets NULL;
            // otherwise VMReaderStream itself is bound.
            command.Parameters.AddWithValue("@VMReaderStream", (datarunAttribute != null) ? null : currentFile.VMReaderStream);
            command.Parameters.AddWithValue("@ReaderStream", currentFile.ReaderStream);
            // Uses the key GetQueryForInsertSysFileTable has just set, which is why Insert builds
            // the query first.
            command.Parameters.AddWithValue("@DataRunAttributeKey", (datarunAttribute != null) ? _dataRunAttributeKey : Convert.ToString(-1));
        }

        /// <summary>
        /// Gets the query to create sysfolder table
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForCreateSysFolderTable()
        {
            // ContainItems is the flag InsertIntoFolderItem later sets to 1.
            return "CREATE TABLE SysFolder(Attributes INT," +
                "Created DATETIME," +
                "IsDeleted BOOLEAN," +
                "FolderNodeNumber BIGINT," +
                "ParentFolderNodeNumber BIGINT," +
                "PartitionID BIGINT," +
                "ReaderID TEXT," +
                "FolderPath TEXT," +
                "LastAccess DATETIME," +
                "Modified DATETIME," +
                "Name TEXT," +
                "ShortName TEXT," +
                "ContainItems BOOLEAN)";
        }

        /// <summary>
        /// Gets the query to insert sysfolder
        /// </summary>
        /// <param name="currentFolder"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForInsertSysFolderTable(SysFolder currentFolder)
        {
            // Placeholder names must match AddInsertParameters for SysFolder.
            return "INSERT INTO SysFolder(Attributes," +
                "Created," +
                "IsDeleted," +
                "FolderNodeNumber," +
                "ParentFolderNodeNumber," +
                "PartitionID," +
                "ReaderID," +
                "FolderPath," +
                "LastAccess," +
                "Modified," +
                "Name," +
                "ShortName," +
                "ContainItems)" +
                "VALUES(" +
                "@Attributes," +
                "@Created," +
                "@IsDeleted," +
                "@FolderNodeNumber," +
                "@ParentFolderNodeNumber," +
                "@PartitionID," +
                "@ReaderID," +
                "@FolderPath," +
                "@LastAccess," +
                "@Modified," +
                "@Name," +
                "@ShortName," +
                "@ContainItems" +
                ")";
        }

        /// <summary>
        /// Adds the values of a folder to the insert command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="currentFolder"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInsertParameters(SQLiteCommand command, SysFolder currentFolder)
        {
            command.Parameters.AddWithValue("@Attributes", currentFolder.Attributes);
            command.Parameters.AddWithValue("@Created", currentFolder.Created);
            // Booleans are stored as 1 or 0.
            command.Parameters.AddWithValue("@IsDeleted", (currentFolder.Deleted == true ? 1 : 0));
            command.Parameters.AddWithValue("@FolderNodeNumber", currentFolder.FolderID.FolderNodeNumber);
            command.Parameters.AddWithValue("@ParentFolderNodeNumber", Convert.ToString(currentFolder.ParentFolderID));
            command.Parameters.AddWithValue("@PartitionID", currentFolder.FolderID.PartitionID.PartitionIdOrOffset);
            // A null text becomes an empty string, matching the rule used when querying by reader.
            command.Parameters.AddWithValue("@ReaderID", Convert.ToString(currentFolder.FolderID.PartitionID.ReaderId) ?? String.Empty);
            command.Parameters.AddWithValue("@FolderPath", Convert.ToString(currentFolder.FolderPath) ?? String.Empty);
            command.Parameters.AddWithValue("@LastAccess", currentFolder.LastAccess);
            command.Parameters.AddWithValue("@Modified", currentFolder.Modified);
            command.Parameters.AddWithValue("@Name", Convert.ToString(currentFolder.Name) ?? String.Empty);
            command.Parameters.AddWithValue("@ShortName", Convert.ToString(currentFolder.ShortName) ?? String.Empty);
            // Starts as the folder's own flag; InsertIntoFolderItem can set it to 1 afterwards.
            command.Parameters.AddWithValue("@ContainItems", (currentFolder.ContainItems == true ? 1 : 0));
        }

        /// <summary>
        /// Gets the query to create DataRunAttribute Table
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForCreateDataRunAttributeTable()
        {
            // StartIndex is unique within the database; PreviousIndex and NextIndex chain the runs
            // of one file, and DataRunAttributeKey groups them.
            return "CREATE TABLE DataRunAttribute(StartIndex BIGINT," +
                "LogicalVCNOffsetInCluster BIGINT," +
                "VCNOffset BIGINT," +
                "LogicalClusterLength BIGINT," +
                "ClusterLength BIGINT," +
                "PreviousIndex BIGINT," +
                "NextIndex BIGINT," +
                "OffsetRealtiveToPreviousOperation INT," +
                "DataRunAttributeKey TEXT)";
        }

        /// <summary>
        /// Gets the query to insert DataRunAttribute
        /// </summary>
        /// <param name="dataRunAttribute"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForInsertDataRunAttributeTable(DataRunAttribute dataRunAttribute)
        {
            // Placeholder names must match AddInsertParameters for DataRunAttribute.
            return "INSERT INTO DataRunAttribute(" +
                "StartIndex," +
                "LogicalVCNOffsetInCluster," +
                "VCNOffset," +
                "LogicalClusterLength," +
                "ClusterLength," +
                "PreviousIndex," +
                "NextIndex," +
                "OffsetRealtiveToPreviousOperation," +
                "DataRunAttributeKey)" +
                "VALUES(" +
                "@StartIndex," +
                "@LogicalVCNOffsetInCluster," +
                "@VCNOffset," +
                "@LogicalClusterLength," +
                "@ClusterLength," +
                "@PreviousIndex," +
                "@NextIndex," +
                "@OffsetRealtiveToPreviousOperation," +
                "@DataRunAttributeKey" +
                ")";
        }

        /// <summary>
        /// Adds the values of a DataRunAttribute to the insert command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="dataRunAttribute"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInsertParameters(SQLiteCommand command, DataRunAttribute dataRunAttribute)
        {
            // The index assigned in GetQueryForInsertSysFileTable, not one from the reader.
            command.Parameters.AddWithValue("@StartIndex", dataRunAttribute.Index);
            command.Parameters.AddWithValue("@LogicalVCNOffsetInCluster", dataRunAttribute.LogicalVCNOffsetInCluster);
            command.Parameters.AddWithValue("@VCNOffset", dataRunAttribute.VCNOffset);
            command.Parameters.AddWithValue("@LogicalClusterLength", dataRunAttribute.LogicalClusterLength);
            command.Parameters.AddWithValue("@ClusterLength", dataRunAttribute.ClusterLength);
            command.Parameters.AddWithValue("@PreviousIndex", dataRunAttribute.PreviousIndex);
            command.Parameters.AddWithValue("@NextIndex", dataRunAttribute.NextIndex);
            // Stored as its integer value to fit the INT column.
            command.Parameters.AddWithValue("@OffsetRealtiveToPreviousOperation", (Int32)dataRunAttribute.OffsetRealtiveToPreviousOperation);
            // Taken from the field, not from the run, so this insert must follow the key
            // assignment in GetQueryForInsertSysFileTable.
            command.Parameters.AddWithValue("@DataRunAttributeKey", _dataRunAttributeKey);
        }

        /// <summary>
        /// Gets the query to create the indexes the selects use
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForCreateIndexes()
        {
            // One command with four statements, run once when the schema is created. Each index
            // backs a lookup in this class: files by node number and parent folder, folders by
            // node number in InsertIntoFolderItem, and runs by key in Delete and
            // getDataRunAttributesFromDataBase.
            return "CREATE INDEX SysFileFileNodeNumber ON SysFile(FileNodeNumber);" +
                "CREATE INDEX SysFileParentFolderNodeNumber ON SysFile(ParentFolderNodeNumber);" +
                "CREATE INDEX SysFolderFolderNodeNumber ON SysFolder(FolderNodeNumber);" +
                "CREATE INDEX DataRunAttributeKey ON DataRunAttribute(DataRunAttributeKey)";
        }

        /// <summary>
        /// Gets the query to select sysfile rows in the order the StorageReader reads them
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForSelectSysFileTable()
        {
            // DataRunAttributeStartIndex is not selected; callers reach the runs through
            // DataRunAttributeKey and getDataRunAttributesFromDataBase.
            return "SELECT ActualSize," +
                "Attributes," +
                "Created," +
                "IsDeleted," +
                "FileNodeNumber," +
                "ParentFolderNodeNumber," +
                "PartitionID," +
                "ReaderID," +
                "FolderPath," +
                "IsDataResident," +
                "LastAccess," +
                "Modified," +
                "Name," +
                "VMReaderStream," +
                "ShortName," +
                "SizeOnDisk," +
                "ReaderStream," +
                "DataRunAttributeKey" +
                " FROM SysFile";
        }

        /// <summary>
        /// Gets the query to select sysfolder rows in the order the StorageReader reads them
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForSelectSysFolderTable()
        {
            // Same columns as the SysFolder insert, in the same order, with no filter of its own;
            // callers append nothing to it.
            return "SELECT Attributes," +
                "Created," +
                "IsDeleted," +
                "FolderNodeNumber," +
                "ParentFolderNodeNumber," +
                "PartitionID," +
                "ReaderID," +
                "FolderPath," +
                "LastAccess," +
                "Modified," +
                "Name," +
                "ShortName," +
                "ContainItems" +
                " FROM SysFolder";
        }

        /// <summary>
        /// Adds the values of a file identifier to a command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="fileID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddFileIDParameters(SQLiteCommand command, FileID fileID)
        {
            // File node number first, then the parent folder's three values, matching the
            // four-column conditions of the file queries.
            command.Parameters.AddWithValue("@FileNodeNumber", fileID.FileNodeNumber);
            AddFolderIDParameters(command, fileID.ParentFolderID);
        }

        /// <summary>
        /// Adds the values of a folder identifier to a command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="folderID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddFolderIDParameters(SQLiteCommand command, FolderID folderID)
        {
            // The folder's own node number goes into @ParentFolderNodeNumber because in SysFile
            // that column holds the folder containing the file.
            command.Parameters.AddWithValue("@ParentFolderNodeNumber", folderID.FolderNodeNumber);
            command.Parameters.AddWithValue("@PartitionID", folderID.PartitionID.PartitionIdOrOffset);
            // Same empty-string rule as on insert, so a null reader ID compares equal to the
            // stored empty string.
            command.Parameters.AddWithValue("@ReaderID", Convert.ToString(folderID.PartitionID.ReaderId) ?? String.Empty);
        }

        /// <summary>
        /// Fills a data set with the rows of a select command
        /// </summary>
        /// <param name="command"></param>
        /// <returns>the rows in Tables[0]</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataSet GetDataSet(SQLiteCommand command)
        {
            // Fill puts the selected rows in Tables[0]; the adapter is disposed after the fill.
            DataSet dataSet = new DataSet();
            using (SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(command))
                dataAdapter.Fill(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Begins the pending transaction of Insert and Delete if none is open
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginTransaction()
        {
            // Opens one only when none is pending, so repeated Insert or Delete calls with a null
            // transaction all join it until commitTransaction. Example: three such inserts share
            // one transaction and one commit.
            if (_sqliteTransactionInstance == null)
                _sqliteTransactionInstance = _sqliteConnectionInstance.BeginTransaction();
        }

        #endregion private supporting functions
    }
}
