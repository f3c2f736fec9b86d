using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// Waveform samples of one session from a time relative to the day start.
    /// </summary>
    public class RelativeTimePeriodicWavelet
    {
        public RelativeTimePeriodicWavelet(TimeSpan startRelativeTime, uint sessionID, List<float> periodicData)
        {
            StartRelativeTime = startRelativeTime;
            SessionID = sessionID;
            PeriodicData = periodicData;
        }

        public TimeSpan StartRelativeTime { get; private set; }

        public uint SessionID { get; private set; }

        public List<float> PeriodicData { get; private set; }
    }
}
