/*
 * Holds one folder's node number alongside its earlier and changed names and paths; each member is
 * a plain auto-property without checks, so any value, including null, is stored unchanged.
 */
using System;

namespace PrinoVex.Storage
{
    public class RecycledBinChangedFolderClass
    {
        public Int64 FolderNodeNumber
        {
            get;
            set;
        }

        public String OlderSysFolderName
        {
            get;
            set;
        }

        public String OlderSysFolderPath
        {
            get;
            set;
        }

        public String ChangedSysFolderName
        {
            get;
            set;
        }

        public String ChangedSysFolderPath
        {
            get;
            set;
        }
    }
}
