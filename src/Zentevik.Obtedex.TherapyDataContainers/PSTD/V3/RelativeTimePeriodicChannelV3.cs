/*
 * Holds one day's share of a waveform channel. Its type, value range and sample period are fixed
 * at construction, and its list of wavelets starts empty and grows through AddWavelet.
 */
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    /// <summary>
    /// The part of a waveform channel that falls in one day, as wavelets relative to the day start.
    /// </summary>
    public class RelativeTimePeriodicChannelV3
    {
        public RelativeTimePeriodicChannelV3(PeriodicChannelTypes channelType, float minOfRange, float maxOfRange, uint periodInMilliseconds)
        {
            ChannelType = channelType;
            MinOfRange = minOfRange;
            MaxOfRange = maxOfRange;
            PeriodInMilliseconds = periodInMilliseconds;
            Wavelets = new List<RelativeTimePeriodicWavelet>();
        }

        public PeriodicChannelTypes ChannelType { get; private set; }

        public float MinOfRange { get; private set; }

        public float MaxOfRange { get; private set; }

        public uint PeriodInMilliseconds { get; private set; }

        public List<RelativeTimePeriodicWavelet> Wavelets { get; private set; }

        /// <summary>
        /// Appends without sorting or checking for duplicates, so wavelets keep the order they were
        /// added in.
        /// </summary>
        public void AddWavelet(RelativeTimePeriodicWavelet wavelet)
        {
            Wavelets.Add(wavelet);
        }
    }
}
