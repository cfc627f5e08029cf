using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace PrinoVex.Storage.Core.NTFS
{
    /// <summary>
    /// One data run of a file. When its file is inserted, the data access layer numbers the runs
    /// consecutively in list order into Index. It links them through PreviousIndex and NextIndex,
    /// with -1 at either end.
    /// </summary>
    public class DataRunAttribute
    {
        #region Variables

        private long _LogicalVCNOffsetIncluster;
        private long _VCNOffset;
        private long _LogicalClusterLength;
        private long _ClusterLength;
        private List<DataRunAttribute> _VHDXDataRuns;
        private Operation _OffsetRealtiveToPreviousOperation;

        #endregion

        #region Public Enums

        /// <summary>
        /// Stored in the database as its Int32 value, so renumbering changes the meaning of rows
        /// already written. Add and ePlus equal realtiveAdd (0), Reverse and eMinus equal
        /// relativeMinus (1), and None is 2.
        /// </summary>
        public enum Operation
        {
            realtiveAdd = 0,
            relativeMinus,
            None,
            Add = realtiveAdd,
            ePlus = realtiveAdd,
            Reverse = relativeMinus,
            eMinus = relativeMinus,
        }

        #endregion

        #region Public Properties

        public long LogicalVCNOffsetInCluster
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _LogicalVCNOffsetIncluster; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _LogicalVCNOffsetIncluster = value; }
        }

        /// <summary>
        /// Gets or sets the VCN offset.
        /// </summary>
        /// <value>
        /// The VCN offset.
        /// </value>
        public long VCNOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _VCNOffset; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _VCNOffset = value; }
        }

        /// <summary>
        /// Gets or sets the length cluster.
        /// </summary>
        /// <value>
        /// The length cluster.
        /// </value>
        public long LogicalClusterLength
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _LogicalClusterLength; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _LogicalClusterLength = value; }
        }
        
        /// <summary>
        /// Gets or sets the length of the cluster.
        /// </summary>
        /// <value>
        /// The length of the cluster.
        /// </value>
        public long ClusterLength
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _ClusterLength; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _ClusterLength = value;}
        }

        /// <summary>
        /// Gets or sets the data runs.
        /// </summary>
        /// <value>
        /// The data runs.
        /// </value>
        public List<DataRunAttribute> VHDXDataRuns
        {
            // Not written to the database. Only the four offset and length values, the three
            // indices and the operation are stored, so this list and DataRuns are empty or null on
            // anything rebuilt from rows.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _VHDXDataRuns; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _VHDXDataRuns = value; }
        }

        /// <summary>
        /// A new instance holds 0 here, which reads as realtiveAdd, not None.
        /// </summary>
        public Operation OffsetRealtiveToPreviousOperation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OffsetRealtiveToPreviousOperation; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _OffsetRealtiveToPreviousOperation = value; }
        }

        /// <summary>
        /// Gets or sets the index of the data run (its key in the database).
        /// </summary>
        public long Index { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the index of the previous data run of the file.
        /// </summary>
        public long PreviousIndex { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the index of the next data run of the file.
        /// </summary>
        public long NextIndex { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the data runs collected with this data run.
        /// </summary>
        public List<DataRunAttribute> DataRuns { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

#endregion
    }
}
