using System.Collections.Generic;

namespace PrinoVex.Storage
{
    class FileTypeIDEnum
    {
        /// <summary>
        /// File types defined by this enum, ||DONT CHANGE THE INDEX||, add new entries in the bottom of the list
        /// </summary>
        public enum FileType : int
        {
            None = 3,
            ZIP = 4,
            JPEG = 5,
            GIF = 6,
            OFFICE972003 = 7,
            DOC = 8,
            PPT = 9,
            XLS = 10,
            PDF = 11,
            MP3 = 12,
            PNG = 13,
            OFFICE2007_15 = 14,
            DOCX = 15,
            PPTX = 16,
            XLSX = 17,
            WAV = 18,
            AVI = 19,
            MPG = 20,
            BMP = 21,
            PST = 22,
            ICS = 23,
            VCF = 24,
            RTF = 25,
            HTML = 26,
            CDR = 27,
            EPUB = 28,
            ODT = 29,
            DMG = 30,
            Mp4 = 31,
            OST = 32,
            ThreeG2 = 33,
            MOV = 34,
            M4V = 35,
            M4A = 36,
            OGG = 37,
            WMV = 38,
            MRW = 39,
            ThreeGP = 40,
            ANI = 41,
            AU = 42,
            SWF = 43,
            AIFF = 44,
            WMF = 45,
            SVG = 46,
            ICDR = 47,
            AI = 48,
            EPS = 49,
            MIDI = 50,
            VQF = 51,
            SITX = 52,
            WMA = 53,
            ISO = 54,
            SIT = 55,
            MXF = 56,
            RA = 57,
            RAE = 58,
            RM = 59,
            SevenZ = 60,
            TAR = 61,
            ARJ = 62,
            MDB = 63,
            RPM = 64,
            EDB = 65,
            SQLITE = 66,
            XPS = 67,
            NSF = 68,
            ACCDB = 69,
            MKV = 70,
            TIFFB = 71,
            TIFFL = 72,
            CR2B = 73,
            CR2L = 74,
            DBX = 75,
            DOCM = 76,
            AEP = 77,
            DOTX = 78,
            DOTM = 79,
            XLSB = 80,
            XLTX = 81,
            XLTM = 82,
            XLSM = 83,
            ICO = 84,
            PS = 85,
            INDD = 86,
            RAF = 87,
            PAT = 88,
            X3F = 89,
            CAB = 90,
            NEFB = 91,
            NEFL = 92,
            PEFB = 93,
            PEFL = 94,
            FH9 = 95,
            FH11 = 96,
        }

        /// <summary>
        /// File types starting with number, which if used as stream name may conflict with its parent name
        /// </summary>
        public static readonly Dictionary<int, string> FileTypeStartingWithNumber = new Dictionary<int, string>()
        {
            { (int) FileType.ThreeG2, "3G2" },
            { (int) FileType.ThreeGP, "3GP" },
            { (int) FileType.SevenZ, "7Z" }
        };

        /// <summary>
        /// File types sharing the same extension with another file type, mapped to that shared extension.
        /// This will help to resolve naming clash in disk base archives.
        /// </summary>
        public static readonly Dictionary<int, string> ConflictSameFileExtension = new Dictionary<int, string>()
        {
            { (int) FileType.ICDR, "CDR" },
            { (int) FileType.RAE, "RA" },
            { (int) FileType.TAR, "TAR.XZ" },
            { (int) FileType.TIFFL, "TIFF" },
            { (int) FileType.CR2L, "CR2" },
            { (int) FileType.NEFL, "NEF" },
            { (int) FileType.PEFB, "PEF" }
        };

        /// <summary>
        /// Some extensions get converted to the same folder name like "tiff", "tiffl", "tiffb", all of them get
        /// converted to tiff folder. This dictionary will store the mapping collision for such file types.
        /// </summary>
        public static readonly Dictionary<int, int> ResolveFolderCreationProblem = new Dictionary<int, int>()
        {
            { (int) FileType.ICDR, (int) FileType.CDR },
            { (int) FileType.RAE, (int) FileType.RA },
            { (int) FileType.TIFFL, (int) FileType.TIFFB },
            { (int) FileType.CR2B, (int) FileType.CR2L },
            { (int) FileType.NEFB, (int) FileType.NEFL },
            { (int) FileType.PEFB, (int) FileType.PEFL },
        };
    }
}
