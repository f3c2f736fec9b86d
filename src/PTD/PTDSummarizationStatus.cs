/*
 * Lists the outcomes a summarization call reports: success, a failure naming the step that failed,
 * or a general error.
 */
namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// The outcome of a summarization call.
    /// </summary>
    public enum PTDSummarizationStatus
    {
        /// <summary>
        /// Success is the zero value, so a status that was never assigned reads as Success.
        /// </summary>
        Success = 0,
        SummarizationFailedInvalidPTD = 1,
        SummarizationFailedUnableToInitializeProcessor = 2,
        SummarizationFailedCouldNotSummarizeData = 3,
        SummarizationFailedUnableToExtractPSTDDayData = 4,
        SummarizationFailedUnableToExtractPSTDSessionData = 5,
        SummarizationFailedUnableToProcessSummarizedData = 6,
        GeneralError = 7
    }
}
