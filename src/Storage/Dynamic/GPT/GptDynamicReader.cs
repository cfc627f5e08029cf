using CDT.FileSystemItems;
using log4net;
using PrinoVex.IO;
using PrinoVex.Storage;
using Storage.Dynamic.MBR;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Utilities;

namespace Storage.Dynamic.GPT
{
    /// <summary>
    /// GPT based Dynamic Reader: the LDM database of a GPT dynamic disk is the LDM metadata partition
    /// </summary>
    public static class GptDynamicReader
    {
        private static readonly ILog LoggerInstance = LogManager.GetLogger(typeof(GptDynamicReader));

        /// <summary>
        /// partition type GUIDs of the LDM metadata partition and the LDM data partition
        /// </summary>
        private static readonly Guid LdmMetadataPartitionTypeGuid = new Guid("5808C8AA-7E8F-42E0-85D2-E1E90434CFB3");
        private static readonly Guid LdmDataPartitionTypeGuid = new Guid("AF9B60A0-1431-4F62-BC68-3311714A69AD");

        /// <summary>
        /// GPT header (LBA 1): signature, partition entries LBA, number of entries, size of an entry
        /// </summary>
        private const string GptHeaderSignature = "EFI PART";
        private const int PartitionEntriesLBAOffset = 0x48;
        private const int NumberOfPartitionEntriesOffset = 0x50;
        private const int PartitionEntrySizeOffset = 0x54;

        /// <summary>
        /// GPT partition entry: last LBA of the partition
        /// </summary>
        private const int PartitionEntryLastLBAOffset = 0x28;

        /// <summary>
        /// method to check if the GPT disk is dynamic: it holds an LDM metadata or LDM data partition
        /// </summary>
        /// <param name="partitionTable">GPT entries, PartitionGUID holding the partition type GUID</param>
        /// <returns>true if dynamic else false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDynamicGPT(List<PartitionInfo> partitionTable)
        {
            if (partitionTable == null)
                return false;

            foreach (PartitionInfo partitionInfo in partitionTable)
            {
                Guid partitionTypeGuid;
                if (Guid.TryParse(partitionInfo.PartitionGUID, out partitionTypeGuid)
                    && (partitionTypeGuid == LdmMetadataPartitionTypeGuid || partitionTypeGuid == LdmDataPartitionTypeGuid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// method to get the dynamic volumes of a GPT disk
        /// </summary>
        /// <param name="sysStorageReaderInstance">the disk</param>
        /// <returns>List of partition entries</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<PartitionInfo> getDynamicPartition(SysStorageReader sysStorageReaderInstance)
        {
            long privateHeaderOffset = GetPrivateHeaderOffset(sysStorageReaderInstance);
            if (privateHeaderOffset < 0)
            {
                LoggerInstance.Error("LDM metadata partition not found");
                return new List<PartitionInfo>();
            }
            // past the PRIVHEAD, the LDM database is read as on an MBR dynamic disk
            return MBRDynamicReader.getDynamicPartition(sysStorageReaderInstance, privateHeaderOffset);
        }

        /// <summary>
        /// method to find the private header: the last sector of the LDM metadata partition
        /// </summary>
        /// <param name="sysStorageReaderInstance">the disk</param>
        /// <returns>offset of the PRIVHEAD in bytes, -1 if there is no LDM metadata partition</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static long GetPrivateHeaderOffset(SysStorageReader sysStorageReaderInstance)
        {
            byte[] gptHeader = null;
            byte[] partitionEntries = null;

            if (!sysStorageReaderInstance.Read(out gptHeader, Common.DiskSectorSize, Common.DiskSectorSize) || gptHeader == null
                || gptHeader.Length < Common.DiskSectorSize || Encoding.ASCII.GetString(gptHeader, 0, GptHeaderSignature.Length) != GptHeaderSignature)
            {
                return -1;
            }

            long partitionEntriesLBA = LittleEndianConverter.ToInt64(gptHeader, PartitionEntriesLBAOffset);
            int numberOfPartitionEntries = (int)LittleEndianConverter.ToUInt32(gptHeader, NumberOfPartitionEntriesOffset);
            int partitionEntrySize = (int)LittleEndianConverter.ToUInt32(gptHeader, PartitionEntrySizeOffset);
            if (numberOfPartitionEntries <= 0 || partitionEntrySize < PartitionEntryLastLBAOffset + 8)
                return -1;

            int entriesLength = numberOfPartitionEntries * partitionEntrySize;
            if (!sysStorageReaderInstance.Read(out partitionEntries, partitionEntriesLBA * Common.DiskSectorSize, entriesLength)
                || partitionEntries == null || partitionEntries.Length < entriesLength)
            {
                return -1;
            }

            for (int entryOffset = 0; entryOffset < entriesLength; entryOffset += partitionEntrySize)
            {
                if (LittleEndianConverter.ToGuid(partitionEntries, entryOffset) == LdmMetadataPartitionTypeGuid)
                    return LittleEndianConverter.ToInt64(partitionEntries, entryOffset + PartitionEntryLastLBAOffset) * Common.DiskSectorSize;
            }
            return -1;
        }
    }
}
