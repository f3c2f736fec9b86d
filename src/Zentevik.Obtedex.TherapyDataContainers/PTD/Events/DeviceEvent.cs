using System;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Events
{
    /// <summary>
    /// An event logged by the device during a session.  Its type code is the value of its
    /// category and its sub-type code the value of the category's sub-type member.
    /// </summary>
    public class DeviceEvent
    {
        #region Public Properties

        public DeviceEventCategory EventType { get; set; }

        public byte EventTypeCode
        {
            get { return (byte)EventType; }
        }

        public byte EventSubTypeCode { get; set; }

        /// <summary>
        /// The time of the event from the start of its session.
        /// </summary>
        public TimeSpan EventRelativeTime { get; set; }

        public TimeSpan Duration { get; set; }

        public float Value { get; set; }

        public uint LocationLogged { get; set; }

        #endregion
    }

    /// <summary>
    /// An event that marks a pressure at one point in time.
    /// </summary>
    public class PressurePointEvent : DeviceEvent
    {
        public PressurePointEvent()
        {
            EventType = DeviceEventCategory.PressurePointEvent;
        }
    }
}
