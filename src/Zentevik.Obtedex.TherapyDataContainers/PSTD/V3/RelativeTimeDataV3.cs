using System;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    /// <summary>
    /// An event at a time relative to its session or day, with its duration and value.
    /// </summary>
    public class RelativeTimeDataV3
    {
        public RelativeTimeDataV3(TimeSpan relativeTime, TimeSpan duration, float value, uint locationLogged)
        {
            RelativeTime = relativeTime;
            Duration = duration;
            Value = value;
            LocationLogged = locationLogged;
        }

        public TimeSpan RelativeTime { get; private set; }

        public TimeSpan Duration { get; private set; }

        public float Value { get; private set; }

        public uint LocationLogged { get; private set; }
    }
}
