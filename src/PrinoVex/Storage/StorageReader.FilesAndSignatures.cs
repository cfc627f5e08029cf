using System;
using System.Collections.Generic;
using System.Data;
using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;
using CDT.FileSystemReader;
using CDT.Storage;
using PrinoVex.IO;
using System.Runtime.CompilerServices;

namespace PrinoVex.Storage
{
  /// <summary>
  /// Storage Reader is responsible for retrieving information about Devices (Physical disks/Images, NetWork, file system devices/One  Click versions of file systems like
  /// FAT32, NTFS) attached to the the device, partitions, unallocated spaces and folders.
  /// </summary>
  public partial class StorageReader : IStorageReader, IDisposable
  {
    #region Public Methods

#pragma warning disable 1591

    #region HFSPlus

    /// <summary>
    /// This methods retrieves a buffer from HFSPlus, if the buffer is data non-resident
    /// </summary>
    /// <param name="currentFileSystemReader">Data is read from this reader</param>
    /// <param name="p_objFileID">File Identifier of the file, for which buffer is required</param>
    /// <param name="p_btBuffer">Buffer Read</param>
    /// <param name="p_intSize">Specifies the number of bytes to be read</param>
    /// <returns>Length of buffer read</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ReadFromHFSPlus(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer,
                                                         int p_intSize, string FilePath)
    {
      bool bFlag = true;
      // -1 means nothing was read and p_btBuffer stays null. This covers both a failed read and
      // any exception caught below.
      int bufferLength = -1;
      p_btBuffer = null;
      try
      {
        // The reader must be an HFSPlusReader. Otherwise fileReader is null, the read below
        // throws, and the catch logs it and returns -1.
        HFSPlusReader fileReader = currentFileSystemReader as HFSPlusReader;
        SysFileIOMonitor fileMonitor = SysFileIOMonitor.Instance();
        // The monitor comes from Instance() and is shared. The current file and this reader are
        // set on it before the comparison below and before the read that uses them.
        fileMonitor.CurrentSysFile = GetFile(p_objFileID, FilePath);
        fileMonitor.StorageReaderInstance = this;

        if (m_objActiveTransferFile != null)
        {
          // A read for a different file node restarts the cluster count at zero. Repeated calls
          // for the same node keep the count, so each call continues from the clusters already
          // read. When no active transfer file is set yet, the count is left as it is.
          if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != fileMonitor.CurrentSysFile.FileID.FileNodeNumber)
          {
            m_objActiveTransferFile = fileMonitor.CurrentSysFile;
            NumberOfClustersRead = 0;
          }
        }

        // NumberOfClustersRead is passed by reference and advanced by the monitor, so it carries
        // the read position from one call to the next.
        bFlag = fileMonitor.GetDataBufferFromNonResidentData(fileReader.CurrentSysStorageReaderInstance, fileMonitor.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);

        if (bFlag)
          bufferLength = p_btBuffer.Length;

      }
      catch (Exception dException)
      {
        Logger.Error(dException.StackTrace);
        Logger.Error(dException);
      }
      return bufferLength;
    }

    #endregion

    #region FAT32

    /// <summary>
    /// This methods retrieves a buffer from FAT, if the buffer is data non-resident
    /// </summary>
    /// <param name="currentFileSystemReader">Data is read from this reader</param>
    /// <param name="p_objFileID">File Identifier of the file, for which buffer is required</param>
    /// <param name="p_btBuffer">Buffer Read</param>
    /// <param name="p_intSize">Specifies the number of bytes to be read</param>
    /// <returns>Length of buffer read</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ReadFromFAT32(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer,
                                                         int p_intSize)
    {
      bool bFlag = true;
      int bufferLength = -1;
      p_btBuffer = null;
      // The reader must be a FAT32Reader. This overload has no catch, so any exception reaches the
      // caller.
      FAT32Reader fileReader = currentFileSystemReader as FAT32Reader;
      SysFileIOMonitor fileMonitor = SysFileIOMonitor.Instance();
      fileMonitor.CurrentSysFile = GetFile(p_objFileID);
      fileMonitor.StorageReaderInstance = this;
      // Resident data is not read here. The method then returns -1 with a null buffer.
      if (!fileMonitor.CurrentSysFile.IsDataResident)
      {
        if (m_objActiveTransferFile != null)
        {
          // Same rule as the HFS+ reader: only a switch to another file node resets the cluster
          // count.
          if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != fileMonitor.CurrentSysFile.FileID.FileNodeNumber)
          {
            m_objActiveTransferFile = fileMonitor.CurrentSysFile;
            NumberOfClustersRead = 0;
          }
        }

        bFlag = fileMonitor.GetDataBufferFromNonResidentData(fileReader.CurrentSysStorageReaderInstance, fileMonitor.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);


        if (bFlag)
          bufferLength = p_btBuffer.Length;
      }
      return bufferLength;
    }

    /// <summary>
    /// This methods retrieves a buffer from FAT, if the buffer is data non-resident
    /// </summary>
    /// <param name="currentFileSystemReader">Data is read from this reader</param>
    /// <param name="p_objFileID">File Identifier of the file, for which buffer is required</param>
    /// <param name="p_btBuffer">Buffer Read</param>
    /// <param name="p_intSize">Specifies the number of bytes to be read</param>
    /// <returns>Length of buffer read</returns>
    /// 
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ReadFromFAT32(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer,
                                                         int p_intSize, string FilePath)
    {
      bool bFlag = true;
      int bufferLength = -1;
      p_btBuffer = null;
      // The reader must be a FAT32Reader. Exceptions reach the caller, since there is no catch
      // here.
      FAT32Reader fileReader = currentFileSystemReader as FAT32Reader;
      SysFileIOMonitor fileMonitor = SysFileIOMonitor.Instance();
      fileMonitor.CurrentSysFile = GetFile(p_objFileID, FilePath);
      fileMonitor.StorageReaderInstance = this;
      // Resident data returns -1 with a null buffer. FilePath only changes how the file is looked
      // up.
      if (!fileMonitor.CurrentSysFile.IsDataResident)
      {
        if (m_objActiveTransferFile != null)
        {
          if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != fileMonitor.CurrentSysFile.FileID.FileNodeNumber)
          {
            m_objActiveTransferFile = fileMonitor.CurrentSysFile;
            NumberOfClustersRead = 0;
          }
        }

        bFlag = fileMonitor.GetDataBufferFromNonResidentData(fileReader.CurrentSysStorageReaderInstance, fileMonitor.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);


        if (bFlag)
          bufferLength = p_btBuffer.Length;
      }
      return bufferLength;
    }

    #endregion

    #region exFAT

    /// <summary>
    /// This methods retrieves a buffer from exFAT, if the buffer is data non-resident
    /// </summary>
    /// <param name="currentFileSystemReader">Data is read from this reader</param>
    /// <param name="p_objFileID">File Identifier of the file, for which buffer is required</param>
    /// <param name="p_btBuffer">Buffer Read</param>
    /// <param name="p_intSize">Specifies the number of bytes to be read</param>
    /// <returns>Length of buffer read</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ReadFromexFAT(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer,
                                                         int p_intSize)
    {
      bool bFlag = true;
      int bufferLength = -1;
      p_btBuffer = null;
      // The reader must be an exFATReader. Exceptions are not caught here.
      exFATReader fileReader = currentFileSystemReader as exFATReader;
      SysFileIOMonitor fileMonitor = SysFileIOMonitor.Instance();
      fileMonitor.CurrentSysFile = GetFile(p_objFileID);
      fileMonitor.StorageReaderInstance = this;
      // Resident data returns -1 with a null buffer.
      if (!fileMonitor.CurrentSysFile.IsDataResident)
      {
        if (m_objActiveTransferFile != null)
        {
          // Switching to another file node restarts the cluster count at zero. The same node keeps
          // it.
          if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != fileMonitor.CurrentSysFile.FileID.FileNodeNumber)
          {
            m_objActiveTransferFile = fileMonitor.CurrentSysFile;
            NumberOfClustersRead = 0;
          }
        }

        bFlag = fileMonitor.GetDataBufferFromNonResidentData(fileReader.CurrentSysStorageReaderInstance, fileMonitor.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
        if (bFlag)
          bufferLength = p_btBuffer.Length;
      }
      return bufferLength;
    }

    /// <summary>
    /// This methods retrieves a buffer from exFAT, if the buffer is data non-resident
    /// </summary>
    /// <param name="currentFileSystemReader">Data is read from this reader</param>
    /// <param name="p_objFileID">File Identifier of the file, for which buffer is required</param>
    /// <param name="p_btBuffer">Buffer Read</param>
    /// <param name="p_intSize">Specifies the number of bytes to be read</param>
    /// <returns>Length of buffer read</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ReadFromexFAT(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer,
                                                         int p_intSize, string FilePath)
    {
      bool bFlag = true;
      int bufferLength = -1;
      p_btBuffer = null;
      // The reader must be an exFATReader. FilePath is used only for the file lookup.
      exFATReader fileReader = currentFileSystemReader as exFATReader;
      SysFileIOMonitor fileMonitor = SysFileIOMonitor.Instance();
      fileMonitor.CurrentSysFile = GetFile(p_objFileID, FilePath);
      fileMonitor.StorageReaderInstance = this;
      if (!fileMonitor.CurrentSysFile.IsDataResident)
      {
        if (m_objActiveTransferFile != null)
        {
          if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != fileMonitor.CurrentSysFile.FileID.FileNodeNumber)
          {
            m_objActiveTransferFile = fileMonitor.CurrentSysFile;
            NumberOfClustersRead = 0;
          }
        }

        bFlag = fileMonitor.GetDataBufferFromNonResidentData(fileReader.CurrentSysStorageReaderInstance, fileMonitor.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);
        if (bFlag)
          bufferLength = p_btBuffer.Length;
      }
      return bufferLength;
    }

    #endregion

    #region FAT16

    /// <summary>
    /// This methods retrieves a buffer from FAT, if the buffer is data non-resident
    /// </summary>
    /// <param name="currentFileSystemReader">Data is read from this reader</param>
    /// <param name="p_objFileID">File Identifier of the file, for which buffer is required</param>
    /// <param name="p_btBuffer">Buffer Read</param>
    /// <param name="p_intSize">Specifies the number of bytes to be read</param>
    /// <returns>Length of buffer read</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ReadFromFAT16(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer, int p_intSize)
    {
      bool bFlag = true;
      int bufferLength = -1;
      p_btBuffer = null;
      // The reader must be a FAT16Reader. Exceptions are not caught here.
      FAT16Reader fileReader = currentFileSystemReader as FAT16Reader;
      SysFileIOMonitor fileMonitor = SysFileIOMonitor.Instance();
      fileMonitor.CurrentSysFile = GetFile(p_objFileID);
      fileMonitor.StorageReaderInstance = this;
      // Resident data returns -1 with a null buffer.
      if (!fileMonitor.CurrentSysFile.IsDataResident)
      {
        if (m_objActiveTransferFile != null)
        {
          // Switching to another file node restarts the cluster count at zero. The same node keeps
          // it.
          if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != fileMonitor.CurrentSysFile.FileID.FileNodeNumber)
          {
            m_objActiveTransferFile = fileMonitor.CurrentSysFile;
            NumberOfClustersRead = 0;
          }
        }

        bFlag = fileMonitor.GetDataBufferFromNonResidentData(fileReader.CurrentSysStorageReaderInstance, fileMonitor.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);

        if (bFlag)
          bufferLength = p_btBuffer.Length;
      }
      return bufferLength;
    }

    /// <summary>
    /// This methods retrieves a buffer from FAT, if the buffer is data non-resident
    /// </summary>
    /// <param name="currentFileSystemReader">Data is read from this reader</param>
    /// <param name="p_objFileID">File Identifier of the file, for which buffer is required</param>
    /// <param name="p_btBuffer">Buffer Read</param>
    /// <param name="p_intSize">Specifies the number of bytes to be read</param>
    /// <returns>Length of buffer read</returns>
    /// 
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ReadFromFAT16(IFileSystemReader currentFileSystemReader, FileID p_objFileID, out byte[] p_btBuffer,
                                                         int p_intSize, string FilePath)
    {
      bool bFlag = true;
      int bufferLength = -1;
      p_btBuffer = null;
      // The reader must be a FAT16Reader. FilePath is used only for the file lookup.
      FAT16Reader fileReader = currentFileSystemReader as FAT16Reader;
      SysFileIOMonitor fileMonitor = SysFileIOMonitor.Instance();
      fileMonitor.CurrentSysFile = GetFile(p_objFileID, FilePath);
      fileMonitor.StorageReaderInstance = this;
      if (!fileMonitor.CurrentSysFile.IsDataResident)
      {
        if (m_objActiveTransferFile != null)
        {
          if (m_objActiveTransferFile.FileID == null || m_objActiveTransferFile.FileID.FileNodeNumber != fileMonitor.CurrentSysFile.FileID.FileNodeNumber)
          {
            m_objActiveTransferFile = fileMonitor.CurrentSysFile;
            NumberOfClustersRead = 0;
          }
        }

        bFlag = fileMonitor.GetDataBufferFromNonResidentData(fileReader.CurrentSysStorageReaderInstance, fileMonitor.CurrentSysFile, out p_btBuffer, ref NumberOfClustersRead);

        if (bFlag)
          bufferLength = p_btBuffer.Length;
      }
      return bufferLength;
    }

    #endregion

    #region Get Item(s)

    /// <summary>
    /// Retrieves informaion about the files on the basis of FileIDs
    /// </summary>
    /// <param name="p_objFileIDs">list of FileIDs for which information is requited</param>
    /// <returns>null if found nothing else files that are found</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SysFile[] GetFiles(FileID[] p_objFileIDs)
    {
      // Clearing the stop flag first keeps an earlier stop request from ending this call. Setting
      // it while the loop runs returns the files gathered so far.
      _isStopGetFolderObjects = false;
      List<SysFile> sysFiles = null;
      if (p_objFileIDs != null &&
          p_objFileIDs.Length != 0)
      {
        sysFiles = new List<SysFile>();
        foreach (FileID fID in p_objFileIDs)
        {
          if (_isStopGetFolderObjects)
          {
            break;
          }
          // IDs with no matching row are skipped. The result can be shorter than the input and
          // does not line up with it by index.
          SysFile sysFile = GetFile(fID);
          if (sysFile != null)
            sysFiles.Add(sysFile);
        }
        if (sysFiles != null && sysFiles.Count > 0)
          return sysFiles.ToArray();
      }
      // Returns null, never an empty array, for null or empty input and when no file is found.
      return null;
    }

    /// <summary>
    /// Retrieves informaion about the files on the basis of FileIDs
    /// </summary>
    /// <param name="p_listFileIDsPath">list of FileIDs with their paths for which information is requited</param>
    /// <returns>null if found nothing else files that are found</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SysFile[] GetFiles(List<KeyValuePair<FileID, string>> p_listFileIDsPath)
    {
      // Clearing the stop flag first keeps an earlier stop request from ending this call.
      _isStopGetFolderObjects = false;
      List<SysFile> lstFiles = null;
      if (p_listFileIDsPath != null && p_listFileIDsPath.Count > 0)
      {
        lstFiles = new List<SysFile>();
        foreach (KeyValuePair<FileID, string> keyValueItem in p_listFileIDsPath)
        {
          if (_isStopGetFolderObjects)
          {
            break;
          }
          // The path in each pair is handed to the database lookup together with the ID. Pairs
          // with no matching row are skipped.
          SysFile sysFile = GetFile(keyValueItem.Key, keyValueItem.Value);
          if (sysFile != null)
            lstFiles.Add(sysFile);
        }
        if (lstFiles != null && lstFiles.Count > 0)
          return lstFiles.ToArray();
      }
      // Returns null, never an empty array, for null or empty input and when no file is found.
      return null;
    }

    /// <summary>
    /// Retrieves informaion about the files on the basis of FolderID
    /// </summary>
    /// <param name="p_objFolderID">FolderID of the folder for which information is required</param>
    /// <returns>always true</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetFolderFiles(FolderID p_objFolderID)
    {
      // Always returns true. Files are reported one at a time through
      // FileSystemReader_eFileFoundEvent, and errors are only logged. Files raised before an error
      // stay raised.
      bool bFlag = true;
      _isStopGetFolderObjects = false;
      IFileSystemReader fileSystemReader = null;
      try
      {
        if (_newfileSystemReaders != null && _newfileSystemReaders.Count > 0)
        {
          fileSystemReader =
             _newfileSystemReaders[p_objFolderID.PartitionID.ReaderId];
          if (!ConfigurationSettings.IsDataBaseMode)
          {
            // In file system mode the folder is read only when the reader's ID matches the
            // folder's ReaderID, compared ignoring case.
            if (fileSystemReader != null && String.Compare(fileSystemReader.ReaderID, p_objFolderID.ReaderID, true) == 0)
            {
              fileSystemReader.GetFolderObjects(p_objFolderID);
            }
          }
          else
          {
            DataSet dSet = _DALInstance.getFolderFilesFromDataBase(p_objFolderID);
            foreach (DataRow dr in dSet.Tables[0].Rows)
            {
              if (_isStopGetFolderObjects)
              {
                break;
              }
              DataSet dSetWRASelf = null;
              SysFile sysFileObj = new SysFile();
              // Columns are read by position, 0 to 17, so the query must keep this column order. A
              // DBNull or a value whose type differs from the cast throws and ends the whole loop.
              sysFileObj.ActualSize = (long)dr[0];
              sysFileObj.Attributes = (int)dr[1];
              sysFileObj.Created = (DateTime)dr[2];
              sysFileObj.Deleted = (bool)dr[3];
              sysFileObj.FileID = new FileID();
              sysFileObj.FileID.FileNodeNumber = (long)dr[4];
              sysFileObj.FileID.ParentFolderID = new FolderID();
              sysFileObj.FileID.ParentFolderID.FolderNodeNumber = (long)dr[5];
              sysFileObj.FileID.ParentFolderID.PartitionID = new PartitionId();
              sysFileObj.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (long)dr[6];
              sysFileObj.FileID.ParentFolderID.PartitionID.ReaderId = (string)dr[7];
              sysFileObj.FolderPath = (string)dr[8];
              sysFileObj.IsDataResident = (bool)dr[9];
              sysFileObj.LastAccess = (DateTime)dr[10];
              sysFileObj.Modified = (DateTime)dr[11];
              sysFileObj.Name = (string)dr[12];
              sysFileObj.VMReaderStream = dr[13];
              // Non-resident files replace the column 13 value with the data runs stored under the
              // key in column 17.
              if (!sysFileObj.IsDataResident)
              {
                dSetWRASelf = _DALInstance.getDataRunAttributesFromDataBase((string)dr[17]);
                List<DataRunAttribute> dataRunAttributes = getAllDataRunsAttributes(dSetWRASelf);
                sysFileObj.VMReaderStream = dataRunAttributes;
              }
              sysFileObj.ShortName = (string)dr[14];
              sysFileObj.SizeOnDisk = (long)dr[15];
              sysFileObj.ReaderStream = dr[16];
              FileSystemReader_eFileFoundEvent(sysFileObj);
            }
          }
        }
      }
      catch (Exception exc)
      {
        Logger.Error(exc.StackTrace);
        Logger.Error(exc.Message);
      }
      // The percentage is reset on both the normal and the failed path.
      CurrentPercentage = 0;
      return bFlag;
    }

    /// <summary>
    /// Works like the overload above, except FolderPath is passed to the database query. In file
    /// system mode it is not used.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetFolderFiles(FolderID p_objFolderID, string FolderPath)
    {
      bool bFlag = true;
      _isStopGetFolderObjects = false;
      IFileSystemReader fileSystemReader = null;
      try
      {
        if (_newfileSystemReaders != null && _newfileSystemReaders.Count > 0)
        {
          fileSystemReader =
             _newfileSystemReaders[p_objFolderID.PartitionID.ReaderId];
          if (!ConfigurationSettings.IsDataBaseMode)
          {
            if (fileSystemReader != null && String.Compare(fileSystemReader.ReaderID, p_objFolderID.ReaderID, true) == 0)
            {
              fileSystemReader.GetFolderObjects(p_objFolderID);
            }
          }
          else
          {
            DataSet dSet = _DALInstance.getFolderFilesFromDataBase(p_objFolderID, FolderPath);
            foreach (DataRow dr in dSet.Tables[0].Rows)
            {
              if (_isStopGetFolderObjects)
              {
                break;
              }
              DataSet dSetWRASelf = null;
              SysFile sysFileObj = new SysFile();
              // Column order must match the overload above: positions 0 to 17, with column 17 as
              // the data run key.
              sysFileObj.ActualSize = (long)dr[0];
              sysFileObj.Attributes = (int)dr[1];
              sysFileObj.Created = (DateTime)dr[2];
              sysFileObj.Deleted = (bool)dr[3];
              sysFileObj.FileID = new FileID();
              sysFileObj.FileID.FileNodeNumber = (long)dr[4];
              sysFileObj.FileID.ParentFolderID = new FolderID();
              sysFileObj.FileID.ParentFolderID.FolderNodeNumber = (long)dr[5];
              sysFileObj.FileID.ParentFolderID.PartitionID = new PartitionId();
              sysFileObj.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (long)dr[6];
              sysFileObj.FileID.ParentFolderID.PartitionID.ReaderId = (string)dr[7];
              sysFileObj.FolderPath = (string)dr[8];
              sysFileObj.IsDataResident = (bool)dr[9];
              sysFileObj.LastAccess = (DateTime)dr[10];
              sysFileObj.Modified = (DateTime)dr[11];
              sysFileObj.Name = (string)dr[12];
              sysFileObj.VMReaderStream = dr[13];
              if (!sysFileObj.IsDataResident)
              {
                dSetWRASelf = _DALInstance.getDataRunAttributesFromDataBase((string)dr[17]);
                List<DataRunAttribute> dataRunAttributes = getAllDataRunsAttributes(dSetWRASelf);
                sysFileObj.VMReaderStream = dataRunAttributes;
              }
              sysFileObj.ShortName = (string)dr[14];
              sysFileObj.SizeOnDisk = (long)dr[15];
              sysFileObj.ReaderStream = dr[16];
              FileSystemReader_eFileFoundEvent(sysFileObj);
            }
          }
        }
      }
      catch (Exception exc)
      {
        Logger.Error(exc.StackTrace);
        Logger.Error(exc.Message);
      }
      // The percentage is reset on both the normal and the failed path.
      CurrentPercentage = 0;
      return bFlag;
    }

    /// <summary>
    /// Retrieves informaion about the files on the basis of FileID
    /// </summary>
    /// <param name="p_objFileID">FileID of the file for which information is required</param>
    /// <returns>SysFile</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SysFile GetFile(FileID p_objFileID)
    {
      // Returns null when the ID is null, no row matches, or a stop was requested before the first
      // row.
      SysFile sysFile = null;
      DataSet dSetWRA = null;
      try
      {
        if (p_objFileID != null)
        {
          DataSet dSet = _DALInstance.getFileFromDataBase(p_objFileID);
          foreach (DataRow dr in dSet.Tables[0].Rows)
          {
            if (_isStopGetFolderObjects)
            {
              break;
            }
            // Every row writes over the same object, so when several rows match, the last one
            // wins.
            if (sysFile == null)
              sysFile = new SysFile();
            sysFile.ActualSize = (long)dr[0];
            sysFile.Attributes = (int)dr[1];
            sysFile.Created = (DateTime)dr[2];
            sysFile.Deleted = (bool)dr[3];
            sysFile.FileID = new FileID();
            sysFile.FileID.FileNodeNumber = (long)dr[4];
            sysFile.FileID.ParentFolderID = new FolderID();
            sysFile.FileID.ParentFolderID.FolderNodeNumber = (long)dr[5];
            sysFile.FileID.ParentFolderID.PartitionID = new PartitionId();
            sysFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (long)dr[6];
            sysFile.FileID.ParentFolderID.PartitionID.ReaderId = (string)dr[7];
            sysFile.FolderPath = (string)dr[8];
            sysFile.IsDataResident = (bool)dr[9];
            sysFile.LastAccess = (DateTime)dr[10];
            sysFile.Modified = (DateTime)dr[11];
            sysFile.Name = (string)dr[12];
            sysFile.VMReaderStream = dr[13];
            // For non-resident data the column 13 value is replaced by the data runs found under
            // the key in column 17.
            if (!sysFile.IsDataResident)
            {
              dSetWRA = _DALInstance.getDataRunAttributesFromDataBase((string)dr[17]);
              List<DataRunAttribute> dataRunAttributes = getAllDataRunsAttributes(dSetWRA);
              sysFile.VMReaderStream = dataRunAttributes;
            }
            sysFile.ShortName = (string)dr[14];
            sysFile.SizeOnDisk = (long)dr[15];
            sysFile.ReaderStream = dr[16];
          }
        }
      }
      catch (Exception exc)
      {
        Logger.Error(exc.StackTrace);
        Logger.Error(exc.Message);
      }
      // After an exception this holds the object as far as it was filled, or null. The error is
      // only logged.
      return sysFile;
    }

    /// <summary>
    /// Works like GetFile above, with FolderPath passed to the database lookup.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SysFile GetFile(FileID p_objFileID, string FolderPath)
    {
      SysFile sysFile = null;
      DataSet dSetWRA = null;
      try
      {
        if (p_objFileID != null)
        {
          DataSet dSet = _DALInstance.getFileFromDataBase(p_objFileID, FolderPath);
          foreach (DataRow dr in dSet.Tables[0].Rows)
          {
            if (_isStopGetFolderObjects)
            {
              break;
            }
            // Every row writes over the same object, so the last matching row wins.
            if (sysFile == null)
              sysFile = new SysFile();
            sysFile.ActualSize = (long)dr[0];
            sysFile.Attributes = (int)dr[1];
            sysFile.Created = (DateTime)dr[2];
            sysFile.Deleted = (bool)dr[3];
            sysFile.FileID = new FileID();
            sysFile.FileID.FileNodeNumber = (long)dr[4];
            sysFile.FileID.ParentFolderID = new FolderID();
            sysFile.FileID.ParentFolderID.FolderNodeNumber = (long)dr[5];
            sysFile.FileID.ParentFolderID.PartitionID = new PartitionId();
            sysFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset = (long)dr[6];
            sysFile.FileID.ParentFolderID.PartitionID.ReaderId = (string)dr[7];
            sysFile.FolderPath = (string)dr[8];
            sysFile.IsDataResident = (bool)dr[9];
            sysFile.LastAccess = (DateTime)dr[10];
            sysFile.Modified = (DateTime)dr[11];
            sysFile.Name = (string)dr[12];
            sysFile.VMReaderStream = dr[13];
            if (!sysFile.IsDataResident)
            {
              dSetWRA = _DALInstance.getDataRunAttributesFromDataBase((string)dr[17]);
              List<DataRunAttribute> dataRunAttributes = getAllDataRunsAttributes(dSetWRA);
              sysFile.VMReaderStream = dataRunAttributes;
            }
            sysFile.ShortName = (string)dr[14];
            sysFile.SizeOnDisk = (long)dr[15];
            sysFile.ReaderStream = dr[16];
          }
        }
      }
      catch (Exception exc)
      {
        Logger.Error(exc.StackTrace);
        Logger.Error(exc.Message);
      }
      // After an exception this holds the partly filled object or null. The error is only logged.
      return sysFile;
    }



    /// <summary>
    /// Gets all the DataRunAttribute for the SysFile
    /// </summary>
    /// <param name="dt_AllDataRunAttributes">Data set holding the data run attribute rows</param>
    /// <returns>All DataRunAttribute in a List</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<DataRunAttribute> getAllDataRunsAttributes(DataSet dt_AllDataRunAttributes)
    {
      // Never returns null. On a stop request or an exception, the runs read so far come back in
      // row order, and an empty list comes back when none were read.
      List<DataRunAttribute> listWRA = new List<DataRunAttribute>();

      try
      {
        foreach (DataRow dr in dt_AllDataRunAttributes.Tables[0].Rows)
        {
          if (_isStopGetFolderObjects)
          {
            break;
          }
          DataRunAttribute dataRunAttribute = new DataRunAttribute();
          dataRunAttribute.Index = (long)dr[0];
          dataRunAttribute.LogicalVCNOffsetInCluster = (long)dr[1];
          dataRunAttribute.VCNOffset = (long)dr[2];
          dataRunAttribute.LogicalClusterLength = (long)dr[3];
          dataRunAttribute.ClusterLength = (long)dr[4];
          dataRunAttribute.PreviousIndex = (long)dr[5];
          dataRunAttribute.NextIndex = (long)dr[6];
          // The stored value must be boxed as the enum's underlying type for this unboxing cast to
          // succeed.
          dataRunAttribute.OffsetRealtiveToPreviousOperation = (DataRunAttribute.Operation)dr[7];
          listWRA.Add(dataRunAttribute);
        }
      }
      catch (Exception exc)
      {
        Logger.Error(exc.StackTrace);
        Logger.Error(exc.Message);
      }
      return listWRA;
    }


    #endregion

    /// <summary>
    /// Retrieves a FileSystemReader based on readerId
    /// </summary>
    /// <param name="readerId">id of the current file system reader</param>
    /// <returns>FileSystemReader(if found) else null</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IFileSystemReader GetFileSystemReaderFrom(string readerId)
    {
      // Returns null when the ID is null or empty, no readers are loaded, or the ID is not a key.
      IFileSystemReader fileSystemReader = null;
      if (!String.IsNullOrEmpty(readerId) && _newfileSystemReaders != null &&
        _newfileSystemReaders.Count > 0 && _newfileSystemReaders.ContainsKey(readerId))
        fileSystemReader = _newfileSystemReaders[readerId];
      return fileSystemReader;
    }

    /// <summary>
    /// Determines the File System Signature by reading the boot sector
    /// </summary>
    /// <param name="dataBuffer">Bytes to identify the sector</param>
    /// <returns>FileSystemType based on identifed signatures</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private FileSystemType? GetFileSystemType(byte[] dataBuffer)
    {
      // The checks run in this order and the first match wins, so moving a test changes which type
      // is reported when a buffer carries more than one signature. Null means no known signature
      // was found. The FAT32 test reads index 86 before the later tests run, so any buffer that is
      // not NTFS must hold at least 87 bytes or the call throws.
      FileSystemType? fileSystemType = null;
      if (IsNTFSSignatureFound(dataBuffer))
        fileSystemType = FileSystemType.NTFS;
      else if (IsFAT32SignatureFound(dataBuffer))
        fileSystemType = FileSystemType.FAT32;
      else if (IsFAT16SignatureFound(dataBuffer))
        fileSystemType = FileSystemType.FAT16;
      else if (IsexFATSignatureFound(dataBuffer))
        fileSystemType = FileSystemType.exFAT;
      else if (IsHFSPlusSignatureFound(dataBuffer))
        fileSystemType = FileSystemType.HFSPlus;
      else if (IsReFSSignatureFound(dataBuffer))
        fileSystemType = FileSystemType.ReFS;
      else if (IsAPFSSignatureFound(dataBuffer))
        fileSystemType = FileSystemType.APFS;

      return fileSystemType;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsNTFSSignatureFound(byte[] dataBuffer)
    {
      bool bFlag = false;
      if (dataBuffer[3] == 'N' && dataBuffer[4] == 'T' && dataBuffer[5] == 'F' && dataBuffer[6] == 'S')
        bFlag = true;
      return bFlag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsexFATSignatureFound(byte[] dataBuffer)
    {
      bool bFlag = false;
      if (dataBuffer[3] == 'E' && dataBuffer[4] == 'X' && dataBuffer[5] == 'F' && dataBuffer[6] == 'A' && dataBuffer[7] == 'T')
        bFlag = true;
      return bFlag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsHFSPlusSignatureFound(byte[] dataBuffer)
    {
      bool bFlag = false;
      // Length is checked first, so buffers of 1025 bytes or fewer never match and never throw
      // here.
      if (dataBuffer.Length > 1025 && dataBuffer[1024] == 72 && dataBuffer[1025] == 43)
      {
        bFlag = true;
      }
      return bFlag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsAPFSSignatureFound(byte[] dataBuffer)
    {
      bool bFlag = false;
      // Needs at least 36 bytes in the buffer.
      if (dataBuffer[32] == 'N' && dataBuffer[33] == 'X' && dataBuffer[34] == 'S' && dataBuffer[35] == 'B')
        bFlag = true;

      return bFlag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsReFSSignatureFound(byte[] dataBuffer)
    {
      bool bFlag = false;
      // Both the name at offset 3 and the second marker at offset 16 must match; either one alone
      // is not enough.
      if ((dataBuffer[3] == 'R' && dataBuffer[4] == 'e' && dataBuffer[5] == 'F' && dataBuffer[6] == 'S') && (dataBuffer[16] == 'F' && dataBuffer[17] == 'S' && dataBuffer[18] == 'R' && dataBuffer[19] == 'S'))
      {
        bFlag = true;
        Logger.Error("ReFS Signature found");
      }
      return bFlag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsFAT32SignatureFound(byte[] dataBuffer)
    {
      bool bFlag = false;

      // Needs at least 87 bytes in the buffer.
      if (dataBuffer[82] == 'F' && dataBuffer[83] == 'A' && dataBuffer[84] == 'T' && dataBuffer[85] == '3' && dataBuffer[86] == '2')
        bFlag = true;
      return bFlag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsFAT16SignatureFound(byte[] dataBuffer)
    {
      bool bFlag = false;

      // Needs at least 59 bytes in the buffer.
      if (dataBuffer[54] == 'F' && dataBuffer[55] == 'A' && dataBuffer[56] == 'T' && dataBuffer[57] == '1' && dataBuffer[58] == '6')
        bFlag = true;

      return bFlag;
    }




    /// <summary>
    /// Determines whether the buffer contains the GPT Header "EFI PART" at offest 0x200
    /// </summary>
    /// <param name="dataBuffer">Bytes to identify the partition</param>
    /// <returns>true if signature found else false</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsGPTHeaderFound(byte[] dataBuffer)
    {
      bool bFlag = false;
      // Offset 512 is the start of the second 512-byte sector, where GPT keeps its header. The
      // buffer must therefore begin at the first sector of the disk and hold at least 520 bytes.
      if (dataBuffer[512] == 'E' && dataBuffer[513] == 'F' && dataBuffer[514] == 'I' && dataBuffer[515] == ' '
        && dataBuffer[516] == 'P' && dataBuffer[517] == 'A' && dataBuffer[518] == 'R' && dataBuffer[519] == 'T')
        bFlag = true;
      return bFlag;
    }

    /// <summary>
    /// Identifies whether a partition is valid or not, if any of the signature bytes are non-zero then it is a valid partition
    /// </summary>
    /// <param name="dataBuffer">buffer to read from</param>
    /// <param name="startIndex">Index of buffer to start from</param>
    /// <returns>true if any of signature bytes are non-zero else false</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsValidGPTPartition(byte[] dataBuffer, int startIndex)
    {
      bool bFlag = true;
      // The first 16 bytes of a GPT entry are the partition type GUID, and all zeros there marks
      // an unused entry. startIndex + 15 must lie inside the buffer.
      if (dataBuffer[startIndex] == 0x0 && dataBuffer[startIndex + 1] == 0x0 && dataBuffer[startIndex + 2] == 0x0
        && dataBuffer[startIndex + 3] == 0x0 && dataBuffer[startIndex + 4] == 0x0 && dataBuffer[startIndex + 5] == 0x0
          && dataBuffer[startIndex + 6] == 0x0 && dataBuffer[startIndex + 7] == 0x0 && dataBuffer[startIndex + 8] == 0x0
          && dataBuffer[startIndex + 9] == 0x0 && dataBuffer[startIndex + 10] == 0x0 && dataBuffer[startIndex + 11] == 0x0
          && dataBuffer[startIndex + 12] == 0x0 && dataBuffer[startIndex + 13] == 0x0 && dataBuffer[startIndex + 14] == 0x0
          && dataBuffer[startIndex + 15] == 0x0)
        bFlag = false;

      return bFlag;
    }

    /// <summary>
    /// Determines if a partition is Extended or not
    /// </summary>
    /// <param name="type">partition type identified from the partition table</param>
    /// <returns>true is parition is extended else false</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsPartitionTypeExtended(FileSystemType type)
    {
      bool bFlag = false;
      // MBR counts as extended here, as well as Extended itself.
      if (type == FileSystemType.MBR || type == FileSystemType.Extended)
        bFlag = true;
      return bFlag;
    }



    /// <summary>
    /// To identify if the partition is a ntfs, fat32 or fat16 mirror image, look for the signature at the first and last 512 bytes of the partition.
    /// </summary>
    /// <param name="startOffset">offset of the partition</param>
    /// <param name="sysStorageReaderInstance">PhyscialDisk</param>
    /// <param name="currentPartitionInfo">partition info object where all signatures would be loaded</param>
    /// <returns>True if a file system signature is found else false</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsMirrorImageFound(long startOffset, SysStorageReader sysStorageReaderInstance, PartitionInfo currentPartitionInfo)
    {
      bool bFlag = false;
      // Returns false without reading when the offset is negative, the reader is null, or the
      // offset is at or past the end of the device.
      if (startOffset >= 0 && sysStorageReaderInstance != null &&
          sysStorageReaderInstance.Size > startOffset)
      {
        // This array is replaced by the one Read hands back through its out parameter.
        byte[] dataBuffer = new byte[512];
        // FAT32

        currentPartitionInfo.Offset = startOffset + Common.MirrorImageFAT32;

        // Offset was already moved to the mirror location, so it stays changed on the partition
        // info even when this read fails or no signature is found.
        bFlag = sysStorageReaderInstance.Read(out dataBuffer, currentPartitionInfo.Offset, 512);
        if (bFlag)
        {
          FileSystemType? fileSystemType = GetFileSystemType(dataBuffer);
          if (!fileSystemType.HasValue)
          {
            bFlag = false;
          }
          else
          {
            // The partition info takes the type and the boot sector only when a signature matched.
            currentPartitionInfo.FileSystemType = fileSystemType.Value;
            currentPartitionInfo.BootSector = dataBuffer;
          }

        }
      }
      return bFlag;
    }



    #endregion

#pragma warning restore 1591
  }


}
