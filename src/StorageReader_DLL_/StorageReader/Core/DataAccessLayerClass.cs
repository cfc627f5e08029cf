using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using CDT.FileSystemItems;

namespace PrinoVex.Storage.DAL
{
    /// <summary>
    /// Implements the DAL using SqLite Database
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812")]
    public class DataAccessLayerClass
    {
        private static DataAccessLayerClass DALInstance;

        private SQLiteConnection _sqliteConnectionInstance;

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
            _sqliteConnectionInstance = null;
            DALInstance = null;
            _sqliteConnectionInstance = null;
        }

        /// <summary>
        /// Destroyes the DataAccessLayerClass
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~DataAccessLayerClass()
        {
            if (_sqliteConnectionInstance != null)
                _sqliteConnectionInstance.Close();
        }

        /// <summary>
        /// Instantiates the DataAccessLayerClass
        /// </summary>
        /// <returns>Instance of DataAccessLayerClass</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataAccessLayerClass Instance()
        {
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
            bool isDatabaseCreated = false;
            string dBFileName = GetDataBaseFileName();
            bool fileExist = File.Exists(dBFileName);
            _sqliteConnectionInstance = new System.Data.SQLite.SQLiteConnection(GetDatabaseConnectionString());
            if (!fileExist)
            {
                SQLiteConnection.CreateFile(dBFileName);
                CreateDatabaseSchema();
                isDatabaseCreated = true;
            }
            if (_sqliteConnectionInstance.State != System.Data.ConnectionState.Open)
                _sqliteConnectionInstance.Open();
            return isDatabaseCreated;
        }

        /// <summary>
        /// Inserts an instance in to database table
        /// </summary>
        /// <param name="instance">instance to be inserted</param>
        /// <returns>true if success, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Insert(object instance)
        {
            bool noOfRowsInserted = false;
            string query = null;
            SQLiteCommand command = null;
            if (instance is PartitionInfo)
            {
                query = GetQueryForInsertPartitionInfoTable(instance as PartitionInfo);
                command = new SQLiteCommand(query, _sqliteConnectionInstance);
                AddInsertParameters(command, instance as PartitionInfo);
            }
            else if (instance is SysFile)
            {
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
                query = GetQueryForInsertDataRunAttributeTable(instance as DataRunAttribute);
                command = new SQLiteCommand(query, _sqliteConnectionInstance);
                AddInsertParameters(command, instance as DataRunAttribute);
            }
            int rowsInserted = command.ExecuteNonQuery();

            return noOfRowsInserted;
        }

        #region private supporting functions

        /// <summary>
        /// Gets the database file name
        /// </summary>
        /// <returns>returns database file path</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDataBaseFileName()
        {
            return Directory.GetCurrentDirectory() + "\\SysData.sqlite";
        }

        /// <summary>
        /// provides database connection string
        /// </summary>
        /// <returns>returns the connection string</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDatabaseConnectionString()
        {
            return "Data Source=SysData.sqlite;Version=3;";
        }

        /// <summary>
        /// Creates database schema ie., columns , keys to acutal tables
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateDatabaseSchema()
        {
            bool schemaCreationSts = false;
            string query = GetQueryForCreatePartitionInfoTable();
            string query1 = GetQueryForCreateSysFileTable();
            string query2 = GetQueryForCreateSysFolderTable();
            string query3 = GetQueryForCreateDataRunAttributeTable();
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
            command.Parameters.AddWithValue("@FileSystemType", (Int32)partitionInfo.FileSystemType);
            command.Parameters.AddWithValue("@FreeSpace", partitionInfo.FreeSpace);
            command.Parameters.AddWithValue("@Offset", partitionInfo.Offset);
            command.Parameters.AddWithValue("@OffsetInSectors", partitionInfo.OffsetInSectors);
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
                "SizeOnDisk BIGINT)";
        }

