using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD
{
    /// <summary>
    /// Patient therapy device data (PTD): what one download from a device holds.
    /// </summary>
    public class PatientTherapyDeviceData
    {
        #region Constructor

        public PatientTherapyDeviceData()
        {
            Sessions = new TherapySessions();
            StartRange = DateTime.MinValue;
            EndRange = DateTime.MaxValue;
            ChannelSets = new Dictionary<uint, List<Channel>>();
        }

        #endregion

        #region Public Properties

        public TherapySessions Sessions { get; set; }

        /// <summary>
        /// The start of the downloaded range; MinValue when not set.
        /// </summary>
        public DateTime StartRange { get; set; }

        /// <summary>
        /// The end of the downloaded range; MaxValue when not set.
        /// </summary>
        public DateTime EndRange { get; set; }

        /// <summary>
        /// The interaction of the download, null when there is none.
        /// </summary>
        public int? DownloadInteractionID { get; set; }

        public TransportTypes TransportSource { get; set; }

        public string SerialNumber { get; set; }

        public string ModelNumber { get; set; }

        /// <summary>
        /// The waveform channels of each session, keyed by session ID.
        /// </summary>
        public IDictionary<uint, List<Channel>> ChannelSets { get; set; }

        #endregion
    }

    /// <summary>
    /// The kind of signal a periodic channel carries.
    /// </summary>
    public enum PeriodicChannelTypes
    {
        ChannelInvalid = 0,
        Flow = 1,
        Pressure = 2
    }
}
