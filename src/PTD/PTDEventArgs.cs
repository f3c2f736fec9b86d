/*
 * Event data holding a session start and an array of day, time and duration entries. All of these
 * are set once by constructors and are read-only from outside. The params array is stored as
 * given, so passing an array shares it, and passing nothing yields an empty array.
 */
using System;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    public class PTDEventArgs : EventArgs
    {
        internal DateTime SessionStart { get; private set; }
        internal DayandDurationPair[] DaysWithDurations { get; private set; }

        public PTDEventArgs(DateTime sessionStart, params DayandDurationPair[] dayAndDurationPairs)
        {
            SessionStart = sessionStart;
            DaysWithDurations = dayAndDurationPairs;
        }

        /// <summary>
        /// Immutable triple of a day, a time and a duration, kept exactly as passed to the
        /// constructor.
        /// </summary>
        public class DayandDurationPair
        {
            public DateTime Day { get; private set; }

            public DateTime Time { get; private set; }

            public TimeSpan DayEventDuration { get; private set; }

            public DayandDurationPair(DateTime day, DateTime time, TimeSpan duration)
            {
                Day = day;
                Time = time;
                DayEventDuration = duration;
            }
        }
    }
}
