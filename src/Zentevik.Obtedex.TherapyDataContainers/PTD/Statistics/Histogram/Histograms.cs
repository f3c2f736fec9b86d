using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram
{
    /// <summary>
    /// The counters of a histogram bucket.  The day calculations read the HistogramTotal names,
    /// the session calculations the shorter names of the same values.
    /// </summary>
    public enum HistogramCounterTypes
    {
        /// <summary>
        /// Each alias shares its number with the name before it. A switch can list only one of the
        /// two as a case, and ToString may give either name.
        /// </summary>
        HistogramTotalApneas = 1,
        HistogramApnea = HistogramTotalApneas,
        HistogramTotalNRAH = 2,
        HistogramNRAH = HistogramTotalNRAH,
        HistogramTotalHypopneas = 3,
        HistogramHypopnea = HistogramTotalHypopneas,
        HistogramTotalFlowLimitations = 4,
        HistogramFlowLimitation = HistogramTotalFlowLimitations,
        HistogramTotalMildSnores = 5,
        HistogramMildSnore = HistogramTotalMildSnores,
        HistogramTotalModerateSnores = 6,
        HistogramModSnore = HistogramTotalModerateSnores,
        HistogramTotalSevereSnores = 7,
        HistogramSevSnore = HistogramTotalSevereSnores,
        HistogramTotalVariableBreathings = 8,
        HistogramVariableBreathing = HistogramTotalVariableBreathings,
        HistogramTotalTimesInTherapy = 9,
        HistogramSeconds = HistogramTotalTimesInTherapy,
        HistogramTotalReras = 10,
        HistogramRera = HistogramTotalReras,
        HistogramTotalObstructiveApneas = 11,
        HistogramObstructedApnea = HistogramTotalObstructiveApneas,
        HistogramTotalClearAirwayApneas = 12,
        HistogramClearApnea = HistogramTotalClearAirwayApneas,
        /// <summary>
        /// O2SaturationSeconds is the oximetry histogram's name for SecondsOn, so both read the
        /// same counter.
        /// </summary>
        SecondsOn = 13,
        O2SaturationSeconds = SecondsOn
    }

    /// <summary>
    /// The pressure a histogram bucket counts at.
    /// </summary>
    public enum PressureType
    {
        /// <summary>
        /// The short names alias these values. Adding a member with a new number needs no alias
        /// unless both naming schemes must reach it.
        /// </summary>
        CPAPPressure = 1,
        PressureCpap = CPAPPressure,
        EPAPPressure = 2,
        PressureEpap = EPAPPressure,
        IPAPPressure = 3,
        PressureIpap = IPAPPressure
    }

    /// <summary>
    /// A histogram counter: a count, or seconds for the time counters.
    /// </summary>
    public class HistogramCounterStatistic
    {
        public HistogramCounterStatistic(HistogramCounterTypes counterType, uint statValue)
        {
            CounterType = counterType;
            StatValue = statValue;
        }

        public HistogramCounterTypes CounterType { get; private set; }

        /// <summary>
        /// This is unsigned, so a counter can never hold a negative count or time.
        /// </summary>
        public uint StatValue { get; private set; }
    }

    /// <summary>
    /// The counters of one pressure and pressure type.
    /// </summary>
    public class HistogramCountersAtPressure : List<HistogramCounterStatistic>
    {
        /// <summary>
        /// Nothing here stops two buckets with the same pressure and type in one histogram.
        /// </summary>
        public HistogramCountersAtPressure(int pressure, PressureType histogramPressureType)
        {
            Pressure = pressure;
            HistogramPressureType = histogramPressureType;
        }

        public int Pressure { get; private set; }

        public PressureType HistogramPressureType { get; private set; }
    }

    /// <summary>
    /// The pressure histogram of a session: one bucket per pressure and pressure type.
    /// </summary>
    public class PressureHistogram : List<HistogramCountersAtPressure>
    {
    }

    /// <summary>
    /// The counters of one oxygen saturation level.
    /// </summary>
    public class HistogramCountersAtO2SaturationLevel : List<HistogramCounterStatistic>
    {
        /// <summary>
        /// Two buckets may share a level. The summarizer adds them together, as the 600 and 300
        /// seconds at 95 in the summarizer tests give 900.
        /// </summary>
        public HistogramCountersAtO2SaturationLevel(int o2SaturationLevel)
        {
            O2SaturationLevel = o2SaturationLevel;
        }

        public int O2SaturationLevel { get; private set; }
    }

    /// <summary>
    /// The oximetry histogram of a session: one bucket per saturation level.
    /// </summary>
    public class OximetryHistogram : List<HistogramCountersAtO2SaturationLevel>
    {
    }
}
