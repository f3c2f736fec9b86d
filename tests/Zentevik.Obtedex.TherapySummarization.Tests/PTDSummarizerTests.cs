/*
 * Drives PTDSummarizer end to end on PTDs built by TherapyData and checks the summarized days and
 * sessions it returns, using time zone offset 0 and a noon start of day unless a test states
 * otherwise. The tests follow how a session's summary, events, histograms and periodic channels
 * reach the day and session records, and how a session, its connect time or a wavelet that crosses
 * the start of day is split between two days. They also cover the failure statuses and the rules
 * that place a session in its day. Expected values are traced from the fixed numbers
 * TherapyData.Session puts in every session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Events;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;
using Zentevik.Obtedex.TherapySummarization.PTD;

namespace Zentevik.Obtedex.TherapySummarization.Tests
{
    /// <summary>
    /// Summarizing new PTDs into days and sessions, as PTDSummarizer joins the library's parts.
    /// </summary>
    public class PTDSummarizerTests
    {
        /// <summary>
        /// This is ten hours after the noon start of 1 March, so a two-hour session starting here
        /// stays inside one day.
        /// </summary>
        private static readonly DateTime Night = new DateTime(2026, 3, 1, 22, 0, 0);

        #region Summarized days and sessions

        [Fact]
        public void Summarize_OnePTD_FillsTheDayAndTheSession()
        {
            TherapySession session = TherapyData.Session(1, Night, TimeSpan.FromHours(2));
            // The hypopnea event is followed by two flow events, subtypes 8 and 9, both at 40
            // minutes, lasting 4 and 2 minutes, with values 15 and 5. The asserts expect them back
            // as the max and min IPAP periodic data.
            session.EventLog.Add(TherapyData.Event(DeviceEventCategory.TherapyEventsWithNoDuration, (byte)TherapyEventType.HypoApnea, TimeSpan.FromMinutes(30), TimeSpan.FromSeconds(15), 0));
            session.EventLog.Add(TherapyData.Event(DeviceEventCategory.FlowEvents, 8, TimeSpan.FromMinutes(40), TimeSpan.FromMinutes(4), 15));
            session.EventLog.Add(TherapyData.Event(DeviceEventCategory.FlowEvents, 9, TimeSpan.FromMinutes(40), TimeSpan.FromMinutes(2), 5));
            // These are two entries at the same saturation level of 95, 600 and 300 seconds, which
            // the session record is expected to add together.
            session.OximetryHistogram = new OximetryHistogram
            {
                new HistogramCountersAtO2SaturationLevel(95) { new HistogramCounterStatistic(HistogramCounterTypes.O2SaturationSeconds, 600) },
                new HistogramCountersAtO2SaturationLevel(95) { new HistogramCounterStatistic(HistogramCounterTypes.O2SaturationSeconds, 300) }
            };

            SummarizationReturnStatus result = TherapyData.Summarize(new List<PatientTherapyDeviceData> { TherapyData.Ptd(1, TransportTypes.PAPII, session) });

            Assert.Equal(PTDSummarizationStatus.Success, result.Status);
            Assert.Equal(new[] { new DateTime(2026, 3, 1) }, result.PSTD.SummarizedDays.Keys);
            SummarizedDay day = result.PSTD.SummarizedDays.Values[0];
            // Both durations are the full 2 hours, and the day statistics come from Session's
            // summary: apnea index 2.5, hypopnea index 1.5 reported as HypopneaCount, and AHI 4 as
            // their sum.
            Assert.Equal(7200f, day.BlowerTimeDuration);
            Assert.Equal(7200f, day.ConnectTimeDuration);
            Assert.Equal(2.5f, day.DayStatistics[Statistics.ApneaIndex]);
            Assert.Equal(1.5f, day.DayStatistics[Statistics.HypopneaCount]);
            Assert.Equal(4f, day.DayStatistics[Statistics.AHI]);
            Assert.Equal(3f, Assert.Single(day.DayHistograms[HistogramCounterAtMeasuredValue.Apnea][10]).CpapCounterAtPressure);
            Assert.Single(day.DayEvents[SessionEvents.Hypopnea]);
            // The day-relative start is the session start moved back by the 12-hour start of day,
            // so 22:00 becomes 10:00.
            Assert.Equal(Night.AddHours(-12), Assert.Single(day.IntersectingSessions.Values).DayRelativeStartTime);

            SummarizedSession summarizedSession = Assert.Single(result.PSTD.SummarizedSessions.Values);
            Assert.Equal(4f, summarizedSession.SessionStatistics[Statistics.PrimaryTotalApneaIndex]);
            Assert.Equal(2f, summarizedSession.SessionSettings[Settings.LastFlexSetting]);
            Assert.Single(summarizedSession.SessionEvents[SessionEvents.HypopneaSegment]);
            Assert.Single(summarizedSession.SessionEvents[SessionEvents.IsMaskConnected]);
            Assert.Equal(3f, summarizedSession.EventsAtPressureHistogram[HistogramCounterAtMeasuredValue.Apnea][10].CpapCounterAtPressure);
            // 900 is the 600 plus 300 seconds of the two entries at level 95.
            Assert.Equal(900f, summarizedSession.EventsAtOximetryLevelHistogram[HistogramCounterAtMeasuredValue.SecondsAtPressure][95].CounterAtOximetryLevel);
            // The 4-minute event with value 15 gives two values and the 2-minute event with value
            // 5 gives one; both periodic records start at the events' 40-minute offset.
            RelativeTimePeriodicData maxIpap = Assert.Single(summarizedSession.MaxIpapPressurePeriodic);
            Assert.Equal(TimeSpan.FromMinutes(40), maxIpap.RelativeTime);
            Assert.Equal(new[] { 15, 15 }, maxIpap.PeriodicData);
            Assert.Equal(new[] { 5 }, Assert.Single(summarizedSession.MinIpapPressurePeriodic).PeriodicData);
        }

        [Fact]
        public void Summarize_PeriodicChannelCrossingStartOfDay_GivesEachDayItsPart()
        {
            // With a noon start of day, the session's first 2 minutes fall in the 28 February day
            // and the rest in 1 March.
            DateTime start = new DateTime(2026, 3, 1, 11, 58, 0);
            PatientTherapyDeviceData ptd = TherapyData.Ptd(1, TransportTypes.PAPII, TherapyData.Session(5, start, TimeSpan.FromMinutes(10)));
            // A 1000 ms period means one value per second, so the 240 values cover 11:58 to 12:02
            // and the 120 before noon go to the earlier day.
            PeriodicChannel flow = new PeriodicChannel { ChannelInfo = new ChannelInfo { ChannelType = PeriodicChannelTypes.Flow, PeriodInMilliseconds = 1000 } };
            PeriodicWavelet wavelet = new PeriodicWavelet { Start = start };
            wavelet.PeriodicData.AddRange(Enumerable.Range(0, 240).Select(i => (float)i));
            flow.WaveLets.Add(start, wavelet);
            // The channel set is keyed by the session ID 5.
            ptd.ChannelSets[5] = new List<Channel> { flow };

            SummarizationReturnStatus result = TherapyData.Summarize(new List<PatientTherapyDeviceData> { ptd });

            SummarizedDay before = result.PSTD.SummarizedDays[new DateTime(2026, 2, 28)];
            RelativeTimePeriodicWavelet beforePart = Assert.Single(Assert.Single(before.PeriodicChannels).Wavelets);
            // 11:58 is 23 hours 58 minutes after noon on 28 February, and the later part starts at
            // relative zero, which is noon on 1 March.
            Assert.Equal(new TimeSpan(23, 58, 0), beforePart.StartRelativeTime);
            Assert.Equal(Enumerable.Range(0, 120).Select(i => (float)i), beforePart.PeriodicData);
            SummarizedDay after = result.PSTD.SummarizedDays[new DateTime(2026, 3, 1)];
            RelativeTimePeriodicWavelet afterPart = Assert.Single(Assert.Single(after.PeriodicChannels).Wavelets);
            Assert.Equal(TimeSpan.Zero, afterPart.StartRelativeTime);
            Assert.Equal(Enumerable.Range(120, 120).Select(i => (float)i), afterPart.PeriodicData);

            // Both the session record and the day's session info are expected to report the
            // waveform and its channel type.
            SessionInfo info = Assert.Single(result.PSTD.SummarizedSessions.Values).Information;
            Assert.True(info.HasWaveForm);
            Assert.Equal(new[] { PeriodicChannelTypes.Flow }, info.ChannelTypes);
            Assert.True(Assert.Single(after.IntersectingSessions.Values).SessionInfo.HasWaveForm);
        }

        [Fact]
        public void Summarize_CompressedChannelCoveringAWholeDay_MarksThatDaysWaveform()
        {
            // 10:00 to 14:00 the next day is 22:00 to 02:00 two days on from a noon start of day, so 1 March lies wholly inside it.
            DateTime start = new DateTime(2026, 3, 1, 10, 0, 0);
            PatientTherapyDeviceData ptd = TherapyData.Ptd(1, TransportTypes.PAPII, TherapyData.Session(5, start, TimeSpan.FromHours(28)));
            CompressedChannel pressure = new CompressedChannel { ChannelInfo = new ChannelInfo { ChannelType = PeriodicChannelTypes.Pressure } };
            // A single compressed wavelet spans all 28 hours, so it neither starts nor ends inside
            // the 1 March day.
            pressure.WaveLets.Add(start, new CompressedWavelet { Start = start, End = start.AddHours(28) });
            ptd.ChannelSets[5] = new List<Channel> { pressure };

            SummarizationReturnStatus result = TherapyData.Summarize(new List<PatientTherapyDeviceData> { ptd });

            SessionInfo wholeDay = Assert.Single(result.PSTD.SummarizedDays[new DateTime(2026, 3, 1)].IntersectingSessions.Values).SessionInfo;
            Assert.True(wholeDay.HasWaveForm);
            Assert.Equal(new[] { PeriodicChannelTypes.Pressure }, wholeDay.ChannelTypes);
        }

        [Fact]
        public void SummarizeDetailedDays_GivesTheDaysWithoutTheSummaryDayEvents()
        {
            TherapySession first = TherapyData.Session(1, Night, TimeSpan.FromHours(2));
            first.EventLog.Add(TherapyData.Event(DeviceEventCategory.TherapyEventsWithNoDuration, (byte)TherapyEventType.HypoApnea, TimeSpan.FromMinutes(30), TimeSpan.FromSeconds(15), 0));
            PatientTherapyDeviceData ptd = TherapyData.Ptd(1, TransportTypes.PAPII, first, TherapyData.Session(2, Night.AddDays(1), TimeSpan.FromHours(7)));

            // SummarizeDetailedDays runs here on a session that holds a hypopnea event plus a
            // 7-hour session a day later, with no existing PTDs.
            SummarizeDetailedDaysReturnStatus result = new PTDSummarizer(0.0, 12, new List<PatientTherapyDeviceData> { ptd }, null).SummarizeDetailedDays();

            Assert.Equal(PTDSummarizationStatus.Success, result.Status);
            Assert.Equal(new[] { new DateTime(2026, 3, 1), new DateTime(2026, 3, 2) }, result.SummarizedDays.Keys);
            // The second session starts at 22:00 on 2 March and falls in the 2 March day with 7 ×
            // 3600 = 25200 seconds of connect time.
            Assert.Equal(25200f, result.SummarizedDays.Values[1].ConnectTimeDuration);
            // The first day is expected to have no events and no periodic channels even though its
            // session holds a hypopnea event, unlike the Summarize result in the first test.
            Assert.Empty(result.SummarizedDays.Values[0].DayEvents);
            Assert.Empty(result.SummarizedDays.Values[0].PeriodicChannels);
        }

        #endregion

        #region Rules

        [Fact]
        public void Summarize_FailureStatuses()
        {
            // A null list of new PTDs is rejected by the constructor itself.
            Assert.Throws<ArgumentNullException>(() => new PTDSummarizer(0.0, 12, null, null));

            // An empty list still gives Success but no PSTD, while a PTD with no sessions fails as
            // invalid.
            SummarizationReturnStatus nothing = TherapyData.Summarize(new List<PatientTherapyDeviceData>());
            Assert.Equal(PTDSummarizationStatus.Success, nothing.Status);
            Assert.Null(nothing.PSTD);

            SummarizationReturnStatus noSessions = TherapyData.Summarize(new List<PatientTherapyDeviceData> { TherapyData.Ptd(1, TransportTypes.PAPII) });
            Assert.Equal(PTDSummarizationStatus.SummarizationFailedInvalidPTD, noSessions.Status);
            Assert.Null(noSessions.PSTD);

            // TherapySessions.Add keeps both same-start sessions, one after the other, so this
            // failure comes from summarizing rather than from building the PTD.
            PatientTherapyDeviceData sameStart = TherapyData.Ptd(1, TransportTypes.PAPII, TherapyData.Session(1, Night, TimeSpan.FromHours(1)), TherapyData.Session(2, Night, TimeSpan.FromHours(2)));
            Assert.Equal(PTDSummarizationStatus.SummarizationFailedCouldNotSummarizeData, TherapyData.Summarize(new List<PatientTherapyDeviceData> { sameStart }).Status);
        }

        [Theory]
        [InlineData(0.0, 12, 1)]
        [InlineData(0.0, 6, 2)]
        [InlineData(5.0, 12, 2)]
        public void Summarize_StartOfDayHourAndTimeZoneOffset_PlaceTheSessionInItsDay(double timeZoneOffset, int startOfDayHour, int dayOfMarch)
        {
            // The session starts at 08:00 on 2 March. With offset 0 and a noon start of day it
            // falls before the start of day, so it belongs to 1 March. A 06:00 start of day places
            // it in 2 March. An offset of 5 hours moves it to 13:00, past noon, so it lands in 2
            // March again.
            PatientTherapyDeviceData ptd = TherapyData.Ptd(1, TransportTypes.PAPII, TherapyData.Session(1, new DateTime(2026, 3, 2, 8, 0, 0), TimeSpan.FromHours(2)));

            SummarizationReturnStatus result = new PTDSummarizer(timeZoneOffset, startOfDayHour, new List<PatientTherapyDeviceData> { ptd }, null).Summarize();

            Assert.Equal(new[] { new DateTime(2026, 3, dayOfMarch) }, result.PSTD.SummarizedDays.Keys);
            Assert.Equal(7200f, result.PSTD.SummarizedDays.Values[0].ConnectTimeDuration);
        }

        [Fact]
        public void Summarize_SessionCrossingStartOfDay_IsSplitWithConnectTimeClippedToEachDay()
        {
            // 10:00 to 14:00 is 22:00 to 02:00 from a noon start of day; the mask is connected from 11:00 to 13:30.
            TherapySession session = TherapyData.Session(1, new DateTime(2026, 3, 1, 10, 0, 0), TimeSpan.FromHours(4));
            // This drops the whole-session status event of subtype 8 that Session adds, so only
            // the interval added next covers that subtype.
            session.EventLog.RemoveAll(e => e.EventType == DeviceEventCategory.StatusEvents && e.EventSubTypeCode == 8);
            session.EventLog.Add(TherapyData.Event(DeviceEventCategory.StatusEvents, 8, TimeSpan.FromHours(1), TimeSpan.FromHours(2.5), 0));
            session.TherapyDeviceSummary.Add(new TimeAtStatistic(TimeAtTypes.ClassicHumidifierModeDuration, TimeSpan.FromSeconds(10000)));

            SummarizationReturnStatus result = TherapyData.Summarize(new List<PatientTherapyDeviceData> { TherapyData.Ptd(1, TransportTypes.PAPII, session) });

            SummarizedDay first = result.PSTD.SummarizedDays[new DateTime(2026, 2, 28)];
            SummarizedDay second = result.PSTD.SummarizedDays[new DateTime(2026, 3, 1)];
            // Noon splits the 4-hour session into 2 hours on each day. Connect time is clipped to
            // 11:00 to 12:00 (3600 seconds) and 12:00 to 13:30 (5400 seconds).
            Assert.Equal(7200f, first.BlowerTimeDuration);
            Assert.Equal(7200f, second.BlowerTimeDuration);
            Assert.Equal(3600f, first.ConnectTimeDuration);
            Assert.Equal(5400f, second.ConnectTimeDuration);

            DaySessionInfo firstPart = Assert.Single(first.IntersectingSessions.Values);
            DaySessionInfo secondPart = Assert.Single(second.IntersectingSessions.Values);
            Assert.Equal(TimeSpan.FromHours(2), firstPart.SessionDurationInDay);
            Assert.Equal(TimeSpan.FromHours(1), firstPart.SessionConnectDurationInDay);
            Assert.Equal(TimeSpan.FromHours(1.5), secondPart.SessionConnectDurationInDay);
            // TotalConnect keeps the session's whole 2.5 hours, while SessionConnectDurationInDay
            // holds only the day's share.
            Assert.Equal(TimeSpan.FromHours(2.5), secondPart.TotalConnect);

            // The session's histogram counts are shared by the days in proportion to their connect time.
            Assert.Equal(1.2f, first.DayHistograms[HistogramCounterAtMeasuredValue.Apnea][10][0].CpapCounterAtPressure, 4);
            // The 3 apneas split by 1 and 1.5 of the 2.5 connect hours, giving 3 × 0.4 = 1.2 and 3
            // × 0.6 = 1.8. The 10000 humidification seconds split the same way into 4000 and 6000,
            // checked to one decimal place.
            Assert.Equal(1.8f, second.DayHistograms[HistogramCounterAtMeasuredValue.Apnea][10][0].CpapCounterAtPressure, 4);
            Assert.Equal(4000f, first.DayStatistics[Statistics.SecondsOfClassicHumidification], 1);
            Assert.Equal(6000f, second.DayStatistics[Statistics.SecondsOfClassicHumidification], 1);
        }

        [Fact]
        public void Summarize_ConnectionEndingAtStartOfDay_CountsInTheDayBefore()
        {
            // 10:00 to 14:00 is 22:00 to 02:00 from a noon start of day; the mask is connected from 10:00 to 12:00.
            TherapySession session = TherapyData.Session(1, new DateTime(2026, 3, 1, 10, 0, 0), TimeSpan.FromHours(4));
            session.EventLog.RemoveAll(e => e.EventType == DeviceEventCategory.StatusEvents && e.EventSubTypeCode == 8);
            // The connection runs from the session start to exactly noon, the boundary between the
            // two days.
            session.EventLog.Add(TherapyData.Event(DeviceEventCategory.StatusEvents, 8, TimeSpan.Zero, TimeSpan.FromHours(2), 0));

            SummarizationReturnStatus result = TherapyData.Summarize(new List<PatientTherapyDeviceData> { TherapyData.Ptd(1, TransportTypes.PAPII, session) });

            DaySessionInfo firstPart = Assert.Single(result.PSTD.SummarizedDays[new DateTime(2026, 2, 28)].IntersectingSessions.Values);
            // All 2 hours of connect time are expected in the 28 February day, although the
            // connection ends exactly at the start of 1 March.
            Assert.Equal(TimeSpan.FromHours(2), firstPart.SessionConnectDurationInDay);
        }

        #endregion
    }
}
