/*
 * Groups key, value and index-root offsets and sizes with a record array and length, as mutable
 * fields open to code in the same assembly.
 */
namespace PrinoVex.Storage
{
    internal class TreeStructure
    {
        internal int keyOffset;
        internal int sizeOfKey;
        internal int valueOffset;
        internal int sizeOfValue;
        internal int keysStartingOffset;
        internal int numberOfKeys;
        internal int sizeofIndexRoot;
        internal int[] records;
        internal int recordLength;

        /// <summary>
        /// Fields not assigned here keep their C# defaults, so numberOfKeys and recordLength start
        /// at zero and records at null.
        /// </summary>
        public TreeStructure()
        {
            keyOffset = 0;
            sizeOfKey = 0;
            valueOffset = 0;
            sizeOfValue = 0;
            keysStartingOffset = 0;
            sizeofIndexRoot = 0;
        }
    }
}
