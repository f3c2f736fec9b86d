using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Events;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD
{
    /// <summary>
    /// One therapy session as the device downloaded it: its timing and mode, its device events
    /// (in relative time order), its summaries and its histograms.
    /// </summary>
    public class TherapySession
    {
        #region Constructor

        public TherapySession()
        {
            Prescription = new Dictionary<string, float>();
            EventLog = new List<DeviceEvent>();
        }

        #endregion

        #region Public Properties

        public DateTime SessionStartTime { get; set; }

        public TimeSpan Duration { get; set; }

        public uint SessionID { get; set; }

        public TherapyModes TherapyMode { get; set; }

        public TherapyModeVariantFlags TherapyModeVariant { get; set; }

        public DeviceDataSource DataSource { get; set; }

        public bool HasDetailData { get; set; }

        public Dictionary<string, float> Prescription { get; set; }

        /// <summary>
        /// The device events of the session, ordered by their time relative to the session start.
        /// </summary>
        public List<DeviceEvent> EventLog { get; set; }

        /// <summary>
        /// The pressure histogram, null when the session has none.
        /// </summary>
        public PressureHistogram PressureHistogram { get; set; }

        /// <summary>
        /// The oximetry histogram, null when the session has none.
        /// </summary>
        public OximetryHistogram OximetryHistogram { get; set; }

        /// <summary>
        /// The therapy statistics of the session, null when the session has none.
        /// </summary>
        public TherapyDeviceSummary TherapyDeviceSummary { get; set; }

        /// <summary>
        /// The oximetry statistics of the session, null when the session has none.
        /// </summary>
        public SessionSummary OximetrySummary { get; set; }

        public bool HasPressureHistogram
        {
            get { return PressureHistogram != null; }
        }

        public bool HasOximetryHistogram
        {
            get { return OximetryHistogram != null; }
        }

        public bool HasTherapyDeviceSummary
        {
            get { return TherapyDeviceSummary != null; }
        }

        public bool HasOximetrySummary
        {
            get { return OximetrySummary != null; }
        }

        #endregion
    }
}
