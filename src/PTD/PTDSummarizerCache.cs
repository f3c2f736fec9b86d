/*
 * Collects PSTD objects, some passed in as existing and some newly built, and merges the new ones
 * into a single FinalPSTD whose sessions are keyed by start time and whose days are keyed by date.
 * Each PSTD first goes through ProcessSuspects, which spreads a suspect flag to it, to cached
 * PSTDs that share a day with it, and to their matching entries in FinalPSTD. It is then stored in
 * _pstds and, unless marked existing, merged by MergePSTDIntoFinal, sessions first and days after.
 * A session merge fills gaps in the stored session from the new one. A day merge builds a fresh
 * SummarizedDay by feeding the intersecting sessions through the day calculators and copying their
 * results into statistics and settings. When either side of a session or day merge is suspect, the
 * merge only sets the flag on the stored side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// This class is the cache for the PTDSummerize. It caches multiple PSTD objects before attempting to merge and
    /// duplicate PTD data which cannot be measured via session or subsession detail.
    /// </summary>
    internal class PTDSummarizerCache
    {
        /// <summary>
        /// This list is used to store all of the PSTDData objects added to the cache, which are searched for duplicates
        /// when merging new data into the final PSTD using either Duplicate detection or Session detection.
        /// </summary>
        private List<PSTDWrapper> _pstds;

        /// <summary>
        /// This struct is a wrapper for the PSTD object added into the cache. The wrapper contains whether it is a Existing PSTD meaning one pulled from DD.xml
        /// to be used in the merge or a newly generated PSTD from a PTD.
        /// </summary>
        private struct PSTDWrapper
        {
            public PatientSummarizedTherapyData PSTD { get; set; }
            /// <summary>
            /// True for a PSTD passed in as existing: it is kept only as a source of duplicate
            /// candidates and is not merged into FinalPSTD when added. The single-day
            /// GetDayStorageDuplicateCandidates returns days only from entries where this is true.
            /// </summary>
            public bool ExistingPSTD { get; set; }
        }

        /// <summary>
        /// This property is returned back to SummerizeTherapyData at the very end of the logic collecting and caching up
        /// all the PSTD objects.
        /// </summary>
        public PatientSummarizedTherapyData FinalPSTD { get; private set; }

        /// <summary>
        /// PTDSummarizerCache constructer
        /// </summary>
        internal PTDSummarizerCache()
        {
            // _pstds starts empty, so the first PSTD added skips the cross-PSTD suspect spreading
            // in ProcessSuspects.
            _pstds = new List<PSTDWrapper>();
            // FinalPSTD starts empty; MergePSTDIntoFinal fills it and ProcessSuspects may flag
            // entries already in it.
            FinalPSTD = new PatientSummarizedTherapyData();
        }

        /// <summary>
        /// Adds one PSTD to the cache. With existingPSTD true it is only kept as merge material for
        /// later additions; with false it is also merged into FinalPSTD at once. Every PSTD is
        /// compared against those added before it, so call order shapes the result: an existing
        /// PSTD added after a new one cannot feed that new one's day merges.
        /// </summary>
        internal void AddPatientSummarizedTherapyData(PatientSummarizedTherapyData newPSTD, bool existingPSTD)
        {
            // A null PSTD throws ArgumentNullException before anything in the cache changes.
            if (newPSTD == null)
                throw new ArgumentNullException("newPSTD", "When adding a new PSTD to the object, it cannot be null.");

            // Suspect spreading runs before the PSTD is stored, so the search over _pstds inside
            // ProcessSuspects only sees PSTDs added earlier, and FinalPSTD entries are flagged
            // before any of the new data is merged in.
            ProcessSuspects(newPSTD);
            // Stored before merging, so the session duplicate search in MergePSTDIntoFinal also
            // scans this PSTD; for each new session that search finds the session itself, which
            // then takes the merge branch against itself.
            _pstds.Add(new PSTDWrapper{PSTD = newPSTD, ExistingPSTD = existingPSTD});
            // Existing PSTDs are only stored; they reach FinalPSTD indirectly, when a later new
            // PSTD finds their days or sessions as duplicate candidates.
            if (existingPSTD == false)
            { 
                MergePSTDIntoFinal(newPSTD);
            }
        }

        /// <summary>
        /// Returns, for each given date, the SummarizedDay of every cached PSTD whose summary range
        /// covers the date and which has an entry for it. Unlike the private single-day overload it
        /// does not filter on ExistingPSTD, so new and existing PSTDs both contribute. A date
        /// covered by three PSTDs yields three days, and a date repeated in the input is reported
        /// again, so the result can hold the same day more than once.
        /// </summary>
        internal IList<SummarizedDay> GetDayStorageDuplicateCandidates(IEnumerable<DateTime> possibleDuplicateDays)
        {
            // A null sequence throws; an empty sequence returns an empty list.
            if (possibleDuplicateDays == null)
                throw new ArgumentNullException("possibleDuplicateDays", "When calling GetDayStorageDuplicateCandidates, the possibleDuplicateDays list cannot be null.");

            IList<SummarizedDay> foundDays = new List<SummarizedDay>();
            SummarizedDay day;

            // Outer loop over dates and inner loop over cached PSTDs, so results are grouped by
            // date in input order and, within one date, follow the order in which PSTDs were
            // added.
            foreach (DateTime possibleDuplicateDay in possibleDuplicateDays)
            {
                foreach (PSTDWrapper pstdWrapper in _pstds)
                {
                    // The range test on SummaryStartDay and SummaryEndDay comes before the lookup,
                    // so through short-circuit evaluation a date outside a PSTD's summary range is
                    // not looked up in it, even if the key exists.
                    if (pstdWrapper.PSTD.SummaryStartDay <= possibleDuplicateDay &&
                        pstdWrapper.PSTD.SummaryEndDay >= possibleDuplicateDay &&
                        pstdWrapper.PSTD.SummarizedDays.TryGetValue(possibleDuplicateDay, out day))
                    {
                        foundDays.Add(day);
                    }
                }
            }

            return foundDays;
        }

        /// <summary>
        /// Builds a SuspectTherapyData from every cached PSTD: the InteractionID of each PSTD with
        /// at least one suspect day or session, the date of every suspect day, and the information
        /// of every suspect session. Each of the three collections is kept free of repeats by
        /// checking before adding. A PSTD with a null or non-positive InteractionID adds no
        /// download entry but still contributes its suspect days and sessions.
        /// </summary>
        internal SuspectTherapyData GetSuspects()
        {
            SuspectTherapyData suspectTherapyData = new SuspectTherapyData();

            foreach (PSTDWrapper pstdWrapper in _pstds)
            {
                // The null check comes first so that .Value is only read when InteractionID has a
                // value; the Contains test keeps one entry per ID.
                if (pstdWrapper.PSTD.InteractionID != null &&
                    pstdWrapper.PSTD.InteractionID > 0 &&
                    suspectTherapyData.SuspectDownloads.Contains(pstdWrapper.PSTD.InteractionID.Value) == false)
                {
                    // FirstOrDefault with the Suspect predicate serves as an any-suspect test; the
                    // session search only runs when no day is suspect.
                    if (pstdWrapper.PSTD.SummarizedDays.Values.FirstOrDefault(T => T.Suspect) != null ||
                        pstdWrapper.PSTD.SummarizedSessions.Values.FirstOrDefault(T => T.Suspect) != null)
                    {
                        suspectTherapyData.SuspectDownloads.Add(pstdWrapper.PSTD.InteractionID.Value);
                    }
                }

                foreach (SummarizedDay day in pstdWrapper.PSTD.SummarizedDays.Values)
                {
                    if (day.Suspect)
                    {
                        // Suspect days from different PSTDs that share a date are reported once.
                        if (suspectTherapyData.SuspectDays.Contains(day.Day) == false)
                        {
                            suspectTherapyData.SuspectDays.Add(day.Day);
                        }
                    }
                }
                
                foreach (SummarizedSession session in pstdWrapper.PSTD.SummarizedSessions.Values)
                {
                    if (session.Suspect)
                    {
                        // Two sessions count as the same when both StartTime and SessionID match.
                        // The cast requires SuspectSessions to be a List<SessionInfo> at run time;
                        // any other IList implementation throws InvalidCastException here.
                        if (((List<SessionInfo>)suspectTherapyData.SuspectSessions).Exists(t => t.StartTime == session.Information.StartTime 
                            && t.SessionID == session.Information.SessionID) == false)
                        {
                            suspectTherapyData.SuspectSessions.Add(session.Information);
                        }
                    }
                }
            }

            return suspectTherapyData;
        }

        /// <summary>
        /// This method will search the cache for any stored SummarizedSession whose session ID and start time match
        /// one of the given SessionInfos.
        /// </summary>
        private IList<SummarizedSession> GetDuplicateCandidateSessions(IEnumerable<SessionInfo> sessionsInfos)
        {
            // A null sequence throws; an empty one yields an empty list.
            if (sessionsInfos == null)
                throw new ArgumentNullException("sessionsInfos", "When calling GetDuplicateCandidateSessions, the sessionsInfos list cannot be null.");

            IList<SummarizedSession> returnList = new List<SummarizedSession>();
            SummarizedSession foundSession;
            // For each SessionInfo every cached PSTD is searched and at most one match per PSTD is
            // taken, so two inputs against three matching PSTDs can give up to six results, and
            // repeated inputs return the same session again.
            foreach (SessionInfo sessionInfo in sessionsInfos)
            {
                foreach (PSTDWrapper pstdWrapper in _pstds)
                {
                    // The match needs both an equal SessionID and an equal StartTime, so a session
                    // with the same ID but a shifted start is not a candidate.
                    IList<SummarizedSession> storedSummarizedSessions = pstdWrapper.PSTD.SummarizedSessions.Values;
                    foundSession = storedSummarizedSessions.FirstOrDefault(summerizedSession => summerizedSession.Information.SessionID == sessionInfo.SessionID
                        && summerizedSession.Information.StartTime == sessionInfo.StartTime);

                    if (foundSession != null)
                    {
                        returnList.Add(foundSession);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// This method will compare the two summarized sessions passed into it.  If either session is suspect, the existing session
        /// is marked as suspect.  Otherwise any settings, events, statistics, histograms, periodic data and channel types missing
        /// from the existing session are added from the new session.
        /// </summary>
        /// <param name="newSession"> The session which will be merged into the existing session.  If there is a conflict, the session with suspect being true will win. </param>
        /// <param name="existingSession"> The session which information will be merged with the newSession object.  If there is a conflict, the session with suspect being true will win. </param>
        private static void MergeSessions(SummarizedSession newSession, SummarizedSession existingSession)
        {
            // Suspect wins over merging: nothing from newSession is copied, the existing session
            // is only flagged, and nothing here ever clears the flag.
            if (newSession.Suspect || existingSession.Suspect)
            {
                existingSession.Suspect = true;
                return;
            }
            
            // Settings and statistics already in the existing session are kept; newSession only
            // fills keys that are missing, so for a setting present in both, the existing value
            // stays.
            foreach (var newSetting in newSession.SessionSettings)
            {
                if (existingSession.SessionSettings.ContainsKey(newSetting.Key) == false)
                {
                    existingSession.SessionSettings.Add(newSetting.Key, newSetting.Value);
                }
            }

            foreach(var relativeTimeData in newSession.SessionEvents)
            {
                // For an event type present in both sessions, events are matched by RelativeTime
                // alone; a new event at a time the existing list already holds is dropped even if
                // its other data differ.
                if (existingSession.SessionEvents.ContainsKey(relativeTimeData.Key))
                {
                    foreach (var relativeTimeEvent in relativeTimeData.Value)
                    {
                        if (existingSession.SessionEvents[relativeTimeData.Key].Exists(r => r.RelativeTime == relativeTimeEvent.RelativeTime) == false)
                        {
                            existingSession.SessionEvents[relativeTimeData.Key].Add(relativeTimeEvent);
                        }
                    }
                }
                else
                {
                    existingSession.SessionEvents.Add(relativeTimeData.Key, relativeTimeData.Value);
                }
            }

            foreach (var sessionStat in newSession.SessionStatistics)
            {
                if (existingSession.SessionStatistics.ContainsKey(sessionStat.Key) == false)
                {
                    existingSession.SessionStatistics.Add(sessionStat.Key, sessionStat.Value);
                }
            }

            foreach (var histEvent in newSession.EventsAtPressureHistogram)
            {
                // Histograms merge one level deeper: for a key both sessions hold, only inner bins
                // missing from the existing histogram are added, and bins present in both keep the
                // existing counts rather than being summed.
                if (existingSession.EventsAtPressureHistogram.ContainsKey(histEvent.Key))
                {
                    foreach (var histData in histEvent.Value)
                    {
                        if (existingSession.EventsAtPressureHistogram[histEvent.Key].ContainsKey(histData.Key) == false)
                        {
                            existingSession.EventsAtPressureHistogram[histEvent.Key].Add(histData.Key, histData.Value);
                        }
                    }
                }
                else
                {
                    existingSession.EventsAtPressureHistogram.Add(histEvent.Key, histEvent.Value);
                }
            }

            foreach (var histOxymetryEvent in newSession.EventsAtOximetryLevelHistogram)
            {
                // Same rule as the pressure histogram, applied to the oximetry-level histogram.
                if (existingSession.EventsAtOximetryLevelHistogram.ContainsKey(histOxymetryEvent.Key))
                {
                    foreach (var oxiMetryData in histOxymetryEvent.Value)
                    {
                        if (existingSession.EventsAtOximetryLevelHistogram[histOxymetryEvent.Key].ContainsKey(oxiMetryData.Key) == false)
                        {
                            existingSession.EventsAtOximetryLevelHistogram[histOxymetryEvent.Key].Add(oxiMetryData.Key, oxiMetryData.Value);
                        }
                    }
                }
                else
                {
                    existingSession.EventsAtOximetryLevelHistogram.Add(histOxymetryEvent.Key, histOxymetryEvent.Value);
                }
            }

            // Periodic max and min IPAP samples are matched by RelativeTime; a sample at a time
            // already present is not added again.
            foreach (var maxTiData in newSession.MaxIpapPressurePeriodic)
            {
                if (existingSession.MaxIpapPressurePeriodic.Exists(m => m.RelativeTime == maxTiData.RelativeTime) == false)
                {
                    existingSession.MaxIpapPressurePeriodic.Add(maxTiData);
                }
            }

            foreach (var minTiData in newSession.MinIpapPressurePeriodic)
            {
                if (existingSession.MinIpapPressurePeriodic.Exists(m => m.RelativeTime == minTiData.RelativeTime) == false)
                {
                    existingSession.MinIpapPressurePeriodic.Add(minTiData);
                }
            }

            // Channel types are unioned without repeats.
            foreach (var channelType in newSession.Information.ChannelTypes)
            {
                if (existingSession.Information.ChannelTypes.Contains(channelType) == false)
                {
                    existingSession.Information.ChannelTypes.Add(channelType);
                }
            }

            // The prescription is taken from newSession only when the existing one is empty; a
            // non-empty existing prescription is never replaced.
            if (existingSession.Information.Prescription.Count == 0 &&
                newSession.Information.Prescription.Count > 0)
            {
                existingSession.Information.Prescription = newSession.Information.Prescription;
            }

            // Detail and waveform flags are ORed, so once either session has them the existing
            // session keeps them.
            existingSession.Information.HasDetailData |= newSession.Information.HasDetailData;
            existingSession.Information.HasWaveForm |= newSession.Information.HasWaveForm;

            // A merge of one PAPII session and one ModeA session, in either order, sets the
            // transport to Banjo; any other pair leaves the existing transport unchanged.
            if (existingSession.Information.Transport == TransportTypes.PAPII && newSession.Information.Transport == TransportTypes.ModeA ||
                existingSession.Information.Transport == TransportTypes.ModeA && newSession.Information.Transport == TransportTypes.PAPII)
            {
                existingSession.Information.Transport = TransportTypes.Banjo;
            }
        }

        /// <summary>
        /// Spreads the suspect flag. A PSTD counts as suspect when any of its days is suspect;
        /// suspect sessions alone do not trigger this. Every day and session of the new PSTD is
        /// then flagged, every cached PSTD that shares at least one day key with it is flagged
        /// whole, and so are the matching day and session entries in FinalPSTD. Flags are only set
        /// here, never cleared.
        /// </summary>
        private void ProcessSuspects(PatientSummarizedTherapyData newPSTD)
        {
            bool isSuspect = false;
            
            // The scan stops at the first suspect day; a PSTD with no days is never treated as
            // suspect.
            foreach (SummarizedDay day in newPSTD.SummarizedDays.Values)
            {
                if (day.Suspect)
                {
                    isSuspect = true;
                    break;
                }
            }

            if (isSuspect)
            {
                // One suspect day taints the whole PSTD: every day and every session in it is
                // flagged, not just those near the suspect day.
                foreach (SummarizedDay newDay in newPSTD.SummarizedDays.Values)
                {
                    newDay.Suspect = true;
                }

                foreach (SummarizedSession session in newPSTD.SummarizedSessions.Values)
                {
                    session.Suspect = true;
                }
            }
          
            // With an empty cache there is nothing else to flag, so only the new PSTD itself
            // changes.
            if (isSuspect && _pstds.Count > 0)
            {
                IList<PatientSummarizedTherapyData> suspectedDays = new List<PatientSummarizedTherapyData>();

                // A cached PSTD that shares two days with the new one is added to the list twice;
                // flagging it again has no further effect. Matching is by exact day key, so a PSTD
                // whose summary range covers the date but has no entry for it is left alone.
                foreach(DateTime day in newPSTD.SummarizedDays.Keys)
                {
                    foreach (PSTDWrapper pstdWrapper in _pstds)
                    {
                        if (pstdWrapper.PSTD.SummarizedDays.ContainsKey(day))
                        {
                            suspectedDays.Add(pstdWrapper.PSTD);
                        }
                    }
                }
                // Each listed PSTD is flagged whole, including days it does not share with the new
                // PSTD.
                foreach(PatientSummarizedTherapyData pstdData in suspectedDays)
                {
                    foreach (SummarizedDay pstdSummDay in pstdData.SummarizedDays.Values)
                    {
                        pstdSummDay.Suspect = true;
                        SummarizedDay fPSTDDAY;
                        // Any FinalPSTD day with the same date is flagged, whichever PSTD it came
                        // from, so a later merge against it takes the suspect path in
                        // ProcessDayMerging.
                        if (FinalPSTD.SummarizedDays.TryGetValue(pstdSummDay.Day, out fPSTDDAY))
                        {
                            fPSTDDAY.Suspect = true;
                        }
                    }

                    foreach (SummarizedSession pstdSummSess in pstdData.SummarizedSessions.Values)
                    {
                        pstdSummSess.Suspect = true;
                        SummarizedSession fPSTDSess;
                        // FinalPSTD sessions are keyed by Information.StartTime, so the lookup
                        // uses the same key; a stored session under any other start time is not
                        // reached.
                        if (FinalPSTD.SummarizedSessions.TryGetValue(pstdSummSess.Information.StartTime, out fPSTDSess))
                        {
                            fPSTDSess.Suspect = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will take a PSTD created in the ProcessFileList from a directory of Day Files, DD XML, or a combination of the two. The method
        /// will merge or update the FinalPSTD object in the cache by a Session or Day detail method.  Merging the data is where the calculation of
        /// statistics will occur since now we have the maximum days and sessions for therapy data.
        /// </summary>
        /// <param name="newPSTD"> The PSTD to be merged into the final PSTD object. </param>
        private void MergePSTDIntoFinal(PatientSummarizedTherapyData newPSTD)
        {
            SummarizedSession storedSession;

            // Sessions are merged before days, because the day merges below look sessions up by
            // start time in newPSTD and FinalPSTD and need them in place.
            foreach (SummarizedSession newSession in newPSTD.SummarizedSessions.Values)
            {
                // A session whose start time is already in FinalPSTD is absorbed through
                // MergeSessions; the stored object stays in FinalPSTD and newSession is not
                // stored.
                if (FinalPSTD.SummarizedSessions.TryGetValue(newSession.Information.StartTime, out storedSession))
                {
                    MergeSessions(newSession, storedSession);
                }
                else
                {
                    // A start time not yet in FinalPSTD gets newSession itself, then cached
                    // sessions with the same SessionID and StartTime are looked up. Each such
                    // candidate shares that start time, so it finds the entry just added and is
                    // merged into newSession; this includes newSession itself, since newPSTD is
                    // already in _pstds.
                    FinalPSTD.SummarizedSessions.Add(newSession.Information.StartTime, newSession);

                    IList<SummarizedSession> duplicateCandidates = GetDuplicateCandidateSessions(
                        new List<SessionInfo> { newSession.Information });

                    foreach (SummarizedSession candidate in duplicateCandidates)
                    {
                        if (FinalPSTD.SummarizedSessions.ContainsKey(candidate.Information.StartTime))
                        {
                            MergeSessions(candidate, newSession);
                        }
                        else
                        {
                            FinalPSTD.SummarizedSessions.Add(candidate.Information.StartTime, candidate);
                        }
                    }
                }
            }

            // Each new day either merges with the FinalPSTD day of the same date, or, when
            // FinalPSTD has none, with matching days from existing PSTDs, or is stored as it is
            // when neither exists.
            foreach (SummarizedDay newDay in newPSTD.SummarizedDays.Values)
            {
                if (FinalPSTD.SummarizedDays.ContainsKey(newDay.Day))
                {
                    // ProcessDayMerging returns a new SummarizedDay, or the flagged stored day
                    // when either side is suspect, and that result replaces the entry. The new
                    // day's sessions are resolved in newPSTD.SummarizedSessions, so each must
                    // exist there or the indexer throws KeyNotFoundException.
                    FinalPSTD.SummarizedDays[newDay.Day] = ProcessDayMerging(
                        FinalPSTD.SummarizedDays[newDay.Day], newDay, newPSTD.SummarizedSessions);
                }
                else
                {
                    // Only days from PSTDs added as existing are candidates here, because the
                    // single-day overload filters on ExistingPSTD.
                    IList<SummarizedDay> duplicateCandidates = GetDayStorageDuplicateCandidates(newDay.Day);
                    if (duplicateCandidates.Count > 0)
                    {
                        // mergedDay starts as the new day and is folded with each candidate in
                        // turn; with two candidates the result is merge(merge(newDay, c1), c2).
                        SummarizedDay mergedDay = newDay;

                        foreach (SummarizedDay candidateDay in duplicateCandidates)
                        {
                            // Sessions listed in the candidate day are looked up in the cache and
                            // put into FinalPSTD first, because the ProcessDayMerging call below
                            // resolves the candidate day's sessions by start time in
                            // FinalPSTD.SummarizedSessions and throws KeyNotFoundException for any
                            // that are missing. Distinct drops repeated SessionInfo entries as
                            // judged by that type's equality.
                            IList<SummarizedSession> relatedSessions = GetDuplicateCandidateSessions(candidateDay.IntersectingSessions.Select(t => t.Value.SessionInfo).Distinct());
                            foreach (SummarizedSession relatedSession in relatedSessions)
                            {
                                if (FinalPSTD.SummarizedSessions.ContainsKey(relatedSession.Information.StartTime))
                                {
                                    SummarizedSession storedSess = FinalPSTD.SummarizedSessions[relatedSession.Information.StartTime];
                                    MergeSessions(relatedSession, storedSess);
                                }
                                else
                                {
                                    FinalPSTD.SummarizedSessions.Add(relatedSession.Information.StartTime, relatedSession);
                                }
                            }
                            // Here the accumulated day is passed as storedDay and the candidate as
                            // newDay, so the result takes the candidate's Day, SleepZoneOffset and
                            // TimeZoneOffset.
                            mergedDay = ProcessDayMerging(mergedDay, candidateDay, FinalPSTD.SummarizedSessions);
                        }

                        // Add can rely on the date being absent, since this branch began with
                        // FinalPSTD holding no day for it and the loop above only touched
                        // sessions.
                        FinalPSTD.SummarizedDays.Add(mergedDay.Day, mergedDay);
                    }
                    else
                    {
                        FinalPSTD.SummarizedDays.Add(newDay.Day, newDay);
                    }
                }
            }
        }

        /// <summary>
        /// This method will search for any already stored Day that matches the possibleDuplicateDay.  A matching day would lie in between the start of the 
        /// summary and end of the summary of an existing PSTD and would need to be merged with new day content.
        /// </summary>
        /// <param name="possibleDuplicateDay"> The suspect date which could exist in the cache. </param>
        /// <returns> A list of SummarizedDays which would need to be checked for duplication when processing a new day. </returns>
        private IList<SummarizedDay> GetDayStorageDuplicateCandidates(DateTime possibleDuplicateDay)
        {
            IList<SummarizedDay> foundDays = new List<SummarizedDay>();
            foreach (PSTDWrapper pstdWrapper in _pstds)
            {
                // Same range and key test as the internal overload, plus ExistingPSTD, so days
                // from new PSTDs, which MergePSTDIntoFinal puts into FinalPSTD directly, are not
                // returned.
                if (pstdWrapper.PSTD.SummaryStartDay <= possibleDuplicateDay &&
                    pstdWrapper.PSTD.SummaryEndDay >= possibleDuplicateDay &&
                    pstdWrapper.ExistingPSTD == true &&
                    pstdWrapper.PSTD.SummarizedDays.ContainsKey(possibleDuplicateDay))
                {
                    foundDays.Add(pstdWrapper.PSTD.SummarizedDays[possibleDuplicateDay]);
                }
            }
            return foundDays;
        }

        #region Processing Day Merging Logic

        /// <summary>
        /// Thie method will compare the storedDay and the newDay.  Any differences to correct the two day objects, then that is accomplished in this method.
        /// </summary>
        /// <param name="storedDay"> The stored SummarizedDay in possible need of data from the newDay. </param>
        /// <param name="newDay"> The new SummarizedDay which doesn't exist in the PTDSummarizationCache yet, but needs to be added. </param>
        /// <param name="newSessions"> The new sessions corresponded to the SummarizedDay which is used to process the calculations on the day. </param>
        private SummarizedDay ProcessDayMerging(SummarizedDay storedDay, SummarizedDay newDay, SortedList<DateTime, SummarizedSession> newSessions)
        {
            // A suspect on either side returns the stored day flagged, with nothing taken from the
            // new day; callers store this same object back.
            if (storedDay.Suspect || newDay.Suspect)
            {
                storedDay.Suspect = true;
                return storedDay;
            }

            // Three views of the new day's sessions: by day-relative start time, by session ID
            // joined to device serial number, and as the full SummarizedSession objects taken from
            // newSessions.
            SortedList<DateTime, DaySessionInfo> splitDaysIntersectingSInfos = new SortedList<DateTime, DaySessionInfo>();
            SortedList<string, DaySessionInfo> uniqueDaysIntersectingSInfos = new SortedList<string, DaySessionInfo>();
            IList<SummarizedSession> splitDaysIntersectingSS = new List<SummarizedSession>();
            foreach (DaySessionInfo dSessInfo in newDay.IntersectingSessions.Values)
            {
                // SortedList.Add throws ArgumentException on a repeated key, so the new day must
                // not list two sessions with the same day-relative start or with the same ID and
                // serial pair.
                splitDaysIntersectingSInfos.Add(dSessInfo.DayRelativeStartTime, dSessInfo);

                // The key is SessionID followed by DeviceSerialNumber as text, trimmed at both
                // ends; ID 7 with serial "P1234 " gives "7P1234". The same form is built again in
                // the stored-day loop and in MergeDays, so the three must stay alike or lookups
                // stop matching.
                string sessionID = dSessInfo.SessionInfo.SessionID + dSessInfo.SessionInfo.DeviceSerialNumber;
                sessionID = sessionID.Trim();
                uniqueDaysIntersectingSInfos.Add(sessionID, dSessInfo);
                // Every session the new day lists must be in newSessions under its StartTime, or
                // the indexer throws KeyNotFoundException.
                SummarizedSession actualNewSession = newSessions[dSessInfo.SessionInfo.StartTime];
                splitDaysIntersectingSS.Add(actualNewSession);
            }

            SortedList<DateTime, DaySessionInfo> newIntersectingSessionInfo = new SortedList<DateTime, DaySessionInfo>();
            // Stored-day entries are sorted two ways: those whose day-relative start the new day
            // lacks are collected for the cache lookup below, and all of them join the ID-keyed
            // list, merging with the new day's entry when the same ID and serial exist. The new
            // day's entry is passed first to MergeDaySessionInfo, so its fields win.
            foreach (DaySessionInfo dSessInfo in storedDay.IntersectingSessions.Values)
            {
                if (splitDaysIntersectingSInfos.ContainsKey(dSessInfo.DayRelativeStartTime) == false)
                {
                    newIntersectingSessionInfo.Add(dSessInfo.DayRelativeStartTime, dSessInfo);
                }
                string sessionID = (dSessInfo.SessionInfo.SessionID.ToString() + dSessInfo.SessionInfo.DeviceSerialNumber).Trim();
                if (uniqueDaysIntersectingSInfos.ContainsKey(sessionID) == false)
                {
                    uniqueDaysIntersectingSInfos.Add(sessionID, dSessInfo);
                }
                else
                {
                    uniqueDaysIntersectingSInfos[sessionID] = MergeDaySessionInfo(uniqueDaysIntersectingSInfos[sessionID], dSessInfo); 
                }
            }

            if (newIntersectingSessionInfo != null)
            {
                // Only sessions unique to the stored day are searched for in the cache, so they
                // can be fed to the day calculators alongside the new day's own sessions.
                IList<SummarizedSession> candidateSessions = GetDuplicateCandidateSessions(newIntersectingSessionInfo.Values.Select(session => session.SessionInfo));
                foreach (SummarizedSession matchSess in candidateSessions)
                {
                    DateTime sessionStartTime = matchSess.Information.StartTime;
                    // A cached session is kept only when it starts or ends on the new day's
                    // calendar date; one starting at 23:00 the evening before and ending at 06:00
                    // on that date is kept, while one lying wholly on other dates is skipped.
                    if (sessionStartTime.Date != newDay.Day.Date &&
                        matchSess.Information.EndTime.Date != newDay.Day.Date)
                    {
                        continue;
                    }
                    // A session already in the list with the same SessionID and StartTime is not
                    // added twice.
                    if (splitDaysIntersectingSS.Any(s => s.Information.SessionID == matchSess.Information.SessionID
                        && s.Information.StartTime == sessionStartTime) == false)
                    {
                        splitDaysIntersectingSS.Add(matchSess);
                    }
                }
            }

            // The result is a fresh day carrying the new day's date and offsets; MergeDays
            // rebuilds everything else from both days and the collected sessions.
            SummarizedDay mergedDay = new SummarizedDay(newDay.Day, newDay.SleepZoneOffset, newDay.TimeZoneOffset);

            MergeDays(storedDay, newDay, uniqueDaysIntersectingSInfos, splitDaysIntersectingSS, ref mergedDay);

            return mergedDay;
        }
        
        /// <summary>
        /// This method will update the mergedDay object after being passed in two SummarizedDays that could require merging.
        /// </summary>
        /// <param name="storedDay"> The stored day already existing in the cache. It was from a DD.xml. </param>
        /// <param name="newDay"> The SummarizedDay to be merged with the storedDay as it was newly generated from the PTD Day Files. </param>
        /// <param name="mergedDay"> This output will contain the most reliable and correct data between the storedDay and the newDay. </param>
        private static void MergeDays(SummarizedDay storedDay, SummarizedDay newDay, SortedList<string, DaySessionInfo> splitDaysIntersectingSInfos, IList<SummarizedSession> splitDaysIntersectingSS, ref SummarizedDay mergedDay)
        {
            // Three calculators accumulate over every session fed in below; their totals are
            // turned into day values only after the loop, by the three Integrate methods.
            DaySummaryCalculations daySummaryCalcs = new DaySummaryCalculations();
            DayHistogramCalculations dayHistoCalcs = new DayHistogramCalculations();
            DayOximetryHistogramCalculations dayOxymetryHistCalcs = new DayOximetryHistogramCalculations();
            // A session with no DaySessionInfo under its ID and serial key is skipped and
            // contributes nothing to the day.
            foreach (SummarizedSession session in splitDaysIntersectingSS)
            {
                string sessionID = (session.Information.SessionID.ToString() + session.Information.DeviceSerialNumber).Trim();
                if (splitDaysIntersectingSInfos.ContainsKey(sessionID))
                {
                    DaySessionInfo daySInfo = splitDaysIntersectingSInfos[sessionID];

                    // A fresh SessionInfo is built from the day-level info rather than from the
                    // session's own Information, so the merged day records the day-level view,
                    // including the ORed HasDetailData from MergeDaySessionInfo.
                    SessionInfo sInfo = new SessionInfo(daySInfo.SessionInfo.Transport,
                        daySInfo.SessionInfo.TherapyMode, daySInfo.SessionInfo.DataSource,
                        daySInfo.SessionInfo.DeviceSerialNumber, daySInfo.SessionInfo.StartTime,
                        daySInfo.SessionInfo.Duration, daySInfo.SessionInfo.SessionID, daySInfo.SessionInfo.HasDetailData,
                        daySInfo.SessionInfo.Prescription, daySInfo.SessionInfo.DeviceModelNumber, daySInfo.SessionInfo.ModeVariant);

                    // The constructor call above passes no waveform flag or channel types, so they
                    // are set here after construction.
                    sInfo.HasDetailData = daySInfo.SessionInfo.HasDetailData;
                    sInfo.HasWaveForm = daySInfo.SessionInfo.HasWaveForm;
                    sInfo.ChannelTypes = daySInfo.SessionInfo.ChannelTypes;

                    DaySessionInfo daySessionInfo = new DaySessionInfo(daySInfo.SessionConnectDurationInDay,
                        daySInfo.SessionDurationInDay, sInfo, daySInfo.DayRelativeStartTime, daySInfo.TotalConnect);

                    // Entries are keyed by day-relative start time; a second session at the same
                    // relative start is folded in by MergeDaySessionInfo, which throws if its ID
                    // or serial differs.
                    if (mergedDay.IntersectingSessions.Keys.Contains(daySessionInfo.DayRelativeStartTime) == false)
                    {
                        mergedDay.IntersectingSessions.Add(daySessionInfo.DayRelativeStartTime, daySessionInfo);
                    }
                    else
                    {
                        mergedDay.IntersectingSessions[daySessionInfo.DayRelativeStartTime] = MergeDaySessionInfo(mergedDay.IntersectingSessions[daySessionInfo.DayRelativeStartTime], daySessionInfo);
                    }

                    // The same session and day info go to all three calculators, so each sees the
                    // identical set of sessions.
                    daySummaryCalcs.AddSummarizedSessionForCalculation(session, daySessionInfo);
                    dayHistoCalcs.AddSummarizedSessionForCalculation(session, daySessionInfo);
                    dayOxymetryHistCalcs.AddSummarizedSessionForCalculation(session, daySessionInfo);
                    
                    // These three values are written after each session, and only when the summary
                    // calculator reports zero or more; a negative value leaves the day unchanged
                    // for that pass.
                    if (daySummaryCalcs.MaxAvgCpap >= 0)
                    {
                        mergedDay.AddDayStatistic(Statistics.CPAPPressureMax, daySummaryCalcs.MaxAvgCpap);
                    }
                    if (daySummaryCalcs.LastFlexSetting >= 0)
                    {
                        mergedDay.AddDaySetting(Settings.FlexSetting, daySummaryCalcs.LastFlexSetting);
                    }
                    if (daySummaryCalcs.LastHumidifierSetting >= 0)
                    {
                        mergedDay.AddDaySetting(Settings.HumidifierSetting, daySummaryCalcs.LastHumidifierSetting);
                    }
                }
            }
            // Each Integrate method runs once, after every session is in the calculators; the
            // histogram and oximetry ones use Dictionary.Add and would throw if run twice for the
            // same day.
            IntegrateHistogramCalculations(dayHistoCalcs, ref mergedDay);
            IntegrateSummaryCalculations(daySummaryCalcs, ref mergedDay);
            IntegrateOximetryHistogramCalculations(dayOxymetryHistCalcs, ref mergedDay);
            
            // Connect and blower periods from both days are unioned by start time, keeping the
            // stored day's entry where both have one; the totals are computed only after both
            // lists are set.
            mergedDay.ConnectTimePOU = CombineAbsoluteTimeDurationLists(storedDay.ConnectTimePOU, newDay.ConnectTimePOU);
            mergedDay.BlowerTimePOU = CombineAbsoluteTimeDurationLists(storedDay.BlowerTimePOU, newDay.BlowerTimePOU);
            UpdateBlowerAddConnectTimes(ref mergedDay);
            
            // Events go into mergedDay.DayEvents with the stored day's events first, so they take
            // precedence at equal times.
            mergeDayEvents(storedDay.DayEvents, newDay.DayEvents, ref mergedDay);
            // On the path through ProcessDayMerging both days are already known non-suspect here,
            // so this sets false.
            mergedDay.Suspect = newDay.Suspect || storedDay.Suspect;
            // The second assignment replaces the first, leaving the stored day's InteractionID on
            // the merged day.
            mergedDay.InteractionID = newDay.InteractionID;
            mergedDay.InteractionID = storedDay.InteractionID;
        }

        /// <summary>
        /// This method is used to integrate the histogram calculations into a dateTime avg and max dictionary for the day returned.
        /// </summary>
        /// <param name="histoCalcs"> The DayCalculations object containing the DayHistogram avg, max containers, and OximetryHistogram avg, max containers. </param>
        /// <param name="mergedDay"> The Merged Day which needs all the content from the Calculations so it can be passed back to the calling method. </param>
        private static void IntegrateHistogramCalculations(DayHistogramCalculations histoCalcs, ref SummarizedDay mergedDay)
        {
            DayHistogramContainer dayHistos = histoCalcs.DayHistogramCountersAtPressure;
            Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCounterAtPressureData>>> storedHistograms = mergedDay.DayHistograms;

            // Dictionary.Add throws if the key exists, so each of these twelve keys must be absent
            // from the merged day's histograms; this runs once per merged day.
            storedHistograms.Add(HistogramCounterAtMeasuredValue.Apnea, dayHistos.apnea);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.ClearAirwayApnea, dayHistos.clearAirwayApnea);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.FlowLimitation, dayHistos.flowLimitation);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.Hypopnea, dayHistos.hypopnea);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.MildSnore, dayHistos.mildSnore);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.ModSnore, dayHistos.modSnore);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.NRAH, dayHistos.NRAH);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.ObstructedAirwayApnea, dayHistos.obstructedAirwayApnea);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.RERA, dayHistos.rera);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.SevSnore, dayHistos.sevSnore);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.VariableBreathing, dayHistos.variableBreathing);
            storedHistograms.Add(HistogramCounterAtMeasuredValue.SecondsAtPressure, dayHistos.secondsAtPressure);
        }

        /// <summary>
        /// Copies the single seconds-at-O2-saturation histogram into the merged day's oximetry
        /// histogram under the SecondsAtPressure key, the same key used for seconds in the pressure
        /// histograms. Add throws if that key is already present.
        /// </summary>
        private static void IntegrateOximetryHistogramCalculations(DayOximetryHistogramCalculations oxymetryHistCalcs, ref SummarizedDay mergedDay)
        {
            DayOximetryHistogramContainer dayHistos = oxymetryHistCalcs.DayHistogramCountersAtO2SaturationLevel;
            Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>> storedHistograms = mergedDay.EventsAtOximetryLevelHistogram;

            storedHistograms.Add(HistogramCounterAtMeasuredValue.SecondsAtPressure, dayHistos.secondsAtO2SaturationLevel);
        }

        /// <summary>
        /// Writes the value as it stands, but only when the pair covers some time; a pair with zero
        /// duration is skipped even if its value is non-zero.
        /// </summary>
        private static void AddSettingIfDurationGTZero(ref SummarizedDay mergedDay, Settings setting, SummaryContainer.ValuePair valPair)
        {
            if (valPair.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDaySetting(setting, valPair.CurrentValue);
            }
        }
        
        /// <summary>
        /// Divides CurrentValue by the covered seconds; when CurrentValue holds value times seconds
        /// summed, a setting of 10 for 3600 s and 14 for 1800 s gives 61200 / 5400, about 11.33.
        /// Zero duration skips the write, so the division never runs on zero.
        /// </summary>
        private static void AddSettingAverageIfDurationGTZero(ref SummarizedDay mergedDay, Settings setting, SummaryContainer.ValuePair valPair)
        {
            if (valPair.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDaySetting(setting, (float)(valPair.CurrentValue / valPair.TotalDuration.TotalSeconds));
            }
        }

        /// <summary>
        /// Same division as the setting helper, written as a statistic; CurrentValue 7200 over 1800
        /// s gives 4.
        /// </summary>
        private static void AddStatisticAverageIfDurationGTZero(ref SummarizedDay mergedDay, Statistics statistic, SummaryContainer.ValuePair valPair)
        {
            if (valPair.TotalDuration > TimeSpan.Zero)
            { 
                mergedDay.AddDayStatistic(statistic, (float)(valPair.CurrentValue / valPair.TotalDuration.TotalSeconds));
            }
        }
        
        /// <summary>
        /// Tests the value, not the duration: zero is written and a negative value is skipped.
        /// </summary>
        private static void AddStatisticIfValueGTEZero(ref SummarizedDay mergedDay, Statistics statistic, SummaryContainer.ValuePair valPair)
        {
            if (valPair.CurrentValue >= 0)
            {
                mergedDay.AddDayStatistic(statistic, valPair.CurrentValue);
            }
        }

        /// <summary>
        /// Writes the raw CurrentValue, such as a count or total seconds, when the pair covers any
        /// time.
        /// </summary>
        private static void AddStatisticIfDurationGTZero(ref SummarizedDay mergedDay, Statistics statistic, SummaryContainer.ValuePair valPair)
        {
            if (valPair.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(statistic, valPair.CurrentValue);
            }
        }
        
        /// <summary>
        /// This method is used to integrate the Summary Calculations into static values for the day returned.
        /// </summary>
        /// <param name="summaryCalcs"> The DayCalculations object containing the Summary Calculations in the SummaryContainer. </param>
        /// <param name="mergedDay"> The Merged Day which needs all the content from the Calculations so it can be passed back to the calling method. </param>
        private static void IntegrateSummaryCalculations(DaySummaryCalculations summaryCalcs, ref SummarizedDay mergedDay)
        {
            SummaryContainer calcsValues = summaryCalcs.SummaryContainer;
            // prevSeconds and preferredMethod track the humidification mode with the most seconds
            // across the six blocks near the end of this method.
            float prevSeconds = 0.0f;
            HumidificationMethod preferredMethod = HumidificationMethod.Unknown;

            // The humidifier pair yields two outputs: its covered seconds as a statistic, and its
            // value divided by those seconds as the setting.
            if (calcsValues.humidifierSetting.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.CirrusHumidifierDurationinSeconds, (float)calcsValues.humidifierSetting.TotalDuration.TotalSeconds);
                mergedDay.AddDaySetting(Settings.CirrusHumidifierSetting, (float)(calcsValues.humidifierSetting.CurrentValue / calcsValues.humidifierSetting.TotalDuration.TotalSeconds));
            }

            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.FlexSetting, calcsValues.flexSetting);
            // The _This pressure settings store the pair's value without averaging.
            AddSettingIfDurationGTZero(ref mergedDay, Settings.IPAPPressureSetting_This, calcsValues.lastIpapPressureSetting);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.CPAPPressureSetting_This, calcsValues.lastCpapPressureSetting);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.EPAPPressureSetting_This, calcsValues.lastEpapPressureSetting);

            //CM Tool use cpap settings. Current BPAP pressure is average of IPAP
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.CPAPPressureSetting, calcsValues.cpapPressureSetting);
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.CurrentBiPAPPressure, calcsValues.ipapPressureSetting);
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.CurrentEPAPPressure, calcsValues.epapPressureSetting);
            // The pressure, index, leak and rate statistics below are mostly averaged over covered
            // seconds by the helper.
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.CurrentPressureAverage, calcsValues.averageCpapPressure);
            
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MaxPressureSetting, calcsValues.maxCpapPressureSetting);
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MinPressureSetting, calcsValues.minCpapPressureSetting);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.CurrentPressure90Percent, calcsValues.ninetyPercentCpapPressure);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.IAP90Percent, calcsValues.ninetyPercentEpapPressure);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.ISP90Percent, calcsValues.ninetyPercentIpapPressure);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIHypopnea, calcsValues.hypopneaIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIHypopneaClearAirway, calcsValues.clearAirwayHypopneaIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIHypopneaObstructive, calcsValues.obstructedAirwayHypopneaIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHILargeLeaks, calcsValues.largeLeakAHIndex);
            // Total hypopnea is read back from the day's statistics, so it must come after the
            // four hypopnea index writes; an index skipped for zero duration is simply not there
            // to read.
            float totalHypopnea = SummarizationCalculations.GetTotalHypopnea(mergedDay.DayStatistics);
            mergedDay.AddDayStatistic(Statistics.AHIHypopneaTotal, totalHypopnea);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHINRAH, calcsValues.nrahIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIApnea, calcsValues.apneaIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIApneaClearAirway, calcsValues.clearAirwayApneaIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIApneaObstructive, calcsValues.obstructedAirwayApneaIndex);
            // AHI is likewise read from the day's statistics after the apnea indices and the
            // hypopnea total are in place; moving these calls earlier would change the totals.
            float ahi = SummarizationCalculations.GetAHI(mergedDay.DayStatistics);
            mergedDay.AddDayStatistic(Statistics.AHITotal, ahi);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.FlowLimitationIndex, calcsValues.flowLimitationIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.VibratorySnoreIndex, calcsValues.vibratorySnoreIndex);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.CurrentLeakMax, calcsValues.maxLeak);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.CurrentLeak90Percent, calcsValues.ninetyPercentLeak);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.CurrentLeakAverage, calcsValues.averageLeak);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AveragePatientLeaks, calcsValues.averageUnintendedLeak);

            // Large-leak seconds are written raw; when some time is covered,
            // SummarizationCalculations derives the mask fit and large-leak percentages from those
            // seconds over the covered seconds.
            if (calcsValues.secondsOfLargeLeak.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.AirLeaksSeconds, calcsValues.secondsOfLargeLeak.CurrentValue);
                if (calcsValues.secondsOfLargeLeak.TotalDuration.TotalSeconds > 0.0)
                {
                    float maskFitPercentage = SummarizationCalculations.GetMaskFitPercentage(calcsValues.secondsOfLargeLeak.CurrentValue, (float)calcsValues.secondsOfLargeLeak.TotalDuration.TotalSeconds);
                    mergedDay.AddDayStatistic(Statistics.MaskFitPercentage, maskFitPercentage);
                    float largeLeakPercentage = SummarizationCalculations.GetLargeLeakPercentage(calcsValues.secondsOfLargeLeak.CurrentValue, (float)calcsValues.secondsOfLargeLeak.TotalDuration.TotalSeconds);
                    mergedDay.AddDayStatistic(Statistics.LargeLeakPercentage, largeLeakPercentage);
                }
            }
            // Durations and counts such as variable-breathing seconds are written raw, gated only
            // on covered time.
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.VariableBreathingDurationinSeconds, calcsValues.secondsOfVariableBreathing);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.PeriodicBreathingDurationinSeconds, calcsValues.secondsOfPeriodicBreathing);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.SpO2_Duration_Below88, calcsValues.secondsAtDesaturation88AndBelow);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.SecondsOfExcessivePressure, calcsValues.secondsOfExcessivePressure);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.CPAPMax, calcsValues.maxTitratedCpapPressure);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.IAPCurrent, calcsValues.minTitratedCpapPressure);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.MaxEPAP, calcsValues.maxTitratedEpapPressure);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.MaxIPAP, calcsValues.maxTitratedIpapPressure);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.ApneaSeconds, calcsValues.secondsOfApnea);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.ApneaObstructive, calcsValues.secondsOfObstructedAirwayApnea);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.ApneaClearAirway, calcsValues.secondsOfClearAirwayApnea);
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MinEPAPSetting, calcsValues.minEpapPressureSetting);
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MaxIPAPSetting, calcsValues.maxIpapPressureSetting);
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MinIPAPSetting, calcsValues.minIpapPressureSetting);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.PeakFlow, calcsValues.peakFlow);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.PartialObstructPB, calcsValues.pctNightPB);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.PartialObstructVB, calcsValues.pctNightVB);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.PartialObstructCSR, calcsValues.pctNightCSR);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.BreathRateAverage, calcsValues.breathRate);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.ApneaCount, calcsValues.apneaCount);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.MaxIPAP, calcsValues.avgPeakIpap);

            //Bi-Level
            #region Bilevel Statistic Integration

            if (calcsValues.maxIpapPressureList.maxIpap.Count > 0)
            {
                // Bilevel max IPAP is a time-weighted mean over the entries whose max IPAP exceeds
                // the min IPAP setting at the same index; when the two lists differ in length
                // nothing is written.
                bool containsValidSettings = false;
                float weightedValue = 0.0f;
                TimeSpan ipapTotalTime = TimeSpan.Zero;

                if (calcsValues.maxIpapPressureList.maxIpap.Count == calcsValues.maxIpapPressureList.minIpapSettings.Count)
                {
                    for (int index = 0; index < calcsValues.maxIpapPressureList.maxIpap.Count; ++index)
                    {
                        if (calcsValues.maxIpapPressureList.maxIpap[index].CurrentValue > calcsValues.maxIpapPressureList.minIpapSettings[index].CurrentValue)
                        {
                            // Entries of 20 for 3600 s and 18 for 1800 s, each above a min setting
                            // of 10, give (72000 + 32400) / 5400, about 19.33. An entry at or
                            // below its min setting is left out of both sums.
                            weightedValue += calcsValues.maxIpapPressureList.maxIpap[index].CurrentValue * (float)calcsValues.maxIpapPressureList.maxIpap[index].TotalDuration.TotalSeconds;
                            ipapTotalTime += calcsValues.maxIpapPressureList.maxIpap[index].TotalDuration;
                            containsValidSettings = true;
                        }
                    }

                    if (containsValidSettings)
                    {
                        mergedDay.AddDayStatistic(Statistics.MaxIPAPMaxPressure, weightedValue / (float)ipapTotalTime.TotalSeconds);
                    }
                    else
                    {
                        // When no entry qualifies, the MinIPAPSetting written earlier in this
                        // method is used instead; minIpap starts at 0 and holds whatever the
                        // lookup leaves in it.
                        float minIpap = default(float);
                        mergedDay.GetSummarizedDaySetting(Settings.MinIPAPSetting, ref minIpap);
                        mergedDay.AddDayStatistic(Statistics.MaxIPAPMaxPressure, minIpap);
                    }
                }
            }

            #endregion

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.MinAvgEPAP, calcsValues.avgEpap);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AverageMinuteVent, calcsValues.avgMinuteVent);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.MaxAvgIPAP, calcsValues.avgIpap);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.PctTrigBreaths, calcsValues.pctTrigBreaths);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIRERA, calcsValues.reraIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.PressureSupportAverage, calcsValues.avgPressureSupport);

            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MaxEPAPSetting, calcsValues.maxEpapPressureSetting);            
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MaxPressureSupportSetting, calcsValues.maxPressureSetting);

            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MinPressureSupportSetting, calcsValues.minPressureSupportSetting);

            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MaxPressureSupportSetting, calcsValues.maxPressureSupportSetting);
            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.PressureSupport, calcsValues.pressureSupportSetting);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.PressureSupport90Percent, calcsValues.ninetyPercentPressureSupport);

            AddSettingAverageIfDurationGTZero(ref mergedDay, Settings.MinBreaths, calcsValues.breathRateSetting);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIObstructiveBreathing, calcsValues.obstructedBreathingIndex);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AHIVariableBreathing, calcsValues.variableBreathingIndex);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.VolumeExhaledTidalAverage, calcsValues.avgExhaledTidalVolume);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.TidalVolTotalAverage, calcsValues.avgTitTot);

            // Heart rate and O2 extremes compare against any value already on the day: a stored -1
            // is replaced, a stored minimum only by a lower value and a stored maximum only by a
            // higher one. Values of zero or below are ignored.
            if (calcsValues.minHeartRate.CurrentValue > 0)
            {
                float currentMinHeartRate = default(float);

                if (mergedDay.GetSummarizedDayStatistic(Statistics.MinHeartRate, ref currentMinHeartRate))
                {
                    if (currentMinHeartRate == -1)
                    {
                        mergedDay.AddDayStatistic(Statistics.MinHeartRate, calcsValues.minHeartRate.CurrentValue);
                    }
                    else if (calcsValues.minHeartRate.CurrentValue < currentMinHeartRate)
                    {
                        mergedDay.AddDayStatistic(Statistics.MinHeartRate, calcsValues.minHeartRate.CurrentValue);
                    }
                }
                else
                {
                    mergedDay.AddDayStatistic(Statistics.MinHeartRate, calcsValues.minHeartRate.CurrentValue);
                }
            }
            if (calcsValues.maxHeartRate.CurrentValue > 0)
            {
                float currentMaxHeartRate = -1;
                if (mergedDay.GetSummarizedDayStatistic(Statistics.MaxHeartRate, ref currentMaxHeartRate))
                {
                    if (calcsValues.maxHeartRate.CurrentValue > currentMaxHeartRate)
                    {
                        mergedDay.AddDayStatistic(Statistics.MaxHeartRate, calcsValues.maxHeartRate.CurrentValue);
                    }
                }
                else
                {
                    mergedDay.AddDayStatistic(Statistics.MaxHeartRate, calcsValues.maxHeartRate.CurrentValue);
                }
            }
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AvgHeartRate, calcsValues.avgHeartRate);
            if (calcsValues.minO2Saturation.CurrentValue > 0)
            {
                float currentMinO2Level = -1;
                if (mergedDay.GetSummarizedDayStatistic(Statistics.MinO2Level, ref currentMinO2Level))
                {
                    if (currentMinO2Level == -1)
                    {
                        mergedDay.AddDayStatistic(Statistics.MinO2Level, calcsValues.minO2Saturation.CurrentValue);
                    }
                    else if (calcsValues.minO2Saturation.CurrentValue < currentMinO2Level)
                    {
                        mergedDay.AddDayStatistic(Statistics.MinO2Level, calcsValues.minO2Saturation.CurrentValue);
                    }
                }
                else
                {
                    mergedDay.AddDayStatistic(Statistics.MinO2Level, calcsValues.minO2Saturation.CurrentValue);
                }
            }
            if (calcsValues.maxO2Saturation.CurrentValue > 0)
            {
                float currentMaxO2Level = -1;
                if (mergedDay.GetSummarizedDayStatistic(Statistics.MaxO2Level, ref currentMaxO2Level))
                {
                    if (calcsValues.maxO2Saturation.CurrentValue > currentMaxO2Level)
                    {
                        mergedDay.AddDayStatistic(Statistics.MaxO2Level, calcsValues.maxO2Saturation.CurrentValue);
                    }
                }
                else
                {
                    mergedDay.AddDayStatistic(Statistics.MaxO2Level, calcsValues.maxO2Saturation.CurrentValue);
                }
            }
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AvgO2Level, calcsValues.avgO2Saturation);

            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.VolumeExhaledTidal95Percent, calcsValues.representativeMaxExhaledTidalVolume);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.VolumeExhaledTidal05Percent, calcsValues.representativeMinExhaledTidalVolume);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.HumidityLevelSetting, calcsValues.avgHumidityLevelSetting);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.CirrusHumidifierSetting, calcsValues.avgHumidifierSetting);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.HeatedTubingSetting, calcsValues.avgHeatedTubeSetting);

            // The preferred method is the mode with the most seconds, and a later mode must
            // strictly exceed the best so far: with classic 1200, smart 3000 and heated tube 3000,
            // smart is chosen because 3000 is not greater than 3000.
            if (calcsValues.secondsOfClassicHumidification.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.ClassicHumidificationDurationinSeconds, calcsValues.secondsOfClassicHumidification.CurrentValue);
                if (calcsValues.secondsOfClassicHumidification.CurrentValue > prevSeconds)
                {
                    prevSeconds = calcsValues.secondsOfClassicHumidification.CurrentValue;
                    preferredMethod = HumidificationMethod.Classic;
                }
            }
            if (calcsValues.secondsOfSystemOneHumidification.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.SmartHumidificationDurationinSeconds, calcsValues.secondsOfSystemOneHumidification.CurrentValue);
                if (calcsValues.secondsOfSystemOneHumidification.CurrentValue > prevSeconds)
                {
                    prevSeconds = calcsValues.secondsOfSystemOneHumidification.CurrentValue;
                    preferredMethod = HumidificationMethod.Smart;
                }
            }
            if (calcsValues.secondsOfHeatedTubeHumidification.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.AutoHeatedTubingDurationinseconds, calcsValues.secondsOfHeatedTubeHumidification.CurrentValue);
                if (calcsValues.secondsOfHeatedTubeHumidification.CurrentValue > prevSeconds)
                {
                    prevSeconds = calcsValues.secondsOfHeatedTubeHumidification.CurrentValue;
                    preferredMethod = HumidificationMethod.AutoHeatedTube;
                }
            }
            if (calcsValues.secondsOfDisconnectedHumidification.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.DisconnectedHumidificationDurationinSeconds, calcsValues.secondsOfDisconnectedHumidification.CurrentValue);
                if (calcsValues.secondsOfDisconnectedHumidification.CurrentValue > prevSeconds)
                {
                    prevSeconds = calcsValues.secondsOfDisconnectedHumidification.CurrentValue;
                    preferredMethod = HumidificationMethod.Disconnected;
                }
            }
            if (calcsValues.secondsOfErrorHumidifcation.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.SensorErrorHumidificationDurationinSeconds, calcsValues.secondsOfErrorHumidifcation.CurrentValue);
                if (calcsValues.secondsOfErrorHumidifcation.CurrentValue > prevSeconds)
                {
                    prevSeconds = calcsValues.secondsOfErrorHumidifcation.CurrentValue;
                    preferredMethod = HumidificationMethod.SensorError;
                }
            }
            if (calcsValues.secondsOfPassoverHumidification.TotalDuration > TimeSpan.Zero)
            {
                mergedDay.AddDayStatistic(Statistics.PassoverHumidificationDurationinSeconds, calcsValues.secondsOfPassoverHumidification.CurrentValue);
                if (calcsValues.secondsOfPassoverHumidification.CurrentValue > prevSeconds)
                {
                    prevSeconds = calcsValues.secondsOfPassoverHumidification.CurrentValue;
                    preferredMethod = HumidificationMethod.Passover;
                }
            }
            // The setting stores the chosen method's enum value; when no mode had seconds,
            // preferredMethod stays Unknown and is written only if that value casts to zero or
            // more.
            if ((int)preferredMethod >= 0)
            {
                mergedDay.AddDaySetting(Settings.HumidificationMethodSetting, (float)preferredMethod);
            }

            // The remaining flags and last-seen values go in raw; the counts and durations below
            // use the value test, so a zero count is still recorded.
            AddSettingIfDurationGTZero(ref mergedDay, Settings.AutoCheckCapable, calcsValues.autoCheckStatsCapable);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AmbientTemperatureAverage, calcsValues.avgAmbientTemperatureCelcius);
            AddStatisticAverageIfDurationGTZero(ref mergedDay, Statistics.AmbientHumidityAverage, calcsValues.avgAmbientHumidity);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.LastCPAPPressure, calcsValues.lastCpapPressure);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.HeatedTubingSettingVaries, calcsValues.heatedTubeSettingVaries);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.HumidifierSettingVaries, calcsValues.humidifierSettingVaries);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.HumidityLevelSettingVaries, calcsValues.humidityLevelSettingVaries);
            AddStatisticIfDurationGTZero(ref mergedDay, Statistics.AdaptiveThreshold, calcsValues.openingAdaptiveThresholdPressure);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.LastHeatedTubingSetting, calcsValues.lastHeatedTubeSetting);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.LastHumidificationMethodSetting, calcsValues.lastHumidificationMethodSetting);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.LastHumidityLevelSetting, calcsValues.lastHumidityLevelSetting);
            AddSettingIfDurationGTZero(ref mergedDay, Settings.GPAPActive, calcsValues.gpapActive);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.DoubleEZStartMaxPressureSeen, calcsValues.lastEZStartMaxPressure);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.DisconnectionCount, calcsValues.patientDiscoCount);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.DurationAtHighPressure, calcsValues.highPressure);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.DurationAtLowPressure, calcsValues.lowPressure);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.DurationAtLowMinuteVent, calcsValues.lowMinuteVent);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.ApneaAlarmCount, calcsValues.apneaAlarm);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.DurationAtLowPressureSupport, calcsValues.lowPressureSupport);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.DurationAtTooLittleTitTot, calcsValues.lowTidalVolume);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.SpO2_Desaturation_Count, calcsValues.o2DesaturationCount);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.RampActivation, calcsValues.rampActivation);
            AddStatisticIfValueGTEZero(ref mergedDay, Statistics.CSRCount, calcsValues.csr);
        }
        
        #endregion

        #region Most Used Private Helper Methods

        /// <summary>
        /// This method will merge the day events of the stored day and the new day into the merged day.  For each event type it only adds 
        /// events whose relative time does not exist yet.
        /// </summary>
        /// <param name="storedDayEvents"> The existing day events in the summarized day from the cache. </param>
        /// <param name="newDayEvents"> The new day events in the summarized day being passed into the cache. </param>
        /// <param name="mergedDay"> The day after all the work has been done and to be ready to return to the calling method. </param>
        private static void mergeDayEvents(Dictionary<SessionEvents, List<RelativeTimeData>> storedDayEvents, Dictionary<SessionEvents, List<RelativeTimeData>> newDayEvents, ref SummarizedDay mergedDay)
        {
            // Writes straight into the merged day's event dictionary.
            Dictionary<SessionEvents, List<RelativeTimeData>> mergedEvents = mergedDay.DayEvents;

            // Stored-day events go in first, so within one event type, at an equal relative time,
            // CombineRelativeTimeDataLists keeps the stored event.
            foreach (KeyValuePair<SessionEvents, List<RelativeTimeData>> storedDayEvent in storedDayEvents)
            {
                if (mergedEvents.ContainsKey(storedDayEvent.Key) == false)
                {
                    mergedEvents.Add(storedDayEvent.Key, storedDayEvent.Value);
                }
                else
                {
                    // A key present on both sides is replaced by a new time-sorted list without
                    // repeated relative times.
                    mergedEvents[storedDayEvent.Key] = CombineRelativeTimeDataLists(mergedEvents[storedDayEvent.Key], storedDayEvent.Value);
                }
            }

            foreach (KeyValuePair<SessionEvents, List<RelativeTimeData>> newDayEvent in newDayEvents)
            {
                if (mergedEvents.ContainsKey(newDayEvent.Key) == false)
                {
                    mergedEvents.Add(newDayEvent.Key, newDayEvent.Value);
                }
                else
                {
                    mergedEvents[newDayEvent.Key] = CombineRelativeTimeDataLists(mergedEvents[newDayEvent.Key], newDayEvent.Value);
                }
            }
        }

        /// <summary>
        /// This method will create a new DaySessionInfo by merging the two DaySessionInfos of the same session.
        /// </summary>
        /// <param name="firstInfo"> The first SessionInfo. </param>
        /// <param name="secondinfo"> The second SessionInfo which should be equal in session ID, and device serial number. </param>
        private static DaySessionInfo MergeDaySessionInfo(DaySessionInfo firstInfo, DaySessionInfo secondinfo)
        {
            // The two infos must share SessionID and DeviceSerialNumber; otherwise a plain
            // Exception is thrown and propagates out of the merge.
            if (firstInfo.SessionInfo.SessionID != secondinfo.SessionInfo.SessionID ||
                firstInfo.SessionInfo.DeviceSerialNumber != secondinfo.SessionInfo.DeviceSerialNumber)
            {
                throw new Exception("Error merging session information, since the session ID or device serial number do not match");
            }
            // All fields come from firstInfo except HasDetailData, HasWaveForm and ChannelTypes,
            // which combine both; the day durations and relative start also come from firstInfo
            // alone.
            SessionInfo mergedInfo = new SessionInfo(firstInfo.SessionInfo.Transport,
                firstInfo.SessionInfo.TherapyMode, firstInfo.SessionInfo.DataSource,
                firstInfo.SessionInfo.DeviceSerialNumber, firstInfo.SessionInfo.StartTime,
                firstInfo.SessionInfo.Duration, firstInfo.SessionInfo.SessionID,
                firstInfo.SessionInfo.HasDetailData || secondinfo.SessionInfo.HasDetailData,
                firstInfo.SessionInfo.Prescription, firstInfo.SessionInfo.DeviceModelNumber, 
                firstInfo.SessionInfo.ModeVariant);

            mergedInfo.ChannelTypes = firstInfo.SessionInfo.ChannelTypes;
            // Channel types from the second info are appended when missing, giving a union in
            // first-then-second order.
            foreach (PeriodicChannelTypes channelType in secondinfo.SessionInfo.ChannelTypes)
            {
                if (mergedInfo.ChannelTypes.Contains(channelType) == false)
                {
                    mergedInfo.ChannelTypes.Add(channelType);
                }
            }
            mergedInfo.HasWaveForm = firstInfo.SessionInfo.HasWaveForm || secondinfo.SessionInfo.HasWaveForm;

            DaySessionInfo info = new DaySessionInfo(firstInfo.SessionConnectDurationInDay, firstInfo.SessionDurationInDay, mergedInfo,
                firstInfo.DayRelativeStartTime, firstInfo.TotalConnect);

            return info;
        }
        
        /// <summary>
        /// This method will search through the connect and blower times to add up the total seconds into the connect and blower times so there is no need for calculation
        /// later in a report or database logic.
        /// </summary>
        /// <param name="mergedDay"> The merged day after processing the statistics which will update corresponding make and blower time. </param>
        private static void UpdateBlowerAddConnectTimes(ref SummarizedDay mergedDay)
        {
            float blowerTime = 0.0f;
            float connectTime = 0.0f;

            // Totals are summed seconds over all periods, so 1800 s and 2700 s give 4500; a null
            // or empty list gives -1 rather than 0, keeping no data apart from zero time.
            if (mergedDay.ConnectTimePOU != null && mergedDay.ConnectTimePOU.Count > 0)
            {
                foreach (AbsoluteTimeDuration connectDuration in mergedDay.ConnectTimePOU)
                {
                    connectTime += (float)connectDuration.Duration.TotalSeconds;
                }
            }
            else
            {
                connectTime = -1.0f;
            }
            if (mergedDay.BlowerTimePOU != null && mergedDay.BlowerTimePOU.Count > 0)
            {
                foreach (AbsoluteTimeDuration blwrDuration in mergedDay.BlowerTimePOU)
                {
                    blowerTime += (float)blwrDuration.Duration.TotalSeconds;
                }
            }
            else
            {
                blowerTime = -1.0f;
            }
            
            mergedDay.BlowerTimeDuration = blowerTime;
            mergedDay.ConnectTimeDuration = connectTime;
        }
        
        /// <summary>
        /// This method will combine two lists of AbsoluteTimeDurations, or ON/OFF times for a device into one using a SortedList.
        /// </summary>
        private static List<AbsoluteTimeDuration> CombineAbsoluteTimeDurationLists(List<AbsoluteTimeDuration> list1, List<AbsoluteTimeDuration> list2)
        {
            // Keyed by AbsoluteDateTime, so periods come back in ascending start order and, for a
            // start time in both lists, the entry from list1 is kept even if its duration differs.
            // Neither list may be null, as foreach would throw.
            SortedList<DateTime, AbsoluteTimeDuration> mergedTime = new SortedList<DateTime, AbsoluteTimeDuration>();

            foreach (AbsoluteTimeDuration time in list1)
            {
                if (mergedTime.ContainsKey(time.AbsoluteDateTime) == false)
                {
                    mergedTime.Add(time.AbsoluteDateTime, time);
                }
            }

            foreach (AbsoluteTimeDuration time in list2)
            {
                if (mergedTime.ContainsKey(time.AbsoluteDateTime) == false)
                {
                    mergedTime.Add(time.AbsoluteDateTime, time);
                }
            }

            return mergedTime.Values.ToList();
        }

        /// <summary>
        /// This method will combine two lists of RelativeTimeDatas, or events and corresponiding relative timespans into one using a SortedList.
        /// </summary>
        private static List<RelativeTimeData> CombineRelativeTimeDataLists(List<RelativeTimeData> list1, List<RelativeTimeData> list2)
        {
            // Same rule keyed by RelativeTime, with list1 winning at equal times: list1 holding an
            // event at 00:10 and list2 holding events at 00:10 and 00:05 give the 00:05 entry from
            // list2, then the 00:10 entry from list1.
            SortedList<TimeSpan, RelativeTimeData> mergedTime = new SortedList<TimeSpan, RelativeTimeData>();

            foreach (RelativeTimeData time in list1)
            {
                if (mergedTime.ContainsKey(time.RelativeTime) == false)
                {
                    mergedTime.Add(time.RelativeTime, time);
                }
            }

            foreach (RelativeTimeData time in list2)
            {
                if (mergedTime.ContainsKey(time.RelativeTime) == false)
                {
                    mergedTime.Add(time.RelativeTime, time);
                }
            }

            return mergedTime.Values.ToList();
        }
        #endregion
    }
}
