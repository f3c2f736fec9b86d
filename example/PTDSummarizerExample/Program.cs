/*
 * Runs the PTD summarizer twice over the same two-session device download built in memory and
 * prints what comes back. BuildPTD assembles the download, calling BuildSession for each session
 * and attaching one flow channel. Main hands a fresh copy to PTDSummarizer and calls Summarize. It
 * then walks the returned PSTD: first its days, with their statistics, settings, event counts and
 * intersecting sessions, then its sessions. A second summarizer, given another fresh copy, runs
 * SummarizeDetailedDays, and only its status and day count are printed.
 */
using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Events;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;
using Zentevik.Obtedex.TherapySummarization.PTD;

namespace PTDSummarizerExample
{
    /// <summary>
    /// Builds one PTD of two nights in code, summarizes it and prints the summarized days and sessions.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Passed as the time zone offset to both summarizer runs, so the two runs work from the
        /// same setting.
        /// </summary>
        private const double TimeZoneOffset = 0.0;
        /// <summary>
        /// Passed to both runs as the start-of-day hour; the two sessions start at 22:00 and 23:00,
        /// well after it.
        /// </summary>
        private const int StartOfDayHour = 12;

        private static void Main()
        {
            // This run gets a PTD built just for it, and the last argument is passed as null; the
            // returned status carries the outcome and possibly the PSTD.
            SummarizationReturnStatus status = new PTDSummarizer(TimeZoneOffset, StartOfDayHour, new List<PatientTherapyDeviceData> { BuildPTD() }, null).Summarize();
            Console.WriteLine("Summarize: " + status.Status);

            // The PSTD may be null; days and sessions are printed only when it is set.
            if (status.PSTD != null)
            {
                // Values of a SortedList come in key order, so days print in date order.
                foreach (SummarizedDay day in status.PSTD.SummarizedDays.Values)
                {
                    // Both durations print -1 for a day where they were left at the SummarizedDay
                    // constructor's default.
                    Console.WriteLine("Day {0:yyyy-MM-dd}: blower {1} s, connect {2} s", day.Day, day.BlowerTimeDuration, day.ConnectTimeDuration);
                    foreach (KeyValuePair<Statistics, float> statistic in day.DayStatistics)
                    {
                        Console.WriteLine("  statistic {0} = {1}", statistic.Key, statistic.Value);
                    }
                    foreach (KeyValuePair<Settings, float> setting in day.DaySettings)
                    {
                        Console.WriteLine("  setting {0} = {1}", setting.Key, setting.Value);
                    }
                    // Only the count of each event list is printed, not its entries.
                    foreach (KeyValuePair<SessionEvents, List<RelativeTimeData>> dayEvent in day.DayEvents)
                    {
                        Console.WriteLine("  event {0}: {1}", dayEvent.Key, dayEvent.Value.Count);
                    }
                    // The sessions come in order of their key, the day-relative start time.
                    foreach (DaySessionInfo info in day.IntersectingSessions.Values)
                    {
                        Console.WriteLine("  session {0} from {1}, {2} in the day", info.SessionInfo.SessionID, info.DayRelativeStartTime, info.SessionDurationInDay);
                    }
                }

                // Sessions are keyed by Information.StartTime, so they print in start order.
                foreach (SummarizedSession session in status.PSTD.SummarizedSessions.Values)
                {
                    Console.WriteLine("Session {0}: start {1}, duration {2}", session.Information.SessionID, session.Information.StartTime, session.Information.Duration);
                    foreach (KeyValuePair<Statistics, float> statistic in session.SessionStatistics)
                    {
                        Console.WriteLine("  statistic {0} = {1}", statistic.Key, statistic.Value);
                    }
                }
            }

            // A second summarizer with its own freshly built PTD, so it does not share the PTD
            // objects handed to the first run.
            SummarizeDetailedDaysReturnStatus detailed = new PTDSummarizer(TimeZoneOffset, StartOfDayHour, new List<PatientTherapyDeviceData> { BuildPTD() }, null).SummarizeDetailedDays();
            // SummarizedDays may be null, which prints as 0 days.
            Console.WriteLine("SummarizeDetailedDays: {0}, {1} days", detailed.Status, detailed.SummarizedDays == null ? 0 : detailed.SummarizedDays.Count);
        }

