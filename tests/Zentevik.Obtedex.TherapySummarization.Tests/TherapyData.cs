using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Events;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;
using Zentevik.Obtedex.TherapySummarization.PTD;

namespace Zentevik.Obtedex.TherapySummarization.Tests
{
    /// <summary>
    /// Builds the PTDs the tests summarize, as a caller of the library does.
    /// </summary>
    internal static class TherapyData
    {
        /// <summary>
        /// Every PTD from Ptd carries this one serial number, so all of them come from the same
        /// device.
        /// </summary>
        internal const string SerialNumber = "P1234567";

        /// <summary>
        /// A PTD of the given sessions, from one device.
        /// </summary>
        internal static PatientTherapyDeviceData Ptd(int interactionID, TransportTypes transport, params TherapySession[] sessions)
        {
            PatientTherapyDeviceData ptd = new PatientTherapyDeviceData
            {
                SerialNumber = SerialNumber,
                ModelNumber = "DS500",
                TransportSource = transport,
                DownloadInteractionID = interactionID,
                StartRange = new DateTime(2026, 1, 1),
                EndRange = new DateTime(2026, 12, 31)
            };

            // Sessions are added in argument order; with no sessions given, the PTD has an empty
            // session list.
            foreach (TherapySession session in sessions)
            {
                ptd.Sessions.Add(session);
            }

            return ptd;
        }

        /// <summary>
        /// A CPAP session with the blower running and the mask connected throughout, a therapy summary
        /// (apnea index 2.5, hypopnea index 1.5 under the day and the session names, flex 2) and a
        /// pressure histogram of 3 apneas at 10 cmH2O.
        /// </summary>
        internal static TherapySession Session(uint sessionID, DateTime start, TimeSpan duration)
        {
            TherapySession session = new TherapySession
            {
                SessionID = sessionID,
                SessionStartTime = start,
                Duration = duration,
                TherapyMode = TherapyModes.Cpap,
                DataSource = DeviceDataSource.Device
            };
            // Both status events start at offset zero and last the full session duration.
            session.EventLog.Add(Event(DeviceEventCategory.StatusEvents, 7, TimeSpan.Zero, duration, 0));
            session.EventLog.Add(Event(DeviceEventCategory.StatusEvents, 8, TimeSpan.Zero, duration, 0));

            session.TherapyDeviceSummary = new TherapyDeviceSummary();
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.ApneaIndex, 2.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.HypopneaIndex, 1.5f));
            // The same two values again under the second pair of names, so 2.5 and 1.5 are found
            // whichever names are read.
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Apnea_Hypopnea_Index, 2.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Hypopnea_Index, 1.5f));
            session.TherapyDeviceSummary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Flex_Setting, 2f));

            HistogramCountersAtPressure atTen = new HistogramCountersAtPressure(10, PressureType.CPAPPressure);
            atTen.Add(new HistogramCounterStatistic(HistogramCounterTypes.HistogramTotalApneas, 3));
            // The histogram holds only this one pressure bin.
            session.PressureHistogram = new PressureHistogram { atTen };
            return session;
        }

        internal static DeviceEvent Event(DeviceEventCategory category, byte subType, TimeSpan at, TimeSpan duration, float value)
        {
            return new DeviceEvent { EventType = category, EventSubTypeCode = subType, EventRelativeTime = at, Duration = duration, Value = value };
        }

        /// <summary>
        /// Summarizes new PTDs, with existing ones when given, at time zone offset 0 and a noon start of day.
        /// </summary>
        internal static SummarizationReturnStatus Summarize(IList<PatientTherapyDeviceData> ptds, IList<PatientTherapyDeviceData> existingPTDs = null)
        {
            // A new summarizer is built for each call, so no instance is reused between tests.
            return new PTDSummarizer(0.0, 12, ptds, existingPTDs).Summarize();
        }
    }
}
