/*
 * Runs PTDSummarizer with one stored PTD (interaction 1, session 1 from 22:00 to 00:00 on 1 March)
 * as the existing data and checks how new PTDs merge with it. A repeated session counts once. An
 * overlapping new session marks its day, session and download as suspect, unless it arrives over
 * Direct exactly one hour later.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapySummarization.PTD;

namespace Zentevik.Obtedex.TherapySummarization.Tests
{
    /// <summary>
    /// Merging new PTDs with the existing PTDs of a patient.
    /// </summary>
    public class MergeTests
    {
        /// <summary>
        /// With the noon start of day used throughout, the evening of 1 March belongs to the day
        /// keyed 1 March.
        /// </summary>
        private static readonly DateTime Night = new DateTime(2026, 3, 1, 22, 0, 0);
        private static readonly DateTime Day = new DateTime(2026, 3, 1);

        /// <summary>
        /// A fresh stored PTD is built on every call, so no two summarizations share session
        /// objects.
        /// </summary>
        private static SummarizationReturnStatus SummarizeWithStoredSession(params PatientTherapyDeviceData[] newPTDs)
        {
            PatientTherapyDeviceData stored = TherapyData.Ptd(1, TransportTypes.PAPII, TherapyData.Session(1, Night, TimeSpan.FromHours(2)));
            return TherapyData.Summarize(newPTDs, new List<PatientTherapyDeviceData> { stored });
        }

        [Fact]
        public void Summarize_WithExistingPTDHoldingTheSameSession_MergesWithoutSuspects()
        {
            // This copy has the stored session's ID, start and length plus two extra statistics,
            // so the asserts can show which copy's summary reaches the day.
            TherapySession again = TherapyData.Session(1, Night, TimeSpan.FromHours(2));
            again.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.NRAH_Index, 0.5f));
            again.TherapyDeviceSummary.Add(new CounterStatistic(CounterTypes.Apnea_Count, 6));
            SummarizationReturnStatus result = SummarizeWithStoredSession(TherapyData.Ptd(2, TransportTypes.PAPII, again));

            Assert.Equal(PTDSummarizationStatus.Success, result.Status);
            // Only the repeated session arrives, so no new sessions are reported and the day holds
            // 7200 seconds of connect time, not twice that.
            Assert.False(result.HasNewSessions);
            Assert.Single(result.PSTD.SummarizedSessions);
            SummarizedDay day = Assert.Single(result.PSTD.SummarizedDays.Values);
            Assert.False(day.Suspect);
            Assert.Equal(7200f, day.ConnectTimeDuration);
            // AHITotal 4 is Session's apnea index 2.5 plus its hypopnea index 1.5; the NRAH index
            // and the apnea count of 6 exist only in the new copy.
            Assert.Equal(4f, day.DayStatistics[Statistics.AHITotal]);
            Assert.Equal(0.5f, day.DayStatistics[Statistics.AHINRAH]);
            Assert.Equal(6f, day.DayStatistics[Statistics.ApneaCount]);
            // The histogram keeps the 3 apneas of a single copy, not 6.
            Assert.Equal(3f, Assert.Single(day.DayHistograms[HistogramCounterAtMeasuredValue.TotalApneas][10]).CpapCounterAtPressure);
            Assert.Empty(result.SuspectData.SuspectDays);
            Assert.Empty(result.SuspectData.SuspectSessions);
            Assert.Empty(result.SuspectData.SuspectDownloads);

            // The stored session, held by the existing and the first new PTD, counts once in the day the second new PTD adds to.
            SummarizationReturnStatus laterSession = SummarizeWithStoredSession(TherapyData.Ptd(2, TransportTypes.PAPII, TherapyData.Session(1, Night, TimeSpan.FromHours(2))),
                TherapyData.Ptd(3, TransportTypes.PAPII, TherapyData.Session(2, Night.AddHours(3), TimeSpan.FromHours(2))));
            // Session 2 runs from 01:00 to 03:00 on 2 March, still before noon, so both sessions
            // share the 1 March day and their 3 apneas each add up to 6.
            Assert.Equal(2, Assert.Single(laterSession.PSTD.SummarizedDays.Values).IntersectingSessions.Count);
            Assert.Equal(6f, Assert.Single(laterSession.PSTD.SummarizedDays[Day].DayHistograms[HistogramCounterAtMeasuredValue.TotalApneas][10]).CpapCounterAtPressure);
        }

        [Fact]
        public void Summarize_SessionIntersectingAStoredSession_IsSuspectUnlessAnHourShiftFromDirect()
        {
            // Session 2 starts at 22:30, inside the stored 22:00 to 00:00 session, so day 1 March,
            // session 2 and download 2 are all expected to be reported as suspect.
            SummarizationReturnStatus overlap = SummarizeWithStoredSession(TherapyData.Ptd(2, TransportTypes.PAPII, TherapyData.Session(2, Night.AddMinutes(30), TimeSpan.FromHours(2))));

            Assert.Equal(PTDSummarizationStatus.Success, overlap.Status);
            Assert.True(overlap.HasNewSessions);
            Assert.True(overlap.PSTD.SummarizedDays[Day].Suspect);
            Assert.Equal(new[] { Day }, overlap.SuspectData.SuspectDays);
            Assert.Contains(overlap.SuspectData.SuspectSessions, s => s.SessionID == 2);
            Assert.Contains(2, overlap.SuspectData.SuspectDownloads);

            // The same session ID 1, shifted one hour later and arriving from a Direct PTD, is
            // expected to leave the day free of suspects.
            SummarizationReturnStatus shifted = SummarizeWithStoredSession(TherapyData.Ptd(2, TransportTypes.Direct, TherapyData.Session(1, Night.AddHours(1), TimeSpan.FromHours(2))));

            Assert.Equal(PTDSummarizationStatus.Success, shifted.Status);
            Assert.False(shifted.PSTD.SummarizedDays[Day].Suspect);
            Assert.Empty(shifted.SuspectData.SuspectDays);
        }
    }
}
