using log4net;
using PrinoVex.IO;
using PrinoVex.Storage;
using Storage.Dynamic.Database;
using Storage.Dynamic.Database.Records;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Utilities;

namespace Storage.Dynamic.Blocks
{
    /// <summary>
    /// Reads the LDM structures of a dynamic disk: PRIVHEAD, TOCBLOCK, VMDB and the VBLK database records
    /// </summary>
    public class DynamicHeadersReading
    {
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(DynamicHeadersReading));

        private const string PrivateHeaderSignature = "PRIVHEAD";
        private const string TocBlockSignature = "TOCBLOCK";
        private const string ConfigRegionName = "config";
        private const string VolumeManagerDatabaseSignature = "VMDB";
        private const string VBlkSignature = "VBLK";

        /// <summary>
        /// offset of the disk GUID string (64 bytes, null padded) in the PRIVHEAD
        /// </summary>
        private const int DiskGuidOffset = 0x30;
        private const int DiskGuidLength = 64;

        /// <summary>
        /// offset of the number of VBLK blocks in the VMDB
        /// </summary>
        private const int NumberOfVBlksOffset = 0x04;

        /// <summary>
        /// VBLK header: group number, record number in the group, number of records of the group; the record follows
        /// </summary>
        private const int VBlkGroupNumberOffset = 0x08;
        private const int VBlkRecordNumberOffset = 0x0C;
        private const int VBlkNumberOfRecordsOffset = 0x0E;
        private const int VBlkHeaderSize = 0x10;
        private const int RecordTypeOffset = 0x13;

        /// <summary>
        /// method to read the private header at sector 6 of an MBR dynamic disk
        /// </summary>
        /// <param name="reader">disk to read</param>
        /// <returns>private header, null if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrivateHeader PrivateHeaderReading(SysStorageReader reader)
        {
            return PrivateHeaderReading(reader, ConfigurationSettings.PrivHeadOffset);
        }

        /// <summary>
        /// method to read the private header at the given disk offset
        /// </summary>
        /// <param name="reader">disk to read</param>
        /// <param name="privateHeaderOffset">offset of the PRIVHEAD in bytes</param>
        /// <returns>private header, null if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrivateHeader PrivateHeaderReading(SysStorageReader reader, long privateHeaderOffset)
        {
            PrivateHeader privateHeader = null;
            byte[] buffer = null;
            try
            {
                if (reader.Read(out buffer, privateHeaderOffset, Common.DiskSectorSize) && buffer != null && buffer.Length >= Common.DiskSectorSize
                    && Encoding.ASCII.GetString(buffer, 0, PrivateHeaderSignature.Length) == PrivateHeaderSignature)
                {
                    Guid diskGuid;
                    Guid.TryParse(Encoding.ASCII.GetString(buffer, DiskGuidOffset, DiskGuidLength).TrimEnd('\0'), out diskGuid);

                    privateHeader = new PrivateHeader();
                    privateHeader.DiskGuid = diskGuid;
                    privateHeader.PublicRegionStartLBA = BigEndianConverter.ToUInt64(buffer, ConfigurationSettings.PublicRegionStartOffset);
                    privateHeader.PrivateRegionStartLBA = BigEndianConverter.ToUInt64(buffer, ConfigurationSettings.PrivateRegionStartOffset);
                    privateHeader.PrimaryTocLBA = BigEndianConverter.ToUInt64(buffer, ConfigurationSettings.TOCBlockOffset);
                }
                else
                {
                    LoggerInstance.Error("PRIVHEAD not found at offset " + privateHeaderOffset);
                }
            }
            catch (Exception exp)
            {
                LoggerInstance.Error("PrivateHeaderReading : " + exp);
                privateHeader = null;
            }
            return privateHeader;
        }

