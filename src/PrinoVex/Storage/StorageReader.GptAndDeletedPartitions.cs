/*
 * Finds partitions on a disk through one `SysStorageReader`, in three ways: it parses MBR-style
 * partition entries, parses GPT headers and entry arrays, and scans sector by sector for boot
 * sectors that no partition table lists any more. Offsets already taken are recorded in the shared
 * `_partitionOffsets` set, so the scans can skip known partitions. For that reason the table
 * readers should run before the lost-partition scans. `ReadPartitionPartialInformation` then pairs
 * each entry with a file-system reader, keyed by a fresh GUID. `LableReading` appends a mount path
 * found through the registry and the Win32 volume API.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using CDT.FileSystemReader;
using CDT.FileSystemItems;
using CDT.Storage;
using Utilities;
using System.Collections.Generic;
using PrinoVex.IO;
using System.Globalization;
using log4net;
using log4net.Config;
using System.Management;

namespace PrinoVex.Storage
{
    public partial class StorageReader : IStorageReader, IDisposable
    {
        #region IStorageReader Members

        /// <summary>
        /// Returns true only when the first four bytes equal the fixed signature bytes. A buffer
        /// shorter than four bytes makes the index throw, and the catch logs it and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVMDBBlock(ref Byte[] p_DataBuffer)
        {
            bool p_Result = false;
            try
            {
                if (p_DataBuffer[0] == 0x56 && p_DataBuffer[1] == 0x4d && p_DataBuffer[2] == 0x44 && p_DataBuffer[3] == 0x42)
                    p_Result = true;
            }
            catch (Exception exp)
            {
                Logger.Error(exp);
            }
            return p_Result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Guid getPartitionTypeGuid(Byte[] buffer, int offset)
        {
            // The first three GUID fields are read with `BitConverter`, which is little-endian on
            // the usual hosts. The last eight bytes are taken in stored order. This matches the
            // mixed-endian on-disk GUID layout, so `ToString()` gives the usual text form.
            return new System.Guid(
                 BitConverter.ToUInt32(buffer, offset + 0),
                 BitConverter.ToUInt16(buffer, offset + 4),
                 BitConverter.ToUInt16(buffer, offset + 6),
                 buffer[offset + 8], buffer[offset + 9], buffer[offset + 10], buffer[offset + 11],
                 buffer[offset + 12], buffer[offset + 13], buffer[offset + 14], buffer[offset + 15]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private long ConvertToBigEndian(ref Byte[] dataBuffer, int offset, int Lenght)
        {
            // Stays -1 for any length other than 2, 4 or 8, because none of the branches assigns
            // it then.
            Int64 p_ReturnVal = -1;
            try
            {
                byte[] p_DataBufferNative = new byte[Lenght];
                Array.Copy(dataBuffer, offset, p_DataBufferNative, 0, Lenght);
                // Reversing the copy turns a big-endian field into host order on a little-endian
                // machine. For example, bytes 00 00 01 00 with length 4 become 00 01 00 00, and
                // `ToInt32` reads 256. The caller's buffer is not touched.
                Array.Reverse(p_DataBufferNative);
                if (Lenght == 2)
                    p_ReturnVal = System.BitConverter.ToInt16(p_DataBufferNative, 0);
                else if (Lenght == 4)
                    p_ReturnVal = System.BitConverter.ToInt32(p_DataBufferNative, 0);
                else if (Lenght == 8)
                    p_ReturnVal = System.BitConverter.ToInt64(p_DataBufferNative, 0);
            }
            catch (Exception)
            {
                throw;
            }
            return p_ReturnVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ObtainPartitionPresentAtOffset(SysStorageReader sysStorageReaderInstance, long RaiseEntryFromOffset, ref List<PartitionInfo> partitionTable)
        {
            byte[] p_BootSector = null;
            bool p_HasReadResult = false;
            try
            {
                // `RaiseEntryFromOffset` is a sector number. It is multiplied by 512 to get the
                // byte position, and exactly one sector is read.
                p_HasReadResult = sysStorageReaderInstance.Read(out p_BootSector, (RaiseEntryFromOffset * 512),
                                              512);
                if (p_HasReadResult)
                {
                    PartitionInfo p_lostPartition = new PartitionInfo();
                    // The file-system type and total size both come from the boot sector just
                    // read. When the read fails, nothing is added and the table is left as it was.
                    p_lostPartition.FileSystemType = (FileSystemType)ObtainFileSystemTypeFromSignature(p_BootSector);
                    p_lostPartition.OffsetInSectors = RaiseEntryFromOffset;
                    p_lostPartition.Offset = (RaiseEntryFromOffset * 512);
                    p_lostPartition.BootSector = p_BootSector;
                    p_lostPartition.TotalSpace = ObtainTotalSizeFromRecord(p_lostPartition.BootSector, p_lostPartition.FileSystemType);
                    // The drive letter comes from the `PartitionLetterForManual` app setting
                    // rather than the shared `driveLetter` counter that the scan methods use.
                    p_lostPartition.PartitionLetter = System.Configuration.ConfigurationManager.AppSettings["PartitionLetterForManual"];
                    p_lostPartition.PartitionLabelWMI = "Lost-Partition";
                    if (partitionTable == null)
                        partitionTable = new List<PartitionInfo>();
                    // The duplicate test uses `List.Contains`, so it depends on how
                    // `PartitionInfo` defines equality. It does not compare offsets directly.
                    if (partitionTable.Contains(p_lostPartition) == false)
                        partitionTable.Add(p_lostPartition);
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.StackTrace);
                Logger.Error(exp);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPartitionsFromExtended(SysStorageReader sysStorageReaderInstance, int index, long extended13hEntry_OffsetInSector, ref Byte[] dataBuffer, out List<PartitionInfo> partitionTable, PartitionInfo partitionInfo, long nextPartitionDiskOffsetFromExtended)
        {
            bool canReadMore = true;
            long nextPartitionOffsetInSectors = 0;
            // 450 is 446 + 4. This moves `index` from the start of the partition-entry area to the
            // type byte of the first 16-byte entry. The start LBA then sits at +4 (454) and the
            // sector count at +8 (458). The next entry's type byte is at 466.
            index += 450;
            partitionTable = null;

            long TotalSapce = partitionInfo.TotalSpace;

            // `_partitionOffsets` is shared with the GPT and lost-partition code. It is created
            // lazily by whichever of these methods runs first.
            if (_partitionOffsets == null)
                _partitionOffsets = new HashSet<long>();

            if (IsBootSignatureFound(ref dataBuffer))
            {
                // The loop ends at the first entry whose type byte is zero, or once `index` passes
                // 511, so it sees at most four entries. It also ends early when the stop flag is
                // set or a duplicate offset is met.
                while (index < dataBuffer.Length && dataBuffer[index] != 0 && index < 512)
                {
                    if (_isStopGetFolderObjects)
                    {
                        break;
                    }
                    if (dataBuffer[index] != 0x00)
                    {

                        long p_Offset = 0;
                        long p_SectorOffset = 0;
                        long p_TotalSpace = 0;

                        int p_index = index;

                        PartitionInfo p_PartitionInfo = new PartitionInfo();
                        p_PartitionInfo.DiskSignature = sysStorageReaderInstance.DiskSignature;
                        p_PartitionInfo.FileSystemType = (FileSystemType)dataBuffer[p_index];
                        p_index += 4;

                        p_SectorOffset = BitConverter.ToUInt32(dataBuffer, p_index);
                        p_index += 4;

                        // Start LBAs are relative. An extended entry is rebased on the
                        // `Extended13HBlock_OffsetInSector` field. Any other entry is rebased on
                        // the containing partition's sector offset, or on 0 when `partitionInfo`
                        // is null.
                        if (p_PartitionInfo.FileSystemType == FileSystemType.Extended)
                            p_SectorOffset += Extended13HBlock_OffsetInSector;
                        else
                            p_SectorOffset += partitionInfo == null ? 0 : partitionInfo.OffsetInSectors;

                        p_Offset = p_SectorOffset * 512;

                        p_TotalSpace = BitConverter.ToUInt32(dataBuffer, p_index);
                        p_PartitionInfo.TotalSpace = p_TotalSpace * 512;

                        p_index += 4;
                        if (partitionTable == null)
                            partitionTable = new List<PartitionInfo>();

                        // Both branches store the same offsets. A failed validation only adds a
                        // label built from the byte and sector offsets: byte 1048576 at sector
                        // 2048 gives "RAW-Partition:1048576:2048".
                        if (IsValidPartitionOffset(p_Offset, sysStorageReaderInstance, p_PartitionInfo))
                        {
                            p_PartitionInfo.Offset = p_Offset;
                            p_PartitionInfo.OffsetInSectors = p_SectorOffset;
                        }
                        else
                        {
                            p_PartitionInfo.Offset = p_Offset;
                            p_PartitionInfo.OffsetInSectors = p_SectorOffset;
                            p_PartitionInfo.PartitionLabel = "RAW-Partition:"
                                                             + p_PartitionInfo.Offset.ToString
                                                                   (CultureInfo.InvariantCulture) + ":"
                                                             + p_PartitionInfo.OffsetInSectors.ToString
                                                                   (CultureInfo.InvariantCulture);
                        }
                        // Only these type bytes reach the table; FAT16 also needs the config
                        // switch. Entries of other types are still walked over, and they still
                        // feed the next-offset list below.
                        if (dataBuffer[index] == (byte)FileSystemType.NTFS ||
                             dataBuffer[index] == (byte)FileSystemType.FAT32 ||
                            dataBuffer[index] == (byte)FileSystemType.FAT32_Extended ||
                            (dataBuffer[index] == (byte)FileSystemType.FAT16
                            && ConfigurationSettings.IsFAT16Supported) ||
                                                      (dataBuffer[index] == (byte)FileSystemType.ExFAT_IFS ||
                            dataBuffer[index] == (byte)FileSystemType.APFS_Volume) ||
                                                      dataBuffer[index] == (byte)FileSystemType.Extended)
                        {
                            // Seeing an offset that is already recorded stops the whole entry
                            // loop, not just this entry. This keeps a chain of extended tables
                            // that points back to a known partition from being listed twice.
                            if (_partitionOffsets.Contains(p_PartitionInfo.Offset))
                            {
                                break;
                            }
                            _partitionOffsets.Add(p_PartitionInfo.Offset);
                            partitionTable.Add(p_PartitionInfo);
                        }
                        canReadMore = true;
                        // The start sector plus the sector count is the first sector after this
                        // entry. For a start of 2048 and a count of 204800 this is 206848. The sum
                        // divided by 512 is what goes into `m_ListNextPartitionOffset`.
                        nextPartitionOffsetInSectors = (p_PartitionInfo.OffsetInSectors + p_TotalSpace);
                        if (m_ListNextPartitionOffset == null)
                            m_ListNextPartitionOffset = new List<long>();
                        if (!m_ListNextPartitionOffset.Contains(nextPartitionDiskOffsetFromExtended))
                            m_ListNextPartitionOffset.Add(nextPartitionOffsetInSectors / 512);
                    }

                    index += 16;
                }
            }
            // Runs even when no boot signature was found. Its result becomes this method's return
            // value, and it receives `partitionTable` by reference, which may still be null here.
            canReadMore = ReadExtendedPartitions(sysStorageReaderInstance, ref dataBuffer, ref partitionTable);

            return canReadMore;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<PartitionInfo> GetGPTEntries(SysStorageReader sysStorageReaderInstance, Byte[] dataBuffer)
        {
            List<PartitionInfo> partitionTable = new List<PartitionInfo>();
            try
            {
                // 34 sectors cover the protective sector, the header sector and 32 sectors of
                // entries: 128 entries of 128 bytes each is 16384 bytes. A null or shorter buffer
                // skips parsing and yields an empty list.
                if (dataBuffer?.Length >= 34 * 512)
                {
                    if (!IsGPTHeaderFound(dataBuffer))
                        return partitionTable;

                    // Entries start at sector 2, which is byte 1024 of the buffer.
                    int entryStartOffset = 2 * 512;

                    // Despite its name, this caps the number of entries read at 128, which is the
                    // `i` counter. It does not set the entry size.
                    int gptEntryLength = 128;
                    int i = 0;
                    while (entryStartOffset < dataBuffer.Length && i < gptEntryLength)
                    {
                        try
                        {
                            if (_isStopGetFolderObjects)
                            {
                                break;
                            }

                            // Parsing stops at the first entry that fails validation. Entries
                            // after an unused slot are never looked at.
                            if (!IsValidGPTPartition(dataBuffer, entryStartOffset))
                                break;

                            PartitionInfo p_PartitionInfo = new PartitionInfo();
                            // The first 16 bytes of the entry become `PartitionGUID`. The cursor
                            // then skips a further 16 bytes to reach the first-LBA field at entry
                            // offset 32.
                            p_PartitionInfo.PartitionGUID = getPartitionTypeGuid(dataBuffer, entryStartOffset).ToString();
                            entryStartOffset += 32;
                            p_PartitionInfo.OffsetInSectors = BitConverter.ToInt64(dataBuffer, entryStartOffset);
                            p_PartitionInfo.Offset = p_PartitionInfo.OffsetInSectors * 512;


                            p_PartitionInfo.PartitionID = new PartitionId();
                            p_PartitionInfo.PartitionID.ReaderId = ReaderID;
                            p_PartitionInfo.PartitionID.PartitionIdOrOffset = p_PartitionInfo.Offset;

                            entryStartOffset += 8;
                            // The last LBA is inclusive, hence the +1. For example, a first LBA of
                            // 2048 and a last LBA of 206847 give 206848 × 512 − 1048576 =
                            // 104857600 bytes.
                            p_PartitionInfo.TotalSpace = ((BitConverter.ToInt64(dataBuffer, entryStartOffset) + 1) * 512) - p_PartitionInfo.Offset;
                            entryStartOffset += 8;
                            // Skips the 8-byte attributes field, so the cursor lands on the
                            // 72-byte name at entry offset 56.
                            entryStartOffset += 8;
                            byte[] p_PartitionNameUnicode = new byte[72];
                            Array.Copy(dataBuffer, entryStartOffset, p_PartitionNameUnicode, 0, 72);
                            // The 72 bytes hold up to 36 UTF-16 characters. Trailing NUL padding
                            // is removed on the next line.
                            p_PartitionInfo.PartitionLabel = Encoding.Unicode.GetString(p_PartitionNameUnicode);
                            p_PartitionInfo.PartitionLabel = p_PartitionInfo.PartitionLabel.Replace("\0", string.Empty);

                            partitionTable?.Add(p_PartitionInfo);
                        }
                        catch (Exception exp)
                        {
                            Logger.Error("Error Reading GPT Partition Entries : " + exp);
                        }
                        finally
                        {
                            // Runs on every path, including the `break`s. With the earlier steps
                            // of 32, 8, 8 and 8, a fully parsed entry advances 128 bytes in total,
                            // to the start of the next entry.
                            entryStartOffset += 72;
                            ++i;
                        }
                    }
                }
                if (partitionTable?.Count > 0)
                {

                    List<PartitionInfo> dynamicPartitionTable = new List<PartitionInfo>();
                    bool isDynamic = false;
                    // When the GPT is judged dynamic, the parsed entries are dropped. The list is
                    // rebuilt by `GptDynamicReader` from the disk itself.
                    if (global::Storage.Dynamic.GPT.GptDynamicReader.IsDynamicGPT(partitionTable))
                    {
                        Logger.Error("Dynamic Type (GPT) Partition found ");
                        partitionTable = global::Storage.Dynamic.GPT.GptDynamicReader.getDynamicPartition(sysStorageReaderInstance);
                    }
                    else
                    {
                        // The flag is set only in the non-dynamic branch. It is what triggers the
                        // GUID replacement below.
                        isDynamic = true;
                        Logger.Error("Static Type (GPT) Partition found ");
                    }
                    for (int i = 0; i < partitionTable.Count; i++)
                    {
                        PartitionInfo currentPartition = partitionTable[i];
                        // `ReadBootSector` fills in the file-system type, which decides whether
                        // the entry is kept. Entries of other types are logged and left out of the
                        // returned list.
                        ReadBootSector(sysStorageReaderInstance, ref currentPartition);
                        if (currentPartition.FileSystemType == FileSystemType.NTFS || (int)currentPartition.FileSystemType == (int)FileSystemType.ReFS ||
                            (int)currentPartition.FileSystemType == (int)FileSystemType.FS_Heinz ||
                            (int)currentPartition.FileSystemType == (int)FileSystemType.FS_APFS ||
                            currentPartition.FileSystemType == FileSystemType.HFSPlus ||
                            (int)currentPartition.FileSystemType == (int)FileSystemType.FS_Promise ||
                            currentPartition.FileSystemType == FileSystemType.FAT32 ||
                            currentPartition.FileSystemType == FileSystemType.FAT32_Extended ||
                            currentPartition.FileSystemType == FileSystemType.FAT16 || currentPartition.FileSystemType == FileSystemType.ExFAT_IFS)
                        {
                            if (isDynamic && currentPartition.PartitionLabel != "Microsoft reserved partition")
                            {
                                // Each kept partition other than one labelled "Microsoft reserved
                                // partition" gets a new random GUID. This happens only when the
                                // flag above is set.
                                currentPartition.PartitionGUID = Guid.NewGuid().ToString();
                            }
                            // Records the offset so that the later lost-partition scans do not
                            // report this partition again.
                            _partitionOffsets.Add(currentPartition.Offset);
                            dynamicPartitionTable.Add(currentPartition);
                        }
                        else
                        {
                            Logger.Error("Unsupported Filesystem Type (GPT) found:currentPartition.PartitionLabel: " + (int)currentPartition.FileSystemType);
                        }
                    }
                    // Only the filtered list is returned from here. The original list comes back
                    // only when it is empty, or when the header check failed.
                    return dynamicPartitionTable;
                }

            }
            catch (Exception)
            {
                throw;
            }
            return partitionTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadDeletedPartitions(SysStorageReader sysStorageReaderInstance, ref List<PartitionInfo> partitionTable)
        {
            bool result = false;
            long firstSectorOfMBR = 0;

            try
            {
                // The scan's starting sector comes from the `FirstSectorOfMBR` app setting. A
                // missing or non-numeric value throws from `Parse` and falls back to 2048.
                firstSectorOfMBR = Int64.Parse(System.Configuration.ConfigurationManager.AppSettings["FirstSectorOfMBR"]);
            }
            catch (Exception exp)
            {
                firstSectorOfMBR = 2048;
                Logger.Error("Parse Preliminary Sector" + firstSectorOfMBR + " : " + exp.Message);
            }
            if (_partitionOffsets == null)
                _partitionOffsets = new HashSet<long>();

            CheckForDeletedPartitions(sysStorageReaderInstance, firstSectorOfMBR, ref partitionTable);
            // `result` is never changed, so this returns false. Found partitions reach the caller
            // only through `partitionTable`.
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadDynamicPartitionsGPT(SysStorageReader sysStorageReaderInstance, ref List<PartitionInfo> partitionTable)
        {
            bool result = false;
            long firstSectorOfGPT = 0;

            try
            {
                // Reads the starting sector from the `FirstSectorOfGPT` app setting, falling back
                // to 264192 when parsing fails. Like `ReadDeletedPartitions`, this returns false
                // whatever the scan finds.
                firstSectorOfGPT = Int64.Parse(System.Configuration.ConfigurationManager.AppSettings["FirstSectorOfGPT"]);
            }
            catch (Exception exp)
            {
                firstSectorOfGPT = 264192;
                Logger.Error("Parse Preliminary Sector : " + exp.Message);
            }
            if (_partitionOffsets == null)
                _partitionOffsets = new HashSet<long>();

            CheckForGPTPartitions(sysStorageReaderInstance, firstSectorOfGPT, ref partitionTable);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckForGPTPartitions(SysStorageReader sysStorageReaderInstance, long nextProbablePartitionOffsetInSector, ref List<PartitionInfo> partitionTable)
        {
            PartitionInfo lostPartition = null;
            bool continueToRead = false;

            bool isReadCommandWorked = false;

            Byte[] p_DataBuffer = null;
            try
            {
                // Jumps from one partition to the next. Each pass reads one sector, and if it
                // holds a recognized boot sector, the next candidate sector is that partition's
                // end. The loop ends at the first sector that is not a recognized boot sector.
                while (true)
                {
                    lostPartition = null;
                    continueToRead = false;
                    p_DataBuffer = null;

                    // Both sides are scaled by 512, so this is a plain comparison of the sector
                    // number against `Size`.
                    if (nextProbablePartitionOffsetInSector * 512 >= sysStorageReaderInstance.Size * 512)
                        return;

                    long currentOffsetInSector = nextProbablePartitionOffsetInSector;

                    isReadCommandWorked = sysStorageReaderInstance.Read(out p_DataBuffer,
                                (nextProbablePartitionOffsetInSector * 512),
                                                 512);

                    if (IsBootSignatureFound(ref p_DataBuffer))
                    {
                        if (ValidateFileSystemTypeFromSignature(p_DataBuffer))
                        {
                            lostPartition = new PartitionInfo();
                            int th = ObtainFileSystemTypeFromSignature(p_DataBuffer);
                            // An unknown signature ends the whole scan, not just this candidate.
                            if (th == -1)
                                return;
                            lostPartition.FileSystemType = (FileSystemType)th;
                            lostPartition.Offset = nextProbablePartitionOffsetInSector * 512;
                            lostPartition.OffsetInSectors = nextProbablePartitionOffsetInSector;
                            lostPartition.TotalSpace = ObtainTotalSizeFromRecord(p_DataBuffer, lostPartition.FileSystemType);
                            lostPartition.BootSector = p_DataBuffer;
                            if (!_partitionOffsets.Contains(lostPartition.Offset))
                            {
                                // `driveLetter` is shared and counts down, so each newly found
                                // partition takes the letter before the previous one.
                                lostPartition.PartitionLetter = ((char)driveLetter--).ToString() + ":";
                                lostPartition.PartitionLabelWMI = "Lost-Partition";
                                _partitionOffsets.Add(lostPartition.Offset);
                                if (partitionTable == null)
                                    partitionTable = new List<PartitionInfo>();
                                partitionTable.Add(lostPartition);
                            }
                            // For a partition at sector 264192 with `TotalSpace` 104857600, the
                            // next candidate is 264192 + 204800 = 468992.
                            nextProbablePartitionOffsetInSector = lostPartition.OffsetInSectors + (lostPartition.TotalSpace / 512);
                            continueToRead = true;
                        }
                    }
                    // Stops when no partition was recognized, or when the computed next sector
                    // does not move forward. A zero-size partition would otherwise read the same
                    // sector forever.
                    if (!continueToRead || nextProbablePartitionOffsetInSector <= currentOffsetInSector)
                        break;
                }
            }
            catch (Exception exp)
            {
                Logger.Error("CheckForGPTPartitions : Offset" + nextProbablePartitionOffsetInSector + "," + exp.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadDeletedPartitionsGPT(SysStorageReader sysStorageReaderInstance, ref List<PartitionInfo> partitionTable)
        {
            bool result = false;
            long firstSectorOfGPT = 0;

            try
            {
                // Same setting and same 264192 fallback as `ReadDynamicPartitionsGPT`. The
                // difference is that this uses `CheckForDeletedPartitions`, which can also step
                // past sectors that carry a signature but no recognized file system.
                firstSectorOfGPT = Int64.Parse(System.Configuration.ConfigurationManager.AppSettings["FirstSectorOfGPT"]);
            }
            catch (Exception exp)
            {
                firstSectorOfGPT = 264192;
                Logger.Error("Parse Preliminary Sector : " + exp.Message);
                Logger.Error(exp.StackTrace);
            }
            if (_partitionOffsets == null)
                _partitionOffsets = new HashSet<long>();

            CheckForDeletedPartitions(sysStorageReaderInstance, firstSectorOfGPT, ref partitionTable);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckForDeletedPartitions(SysStorageReader sysStorageReaderInstance, long nextProbablePartitionOffsetInSector, ref List<PartitionInfo> partitionTable)
        {
            // Unlike the GPT scan, this loop has no disk-size bound and no exception handler. A
            // failed read or a bad buffer surfaces to the caller.
            while (true)
            {
                PartitionInfo lostPartition = null;
                bool continueToRead = false;
                Byte[] p_DataBuffer = null;

                bool isReadCommandWorked = false;

                long currentOffsetInSector = nextProbablePartitionOffsetInSector;

                isReadCommandWorked = sysStorageReaderInstance.Read(out p_DataBuffer,
                            (nextProbablePartitionOffsetInSector * 512),
                                             512);
                if (IsBootSignatureFound(ref p_DataBuffer))
                {
                    if (ValidateFileSystemTypeFromSignature(p_DataBuffer))
                    {
                        lostPartition = new PartitionInfo();
                        int th = ObtainFileSystemTypeFromSignature(p_DataBuffer);
                        if (th == -1)
                            return;
                        lostPartition.FileSystemType = (FileSystemType)th;
                        lostPartition.Offset = nextProbablePartitionOffsetInSector * 512;
                        lostPartition.OffsetInSectors = nextProbablePartitionOffsetInSector;
                        lostPartition.TotalSpace = ObtainTotalSizeFromRecord(p_DataBuffer, lostPartition.FileSystemType);
                        lostPartition.BootSector = p_DataBuffer;
                        if (!_partitionOffsets.Contains(lostPartition.Offset))
                        {
                            lostPartition.PartitionLetter = ((char)driveLetter--).ToString() + ":";
                            lostPartition.PartitionLabelWMI = "Lost-Partition";
                            _partitionOffsets.Add(lostPartition.Offset);
                            if (partitionTable == null)
                                partitionTable = new List<PartitionInfo>();
                            // On top of the shared offset set, this skips any entry already in the
                            // caller's table at the same sector offset.
                            if (!partitionTable.Exists(delegate(PartitionInfo info) { return (info.OffsetInSectors == lostPartition.OffsetInSectors); }))
                                partitionTable.Add(lostPartition);
                        }
                        nextProbablePartitionOffsetInSector = lostPartition.OffsetInSectors + (lostPartition.TotalSpace / 512);
                        continueToRead = true;
                    }
                    else //NULLDataBlock found need to go for 2048 for next retry
                    {
                        int offset = 0;
                        offset += 450;
                        // A sector with the boot signature but no recognized file system is
                        // treated as a partition-table sector. When the 32-bit value at byte 450
                        // is zero, the scan moves on 2048 sectors.
                        if ((p_DataBuffer[offset] == 0 && BitConverter.ToInt32(p_DataBuffer, offset) == 0))
                        {
                            nextProbablePartitionOffsetInSector += 2048;
                        }
                        else
                        {
                            offset += 4;
                            // Otherwise the scan advances by the 32-bit value at byte 454. For
                            // example, a stored value of 2048 moves the next candidate 2048
                            // sectors forward.
                            int sectorCount = BitConverter.ToInt32(p_DataBuffer, offset);
                            nextProbablePartitionOffsetInSector += sectorCount;
                        }
                        continueToRead = true;
                    }
                }
                if (!continueToRead)
                    return;
                // `TotalSpace` is in bytes and is compared directly against `Size`. Reaching or
                // passing it ends the scan.
                if (lostPartition != null && lostPartition.TotalSpace >= sysStorageReaderInstance.Size)
                    return;
                // Stops when the next candidate does not move forward, for example when the stored
                // advance is zero or negative.
                if (nextProbablePartitionOffsetInSector <= currentOffsetInSector)
                    return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPartitionPartialInformation(SysStorageReader sysStorageReaderInstance, ref PartitionInfo[] partitionTable, ref Dictionary<string, IFileSystemReader> fileSystemReaders)
        {
            // Never set to false, so the method returns true whether or not the table has entries.
            bool canReadMore = true;
            if (partitionTable != null && partitionTable.Length > 0)
            {
                if (fileSystemReaders == null)
                    fileSystemReaders = new Dictionary<string, IFileSystemReader>();

                for (int p_index = 0; p_index < partitionTable.Length; p_index++)
                {
                    // The ID starts with `ReaderID` and the offset text. The branches below
                    // replace `ReaderId` with a fresh GUID, which becomes this partition's key in
                    // `fileSystemReaders`.
                    partitionTable[p_index].PartitionID = new PartitionId(ReaderID, partitionTable[p_index].Offset.ToString());

                    // Extended entries get only the ID above. They receive no reader and no device
                    // details.
                    if (IsPartitionTypeExtended(partitionTable[p_index].FileSystemType))
                    {
                    }
                    else
                    {
                        if (FileSystemType.NTFS == partitionTable[p_index].FileSystemType)
                        {
                            partitionTable[p_index].PartitionID.ReaderId = Guid.NewGuid().ToString();
                            NTFSReader ntfsReader = new NTFSReader(this, partitionTable[p_index],
                                                                   sysStorageReaderInstance);
                            ntfsReader.GetPartitionInformation(ref partitionTable[p_index]);
                            fileSystemReaders.Add(partitionTable[p_index].PartitionID.ReaderId, ntfsReader);
                        }
                        else if (FileSystemType.FAT32 == partitionTable[p_index].FileSystemType ||
                                   FileSystemType.FAT32_Extended == partitionTable[p_index].FileSystemType)
                        {
                            partitionTable[p_index].PartitionID.ReaderId = Guid.NewGuid().ToString();
                            FAT32Reader fat32Reader = new FAT32Reader(this, partitionTable[p_index],
                                                                      sysStorageReaderInstance);
                            fat32Reader.GetPartitionInformation(ref partitionTable[p_index]);
                            fileSystemReaders.Add(partitionTable[p_index].PartitionID.ReaderId, fat32Reader);
                        }
                        else if (FileSystemType.FAT16 == partitionTable[p_index].FileSystemType ||
                                 FileSystemType.ExFAT_IFS == partitionTable[p_index].FileSystemType)
                        {
                            partitionTable[p_index].PartitionID.ReaderId = Guid.NewGuid().ToString();
                            FAT16Reader fat16Reader = new FAT16Reader(this, partitionTable[p_index],
                                                                      sysStorageReaderInstance);
                            fat16Reader.GetPartitionInformation(ref partitionTable[p_index]);
                            fileSystemReaders.Add(partitionTable[p_index].PartitionID.ReaderId, fat16Reader);
                        }
                        else if ((int)FileSystemType.FS_APFS == (int)partitionTable[p_index].FileSystemType)
                        {
                            Logger.Error("Checking with APFS Volume Offset at 3636");
                            partitionTable[p_index].PartitionID.ReaderId = Guid.NewGuid().ToString();
                            RAWReader apfReader = new RAWReader(this, partitionTable[p_index],
                                                                      sysStorageReaderInstance);   // APFS re interperating with non mac driver 
                            fileSystemReaders.Add(partitionTable[p_index].PartitionID.ReaderId, apfReader);
                        }
                        partitionTable[p_index].DeviceID = sysStorageReaderInstance.Name;
                        // The media-type text is set only when the disk has geometry and the
                        // lookup table knows its media type. Otherwise `DeviceMediaType` is left
                        // unset.
                        if (sysStorageReaderInstance.DiskGeometry != null && DLLImportClass.Instance().MediaDetails.ContainsKey(sysStorageReaderInstance.DiskGeometry.Value.MediaType))
                        {

                            partitionTable[p_index].DeviceMediaType = DLLImportClass.Instance().MediaDetails[sysStorageReaderInstance.DiskGeometry.Value.MediaType];
                        }
                        try
                        {
                            // Failures reading `Size` and, below, failures while reading the label
                            // are swallowed, so one partition's problems do not stop the rest of
                            // the table.
                            partitionTable[p_index].DeviceSize = (ulong)sysStorageReaderInstance.Size;
                        }
                        catch (Exception)
                        { }
                        try
                        {
                            LableReading(partitionTable[p_index]);
                        }
                        catch (Exception)
                        { }
                    }
                }
                canReadMore = true;
            }
            return canReadMore;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LableReading(PartitionInfo currentPartitionInfo)
        {
            // The 12-byte key is the 4-byte disk signature followed by the 8-byte byte offset,
            // both little-endian. It is compared byte for byte with each 12-byte value under
            // MountedDevices.
            byte[] data = new byte[12];

            LittleEndianWriter.WriteUInt32(data, 0, (uint)currentPartitionInfo.DiskSignature);
            LittleEndianWriter.WriteUInt64(data, 4, (ulong)currentPartitionInfo.Offset);
            RegistryKey r = Registry.LocalMachine.OpenSubKey("SYSTEM\\MountedDevices");
            foreach (string x in r.GetValueNames())
            {
                object o = r.GetValue(x);
                byte[] p = o as byte[];
                if (p != null && p.Length == 12)
                {
                    if (ByteUtils.AreByteArraysEqual(p, data))
                    {
                        if (x.StartsWith(@"\??\Volume"))
                        {
                            // Removing the 10-character `\??\Volume` prefix leaves the braced
                            // GUID. The GUID is parsed and rebuilt into the `\\?\Volume{...}\`
                            // form that the Win32 volume API takes.
                            string parse = x.Substring(10);
                            Guid z = new Guid(parse);
                            string volume = string.Format(@"\\?\Volume{0}\", z.ToString("B"));

                            char[] volumePaths = new char[260];
                            uint retvalSize = 0;
                            bool success = DLLImportClass.GetVolumePathNamesForVolumeNameW(volume, volumePaths, (uint)volumePaths.Length, ref retvalSize);
                            if (success == true)
                            {
                                // `retvalSize` counts the characters written, including
                                // separators. Backslashes are removed, and the rest is appended to
                                // the label in parentheses.
                                string volumePathNames = new string(volumePaths, 0, (int)retvalSize).Replace("\\", string.Empty);
                                currentPartitionInfo.PartitionLabel = currentPartitionInfo.PartitionLabel + "(" + volumePathNames + ")";
                            }
                            else
                            {
                                // When the first call fails with this error code, it is repeated
                                // with a buffer sized from `retvalSize`. That second result does
                                // not change the label.
                                UInt16 errorCode = 0xea;
                                if (Marshal.GetLastWin32Error() == errorCode)
                                {
                                    volumePaths = new char[retvalSize];
                                    success = DLLImportClass.GetVolumePathNamesForVolumeNameW(volume, volumePaths, (uint)volumePaths.Length, ref retvalSize);
                                }
                            }

                            // Only the first matching volume entry is used.
                            break;

                        }
                    }
                }
            }
        }
        #endregion
    }
}
