/*
 * Finds partitions and file systems on a raw storage device and searches the folders that the
 * resulting readers expose. Partition discovery walks the 16-byte entries of an MBR-style sector
 * buffer and builds a PartitionInfo for each entry. It confirms each entry's start with
 * IsValidPartitionOffset, which reads three sectors and accepts a 0x55AA boot signature or a
 * recognised file-system type, also probing one sector either side. Small helpers read boot
 * sectors, signatures and sector counts from the same kind of buffer. Search asks the matching
 * file-system reader for each folder's children and hands files that pass the date and name
 * filters to the hp callback. Folder rows are restored from the database through _DALInstance,
 * most loops stop early when the shared _isStopGetFolderObjects flag is set, and the shared
 * _partitionOffsets set keeps a partition offset from being added twice across calls.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using CDT.FileSystemItems;
using PrinoVex.IO;
using CDT.FileSystemReader;
using CDT.Storage;
using CDT.Utilities;
using PrinoVex.Storage.DAL;
using System.Collections.ObjectModel;

namespace PrinoVex.Storage
{
    /// <summary>
    /// StorageReader stores the details about the storage device on which it will read the file system
    /// </summary>    
    /// <MethodDoc>
    /// <Description>
    /// the storage reader exploits various method which supplies functionality to the client to get to know about the storage
    /// generally storageReader controls the File system reader.
    /// storage reader has the logic to decide which file system reader created for the storage device.
    /// </Description>
    /// </MethodDoc>
    public partial class StorageReader : IStorageReader
    {
        /// <summary>
        /// checks whether the partition Offset has the  boot signature or not.
        /// if found the boot signature or the Filesystem
        /// </summary>
        /// <param name="startOffset">start offset of the partition</param>       
        /// <param name="sysStorageReaderInstance">Instance of the storage reader</param>        
        /// <returns>bool value indication whether the boot signature or the filesystem signature found or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsValidPartitionOffset(Int64 startOffset, SysStorageReader sysStorageReaderInstance, PartitionInfo currentPartitionInfo)
        {
            // Makes up to three attempts to find a boot sector near startOffset: the given offset,
            // then one sector before it, then one sector after it. For example, with startOffset
            // 1,048,576 the reads happen at 1,048,576, then 1,048,064, then 1,049,088. Each
            // attempt fills currentPartitionInfo.BootSector, and also FileSystemType when the
            // signature is absent, so the caller's object is changed even when the method returns
            // false.
            bool blnIsValid = false;
            // A negative offset, a null reader or an offset at or past the device Size returns
            // false without reading and without touching currentPartitionInfo.
            if (startOffset >= 0 && sysStorageReaderInstance != null && sysStorageReaderInstance.Size > startOffset)
            {
                // The out argument of Read replaces this array with the buffer the reader returns,
                // so its size here does not limit what is read.
                byte[] p_arrBoot = new byte[1536];
                int intIndex = 0;
                do
                {
                    blnIsValid = sysStorageReaderInstance.Read(out p_arrBoot, startOffset, 512 * 3);
                    // Validity rests on the 0x55AA pair at bytes 510 and 511 of the buffer; the
                    // status that Read returned is replaced by this test.
                    blnIsValid = IsBootSignatureFound(ref p_arrBoot);
                    {
                        try
                        {
                            if (blnIsValid)
                            {
                                // When the signature is present, FileSystemType is not read from
                                // the buffer here, so the type tested below is whatever the caller
                                // already put in currentPartitionInfo, such as the raw type byte
                                // of a partition entry.
                                currentPartitionInfo.BootSector = p_arrBoot;
                            }
                            else
                            {
                                // Without the signature the type comes from the buffer contents.
                                // ReFS and HFSPlus are then accepted even though they lack the
                                // 0x55AA marker.
                                FileSystemType? currentFileSystemType = GetFileSystemType(p_arrBoot);
                                // If GetFileSystemType returns null, this cast throws. The catch
                                // logs it and the offset shift below is skipped, so the next
                                // attempt reads the same offset again.
                                currentPartitionInfo.FileSystemType = (FileSystemType)currentFileSystemType;
                                currentPartitionInfo.BootSector = p_arrBoot;
                                if (currentPartitionInfo.FileSystemType == FileSystemType.FileSystemTypeReFS || currentPartitionInfo.FileSystemType == FileSystemType.HFSPlus)
                                    blnIsValid = true;
                            }
                            // An attempt is kept only when the buffer is exactly 1536 bytes and
                            // the type is FAT32, NTFS, ExFAT, FAT16B or ReFS; the type is then
                            // refreshed from the buffer. Any other outcome falls to the else
                            // branch, which moves the offset for the next attempt.
                            if (blnIsValid && p_arrBoot != null && p_arrBoot.Length == 512 * 3 && (!(currentPartitionInfo.FileSystemType != FileSystemType.FileSystemTypeFAT32 && currentPartitionInfo.FileSystemType != FileSystemType.FileSystemTypeNTFS && currentPartitionInfo.FileSystemType != FileSystemType.FileSystemTypeExFAT && currentPartitionInfo.FileSystemType != FileSystemType.FileSystemTypeFAT16B) || currentPartitionInfo.FileSystemType == FileSystemType.FileSystemTypeReFS))
                            {
                                FileSystemType? currentFileSystemTypeValid = GetFileSystemType(p_arrBoot);
                                currentPartitionInfo.FileSystemType = (FileSystemType)(currentFileSystemTypeValid);
                            }
                            else
                            {
                                // Attempt 0 steps back one sector, and attempt 1 moves forward two
                                // sectors from there, so attempt 2 reads one sector past the
                                // original offset. An HFSPlus buffer reaches this branch with
                                // blnIsValid already true, so the offset shifts but the loop ends
                                // and the method still returns true.
                                if (intIndex == 0) startOffset -= 512; if (intIndex == 1) startOffset = startOffset + 512 + 512;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Error("Exception Message: " + ex.Message + "Inner Exception" + ex.InnerException + "Stack Trace: " + ex.StackTrace);
                            Logger.Error("currentFileSystemType: " + currentPartitionInfo.FileSystemType);
                        }
                    }
                    intIndex++;
                }
                while (!blnIsValid && intIndex <= 2);

                // After three failed attempts, the last buffer read is kept as the boot sector
                // whenever a type other than unknown was recorded.
                if (intIndex > 0 && !blnIsValid && currentPartitionInfo.FileSystemType != FileSystemType.FileSystemTypeUnknown)
                {
                    currentPartitionInfo.BootSector = p_arrBoot;
                }
            }
            return blnIsValid;
        }

        /// <summary>
        /// Check whether the data buffer contains the boot signanture or not.
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <returns>bool value indication whether the boot signature found or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsBootSignatureFound(ref byte[] dataBuffer)
        {
            bool blnIsBootSignatureFound = false;
            // Only the first sector is tested, even for a 1536-byte buffer: byte 510 must be 85
            // (0x55) and byte 511 must be 170 (0xAA), the standard boot-sector signature. A null
            // buffer or one shorter than 512 bytes returns false. The buffer is passed by ref but
            // is never changed.
            if (dataBuffer != null && dataBuffer.Length >= 512)
            {
                if (dataBuffer[511] == 170 && dataBuffer[510] == 85)
                    blnIsBootSignatureFound = true;
            }
            return blnIsBootSignatureFound;
        }

        ///<summary>
        /// Searches the files for given dates to search for the specified text patterns.
        ///</summary>
        ///<param name="p_objSearchReaderParams">Search Parameter object comprises of the filed (modifed in the UI)
        ///  From ,To , Regularexpression, text to find etc.
        ///</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Search(SearchReaderParams p_objSearchReaderParams)
        {
            // Matches are not collected or returned. Each matching SysFile or EDBFile is passed to
            // the hp callback as soon as it is found, and only when hp is set.
            List<object> p_objFolders = null;
            object[] p_objObjects = null;
            DateTime p_objDate = DateTime.MinValue;
            SysFile p_objFile = null;
            EDBFile p_objEDBFile = null;
         
            // By operator precedence, this returns early when the parameters are null, or when
            // FoldersToSearch is null and From is DateTime.MinValue or MaxValue. A null
            // FoldersToSearch with any other From passes the test; the foreach then throws and the
            // outermost catch logs it.
            if (p_objSearchReaderParams == null || p_objSearchReaderParams.FoldersToSearch == null
                        && (p_objSearchReaderParams.From.Equals(DateTime.MinValue) || p_objSearchReaderParams.From.Equals(DateTime.MaxValue)))
                return;
            try
            {
                p_objFolders = p_objSearchReaderParams.FoldersToSearch;
                foreach (SysFolder folder in p_objFolders)
                {
                    try
                    {
                        // The stop flag is checked before each folder, each reader candidate and
                        // each child, so a stop request ends the search after the current item.
                        if (_isStopGetFolderObjects)
                        {
                            break;
                        }
                        // The reader is first looked up by the ReaderID stored in the folder's
                        // FolderID.
                        IFileSystemReader reader = GetFileSystemReaderFrom(folder.FolderID.ReaderID);
                        if (reader != null)
                            p_objObjects = reader.GetFolderObjects(folder.FolderID);
                        else if (_newfileSystemReaders != null && _newfileSystemReaders.Count > 0)
                        {
                            // As a fallback, the first entry in _newfileSystemReaders whose
                            // PartitionOffset equals the folder's PartitionIdOrOffset is used.
                            int intFileReaderIndex = 0;
                            reader = null;
                            foreach (string KeyFromNewfilesystemReaders in _newfileSystemReaders.Keys)
                            {
                                if (_isStopGetFolderObjects)
                                {
                                    break;
                                }
                                if (_newfileSystemReaders[KeyFromNewfilesystemReaders].PartitionOffset == folder.FolderID.PartitionID.PartitionIdOrOffset)
                                {
                                    reader = _newfileSystemReaders[KeyFromNewfilesystemReaders];
                                    break;
                                }
                                ++intFileReaderIndex;
                            }
                            // If no entry matched, or the stop flag ended the lookup first, reader
                            // is still null here. The call then throws, and the per-folder catch
                            // logs it and moves on to the next folder.
                            p_objObjects = reader.GetFolderObjects(folder.FolderID);
                        }
                        if (p_objObjects != null && p_objObjects.Length > 0)
                        {
                            foreach (object obj in p_objObjects)
                            {
                                if (_isStopGetFolderObjects)
                                {
                                    break;
                                }
                                try
                                {
                                    // The type test is exact, so an object whose runtime type
                                    // derives from SysFile or EDBFile matches neither branch and
                                    // is skipped.
                                    if (obj != null && obj.GetType() == typeof(SysFile))
                                    {
                                        p_objFile = (SysFile)obj;
                                        // Bug Number 6512
                                        // The Call to Equals function can not be used here as the user readable strings are in the resource file and 
                                        // the string comparision would fail for non English strings.
                                        // Hence compare it with the First value in the enumeration which always corresponds to the "Everything" which is what we want here.
                                        // Also if the number of values in the enumeration is increased, then this would fail to give desired results.
                                        if (!p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.EVERYTHING)))
                                        {
                                            if (p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.CREATIONTIME)))
                                                p_objDate = p_objFile.Created;
                                            else if (p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.MODIFIEDTIME)))
                                                p_objDate = p_objFile.Modified;
                                            else if (p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.LASTACCESS)))
                                                p_objDate = p_objFile.LastAccess;
                                            // Both bounds are inclusive, so a timestamp equal to
                                            // From or to To passes. The date field compared is
                                            // picked by FilterType: Created, Modified or
                                            // LastAccess.
                                            if (p_objDate >= p_objSearchReaderParams.From && p_objDate <= p_objSearchReaderParams.To)
                                            {
                                                // Inside the date range, a file is reported when its
                                                // name contains TextToSearch, compared after
                                                // lowercasing both sides. For example, "rep" matches
                                                // "Report.docx". When TextToSearch is null or empty,
                                                // every file in the range is reported, including
                                                // files whose name is empty.
                                                if (!String.IsNullOrEmpty(p_objFile.Name) && !String.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && p_objFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                                {
                                                    if (hp != null)
                                                        hp(p_objFile);
                                                }
                                                //bug id - 7093 start - when there is no textToSearch
                                                else if (String.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch))
                                                {
                                                    if (hp != null)
                                                        hp(p_objFile);
                                                }
                                                //bug id - 7093 end
                                            }
                                        }
                                        else
                                        {
                                            // Under EVERYTHING no date is checked, but a non-empty
                                            // TextToSearch is required. With empty text, this
                                            // branch reports nothing.
                                            if (!String.IsNullOrEmpty(p_objFile.Name) && !String.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && p_objFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                            {
                                                if (hp != null)
                                                    hp(p_objFile);
                                            }
                                        }
                                    }
                                    else if (obj != null && obj.GetType() == typeof(EDBFile))
                                    {
                                        // EDBFile objects go through the same date and name
                                        // filters as SysFile, using the EDBFile's own Created,
                                        // Modified, LastAccess and Name.
                                        p_objEDBFile = (EDBFile)obj;
                                        // Bug Number 6512
                                        // The Call to Equals function can not be used here as the user readable strings are in the resource file and 
                                        // the string comparision would fail for non English strings.
                                        // Hence compare it with the First value in the enumeration which always corresponds to the "Everything" which is what we want here.
                                        // Also if the number of values in the enumeration is increased, then this would fail to give desired results.
                                        if (!p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.EVERYTHING)))
                                        {
                                            if (p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.CREATIONTIME)))
                                                p_objDate = p_objEDBFile.Created;
                                            else if (p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.MODIFIEDTIME)))
                                                p_objDate = p_objEDBFile.Modified;
                                            else if (p_objSearchReaderParams.FilterType.ToString().ToUpper().Equals(Enum.GetName(typeof(SearchFilterType), SearchFilterType.LASTACCESS)))
                                                p_objDate = p_objEDBFile.LastAccess;
                                            if (p_objDate >= p_objSearchReaderParams.From && p_objDate <= p_objSearchReaderParams.To)
                                            {
                                                if (!String.IsNullOrEmpty(p_objEDBFile.Name) && !String.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && p_objEDBFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                                {
                                                    if (hp != null)
                                                        hp(p_objEDBFile);
                                                }
                                                //bug id - 7093 start - when there is no textToSearch
                                                else if (String.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch))
                                                {
                                                    if (hp != null)
                                                        hp(p_objEDBFile);
                                                }
                                                //bug id - 7093 end
                                            }
                                        }
                                        else
                                        {
                                            if (!String.IsNullOrEmpty(p_objEDBFile.Name) && !String.IsNullOrEmpty(p_objSearchReaderParams.TextToSearch) && p_objEDBFile.Name.ToLower().Contains(p_objSearchReaderParams.TextToSearch.ToLower()))
                                            {
                                                if (hp != null)
                                                    hp(p_objEDBFile);
                                            }
                                        }
                                    }
                                }
                                catch (Exception _expEX)
                                {
                                    // A failure on one child is logged and the loop continues with
                                    // the next child; the per-folder catch below does the same for
                                    // a whole folder.
                                    Logger.Error("Exception iterating File Collection..!!!"); Logger.Error(_expEX);
                                }
                            }
                        }
                    }
                    catch (Exception _expEX)
                    {
                        Logger.Error("Exception iterating Folder Collection..!!!"); Logger.Error(_expEX);
                    }
                }
            }
            catch (Exception _expEX)
            {
                // Only failures outside the per-folder handling reach this catch, such as a null
                // FoldersToSearch; the search then ends.
                Logger.Error(_expEX.StackTrace); Logger.Error(_expEX.Message);

            }
        }
        /// <summary>
        /// Check the device on which the file system is operating for SSD
        /// </summary>
        /// <param name="p_strDrive"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool QueryForSSD(string p_strDrive)
        {
            bool blnIsSSD = false;

            // The result is whatever PhysicalDriveType.HasNominalMediaRotationRate reports for
            // p_strDrive; no handling is added here.
            blnIsSSD = PhysicalDriveType.HasNominalMediaRotationRate(p_strDrive);
            return blnIsSSD;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Display(PartitionInfo[] partitions)
        {
            // Logs a block of properties for each partition at Error level, numbered from 0, and
            // stops early when the stop flag is set. blnStat is never changed, so the method
            // returns false in every case. A null array throws at the foreach, outside the try.
            bool blnStat = false;
            int i = 0;
            foreach (PartitionInfo partition in partitions)
            {
                if (_isStopGetFolderObjects)
                {
                    break;
                }
                Logger.Error("------------------------------------------------- Partition :  [" + i++ + "]" + "-------------------------------------------------");
                // A failure while formatting one partition is logged, and the next partition is
                // still logged; the counter i has already moved on.
                try
                {
                    Logger.Error("FileSystemType     : " + System.Enum.GetName(typeof(FileSystemType), partition.FileSystemType));
                    Logger.Error(" DeviceID            : " + partition.DeviceID + "\tDeviceMediaType : " + partition.DeviceMediaType);
                    Logger.Error(" DeviceModel         : " + partition.DeviceModel + "\tDeviceSize : " + partition.DeviceSize);
                    Logger.Error(" PartitionLabel      : " + partition.PartitionLabel + "\tPartitionLetter : " + partition.PartitionLetter);
                    Logger.Error(" PartitionOffset    : " + partition.Offset + "\tPartitionTotalSpace : " + partition.TotalSpace);
                    Logger.Error(" SectorSize         : " + partition.BytesPerSectors + "\tClusterSize : " + partition.BytesPerCluster);
                    Logger.Error(" ReaderID           : " + partition.PartitionID.ReaderId);
                    Logger.Error(" ReaderID           : " + partition.PartitionGUID);
                    Logger.Error("----------------------------------------------------------------------------------------------------------");
                }
                catch (Exception _expEX)
                {
                    Logger.Error(_expEX.StackTrace);
                    Logger.Error(_expEX);
                }
            }
            return blnStat;
        }
        /// <summary>
        /// method to read the boot sector from the device
        /// </summary>
        /// <param name="sysStorageReaderInstance">instance of the device</param>
        /// <param name="partitionInfo">instance of the partition</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadBootSector(SysStorageReader sysStorageReaderInstance, ref PartitionInfo partitionInfo)
        {
            bool blnReadStatus = false;
            // Reads three sectors (1536 bytes) at the partition's Offset only, without the nearby
            // probing that IsValidPartitionOffset does.
            Int64 startOffset = partitionInfo.Offset;
            byte[] BootSector = null;
            blnReadStatus = sysStorageReaderInstance.Read(out BootSector, startOffset, 512 * 3);
            // Whatever Read produced is stored before any check, so BootSector is replaced even
            // when the read fails.
            partitionInfo.BootSector = BootSector;
            if (blnReadStatus && BootSector != null && BootSector.Length == 512 * 3)
            {
                // The type is replaced only when the read succeeded, the buffer is exactly 1536
                // bytes and GetFileSystemType gives a value; otherwise the previous type stays.
                FileSystemType? f = GetFileSystemType(BootSector);
                if (f != null)
                    partitionInfo.FileSystemType = (FileSystemType)f;
            }
            // The return value is the read status, so true does not mean that a file system was
            // recognised.
            return blnReadStatus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRemoveSequenceNumber(ref byte[] dataBuffer)
        {
            bool blnStatus = true;

            // Reads a 16-bit offset from bytes 4 and 5, in the machine's byte order, then copies
            // the two bytes found 2 and 3 bytes past that offset into positions 510 and 511, where
            // IsBootSignatureFound looks. For example, if bytes 4 and 5 give 48, bytes 50 and 51
            // are copied. The buffer must be longer than offset + 3 and at least 512 bytes, and
            // the method returns true in every case.
            ushort offset = BitConverter.ToUInt16(dataBuffer, 4);
            dataBuffer[510] = dataBuffer[offset + 2];
            dataBuffer[511] = dataBuffer[offset + 3];

            return blnStatus;
        }

        /// <summary>
        /// check whether the file system signature found or not.
        /// </summary>
        /// <param name="p_byteDataBuffer"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateFileSystemTypeFromSignature(byte[] p_byteDataBuffer)
        {
            bool blnIsValid = false;

            // True when any one of the NTFS, exFAT, FAT16 or FAT32 signature checks passes; which
            // one passed is not reported.
            if (IsNTFSSignatureFound(p_byteDataBuffer) || IsexFATSignatureFound(p_byteDataBuffer) || IsFAT16SignatureFound(p_byteDataBuffer) || IsFAT32SignatureFound(p_byteDataBuffer))
                blnIsValid = true;

            return blnIsValid;
        }

        /// <summary>
        /// if file system signature found, then retirve the file system from the signature
        /// </summary>
        /// <param name="p_byteDataBuffer"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ObtainFileSystemTypeFromSignature(byte[] p_byteDataBuffer)
        {
            int intFileSystemType = -1;

            // Tests run in a fixed order and the first match wins; -1 means none matched. An exFAT
            // signature yields the NTFS value because both share this first test. A buffer that
            // passed ValidateFileSystemTypeFromSignature gets a value other than -1.
            if (IsNTFSSignatureFound(p_byteDataBuffer) || IsexFATSignatureFound(p_byteDataBuffer))
                intFileSystemType = (int)FileSystemType.FileSystemTypeNTFS;
            else if (IsFAT16SignatureFound(p_byteDataBuffer))
                intFileSystemType = (int)FileSystemType.FileSystemTypeFAT16;
            else if (IsFAT32SignatureFound(p_byteDataBuffer))
                intFileSystemType = (int)FileSystemType.FileSystemTypeFAT32;
            return (intFileSystemType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private long ObtainTotalSizeFromRecord(SysStorageReader p_sysStorageReaderInstance, FileSystemType p_objSystemType)
        {
            bool blnReadStatus = false;
            long intTolatSize = 0;
            byte[] byteDataBuffer = null;
            int intIndex = 0;
            // Reads the first 512 bytes of the device at offset 0, not at a partition offset, so
            // the count comes from whatever record sits at the very start of the device.
            blnReadStatus = p_sysStorageReaderInstance.Read(out byteDataBuffer, 0, 512);

            if (blnReadStatus && byteDataBuffer != null)
            {
                // NTFS reads a 64-bit count at byte 40, while FAT32 and FAT16 read a 32-bit count
                // at byte 32. Any other type leaves the count at 0, so the result is 0.
                if (p_objSystemType == FileSystemType.FileSystemTypeNTFS)
                {
                    intIndex = 40;
                    intTolatSize = BitConverter.ToInt64(byteDataBuffer, intIndex);
                }
                else if (p_objSystemType == FileSystemType.FileSystemTypeFAT32)
                {
                    intIndex = 32;
                    intTolatSize = BitConverter.ToInt32(byteDataBuffer, intIndex);
                }
                else if (p_objSystemType == FileSystemType.FileSystemTypeFAT16)
                {
                    intIndex = 32;
                    intTolatSize = BitConverter.ToInt32(byteDataBuffer, intIndex);
                }
                // The count is treated as 512-byte sectors. For example, a count of 2,097,152
                // gives 1,073,741,824 bytes. A failed read or a null buffer returns 0.
                intTolatSize *= 512;
            }

            return intTolatSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private long ObtainTotalSizeFromRecord(byte[] p_byteDataBuffer, FileSystemType p_objSystemType)
        {
            // Parses a buffer the caller already holds, using the same fields as the overload
            // above; a null buffer returns 0.
            long intTolatSize = 0;
            int intIndex = 0;
            if (p_byteDataBuffer != null)
            {
                if (p_objSystemType == FileSystemType.FileSystemTypeNTFS)
                {
                    intIndex = 40;
                    intTolatSize = BitConverter.ToInt64(p_byteDataBuffer, intIndex);
                    // For NTFS, one sector is added before scaling: a stored count of 2,097,151
                    // becomes 2,097,152, which gives 1,073,741,824 bytes. The FAT counts are
                    // scaled as stored, and the overload that reads the device does not add this
                    // sector.
                    intTolatSize++;
                }
                else if (p_objSystemType == FileSystemType.FileSystemTypeFAT32)
                {
                    intIndex = 32;
                    intTolatSize = BitConverter.ToInt32(p_byteDataBuffer, intIndex);
                }
                else if (p_objSystemType == FileSystemType.FileSystemTypeFAT16)
                {
                    intIndex = 32;
                    intTolatSize = BitConverter.ToInt32(p_byteDataBuffer, intIndex);
                }
                intTolatSize *= 512;
            }

            return intTolatSize;
        }
        /// <summary>
        /// Insert the FolderID into the Database.FolderItem Table
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateDatabaseForFolderID()
        {
            // Each node number gathered in _lstAllFolderContainsItem is written through
            // _DALInstance, followed by one extra row. Any exception is swallowed without logging.
            try
            {
                foreach (Int64 folderNodeNumber in _lstAllFolderContainsItem)
                {
                    // A stop request skips the remaining node numbers, but the -100 row is still
                    // inserted and the list is still emptied.
                    if (_isStopGetFolderObjects)
                    {
                        break;
                    }
                    _DALInstance.InsertIntoFolderItem(folderNodeNumber);
                }
                //Used for root directory
                _DALInstance.InsertIntoFolderItem(-100);
            }
            catch (Exception)
            {
            }
            finally
            {
                // The list is emptied whether or not the inserts succeeded, so the gathered
                // numbers are consumed by a single call.
                _lstAllFolderContainsItem.Clear();
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readFoldersFromDataBase()
        {
            // i carries the last progress value through UpdateProgressPercent; intCurrentRow
            // counts the rows handled so far, starting at 1.
            int i = 0; int intCurrentRow = 0;
            try
            {
                // Only the first table of the returned DataSet is read, and an empty table raises
                // no folders.
                System.Data.DataSet p_dsDataSet = _DALInstance.getAllFoldersFromDatabase();
                int rowCount = p_dsDataSet.Tables[0].Rows.Count;
                foreach (System.Data.DataRow dr in p_dsDataSet.Tables[0].Rows)
                {
                    if (_isStopGetFolderObjects)
                    {
                        break;
                    }
                    intCurrentRow++;
                    SysFolder folder = new SysFolder();
                    // Columns are read by position 0 to 12 with direct casts, so the query's
                    // column order and types must match exactly. A DBNull, or a column of another
                    // type such as Int32 where Int64 is cast, throws. The catch below then ends
                    // the read, and the rows after it are not raised.
                    folder.Attributes = (int)dr[0];
                    folder.Created = (DateTime)dr[1];
                    folder.Deleted = (bool)dr[2];
                    folder.FolderID = new FolderID();
                    folder.FolderID.FolderNodeNumber = (Int64)dr[3];
                    folder.ParentFolderID = (Int64)dr[4];
                    folder.FolderID.PartitionID = new PartitionId();
                    folder.FolderID.PartitionID.PartitionIdOrOffset = (Int64)dr[5];
                    folder.FolderID.PartitionID.ReaderId = (String)dr[6];
                    folder.FolderPath = (String)dr[7];
                    folder.LastAccess = (DateTime)dr[8];
                    folder.Modified = (DateTime)dr[9];
                    folder.Name = (String)dr[10];
                    folder.ShortName = (String)dr[11];
                    folder.ContainItems = (bool)dr[12];

                   
                    // Each rebuilt folder is handed to FileSystemReader_eFolderFoundEvent one at a
                    // time, in table row order, before progress is updated.
                    FileSystemReader_eFolderFoundEvent(folder);
                    i = UpdateProgressPercent(rowCount, i, intCurrentRow);
                }
            }
            catch (Exception _expEX)
            {
                Logger.Error(_expEX.StackTrace);
                Logger.Error(_expEX.Message);
            }

        }
        /// <summary>
        /// Identifies whether the volume record exists in a specific starting offset
        /// </summary>
        /// <param name="startOffset">start offset of the partition</param>       
        /// <param name="sysStorageReaderInstance">Instance of the storage reader</param>        
        /// <returns>bool value indication whether the boot signature or the filesystem signature found or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsFileSystemRecord(Int64 startOffset, SysStorageReader sysStorageReaderInstance, ref byte[] VolumeRecord)
        {
            bool blnIsBootSignature = false;
            // A negative offset, a null reader or an offset at or past Size returns false and
            // leaves VolumeRecord as passed. Otherwise exactly one 512-byte sector is read, with
            // no nearby probing.
            if (startOffset >= 0 && sysStorageReaderInstance != null && sysStorageReaderInstance.Size > startOffset)
            {
                byte[] p_arrBoot = new byte[512];
                blnIsBootSignature = sysStorageReaderInstance.Read(out p_arrBoot, startOffset, 512);
                // Accepts the sector when any of the four file-system signatures matches or bytes
                // 510 and 511 hold 0x55 0xAA; only then is VolumeRecord replaced. The status
                // returned by Read is overwritten, so the result depends only on what the buffer
                // holds.
                if (IsFAT16SignatureFound(p_arrBoot) || IsFAT32SignatureFound(p_arrBoot) || IsexFATSignatureFound(p_arrBoot) || IsNTFSSignatureFound(p_arrBoot) || (p_arrBoot[510] == 0x55 && p_arrBoot[511] == 0xaa))
                {
                    VolumeRecord = p_arrBoot;
                    blnIsBootSignature = true;
                }
                else
                    blnIsBootSignature = false;

            }
            return blnIsBootSignature;
        }


        /// <summary>
        /// read the partitions from the extended paritions.
        /// </summary>
        /// <param name="sysStorageReaderInstance">instance of the storage reader.</param>
        /// <param name="index">index from where the reading should be started</param>
        /// <param name="dataBuffer">objcet that has the binary data of the storage device</param>
        /// <param name="partitionTable">partition table that has the partition information from the extended partition</param>
        /// <param name="partitionInfo">the partition object that has the information about the partition</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPartitionsFromExtended(SysStorageReader sysStorageReaderInstance, int index, ref byte[] dataBuffer, out List<PartitionInfo> partitionTable, PartitionInfo partitionInfo, Int64 nextPartitionDiskOffsetFromExtended)
        {
            // Reads partition entries from the sector in dataBuffer, builds a PartitionInfo for
            // each, finds its start on the device and collects the accepted entries in
            // partitionTable. ReadExtendedPartitions then runs on the same buffer and table, and
            // its result becomes the return value.
            bool recordFound = true;
            long offsetInSectors = 0;
            // Byte 450 is the type byte of the first entry, which starts at 446. With index 0, the
            // loop visits the type bytes at 450, 466, 482 and 498, and stops at 514. Within each
            // entry, the start sector is 4 bytes after the type byte and the sector count is 8
            // bytes after it.
            index = index + 450;

            partitionTable = null;
            long totalSpaceSoFar = partitionInfo.TotalSpace;

            // _partitionOffsets is a field shared across calls, so an offset recorded during an
            // earlier call also counts as a repeat here.
            if (_partitionOffsets == null)
                _partitionOffsets = new HashSet<long>();

            // Without the 0x55AA signature no entry is read, but ReadExtendedPartitions below
            // still runs.
            if (IsBootSignatureFound(ref dataBuffer))
            {
                // The loop stops at the first entry whose type byte is 0, so entries after an
                // empty slot are not read.
                while (index < dataBuffer.Length && dataBuffer[index] != 0x00 && index < 512)
                {
                    if (_isStopGetFolderObjects)
                    {
                        break;
                    }
                    if (dataBuffer[index] != 0)
                    {
                        Int64 totalSpace = 0;
                        Int64 offset = 0;
                        Int64 TotalSectors = 0;
                        int intDataIndex = index;

                        PartitionInfo newPartitionInfo = new PartitionInfo();
                        // The raw type byte is cast directly to FileSystemType;
                        // IsValidPartitionOffset may later replace it with the type read from the
                        // boot sector.
                        newPartitionInfo.FileSystemType = (FileSystemType)dataBuffer[intDataIndex];

                        intDataIndex += 4;

                        offset = BitConverter.ToUInt32(dataBuffer, intDataIndex);
                        intDataIndex += 4;
                        // The start sector is taken as relative to the containing partition, so
                        // the parent's OffsetInSectors is added. For example, a parent at sector
                        // 2,048 and an entry start of 63 give sector 2,111, and totalSpace becomes
                        // the byte offset 1,080,832.
                        offset += (partitionInfo == null) ? 0 : partitionInfo.OffsetInSectors;
                        totalSpace = offset * 512;

                        TotalSectors = BitConverter.ToUInt32(dataBuffer, intDataIndex);
                        // TotalSpace is the entry's sector count times 512; for example, 204,800
                        // sectors give 104,857,600 bytes.
                        newPartitionInfo.TotalSpace = TotalSectors * 512;
                        intDataIndex += 4;

                        if (partitionTable == null)
                            partitionTable = new List<PartitionInfo>();
                        // The first candidate is the computed offset, which IsValidPartitionOffset
                        // also probes one sector before and after.
                        if (IsValidPartitionOffset(totalSpace, sysStorageReaderInstance, newPartitionInfo))
                        {
                            newPartitionInfo.Offset = totalSpace;
                            newPartitionInfo.OffsetInSectors = offset;
                        }
                        else
                        {
                            // The second candidate is the byte offset passed in
                            // nextPartitionDiskOffsetFromExtended, used only when it is positive.
                            // When it is 0 or less, no further search is made and Offset keeps the
                            // value the new PartitionInfo started with.
                            if (nextPartitionDiskOffsetFromExtended > 0)
                            {
                                totalSpace = nextPartitionDiskOffsetFromExtended;
                                if (IsValidPartitionOffset(totalSpace, sysStorageReaderInstance, newPartitionInfo))
                                {
                                    newPartitionInfo.Offset = nextPartitionDiskOffsetFromExtended;
                                    newPartitionInfo.OffsetInSectors = nextPartitionDiskOffsetFromExtended / 512;
                                }
                                else
                                {
                                    int i = 0;
                                    // The last resort is a sector-by-sector scan starting where
                                    // the previous entry of this table ended, that is, its
                                    // OffsetInSectors plus its sector count. For example, a
                                    // previous entry at sector 2,048 with 409,600 sectors starts
                                    // the scan at byte 210,763,776. For the first entry
                                    // offsetInSectors is still 0, so the loop runs without probing
                                    // anything.
                                    totalSpace = offsetInSectors * 512;
                                    bool isValid = false;
                                    do
                                    {

                                        // Each probe is itself up to three 1536-byte reads, so a
                                        // scan that finds nothing makes up to 32,769 probes across
                                        // 16,777,216 bytes past its start.
                                        if (offsetInSectors > 0 && IsValidPartitionOffset(totalSpace, sysStorageReaderInstance, newPartitionInfo))
                                        {
                                            newPartitionInfo.Offset = totalSpace;
                                            newPartitionInfo.OffsetInSectors = totalSpace / 512;
                                            isValid = true;
                                        }

                                        i += 512;
                                        totalSpace += 512;

                                    }
                                    while (!isValid && i <= (16777216));
                                }
                            }
                        }
                        
                        // Only entries whose type byte is NTFS, FAT32, extended, FAT16B (when
                        // ConfigurationSettings.IsFAT16Supported is set) or one of the literal
                        // values 12, 14 and 15 are added. Entries of any other type are still read
                        // and probed, but dropped.
                        if ( dataBuffer[index] == (int)FileSystemType.FileSystemTypeNTFS
                            || dataBuffer[index] == (int)FileSystemType.FileSystemTypeFAT32
                            || dataBuffer[index] == 12
                            || (dataBuffer[index] == (int)FileSystemType.FileSystemTypeFAT16B && ConfigurationSettings.IsFAT16Supported)
                            || dataBuffer[index] == 14
                            || dataBuffer[index] == 15
                            || dataBuffer[index] == (int)FileSystemType.FileSystemTypeExtended)
                        {
                            // A repeated Offset stops the whole table, not just this entry, so a
                            // table that leads back to an offset already seen is not walked again.
                            if (_partitionOffsets.Contains(newPartitionInfo.Offset))
                            {
                                break;
                            }
                            else
                            {
                                _partitionOffsets.Add(newPartitionInfo.Offset);
                                partitionTable.Add(newPartitionInfo);
                            }
                        }
                        recordFound = true;
                        // offsetInSectors marks where this entry ends; it becomes the starting
                        // point of the scan for the next entry and is set even for dropped
                        // entries.
                        offsetInSectors = newPartitionInfo.OffsetInSectors + TotalSectors;
                    }
                    // Each partition entry is 16 bytes (0x10).
                    index += 0x10;
                }
            }

            // ReadExtendedPartitions runs with the same buffer and table whatever happened above,
            // and only its result is returned. partitionTable may still be null if no entry was
            // read.
            recordFound = ReadExtendedPartitions(sysStorageReaderInstance, ref dataBuffer, ref partitionTable);
            return recordFound;
        }

        /// <summary>
        /// Create the temporary location to keep the document of the parsing document. 
        /// </summary>
        /// <param name="temporaryStoragePath">temporary file path</param>
        /// <returns>bool value indilating success or failure</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateTemporaryStoragePath(string temporaryStoragePath)
        {
            bool blnIsTemporaryStorageCreated = false;
            // Returns true only when this call creates the directory; a null or empty path, or a
            // directory that already exists, gives false. Errors from Directory.CreateDirectory,
            // such as an invalid path or missing rights, are not caught and reach the caller.
            if (!string.IsNullOrEmpty(temporaryStoragePath))
            {
                if (!Directory.Exists((temporaryStoragePath)))
                {
                    DirectoryInfo directoryInfo = Directory.CreateDirectory((temporaryStoragePath));
                    if (directoryInfo != null && directoryInfo.Exists)
                        blnIsTemporaryStorageCreated = true;
                }
            }
            return blnIsTemporaryStorageCreated;
        }

        /// <summary>
        /// Gets the temporary file path where the temporary xml documnets are stord for parsing.
        /// </summary>
        /// <returns>string value indilating the temp path</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTemporaryStoragePath()
        {
            // When _tempStoragePath is not set, builds a Temp folder path beside the executing
            // assembly by cutting its location at the last backslash; for example, X\Bin\Lib.dll
            // gives X\Bin\Temp. The result is not stored in _tempStoragePath, and the folder is
            // not created here.
            if (string.IsNullOrEmpty(_tempStoragePath))
            {
                string filepath = Assembly.GetExecutingAssembly().Location;
                string filedir = filepath.Remove(filepath.LastIndexOf("\\"));
                string tempStoragePath = filepath.Remove(filepath.LastIndexOf("\\")) + "\\Temp";
                return (tempStoragePath);
            }
            else
                return _tempStoragePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsGPTFound(ref byte[] dataBuffer)
        {
            bool blnIsPartitionGPT = false;
            if (dataBuffer != null && dataBuffer.Length >= 512)
            {
                // True when the type byte of the first partition entry (byte 450) is 0xEE, the
                // protective entry that the GPT standard places in the MBR; the other three
                // entries are not checked.
                if (dataBuffer[450] == 0xee)
                    blnIsPartitionGPT = true;
            }
            return blnIsPartitionGPT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // _partitionDetails, _deviceDetails, _fileSystemReaders and _newfileSystemReaders are
            // cleared and set to null only when they hold items, so an empty one stays allocated.
            // The recycle-bin and node-number collections are set to null on every call. The
            // readers removed here are dropped from the collections, not disposed by this method.
            CurrentPercentage = 0;
            if (_partitionDetails != null && _partitionDetails.Count > 0)
            {
                _partitionDetails.Clear();
                _partitionDetails = null;
            }
            if (_deviceDetails != null && _deviceDetails.Count > 0)
            {
                _deviceDetails.Clear();
                _deviceDetails = null;
            }
            if (_fileSystemReaders != null && _fileSystemReaders.Count > 0)
            {
                _fileSystemReaders.Clear();
                _fileSystemReaders = null;
            }

            if (_newfileSystemReaders != null && _newfileSystemReaders.Count > 0)
            {
                _newfileSystemReaders.Clear();
                _newfileSystemReaders = null;
            }

             if (_allRecycleBinFolders != null)
                _allRecycleBinFolders.Clear();
            _allRecycleBinFolders = null;
            if (_allRecycleBinFiles != null)
                _allRecycleBinFiles.Clear();
            _allRecycleBinFiles = null;

            if (_allIFilesNodeNumbers != null)
                _allIFilesNodeNumbers.Clear();
            _allIFilesNodeNumbers = null;

            if (_allRNodeNumbers != null)
                _allRNodeNumbers.Clear();
            _allRNodeNumbers = null;        
            // disposed once: the finalizer must not clear the readers of a reader created since
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Named integer codes for record types; Disk1 and DiskGroup1 give second codes alongside
        /// Disk and DiskGroup.
        /// </summary>
        private enum RecordType : int
        {
            VolumeRecord = 0x51,
            Component = 0x32,
            Partition = 0x33,
            Disk = 0x34,
            Disk1 = 0x44,
            DiskGroup = 0x35,
            DiskGroup1 = 0x45
        }
    }
    
    /// <summary>
    /// <MethodDoc>
    /// <Description>This class is Factory class of the StorageReader</Description>
    /// </MethodDoc>
    /// </summary>
    public class StorageReaderFactory : IStorageFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IStorageReader CreateInstance(StorageParams p_objStorageParams)
        {
            // Each call builds a new StorageReader from the given parameters; this factory caches
            // no instance.
            return (new StorageReader(p_objStorageParams));
        }
    }
}
