/*
 * Carves files out of raw volume data: given the byte offset where a signature for a file type was
 * found, it works out how long the file is and describes it as a SysFile holding one data run that
 * starts at that offset. GenerateFileFromRawData is the entry point. It dispatches on the type ID
 * either to a per-format reader, which parses a size from the header bytes of the first cluster,
 * or to ValidateFileBounds, which scans forward cluster by cluster for a trailer signature.
 * Results reach the SysFile through one of two ConvertRawDataClusterToDataRuns overloads: one
 * takes an absolute end offset, the other a length measured from the start. Office compound files
 * and OOXML zip containers are also opened to refine the type ID, the latter by writing the bytes
 * to a fixed temporary zip and extracting it. Calls are tied together by static state: a stop
 * flag, a sweep-complete flag, the set of carved offsets and a file-name counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using log4net;
using System.IO.Compression;
using PrinoVex.IO;
using System.Linq;
using PrinoVex;
using CDT.FileSystemItems;
using PrinoVex.Storage.Core.NTFS;

namespace PrinoVex
{
    namespace Storage
    {
        /// <summary>
        /// Every member is static, so all callers share the flags, the set of carved offsets, the
        /// name counter and the temporary folder under the working directory.
        /// </summary>
        internal class RawDataReader
        {
            /// <summary>
            /// Running counter appended to carved file names so each name differs. Because it is
            /// static, numbering continues across all calls. It advances once in
            /// GenerateFileFromRawData for each success, and once more in ConstructRawOfficeFiles
            /// each time that method runs.
            /// </summary>
            static long S_intRawFilesIterator = 0;

            /// <summary>
            /// Cancellation flag polled by the loops in ReadMP3File,
            /// ParseCompoundFileDirectoryEntry, ParsePropertySetStream and ValidateFileBounds. It
            /// is volatile, so a write from another thread is seen inside those loops.
            /// GenerateFileFromRawData clears it at the start of every call, so a stop set before a
            /// call is discarded and only a stop set during the call ends its loops.
            /// </summary>
            internal static volatile bool m_boolIsStopScan = false;

            /// <summary>
            /// Once true, GenerateFileFromRawData returns false at once, without reading the disk
            /// and with a null SysFile; the flag is read under _lockObject1.
            /// </summary>
            internal static volatile bool m_IsFirstSweepThroughVolumeComplete = false;

            /// <summary>
            /// Start offsets of every file carved successfully. GenerateFileFromRawData skips any
            /// offset already in the set and adds the offset after a success, and CheckDuplication
            /// answers the same question for callers. Offsets are compared exactly, so a signature
            /// found one byte away counts as a new candidate.
            /// </summary>
            internal static HashSet<long> m_ProcessedDiskOffsets = new HashSet<long>();

            internal const long RawFolderID = Common.RawFilesParentFolderID;

            /// <summary>
            /// Taken only while reading m_IsFirstSweepThroughVolumeComplete in
            /// GenerateFileFromRawData.
            /// </summary>
            static object _lockObject1 = new object();

            /// <summary>
            /// Taken while adding a successfully carved offset to m_ProcessedDiskOffsets.
            /// </summary>
            static object _lockObject2 = new object();

            /// <summary>
            /// Serializes the OOXML temporary-file sequence. The zip path and the extract folder
            /// are fixed, so two carves running together would otherwise overwrite, extract and
            /// delete each other's files.
            /// </summary>
            static object _XMLFileLock = new object();

            /// <summary>
            /// Shared log4net logger. Most methods here catch their own exceptions, log them
            /// through it and report failure with a false result instead of throwing.
            /// </summary>
            private static readonly ILog ErrorLogger = LogManager.GetLogger(typeof(RawDataReader));

            /// <summary>
            /// Reports whether the folder for a file type already exists in p_AllFolders, whose
            /// keys are negated type IDs as produced by InverseID. Example: type 12 looks up key
            /// -12. Any exception is logged and yields false. The dictionary is passed by ref but
            /// is only read.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean CheckIfFolderForExtensionIsCreated(int f_intFileTypeID, ref Dictionary<long, Dictionary<long, Object>> p_AllFolders)
            {
                Boolean m_IsFolderCreated = false;
                try
                {
                    long m_intFolderID = InverseID(f_intFileTypeID);
                    m_IsFolderCreated = p_AllFolders.ContainsKey(m_intFolderID);
                }
                catch (Exception m_objException)
                {
                    ErrorLogger.Error(m_objException);
                }

                return m_IsFolderCreated;

            }

            /// <summary>
            /// Returns the negation of the type ID, because p - 2p = -p: 12 becomes -12 and 0 stays
            /// 0. In the default unchecked context, int.MinValue doubles to 0 and therefore comes
            /// back unchanged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int InverseID(int p_intFileTypeID)
            {
                try
                {
                    return p_intFileTypeID - (p_intFileTypeID) * 2;
                }
                catch (Exception m_objException)
                {
                    ErrorLogger.Error(m_objException);
                    return -1;
                }
            }

            /// <summary>
            /// Carves one candidate. Given the offset where a signature for p_intFileTypeID was
            /// found, it picks a length strategy by type, fills a new SysFile with a single data
            /// run, names the file and records the offset as processed. It returns true only when a
            /// length was established. p_intFileTypeID is passed by ref because the Office, OOXML
            /// and conflict-mapping paths can replace it with a more specific type, and the caller
            /// then sees that new value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean GenerateFileFromRawData(SysStorageReader p_sysStorageReaderInstance, long p_longClusterSize, long p_longOffset, out SysFile p_objFileFromRaw, ref int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                long m_lngOutRawDataEnd = -1;
                p_objFileFromRaw = null;
                string m_strSummaryInfo = string.Empty;
                // Clearing the stop flag here gives every carve a fresh start; a stop request
                // raised during this call still ends the loops that run below.
                m_boolIsStopScan = false;
                // The sweep flag is checked under its lock. Once it is set, the method returns
                // before p_objFileFromRaw is created, so the caller receives null.
                lock (_lockObject1)
                {
                    if (m_IsFirstSweepThroughVolumeComplete)
                        return m_boolReturn;
                }

                // An offset already carved is skipped, again returning false with a null file. The
                // Count test avoids a lookup while nothing has been carved yet.
                if (m_ProcessedDiskOffsets != null && m_ProcessedDiskOffsets.Count > 0)
                    if (m_ProcessedDiskOffsets.Contains(p_longOffset))
                        return m_boolReturn;

                // From this point the caller always receives a SysFile object, even when no length
                // is found. Callers must decide success from the return value, not from a null
                // test.
                p_objFileFromRaw = new SysFile();

                try
                {
                    // Each case sets m_boolReturn to whether a file length was established. Types
                    // whose header holds a size use a dedicated reader, and any type not listed
                    // falls to the default trailer search.
                    switch (p_intFileTypeID)
                    {
                        case ((int)FileTypeIDEnum.FileType.MP3Audio):
                            // ReadMP3File walks frame headers and normally finishes by returning
                            // false, when the next frame signature is missing. The lengths of the
                            // frames it passed are accumulated into m_lngOutRawDataEnd.
                            m_boolReturn = ReadMP3File(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_intFileTypeID, out m_lngOutRawDataEnd, ref p_hashAllProcessedDiskOffsets);
                            // A false result with an end other than -1 therefore means frame
                            // lengths were accumulated, and that total becomes the file length
                            // through the length-based overload.
                            if (!m_boolReturn && (m_lngOutRawDataEnd != -1))
                            {
                                m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_lngOutRawDataEnd, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                            }
                            break;
                        case ((int)FileTypeIDEnum.FileType.OfficeRaw):
                            // Office 97-2003 compound files. The type ID can come back as DOC, PPT
                            // or XLS, based on the application-name property stored in the
                            // document.
                            m_boolReturn = ConstructRawOfficeFiles(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, out m_lngOutRawDataEnd, ref p_intFileTypeID, p_objFileFromRaw, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.OOXMLRaw):
                            {
                                // OOXML zip containers. The archive is unpacked so its
                                // content-type list can turn the generic ID into XLSX, DOCX, PPTX,
                                // XPS or one of their template and macro variants.
                                m_boolReturn = ConstructRawOOXMLFiles(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, ref p_intFileTypeID, out m_lngOutRawDataEnd, p_objFileFromRaw, ref p_hashAllProcessedDiskOffsets);
                            }
                            break;
                        case ((int)FileTypeIDEnum.FileType.WAVAudio):
                        // WAV and AVI share one reader because both are measured the same way: a
                        // 32-bit size at byte 4 plus a fixed extra.
                        case ((int)FileTypeIDEnum.FileType.AVIVideo):
                            m_boolReturn = ReadRIFFBasedFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.BMPImage):
                            m_boolReturn = ReadBMPFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        // PST and OST share a reader that takes a signed 32-bit size from byte 184
                        // of the first cluster.
                        case ((int)FileTypeIDEnum.FileType.PSTFile):
                        case ((int)FileTypeIDEnum.FileType.OSTFile):
                            m_boolReturn = ReadPSTFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.MRWFile):
                            m_boolReturn = ReadMRWFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.ANIImageFile):
                            m_boolReturn = ReadANIFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.AUAudioFile):
                            m_boolReturn = ReadAUFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.SWFFile):
                            m_boolReturn = ReadSWFFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.AIFFAudio):
                            m_boolReturn = ReadAIFFFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.CDRFile):
                            m_boolReturn = ReadCDRFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.VQFFile):
                            m_boolReturn = ReadVQFFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.ISOFile):
                            m_boolReturn = ReadISOFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.RAFile):
                            m_boolReturn = ReadRAFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType._7ZFile):
                            m_boolReturn = Read7ZFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.RPMFile):
                            m_boolReturn = ReadRPMFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.SQLITEFile):
                            m_boolReturn = ReadSQLITEFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.NSFFile):
                            m_boolReturn = ReadNSFFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.MKVFile):
                            m_boolReturn = ReadMKVFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.M4VFile):
                        // These container types share one reader, which walks the chain of
                        // size-prefixed boxes from the start of the file.
                        case ((int)FileTypeIDEnum.FileType.MOVFile):
                        case ((int)FileTypeIDEnum.FileType.MP4File):
                        case ((int)FileTypeIDEnum.FileType.TSFile):
                        case ((int)FileTypeIDEnum.FileType.MP4AAudioFile):
                        case ((int)FileTypeIDEnum.FileType._3GPFile):
                            m_boolReturn = ReadFTYPBasedFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.TIFFBFile):
                        // The big-endian TIFF-family variants share ReadTIFFBFile. The
                        // little-endian variants below share ReadTIFFLFile, which tests the same
                        // byte pairs in reversed order.
                        case ((int)FileTypeIDEnum.FileType.DNGBFile):
                        case ((int)FileTypeIDEnum.FileType.ORFBFile):
                            m_boolReturn = ReadTIFFBFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.TIFFLFile):
                        case ((int)FileTypeIDEnum.FileType.DNGLFile):
                        case ((int)FileTypeIDEnum.FileType.ORFLFile):
                            m_boolReturn = ReadTIFFLFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.CR2BFile):
                            m_boolReturn = ReadCR2BFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.CR2LFile):
                            m_boolReturn = ReadCR2LFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.DBXFile):
                            m_boolReturn = ReadDBXFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.ICOFile):
                            m_boolReturn = ReadICOFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.RAFFile):
                            m_boolReturn = ReadRAFFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.PATFile):
                            m_boolReturn = ReadPATFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        case ((int)FileTypeIDEnum.FileType.CABFile):
                            m_boolReturn = ReadCABFile(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_objFileFromRaw, p_intFileTypeID, ref p_hashAllProcessedDiskOffsets);
                            break;
                        default:
                            // Default for every other type. ValidateFileBounds searches forward
                            // for the type's trailer and returns an absolute end offset, so the
                            // five-argument overload is used; it subtracts the start to get the
                            // length.
                            m_boolReturn = ValidateFileBounds(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_intFileTypeID, out m_lngOutRawDataEnd, ref p_hashAllProcessedDiskOffsets);
                            if (m_boolReturn)
                                m_boolReturn = ConvertRawDataClusterToDataRuns(p_objFileFromRaw, p_longOffset, m_lngOutRawDataEnd, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                            break;
                    }

                    // Naming happens only after success. The base text comes from one of two
                    // lookup tables when the type has an entry in one of them, and otherwise from
                    // the enum member's name.
                    if (m_boolReturn)
                    {
                        // Types listed in FileTypeStartingWithNumber take their text from that
                        // table instead of from the enum name.
                        if (FileTypeIDEnum.FileTypeStartingWithNumber.ContainsKey(p_intFileTypeID))
                        {
                            try
                            {
                                FileTypeIDEnum.FileTypeStartingWithNumber.TryGetValue(p_intFileTypeID, out m_strSummaryInfo);
                            }
                            catch (KeyNotFoundException ExceptionGenerateFileFromRawData)
                            {
                                ErrorLogger.Error(ExceptionGenerateFileFromRawData);
                                ErrorLogger.Error(ExceptionGenerateFileFromRawData.Message);
                            }

                        }
                        else if (FileTypeIDEnum.ConflictSameFileExtension.ContainsKey(p_intFileTypeID))
                        {
                            try
                            {
                                FileTypeIDEnum.ConflictSameFileExtension.TryGetValue(p_intFileTypeID, out m_strSummaryInfo);
                            }
                            catch (KeyNotFoundException ExceptionGenerateFileFromRawData)
                            {
                                ErrorLogger.Error(ExceptionGenerateFileFromRawData);
                                ErrorLogger.Error(ExceptionGenerateFileFromRawData.Message);
                            }
                            if (FileTypeIDEnum.ResolveFolderCreationProblem.ContainsKey(p_intFileTypeID))
                            {
                                try
                                {
                                    // The out target is the ref parameter itself, so the caller's
                                    // type ID is replaced by the mapped value. The name text
                                    // chosen just above is kept.
                                    FileTypeIDEnum.ResolveFolderCreationProblem.TryGetValue(p_intFileTypeID, out p_intFileTypeID);
                                }
                                catch (KeyNotFoundException ExceptionGenerateFileFromRawData)
                                {
                                    ErrorLogger.Error(ExceptionGenerateFileFromRawData);
                                    ErrorLogger.Error(ExceptionGenerateFileFromRawData.Message);
                                }
                            }
                        }
                        else
                            m_strSummaryInfo = ((FileTypeIDEnum.FileType)p_intFileTypeID).ToString();

                        // The name is the text, then the counter, then a dot, then the lower-cased
                        // text. With text BMPImage and counter 12 the name is BMPImage12.bmpimage,
                        // and the counter moves to 13. For Office files this replaces the name
                        // that ConstructRawOfficeFiles set.
                        p_objFileFromRaw.Name = m_strSummaryInfo + (S_intRawFilesIterator++) + "." + m_strSummaryInfo.ToLower();
                        // All three times get today's date at midnight, because DateTime.Today
                        // carries no time part.
                        p_objFileFromRaw.Created = p_objFileFromRaw.Modified = p_objFileFromRaw.LastAccess = DateTime.Today;
                        // The offset is recorded under _lockObject2, so later calls and
                        // CheckDuplication treat it as already carved.
                        lock (_lockObject2)
                        {
                            m_ProcessedDiskOffsets.Add(p_longOffset);
                        }

                    }


                }
                catch (Exception ExceptionGenerateFileFromRawData)
                {
                    // An exception from a reader ends here, with the result as last set. The
                    // SysFile may already hold partial data.
                    ErrorLogger.Error(ExceptionGenerateFileFromRawData);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Carves an OOXML document. ValidateFileBounds finds the absolute end through the
            /// trailer, and the bytes in between are written to the temporary zip and extracted.
            /// The content-type list then decides the final type ID before the data run is built.
            /// The whole temporary-file sequence runs under _XMLFileLock because every call uses
            /// the same zip path and the same extract folder.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ConstructRawOOXMLFiles(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, ref int p_intFileTypeID, out long p_RawDataEndOffset, SysFile p_objRawFile, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                p_RawDataEndOffset = -1;
                Boolean m_boolReturn = false;
                try
                {
                    // The end offset returned here is absolute, so the number of bytes saved to
                    // the zip is the end minus the start.
                    m_boolReturn = ValidateFileBounds(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_intFileTypeID, out p_RawDataEndOffset, ref p_hashAllProcessedDiskOffsets);

                    if (m_boolReturn)
                    {
                        lock (_XMLFileLock)
                        {

                            // Writes the bytes from the start up to the end into Temp.zip in the
                            // Temp folder under the working directory; File.WriteAllBytes replaces
                            // any earlier file there.
                            m_boolReturn = SaveOOXmlAsZip(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_RawDataEndOffset);

                            // Extraction first deletes any earlier extract folder, so parts left
                            // from a previous carve cannot be read. It fails for data that is not
                            // a valid zip; the type is then left unchanged, no data run is built
                            // and false is returned.
                            m_boolReturn = ExtractOOXMLArchive();

                            if (m_boolReturn)
                            {
                                string m_strAbsoluteOOXMLPath = GetExtractFolderPath();

                                // This call may rewrite p_intFileTypeID. Its own result is not
                                // checked, so a missing content-type file simply leaves the ID as
                                // it was.
                                ParseContentTypeXML(m_strAbsoluteOOXMLPath, ref p_intFileTypeID);

                                // Uses the absolute-end overload, so the run length is the end
                                // minus the start.
                                m_boolReturn = ConvertRawDataClusterToDataRuns(p_objRawFile, p_longOffset, p_RawDataEndOffset, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);

                            }
                            // Cleanup runs whether or not extraction succeeded. It removes the zip
                            // and the whole Temp folder, so the next call inside the lock starts
                            // with nothing on disk.
                            EmptyTemporaryDirectory();
                        }

                    }
                }
                catch (Exception ExceptionConstructRawOOXMLFiles)
                {
                    ErrorLogger.Error(ExceptionConstructRawOOXMLFiles);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// This method shall be called to save OOXML file as ZIP in Temp Directory
            /// </summary>
            /// <param name="p_objSysStorageReader"></param>
            /// <param name="p_longOffset"></param>
            /// <param name="p_longClusteSize"></param>
            /// <param name="p_longEndOffset"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean SaveOOXmlAsZip(SysStorageReader p_objSysStorageReader, long p_longOffset, long p_longClusteSize,  long p_longEndOffset)
            { 
                // The read length is the end minus the start, cast to int, so the span must fit in
                // an int.
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    string m_strAbsolutePathForSavingOOXMLFile = GetTemporaryArchivePath();
                    // The whole span is read in one call. Example: start 4,096 and end 1,052,672
                    // give 1,048,576 bytes written to the zip.
                    m_boolReturn = p_objSysStorageReader.Read(out m_bytDataBuffer, p_longOffset, (int)(p_longEndOffset - p_longOffset));
                    File.WriteAllBytes(m_strAbsolutePathForSavingOOXMLFile, m_bytDataBuffer);
                    // True once the file has been written. An exception from the read or the write
                    // is logged, and false is returned.
                    m_boolReturn = true;
                }
                catch (Exception ExceptionSaveOOXmlAsZip)
                {
                    ErrorLogger.Error(ExceptionSaveOOXmlAsZip);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// This method shall be called to parse [Content_Types].xml file in extraxted directory
            /// </summary>
            /// <param name="p_strXMLDirectory">Directory in which archive is extracted</param>
            /// <param name="p_intFileTypeID">Fil Type (Reference by Out Parameter)</param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ParseContentTypeXML(string p_strXMLDirectory, ref int p_intFileTypeID)
            {
                // Returns true only when the content-type file exists and is parsed. The type ID
                // is updated in place and keeps its incoming value when no identifier matches.
                Boolean m_boolReturn = false;
                try
                {
                    // The content-type file path is joined with a backslash, in the same way as
                    // the other temporary paths in this class.
                    string m_strXMLFilePath = p_strXMLDirectory + @"\" + Common.OOXMLContentTypeName;
                    if (File.Exists(m_strXMLFilePath))
                    {
                        XDocument m_objXML = XDocument.Load(m_strXMLFilePath);
                        // Element names in the file are qualified by its default namespace, so
                        // lookups use the {namespace}name form that LINQ to XML accepts as an
                        // XName.
                        XNamespace m_objNameSpace = m_objXML.Root.GetDefaultNamespace();
                        string m_strNameProperty = "{" + m_objNameSpace.ToString() + "}" + Common.OOXMLOverrideAttributeName;
                        // These are two lazy queries over the same elements: one yields each
                        // element's part-name attribute and the other its content-type attribute.
                        // An element without the attribute yields null. Being LINQ queries, they
                        // are re-run every time they are enumerated or counted.
                        IEnumerable<string> m_objPartNameResult = from DescendantNodes in m_objXML.Root.Descendants(m_strNameProperty) select (string)DescendantNodes.Attribute(Common.OOXMLPartNameAttribute);
                        IEnumerable<string> m_objContentTypeResult = from DescendantNodes in m_objXML.Root.Descendants(m_strNameProperty) select (string)DescendantNodes.Attribute(Common.OOXMLContentTypeAttribute);
                       

                        // Every part name is tested and there is no break, so the last matching
                        // element decides. Within one element the tests run in the order XLSX,
                        // PPTX, DOCX, then XPS. Example: a DOCX match followed later by an XLSX
                        // match ends as XLSX.
                        foreach (string strElement in m_objPartNameResult)
                        {
                            if(strElement!=null)                                    // Safe check for fatal crash :- String is null 
                            { 
                            if (strElement.Contains(Common.XLSXIdentifierInOOXML))
                            {
                                p_intFileTypeID = (int)(FileTypeIDEnum.FileType.XLSXFile);
                            }
                            else if (strElement.Contains(Common.PPTXIdentifierInOOXML))
                            {
                                p_intFileTypeID = (int)(FileTypeIDEnum.FileType.PPTXFile);
                            }
                            else if(strElement.Contains(Common.DOCXIdentifierInOOXML))
                            {
                                p_intFileTypeID = (int)(FileTypeIDEnum.FileType.DOCX);
                            }
                            else if (m_objPartNameResult.Count()==1 && strElement.Contains(Common.XPSIdentifierInOOXML))
                            {
                                p_intFileTypeID = (int)(FileTypeIDEnum.FileType.XPS);
                            }
                           }
                        }
                        /* For Template and Excel Files */
                        if (p_intFileTypeID == ((int)FileTypeIDEnum.FileType.XLSXFile))
                        {
                            // This new element name affects only the query rebuilt below. The loop
                            // that follows still walks the override content types built earlier.
                            m_strNameProperty = "{" + m_objNameSpace.ToString() + "}" + Common.OOXMLDefaultExtensionAttributeName;
                            foreach (string strElement in m_objContentTypeResult)
                            {
                                if (strElement.Contains(Common.XLTXIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.XLTXFile);
                                    break;
                                }
                                else if (strElement.Contains(Common.XLTMIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.XLTMFile);
                                    break;
                                }
                                else if (strElement.Contains(Common.XLSMIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.XLSMFile);
                                    break;
                                }
                            }
                            // Re-queries the content-type attribute on the default-extension
                            // elements. Any one of them that carries the XLSB identifier sets
                            // XLSB, even after the loop above chose a template or macro type.
                            m_objContentTypeResult = from DescendantNodes in m_objXML.Root.Descendants(m_strNameProperty) select (string)DescendantNodes.Attribute(Common.OOXMLContentTypeAttribute);
                            /** Some XLSB files does not have identifier so it will with the XLSX file extension so need to override the value in case we get 
                             * XLSB as Extension value from extracted XML **/
                            foreach (string strElement in m_objContentTypeResult)
                            {
                                if (strElement.Contains(Common.XLSBIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.XLSBFile);
                                    break;
                                }
                            }
                        }
                        /* For Template and Word Files */
                        if (p_intFileTypeID == ((int)FileTypeIDEnum.FileType.DOCX))
                        {
                            foreach (string strElement in m_objContentTypeResult)
                            {
                                
                                if (strElement.Contains(Common.DOCMIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.DOCMFile);
                                    break;
                                }
                                else if (strElement.Contains(Common.DOTXIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.DOTXFile);
                                    break;
                                }
                                else if (strElement.Contains(Common.DOTMIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.DOTMFile);
                                    break;
                                }
                                else if (strElement.Contains(Common.XLSBIdentifierInOOXML))
                                {
                                    p_intFileTypeID = (int)(FileTypeIDEnum.FileType.XLSBFile);
                                    break;
                                }
                            }
                        }
                        /* Now it is time to declare success on our evaluation */                        
                        m_boolReturn = true;
                    }
                }
                catch (Exception ExceptionParseContentTypeXML)
                {
                    ErrorLogger.Error(ExceptionParseContentTypeXML);
                }
                return m_boolReturn;
            }
               
           

            /// <summary>
            /// Returns the path Temp\Temp.zip under the current working directory, creating the
            /// Temp folder first if it is missing, so callers can write to the path straight away.
            /// The path follows Environment.CurrentDirectory at call time: a working directory W
            /// gives W\Temp\Temp.zip.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetTemporaryArchivePath()
            {
                string m_strFolderPath = Environment.CurrentDirectory + @"\" + "Temp";
                string m_strExtractFolderName = "Temp" + ".zip";
                string m_strZipFilePath = m_strFolderPath + @"\" + m_strExtractFolderName;
                if (!Directory.Exists(m_strFolderPath))
                {
                    Directory.CreateDirectory(m_strFolderPath);
                }
                return m_strFolderPath + @"\" + "Temp.zip";
            }

            /// <summary>
            /// Returns the extract folder, Temp\Temp under the current working directory. Unlike
            /// GetTemporaryArchivePath it creates nothing; ZipFile.ExtractToDirectory creates the
            /// folder when it extracts.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetExtractFolderPath()
            {
                string m_strFolderPath = Environment.CurrentDirectory + @"\" + "Temp";
                string m_strExtractFolderName = "Temp";
                string m_strZipFileDirectory = m_strFolderPath + @"\" + m_strExtractFolderName;
                return m_strFolderPath + @"\" + "Temp";
            }

            /// <summary>
            /// Deletes the temporary zip, then the whole Temp folder with everything under it,
            /// including the extract folder. Getting the path through GetTemporaryArchivePath
            /// recreates Temp if it was missing, so the folder exists just before it is deleted.
            /// Failures such as a locked file are logged, not thrown.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EmptyTemporaryDirectory()
            {
                string m_strAbsolutePathForSavingOOXMLFile = GetTemporaryArchivePath();
                string m_strDirectoryName = Path.GetDirectoryName(m_strAbsolutePathForSavingOOXMLFile);
                try
                {
                    if (File.Exists(m_strAbsolutePathForSavingOOXMLFile))
                        File.Delete(m_strAbsolutePathForSavingOOXMLFile);

                    if (Directory.Exists(m_strDirectoryName))
                        Directory.Delete(m_strDirectoryName, true);
                }
                catch (Exception ExceptionEmptyTemporaryDirectory)
                {
                    ErrorLogger.Error(ExceptionEmptyTemporaryDirectory);
                }
            }

            /// <summary>
            /// This method shall extract OOXML archive to Temp folder
            /// </summary>
            /// <returns>If Extraction Completed Successfully ! Then Returns True Else False</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ExtractOOXMLArchive()
            {
                Boolean m_boolReturn = false;
                try
                {
                    string m_strZipFilePath = GetTemporaryArchivePath();
                    string m_strZipFileDirectory = GetExtractFolderPath();
                    // A leftover extract folder is removed first, because this ExtractToDirectory
                    // overload throws when a file it would write already exists.
                    if (Directory.Exists(m_strZipFileDirectory))
                    {
                        Directory.Delete(m_strZipFileDirectory, true);
                    }

                    ZipFile.ExtractToDirectory(m_strZipFilePath, m_strZipFileDirectory);

                    m_boolReturn = true;
                }
                catch (Exception m_objException)
                {
                    // Only the exception message is logged. Data that is not a valid zip ends
                    // here, and the method returns false.
                    ErrorLogger.Error(m_objException.Message);
                }
                return m_boolReturn;

            }
            /// <summary>
            /// Measures an MP3 by walking frame headers cluster by cluster. The first cluster sets
            /// the starting point: just after the ID3 tag when one is present, otherwise byte 0.
            /// Each ReadMP3Frames call measures one frame and then either moves within the buffer
            /// or asks for the next cluster, which is then read. The walk ends when a signature is
            /// missing, a read fails or the stop flag is set. Every further cluster offset read is
            /// added to the shared set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadMP3File(SysStorageReader p_sysStorageInstance, long p_longOffset, long p_longClusterSize, int p_intFileTypeID, out long p_RawDataEndOffset, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                p_RawDataEndOffset = -1;
                Boolean m_boolReturn = true;
                byte[] m_bytDataBuffer = null;
                bool m_boolReadMP3FramesboolReadMP3FramesReadNextCluster = false;
                int m_intSignatureOffset = 0, m_intOffsetInNextFrame = 0, m_intTagLength = 0;

                //Read first cluster
                m_boolReturn = p_sysStorageInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                // The tag size is stored as four 7-bit groups. Example: size bytes 00 00 02 01
                // give 2 × 128 + 1 = 257, so both the tag length and the first frame offset become
                // 10 + 257 = 267.
                if (m_boolReturn)
                {
                    //The first frame follows the 10-byte ID3 header and the tag, whose size is kept in four 7-bit bytes
                    if (m_bytDataBuffer[0] == 'I' && m_bytDataBuffer[1] == 'D' && m_bytDataBuffer[2] == '3')
                        m_intTagLength = m_intSignatureOffset = 10 + ((m_bytDataBuffer[6] & 0x7F) << 21 | (m_bytDataBuffer[7] & 0x7F) << 14 | (m_bytDataBuffer[8] & 0x7F) << 7 | (m_bytDataBuffer[9] & 0x7F));
                }
                // Runs while the last frame step succeeded or asked for the next cluster. A failed
                // cluster read clears m_boolReturn and ends the loop on the next test.
                while (m_boolReturn | m_boolReadMP3FramesboolReadMP3FramesReadNextCluster)
                {
                  if (m_boolIsStopScan)
                  {
                    break;
                  }
                    if (m_boolReadMP3FramesboolReadMP3FramesReadNextCluster)
                    {
                        // The frame offset carried over from ReadMP3Frames is already relative to
                        // this next cluster, so only the disk offset advances.
                        p_longOffset += p_longClusterSize;
                        m_boolReturn = p_sysStorageInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                        m_boolReadMP3FramesboolReadMP3FramesReadNextCluster = false;
                        // The shared set is created when it is missing. Each extra cluster offset
                        // read is added to it; the starting cluster is not.
                        if (p_hashAllProcessedDiskOffsets == null) p_hashAllProcessedDiskOffsets = new HashSet<long>();
                        if (!p_hashAllProcessedDiskOffsets.Contains(p_longOffset)) p_hashAllProcessedDiskOffsets.Add(p_longOffset);
                    }
                    if (m_boolReturn)
                    {
                        // The signature offset and the end total are passed by ref, so each call
                        // continues from where the previous one stopped.
                        m_boolReturn = ReadMP3Frames(ref m_bytDataBuffer, out m_boolReadMP3FramesboolReadMP3FramesReadNextCluster, ref m_intSignatureOffset, ref m_intOffsetInNextFrame, ref p_RawDataEndOffset);
                    }
                }
                //The file holds the ID3 header and tag ahead of its frames
                if (p_RawDataEndOffset != -1)
                    p_RawDataEndOffset += m_intTagLength;
                // Normally false, because the walk ends on a missing signature.
                // GenerateFileFromRawData treats false together with an end other than -1 as a
                // measured file.
                return m_boolReturn;
            }

            /// <summary>
            /// Tests for a frame signature at p_intSignatureOffset and decodes that frame's length
            /// from its header. It then either moves the offset to the next frame in this buffer,
            /// or sets p_boolReadNextCluster and stores where the next frame starts in the
            /// following cluster. Each frame length is added to p_longRawDataEndOffset. Returns
            /// false when no signature is found or when decoding throws.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadMP3Frames(ref byte[] p_byteDataBuffer, out bool p_boolReadNextCluster, ref int p_intSignatureOffset, ref int p_intOffsetInNextFrame, ref long p_longRawDataEndOffset)
            {
                Boolean m_boolReturn = false;

                p_boolReadNextCluster = false;
                try
                {
                    m_boolReturn = FileTypeSignatures.IsMP3SignatureFound(ref p_byteDataBuffer, p_intSignatureOffset);
                    if (m_boolReturn)
                    {
                        int m_intOffsetInNextFrame = 0;
                        // The header needs the bytes at offset + 1 and offset + 2, so a signature
                        // in the last two bytes of the buffer ends the walk.
                        if (p_intSignatureOffset >= p_byteDataBuffer.Length - 2) return false;


                        // Header bit fields. The second byte gives the version bit (bit 3) and two
                        // layer bits (bits 1 and 2). The third byte gives the bitrate index (high
                        // nibble), the sampling-rate index (bits 2 and 3) and the padding bit (bit
                        // 1).
                        byte m_bytFrequencyBitrateByteIndex = (byte)(p_byteDataBuffer[p_intSignatureOffset + 1] & 0x0F);
                        byte m_bytVersionBit = (byte)((p_byteDataBuffer[p_intSignatureOffset + 1] & 0x08) >> 3);// Perform bit masking and right shifting to get the bit value
                        byte m_bytLayerDescriptionBit = (byte)((m_bytFrequencyBitrateByteIndex & 0x06) >> 1);
                        byte m_bytCurrentBitRateIndex = (byte)((p_byteDataBuffer[p_intSignatureOffset + 2] & 0xF0) >> 4);
                        byte m_bytCurrentSamplingRateFrequencyIndex = (byte)((p_byteDataBuffer[p_intSignatureOffset + 2] & 0x0C) >> 2);
                        byte m_bytPaddingStatus = (byte)((p_byteDataBuffer[p_intSignatureOffset + 2] & 0x02) >> 1);

                        // Version and layer select the column of the bitrate table. The bitrate
                        // value found there is multiplied by 1,000 below.
                        int m_intBitRateFrequencyIndex = MP3Encoding.ObtainColumnIndexForBitrates(m_bytVersionBit, m_bytLayerDescriptionBit);

                        int m_intFrameBitRateValue = MP3Encoding.BitrateEncoding[m_bytCurrentBitRateIndex, m_intBitRateFrequencyIndex];
                        int m_intFrameSamplingRateFrequencyValue = MP3Encoding.FrequencyEncoding[m_bytCurrentSamplingRateFrequencyIndex, m_bytVersionBit];

                        // Frame length is 144 × bitrate × 1,000 / sampling rate in integer
                        // arithmetic, plus one byte when the frame is padded. Example: 128 and
                        // 44,100 give 18,432,000 / 44,100 = 417 bytes, or 418 when padded. A zero
                        // sampling rate from the table throws, is caught below and ends the walk.
                        if (m_bytPaddingStatus == 0)           //If frame is not padded
                        {
                            m_intOffsetInNextFrame = 144 * (m_intFrameBitRateValue * 1000) / m_intFrameSamplingRateFrequencyValue;
                        }
                        else
                        {
                            m_intOffsetInNextFrame = 144 * (m_intFrameBitRateValue * 1000) / m_intFrameSamplingRateFrequencyValue + m_bytPaddingStatus;
                        }

                        // The next frame lies inside this buffer, so only the offset moves.
                        // Example: a frame at 100 with length 417 in a 4,096-byte buffer puts the
                        // next signature at 517.
                        if ((p_intSignatureOffset + m_intOffsetInNextFrame) < p_byteDataBuffer.Length)
                        {
                            p_boolReadNextCluster = false;
                            p_intOffsetInNextFrame = 0;
                            p_intSignatureOffset = (p_intSignatureOffset + m_intOffsetInNextFrame);
                        }
                        else
                        {
                            // The next frame lies beyond this buffer. Its position in the
                            // following cluster is the frame length minus the bytes left here.
                            // Example: a frame at 3,900 with length 417 in 4,096 bytes leaves 196
                            // bytes here, so the next frame starts at 221 in the next cluster.
                            p_intOffsetInNextFrame = m_intOffsetInNextFrame - (p_byteDataBuffer.Length - p_intSignatureOffset);
                            p_intSignatureOffset = p_intOffsetInNextFrame;
                            p_boolReadNextCluster = true;
                        }
                        // Adds the length of the frame just measured, whichever branch ran.
                        p_longRawDataEndOffset = p_longRawDataEndOffset + (m_intOffsetInNextFrame);
                        m_boolReturn = true;
                    }
                    else
                        m_boolReturn = false;

                }
                catch (Exception ExceptionReadMP3Frames)
                {
                    ErrorLogger.Error(ExceptionReadMP3Frames);
                    m_boolReturn = false;
                    p_boolReadNextCluster = false;
                    return m_boolReturn;
                }
                return m_boolReturn;
            }

            #region RIFFBasedFiles(Audio/AVI)
            /// <summary>
            /// Reads the first cluster, takes the size from the header and passes it to the
            /// length-based overload, so the data run starts at the signature offset and spans that
            /// many bytes. A failed read or parse returns false with nothing set on the file.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadRIFFBasedFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {

                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadRIFFBasedFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadRIFFBasedFile)
                {
                    ErrorLogger.Error(ExceptionReadRIFFBasedFile);
                }

                return m_boolReturn;
            }

            /// <summary>
            /// Returns the little-endian 32-bit value at byte 4 plus Common.RIFFBASED8BYTEEXTRA.
            /// Example: bytes 24 00 00 00 give 36 plus that constant.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadRIFFBasedFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 4;

                    //Obtaining File size in the bytes
                    f_longFileSizeInBytes = System.BitConverter.ToInt32(f_byteDataBuffer, m_intOffset);

                    //Adding Header Signature length"
                    f_longFileSizeInBytes += Common.RIFFBASED8BYTEEXTRA;
                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadRIFFBasedFileSize)
                {
                    ErrorLogger.Error(ExceptionReadRIFFBasedFileSize);
                }
                return m_boolReturn;

            }
            #endregion

            #region BMPFile
            /// <summary>
            /// Same read-then-measure pattern as the RIFF reader: one cluster from the signature
            /// offset, the size from ReadBMPFileSize, then a run of that length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadBMPFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadBMPFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadBMPFile)
                {
                    ErrorLogger.Error(ExceptionReadBMPFile);
                }

                return m_boolReturn;
            }

            /// <summary>
            /// Takes the little-endian 32-bit value at byte 2 as the size and accepts it only from
            /// 0 to 20,971,520 bytes. Example: 36 00 0C 00 gives 786,486 and is accepted; a header
            /// that claims 30,000,000 returns false.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadBMPFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                long m_lngFileSizeGreaterThanThan20MB = 20971520;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 2;

                    //Obtaining File size in the bytes
                    f_longFileSizeInBytes = System.BitConverter.ToInt32(f_byteDataBuffer, m_intOffset);

                    if (f_longFileSizeInBytes < 0 || f_longFileSizeInBytes > m_lngFileSizeGreaterThanThan20MB)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadBMPFileSize)
                {
                    ErrorLogger.Error(ExceptionReadBMPFileSize);
                }
                return m_boolReturn;

            }
            #endregion

            #region PSTFile
            /// <summary>
            /// One cluster is read from the signature offset, ReadPSTFileSize supplies the size,
            /// and that size becomes the run length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadPSTFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadPSTFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadPSTFile)
                {
                    ErrorLogger.Error(ExceptionReadPSTFile);
                }


                return m_boolReturn;
            }

            /// <summary>
            /// Reads a signed little-endian 32-bit value at byte 184 and rejects it when negative,
            /// which keeps sizes at or below int.MaxValue. Example: 00 00 10 00 gives 1,048,576.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadPSTFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over to the file size field
                    m_intOffset += 184;

                    //Obtaining File size in the bytes
                    f_longFileSizeInBytes = System.BitConverter.ToInt32(f_byteDataBuffer, m_intOffset);

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadPSTFileSize)
                {
                    ErrorLogger.Error(ExceptionReadPSTFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region ReadMRWFile
            /// <summary>
            /// One cluster is read, ReadMRWFileSize computes the size from the header fields, and
            /// the size becomes the run length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadMRWFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadMRWFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionMRWFile)
                {
                    ErrorLogger.Error(ExceptionMRWFile);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Size is 8 + PRD size + rows × columns × bits / 8. The PRD size is a big-endian
            /// 32-bit value at byte 4, rows and columns are big-endian 16-bit values at bytes 24
            /// and 26, and the bits value is the single byte at 32. Example: PRD 20, 100 rows, 200
            /// columns and 12 bits give 8 + 20 + 240,000 / 8 = 30,028.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadMRWFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                long m_longPRDSize = 0;
                long m_longNumberOfRows = 0;
                long m_longNumberOfCols = 0;
                long m_longBitsPerBlock = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 4;

                    // Read the File Header PRD
                    m_longPRDSize = Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset);

                    // Move on to Raster Dimensions
                    m_intOffset += 20;

                    // Read the raster dimensions
                    m_longNumberOfRows = Utilities.BigEndianConverter.ToUInt16(f_byteDataBuffer, m_intOffset);
                    m_intOffset += 2;
                    m_longNumberOfCols = Utilities.BigEndianConverter.ToUInt16(f_byteDataBuffer, m_intOffset);
                    m_intOffset += 6;

                    // Read the PixelSize
                    m_longBitsPerBlock = Utilities.ByteReader.ReadByte(f_byteDataBuffer, m_intOffset);

                    // The multiplications run before the division by 8, so only the final step
                    // truncates. Example: 3 × 3 × 12 / 8 gives 13.
                    f_longFileSizeInBytes = ((8) + (m_longPRDSize) + (m_longNumberOfRows) * (m_longNumberOfCols) * (m_longBitsPerBlock) / (8));

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionMRWFileSize)
                {
                    ErrorLogger.Error(ExceptionMRWFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region ANIFILE
            /// <summary>
            /// One cluster is read, ReadANIFileSize supplies the size, and the size becomes the run
            /// length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadANIFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadANIFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadANIFile)
                {
                    ErrorLogger.Error(ExceptionReadANIFile);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Little-endian 32-bit chunk size at byte 4, plus 8 for the signature and the size
            /// field that come before the chunk data. Example: E8 03 00 00 gives 1,000 + 8 = 1,008.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadANIFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 4;

                    //Reading chunk Size
                    f_longFileSizeInBytes += (System.BitConverter.ToUInt32(f_byteDataBuffer, m_intOffset) + 8);

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadANIFileSize)
                {
                    ErrorLogger.Error(ExceptionReadANIFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region AUFILE
            /// <summary>
            /// One cluster is read, ReadAUFileSize supplies the size, and the size becomes the run
            /// length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadAUFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadAUFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadAUFile)
                {
                    ErrorLogger.Error(ExceptionReadAUFile);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Size is the big-endian data offset at byte 4 plus the big-endian data size at byte
            /// 8. Example: offset 24 and size 8,000 give 8,024.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadAUFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 4;

                    //Read Data Offset
                    f_longFileSizeInBytes += (Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset));

                    //Stepping over Data offset
                    m_intOffset += 4;
                    //Read Data Size
                    f_longFileSizeInBytes += (Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset));

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadAUFileSize)
                {
                    ErrorLogger.Error(ExceptionReadAUFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region SWFFILE
            /// <summary>
            /// One cluster is read, ReadSWFFileSize supplies the size, and the size becomes the run
            /// length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadSWFFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadSWFFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadSWFFile)
                {
                    ErrorLogger.Error(ExceptionReadSWFFile);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Uses the little-endian 32-bit length at byte 4 directly. Example: 40 9C 00 00 gives
            /// 40,000.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadSWFFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 4;

                    //Reading File Size
                    f_longFileSizeInBytes = System.BitConverter.ToUInt32(f_byteDataBuffer, m_intOffset);

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadSWFFileSize)
                {
                    ErrorLogger.Error(ExceptionReadSWFFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region AIFF
            /// <summary>
            /// Same pattern as the other readers, except that the size is parsed even when the read
            /// reports false. An exception inside the parse is caught there and yields false.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadAIFFFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    long m_longFileSize = 0;
                    m_boolReturn = ReadAIFFFileSize(ref m_bytDataBuffer, out m_longFileSize);
                    if (m_boolReturn)
                    {
                        m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                    }

                }
                catch (Exception ExceptionReadAIFFFile)
                {
                    ErrorLogger.Error(ExceptionReadAIFFFile);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Big-endian 32-bit chunk size at byte 4, plus 8 for the signature and the size field.
            /// Example: 00 00 27 10 gives 10,000 + 8 = 10,008.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadAIFFFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 4;

                    //Reading chunk Size
                    f_longFileSizeInBytes += (Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset) + 8);

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadAIFFFileSize)
                {
                    ErrorLogger.Error(ExceptionReadAIFFFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region CDR File
            /// <summary>
            /// This method reads the CDR File
            /// </summary>
            /// <param name="p_sysStorageReaderInstance"></param>
            /// <param name="p_longOffset"></param>
            /// <param name="p_longClusterSize"></param>
            /// <param name="p_objFileFromRaw"></param>
            /// <param name="p_intFileTypeID"></param>
            /// <param name="p_hashAllProcessedDiskOffsets"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadCDRFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // One cluster is read from the signature offset, and the size from ReadCDRFileSize
                // becomes the run length.
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadCDRFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadCDRFile)
                {
                    ErrorLogger.Error(ExceptionReadCDRFile);
                }
                return m_boolReturn;
            }
            /// <summary>
            /// This method reads the CDR File Size
            /// </summary>
            /// <param name="f_byteDataBuffer"></param>
            /// <param name="f_longFileSizeInBytes"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadCDRFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                // Little-endian chunk size at byte 4 plus 8, as for ANI files. Example: 10 27 00
                // 00 gives 10,008.
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over signature of the file
                    m_intOffset += 4;

                    //Reading chunk Size
                    f_longFileSizeInBytes += (System.BitConverter.ToUInt32(f_byteDataBuffer, m_intOffset) + 8);

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadCDRFileSize)
                {
                    ErrorLogger.Error(ExceptionReadCDRFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region VQF File
            /// <summary>
            /// This method reads the VQF File
            /// </summary>
            /// <param name="p_sysStorageReaderInstance"></param>
            /// <param name="p_longOffset"></param>
            /// <param name="p_longClusterSize"></param>
            /// <param name="p_objFileFromRaw"></param>
            /// <param name="p_intFileTypeID"></param>
            /// <param name="p_hashAllProcessedDiskOffsets"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadVQFFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // One cluster is read, and the size from ReadVQFFileSize becomes the run length.
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadVQFFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadCDRFile)
                {
                    ErrorLogger.Error(ExceptionReadCDRFile);
                }
                return m_boolReturn;
            }
            /// <summary>
            /// This method reads the VQF File Size
            /// </summary>
            /// <param name="f_byteDataBuffer"></param>
            /// <param name="f_longFileSizeInBytes"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadVQFFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                // Finds the first DSIZ marker in the buffer. The size is then the big-endian value
                // just after the marker, plus the big-endian value four bytes later, plus that
                // second value's position plus 4. Example: a marker at 40 gives offset 44; values
                // 5,000 at 44 and 12 at 48 give 5,000 + 12 + 48 + 4 = 5,064. With no marker the
                // offset stays 0, so the first eight bytes are read as the two values.
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;
                    // The bound keeps i + 3 inside the buffer for the four-byte comparison.
                    for (int i = 0; i < f_byteDataBuffer.Length - 4; i++)
                    {
                        if (f_byteDataBuffer[i] == 'D' && f_byteDataBuffer[i + 1] == 'S' && f_byteDataBuffer[i + 2] == 'I' && f_byteDataBuffer[i + 3] == 'Z')
                        {
                            m_intOffset = i + 4;
                            break;
                        }
                    }

                    //Reading chunk Size
                    f_longFileSizeInBytes += (Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset));
                    m_intOffset += 4;
                    f_longFileSizeInBytes += (Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset) + m_intOffset + 4);
                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadCDRFileSize)
                {
                    ErrorLogger.Error(ExceptionReadCDRFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region ISO File
            /// <summary>
            /// This method reads the ISO File
            /// </summary>
            /// <param name="p_sysStorageReaderInstance"></param>
            /// <param name="p_longOffset"></param>
            /// <param name="p_longClusterSize"></param>
            /// <param name="p_objFileFromRaw"></param>
            /// <param name="p_intFileTypeID"></param>
            /// <param name="p_hashAllProcessedDiskOffsets"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadISOFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // One cluster is read, and the size from ReadISOFileSize becomes the run length.
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadISOFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadCDRFile)
                {
                    ErrorLogger.Error(ExceptionReadCDRFile);
                }
                return m_boolReturn;
            }
            /// <summary>
            /// This method reads the ISO File Size
            /// </summary>
            /// <param name="f_byteDataBuffer"></param>
            /// <param name="f_longFileSizeInBytes"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadISOFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                // The little-endian 32-bit value at byte 80 is multiplied by 2,048, and 32,768 is
                // subtracted. Example: 1,000 gives 2,048,000 − 32,768 = 2,015,232. Any value below
                // 16 makes the result negative, and it is rejected.
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over to the volume size field
                    m_intOffset += 80;

                    //Reading File Size
                    f_longFileSizeInBytes += System.BitConverter.ToUInt32(f_byteDataBuffer, m_intOffset);

                    f_longFileSizeInBytes = f_longFileSizeInBytes * 2048 - 32768;

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadCDRFileSize)
                {
                    ErrorLogger.Error(ExceptionReadCDRFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region RA File
            /// <summary>
            /// This method reads the RA File
            /// </summary>
            /// <param name="p_sysStorageReaderInstance"></param>
            /// <param name="p_longOffset"></param>
            /// <param name="p_longClusterSize"></param>
            /// <param name="p_objFileFromRaw"></param>
            /// <param name="p_intFileTypeID"></param>
            /// <param name="p_hashAllProcessedDiskOffsets"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadRAFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // One cluster is read, and the size from ReadRAFileSize becomes the run length.
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadRAFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadRAFile)
                {
                    ErrorLogger.Error(ExceptionReadRAFile);
                }
                return m_boolReturn;
            }
            /// <summary>
            /// This method reads the RA File Size
            /// </summary>
            /// <param name="f_byteDataBuffer"></param>
            /// <param name="f_longFileSizeInBytes"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadRAFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                // Accepts only a buffer whose bytes 16 and 17 hold 234 and 96; anything else
                // returns false. The big-endian value at 18, plus 26, starts the size. One is then
                // added for each position from 22 up to where the bytes "lpc" begin, and one more
                // after that. Example: value 100 with "lpc" at 30 gives 126 + 8 + 1 = 135. With no
                // "lpc" in the buffer, the scan runs off the end, throws and returns false.
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;
                    if (f_byteDataBuffer[16] == 234 && f_byteDataBuffer[17] == 96)
                    {
                        m_intOffset = 18;

                        //Reading chunk Size
                        f_longFileSizeInBytes = Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset) + 4 + m_intOffset + 4;

                        //Stepping over to Find Extra Data limit
                        m_intOffset += 4;
                        while (!(f_byteDataBuffer[m_intOffset] == 108 && f_byteDataBuffer[m_intOffset + 1] == 112 && f_byteDataBuffer[m_intOffset + 2] == 99)) // "lpc"
                        {
                            f_longFileSizeInBytes++;
                            m_intOffset++;
                        }
                        f_longFileSizeInBytes++;

                        if (f_longFileSizeInBytes < 0)
                            return m_boolReturn;

                        m_boolReturn = true;
                    }
                }
                catch (Exception ExceptionReadRAFileSize)
                {
                    ErrorLogger.Error(ExceptionReadRAFileSize);
                }
                return m_boolReturn;
            }
            #endregion

            #region 7Z
            /// <summary>
            /// One cluster is read, and the size from Read7ZFileSizze becomes the run length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean Read7ZFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = Read7ZFileSizze(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionRAz)
                {
                    ErrorLogger.Error(ExceptionRAz);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Little-endian 32-bit value at byte 12, plus 16, plus 70. Example: 5,000 gives 5,086.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean Read7ZFileSizze(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over Signature & Data length
                    m_intOffset += 12;

                    f_longFileSizeInBytes = System.BitConverter.ToUInt32(f_byteDataBuffer, m_intOffset) + 16 + 70;

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionRA7ZFileSizze)
                {
                    ErrorLogger.Error(ExceptionRA7ZFileSizze);
                }
                return m_boolReturn;
            }
            #endregion

            #region RPM
            /// <summary>
            /// One cluster is read, and the size from ReadRPMFileSize becomes the run length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadRPMFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadRPMFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionRAz)
                {
                    ErrorLogger.Error(ExceptionRAz);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Big-endian 32-bit value at byte 332, plus 4,504. Example: 1,000 gives 5,504.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadRPMFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 0;

                    //Stepping over data length
                    m_intOffset += 332;

                    f_longFileSizeInBytes = Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset) + 4504;

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionRA7ZFileSizze)
                {
                    ErrorLogger.Error(ExceptionRA7ZFileSizze);
                }
                return m_boolReturn;
            }

            #endregion

            #region SQLite File
            /// <summary>
            /// One cluster is read, and the size from ReadSQLITEFileSize becomes the run length.
            /// Only the exception message is logged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadSQLITEFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadSQLITEFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadSQLITEFile)
                {
                    ErrorLogger.Error(ExceptionReadSQLITEFile.Message);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Multiplies the big-endian 16-bit value at byte 16 by the big-endian 32-bit value at
            /// byte 28. Example: 4,096 and 10 give 40,960. A zero in either field gives a size of
            /// 0, which is accepted.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadSQLITEFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 16;
                    f_longFileSizeInBytes = (Utilities.BigEndianConverter.ToUInt16(f_byteDataBuffer, m_intOffset) * (Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, m_intOffset + 12)));

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadSQLITEFileSize)
                {
                    ErrorLogger.Error(ExceptionReadSQLITEFileSize.Message);
                }
                return m_boolReturn;
            }
            #endregion

            #region NSF File
            /// <summary>
            /// One cluster is read, and the size from ReadNSFFileSize becomes the run length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadNSFFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadNSFFileSize(ref m_bytDataBuffer, out m_longFileSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadNSFFile)
                {
                    ErrorLogger.Error(ExceptionReadNSFFile.Message);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Little-endian 32-bit value read at byte 89, which is not a multiple of four, then
            /// multiplied by 65,536. Example: 3 gives 196,608.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadNSFFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    int m_intOffset = 89;
                    f_longFileSizeInBytes = System.BitConverter.ToUInt32(f_byteDataBuffer, m_intOffset);
                    //Multiplying by 65536 as pages.
                    f_longFileSizeInBytes = f_longFileSizeInBytes * 65536;

                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadNSFFileSize)
                {
                    ErrorLogger.Error(ExceptionReadNSFFileSize.Message);
                }
                return m_boolReturn;
            }
            #endregion

            #region MKV File
            /// <summary>
            /// One cluster is read, and the cluster-rounded size from ReadMKVFileSize becomes the
            /// run length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadMKVFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadMKVFileSize(ref m_bytDataBuffer, out m_longFileSize, p_longClusterSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadMKVFile)
                {
                    ErrorLogger.Error(ExceptionReadMKVFile.Message);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Searches the first 200 bytes for the byte pair 172,132 followed by a big-endian
            /// 32-bit value, or 172,131 followed by a big-endian 24-bit value; the first hit gives
            /// the size. The size is then rounded up to a cluster boundary, always adding a
            /// cluster. With 4,096-byte clusters, both 10,000 and 8,192 become 12,288. With no hit
            /// the size stays 0 and becomes one cluster.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadMKVFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes, long p_longClusterSize)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                try
                {
                    for (int i = 0; i < 200; i++)
                    {
                        if (f_byteDataBuffer[i] == 172 && f_byteDataBuffer[i + 1] == 132)
                        {
                            f_longFileSizeInBytes = Utilities.BigEndianConverter.ToUInt32(f_byteDataBuffer, i + 2);
                            break;
                        }
                        else if (f_byteDataBuffer[i] == 172 && f_byteDataBuffer[i + 1] == 131)
                        {
                            f_longFileSizeInBytes = Utilities.BigEndianReader.ReadUInt24(f_byteDataBuffer, i + 2);
                            break;
                        }
                    }
                    f_longFileSizeInBytes = f_longFileSizeInBytes / p_longClusterSize;
                    f_longFileSizeInBytes = (f_longFileSizeInBytes + 1) * p_longClusterSize;
                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadMKVFileSize)
                {
                    ErrorLogger.Error(ExceptionReadMKVFileSize.Message);
                }
                return m_boolReturn;
            }
            #endregion

            #region FTYP(mov,m4v,mp4,ts,m4a,3gp)
            /// <summary>
            /// The purpose of this method is read Famous MOV , M4V , MP4 , TS , M4A FIle
            /// </summary>
            /// <param name="p_sysStorageReaderInstance">Instance of logical reader</param>
            /// <param name="p_longOffset">Offset from where the signature has been found</param>
            /// <param name="p_longClusterSize">Cluster Size of the volume</param>
            /// <param name="p_objFileFromRaw">Reference to the input file</param>
            /// <param name="p_intFileTypeID">File Type ID</param>
            /// <param name="p_hashAllProcessedDiskOffsets">Processed File Disk Offset</param>
            /// <returns>File Further Processing available or not</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadFTYPBasedFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // Walks boxes from the start of the file. Each box begins with a big-endian 32-bit
                // size and a four-letter type. m_longOffset adds each size before the type is
                // tested, so it always points at the end of the current box relative to the file
                // start. The walk stops at the target box, whose end is the file length, or fails
                // after seven boxes. Example: a 32-byte first box followed by a 5,000-byte target
                // gives 5,032.
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                int m_intModuloValue = 0;
                long m_longReadOffset = 0;
                int m_intOffsetCounter = 0;
                long m_longOffset = 0;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        // FileTypeSignatures.m_isMOOV picks the target box: when it is set the
                        // walk looks for "mdat", otherwise for "moov".
                        if (FileTypeSignatures.m_isMOOV)
                        {
                            for (m_intModuloValue = 0; m_intModuloValue <= m_bytDataBuffer.Length - 4; )
                            {
                                m_intOffsetCounter++;
                                // At most seven boxes are examined, so a chain of zero-size boxes,
                                // which never advances m_longOffset, still ends with false.
                                if (m_intOffsetCounter > 7)
                                {
                                    m_boolReturn = false;
                                    break;
                                }
                                m_longOffset = m_longOffset + Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intModuloValue);
                                if (m_bytDataBuffer[m_intModuloValue + 4] == 'm' && m_bytDataBuffer[m_intModuloValue + 5] == 'd' && m_bytDataBuffer[m_intModuloValue + 6] == 'a' && m_bytDataBuffer[m_intModuloValue + 7] == 't')
                                {
                                    m_boolReturn = true;
                                    break;
                                }
                                else
                                {
                                    // adjust read position to absolute position in the current block
                                    m_intModuloValue = (int)(m_longOffset % p_longClusterSize);
                                    // advance stream to beginning of block of the offset
                                    m_longReadOffset = m_longOffset / p_longClusterSize;
                                    // The next box start is split into a cluster-aligned base,
                                    // which is read, and an index within that cluster. Example:
                                    // with 4,096-byte clusters, offset 5,032 reads the cluster
                                    // that begins 4,096 bytes past the start and continues at
                                    // index 936.
                                    m_longReadOffset = m_longReadOffset * p_longClusterSize;
                                    // directly use the stream here   
                                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset + m_longReadOffset, (int)p_longClusterSize);
                                }
                            }
                        }
                        else
                        {
                            for (m_intModuloValue = 0; m_intModuloValue <= m_bytDataBuffer.Length - 4; )
                            {
                                m_intOffsetCounter++;
                                if (m_intOffsetCounter > 7)
                                {
                                    m_boolReturn = false;
                                    break;
                                }
                                m_longOffset = m_longOffset + Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intModuloValue);
                                if (m_bytDataBuffer[m_intModuloValue + 4] == 'm' && m_bytDataBuffer[m_intModuloValue + 5] == 'o' && m_bytDataBuffer[m_intModuloValue + 6] == 'o' && m_bytDataBuffer[m_intModuloValue + 7] == 'v')
                                {
                                    m_boolReturn = true;
                                    break;
                                }
                                else
                                {
                                    // adjust read position to absolute position in the current block
                                    m_intModuloValue = (int)(m_longOffset % p_longClusterSize);
                                    // advance stream to beginning of block of the offset
                                    m_longReadOffset = m_longOffset / p_longClusterSize;
                                    m_longReadOffset = m_longReadOffset * p_longClusterSize;
                                    // directly use the stream here   
                                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset + m_longReadOffset, (int)p_longClusterSize);
                                }
                            }
                        };

                        m_intOffsetCounter = 0;
                    }
                    if (m_boolReturn)
                    {
                        // m_longOffset is a length from the start, so the length-based overload is
                        // used.
                        m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longOffset, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                    }
                }
                catch (Exception ExceptionReadMOVMP4PTSM4VFile)
                {
                    ErrorLogger.Error("Message" + ExceptionReadMOVMP4PTSM4VFile.Message + "Inner message" + ExceptionReadMOVMP4PTSM4VFile.InnerException);

                    m_boolReturn = false;
                    return m_boolReturn;
                }
                return m_boolReturn;
            }
            #endregion

            /// <summary>
            /// This method shall be called to construct Raw Office files
            /// </summary>
            /// <param name="p_sysStorageReaderInstance">StorageReader instance to read</param>
            /// <param name="p_longOffset">logical offset on the disk</param>
            /// <param name="p_longClusterSize">Cluster Size of the volume</param>
            /// <param name="f_longRawDataEnd">Out Parameter to get Total length of the file found</param>
            /// <param name="p_intFileTypeID">Out Parameter to parse File Type Identifier</param>
            /// <param name="p_objFileFromRaw">Reference to the input file</param>
            /// <param name="p_hashAllProcessedDiskOffsets">Processed Disk Offset of files</param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ConstructRawOfficeFiles(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, out long f_longRawDataEnd, ref int p_intFileTypeID, SysFile p_objFileFromRaw, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // Only the out strings of the compound-file reader are used: the author and the
                // application name. The end is then found with the incoming type's trailer and the
                // run is built from that absolute end.
                Boolean m_boolReturn = false;
                string m_strFileAuthor = string.Empty;
                string m_strOfficeApp = string.Empty;

                f_longRawDataEnd = -1;
                m_boolReturn = ReadRawOffice97_2003Files(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, out f_longRawDataEnd, out m_strFileAuthor, out m_strOfficeApp);

                // From GenerateFileFromRawData the incoming type is OfficeRaw, so this first
                // search uses that type's trailer.
                m_boolReturn = ValidateFileBounds(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_intFileTypeID, out f_longRawDataEnd, ref p_hashAllProcessedDiskOffsets);
                if (m_boolReturn)
                    m_boolReturn = ConvertRawDataClusterToDataRuns(p_objFileFromRaw, p_longOffset, f_longRawDataEnd, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);


                // The application name picks the specific type by substring, tested in the order
                // Word, PowerPoint, Excel. An empty name leaves the ID unchanged. Example:
                // "Microsoft Excel" gives XLS.
                if (m_strOfficeApp.Contains("Word"))
                    p_intFileTypeID = (int)FileTypeIDEnum.FileType.DOC;
                else if (m_strOfficeApp.Contains("PowerPoint"))
                    p_intFileTypeID = (int)FileTypeIDEnum.FileType.PPT;
                else if (m_strOfficeApp.Contains("Excel"))
                    p_intFileTypeID = (int)FileTypeIDEnum.FileType.XLS;

                // For XLS, or when no application matched, the trailer search runs again with the
                // current ID and the run is rebuilt, so the end comes from that type's trailer.
                if (p_intFileTypeID == ((int)FileTypeIDEnum.FileType.XLS) || p_intFileTypeID == ((int)FileTypeIDEnum.FileType.OfficeRaw))
                {
                    /*For reading nextFormat*/
                    m_boolReturn = ValidateFileBounds(p_sysStorageReaderInstance, p_longOffset, p_longClusterSize, p_intFileTypeID, out f_longRawDataEnd, ref p_hashAllProcessedDiskOffsets);
                    if (m_boolReturn)
                        m_boolReturn = ConvertRawDataClusterToDataRuns(p_objFileFromRaw, p_longOffset, f_longRawDataEnd, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                }

                // The name is the author, the counter and the lower-cased type name; an empty
                // author and counter 3 give 3.doc. GenerateFileFromRawData overwrites this name
                // when it reports success.
                string m_strFileName = ((FileTypeIDEnum.FileType)p_intFileTypeID).ToString();
                p_objFileFromRaw.Name = m_strFileAuthor + (S_intRawFilesIterator++) + "." + m_strFileName.ToLower();
                return m_boolReturn;
            }

            /// <summary>
            /// Reads the author and the application name from a compound document. The first
            /// directory sector number is the 32-bit value at byte 48 of the first cluster. Sector
            /// n lies (n + 1) × 512 bytes past the start, so sector 3 lies 2,048 bytes in. The
            /// directory gives the start sector and size of the SummaryInformation stream, which is
            /// located by the same rule and then parsed. The end offset is left at 0.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static Boolean ReadRawOffice97_2003Files(SysStorageReader p_sysStorageReaderInstance, long p_intOffset, long p_longClusterSize, out long p_longRawDataEndOffset, out string p_strFileAuthor, out string p_strOfficeApp)
            {
                p_longRawDataEndOffset = 0;
                p_strFileAuthor = string.Empty;
                p_strOfficeApp = string.Empty;
                Boolean m_boolReturn = false;
                byte[] m_byteDataBuffer = null;
                int m_intOffset = 0;
                long m_longPropertyStreamLength = 0;
                int m_intPropertyStreamOffset = 0;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_byteDataBuffer, p_intOffset, (int)p_longClusterSize);

                    if (m_boolReturn)
                    {
                        m_intOffset = 48;
                        int m_intFirstDirectorySectorLocation = System.BitConverter.ToInt32(m_byteDataBuffer, m_intOffset);      //Get the Directory sector

                        long m_longFirstDirectoryStreamOffset = (m_intFirstDirectorySectorLocation + 1) * 512;            // First directory stream offset

                        m_longFirstDirectoryStreamOffset += p_intOffset;

                        ParseCompoundFileDirectoryEntry(p_sysStorageReaderInstance, m_longFirstDirectoryStreamOffset, (int)p_longClusterSize, out m_intPropertyStreamOffset, out m_longPropertyStreamLength);

                        long m_longPropertyStreamOffset = (m_intPropertyStreamOffset + 1) * 512;              // Property Stream offset

                        m_longPropertyStreamOffset += p_intOffset;

                        // A zero length means the entry was not found, so both strings stay empty.
                        if (m_longPropertyStreamLength != 0)
                            ParsePropertySetStream(p_sysStorageReaderInstance, m_longPropertyStreamOffset, m_longPropertyStreamLength, out p_strFileAuthor, out p_strOfficeApp);

                        // True once the first cluster has been read, whether or not any metadata
                        // was found.
                        m_boolReturn = true;
                    }
                }
                catch (Exception ExceptionReadRawOffice97_2003Files)
                {
                    ErrorLogger.Error(ExceptionReadRawOffice97_2003Files);
                }

                return m_boolReturn;
            }

            /// <summary>
            /// Scans one cluster of 128-byte directory entries starting at Offset. Entries whose
            /// first two bytes are not 5 and 0 are skipped. For the others, a name is decoded from
            /// the next 38 bytes, and the first name equal to SummaryInformation supplies the start
            /// sector (32-bit, at entry byte 116) and the stream size (64-bit, at byte 120). Only
            /// entries inside that one cluster are examined. Returns the read result.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static Boolean ParseCompoundFileDirectoryEntry(SysStorageReader p_sysStorageReaderInstance, long Offset, int p_longClusterSize, out int p_PropertyStreamOffset, out long p_PropertyStreamLenght)
            {
                p_PropertyStreamLenght = 0;
                p_PropertyStreamOffset = 0;
                Boolean m_boolReturn = false;
                byte[] m_byteDataBuffer = null;
                int m_intOffset = 0;
                string m_strSummaryInformation = "SummaryInformation";
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_byteDataBuffer, Offset, p_longClusterSize);
                    while ((m_intOffset + 128) <= p_longClusterSize)
                  {
                    if (m_boolIsStopScan)
                    {
                      break;
                    }
                        if (m_byteDataBuffer[m_intOffset] != 5 || m_byteDataBuffer[m_intOffset + 1] != 0)
                        {
                            m_intOffset += 128;
                            continue;
                        }
                        else
                        {
                            // Deleting the zero bytes after decoding turns a name stored with zero
                            // bytes between its characters, plus zero padding, into plain text.
                            // Starting at entry byte 2 leaves out the character tested above.
                            string m_strEntryName = System.Text.Encoding.ASCII.GetString(m_byteDataBuffer, (m_intOffset + 2), 38).Replace("\0", "").Trim();
                            if (m_strEntryName.Equals(m_strSummaryInformation))
                            {
                                // m_intOffset moves from the start of the entry to its byte 116
                                // for the sector, then to byte 120 for the size.
                                m_intOffset += 116;
                                p_PropertyStreamOffset = BitConverter.ToInt32(m_byteDataBuffer, m_intOffset);
                                m_intOffset += 4;
                                p_PropertyStreamLenght = System.BitConverter.ToInt64(m_byteDataBuffer, m_intOffset);
                                break;
                            }
                            else
                            {
                                m_intOffset += 128;
                            }
                        }
                    }
                }
                catch (Exception ExceptionParseCompoundFileDirectoryEntry)
                {
                    ErrorLogger.Error(ExceptionParseCompoundFileDirectoryEntry);
                }

                return m_boolReturn;
            }

            /// <summary>
            /// Reads the whole property stream in one piece. The 32-bit value at byte 44 is the
            /// section offset, and the list of 8-byte ID and offset pairs starts 8 bytes into the
            /// section. ID 4 fills the author, and ID 18 fills the application name and stops the
            /// scan. Value offsets are relative to the section start. The scan also ends at the
            /// stream length or when the stop flag is set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static Boolean ParsePropertySetStream(SysStorageReader p_sysStorageReaderInstance, long p_longPropertySetOffset, long p_longPropertyStreamLength, out string p_strAuthor, out string p_strOfficeApp)
            {
                p_strAuthor = string.Empty;
                p_strOfficeApp = string.Empty;

                Boolean m_boolReturn = false;
                byte[] m_byteDataBuffer = null;
                int m_intOffset = 0;
                try
                {
                    // The 64-bit stream length from the directory entry is cast to int to size the
                    // read.
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_byteDataBuffer, p_longPropertySetOffset, (int)p_longPropertyStreamLength);
                    m_intOffset += 44;
                    int m_intPropertyOffset = BitConverter.ToInt32(m_byteDataBuffer, m_intOffset);
                    m_intOffset = m_intPropertyOffset;
                    m_intOffset += 8;
                    while (m_intOffset < p_longPropertyStreamLength)
                  {
                    if (m_boolIsStopScan)
                    {
                      break;
                    }
                        int l_intPropertyValue = 0;
                        if (m_byteDataBuffer[m_intOffset] == 18 && m_byteDataBuffer[m_intOffset + 1] == 0 && m_byteDataBuffer[m_intOffset + 2] == 0 && m_byteDataBuffer[m_intOffset + 3] == 0)         //Application Name
                        {
                            m_intOffset += 4;
                            l_intPropertyValue = System.BitConverter.ToInt32(m_byteDataBuffer, m_intOffset);
                            ReadPropertyValue(ref m_byteDataBuffer, m_intPropertyOffset, l_intPropertyValue, out p_strOfficeApp);
                            m_intOffset += 4;
                            break;
                        }
                        if (m_byteDataBuffer[m_intOffset] == 4 && m_byteDataBuffer[m_intOffset + 1] == 0 && m_byteDataBuffer[m_intOffset + 2] == 0 && m_byteDataBuffer[m_intOffset + 3] == 0)                      // Author
                        {
                            m_intOffset += 4;
                            l_intPropertyValue = System.BitConverter.ToInt32(m_byteDataBuffer, m_intOffset);
                            ReadPropertyValue(ref m_byteDataBuffer, m_intPropertyOffset, l_intPropertyValue, out p_strAuthor);
                            m_intOffset += 4;
                        }
                        // Moves on by one 8-byte pair.
                        m_intOffset += 8;
                    }
                    m_boolReturn = true;
                }
                catch (Exception ExceptionParsePropertySetStream)
                {
                    ErrorLogger.Error(ExceptionParsePropertySetStream);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Reads the property at section offset plus value offset. Only when its 32-bit type
            /// field is 30 is the following 32-bit length read, and that many bytes are decoded as
            /// ASCII, with zero bytes removed and whitespace trimmed. Example: type 30 and length 6
            /// holding "Word" and two zero bytes give "Word". Callers use only the out value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static Boolean ReadPropertyValue(ref byte[] f_byteDataBuffer, int f_intOffset, int f_intPropertyOffset, out string Value)
            {
                Value = string.Empty;
                Boolean m_boolReturn = false;
                int m_intNewOffset = f_intOffset + f_intPropertyOffset;

                try
                {
                    if (f_byteDataBuffer[m_intNewOffset] == 30 && f_byteDataBuffer[m_intNewOffset + 1] == 0 && f_byteDataBuffer[m_intNewOffset + 2] == 0 && f_byteDataBuffer[m_intNewOffset + 3] == 0)
                    {
                        m_intNewOffset += 4;                                        //Length of the string in bytes 
                        int m_intNoOfChars = BitConverter.ToInt32(f_byteDataBuffer, m_intNewOffset);
                        m_intNewOffset += 4;
                        Value = Encoding.ASCII.GetString(f_byteDataBuffer, m_intNewOffset, m_intNoOfChars).Replace("\0", "").Trim();         //Null Handling
                    }

                }
                catch (Exception ExceptionReadPropertyValue)
                {
                    ErrorLogger.Error(ExceptionReadPropertyValue);
                }
                return m_boolReturn;
            }

            #region TIFFB
            /// <summary>
            /// Measures a big-endian TIFF-family file from the first IFD offset, the 32-bit value
            /// at byte 4. When that offset is not 8, the size is the end of that IFD rounded up to
            /// a cluster, plus one more cluster when the following cluster does not begin with
            /// eight zero bytes. When it is 8, the file ends at the value under byte pair 1,17 plus
            /// the value under 1,23; when those are arrays, the last element of each is used
            /// instead.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadTIFFBFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        int m_intOffset = 4;
                        long m_longStripOffset = 0;
                        long m_longSubIFDOffset = 0;
                        long m_longIFDOffset = 0;
                        long m_longTypeOfValue = 0;
                        long volumeOffset = 0;
                        long m_longOffset = 0;
                        long m_longCount = 0;
                        long m_longRelativeOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        long tempIFDOffset = 0;

                        // The IFD lies beyond byte 8. Its offset is split into a cluster-aligned
                        // base and an index within that cluster, and two clusters are read from
                        // the base so that an IFD crossing a cluster boundary is still in the
                        // buffer.
                        if (m_longRelativeOffset != 8)
                        {
                            tempIFDOffset = m_longRelativeOffset % p_longClusterSize;
                            m_longRelativeOffset = m_longRelativeOffset / p_longClusterSize;
                            m_longRelativeOffset = m_longRelativeOffset * p_longClusterSize;
                            volumeOffset = p_longOffset + m_longRelativeOffset;
                            m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, volumeOffset, (int)p_longClusterSize * 2);
                            int m_intNumOfIFD = Utilities.BigEndianConverter.ToUInt16(m_bytDataBuffer, (int)tempIFDOffset);
                            // The IFD end is base + 4 + index + 2 + 12 × entry count, rounded up
                            // by adding a cluster. Example: IFD offset 10,000 with 4,096-byte
                            // clusters gives base 8,192 and index 1,808; 10 entries give 8,192 + 4
                            // + 1,808 + 122 = 10,126, rounded to 12,288.
                            m_longFileSize = m_longRelativeOffset + 4 + tempIFDOffset + (2 + (12) * (Utilities.BigEndianConverter.ToUInt16(m_bytDataBuffer, (int)tempIFDOffset)));
                            m_longFileSize = m_longFileSize / p_longClusterSize;
                            m_longFileSize++;
                            m_longFileSize *= p_longClusterSize;
                            volumeOffset = p_longOffset + m_longFileSize;
                            // Reads the cluster at that size. If it does not start with eight zero
                            // bytes, the size grows by one more cluster, for example from 12,288
                            // to 16,384. The while body exits on its first pass either way.
                            m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, volumeOffset, (int)p_longClusterSize);
                            if (m_boolReturn)
                            {
                                int K = 0;
                                while (K < p_longClusterSize / 4)
                                {
                                    if (m_bytDataBuffer[K] == 0 && m_bytDataBuffer[K + 1] == 0 && m_bytDataBuffer[K + 2] == 0 && m_bytDataBuffer[K + 3] == 0 && m_bytDataBuffer[K + 4] == 0 && m_bytDataBuffer[K + 5] == 0 && m_bytDataBuffer[K + 6] == 0 && m_bytDataBuffer[K + 7] == 0)
                                    {
                                        m_longFileSize = m_longFileSize;
                                        break;
                                    }
                                    m_longFileSize = m_longFileSize / p_longClusterSize;
                                    m_longFileSize++;
                                    m_longFileSize *= p_longClusterSize;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // First IFD at byte 8. The first 401 bytes are searched for the byte
                            // pair 1,74 with type 4. The 32-bit value eight bytes past the pair is
                            // an offset within the first cluster, and the 32-bit value four bytes
                            // past that offset gives a further directory position, whose aligned
                            // base is read as two clusters.
                            for (int l = 0; l <= 400; l++)
                            {
                                if (m_bytDataBuffer[l] == 1 && m_bytDataBuffer[l + 1] == 74)
                                {
                                    l = l + 2;
                                    m_longTypeOfValue = Utilities.BigEndianConverter.ToUInt16(m_bytDataBuffer, l);
                                    if (m_longTypeOfValue == 4)
                                    {
                                        l = l + 6;
                                        m_longIFDOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, l);
                                        l = (int)m_longIFDOffset + 4;
                                        m_longIFDOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, l);
                                        tempIFDOffset = m_longIFDOffset % p_longClusterSize;
                                        m_longIFDOffset = m_longIFDOffset / p_longClusterSize;
                                        m_longIFDOffset = m_longIFDOffset * p_longClusterSize;
                                        volumeOffset = p_longOffset + m_longIFDOffset;
                                        m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, volumeOffset, (int)p_longClusterSize * 2);
                                        break;
                                    }
                                }
                            }
                            // Scans bytes 8 to 249 of the current buffer for the pairs 1,17 and
                            // 1,23 with type 4, reading each entry's count and value. The count
                            // times 4 is the byte size of that entry's array of 32-bit values.
                            for (int m = 8; m < 250; m++)
                            {
                                if (m_bytDataBuffer[m] == 1 && m_bytDataBuffer[m + 1] == 17)
                                {
                                    m = m + 2;
                                    m_longTypeOfValue = Utilities.BigEndianConverter.ToUInt16(m_bytDataBuffer, m);
                                    if (m_longTypeOfValue == 4)
                                    {
                                        m = m + 2;
                                        m_longCount = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                        m = m + 4;
                                        m_longStripOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                        m_longSubIFDOffset = m_longCount * 4;
                                    }
                                }
                                if (m_bytDataBuffer[m] == 1 && m_bytDataBuffer[m + 1] == 23)
                                {
                                    m = m + 2;
                                    m_longTypeOfValue = Utilities.BigEndianConverter.ToUInt16(m_bytDataBuffer, m);
                                    if (m_longTypeOfValue == 4)
                                    {
                                        m = m + 2;
                                        m_longCount = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                        m = m + 4;
                                        m_longOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                        m_longSubIFDOffset = m_longCount * 4;
                                    }
                                }
                            }
                            // Re-reads from the file start, far enough to cover the array that
                            // begins at m_longOffset.
                            m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)(m_longOffset + m_longSubIFDOffset));
                            // With a single element, the size is the value under 1,17 plus the
                            // value under 1,23; for example 2,048 and 50,000 give 52,048. With
                            // several elements, the last of each array is read at value + count ×
                            // 4 − 4, and the two are added. Example: arrays at 300 and 400 with 3
                            // elements read bytes 308 and 408.
                            if (m_longCount == 1)
                            {
                                m_longFileSize = m_longStripOffset + m_longOffset;
                            }
                            else
                            {
                                m_longFileSize = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, (int)(m_longStripOffset + (m_longSubIFDOffset - 4))) + Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, (int)(m_longOffset + (m_longSubIFDOffset - 4)));
                            }
                        }
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionTIFFB)
                {
                    ErrorLogger.Error(ExceptionTIFFB.Message);
                }
                return m_boolReturn;
            }
            #endregion

            #region TIFFL
            /// <summary>
            /// Little-endian counterpart of ReadTIFFBFile. Values are read with BitConverter, and
            /// each byte pair is reversed: 74,1, 17,1 and 23,1. The IFD branch also requires an
            /// offset of at least 256 and skips the check of the following cluster. The entry scan
            /// starts 8 bytes past the in-cluster IFD index.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadTIFFLFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        int m_intOffset = 4;
                        long m_longStripOffset = 0;
                        long m_longSubIFDOffset = 0;
                        long m_longIFDOffset = 0;
                        long m_longTypeOfValue = 0;
                        long volumeOffset = 0;
                        long m_longOffset = 0;
                        long m_longCount = 0;
                        long m_longRelativeOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        long tempIFDOffset = 0;

                        // Example: IFD offset 10,000 with 4,096-byte clusters and 10 entries gives
                        // 12,288, as in the big-endian reader. An offset from 9 to 255 takes the
                        // search branch instead.
                        if ((m_longRelativeOffset != 8) && (m_longRelativeOffset >= 256))
                        {
                            tempIFDOffset = m_longRelativeOffset % p_longClusterSize;
                            m_longRelativeOffset = m_longRelativeOffset / p_longClusterSize;
                            m_longRelativeOffset = m_longRelativeOffset * p_longClusterSize;
                            volumeOffset = p_longOffset + m_longRelativeOffset;
                            m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, volumeOffset, (int)p_longClusterSize * 2);
                            m_longFileSize = m_longRelativeOffset + 4 + tempIFDOffset + (2 + (12) * (System.BitConverter.ToUInt16(m_bytDataBuffer, (int)tempIFDOffset)));
                            m_longFileSize = m_longFileSize / p_longClusterSize;
                            m_longFileSize++;
                            m_longFileSize *= p_longClusterSize;
                        }
                        else
                        {
                            for (int l = 0; l <= 400; l++)
                            {
                                if (m_bytDataBuffer[l] == 74 && m_bytDataBuffer[l + 1] == 1)
                                {
                                    l = l + 2;
                                    m_longTypeOfValue = System.BitConverter.ToUInt16(m_bytDataBuffer, l);
                                    if (m_longTypeOfValue == 4)
                                    {
                                        l = l + 6;
                                        m_longIFDOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, l);
                                        l = (int)m_longIFDOffset + 4;
                                        m_longIFDOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, l);
                                        tempIFDOffset = m_longIFDOffset % p_longClusterSize;
                                        m_longIFDOffset = m_longIFDOffset / p_longClusterSize;
                                        m_longIFDOffset = m_longIFDOffset * p_longClusterSize;
                                        volumeOffset = p_longOffset + m_longIFDOffset;
                                        m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, volumeOffset, (int)p_longClusterSize * 2);
                                        break;
                                    }
                                }
                            }
                            // The scan window follows the IFD index. With index 1,808 it covers
                            // bytes 1,816 to 2,057 of the two-cluster buffer.
                            for (int m = (int)tempIFDOffset + 8; m < 250 + tempIFDOffset; m++)
                            {
                                if (m_bytDataBuffer[m] == 17 && m_bytDataBuffer[m + 1] == 1)
                                {
                                    m = m + 2;
                                    m_longTypeOfValue = System.BitConverter.ToUInt16(m_bytDataBuffer, m);
                                    if (m_longTypeOfValue == 4)
                                    {
                                        m = m + 2;
                                        m_longCount = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                        m = m + 4;
                                        m_longStripOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                        m_longSubIFDOffset = m_longCount * 4;
                                    }
                                }
                                // Unlike the 17,1 entry, this entry is taken without checking its
                                // type value.
                                if (m_bytDataBuffer[m] == 23 && m_bytDataBuffer[m + 1] == 1)
                                {
                                    m = m + 2;        //To Skip Number of Entry (Tag ID)
                                    m_longTypeOfValue = System.BitConverter.ToUInt16(m_bytDataBuffer, m);
                                    m = m + 2;
                                    m_longCount = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                    m = m + 4;
                                    m_longOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                    m_longSubIFDOffset = m_longCount * 4;
                                }
                            }
                            m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)(m_longOffset + m_longSubIFDOffset));
                            // Same size rule as the big-endian reader, with the values read
                            // little-endian.
                            if (m_longCount == 1)
                            {
                                m_longFileSize = m_longStripOffset + m_longOffset;
                            }
                            else
                            {
                                m_longFileSize = System.BitConverter.ToUInt32(m_bytDataBuffer, (int)(m_longStripOffset + (m_longSubIFDOffset - 4))) + System.BitConverter.ToUInt32(m_bytDataBuffer, (int)(m_longOffset + (m_longSubIFDOffset - 4)));
                            }

                        }
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionTIFFB)
                {
                    ErrorLogger.Error(ExceptionTIFFB.Message);
                }
                return m_boolReturn;
            }
            #endregion

            #region CR2B
            /// <summary>
            /// Big-endian variant. The 32-bit value at byte 12 locates a directory, whose
            /// cluster-aligned base is read as two clusters. The 250 bytes from the in-cluster
            /// index are searched for the byte pairs 1,17 and 1,23 with type 4. The size then
            /// follows the same rule as the TIFF readers: value plus value for a single element, or
            /// the sum of the last element of each array.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadCR2BFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;                        
                        int m_intOffset = 12;

                        long m_longSubIFDOffset = 0;
                        long m_longIFDOffset = 0;
                        long m_longTypeOfValue = 0;
                        long m_longCR2SubOffset = 0;
                        long m_longOffset = 0;
                        long m_longCount = 0;
                        long m_longRelativeOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        // m_longWholePart holds the remainder within the cluster and is used as
                        // the scan start. Example: 20,000 with 4,096-byte clusters gives base
                        // 16,384 and a scan start of 3,616.
                        long m_longWholePart = m_longRelativeOffset % p_longClusterSize;
                        m_longRelativeOffset = m_longRelativeOffset / p_longClusterSize;
                        m_longRelativeOffset = m_longRelativeOffset * p_longClusterSize;
                        m_longCR2SubOffset = p_longOffset + m_longRelativeOffset;

                        m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, m_longCR2SubOffset, (int)p_longClusterSize * 2);
                        for (int m = (int)m_longWholePart; m < m_longWholePart + 250; m++)
                        {
                            if (m_bytDataBuffer[m] == 1 && m_bytDataBuffer[m + 1] == 17)
                            {
                                m = m + 2;
                                m_longTypeOfValue = Utilities.BigEndianConverter.ToUInt16(m_bytDataBuffer, m);
                                if (m_longTypeOfValue == 4)
                                {
                                    m = m + 2;
                                    m_longCount = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                    m = m + 4;
                                    m_longIFDOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                    m_longSubIFDOffset = m_longCount * 4;
                                }
                            }
                            if (m_bytDataBuffer[m] == 1 && m_bytDataBuffer[m + 1] == 23)
                            {
                                m = m + 2;
                                m_longTypeOfValue = Utilities.BigEndianConverter.ToUInt16(m_bytDataBuffer, m);
                                if (m_longTypeOfValue == 4)
                                {
                                    m = m + 2;
                                    m_longCount = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                    m = m + 4;
                                    m_longOffset = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m);
                                    m_longSubIFDOffset = m_longCount * 4;
                                }
                            }
                        }
                        m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)(m_longOffset + m_longSubIFDOffset));
                        if (m_longCount == 1)
                        {
                            m_longFileSize = m_longIFDOffset + m_longOffset;
                        }
                        else
                        {
                            m_longFileSize = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, (int)(m_longIFDOffset + (m_longSubIFDOffset - 4))) + Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, (int)(m_longOffset + (m_longSubIFDOffset - 4)));
                        }
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionCR2B)
                {
                    ErrorLogger.Error(ExceptionCR2B.Message);
                }
                return m_boolReturn;
            }
            #endregion

            #region CR2L
            /// <summary>
            /// Little-endian twin of ReadCR2BFile. It reads values with BitConverter, tests the
            /// reversed pairs 17,1 and 23,1, and applies the same size rule.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadCR2LFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        int m_intOffset = 12;

                        long m_longSubIFDOffset = 0;
                        long m_longIFDOffset = 0;
                        long m_longTypeOfValue = 0;
                        long m_longCR2SubOffset = 0;
                        long m_longOffset = 0;
                        long m_longCount = 0;
                        long m_longRelativeOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        // Example: 20,000 with 4,096-byte clusters gives base 16,384 and a scan
                        // start of 3,616.
                        long m_longWholePart = m_longRelativeOffset % p_longClusterSize;
                        m_longRelativeOffset = m_longRelativeOffset / p_longClusterSize;
                        m_longRelativeOffset = m_longRelativeOffset * p_longClusterSize;
                        m_longCR2SubOffset = p_longOffset + m_longRelativeOffset;

                        m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, m_longCR2SubOffset, (int)p_longClusterSize * 2);
                        for (int m = (int)m_longWholePart; m < m_longWholePart + 250; m++)
                        {
                            if (m_bytDataBuffer[m] == 17 && m_bytDataBuffer[m + 1] == 1)
                            {
                                m = m + 2;
                                m_longTypeOfValue = System.BitConverter.ToUInt16(m_bytDataBuffer, m);
                                if (m_longTypeOfValue == 4)
                                {
                                    m = m + 2;
                                    m_longCount = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                    m = m + 4;
                                    m_longIFDOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                    m_longSubIFDOffset = m_longCount * 4;
                                }
                            }
                            if (m_bytDataBuffer[m] == 23 && m_bytDataBuffer[m + 1] == 1)
                            {
                                m = m + 2;
                                m_longTypeOfValue = System.BitConverter.ToUInt16(m_bytDataBuffer, m);
                                if (m_longTypeOfValue == 4)
                                {
                                    m = m + 2;
                                    m_longCount = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                    m = m + 4;
                                    m_longOffset = System.BitConverter.ToUInt32(m_bytDataBuffer, m);
                                    m_longSubIFDOffset = m_longCount * 4;
                                }
                            }
                        }

                        m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)(m_longOffset + m_longSubIFDOffset));
                        if (m_longCount == 1)
                        {
                            m_longFileSize = m_longIFDOffset + m_longOffset;
                        }
                        else
                        {

                            m_longFileSize = System.BitConverter.ToUInt32(m_bytDataBuffer, (int)(m_longIFDOffset + (m_longSubIFDOffset - 4))) + System.BitConverter.ToUInt32(m_bytDataBuffer, (int)(m_longOffset + (m_longSubIFDOffset - 4)));
                        }
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionCR2L)
                {
                    ErrorLogger.Error(ExceptionCR2L.Message);
                }
                return m_boolReturn;
            }
            #endregion

            #region DBX File
            /// <summary>
            /// One cluster is read, and the size from ReadDBXFileSize becomes the run length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadDBXFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = 0;
                        m_boolReturn = ReadDBXFileSize(ref m_bytDataBuffer, out m_longFileSize, p_longClusterSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadDBXFile)
                {
                    ErrorLogger.Error(ExceptionReadDBXFile.Message);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Uses the little-endian 32-bit value at byte 124 directly as the size. Example: 00 00
            /// 01 00 gives 65,536.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadDBXFileSize(ref byte[] f_byteDataBuffer, out long f_longFileSizeInBytes, long p_longClusterSize)
            {
                Boolean m_boolReturn = false;
                f_longFileSizeInBytes = 0;
                int m_intOffset = 124;  //Offset for Signature + FileSize
                try
                {
                    f_longFileSizeInBytes = System.BitConverter.ToUInt32(f_byteDataBuffer, m_intOffset);
                    if (f_longFileSizeInBytes < 0)
                        return m_boolReturn;

                    m_boolReturn = true;
                }
                catch (Exception ExceptionReadDBXFileSize)
                {
                    ErrorLogger.Error(ExceptionReadDBXFileSize.Message);
                }
                return m_boolReturn;
            }
            #endregion
            #region ICO FIle
            /// <summary>
            /// Takes the little-endian 32-bit value at byte 14 and rounds it up to whole clusters,
            /// always adding one cluster. With 4,096-byte clusters, 1,150 gives 4,096, and exactly
            /// 4,096 gives 8,192.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ReadICOFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                bool m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    if (m_boolReturn)
                    {
                        long m_longFileSize = System.BitConverter.ToUInt32(m_bytDataBuffer, 14);
                        long m_longTempSize = m_longFileSize / p_longClusterSize + 1;
                        m_longFileSize = m_longTempSize * p_longClusterSize;
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadICOFile)
                {
                    ErrorLogger.Error(ExceptionReadICOFile.Message);
                }
                return m_boolReturn;
            }
            #endregion ICO FIle

            #region RAFF
            /// <summary>
            /// Size is the sum of four big-endian 32-bit values at bytes 84, 88, 96 and 104.
            /// Example: 100, 200, 3,000 and 50 give 3,350.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ReadRAFFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)p_longClusterSize);
                    int m_intOffset = 0;
                    if (m_boolReturn)
                    {
                        m_intOffset = 84;
                        long m_longPDataSize = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        m_intOffset += 4;
                        long m_longVersionSize = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        m_intOffset += 8;
                        long m_longContentSize = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        m_intOffset += 8;
                        long m_longTailerSize = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        long m_longFileSize = m_longPDataSize + m_longVersionSize + m_longContentSize + m_longTailerSize;
                        m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                    }
                }
                catch (Exception ExceptionReadRAFFFile)
                {
                    ErrorLogger.Error(ExceptionReadRAFFFile.Message);
                }
                return m_boolReturn;
            }
            #endregion RAFF

            #region PAT FIle
            /// <summary>
            /// Reads 2 MiB (2,097,152 bytes) at once, so the whole entry table must lie within that
            /// window. The big-endian count at byte 6 sets how many entries are walked, starting at
            /// byte 10. Each entry's data length is summed, and the total is rounded up to whole
            /// clusters, always adding one. Example: entries of 3,000 and 2,000 bytes with
            /// 4,096-byte clusters give 5,000, rounded to 8,192.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ReadPATFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, (int)2 * 1024 * 1024);
                    if (m_boolReturn)
                    {
                        int m_intOffset = 6;
                        long m_longFileSize = 0;
                        long m_longNumberOfTableEntry = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                        long[] m_longTableEntry = new long[m_longNumberOfTableEntry];
                        m_intOffset += 4;
                        for (int i = 0; i < m_longNumberOfTableEntry; i++)
                        {
                            // For each entry: skip 12 bytes; skip twice the 32-bit count found
                            // there, plus its own 4 bytes; skip a length byte plus that many
                            // bytes; skip 4 more bytes; then read the 32-bit data length, which is
                            // summed and skipped together with its data.
                            m_intOffset += 12;
                            m_intOffset += Utilities.BigEndianConverter.ToInt32(m_bytDataBuffer, m_intOffset) * 2;
                            m_intOffset += 4;
                            m_intOffset += m_bytDataBuffer[m_intOffset] + 1;
                            m_intOffset += 4;
                            m_longTableEntry[i] = Utilities.BigEndianConverter.ToUInt32(m_bytDataBuffer, m_intOffset);
                            m_longFileSize += m_longTableEntry[i];
                            m_intOffset += 4;
                            m_intOffset += (int)m_longTableEntry[i];
                        }
                        long m_longTempSize = m_longFileSize / p_longClusterSize + 1;
                        m_longFileSize = m_longTempSize * p_longClusterSize;
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, m_longFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadPATFile)
                {
                    ErrorLogger.Error(ExceptionReadPATFile.Message);
                }
                return m_boolReturn;
            }
            #endregion PAT File

            #region CAB FIle
            /// <summary>
            /// Reads 2 MiB and takes the signed 32-bit size at byte 8. When the 16-bit value at
            /// byte 30 is 4, the size becomes the 32-bit value at byte 44, plus the 32-bit value at
            /// byte 48 only when the byte-44 value equals the first size. Examples: size 5,000,
            /// flag 4, byte-44 value 5,000 and byte-48 value 20 give 5,020; a byte-44 value of
            /// 6,000 gives 6,000; any other flag keeps 5,000.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ReadCABFile(SysStorageReader p_sysStorageReaderInstance, long p_longOffset, long p_longClusterSize, SysFile p_objFileFromRaw, int p_intFileTypeID, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                byte[] m_bytDataBuffer = null;
                try
                {
                    m_boolReturn = p_sysStorageReaderInstance.Read(out m_bytDataBuffer, p_longOffset, 2 * 1024 * 1024);
                    if (m_boolReturn)
                    {
                        int m_intOffset = 8;
                        long cabFileSize = System.BitConverter.ToInt32(m_bytDataBuffer, m_intOffset);
                        m_intOffset = 30;
                        int baseFileCheck = System.BitConverter.ToInt16(m_bytDataBuffer, m_intOffset);

                        if (baseFileCheck == 4)
                        {
                            m_intOffset = 44;
                            long baseCabSize = System.BitConverter.ToInt32(m_bytDataBuffer, m_intOffset);
                            long cabReserveHeaderSize = 0;
                            m_intOffset += 4;
                            if (cabFileSize == baseCabSize)
                            {
                                cabReserveHeaderSize = System.BitConverter.ToInt32(m_bytDataBuffer, m_intOffset);
                                // The assignment after this block rebuilds the size from the
                                // byte-44 value and the reserve, so this sum does not survive.
                                cabFileSize += cabReserveHeaderSize;
                            }
                            cabFileSize = baseCabSize + cabReserveHeaderSize;
                        }
                        if (m_boolReturn)
                        {
                            m_boolReturn = ConvertRawDataClusterToDataRuns(p_intFileTypeID, p_objFileFromRaw, p_longOffset, cabFileSize, p_longClusterSize, ref p_hashAllProcessedDiskOffsets);
                        }
                    }
                }
                catch (Exception ExceptionReadCABFile)
                {
                    ErrorLogger.Error(ExceptionReadCABFile.Message);
                }
                return m_boolReturn;
            }
            #endregion CAB File

            /// <summary>
            /// This function after finding file type tries to determine the end of the file until a threshold 
            /// </summary>
            /// <param name="p_sysStorageReaderInstance">Storage Reader instance used for reading buffers</param>
            /// <param name="p_intOffset">Offset to start search for trailer</param>
            /// <param name="p_intClusterSize">Cluster Size of the volume</param>
            /// <param name="p_intFileTypeID">File Type ID</param>
            /// <param name="p_RawDataEndOffset">Out parameter to get Total Length of File</param>
            /// <param name="p_hashAllProcessedDiskOffsets">Processed Disk offset hashset</param>
            /// <returns> If end of file determined ! Then Returns true</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ValidateFileBounds(SysStorageReader p_sysStorageReaderInstance, long p_intOffset, long p_intClusterSize, int p_intFileTypeID, out long p_RawDataEndOffset, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // Searches forward one cluster at a time for the type's trailer. The limit is
                // 20,971,520 bytes for OGG and FLAC and ConfigurationSettings.MaxSizeForCarving
                // for any other type. The end is the start plus the whole clusters passed plus the
                // in-cluster offset from CheckTrailerSignature. Example: start 1,000,000,
                // 4,096-byte clusters and a trailer at 100 in the third cluster give 1,000,000 +
                // 8,192 + 100 = 1,008,292. A failed read skips that cluster.
                p_RawDataEndOffset = -1;
                Boolean m_boolReturn = false;
                byte[] m_byteDataBuffer = null;
                int m_intOffset = 0;
                int m_intCounter = 0;
                long m_longSkipOffset = p_intOffset;
                try
                {
                    //Thumbnail size
                    long m_longThumbnalSize = 0;
                    if (p_intFileTypeID == (int)FileTypeIDEnum.FileType.OGG || p_intFileTypeID == (int)FileTypeIDEnum.FileType.FLAC)
                        m_longThumbnalSize = 20971520;
                    else
                        m_longThumbnalSize = ConfigurationSettings.MaxSizeForCarving;

                    // With a 20,971,520-byte limit and 4,096-byte clusters, at most 5,120 clusters
                    // are read.
                    while (m_intCounter * p_intClusterSize < m_longThumbnalSize)
                  {
                    // A stop request ends the search with false and an end of -1.
                    if (m_boolIsStopScan)
                    {
                      break;
                    }
                        int intTrailerType = -1;
                        m_boolReturn = p_sysStorageReaderInstance.Read(out m_byteDataBuffer, p_intOffset, (int)p_intClusterSize);
                        if (m_boolReturn)
                        {
                            m_boolReturn = FileTypeSignatures.CheckTrailerSignature(p_intFileTypeID, ref m_byteDataBuffer, out m_intOffset);
                            if (m_boolReturn)
                            {
                                // m_longSkipOffset keeps the original start, because p_intOffset
                                // advances on each pass.
                                p_RawDataEndOffset = m_longSkipOffset + (m_intCounter * p_intClusterSize + m_intOffset);
                                break;
                            }
                        }
                        m_intCounter++;
                        p_intOffset += p_intClusterSize;
                    }

                }
                catch (Exception ExpValidateFileBounds)
                {
                    ErrorLogger.Error(ExpValidateFileBounds);
                    return m_boolReturn;
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Creates VMReader stream for form Raw file using Logical Offset
            /// </summary>
            /// <param name="p_objFileFromRaw"></param>
            /// <param name="p_longOffset"></param>
            /// <param name="p_longRawDataEnd"></param>
            /// <param name="p_longDiskClusterSize"></param>
            /// <param name="p_hashAllProcessedDiskOffsets"></param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ConvertRawDataClusterToDataRuns(SysFile p_objFileFromRaw, long p_longOffset, long p_longRawDataEnd, long p_longDiskClusterSize, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                // This overload takes an absolute end. The single run starts at p_longOffset with
                // length end minus start, and both file sizes get that length. Example: start
                // 1,000,000 and end 1,008,292 give 8,292 bytes. The run list replaces any list the
                // file already had.
                Boolean m_boolReturn = false;
                long m_longAdjustedSize = p_longRawDataEnd - p_longOffset;
                try
                {
                    List<DataRunAttribute> m_lstDataRunAttributes = new List<DataRunAttribute>();
                    DataRunAttribute m_objNewDataRun = new DataRunAttribute();
                    m_objNewDataRun.VCNOffset = p_longOffset;
                    m_objNewDataRun.ClusterLength = p_longRawDataEnd - p_longOffset;
                    if (m_lstDataRunAttributes == null)
                        m_lstDataRunAttributes = new List<DataRunAttribute>();
                    if (m_lstDataRunAttributes != null)
                        m_lstDataRunAttributes.Add(m_objNewDataRun);
                    p_objFileFromRaw.SizeOnDisk = p_objFileFromRaw.ActualSize = p_longRawDataEnd - p_longOffset;
                    p_objFileFromRaw.VMReaderStream = m_lstDataRunAttributes;
                    m_boolReturn = true;
                }
                catch (Exception ExceptionConvertRawDataClusterToDataRuns)
                {
                    ErrorLogger.Error(ExceptionConvertRawDataClusterToDataRuns);
                }
                return m_boolReturn;
            }
            /// <summary>
            /// This overload takes a length measured from p_longOffset rather than an end offset.
            /// For each listed type, the run length and both file sizes equal that value. A type
            /// missing from the switch still gets both sizes set, but its run length stays 0.
            /// Example: a WAV whose header gives 36,044 bytes gets a run of 36,044 bytes from the
            /// signature offset.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean ConvertRawDataClusterToDataRuns(int p_intFileTypeID, SysFile p_objFileFromRaw, long p_longOffset, long p_longRawDataEnd, long p_longDiskClusterSize, ref HashSet<long> p_hashAllProcessedDiskOffsets)
            {
                Boolean m_boolReturn = false;
                
                    long m_longFileSize = 0;
                    long temp = 0;
                  // Every listed case copies the same value; the list decides which type IDs
                  // receive the given length as their run length.
                  switch (p_intFileTypeID)
                  {
                      case ((int)FileTypeIDEnum.FileType.MP3Audio):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.WAVAudio):
                      case ((int)FileTypeIDEnum.FileType.AVIVideo):
                      case ((int)FileTypeIDEnum.FileType.BMPImage):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                  break;
                      case ((int)FileTypeIDEnum.FileType.PSTFile):
                      case ((int)FileTypeIDEnum.FileType.OSTFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.MRWFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.ANIImageFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.AUAudioFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.SWFFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.AIFFAudio):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.CDRFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.VQFFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.ISOFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.RAFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType._7ZFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.RPMFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.NSFFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.SQLITEFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                       case ((int)FileTypeIDEnum.FileType.MKVFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                       case ((int)FileTypeIDEnum.FileType.M4VFile):
                      case ((int)FileTypeIDEnum.FileType.MOVFile):
                      case ((int)FileTypeIDEnum.FileType.MP4File):
                      case ((int)FileTypeIDEnum.FileType.TSFile):
                      case ((int)FileTypeIDEnum.FileType.MP4AAudioFile):
                      case ((int)FileTypeIDEnum.FileType._3GPFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.TIFFBFile):
                      case ((int)FileTypeIDEnum.FileType.DNGBFile):
                      case ((int)FileTypeIDEnum.FileType.ORFBFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.TIFFLFile):
                      case ((int)FileTypeIDEnum.FileType.DNGLFile):
                      case ((int)FileTypeIDEnum.FileType.ORFLFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.CR2BFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.CR2LFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.DBXFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.ICOFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.RAFFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.PATFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                      case ((int)FileTypeIDEnum.FileType.CABFile):
                          m_longFileSize = p_longRawDataEnd;
                          temp = p_longRawDataEnd;
                          break;
                  }
                try
                {
                    List<DataRunAttribute> m_lstDataRunAttributes = new List<DataRunAttribute>();
                    DataRunAttribute m_objNewDataRun = new DataRunAttribute();
                    m_objNewDataRun.VCNOffset = p_longOffset;
                    m_objNewDataRun.ClusterLength = temp;
                    // Unlike the other overload, the value is stored as the size directly, with no
                    // start subtracted.
                    p_objFileFromRaw.SizeOnDisk = p_objFileFromRaw.ActualSize = p_longRawDataEnd;
                    if (m_lstDataRunAttributes == null)
                        m_lstDataRunAttributes = new List<DataRunAttribute>();
                    if (m_lstDataRunAttributes != null)
                        m_lstDataRunAttributes.Add(m_objNewDataRun);
                    p_objFileFromRaw.VMReaderStream = m_lstDataRunAttributes;
                    int m_intIterator = (int)(p_longOffset + p_longRawDataEnd) / (int)p_longDiskClusterSize;
                    m_boolReturn = true;
                }
                catch (Exception ExceptionConvertRawDataClusterToDataRuns)
                {
                    ErrorLogger.Error(ExceptionConvertRawDataClusterToDataRuns);
                }
                return m_boolReturn;
            }

            /// <summary>
            /// Returns false when the offset is already in m_ProcessedDiskOffsets, and true
            /// otherwise, including while the set is empty; an exception is logged and yields true.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean CheckDuplication(long p_longOffset)
            {
                Boolean m_boolReturn = true;
                try
                {
                    if (m_ProcessedDiskOffsets != null && m_ProcessedDiskOffsets.Count > 0)
                        if (m_ProcessedDiskOffsets.Contains(p_longOffset))
                            m_boolReturn = false;
                }
                catch (Exception ExceptionCheckDuplication)
                {
                    ErrorLogger.Error(ExceptionCheckDuplication);
                    return m_boolReturn;
                }
                return m_boolReturn;
            }
        }
    }
}
