using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V4
{
    /// <summary>
    /// Patient summarized therapy data (PSTD): the summarized days, keyed by day, and the
    /// summarized sessions, keyed by start time.
    /// </summary>
    public class PatientSummarizedTherapyDataV4
    {
        public PatientSummarizedTherapyDataV4()
        {
            SummarizedDays = new SortedList<DateTime, SummarizedDay>();
            SummarizedSessions = new SortedList<DateTime, SummarizedSession>();
        }

        public SortedList<DateTime, SummarizedDay> SummarizedDays { get; private set; }

        public SortedList<DateTime, SummarizedSession> SummarizedSessions { get; private set; }

        /// <summary>
        /// The first summarized day; MinValue when there is none.
        /// </summary>
        public DateTime SummaryStartDay
        {
            get { return SummarizedDays.Count > 0 ? SummarizedDays.Keys[0] : DateTime.MinValue; }
        }

        /// <summary>
        /// The last summarized day; MinValue when there is none.
        /// </summary>
        public DateTime SummaryEndDay
        {
            get { return SummarizedDays.Count > 0 ? SummarizedDays.Keys[SummarizedDays.Count - 1] : DateTime.MinValue; }
        }

        public int? InteractionID { get; set; }

        public void AddSummarizedDay(SummarizedDay day)
        {
            SummarizedDays.Add(day.Day, day);
        }

        public void AddSummarizedSession(SummarizedSession session)
        {
            SummarizedSessions.Add(session.Information.StartTime, session);
        }
    }
}
