/*
 * Marks newly summarized therapy days as suspect when their sessions overlap sessions already
 * stored for the same day, while letting exact repeats and one-hour clock shifts through. Process
 * asks the summarizer cache for stored days whose keys match the incoming days, then sets Suspect
 * on each matching new day from how its intersecting sessions compare with the stored ones.
 * DetermineDuplicateType walks both start-ordered session lists together. It uses
 * AreSessionsExactDuplicate and AreSessionsDSTDuplicate to step past matched pairs and
 * DoSessionsIntersect to detect overlap. The transport type given at construction decides which
 * direction of hour shift AreSessionsDSTDuplicate accepts.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

using Encore.Logger;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
  class DayDuplicateProcessor
  {
    private const float valueNegativeOne = -1.0f;
    private const float valueZero = 0.0f;
    /// <summary>
    /// Source of the stored days that Process compares against the incoming days.
    /// </summary>
    private PTDSummarizerCache _pstdState;
    /// <summary>
    /// Read only by AreSessionsDSTDuplicate, where it picks which one-hour duration shift counts as
    /// a match.
    /// </summary>
    private TransportTypes _transportType;

    internal DayDuplicateProcessor(PTDSummarizerCache pstdState, TransportTypes transportType)
    {
      this._pstdState = pstdState;
      this._transportType = transportType;
    }

    /// <summary>
    /// Any exception turns the result into Failure; otherwise the result is No_Duplicates_Found.
    /// The comparison outcome is reported only through each new day's Suspect flag. That flag is
    /// set true or false for every day with a stored counterpart, and days without one keep their
    /// flag as it was.
    /// </summary>
    internal PTDSummarizationDuplicateStatus Process(PatientSummarizedTherapyData pstd)
    {
      PTDSummarizationDuplicateStatus status = PTDSummarizationDuplicateStatus.No_Duplicates_Found;

      try
      {
        IList<SummarizedDay> storedDays = this._pstdState.GetDayStorageDuplicateCandidates(pstd.SummarizedDays.Keys);
        DuplicateType duplicateType = DuplicateType.No_Duplicates;

        foreach (SummarizedDay storedSummarizedDay in storedDays)
        {
          // The candidates were requested with the incoming keys, so each stored day is looked up
          // here by its own key in the incoming set.
          SummarizedDay newSummarizedDay = pstd.SummarizedDays[storedSummarizedDay.Day];
          SortedList<DateTime, DaySessionInfo> storedDayIS = storedSummarizedDay.IntersectingSessions;
          SortedList<DateTime, DaySessionInfo> newDayIS = newSummarizedDay.IntersectingSessions;
          // If either side has no intersecting sessions nothing can overlap, so these branches
          // never produce Duplicates_Suspect.
          if (storedDayIS.Count == 0 && newDayIS.Count == 0)
          {
            duplicateType = DuplicateType.No_Intersecting_Sessions;
          }
          else if (storedDayIS.Count == 0 || newDayIS.Count == 0)
          {
            duplicateType = DuplicateType.Has_NonIntersecting_Sessions;
          }
          else
          {
            duplicateType = this.DetermineDuplicateType(storedDayIS, newDayIS);
          }

          newSummarizedDay.Suspect = duplicateType == DuplicateType.Duplicates_Suspect;
        }
      }
      catch (Exception)
      {
        status = PTDSummarizationDuplicateStatus.Failure;
      }

      return status;
    }

    /// <summary>
    /// Merge-style walk over both lists in start order, returning Duplicates_Suspect at the first
    /// overlapping pair that is not a recognised duplicate. Example: stored session at 01:00
    /// lasting 2h and new session at 02:00 lasting 1h are not duplicates, and 02:00 falls inside
    /// 01:00–03:00, so the day is suspect.
    /// </summary>
    private DuplicateType DetermineDuplicateType(SortedList<DateTime, DaySessionInfo> storedDayIS, SortedList<DateTime, DaySessionInfo> newDayIS)
    {
      DuplicateType duplicateType = DuplicateType.No_Duplicates;
      bool finished = false;
      int storedCount = storedDayIS.Values.Count;
      int newCount = newDayIS.Values.Count;
      int storedSessionIndex = 0;
      int newSessionIndex = 0;

      while (false == finished)
      {
        // Reached only while new sessions remain. The last stored session is tested against the
        // next unvisited new session, and the walk ends at the first one that does not overlap.
        if (storedSessionIndex >= storedCount)
        {
          // This occurs when we've previously done all of the comparisons on
          // stored day data.  Compare the last of the stored sessions.
          //
          DaySessionInfo storedSession = storedDayIS.Values[storedCount - 1];
          DaySessionInfo newSession = newDayIS.Values[newSessionIndex];
          if (DoSessionsIntersect(storedSession, newSession))
          {
            Log.LogWarn(FormatSessionIntersectionWarning(storedSession, newSession), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            duplicateType = DuplicateType.Duplicates_Suspect;
            break;
          }
          else
          {
            finished = true;
          }
        }
        else if (newSessionIndex >= newCount)
        {
          // This occurs when we've previously done all of the comparisons on new day data.
          // Compare the last of the new sessions
          //
          DaySessionInfo storedSession = storedDayIS.Values[storedSessionIndex];
          DaySessionInfo newSession = newDayIS.Values[newCount - 1];
          if (DoSessionsIntersect(storedSession, newSession))
          {
            Log.LogWarn(FormatSessionIntersectionWarning(storedSession, newSession), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            duplicateType = DuplicateType.Duplicates_Suspect;
            break;
          }
          else
          {
            finished = true;
          }
        }
        else
        {
          // Perform some other comparison (stored -> new) until one or the other array
          // is fully traversed.
          //
          DaySessionInfo storedSession = storedDayIS.Values[storedSessionIndex];
          DaySessionInfo newSession = newDayIS.Values[newSessionIndex];

          // A matched pair is the same recording rather than an overlap, so both cursors move past
          // it.
          if (AreSessionsExactDuplicate(storedSession, newSession))
          {
            storedSessionIndex++;
            newSessionIndex++;
          }
          else if (((storedSession.SessionInfo.Transport == TransportTypes.Direct)
                    || (newSession.SessionInfo.Transport == TransportTypes.Direct))
                   && AreSessionsDSTDuplicate(storedSession, newSession))
          {
            storedSessionIndex++;
            newSessionIndex++;
          }
          else if (DoSessionsIntersect(storedSession, newSession))
          {
            Log.LogWarn(FormatSessionIntersectionWarning(storedSession, newSession), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            duplicateType = DuplicateType.Duplicates_Suspect;
            break;
          }
          else if (storedSession.DayRelativeStartTime < newSession.DayRelativeStartTime)
          {
            // The currently stored session starts first so test the one after it
            // against the new data.
            //
            storedSessionIndex++;
          }
          else
          {
            // The new sessions starts first, so test the stored data against the next
            // session for this new day.
            //
            newSessionIndex++;
          }
        }

        // Both lists were used up on the same step, which happens after matched pairs advance both
        // cursors together.
        if (storedSessionIndex == storedCount && newSessionIndex == newCount)
        {
          finished = true;
        }
      }

      return duplicateType;
    }

    private static string FormatSessionIntersectionWarning(DaySessionInfo left, DaySessionInfo right)
    {
      StringBuilder sb = new StringBuilder("DayDuplicateProcessor - Suspect data, Sessions Intersect.   ");
      sb.AppendFormat("Left session StartTime: {0}, Duration: {1}, Serial Number: {2}, Model Number: {3}   ",
        left.SessionInfo.StartTime,
        left.SessionInfo.Duration,
        left.SessionInfo.DeviceSerialNumber,
        left.SessionInfo.DeviceModelNumber);
      sb.AppendFormat("Right session StartTime: {0}, Duration: {1}, Serial Number: {2}, Model Number: {3}   ",
        right.SessionInfo.StartTime,
        right.SessionInfo.Duration,
        right.SessionInfo.DeviceSerialNumber,
        right.SessionInfo.DeviceModelNumber);
      return sb.ToString();
    }

    /// <summary>
    /// Intervals are half-open, so a session ending exactly when the other starts does not
    /// intersect. Example: stored 01:00–03:00 and new 03:00–04:00 give false. Equal start times
    /// always count, even with zero durations.
    /// </summary>
    private static bool DoSessionsIntersect(DaySessionInfo storedDay, DaySessionInfo newDay)
    {
      DateTime storedSessionStartTime = storedDay.DayRelativeStartTime;
      DateTime storedSessionStopTime = storedDay.DayRelativeStartTime + storedDay.SessionInfo.Duration;
      DateTime newSessionStartTime = newDay.DayRelativeStartTime;
      DateTime newSessionStopTime = newDay.DayRelativeStartTime + newDay.SessionInfo.Duration;

      if ((storedSessionStartTime == newSessionStartTime)
        || ((storedSessionStartTime < newSessionStartTime) && (newSessionStartTime < storedSessionStopTime))
        || ((newSessionStartTime < storedSessionStartTime) && (storedSessionStartTime < newSessionStopTime)))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Compares the absolute StartTime rather than the day-relative one, allows up to one minute of
    /// difference in duration, and requires the same device serial, therapy mode and session ID.
    /// </summary>
    private static bool AreSessionsExactDuplicate(DaySessionInfo fromStoredDay, DaySessionInfo fromNewDay)
    {
      if ((fromStoredDay.SessionInfo.StartTime == fromNewDay.SessionInfo.StartTime)
        && (AreTimesApproximatelyEqual(fromStoredDay.SessionInfo.Duration, fromNewDay.SessionInfo.Duration))
        && (fromStoredDay.SessionInfo.DeviceSerialNumber == fromNewDay.SessionInfo.DeviceSerialNumber)
        && (fromStoredDay.SessionInfo.TherapyMode == fromNewDay.SessionInfo.TherapyMode)
        && (fromStoredDay.SessionInfo.SessionID == fromNewDay.SessionInfo.SessionID))
      {
        return true;
      }

      return false;
    }

    private bool AreSessionsDSTDuplicate(DaySessionInfo fromStoredDay, DaySessionInfo fromNewDay)
    {
      TransportTypes transport = fromStoredDay.SessionInfo.Transport;
      bool startTimeShiftEqual = false;
      bool durationShiftPositive = false;
      bool durationShiftNegative = false;

      // Tries start offsets of -1, 0 and +1 hours, matching when the start lines up and the
      // duration is within a minute. The zero offset accepts equal starts without checking device
      // or session identity.
      for (int i = (int)(valueNegativeOne); (valueNegativeOne <= i && i <= 1); i++)
      {
        TimeSpan timeShift = TimeSpan.FromHours(i);
        startTimeShiftEqual = (fromStoredDay.SessionInfo.StartTime + timeShift == fromNewDay.SessionInfo.StartTime)
            && (AreTimesApproximatelyEqual(fromStoredDay.SessionInfo.Duration, fromNewDay.SessionInfo.Duration));

        if (startTimeShiftEqual)
        {
          return true;
        }
      }

      TimeSpan durationShift = TimeSpan.FromHours(1);
      // Here a matching end time with a start one hour apart counts as a duplicate. Example:
      // stored 22:00 for 8h and new 23:00 for 7h give stored start equal to new start minus 1h and
      // 8h ≈ 7h + 1h, so both end at 06:00 and this returns true.
      if (this._transportType == TransportTypes.Direct)
			{
				// Most likely scenario for times to be off is 1 hour.

				durationShiftPositive = (fromStoredDay.SessionInfo.StartTime == fromNewDay.SessionInfo.StartTime)
				&& (AreTimesApproximatelyEqual(fromStoredDay.SessionInfo.Duration, fromNewDay.SessionInfo.Duration - durationShift));

        durationShiftNegative = (fromStoredDay.SessionInfo.StartTime == fromNewDay.SessionInfo.StartTime - durationShift && AreTimesApproximatelyEqual(fromStoredDay.SessionInfo.Duration, (fromNewDay.SessionInfo.Duration + durationShift)));
			}
			else if (transport == TransportTypes.Direct)
			{
				// Reached when the processor is not Direct but the stored session is: the same
				// test with the shift applied the other way round.
				durationShiftPositive = (fromStoredDay.SessionInfo.StartTime == fromNewDay.SessionInfo.StartTime)
				&& (AreTimesApproximatelyEqual(fromStoredDay.SessionInfo.Duration, (fromNewDay.SessionInfo.Duration + durationShift)));

				durationShiftNegative = (fromStoredDay.SessionInfo.StartTime == (fromNewDay.SessionInfo.StartTime + durationShift) && AreTimesApproximatelyEqual(fromStoredDay.SessionInfo.Duration, (fromNewDay.SessionInfo.Duration - durationShift)));
			}

			if (durationShiftPositive || durationShiftNegative)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Inclusive one-minute tolerance in either direction: 60:00 against 61:00 is equal, against
    /// 61:01 it is not.
    /// </summary>
    private static bool AreTimesApproximatelyEqual(TimeSpan time1, TimeSpan time2)
    {
      TimeSpan granularity = TimeSpan.FromMinutes(1);
      bool timesEqual = ((time1 + granularity >= time2)
                        && (time1 - granularity <= time2));

      return timesEqual;
    }
  }
}
