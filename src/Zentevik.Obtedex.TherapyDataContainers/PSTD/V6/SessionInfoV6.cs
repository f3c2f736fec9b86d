/*
 * Records one summarized session's source, timing, mode and waveform channels. All values come in
 * through the constructor, most behind private setters so they stay fixed. Transport,
 * HasDetailData, Prescription, HasWaveForm and ChannelTypes can still be changed afterwards.
 */
using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V6
{
    /// <summary>
    /// What is known of a summarized session: where it came from, when it ran, in which mode,
    /// and which waveform channels it has.
    /// </summary>
    public class SessionInfoV6
    {
        #region Constructor

        public SessionInfoV6(TransportTypes transport, TherapyModes therapyMode, DeviceDataSource dataSource, string deviceSerialNumber,
                             DateTime startTime, TimeSpan duration, uint sessionID, bool hasDetailData,
                             Dictionary<string, float> prescription, string deviceModelNumber, TherapyModeVariantFlags modeVariant)
        {
            Transport = transport;
            TherapyMode = therapyMode;
            DataSource = dataSource;
            DeviceSerialNumber = deviceSerialNumber;
            StartTime = startTime;
            Duration = duration;
            SessionID = sessionID;
            HasDetailData = hasDetailData;
            // A null prescription becomes an empty dictionary, so Prescription is not null right
            // after construction.
            Prescription = prescription ?? new Dictionary<string, float>();
            DeviceModelNumber = deviceModelNumber;
            ModeVariant = modeVariant;
            // ChannelTypes starts empty and is not tied to HasWaveForm; each is set on its own.
            ChannelTypes = new List<PeriodicChannelTypes>();
        }

        #endregion

        #region Public Properties

        public TransportTypes Transport { get; set; }

        public TherapyModes TherapyMode { get; private set; }

        public DeviceDataSource DataSource { get; private set; }

        public string DeviceSerialNumber { get; private set; }

        /// <summary>
        /// The session start, adjusted to the time zone and start of day of the summary.
        /// </summary>
        public DateTime StartTime { get; private set; }

        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Computed on every read, so it follows StartTime and Duration: a 23:00 start lasting 7
        /// hours gives 06:00 the next day.
        /// </summary>
        public DateTime EndTime
        {
            get { return StartTime + Duration; }
        }

        public uint SessionID { get; private set; }

        public bool HasDetailData { get; set; }

        public Dictionary<string, float> Prescription { get; set; }

        public string DeviceModelNumber { get; private set; }

        public TherapyModeVariantFlags ModeVariant { get; private set; }

        /// <summary>
        /// Defaults to false; nothing in this class sets it.
        /// </summary>
        public bool HasWaveForm { get; set; }

        public IList<PeriodicChannelTypes> ChannelTypes { get; set; }

        #endregion
    }
}
