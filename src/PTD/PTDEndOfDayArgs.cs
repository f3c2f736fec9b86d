/*
 * Carries end-of-day event data: a Day, which stays DateTime.MinValue until it is set, and a list
 * of session and duration pairs. The list has no setter, so callers fill it through the getter.
 */
using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    internal class PTDEndOfDayArgs : EventArgs
    {
        private DateTime day = DateTime.MinValue;

        public DateTime Day
        {
            get { return day; }
            set { day = value; }
        }
        private List<TherapySessionAndDurationPair> sessionDurationPairs = new List<TherapySessionAndDurationPair>();
        public List<TherapySessionAndDurationPair> SessionsWithDayInclusiveDurations
        {
            get { return sessionDurationPairs; }
        }
    }
}
