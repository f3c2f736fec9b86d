using System;
using System.Collections;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD
{
    /// <summary>
    /// The sessions of a PTD, enumerated in ascending start time.
    /// </summary>
    public class TherapySessions : IEnumerable<TherapySession>
    {
        #region Private Fields

        private readonly List<TherapySession> sessions = new List<TherapySession>();

        #endregion

        #region Public Properties

        public int Count
        {
            get { return sessions.Count; }
        }

        /// <summary>
        /// The earliest session start.
        /// </summary>
        public DateTime StartDate
        {
            get { return sessions.Count > 0 ? sessions[0].SessionStartTime : DateTime.MinValue; }
        }

        /// <summary>
        /// The latest session end.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                DateTime end = DateTime.MinValue;
                foreach (TherapySession session in sessions)
                {
                    if (session.SessionStartTime + session.Duration > end)
                    {
                        end = session.SessionStartTime + session.Duration;
                    }
                }

                return end;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a session in start time order, after any session with the same start.
        /// </summary>
        public void Add(TherapySession session)
        {
            int index = sessions.FindIndex(s => s.SessionStartTime > session.SessionStartTime);
            sessions.Insert(index < 0 ? sessions.Count : index, session);
        }

        public IEnumerator<TherapySession> GetEnumerator()
        {
            return sessions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
