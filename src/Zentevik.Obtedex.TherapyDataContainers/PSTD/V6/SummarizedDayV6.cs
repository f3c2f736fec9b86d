using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V6
{
    /// <summary>
    /// One summarized day: its blower and connect time, statistics, settings, histograms,
    /// events, the sessions intersecting it and its periodic channels.
    /// </summary>
    public class SummarizedDayV6
    {
        #region Constructor

        public SummarizedDayV6(DateTime day, TimeSpan sleepZoneOffset, double timeZoneOffset)
        {
            Day = day;
            SleepZoneOffset = sleepZoneOffset;
            TimeZoneOffset = timeZoneOffset;
            IntersectingSessions = new SortedList<DateTime, DaySessionInfo>();
            DayStatistics = new Dictionary<Statistics, float>();
            DaySettings = new Dictionary<Settings, float>();
            DayHistograms = new Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCounterAtPressureData>>>();
            EventsAtOximetryLevelHistogram = new Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>>();
            DayEvents = new Dictionary<SessionEvents, List<RelativeTimeData>>();
            ConnectTimePOU = new List<AbsoluteTimeDuration>();
            BlowerTimePOU = new List<AbsoluteTimeDuration>();
            ConnectTimeDuration = -1;
            BlowerTimeDuration = -1;
            PeriodicChannels = new List<RelativeTimePeriodicChannel>();
        }

        #endregion

        #region Public Properties

        public DateTime Day { get; private set; }

        public TimeSpan SleepZoneOffset { get; private set; }

        public double TimeZoneOffset { get; private set; }

        public bool Suspect { get; set; }

        public int? InteractionID { get; set; }

        /// <summary>
        /// The sessions intersecting the day, keyed by their day relative start time.
        /// </summary>
        public SortedList<DateTime, DaySessionInfo> IntersectingSessions { get; set; }

        public Dictionary<Statistics, float> DayStatistics { get; set; }

        public Dictionary<Settings, float> DaySettings { get; set; }

        public Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCounterAtPressureData>>> DayHistograms { get; set; }

        public Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>> EventsAtOximetryLevelHistogram { get; set; }

        public Dictionary<SessionEvents, List<RelativeTimeData>> DayEvents { get; set; }

        public List<AbsoluteTimeDuration> ConnectTimePOU { get; set; }

        public List<AbsoluteTimeDuration> BlowerTimePOU { get; set; }

        /// <summary>
        /// Seconds the mask was connected in the day; -1 when there is no data.
        /// </summary>
        public float ConnectTimeDuration { get; set; }

        /// <summary>
        /// Seconds the blower ran in the day; -1 when there is no data.
        /// </summary>
        public float BlowerTimeDuration { get; set; }

        public List<RelativeTimePeriodicChannel> PeriodicChannels { get; private set; }

        #endregion

        #region Public Methods

        public void AddDayStatistic(Statistics statistic, float value)
        {
            DayStatistics[statistic] = value;
        }

        public void AddDaySetting(Settings setting, float value)
        {
            DaySettings[setting] = value;
        }

        /// <summary>
        /// Writes the stored value to value and returns true when the day has the statistic.
        /// </summary>
        public bool GetSummarizedDayStatistic(Statistics statistic, ref float value)
        {
            return GetStoredValue(DayStatistics, statistic, ref value);
        }

        /// <summary>
        /// Writes the stored value to value and returns true when the day has the setting.
        /// </summary>
        public bool GetSummarizedDaySetting(Settings setting, ref float value)
        {
            return GetStoredValue(DaySettings, setting, ref value);
        }

        public void AddPeriodicChannel(RelativeTimePeriodicChannel channel)
        {
            PeriodicChannels.Add(channel);
        }

        #endregion

        #region Private Methods

        private static bool GetStoredValue<TKey>(Dictionary<TKey, float> values, TKey key, ref float value)
        {
            float stored;
            if (values.TryGetValue(key, out stored))
            {
                value = stored;
                return true;
            }

            return false;
        }

        #endregion
    }
}
