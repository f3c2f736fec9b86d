/*
 * Gives the summarized data types their unversioned names. Each is a thin subclass of the version
 * that declares its members, and its constructor passes every argument to the base unchanged and
 * in the same order. The versioned classes themselves name these current types: DaySessionInfoV3
 * holds a SessionInfo, and SummarizedDayV6 holds DaySessionInfo and RelativeTimeData. Moving a
 * name to a newer version therefore means changing its base class and constructor here.
 */
using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V4;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V5;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V6;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    // The current versions of the summarized data types: each derives from the version that
    // declares its members, so that both views of an object share its data.

    #region Sessions

    public class SessionInfo : SessionInfoV6
    {
        /// <summary>
        /// A null prescription becomes an empty dictionary in the base constructor.
        /// </summary>
        public SessionInfo(TransportTypes transport, TherapyModes therapyMode, DeviceDataSource dataSource, string deviceSerialNumber,
                           DateTime startTime, TimeSpan duration, uint sessionID, bool hasDetailData,
                           Dictionary<string, float> prescription, string deviceModelNumber, TherapyModeVariantFlags modeVariant)
            : base(transport, therapyMode, dataSource, deviceSerialNumber, startTime, duration, sessionID, hasDetailData,
                   prescription, deviceModelNumber, modeVariant)
        {
        }
    }

    public class SummarizedSession : SummarizedSessionV4
    {
        public SummarizedSession(SessionInfo information)
            : base(information)
        {
        }
    }

    #endregion

    #region Days

    public class SummarizedDay : SummarizedDayV6
    {
        /// <summary>
        /// The base sets ConnectTimeDuration and BlowerTimeDuration to -1 and creates every day
        /// collection empty.
        /// </summary>
        public SummarizedDay(DateTime day, TimeSpan sleepZoneOffset, double timeZoneOffset)
            : base(day, sleepZoneOffset, timeZoneOffset)
        {
        }
    }

    public class DaySessionInfo : DaySessionInfoV3
    {
        public DaySessionInfo(TimeSpan sessionConnectDurationInDay, TimeSpan sessionDurationInDay, SessionInfo sessionInfo,
                              DateTime dayRelativeStartTime, TimeSpan totalConnect)
            : base(sessionConnectDurationInDay, sessionDurationInDay, sessionInfo, dayRelativeStartTime, totalConnect)
        {
        }
    }

    /// <summary>
    /// No constructor: the base's parameterless one creates the empty day and session lists.
    /// </summary>
    public class PatientSummarizedTherapyData : PatientSummarizedTherapyDataV4
    {
    }

    #endregion

    #region Time Data

    public class RelativeTimeData : RelativeTimeDataV3
    {
        public RelativeTimeData(TimeSpan relativeTime, TimeSpan duration, float value, uint locationLogged)
            : base(relativeTime, duration, value, locationLogged)
        {
        }
    }

    public class RelativeTimePeriodicData : RelativeTimePeriodicDataV3
    {
        /// <summary>
        /// Duration is derived, not stored: five values with a 1000 ms period give 5 seconds.
        /// </summary>
        public RelativeTimePeriodicData(TimeSpan relativeTime, uint periodInMS, List<int> periodicData)
            : base(relativeTime, periodInMS, periodicData)
        {
        }
    }

    /// <summary>
    /// No constructor; both properties are set after creation.
    /// </summary>
    public class AbsoluteTimeDuration : AbsoluteTimeDurationV3
    {
    }

    public class RelativeTimePeriodicChannel : RelativeTimePeriodicChannelV3
    {
        public RelativeTimePeriodicChannel(PeriodicChannelTypes channelType, float minOfRange, float maxOfRange, uint periodInMilliseconds)
            : base(channelType, minOfRange, maxOfRange, periodInMilliseconds)
        {
        }
    }

    #endregion

    #region Histograms

    /// <summary>
    /// Only the pressure is fixed here; the CPAP, EPAP and IPAP counters start at 0 and are set
    /// afterwards.
    /// </summary>
    public class HistogramCounterAtPressureData : HistogramCounterAtPressureDataV5
    {
        public HistogramCounterAtPressureData(float pressure)
            : base(pressure)
        {
        }
    }

    #endregion
}
