using System;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    /// <summary>
    /// A session as seen from one day it intersects: its connect time and duration within the day.
    /// </summary>
    public class DaySessionInfoV3
    {
        public DaySessionInfoV3(TimeSpan sessionConnectDurationInDay, TimeSpan sessionDurationInDay, SessionInfo sessionInfo,
                                DateTime dayRelativeStartTime, TimeSpan totalConnect)
        {
            SessionConnectDurationInDay = sessionConnectDurationInDay;
            SessionDurationInDay = sessionDurationInDay;
            SessionInfo = sessionInfo;
            DayRelativeStartTime = dayRelativeStartTime;
            TotalConnect = totalConnect;
        }

        public TimeSpan SessionConnectDurationInDay { get; private set; }

        public TimeSpan SessionDurationInDay { get; private set; }

        public SessionInfo SessionInfo { get; private set; }

        /// <summary>
        /// The adjusted start of the session.
        /// </summary>
        public DateTime DayRelativeStartTime { get; private set; }

        /// <summary>
        /// The connect time of the whole session.
        /// </summary>
        public TimeSpan TotalConnect { get; private set; }
    }
}
