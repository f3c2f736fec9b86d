namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// The kind of summary being built.  The summarizer sets Day or DetailedDay; the day storage
    /// reads them as Cumulative and NonCumulative, the waveform summarizer as Summarized.
    /// </summary>
    internal enum SummarizationType
    {
        Day = 0,
        Cumulative = Day,
        Summarized = Day,
        DetailedDay = 1,
        NonCumulative = DetailedDay
    }
}
