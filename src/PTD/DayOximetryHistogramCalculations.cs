using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// A container class for holding the daily summarized Oximetry histogram level.
    /// </summary>
    public sealed class DayOximetryHistogramContainer
    {
        /// <summary>
        /// The seconds at oximetry level histogram.
        /// </summary>
        internal SortedList<int, List<HistogramCountersAtOxygenSaturationData>> secondsAtO2SaturationLevel = new SortedList<int, List<HistogramCountersAtOxygenSaturationData>>();        
    }

    /// <summary>
    /// Class that calculates the daily summarized oximetry histogram from the session historgrams for each day.
    /// </summary>
    internal sealed class DayOximetryHistogramCalculations
    {
        /// <summary>
        /// The day oximetry histogram container.
        /// </summary>
        private DayOximetryHistogramContainer oximetryHistogramContainer = new DayOximetryHistogramContainer();

        #region Methods

        /// <summary>
        /// Gets the day oximetry histogram container.
        /// </summary>
        public DayOximetryHistogramContainer DayHistogramCountersAtO2SaturationLevel
        {
            get { return oximetryHistogramContainer; }
        }

        /// <summary>
        /// Adds the pair for calculation.
        /// </summary>
        /// <param name="pair">The pair.</param>
        internal void AddPairForCalculation(TherapySessionAndDurationPair pair)
        {                            
                // Sessions without an oximetry histogram add nothing.
                var oximetryHistogram = pair.TZAdjustedSession.Session.OximetryHistogram;

                if (oximetryHistogram != null)
                {
                    // IMPORTANT: Get the fraction of session connect time in the day since only that much
                    // of data will be added to the day histogram.
                    double fractionOfSessionConnectTimeInDay = 0.0;

                    // Only the day's share of the session is added. For example, 3 h of a 4 h
                    // session falling in this day gives 0.75, so 600 seconds at a level add 450.
                    // With zero total connect the fraction stays 0.
                    if (pair.TotalConnect.TotalSeconds > 0)
                    {
                        fractionOfSessionConnectTimeInDay = pair.DayInclusiveSessionConnectDuration.TotalSeconds / pair.TotalConnect.TotalSeconds;
                    }
                    
                    foreach (var counterAtLevelStat in oximetryHistogram)
                    {
                        SetHistogramCounters(pair, counterAtLevelStat, fractionOfSessionConnectTimeInDay);
                    }                    
                }            
        }

        /// <summary>
        /// Adds the summarized session for calculation.
        /// </summary>
        /// <param name="ss">The summarized session.</param>
        /// <param name="dsi">The day session info.</param>
        public void AddSummarizedSessionForCalculation(SummarizedSession ss, DaySessionInfo dsi)
        {
            // dsi is read before the ss null check, so it must be non-null even when ss is null.
            TimeSpan sessionConnectTimeInDay =  dsi.SessionConnectDurationInDay;
            TimeSpan totalConnectTime = dsi.TotalConnect;
            if (ss != null)
            {
                double fractionOfSessionConnectTimeInDay = 0.0;
                if (totalConnectTime.TotalSeconds > 0)
                {
                    fractionOfSessionConnectTimeInDay = sessionConnectTimeInDay.TotalSeconds / totalConnectTime.TotalSeconds;
                }

                if (ss.EventsAtOximetryLevelHistogram != null)
                {
                    foreach (KeyValuePair<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>> kvp in ss.EventsAtOximetryLevelHistogram)
                    {
                        HistogramCounterAtMeasuredValue counter = kvp.Key;
                        foreach (KeyValuePair<int, HistogramCountersAtOxygenSaturationData> kvpCounter in kvp.Value)
                        {
                            int o2SaturationLevel = kvpCounter.Key;
                            HistogramCountersAtOxygenSaturationData counterAtO2SaturationLevelData = kvpCounter.Value;

                            // This is reset for each level, so only SECS_ON counters are added and
                            // other measured values are skipped.
                            HistogramCountersAtOxygenSaturationData ct = null;
                            switch (counter)
                            {
                                case HistogramCounterAtMeasuredValue.SECS_ON:
                                {
                                    // Handle seconds on
                                    ct = AddCounterAtO2SaturationLevelDataToHistogram(o2SaturationLevel, counterAtO2SaturationLevelData, oximetryHistogramContainer.secondsAtO2SaturationLevel);                                    
                                    break;
                                }
                            }

                            if (ct != null)
                            {
                                ct.CounterAtOximetryLevel += (float)( (counterAtO2SaturationLevelData.CounterAtOximetryLevel) * fractionOfSessionConnectTimeInDay );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the histogram counters.
        /// </summary>
        /// <param name="pair">The pair.</param>
        /// <param name="countersAtO2SaturationLevel">The histogram counters at O2 saturation level.</param>
        /// <param name="fractionOfSessionConnectTimeInDay">The fraction of session connect time in day.</param>
        private void SetHistogramCounters(TherapySessionAndDurationPair pair, HistogramCountersAtO2SaturationLevel countersAtO2SaturationLevel, double fractionOfSessionConnectTimeInDay)
        {
            // Only SecondsOn statistics are summed. Other counter types leave ct null and add
            // nothing.
            DeviceDataSource deviceDataSource = pair.TZAdjustedSession.Session.DataSource;
            int o2SaturationLevel = countersAtO2SaturationLevel.O2SaturationLevel;
            foreach (HistogramCounterStatistic counterAtO2SaturationLevelStat in countersAtO2SaturationLevel)
            {
                HistogramCountersAtOxygenSaturationData ct = null;
                HistogramCounterTypes counterType = counterAtO2SaturationLevelStat.CounterType;
                switch (counterType)
                {
                    case HistogramCounterTypes.SecondsOn:
                        {                            
                            // Handle seconds on
                            ct = AddCounterAtO2SaturationLevelDataToHistogram(o2SaturationLevel, deviceDataSource, oximetryHistogramContainer.secondsAtO2SaturationLevel);                            
                            break;
                        }
                }

                if (ct != null)
                {
                    // Tagging here is what lets a counter that the lookup created untagged be
                    // found again on later calls for the same source.
                    ct.DeviceDataSource = deviceDataSource;
                    ct.CounterAtOximetryLevel += (float)(counterAtO2SaturationLevelStat.StatValue * fractionOfSessionConnectTimeInDay);
                }
            }
        }

        /// <summary>
        /// Adds the counter at O2 saturation level data to the histogram.
        /// </summary>
        /// <param name="o2SaturationLevel">The o2 saturation level.</param>
        /// <param name="source">The source.</param>
        /// <param name="container">The container.</param>
        /// <returns></returns>
        private static HistogramCountersAtOxygenSaturationData AddCounterAtO2SaturationLevelDataToHistogram(int o2SaturationLevel, DeviceDataSource source, SortedList<int, List<HistogramCountersAtOxygenSaturationData>> container)
        {
            // Counters at a saturation level are matched by device source only; therapy mode plays
            // no part, unlike in the pressure histograms. When several match, the last one wins.
            HistogramCountersAtOxygenSaturationData ct = null;

            if (!container.ContainsKey(o2SaturationLevel))
            {
                ct = new HistogramCountersAtOxygenSaturationData(o2SaturationLevel);
                ct.DeviceDataSource = source;

                container.Add(o2SaturationLevel, new List<HistogramCountersAtOxygenSaturationData>() { ct });
            }
            else
            {
                foreach (var currentCounter in container[o2SaturationLevel])
                {
                    if (currentCounter.DeviceDataSource == source)
                    {
                        ct = currentCounter;
                    }
                }

                if (ct == null)
                {
                    // Created without a source; the caller sets it before adding to the counter.
                    ct = new HistogramCountersAtOxygenSaturationData(o2SaturationLevel);
                    container[o2SaturationLevel].Add(ct);
                }
            }

            return ct;
        }

        /// <summary>
        /// Adds the counter at O2 saturation level data to the histogram.
        /// </summary>
        /// <param name="o2SaturationLevel">The o2 saturation level.</param>
        /// <param name="counterAtO2SaturationLevelData">The counter at O2 saturation level data.</param>
        /// <param name="container">The container.</param>
        /// <returns></returns>
        private static HistogramCountersAtOxygenSaturationData AddCounterAtO2SaturationLevelDataToHistogram(int o2SaturationLevel, HistogramCountersAtOxygenSaturationData counterAtO2SaturationLevelData, SortedList<int, List<HistogramCountersAtOxygenSaturationData>> container)
        {
            // Matches on the summarized counter's source, so each source keeps its own running
            // total at every level.
            DeviceDataSource source = counterAtO2SaturationLevelData.DeviceDataSource;
            HistogramCountersAtOxygenSaturationData ct = null;

            if (!container.ContainsKey(o2SaturationLevel))
            {
                // The new counter takes its level from the summarized counter's OximetryLevel, not
                // from the key.
                ct = new HistogramCountersAtOxygenSaturationData(counterAtO2SaturationLevelData.OximetryLevel);
                container.Add(o2SaturationLevel, new List<HistogramCountersAtOxygenSaturationData>() { ct });
            }
            else
            {
                foreach (var currentCounter in container[o2SaturationLevel])
                {
                    if (currentCounter.DeviceDataSource == source)
                    {
                        ct = currentCounter;
                    }
                }

                if (ct == null)
                {
                    ct = new HistogramCountersAtOxygenSaturationData(counterAtO2SaturationLevelData.OximetryLevel);
                    container[o2SaturationLevel].Add(ct);
                }
            }
            
            // Tagged in every branch so the next lookup for this source finds this counter.
            ct.DeviceDataSource = source;
            return ct;
        }

        #endregion
    }
}
