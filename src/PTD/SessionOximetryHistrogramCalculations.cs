#region NameSpaces

using System;
using System.Runtime.InteropServices;


using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;

#endregion

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Calculates oximetry hiostogram for an adjusted session.
    /// </summary>
    [ComVisible(false)]
    sealed internal class SessionOximetryHistrogramCalculations
    {
        #region Private Variables
        /// <summary>
        /// One container per instance. HandleEndOfSession creates a fresh instance for each
        /// session.
        /// </summary>
        private SessionOximetryHistogramContainer oximetryHistogramContainer = new SessionOximetryHistogramContainer();
        #endregion

        #region Public Properties
        /// <summary>
        /// This holds getter for Oximetry Histogram Containers holding HistogramCountersAtOxygenSaturationData per day bataches
        /// </summary>
        public SessionOximetryHistogramContainer SessionOximetryHistogramCountersAtSaturationLevel
        {
            get
            {
                return oximetryHistogramContainer;
            }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Method that kicks of calculation of  OximetryHistogram
        /// </summary>
        /// <param name="tzAdjSession"></param>
        public void AddSessionForCalculation(AdjustedSessionWrapper tzAdjSession)
        {
            // A session without an oximetry histogram leaves the container empty.
            if (tzAdjSession.Session.OximetryHistogram != null)
            {
                Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram.OximetryHistogram histogram = tzAdjSession.Session.OximetryHistogram;
                foreach (HistogramCountersAtO2SaturationLevel countersAtO2SaturationLevel in histogram)
                {
                    SetHistogramCounters(tzAdjSession.Session.DataSource, countersAtO2SaturationLevel);
                }
            }
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// This method extract HistogramCounter valles from each HistogramCountersAtO2SaturationLevel that of the format -
        /// Dictionary<HistogramCounterTypes ,CounterStatistic> with the key being just an index
        /// into the either the pressre bucket created per day.
        /// The results are set into appropriate element of HistogramCountersAtOxygenSaturationData
        /// </summary>
        /// <param name="source"></param>
        /// <param name="countersAtO2SaturationLevel"></param>
        private void SetHistogramCounters(DeviceDataSource source, HistogramCountersAtO2SaturationLevel countersAtO2SaturationLevel)
        {
            // Saturation level is the list key and also the bucket's constructor argument.
            int o2SaturationLevel = countersAtO2SaturationLevel.O2SaturationLevel;
            HistogramCountersAtOxygenSaturationData histogramCountersAt = null;
            foreach (HistogramCounterStatistic hcs in countersAtO2SaturationLevel)
            {
                switch (hcs.CounterType)
                {
                    // O2SaturationSeconds is the only counter type collected here. Other counter
                    // types create no bucket.
                    case HistogramCounterTypes.O2SaturationSeconds:
                        if (!oximetryHistogramContainer.secondsAtOximetryLevel.ContainsKey(o2SaturationLevel))
                        {
                            oximetryHistogramContainer.secondsAtOximetryLevel.Add(o2SaturationLevel, histogramCountersAt = new HistogramCountersAtOxygenSaturationData(o2SaturationLevel));
                        }
                        else
                        {
                            histogramCountersAt = oximetryHistogramContainer.secondsAtOximetryLevel[o2SaturationLevel];
                        }
                        break;
                }
                if (histogramCountersAt != null)
                {
                    // Source is overwritten on each add, so a bucket reports the source of the
                    // last session that added to it.
                    histogramCountersAt.DeviceDataSource = source;
                    // The count is converted to a single-precision float. Whole counts above
                    // 16,777,216 may be rounded.
                    histogramCountersAt.CounterAtOximetryLevel += (Single)hcs.StatValue;
                }
            }
        }
        #endregion Private Methods
    }

}
