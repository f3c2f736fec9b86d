using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    /// <summary>
    /// Values taken every period from a time relative to the session start.
    /// </summary>
    public class RelativeTimePeriodicDataV3
    {
        private readonly uint periodInMS;

        public RelativeTimePeriodicDataV3(TimeSpan relativeTime, uint periodInMS, List<int> periodicData)
        {
            RelativeTime = relativeTime;
            this.periodInMS = periodInMS;
            PeriodicData = periodicData;
        }

        public TimeSpan RelativeTime { get; private set; }

        /// <summary>
        /// The values; appending to them lengthens the duration.
        /// </summary>
        public List<int> PeriodicData { get; private set; }

        /// <summary>
        /// The time the values cover: their count times the period.
        /// </summary>
        public TimeSpan Duration
        {
            get { return TimeSpan.FromMilliseconds((double)PeriodicData.Count * periodInMS); }
        }
    }
}
