using System;
using System.IO;
using CDT.FileSystemItems;
using System.Runtime.CompilerServices;

namespace PrinoVex.Storage.IO
{
    /// <summary>
    /// Writes the content in CSV format to a file.
    /// </summary>
    public class CSVWriter : IDisposable
    {
        private String _file;
        /// <summary>
        /// Enum that defines the possible return values for get current object type.
        /// </summary>
        public enum CSVWriterObjectType
        {
            /// <summary>
            /// Represents SysFile
            /// </summary>
            SysFile = 0,

            /// <summary>
            /// Represents SysFolder
            /// </summary>
            SysFolder,

            /// <summary>
            /// Represents nothing is set
            /// </summary>
            None
        }

        private CSVWriterObjectType _writerObjectType;

        /// <summary>
        /// Constructor that creates a file based instance which writes to file
        /// </summary>
        /// <param name="file">file path</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CSVWriter(String file)
        {
            _file = null;
            _writerObjectType = CSVWriterObjectType.None;
            if (!Directory.Exists("Reports"))
                Directory.CreateDirectory("Reports");
            if (!File.Exists(file))
            {
                File.Create(file).Dispose();
            }
            else
            {
                File.Delete(file);
                File.Create(file).Dispose();
            }
            this._file = file;

            AddRow("Name , Path , Message" + Environment.NewLine);
        }

        /// <summary>
        /// Creates a report header
        /// </summary>
        /// <param name="RowData">row data</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddReportHeader(String RowData)
        {
            bool isSuccess = false;
            if (!String.IsNullOrEmpty(RowData) && !string.IsNullOrEmpty(_file))
            {
                System.IO.File.AppendAllText(_file.ToString(), RowData + Environment.NewLine);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Sample implementation
        /// </summary>
        /// <param name="rowData">data of one row</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRow(String rowData)
        {
            bool isSuccess = false;
            if (!String.IsNullOrEmpty(rowData) && !string.IsNullOrEmpty(_file))
            {
                System.IO.File.AppendAllText(_file.ToString(), rowData);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Writes a file to CSV file
        /// </summary>
        /// <param name="file">file whose content to be written to CSV file</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRow(SysFile file)
        {
            bool isSuccess = false;
            if (file != null && !string.IsNullOrEmpty(_file))
            {
                System.IO.File.AppendAllText(_file, file.Name + "," + file.FolderPath + "," + Environment.NewLine);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Writes a folder to CSV file
        /// </summary>
        /// <param name="folder">filder whose content to be written to CSV file</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRow(SysFolder folder)
        {
            bool isSuccess = false;
            if (folder != null && !string.IsNullOrEmpty(_file))
            {
                System.IO.File.AppendAllText(_file, folder.Name + "," + folder.FolderPath + "," + Environment.NewLine);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Adds a folder with message to report
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRow(SysFolder folder, String Message)
        {
            bool isSuccess = false;
            if (folder != null && !string.IsNullOrEmpty(_file))
            {
                System.IO.File.AppendAllText(_file, folder.Name + "," + folder.FolderPath + "," + Message + Environment.NewLine);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Add a file with message
        /// </summary>
        /// <param name="file"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRow(SysFile file, String Message)
        {
            bool isSuccess = false;
            if (file != null && !string.IsNullOrEmpty(_file))
            {
                System.IO.File.AppendAllText(_file, file.Name + "," + file.FolderPath + "," + Message + Environment.NewLine);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Adds row for raw file
        /// </summary>
        /// <param name="Filename">file name</param>
        /// <param name="Path">path where file is saved</param>
        /// <param name="Message">message to be displayed</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRow(String Filename, String Path, String Message)
        {
            bool isSuccess = false;
            if (!string.IsNullOrEmpty(_file))
            {
                System.IO.File.AppendAllText(_file, Filename + "," + Path + "," + Message + Environment.NewLine);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Disposes the file path
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            _file = null;
        }
    }
}