        /// <summary>
        /// Gets the query to insert sysfile table
        /// </summary>
        /// <param name="currentFile"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForInsertSysFileTable(SysFile currentFile)
        {
            if (currentFile.VMReaderStream != null)
            {
                //Setting DataRunAttribute to Current SysFile for Table and File Integration
                if (currentFile.VMReaderStream is List<DataRunAttribute>)
                {
                    //Setup Each DataRunAttribute

                    List<DataRunAttribute> datarunAttribute = (currentFile.VMReaderStream as List<DataRunAttribute>);
                    Int64 previousIndex = -1;
                    Int64 nextIndex = -1;
                    for (int i = 0, cnt = datarunAttribute.Count; i < cnt; i++)
                    {
                        if ((i - 1) >= 0)
                            previousIndex = datarunAttribute[i - 1].Index;
                        else
                            previousIndex = -1;
                        if ((i + 1) < cnt)
                            nextIndex = datarunAttribute[i + 1].Index;
                        else
                            nextIndex = -1;
                        datarunAttribute[i].PreviousIndex = previousIndex;
                        datarunAttribute[i].NextIndex = nextIndex;
                        GetQueryForInsertDataRunAttributeTable(datarunAttribute[i]);
                    }
                    Int64 dataRunAttributeStartIndex = datarunAttribute[0].Index;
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
                    "SizeOnDisk)" +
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
                    "@SizeOnDisk" +
                    ")";
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Adds the values of a file to the insert command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="currentFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInsertParameters(SQLiteCommand command, SysFile currentFile)
        {
            List<DataRunAttribute> datarunAttribute = (currentFile.VMReaderStream as List<DataRunAttribute>);
            command.Parameters.AddWithValue("@ActualSize", currentFile.ActualSize);
            command.Parameters.AddWithValue("@Attributes", currentFile.Attributes);
            command.Parameters.AddWithValue("@Created", currentFile.Created);
            command.Parameters.AddWithValue("@IsDeleted", (currentFile.Deleted == true ? 1 : 0));
            command.Parameters.AddWithValue("@FileNodeNumber", currentFile.FileID.FileNodeNumber);
            command.Parameters.AddWithValue("@ParentFolderNodeNumber", currentFile.FileID.ParentFolderID.FolderNodeNumber);
            command.Parameters.AddWithValue("@PartitionID", currentFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset);
            command.Parameters.AddWithValue("@ReaderID", Convert.ToString(currentFile.FileID.ParentFolderID.PartitionID.ReaderId));
            command.Parameters.AddWithValue("@FolderPath", Convert.ToString(currentFile.FolderPath));
            command.Parameters.AddWithValue("@IsDataResident", (currentFile.IsDataResident == true ? 1 : 0));
            command.Parameters.AddWithValue("@LastAccess", currentFile.LastAccess);
            command.Parameters.AddWithValue("@Modified", currentFile.Modified);
            command.Parameters.AddWithValue("@Name", Convert.ToString(currentFile.Name));
            command.Parameters.AddWithValue("@DataRunAttributeStartIndex", (datarunAttribute != null && datarunAttribute.Count > 0) ? (object)datarunAttribute[0].Index : null);
            command.Parameters.AddWithValue("@ShortName", Convert.ToString(currentFile.ShortName));
            command.Parameters.AddWithValue("@SizeOnDisk", currentFile.SizeOnDisk);
        }

        /// <summary>
        /// Gets the query to create sysfolder table
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForCreateSysFolderTable()
        {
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
                "ShortName TEXT)";
        }

        /// <summary>
        /// Gets the query to insert sysfolder
        /// </summary>
        /// <param name="currentFolder"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForInsertSysFolderTable(SysFolder currentFolder)
        {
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
                "ShortName)" +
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
                "@ShortName" +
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
            command.Parameters.AddWithValue("@IsDeleted", (currentFolder.Deleted == true ? 1 : 0));
            command.Parameters.AddWithValue("@FolderNodeNumber", currentFolder.FolderID.FolderNodeNumber);
            command.Parameters.AddWithValue("@ParentFolderNodeNumber", Convert.ToString(currentFolder.ParentFolderID));
            command.Parameters.AddWithValue("@PartitionID", currentFolder.FolderID.PartitionID.PartitionIdOrOffset);
            command.Parameters.AddWithValue("@ReaderID", Convert.ToString(currentFolder.FolderID.PartitionID.ReaderId));
            command.Parameters.AddWithValue("@FolderPath", Convert.ToString(currentFolder.FolderPath));
            command.Parameters.AddWithValue("@LastAccess", currentFolder.LastAccess);
            command.Parameters.AddWithValue("@Modified", currentFolder.Modified);
            command.Parameters.AddWithValue("@Name", Convert.ToString(currentFolder.Name));
            command.Parameters.AddWithValue("@ShortName", Convert.ToString(currentFolder.ShortName));
        }

        /// <summary>
        /// Gets the query to create DataRunAttribute Table
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForCreateDataRunAttributeTable()
        {
            return "CREATE TABLE DataRunAttribute(StartIndex BIGINT," +
                "LogicalVCNOffsetInCluster BIGINT," +
                "VCNOffset BIGINT," +
                "LogicalClusterLength BIGINT," +
                "ClusterLength BIGINT," +
                "PreviousIndex BIGINT," +
                "NextIndex BIGINT," +
                "OffsetRealtiveToPreviousOperation INT)";
        }

        /// <summary>
        /// Gets the query to insert DataRunAttribute
        /// </summary>
        /// <param name="dataRunAttribute"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetQueryForInsertDataRunAttributeTable(DataRunAttribute dataRunAttribute)
        {
            return "INSERT INTO DataRunAttribute(" +
                "StartIndex," +
                "LogicalVCNOffsetInCluster," +
                "VCNOffset," +
                "LogicalClusterLength," +
                "ClusterLength," +
                "PreviousIndex," +
                "NextIndex," +
                "OffsetRealtiveToPreviousOperation)" +
                "VALUES(" +
                "@StartIndex," +
                "@LogicalVCNOffsetInCluster," +
                "@VCNOffset," +
                "@LogicalClusterLength," +
                "@ClusterLength," +
                "@PreviousIndex," +
                "@NextIndex," +
                "@OffsetRealtiveToPreviousOperation" +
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
            command.Parameters.AddWithValue("@StartIndex", dataRunAttribute.Index);
            command.Parameters.AddWithValue("@LogicalVCNOffsetInCluster", dataRunAttribute.LogicalVCNOffsetInCluster);
            command.Parameters.AddWithValue("@VCNOffset", dataRunAttribute.VCNOffset);
            command.Parameters.AddWithValue("@LogicalClusterLength", dataRunAttribute.LogicalClusterLength);
            command.Parameters.AddWithValue("@ClusterLength", dataRunAttribute.ClusterLength);
            command.Parameters.AddWithValue("@PreviousIndex", dataRunAttribute.PreviousIndex);
            command.Parameters.AddWithValue("@NextIndex", dataRunAttribute.NextIndex);
            command.Parameters.AddWithValue("@OffsetRealtiveToPreviousOperation", (Int32)dataRunAttribute.OffsetRealtiveToPreviousOperation);
        }

        #endregion private supporting functions
    }
}
