/*
 * Accumulates per-pressure histogram counters from any number of adjusted sessions into one
 * SessionHistogramContainer. The container is a set of sorted lists keyed by integer pressure, one
 * list per event counter type. AddSessionForCalculation reads a session's pressure histogram, and
 * for each pressure bucket SetHistogramCounters routes every counter statistic to its list,
 * creating the entry for that pressure on first use. SetHistogramCounterValue then adds the value
 * to that entry's CPAP, EPAP or IPAP total and stamps the entry with the session's therapy mode,
 * variant and data source. Totals grow with each added session and are never reset here.
 */
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Twelve lists, one for each counter type handled in SetHistogramCounters. Keys are integer
    /// pressures, which SortedList keeps in ascending order, so readers get the buckets from lowest
    /// to highest pressure.
    /// </summary>
    public sealed class SessionHistogramContainer
    {
        internal SortedList<int, HistogramCounterAtPressureData> apnea = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> flowLimitation = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> hypopnea = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> NRAH = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> mildSnore = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> modSnore = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> sevSnore = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> variableBreathing = new SortedList<int, HistogramCounterAtPressureData>();
        /// <summary>
        /// Receives the HistogramSeconds counters. Like every list here, it stores totals summed
        /// over all added sessions, not per-session values.
        /// </summary>
        internal SortedList<int, HistogramCounterAtPressureData> secondsAtPressure = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> obstructedAirwayApnea = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> rera = new SortedList<int, HistogramCounterAtPressureData>();
        internal SortedList<int, HistogramCounterAtPressureData> clearAirwayApnea = new SortedList<int, HistogramCounterAtPressureData>();
    };

    
	 /// <summary>
	 /// One sorted list of counters keyed by an integer level, with the same ascending key order as
	 /// the pressure lists.
	 /// </summary>
	 public sealed class SessionOximetryHistogramContainer
    {
        internal SortedList<int, HistogramCountersAtOxygenSaturationData> secondsAtOximetryLevel = new SortedList<int, HistogramCountersAtOxygenSaturationData>();
    };


    /// <summary>
    /// Helper class for session histograms
    /// </summary>
    internal sealed class SessionHistogramCalculations
    {
        /// <summary>
        /// One container per instance, shared by every added session, so counts from all sessions
        /// sum into the same entries.
        /// </summary>
        private SessionHistogramContainer histogramContainer = new SessionHistogramContainer();

        /// <summary>
        /// Returns the live container, not a snapshot, so later AddSessionForCalculation calls
        /// change what callers already hold.
        /// </summary>
        public SessionHistogramContainer SessionHistogramCountersAtPressure
        {
            get { return histogramContainer; }
        }

        /// <summary>
        /// A session with a null PressureHistogram adds nothing. Each session's mode, variant and
        /// source are passed with every bucket, so an entry touched by several sessions carries the
        /// values of the one added last.
        /// </summary>
        public void AddSessionForCalculation(AdjustedSessionWrapper tzAdjSession)
        {
            PressureHistogram histogram = tzAdjSession.Session.PressureHistogram;
            if (histogram != null)
            {
                foreach (HistogramCountersAtPressure counters in histogram)
                {
                    SetHistogramCounters(tzAdjSession.Session.TherapyMode, tzAdjSession.Session.TherapyModeVariant, tzAdjSession.Session.DataSource, counters);
                }
            }
        }

        /// <summary>
        /// Metadata is overwritten on every call, while the counts add up. For example, two
        /// sessions each adding 3 CPAP apnea counts at pressure 10 leave CpapCounterAtPressure at
        /// 6, tagged with the second session's mode, variant and source.
        /// </summary>
        private static void SetHistogramCounterValue(TherapyModes mode, TherapyModeVariantFlags modeVariant, DeviceDataSource source, PressureType pressureType, uint value, HistogramCounterAtPressureData counterAtPressure)
        {
            counterAtPressure.TherapyMode = mode;
            counterAtPressure.ModeVariant = modeVariant;
            counterAtPressure.DeviceDataSource = source;

            // Pressure types other than CPAP, EPAP and IPAP add nothing, although the metadata
            // above has already been overwritten.
            switch (pressureType)
            {
                case PressureType.PressureCpap:
                    counterAtPressure.CpapCounterAtPressure += value;
                    break;

                case PressureType.PressureEpap:
                    counterAtPressure.EpapCounterAtPressure += value;
                    break;

                case PressureType.PressureIpap:
                    counterAtPressure.IpapCounterAtPressure += value;
                    break;
            }
        }

        /// <summary>
        /// The key is the bucket's pressure, so buckets from different sessions at the same
        /// pressure share one entry. Their CPAP, EPAP and IPAP totals sit side by side in that
        /// entry, keeping totals from different pressure types apart.
        /// </summary>
        private void SetHistogramCounters(TherapyModes mode, TherapyModeVariantFlags modeVariant, DeviceDataSource source, HistogramCountersAtPressure countersAtPressure)
        {
            int pressure = countersAtPressure.Pressure;
            HistogramCounterAtPressureData counters = null;
            // Each counter statistic in the bucket picks its list by CounterType, so one bucket
            // updates entries in several lists, all under the same pressure key.
            foreach (HistogramCounterStatistic counter in countersAtPressure)
            {
                switch (counter.CounterType)
                {
                    case HistogramCounterTypes.HistogramApnea:
                        if (!histogramContainer.apnea.ContainsKey(pressure))
                        {
                            // On first sight, creates the entry with the pressure converted to
                            // float and keeps the reference in counters for the update below.
                            // Later buckets at the same pressure find the entry by key instead of
                            // replacing it.
                            histogramContainer.apnea.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.apnea[pressure];
                        }
                        break;
                    // Every case below follows the same find-or-create pattern as apnea, each
                    // against its own list, so an entry exists only for pressures where that
                    // counter type appeared.
                    case HistogramCounterTypes.HistogramNRAH:
                        if (!histogramContainer.NRAH.ContainsKey(pressure))
                        {
                            histogramContainer.NRAH.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.NRAH[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramHypopnea:
                        if (!histogramContainer.hypopnea.ContainsKey(pressure))
                        {
                            histogramContainer.hypopnea.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.hypopnea[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramFlowLimitation:
                        if (!histogramContainer.flowLimitation.ContainsKey(pressure))
                        {
                            histogramContainer.flowLimitation.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.flowLimitation[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramMildSnore:
                        if (!histogramContainer.mildSnore.ContainsKey(pressure))
                        {
                            histogramContainer.mildSnore.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.mildSnore[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramModSnore:
                        if (!histogramContainer.modSnore.ContainsKey(pressure))
                        {
                            histogramContainer.modSnore.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.modSnore[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramSevSnore:
                        if (!histogramContainer.sevSnore.ContainsKey(pressure))
                        {
                            histogramContainer.sevSnore.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.sevSnore[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramVariableBreathing:
                        if (!histogramContainer.variableBreathing.ContainsKey(pressure))
                        {
                            histogramContainer.variableBreathing.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.variableBreathing[pressure];
                        }
                        break;
                    // HistogramSeconds values accumulate in secondsAtPressure exactly like event
                    // counts, through the same CPAP, EPAP or IPAP field.
                    case HistogramCounterTypes.HistogramSeconds:
                        if (!histogramContainer.secondsAtPressure.ContainsKey(pressure))
                        {
                            histogramContainer.secondsAtPressure.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.secondsAtPressure[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramRera:
                        if (!histogramContainer.rera.ContainsKey(pressure))
                        {
                            histogramContainer.rera.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.rera[pressure];
                        }
                        break;
                    // Obstructed and clear apnea counters go to their own lists, kept apart from
                    // the apnea list above.
                    case HistogramCounterTypes.HistogramObstructedApnea:
                        if (!histogramContainer.obstructedAirwayApnea.ContainsKey(pressure))
                        {
                            histogramContainer.obstructedAirwayApnea.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.obstructedAirwayApnea[pressure];
                        }
                        break;
                    case HistogramCounterTypes.HistogramClearApnea:
                        if (!histogramContainer.clearAirwayApnea.ContainsKey(pressure))
                        {
                            histogramContainer.clearAirwayApnea.Add(pressure, counters = new HistogramCounterAtPressureData((float)pressure));
                        }
                        else
                        {
                            counters = histogramContainer.clearAirwayApnea[pressure];
                        }
                        break;
                }

                // counters is null only until some case has assigned it. The update adds
                // counter.StatValue to the field chosen by the bucket's pressure type.
                if (counters != null)
                {
                    SetHistogramCounterValue(mode, modeVariant, source, countersAtPressure.HistogramPressureType, counter.StatValue, counters);
                }
            }
        }
    }
}