        /// <summary>
        /// Two CPAP sessions: one evening, and one night that crosses midnight.
        /// </summary>
        private static PatientTherapyDeviceData BuildPTD()
        {
            // The range spans three days, from the midnight before the first session to the
            // midnight after the second session ends at 06:00.
            PatientTherapyDeviceData ptd = new PatientTherapyDeviceData
            {
                SerialNumber = "P1234567",
                ModelNumber = "DS500",
                TransportSource = TransportTypes.Direct,
                DownloadInteractionID = 1,
                StartRange = new DateTime(2026, 3, 1),
                EndRange = new DateTime(2026, 3, 4)
            };
            // Evening session of two hours, 22:00 to midnight, so it ends exactly at the change of
            // day.
            ptd.Sessions.Add(BuildSession(1, new DateTime(2026, 3, 1, 22, 0, 0), TimeSpan.FromHours(2)));
            // Night session starting a day later at 23:00; seven hours carry it to 06:00 on the
            // following day.
            ptd.Sessions.Add(BuildSession(2, new DateTime(2026, 3, 2, 23, 0, 0), TimeSpan.FromHours(7)));

            // Flow channel with a range of -100 to 100 and one sample every 1000 ms.
            PeriodicChannel flow = new PeriodicChannel { ChannelInfo = new ChannelInfo { ChannelType = PeriodicChannelTypes.Flow, MinOfRange = -100, MaxOfRange = 100, PeriodInMilliseconds = 1000 } };
            // The wavelet starts at the same moment as the second session.
            PeriodicWavelet wavelet = new PeriodicWavelet { Start = new DateTime(2026, 3, 2, 23, 0, 0) };
            // Five samples at a 1000 ms period cover 5 seconds.
            wavelet.PeriodicData.AddRange(new float[] { 10, 20, 30, 20, 10 });
            // Keyed by its own Start, so the key and the wavelet agree.
            flow.WaveLets.Add(wavelet.Start, wavelet);
            // Stored under key 2, the same number as the second session's ID.
            ptd.ChannelSets[2] = new List<Channel> { flow };
            return ptd;
        }

        /// <summary>
        /// Builds one CPAP device session with blower, connect and HypoApnea events, the summary
        /// statistics under both name sets, and a histogram with one pressure level.
        /// </summary>
        private static TherapySession BuildSession(uint sessionID, DateTime start, TimeSpan duration)
        {
            TherapySession session = new TherapySession
            {
                SessionID = sessionID,
                SessionStartTime = start,
                Duration = duration,
                TherapyMode = TherapyModes.Cpap,
                DataSource = DeviceDataSource.Device
            };

            // Status events: sub-type 7 is the blower interval, 8 the mask connect interval.
            session.EventLog.Add(new DeviceEvent { EventType = DeviceEventCategory.StatusEvents, EventSubTypeCode = 7, Duration = duration });
            // The connect interval starts 5 minutes in and is 10 minutes shorter than the session,
            // so it ends 5 minutes before the session end; for the 2-hour session that gives 110
            // minutes.
            session.EventLog.Add(new DeviceEvent { EventType = DeviceEventCategory.StatusEvents, EventSubTypeCode = 8, EventRelativeTime = TimeSpan.FromMinutes(5), Duration = duration - TimeSpan.FromMinutes(10) });
            // Placed 30 minutes in, which lies inside both sessions (2 and 7 hours long).
            session.EventLog.Add(new DeviceEvent { EventType = DeviceEventCategory.TherapyEventsWithNoDuration, EventSubTypeCode = (byte)TherapyEventType.HypoApnea, EventRelativeTime = TimeSpan.FromMinutes(30), Duration = TimeSpan.FromSeconds(15) });

            // The day calculations and the session calculations read their own statistic names.
            session.TherapyDeviceSummary = new TherapyDeviceSummary();
            // Every value appears twice, once per name set: 2.5, 1.5, 24 and 9.5.
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.ApneaIndex, 2.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.HypopneaIndex, 1.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.AvgLeakRateLitersPerMinute, 24f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.CPAPAverageTherapyPressure, 9.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Apnea_Hypopnea_Index, 2.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Hypopnea_Index, 1.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Average_Leak, 24f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Average_Cpap_Pressure, 9.5f));

            // One histogram level at pressure 10 of CPAP pressure type, holding the two counters
            // added below.
            HistogramCountersAtPressure atTen = new HistogramCountersAtPressure(10, PressureType.CPAPPressure);
            atTen.Add(new HistogramCounterStatistic(HistogramCounterTypes.HistogramTotalApneas, 3));
            atTen.Add(new HistogramCounterStatistic(HistogramCounterTypes.HistogramTotalTimesInTherapy, 3600));
            // The histogram holds only this one pressure level.
            session.PressureHistogram = new PressureHistogram { atTen };
            return session;
        }
    }
}
