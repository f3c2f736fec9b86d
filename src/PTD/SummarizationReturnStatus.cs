using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// The result of PTDSummarizer.Summarize(): the status, and on success the final PSTD,
    /// the suspect data and whether the new PTDs brought sessions not known before.
    /// </summary>
    public sealed class SummarizationReturnStatus
    {
        public PTDSummarizationStatus Status { get; set; }

        /// <summary>
        /// The summary above says this is meaningful only on success, so check Status before
        /// reading it or SuspectData.
        /// </summary>
        public PatientSummarizedTherapyData PSTD { get; set; }

        public SuspectTherapyData SuspectData { get; set; }

        /// <summary>
        /// Whether the new PTDs brought sessions not known before, as the summary above puts it.
        /// </summary>
        public bool HasNewSessions { get; set; }
    }
}