        /// <summary>
        /// method to read the TOCBLOCK that the private header points to
        /// </summary>
        /// <param name="reader">disk to read</param>
        /// <param name="privateHeader">private header of the disk</param>
        /// <returns>TOC block with the config region, null if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TocBlock TOCBlockReading(SysStorageReader reader, PrivateHeader privateHeader)
        {
            TocBlock tocBlock = null;
            byte[] buffer = null;
            try
            {
                if (privateHeader == null)
                    return null;

                long tocOffset = (long)(privateHeader.PrivateRegionStartLBA + privateHeader.PrimaryTocLBA) * Common.DiskSectorSize;
                if (reader.Read(out buffer, tocOffset, Common.DiskSectorSize) && buffer != null && buffer.Length >= Common.DiskSectorSize
                    && Encoding.ASCII.GetString(buffer, 0, TocBlockSignature.Length) == TocBlockSignature)
                {
                    // the config region is one of the two regions the TOC lists
                    foreach (int regionOffset in new int[] { ConfigurationSettings.TOCRegion0Offset, ConfigurationSettings.TOCRegion1Offset })
                    {
                        if (Encoding.ASCII.GetString(buffer, regionOffset, 8).TrimEnd('\0') == ConfigRegionName)
                        {
                            tocBlock = new TocBlock();
                            tocBlock.ConfigStartLBA = BigEndianConverter.ToUInt64(buffer, regionOffset + ConfigurationSettings.RegionStartLBAOffset);
                            tocBlock.ConfigSizeLBA = BigEndianConverter.ToUInt64(buffer, regionOffset + ConfigurationSettings.RegionSizeLBAOffset);
                            break;
                        }
                    }
                }
                if (tocBlock == null)
                    LoggerInstance.Error("TOCBLOCK with config region not found at offset " + tocOffset);
            }
            catch (Exception exp)
            {
                LoggerInstance.Error("TOCBlockReading : " + exp);
                tocBlock = null;
            }
            return tocBlock;
        }

        /// <summary>
        /// method to read the VMDB header at the start of the config region
        /// </summary>
        /// <param name="reader">disk to read</param>
        /// <param name="privateHeader">private header of the disk</param>
        /// <param name="tocBlock">TOC block of the disk</param>
        /// <returns>VMDB header, null if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VolumeManagerDatabaseHeader VolumeManagerDatabaseHeaderReading(SysStorageReader reader, PrivateHeader privateHeader, TocBlock tocBlock)
        {
            VolumeManagerDatabaseHeader vmdbHeader = null;
            byte[] buffer = null;
            try
            {
                if (privateHeader == null || tocBlock == null)
                    return null;

                long vmdbOffset = GetVolumeManagerDatabaseOffset(privateHeader, tocBlock);
                if (reader.Read(out buffer, vmdbOffset, Common.DiskSectorSize) && buffer != null && buffer.Length >= Common.DiskSectorSize
                    && Encoding.ASCII.GetString(buffer, 0, VolumeManagerDatabaseSignature.Length) == VolumeManagerDatabaseSignature)
                {
                    vmdbHeader = new VolumeManagerDatabaseHeader();
                    vmdbHeader.NumberOfVBlks = BigEndianConverter.ToUInt32(buffer, NumberOfVBlksOffset);
                    vmdbHeader.BlockSize = BigEndianConverter.ToUInt32(buffer, ConfigurationSettings.SizeOfVBLKOffset);
                    vmdbHeader.HeaderSize = BigEndianConverter.ToUInt32(buffer, ConfigurationSettings.HeaderLenghtOffset);
                }
                else
                {
                    LoggerInstance.Error("VMDB not found at offset " + vmdbOffset);
                }
            }
            catch (Exception exp)
            {
                LoggerInstance.Error("VolumeManagerDatabaseHeaderReading : " + exp);
                vmdbHeader = null;
            }
            return vmdbHeader;
        }

