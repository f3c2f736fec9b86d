namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// The kind of summary being built: Summarize() builds Day summaries, SummarizeDetailedDays()
    /// DetailedDay ones.
    /// </summary>
    internal enum SummarizationType
    {
        /// <summary>
        /// The values are explicit, and Day is zero, so default(SummarizationType) is Day.
        /// </summary>
        Day = 0,
        DetailedDay = 1
    }
}
