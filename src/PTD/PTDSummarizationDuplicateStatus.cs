/*
 * Declares four named status codes with fixed integer values from 0 to 3.
 */
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    internal enum PTDSummarizationDuplicateStatus
    {
        /// <summary>
        /// Zero makes this the value of any field of this type that is left unassigned.
        /// </summary>
        No_Duplicates_Found = 0,
        Duplicates_Found_Handled = 1,
        Failure = 2,
        Time_Out_Getting_CandidateSessions = 3
    }
}
