using System;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Time-zone adjusted session start time wrapper for the actual session.
    /// </summary>
    internal class AdjustedSessionWrapper
    {
        /// <summary>
        /// The session keeps its unconverted start time; only this wrapper holds the shifted value.
        /// </summary>
        private TherapySession unadjustedSession;
        private DateTime timezoneAdjustedSessionStart;

        public AdjustedSessionWrapper(TherapySession session, PTDSummarizer.DateWSleepZone dateConverter)
        {
            this.unadjustedSession = session;
            // Converted once at construction, so later changes to the session's start time are not
            // reflected here; a null session throws.
            this.timezoneAdjustedSessionStart = dateConverter(session.SessionStartTime);
        }

        /// <summary>
        /// Gets the session object.
        /// </summary>
        public TherapySession Session
        {
            get { return this.unadjustedSession; }
        }

        /// <summary>
        /// Gets the TZ adjusted session start datetime.
        /// </summary>
        public DateTime TimeZoneAdjustedSessionStart
        {
            get { return this.timezoneAdjustedSessionStart; }
        }
    }
}
