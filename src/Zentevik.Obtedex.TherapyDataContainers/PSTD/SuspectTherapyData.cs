using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// The downloads, days and sessions whose data is suspect after merging.
    /// </summary>
    public class SuspectTherapyData
    {
        public SuspectTherapyData()
        {
            SuspectDownloads = new List<int>();
            SuspectDays = new List<DateTime>();
            SuspectSessions = new List<SessionInfo>();
        }

        /// <summary>
        /// The interaction IDs of the suspect downloads.
        /// </summary>
        public List<int> SuspectDownloads { get; private set; }

        public List<DateTime> SuspectDays { get; private set; }

        public IList<SessionInfo> SuspectSessions { get; private set; }
    }
}
