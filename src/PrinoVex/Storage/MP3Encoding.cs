using System.Runtime.CompilerServices;

namespace PrinoVex.Storage
{
    /// <summary>
    /// Tables of the MPEG audio frame header, used to find the length of each frame of a carved MP3 file.
    /// </summary>
    public static class MP3Encoding
    {
        /// <summary>
        /// Bit rates in kbit/s, by the header's 4-bit bit-rate index (row) and the column that
        /// ObtainColumnIndexForBitrates gives: MPEG-1 Layer I, MPEG-1 Layer II, MPEG-1 Layer III,
        /// MPEG-2/2.5 Layer I, MPEG-2/2.5 Layer II and III. Index 0 ("free") and 15 ("bad") have no rate: 0.
        /// </summary>
        public static int[,] BitrateEncoding = new int[,]
        {
            {   0,   0,   0,   0,   0 },
            {  32,  32,  32,  32,   8 },
            {  64,  48,  40,  48,  16 },
            {  96,  56,  48,  56,  24 },
            { 128,  64,  56,  64,  32 },
            { 160,  80,  64,  80,  40 },
            { 192,  96,  80,  96,  48 },
            { 224, 112,  96, 112,  56 },
            { 256, 128, 112, 128,  64 },
            { 288, 160, 128, 144,  80 },
            { 320, 192, 160, 160,  96 },
            { 352, 224, 192, 176, 112 },
            { 384, 256, 224, 192, 128 },
            { 416, 320, 256, 224, 144 },
            { 448, 384, 320, 256, 160 },
            {   0,   0,   0,   0,   0 }
        };

        /// <summary>
        /// Sampling rates in Hz, by the header's 2-bit sampling-rate index (row) and the low bit of the version
        /// (column 0: MPEG-2, column 1: MPEG-1). Index 3 is reserved: 0.
        /// </summary>
        public static int[,] FrequencyEncoding = new int[,]
        {
            { 22050, 44100 },
            { 24000, 48000 },
            { 16000, 32000 },
            {     0,     0 }
        };

        /// <summary>
        /// Gives the column of BitrateEncoding for a frame.
        /// </summary>
        /// <param name="p_bytVersionBit">low bit of the version: 1 for MPEG-1, 0 for MPEG-2/2.5</param>
        /// <param name="p_bytLayerDescriptionBit">layer bits: 3 for Layer I, 2 for Layer II, 1 for Layer III</param>
        /// <returns>the column, or -1 for the reserved layer 0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ObtainColumnIndexForBitrates(byte p_bytVersionBit, byte p_bytLayerDescriptionBit)
        {
            // -1 stands for the reserved layer value 0 or anything above 3. Callers must test for
            // it before indexing BitrateEncoding, which throws IndexOutOfRangeException on a
            // negative column.
            int intColumn = -1;
            if (p_bytLayerDescriptionBit >= 1 && p_bytLayerDescriptionBit <= 3)
            {
                if (p_bytVersionBit == 1)
                    intColumn = 3 - p_bytLayerDescriptionBit;
                else
                    intColumn = p_bytLayerDescriptionBit == 3 ? 3 : 4;
            }
            return intColumn;
        }
    }
}
