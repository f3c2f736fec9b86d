using System;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    /// <summary>
    /// An interval: its absolute start and its duration.
    /// </summary>
    public class AbsoluteTimeDurationV3
    {
        public DateTime AbsoluteDateTime { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