        /// <summary>
        /// method to read the VBLK blocks of the database and assemble them into database records
        /// (a record too long for one block spans several blocks of one group)
        /// </summary>
        /// <param name="reader">disk to read</param>
        /// <param name="privateHeader">private header of the disk</param>
        /// <param name="tocBlock">TOC block of the disk</param>
        /// <param name="vmdbHeader">VMDB header of the disk</param>
        /// <returns>volume, component, extent and disk records; null on failure</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<DatabasesRecord> DatabaseRecordReading(SysStorageReader reader, PrivateHeader privateHeader, TocBlock tocBlock, VolumeManagerDatabaseHeader vmdbHeader)
        {
            List<DatabasesRecord> databaseRecords = null;
            byte[] buffer = null;
            try
            {
                if (privateHeader == null || tocBlock == null || vmdbHeader == null)
                    return null;

                long databaseLength = (long)vmdbHeader.NumberOfVBlks * vmdbHeader.BlockSize;
                if (vmdbHeader.BlockSize <= VBlkHeaderSize || databaseLength > (long)tocBlock.ConfigSizeLBA * Common.DiskSectorSize)
                {
                    LoggerInstance.Error("Invalid VMDB : " + vmdbHeader.NumberOfVBlks + " blocks of " + vmdbHeader.BlockSize + " bytes");
                    return null;
                }

                if (!reader.Read(out buffer, GetVolumeManagerDatabaseOffset(privateHeader, tocBlock), (int)databaseLength) || buffer == null || buffer.Length < databaseLength)
                {
                    LoggerInstance.Error("VBLK blocks could not be read");
                    return null;
                }

                databaseRecords = new List<DatabasesRecord>();
                Dictionary<uint, byte[][]> fragmentsByGroup = new Dictionary<uint, byte[][]>();
                int blockSize = (int)vmdbHeader.BlockSize;

                for (int blockOffset = (int)vmdbHeader.HeaderSize; blockOffset + blockSize <= databaseLength; blockOffset += blockSize)
                {
                    if (Encoding.ASCII.GetString(buffer, blockOffset, VBlkSignature.Length) != VBlkSignature)
                        continue;

                    uint groupNumber = BigEndianConverter.ToUInt32(buffer, blockOffset + VBlkGroupNumberOffset);
                    ushort recordNumber = BigEndianConverter.ToUInt16(buffer, blockOffset + VBlkRecordNumberOffset);
                    ushort numberOfRecords = BigEndianConverter.ToUInt16(buffer, blockOffset + VBlkNumberOfRecordsOffset);

                    // a block of no record is free
                    if (numberOfRecords == 0 || recordNumber >= numberOfRecords)
                        continue;

                    byte[] block = new byte[blockSize];
                    Array.Copy(buffer, blockOffset, block, 0, blockSize);

                    if (numberOfRecords == 1)
                    {
                        AddDatabaseRecord(block, databaseRecords);
                        continue;
                    }

                    byte[][] fragments;
                    if (!fragmentsByGroup.TryGetValue(groupNumber, out fragments) || fragments.Length != numberOfRecords)
                    {
                        fragments = new byte[numberOfRecords][];
                        fragmentsByGroup[groupNumber] = fragments;
                    }
                    fragments[recordNumber] = block;

                    if (Array.TrueForAll(fragments, fragment => fragment != null))
                    {
                        // the header of the first block, then the data of every block in order
                        int fragmentDataSize = blockSize - VBlkHeaderSize;
                        byte[] record = new byte[VBlkHeaderSize + fragments.Length * fragmentDataSize];
                        Array.Copy(fragments[0], 0, record, 0, VBlkHeaderSize);
                        for (int index = 0; index < fragments.Length; index++)
                            Array.Copy(fragments[index], VBlkHeaderSize, record, VBlkHeaderSize + index * fragmentDataSize, fragmentDataSize);

                        fragmentsByGroup.Remove(groupNumber);
                        AddDatabaseRecord(record, databaseRecords);
                    }
                }
            }
            catch (Exception exp)
            {
                LoggerInstance.Error("DatabaseRecordReading : " + exp);
                databaseRecords = null;
            }
            return databaseRecords;
        }

        /// <summary>
        /// method to get the disk offset of the VMDB
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static long GetVolumeManagerDatabaseOffset(PrivateHeader privateHeader, TocBlock tocBlock)
        {
            return (long)(privateHeader.PrivateRegionStartLBA + tocBlock.ConfigStartLBA) * Common.DiskSectorSize;
        }

        /// <summary>
        /// method to parse one assembled record and add it to the list when it is a volume, component, extent or disk record
        /// </summary>
        /// <param name="record">the record: VBLK header followed by the record data</param>
        /// <param name="databaseRecords">list to add to</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddDatabaseRecord(byte[] record, List<DatabasesRecord> databaseRecords)
        {
            try
            {
                // the low nibble of the type byte is the record type, the high nibble its revision
                switch ((RecordType)(record[RecordTypeOffset] & 0x0F))
                {
                    case RecordType.Volume:
                        databaseRecords.Add(new VolumeRecord(record));
                        break;
                    case RecordType.Component:
                        databaseRecords.Add(new ComponentRecord(record));
                        break;
                    case RecordType.Extent:
                        databaseRecords.Add(new ExtentRecord(record));
                        break;
                    case RecordType.Disk:
                        databaseRecords.Add(new DiskRecord(record));
                        break;
                }
            }
            catch (Exception exp)
            {
                LoggerInstance.Error("Invalid database record of type " + record[RecordTypeOffset] + " : " + exp.Message);
            }
        }
    }
}
