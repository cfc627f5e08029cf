using System;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace PrinoVex.Storage
{
    /// <summary>
    /// The application settings
    /// </summary>
    internal static class ConfigurationSettings
    {
        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public static string ProductName;

        /// <summary>
        /// Gets or sets the size of the max.
        /// </summary>
        /// <value>
        /// The size of the max.
        /// </value>
        public static long MaxSizeForCarving;

        /// <summary>
        /// Gets or sets the private region start offset.
        /// </summary>
        /// <value>
        /// The private region start offset.
        /// </value>
        public static int PrivateRegionStartOffset;

        /// <summary>
        /// Gets or sets the public region start offset.
        /// </summary>
        /// <value>
        /// The public region start offset.
        /// </value>
        public static int PublicRegionStartOffset;

        /// <summary>
        /// Gets or sets the priv head offset.
        /// </summary>
        /// <value>
        /// The priv head offset.
        /// </value>
        public static int PrivHeadOffset;

        /// <summary>
        /// Gets or sets the toc block offset.
        /// </summary>
        /// <value>
        /// The toc block offset.
        /// </value>
        public static int TOCBlockOffset;

        /// <summary>
        /// Gets or sets the TOC region0 offset.
        /// </summary>
        /// <value>
        /// The TOC region0 offset.
        /// </value>
        public static int TOCRegion0Offset;
        /// <summary>
        /// Gets or sets the TOC region1 offset.
        /// </summary>
        /// <value>
        /// The TOC region1 offset.
        /// </value>
        public static int TOCRegion1Offset;
        /// <summary>
        /// Gets or sets the size of the TOC region.
        /// </summary>
        /// <value>
        /// The size of the TOC region.
        /// </value>
        public static int TOCRegionSize;
        /// <summary>
        /// Gets or sets the offset in the property list that locates the start logical sector adress for a region.
        /// </summary>
        /// <value>
        /// The region start LBA offset.
        /// </value>
        public static int RegionStartLBAOffset;
        /// <summary>
        /// Gets or sets the offset in the property list that locates the size as logical sector adress for a region.
        /// </summary>
        /// <value>
        /// The size of the region LBA.
        /// </value>
        public static int RegionSizeLBAOffset;

        /// <summary>
        /// Gets or sets the size of the VBLK.
        /// </summary>
        /// <value>
        /// The size of the VBLK.
        /// </value>
        public static int SizeOfVBLKOffset;

        /// <summary>
        /// Gets or sets the header lenght offset.
        /// </summary>
        /// <value>
        /// The header lenght offset.
        /// </value>
        public static int HeaderLenghtOffset;
        /// <summary>
        /// Gets or sets a value indicating whether [tool is hdd recovery].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [tool is hdd recovery]; otherwise, <c>false</c>.
        /// </value>
        public static bool ToolIsHDDRecovery;
        /// <summary>
        /// Gets or sets a value indicating whether [tool is SSD recovery].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [tool is SSD recovery]; otherwise, <c>false</c>.
        /// </value>
        public static bool ToolIsSSDRecovery;
        /// <summary>
        /// Gets or sets a value indicating whether [tool is pen drive recovery].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [tool is pen drive recovery]; otherwise, <c>false</c>.
        /// </value>
        public static bool ToolIsPenDriveRecovery;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is WMI use for partitions.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is WMI use for partitions; otherwise, <c>false</c>.
        /// </value>
        public static bool IsWMIUseForPartitions;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is GPT supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is GPT supported; otherwise, <c>false</c>.
        /// </value>
        public static bool IsGPTSupported;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is fat16 supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is fat16 supported; otherwise, <c>false</c>.
        /// </value>
        public static bool IsFAT16Supported;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is data base mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is data base mode; otherwise, <c>false</c>.
        /// </value>
        public static bool IsDataBaseMode;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is EXFat supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is EXFat supported; otherwise, <c>false</c>.
        /// </value>
        public static bool IsexFATSupported;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is CSV report generated for NTFS.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is CSV report generated for NTFS; otherwise, <c>false</c>.
        /// </value>
        public static bool IsCSVReportGeneratedForNTFS;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is CSV report generated for fat32.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is CSV report generated for fat32; otherwise, <c>false</c>.
        /// </value>
        public static bool IsCSVReportGeneratedForFAT32;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is CSV report generated for fat16.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is CSV report generated for fat16; otherwise, <c>false</c>.
        /// </value>
        public static bool IsCSVReportGeneratedForFAT16;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is CSV report generated for ex fat.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is CSV report generated for ex fat; otherwise, <c>false</c>.
        /// </value>
        public static bool IsCSVReportGeneratedForexFAT;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is CSV report generated for raw.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is CSV report generated for raw; otherwise, <c>false</c>.
        /// </value>
        public static bool IsCSVReportGeneratedForRAW;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is error reports generated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is error reports generated; otherwise, <c>false</c>.
        /// </value>
        public static bool IsErrorReportsGenerated;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is report generated for orphans.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is report generated for orphans; otherwise, <c>false</c>.
        /// </value>
        public static bool IsReportGeneratedForOrphans;
        /// <summary>
        /// Gets or sets a value indicating whether [this is recycled bin filename shown].
        /// </summary>
        /// <value>
        /// <c>true</c> if [this is recycled bin filename shown]; otherwise, <c>false</c>.
        /// </value>
        public static bool IsRecycledBinFileNameShown;
        /// <summary>
        /// Gets or sets a value indicating whether [is ex fat root directory start cluster set].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is ex fat root directory start cluster set]; otherwise, <c>false</c>.
        /// </value>
        public static bool IsExFATRootDirectoryStartClusterSet;
        /// <summary>
        /// Gets or sets the ex fat root directory start cluster.
        /// </summary>
        /// <value>
        /// The ex fat root directory start cluster.
        /// </value>
        public static long ExFATRootDirectoryStartCluster;

        public static long DefaultChunckSizeToWrite;

        public static int ConsiderNTFSDataAttributeIndex;

        /// <summary>
        /// Initializes the default settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ConfigurationSettings()
        {
            // ProductName is null when the "Product" key is absent, so SetupReaderForProduct,
            // which calls Contains on it, requires this key to be present.
            ProductName = ConfigurationManager.AppSettings.Get("Product");
            // 15728640 bytes is 15 * 1024 * 1024, that is 15 MiB.
            MaxSizeForCarving = 15728640L;
            PrivateRegionStartOffset = 299;
            PublicRegionStartOffset = 283;
            PrivHeadOffset = 3072;
            TOCBlockOffset = 315;
            // TOCRegion1Offset equals TOCRegion0Offset plus TOCRegionSize (36 + 34 = 70), so the
            // two region entries sit back to back and these three values must change together.
            TOCRegion0Offset = 36;
            TOCRegion1Offset = 70;
            TOCRegionSize = 34;
            RegionStartLBAOffset = 10;
            RegionSizeLBAOffset = 18;
            SizeOfVBLKOffset = 8;
            HeaderLenghtOffset = 12;
            // All three product flags stay false until SetupReaderForProduct runs, which always
            // sets exactly one of them to true.
            ToolIsHDDRecovery = false;
            ToolIsSSDRecovery = false;
            ToolIsPenDriveRecovery = false;
            // These defaults hold only until InitializeSettings runs. There, a missing or
            // unparsable key sets IsWMIUseForPartitions to true, not false.
            IsWMIUseForPartitions = false;
            IsGPTSupported = true;
            IsFAT16Supported = true;
            // InitializeSettings falls back to false for this flag, so once it runs, a missing key
            // turns database mode off.
            IsDataBaseMode = true;
            IsexFATSupported = true;
            IsCSVReportGeneratedForNTFS = false;
            IsCSVReportGeneratedForFAT32 = false;
            IsCSVReportGeneratedForFAT16 = false;
            IsCSVReportGeneratedForexFAT = false;
            // InitializeSettings reads no key for this flag, so it keeps this value through that
            // call.
            IsCSVReportGeneratedForRAW = false;
            IsErrorReportsGenerated = false;
            IsReportGeneratedForOrphans = false;
            // InitializeSettings falls back to false for this flag, unlike this true default.
            IsRecycledBinFileNameShown = true;
            IsExFATRootDirectoryStartClusterSet = false;
            // Used while IsExFATRootDirectoryStartClusterSet is false. InitializeSettings leaves
            // this value untouched when its key cannot be parsed.
            ExFATRootDirectoryStartCluster = 2L;
            // 31457280 bytes is 30 * 1024 * 1024, that is 30 MiB.
            DefaultChunckSizeToWrite = 31457280L;
            // Matches the fallback that InitializeSettings uses when its key is missing or not an
            // integer.
            ConsiderNTFSDataAttributeIndex = 1;
        }

        /// <summary>
        /// Setups the reader for product.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SetupReaderForProduct()
        {
            // Checks run in order and the first match wins, so a name containing both "Hard Drive"
            // and "SSD" selects hard drive recovery. Contains is ordinal and case-sensitive, so
            // "ssd" or "pen" do not match. Return codes are "0" for hard drive, "1" for SSD, "2"
            // for pen drive and "3" for no match.
            if (ProductName.Contains("Hard Drive"))
            {
                // Hard Drive Recovery Enabled
                ToolIsHDDRecovery = true;
                // Clearing the other two flags keeps exactly one product flag true, even when this
                // method is called again.
                ToolIsSSDRecovery = false;
                ToolIsPenDriveRecovery = false;
                return "0";
            }
            else if (ProductName.Contains("SSD"))
            {
                // Solid State Drive Recovery Enabled
                ToolIsHDDRecovery = false;
                ToolIsSSDRecovery = true;
                ToolIsPenDriveRecovery = false;
                return "1";
            }
            else if (ProductName.Contains("Pen"))
            {
                // Pen Drive Recovery Enabled
                ToolIsHDDRecovery = false;
                ToolIsSSDRecovery = false;
                ToolIsPenDriveRecovery = true;
                return "2";
            }
            else
            {
                // default Hard Drive Recovery Enabled
                ToolIsHDDRecovery = true;
                ToolIsSSDRecovery = false;
                ToolIsPenDriveRecovery = false;
                // No match still enables hard drive recovery, so only the returned "3" tells a
                // caller that the name matched nothing.
                return "3";
            }
        }

        /// <summary>
        /// Gets the date time for reports.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDateTimeForReports()
        {
            try
            {
                DateTime currentDateTime = DateTime.Now;
                // The culture-dependent text first has its colons turned into slashes, then every
                // slash turned into a dash, so date and time separators both end as dashes. A
                // pattern like MM/dd/yyyy HH:mm:ss becomes MM-dd-yyyy HH-mm-ss. Swapping the two
                // Replace calls would leave slashes in the result. Spaces and any other separators
                // are kept as they are.
                return currentDateTime.ToString().Replace(":", "/").Replace("/", "-");
            }
            catch (System.Exception)
            {
            }
            // Reached only when formatting throws, so callers get an empty string, never null.
            return string.Empty;
        }

        /// <summary>
        /// Gets the setting value.
        /// </summary>
        /// <param name="keyName">Name of the key.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSettingValue(string keyName)
        {
            // Stays null when the key is absent, the section is empty or reading it throws, so
            // this method never throws itself.
            string value = null;
            try
            {
                if (ConfigurationManager.AppSettings != null)
                {
                    // An empty section returns null without a lookup.
                    if (ConfigurationManager.AppSettings.Count > 0)
                    {
                        value = ConfigurationManager.AppSettings[keyName];
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// Initializes the settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeSettings()
        {
            // Each setting is parsed in its own try block so that one bad or missing value does
            // not stop the rest. bool.Parse throws on null, so a missing key also lands in the
            // catch and takes the fallback. It accepts "true" or "false" in any letter case and
            // ignores surrounding whitespace.
            try
            {
                IsWMIUseForPartitions = bool.Parse(GetSettingValue("IsWMIUseForPartitions"));
            }
            catch (System.Exception)
            {
                // This fallback is true, although the static constructor defaults to false.
                IsWMIUseForPartitions = true;
            }
            try
            {
                IsGPTSupported = bool.Parse(GetSettingValue("IsGPTSupported"));
            }
            catch (System.Exception)
            {
                IsGPTSupported = true;
            }
            try
            {
                IsCSVReportGeneratedForNTFS = bool.Parse(GetSettingValue("IsCSVReportGeneratedForNTFS"));
            }
            catch (System.Exception)
            {
                IsCSVReportGeneratedForNTFS = false;
            }
            try
            {
                IsCSVReportGeneratedForFAT32 = bool.Parse(GetSettingValue("IsCSVReportGeneratedForFAT32"));
            }
            catch (System.Exception)
            {
                IsCSVReportGeneratedForFAT32 = false;
            }
            try
            {
                IsCSVReportGeneratedForFAT16 = bool.Parse(GetSettingValue("IsCSVReportGeneratedForFAT16"));
            }
            catch (System.Exception)
            {
                IsCSVReportGeneratedForFAT16 = false;
            }
            try
            {
                IsCSVReportGeneratedForexFAT = bool.Parse(GetSettingValue("IsCSVReportGeneratedForexFAT"));
            }
            catch (System.Exception)
            {
                IsCSVReportGeneratedForexFAT = false;
            }
            try
            {
                IsReportGeneratedForOrphans = bool.Parse(GetSettingValue("IsReportGeneratedForOrphans"));
            }
            catch (System.Exception)
            {
                IsReportGeneratedForOrphans = false;
            }
            try
            {
                IsErrorReportsGenerated = bool.Parse(GetSettingValue("IsErrorReportsGenerated"));
            }
            catch (System.Exception)
            {
                IsErrorReportsGenerated = false;
            }
            try
            {
                IsFAT16Supported = bool.Parse(GetSettingValue("IsFAT16Supported"));
            }
            catch (System.Exception)
            {
                IsFAT16Supported = true;
            }
            try
            {
                IsRecycledBinFileNameShown = bool.Parse(GetSettingValue("IsRecycledBinFileNameShown"));
            }
            catch (System.Exception)
            {
                // This fallback is false, while the static constructor defaults to true.
                IsRecycledBinFileNameShown = false;
            }
            try
            {
                IsDataBaseMode = bool.Parse(GetSettingValue("IsDataBaseMode"));
            }
            catch (System.Exception)
            {
                // This fallback is false, while the static constructor defaults to true.
                IsDataBaseMode = false;
            }
            try
            {
                IsexFATSupported = bool.Parse(GetSettingValue("IsexFATSupported"));
            }
            catch (System.Exception)
            {
                IsexFATSupported = true;
            }
            try
            {
                // The flag is set only after the parse succeeds. On failure the cluster keeps its
                // earlier value and the flag is cleared.
                ExFATRootDirectoryStartCluster = Int64.Parse(GetSettingValue("ExFATRootDirectoryStartCluster"));
                IsExFATRootDirectoryStartClusterSet = true;
            }
            catch (System.Exception)
            {
                IsExFATRootDirectoryStartClusterSet = false;
            }
            try
            {
                // Any missing or non-integer value gives 1, the same as the static constructor
                // default.
                ConsiderNTFSDataAttributeIndex = int.Parse(GetSettingValue("ConsiderNTFSDataAttributeIndex"));
            }
            catch (Exception)
            {
                ConsiderNTFSDataAttributeIndex = 1;
            }
        }

        /// <summary>
        /// Defines the possible values for Application report index.
        /// </summary>
        public enum ReportIndex
        {
            /// <summary>
            /// Used to show scan fails
            /// </summary>
            ScanFails = 0,

            /// <summary>
            /// Used to show files
            /// </summary>
            Files,

            /// <summary>
            /// Used to show folders
            /// </summary>
            Folders,

            /// <summary>
            /// Used to show duplicate files
            /// </summary>
            DuplicateFiles,

            /// <summary>
            /// Used to show duplicate folders
            /// </summary>
            DuplicateFolders,

            /// <summary>
            /// Used to show pending files
            /// </summary>
            PendingFiles,

            /// <summary>
            /// Used to show pending folders
            /// </summary>
            PendingFolders,

            /// <summary>
            /// Used to show orphans
            /// </summary>
            Orphans
        }
    }
}
