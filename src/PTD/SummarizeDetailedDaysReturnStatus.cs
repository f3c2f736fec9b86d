using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// The result of PTDSummarizer.SummarizeDetailedDays(): the status, the summarized days
    /// (null when summarization failed) and the suspect data.
    /// </summary>
    public sealed class SummarizeDetailedDaysReturnStatus
    {
        /// <summary>
        /// Keyed by date, so days enumerate in ascending order. It is null when summarization
        /// failed, so check Status first.
        /// </summary>
        public SortedList<DateTime, SummarizedDay> SummarizedDays { get; set; }

        public PTDSummarizationStatus Status { get; set; }

        public SuspectTherapyData SuspectData { get; set; }
    }
}
