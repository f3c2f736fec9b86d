using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic
{
    /// <summary>
    /// The kind of wavelets a channel holds.
    /// </summary>
    public enum PeriodWaveletTypes
    {
        PeriodicWaveletType = 0,
        CompressedWaveletType = 1
    }

    /// <summary>
    /// What a channel records: its signal, range and sample period.
    /// </summary>
    public class ChannelInfo
    {
        public PeriodicChannelTypes ChannelType { get; set; }

        public float MinOfRange { get; set; }

        public float MaxOfRange { get; set; }

        public uint PeriodInMilliseconds { get; set; }
    }

    /// <summary>
    /// A waveform channel of a session.
    /// </summary>
    public abstract class Channel
    {
        public abstract PeriodWaveletTypes ChannelType { get; }

        public ChannelInfo ChannelInfo { get; set; }
    }

    /// <summary>
    /// A run of samples taken every ChannelInfo.PeriodInMilliseconds from Start.
    /// </summary>
    public class PeriodicWavelet
    {
        public PeriodicWavelet()
        {
            PeriodicData = new List<float>();
        }

        public DateTime Start { get; set; }

        public List<float> PeriodicData { get; set; }
    }

    /// <summary>
    /// A channel of periodic wavelets, keyed by their start.
    /// </summary>
    public class PeriodicChannel : Channel
    {
        public PeriodicChannel()
        {
            WaveLets = new SortedList<DateTime, PeriodicWavelet>();
        }

        public override PeriodWaveletTypes ChannelType
        {
            get { return PeriodWaveletTypes.PeriodicWaveletType; }
        }

        public SortedList<DateTime, PeriodicWavelet> WaveLets { get; private set; }

        /// <summary>
        /// The time the wavelet's samples cover: their count times the channel's period.
        /// </summary>
        public TimeSpan DurationOfWavelet(PeriodicWavelet wavelet)
        {
            return TimeSpan.FromMilliseconds((double)wavelet.PeriodicData.Count * ChannelInfo.PeriodInMilliseconds);
        }
    }

    /// <summary>
    /// A compressed run of samples from Start to End.
    /// </summary>
    public class CompressedWavelet
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }

    /// <summary>
    /// A channel of compressed wavelets, keyed by their start.
    /// </summary>
    public class CompressedChannel : Channel
    {
        public CompressedChannel()
        {
            WaveLets = new SortedList<DateTime, CompressedWavelet>();
        }

        public override PeriodWaveletTypes ChannelType
        {
            get { return PeriodWaveletTypes.CompressedWaveletType; }
        }

        public SortedList<DateTime, CompressedWavelet> WaveLets { get; private set; }

        public static TimeSpan DurationOfWavelet(CompressedWavelet wavelet)
        {
            return wavelet.End - wavelet.Start;
        }
    }
}
