/*
 * Builds per-day pressure histograms from two kinds of input: whole therapy sessions, through each
 * session's PressureHistogram, and summarized sessions, through their EventsAtPressureHistogram.
 * Every incoming count is scaled by the share of the session's connect time that falls inside the
 * day, then added into one of twelve sorted lists in a DayHistogramContainer. Those lists are
 * keyed by integer pressure and hold one counter per combination of device data source, therapy
 * mode and mode variant. Session pairs go through SetHistogramCounters, the first lookup overload
 * and SetHistogramCounterValue, while summarized sessions use the second lookup overload and add
 * to the CPAP or EPAP/IPAP slots directly. All calls on one instance add into the same container,
 * so read DayHistogramCountersAtPressure after every pair and summarized session for the day has
 * been added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;
using DataParsing = Zentevik.Obtedex.TherapyDataContainers.DataParsing.Common;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Class containing calculations for histograms for days, based on histograms from sessions and summarized sessions within sessions.
    /// </summary>
    internal sealed class DayHistogramCalculations
    {
        /// <summary>
        /// Created once per instance and handed out by reference from the property, so callers see
        /// the live lists, and every add made later still shows in them.
        /// </summary>
        private DayHistogramContainer histogramContainer = new DayHistogramContainer();

        /// <summary>
        /// Gets the histogram counters at pressure.
        /// </summary>
        public DayHistogramContainer DayHistogramCountersAtPressure { get { return this.histogramContainer; } }

        /// <summary>
        /// Adds a pair for further calculation.
        /// </summary>
        /// <param name="pair">Pair to add.</param>
        internal void AddPairForCalculation(TherapySessionAndDurationPair pair)
        {
            // This is the unadjusted session inside the time-zone wrapper; a session without a
            // pressure histogram adds nothing and creates no counters.
            PressureHistogram sessionHistogram = pair.TZAdjustedSession.Session.PressureHistogram;
            if (sessionHistogram != null)
            {
                // The fraction stays 0 when total connect time is zero. Counters are still created
                // for each bucket, but every add is 0, which avoids a division by zero.
                double durationInDayFraction = 0;
                TimeSpan totalConnect = pair.TotalConnect;
                if (totalConnect.TotalSeconds > 0)
                {
                    TimeSpan dayInclusiveConnect = pair.DayInclusiveSessionConnectDuration;
                    // Example: 8 h total connect with 2 h inside the day gives 7200 / 28800 =
                    // 0.25, so a bucket count of 12 adds 3. No clamping is applied, so the result
                    // relies on the day portion not exceeding the total.
                    durationInDayFraction = dayInclusiveConnect.TotalSeconds / pair.TotalConnect.TotalSeconds;
                }

                // Each element is one pressure bucket. The bucket carries its pressure, its
                // pressure type and the counter statistics recorded at that pressure.
                foreach (HistogramCountersAtPressure pressure in sessionHistogram)
                {
                    SetHistogramCounters(pair, pressure, durationInDayFraction);
                }
            }
        }

        /// <summary>
        /// Adds summarized sessions for calucation of histogram.
        /// </summary>
        /// <param name="ss">Summarized session.</param>
        /// <param name="dsi">Day session inormation.</param>
        public void AddSummarizedSessionForCalculation(SummarizedSession ss, Zentevik.Obtedex.TherapyDataContainers.PSTD.DaySessionInfo dsi)
        {
            // These values come from the day session info, not from the summarized session, so the
            // therapy mode used below is the session's mode rather than the mode stored on each
            // counter.
            TimeSpan dayIncConnect = dsi.SessionConnectDurationInDay;
            TimeSpan totalConnect = dsi.TotalConnect;
            TherapyModes mode = dsi.SessionInfo.TherapyMode;

            if (ss != null)
            {
                double durationInDayFraction = 0;
                if (totalConnect.TotalSeconds > 0)
                {
                    // Same proportional split as for full sessions. For example, 1.5 h of a 6 h
                    // connect falling in the day gives 0.25.
                    durationInDayFraction = dayIncConnect.TotalSeconds / totalConnect.TotalSeconds;
                }

                if (ss.EventsAtPressureHistogram != null)
                {
                    // The outer key is the event kind and picks the target list; the inner sorted
                    // list maps integer pressure to that pressure's counter data.
                    foreach (KeyValuePair<HistogramCounterAtMeasuredValue, SortedList<Int32, HistogramCounterAtPressureData>> kvp in ss.EventsAtPressureHistogram)
                    {
                        HistogramCounterAtMeasuredValue measuredValue = kvp.Key;
                        foreach (KeyValuePair<Int32, HistogramCounterAtPressureData> pressureData in kvp.Value)
                        {
                            int pressure = pressureData.Key;
                            HistogramCounterAtPressureData counterAtPressure = pressureData.Value;
                            HistogramCounterAtPressureData counterAtPress = null;

                            // Event kinds not listed here leave counterAtPress null, so the check
                            // further down skips them.
                            switch (measuredValue)
                            {
                                case HistogramCounterAtMeasuredValue.TotalApneas:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.apnea);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalNRAH:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.NRAH);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalHypopneas:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.hypopnea);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalFlowLimitations:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.flowLimitation);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalMildSnores:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.mildSnore);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalModerateSnores:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.modSnore);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalSevereSnores:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.sevSnore);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalVariableBreathings:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.variableBreathing);
                                    break;

                                // Seconds-at-pressure data goes into the same secondsAtPressure
                                // list that the session path fills from
                                // HistogramTotalTimesInTherapy.
                                case HistogramCounterAtMeasuredValue.TotalSecondsAtPressures:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.secondsAtPressure);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalReras:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.rera);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalObstructiveApneas:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.obstructedAirwayApnea);
                                    break;

                                case HistogramCounterAtMeasuredValue.TotalClearAirwayApneas:
                                    counterAtPress = AddCounterAtPressureDataToHistogram(pressure, counterAtPressure, this.histogramContainer.clearAirwayApnea);
                                    break;
                            }

                            // The counter found or created by the lookup already carries the
                            // incoming data's source, mode and variant, so only the counts remain
                            // to be added.
                            if (counterAtPress != null)
                            {
                                // Single-pressure modes add only the CPAP count. Every other mode
                                // adds both the EPAP and IPAP counts, each scaled by the same day
                                // fraction.
                                if (DataParsing.TherapyModeUtilities.IsSinglePressureMode(mode))
                                {
                                    // The product is computed in double and cast back to float,
                                    // because the counters store Single values.
                                    counterAtPress.CpapCounterAtPressure += (float)(counterAtPressure.CpapCounterAtPressure * durationInDayFraction);
                                }
                                else
                                {
                                    counterAtPress.EpapCounterAtPressure += (float)(counterAtPressure.EpapCounterAtPressure * durationInDayFraction);
                                    counterAtPress.IpapCounterAtPressure += (float)(counterAtPressure.IpapCounterAtPressure * durationInDayFraction);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one pressure bucket of a session histogram. Each counter statistic is sent to
        /// its event list, the matching counter is found or created for the bucket's pressure and
        /// the session's identity, and the scaled value is added to the slot named by the bucket's
        /// pressure type.
        /// </summary>
        private void SetHistogramCounters(TherapySessionAndDurationPair pair, HistogramCountersAtPressure countersAtPressure, double fractionOfSessionConnectTimeInDay)
        {
            DeviceDataSource source = pair.TZAdjustedSession.Session.DataSource;
            TherapyModes mode = pair.TZAdjustedSession.Session.TherapyMode;
            TherapyModeVariantFlags modeVariant = pair.TZAdjustedSession.Session.TherapyModeVariant;
            // The integer bucket pressure is used as the sorted-list key, so buckets from
            // different sessions with the same pressure merge into one entry.
            Int32 pressure = countersAtPressure.Pressure;

            HistogramCounterAtPressureData counterAtPressure = null;

            // A histogram of with all the possible counters one might find in a histogram.
            foreach (HistogramCounterStatistic histCounter in countersAtPressure)
            {
                switch (histCounter.CounterType)
                {
                    case HistogramCounterTypes.HistogramTotalApneas:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.apnea);
                        break;

                    case HistogramCounterTypes.HistogramTotalNRAH:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.NRAH);
                        break;

                    case HistogramCounterTypes.HistogramTotalHypopneas:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.hypopnea);
                        break;

                    case HistogramCounterTypes.HistogramTotalFlowLimitations:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.flowLimitation);
                        break;

                    case HistogramCounterTypes.HistogramTotalMildSnores:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.mildSnore);
                        break;

                    case HistogramCounterTypes.HistogramTotalModerateSnores:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.modSnore);
                        break;

                    case HistogramCounterTypes.HistogramTotalSevereSnores:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.sevSnore);
                        break;

                    case HistogramCounterTypes.HistogramTotalVariableBreathings:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.variableBreathing);
                        break;

                    case HistogramCounterTypes.HistogramTotalTimesInTherapy:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.secondsAtPressure);
                        break;

                    case HistogramCounterTypes.HistogramTotalReras:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.rera);
                        break;

                    case HistogramCounterTypes.HistogramTotalObstructiveApneas:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.obstructedAirwayApnea);
                        break;

                    case HistogramCounterTypes.HistogramTotalClearAirwayApneas:
                        counterAtPressure = AddCounterAtPressureDataToHistogram(pressure, mode, modeVariant, source, this.histogramContainer.clearAirwayApnea);
                        break;
                }
                if (counterAtPressure != null)
                {
                    // Example: StatValue 40 with a fraction of 0.5 adds 20 to the CPAP, EPAP or
                    // IPAP slot, depending on the bucket's HistogramPressureType.
                    SetHistogramCounterValue(mode, modeVariant, source, countersAtPressure.HistogramPressureType, (float)(histCounter.StatValue * fractionOfSessionConnectTimeInDay), counterAtPressure);

                }
            }
        }

        /// <summary>
        /// Finds or creates the counter for a pressure and a (source, mode, variant) identity. An
        /// unseen pressure gets a new one-item list whose counter is stamped with that identity.
        /// Otherwise the pressure's list is searched, and a new counter is appended only when no
        /// entry matches.
        /// </summary>
        private static HistogramCounterAtPressureData AddCounterAtPressureDataToHistogram(Int32 pressure, TherapyModes mode, TherapyModeVariantFlags modeVariant
                                                                                        , DeviceDataSource source, SortedList<Int32, List<HistogramCounterAtPressureData>> container)
        {
            HistogramCounterAtPressureData counterAtPressure = null;

            if (!container.ContainsKey(pressure))
            {
                // The integer key is converted to float because the counter stores its pressure as
                // a Single.
                counterAtPressure = new HistogramCounterAtPressureData((float)pressure);
                counterAtPressure.DeviceDataSource = source;
                counterAtPressure.TherapyMode = mode;
                counterAtPressure.ModeVariant = modeVariant;  // Need to know which modeVariant this counter is for.

                container.Add(pressure, new List<HistogramCounterAtPressureData>() { counterAtPressure });
            }
            else
            {
                List<HistogramCounterAtPressureData> listOfCounters = container[pressure];
                foreach (HistogramCounterAtPressureData counter in listOfCounters)
                {
                    // All three fields must match. This keeps counts from different devices, modes
                    // or variants at the same pressure in separate entries instead of summing
                    // them. When more than one entry matches, the last one wins.
                    if (counter.DeviceDataSource == source && counter.TherapyMode == mode && counter.ModeVariant == modeVariant)
                        counterAtPressure = counter;
                }
                
                if (counterAtPressure == null)
                {
                    // This appended counter is not stamped here. SetHistogramCounterValue stamps
                    // source, mode and variant on it right after, which lets later lookups match
                    // it.
                    counterAtPressure = new HistogramCounterAtPressureData((float)pressure);
                    container[pressure].Add(counterAtPressure);
                }
            }

            return counterAtPressure;
        }

        /// <summary>
        /// Lookup for summarized data. The identity to match comes from the incoming counter
        /// itself, not from the session. New counters take the incoming data's float Pressure
        /// rather than the integer key.
        /// </summary>
        private static HistogramCounterAtPressureData AddCounterAtPressureDataToHistogram(Int32 pressure, HistogramCounterAtPressureData counterAtPressureData
                                                                                        , SortedList<Int32, List<HistogramCounterAtPressureData>> container)
        {
            DeviceDataSource source = counterAtPressureData.DeviceDataSource;
            TherapyModes mode = counterAtPressureData.TherapyMode;
            TherapyModeVariantFlags modeVariant = counterAtPressureData.ModeVariant;
            HistogramCounterAtPressureData counterAtPressure = null;

            // Same lookup rule as the other overload: create a list for an unseen pressure, or
            // search the existing list by source, mode and variant.
            if (!container.ContainsKey(pressure))
            {
                counterAtPressure = new HistogramCounterAtPressureData(counterAtPressureData.Pressure);
                container.Add(pressure, new List<HistogramCounterAtPressureData>() { counterAtPressure });
            }
            else
            {
                List<HistogramCounterAtPressureData> listOfCounters = container[pressure];
                foreach (HistogramCounterAtPressureData counter in listOfCounters)
                {
                    if (counter.DeviceDataSource == source && counter.TherapyMode == mode && counter.ModeVariant == modeVariant)
                        counterAtPressure = counter;
                }

                if (counterAtPressure == null)
                {
                    counterAtPressure = new HistogramCounterAtPressureData(counterAtPressureData.Pressure);
                    container[pressure].Add(counterAtPressure);
                }
            }

            // Newly created counters carry no identity yet, so it is copied here for both
            // branches. For a counter found by the search, the values already match and nothing
            // changes.
            counterAtPressure.TherapyMode = mode;
            counterAtPressure.ModeVariant = modeVariant;
            counterAtPressure.DeviceDataSource = source;

            return counterAtPressure;
        }

        /// <summary>
        /// Stamps the identity first, then adds the value to one slot. This works on counters from
        /// either branch of the lookup, including those created without an identity.
        /// </summary>
        private static void SetHistogramCounterValue(TherapyModes mode, TherapyModeVariantFlags modeVariant, DeviceDataSource source
                                                       , PressureType pressureType, Single value, HistogramCounterAtPressureData counterAtPressure)
        {
            counterAtPressure.TherapyMode = mode;
            counterAtPressure.ModeVariant = modeVariant;  // Need to know which modeVariant this counter is for.
            counterAtPressure.DeviceDataSource = source;

            // A pressure type other than these three leaves every count unchanged, even though the
            // identity was still stamped above.
            switch (pressureType)
            {
                case PressureType.CPAPPressure: counterAtPressure.CpapCounterAtPressure += value; break;
                case PressureType.EPAPPressure: counterAtPressure.EpapCounterAtPressure += value; break;
                case PressureType.IPAPPressure: counterAtPressure.IpapCounterAtPressure += value; break;
            }
        }
    }

    /// <summary>
    /// Container for day histogram counters.
    /// </summary>
    public sealed class DayHistogramContainer
    {
        /// <summary>
        /// Each of the twelve lists maps integer pressure to the counters for that pressure, one
        /// per source, mode and variant combination. The lists are internal, so the calculation
        /// class fills them directly, while outside code only receives the container.
        /// </summary>
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> apnea = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> hypopnea = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> variableBreathing = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> flowLimitation = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> sevSnore = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> modSnore = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> mildSnore = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> NRAH = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> secondsAtPressure = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> obstructedAirwayApnea = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> rera = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
        internal SortedList<Int32, List<HistogramCounterAtPressureData>> clearAirwayApnea = new SortedList<Int32, List<HistogramCounterAtPressureData>>();
    }
}
