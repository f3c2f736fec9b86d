/*
 * Holds the results of summarizing one session around the SessionInfo it was built from. Every
 * collection is created empty in the constructor so callers can fill it by key, and
 * PatientSummarizedTherapyDataV4 files the session under Information.StartTime.
 */
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V4
{
    /// <summary>
    /// One summarized session: its statistics, settings, events, histograms and IPAP periodic data.
    /// </summary>
    public class SummarizedSessionV4
    {
        public SummarizedSessionV4(SessionInfo information)
        {
            Information = information;
            SessionStatistics = new Dictionary<Statistics, float>();
            SessionSettings = new Dictionary<Settings, float>();
            SessionEvents = new Dictionary<SessionEvents, List<RelativeTimeData>>();
            EventsAtPressureHistogram = new Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCounterAtPressureData>>();
            EventsAtOximetryLevelHistogram = new Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>>();
            MaxIpapPressurePeriodic = new List<RelativeTimePeriodicData>();
            MinIpapPressurePeriodic = new List<RelativeTimePeriodicData>();
        }

        /// <summary>
        /// Set only here; its StartTime is the key the PSTD uses, so adding two sessions with the
        /// same start makes SortedList.Add throw.
        /// </summary>
        public SessionInfo Information { get; private set; }

        public bool Suspect { get; set; }

        /// <summary>
        /// Setters are public, so any collection can be replaced after construction, including with
        /// null.
        /// </summary>
        public Dictionary<Statistics, float> SessionStatistics { get; set; }

        public Dictionary<Settings, float> SessionSettings { get; set; }

        public Dictionary<SessionEvents, List<RelativeTimeData>> SessionEvents { get; set; }

        public Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCounterAtPressureData>> EventsAtPressureHistogram { get; set; }

        public Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>> EventsAtOximetryLevelHistogram { get; set; }

        /// <summary>
        /// Starts empty; each entry's duration follows from its value count and period.
        /// </summary>
        public List<RelativeTimePeriodicData> MaxIpapPressurePeriodic { get; set; }

        public List<RelativeTimePeriodicData> MinIpapPressurePeriodic { get; set; }
    }
}
