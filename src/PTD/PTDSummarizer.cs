using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Encore.Logger;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Main PTD summarizer, this is the visible object that takes in PTDs
    /// and produces PSTDs
    /// </summary>
    public sealed class PTDSummarizer
    {
        private DaySummarization _dayStorage;
        private SessionSummarization _sessionStorage;
        private DateTime _summaryStartDate;
        private DateTime _summaryEndDate;

        /// <summary>
        /// Holds shifted dates in ascending order, one per day, set for each PTD by
        /// InitializeProcessor.
        /// </summary>
        private List<DateTime> _daysWeKnowAboutInSummary;

        private IList<PTDWrapper> _ptdsToSummarize;
        private TimeSpan _sleepZoneOffset;
        private double _timeZoneOffset;
        private bool _hasWaveFormData;
        private PTDDeviceEventProcessor _eventProcessor;
        private PTDWaveformSummarizer _waveSummarizer;
        private PTDSummarizerCache _pstdState;
        private SummarizationType _summaryType;

        /// <summary>
        /// Marks whether a PTD was supplied as existing data or as new data. HasNewSessions and the
        /// cache both use the flag.
        /// </summary>
        private struct PTDWrapper
        {
            public PatientTherapyDeviceData PTD { get; set; }

            public bool ExistingPTD { get; set; }
        }

        internal delegate DateTime DateWSleepZone(DateTime date);

        /// <summary>
        /// These defaults give an open date range and day-type summaries until a PTD is processed.
        /// </summary>
        private PTDSummarizer()
        {
            _summaryStartDate = DateTime.MinValue;
            _summaryEndDate = DateTime.MaxValue;
            _sleepZoneOffset = TimeSpan.Zero;
            _timeZoneOffset = 0.0;
            _hasWaveFormData = false;
            _summaryType = SummarizationType.Day;
        }

        /// <summary>
        /// Constructor for the PTD summarizer object.  This summarizes
        /// time zone/date time related data based on the timezone offset
        /// and start of day values
        /// </summary>
        /// <param name="timeZoneOffset"></param>
        /// <param name="startOfDayHour"></param>
        /// <param name="ptds"></param>
        /// <param name="existingPTDs"></param>
        public PTDSummarizer(double timeZoneOffset, int startOfDayHour, IList<PatientTherapyDeviceData> ptds, IList<PatientTherapyDeviceData> existingPTDs)
            : this()
        {

            // existingPTDs may be null, but ptds may not.
            if (ptds == null)
            {
                throw new ArgumentNullException("ptds", "The ptds parameter cannot be null.");
            }

            _ptdsToSummarize = new List<PTDWrapper>();

            // Existing PTDs are queued before new ones, so they are already in _pstdState when
            // HandleDuplicates checks a new PTD against it.
            if (existingPTDs != null)
            {
                foreach (var existingPTD in existingPTDs)
                {
                    _ptdsToSummarize.Add(new PTDWrapper { ExistingPTD = true, PTD = existingPTD });
                    
                }
            }
            
            foreach (var ptd in ptds)
            {
                _ptdsToSummarize.Add(new PTDWrapper { ExistingPTD = false, PTD = ptd });
            }

            _timeZoneOffset = timeZoneOffset;
            // The start of day is whole hours only, while the time zone offset is a double and can
            // be fractional.
            _sleepZoneOffset = TimeSpan.FromHours(startOfDayHour);

            _pstdState = new PTDSummarizerCache();
        }

        /// <summary>
        /// Main summarizer call.  This function will attempt to summarize
        /// the given ptd into a PSTD object that can be used for therapy UI
        /// data.  If it fails it will return a failure status.  All the work is done here
        /// with the private member functions silently adding the data into the PSTD.
        /// </summary>
        /// <returns></returns>
        public SummarizationReturnStatus Summarize()
        {
            SummarizationReturnStatus returnStatus = new SummarizationReturnStatus();

            // Having nothing to summarize counts as Success, with PSTD left unset.
            if (_ptdsToSummarize == null || _ptdsToSummarize.Count == 0)
            {
                returnStatus.Status = PTDSummarizationStatus.Success;
                return returnStatus;
            }

            foreach (var ptdToProcess in _ptdsToSummarize)
            {
                // One invalid PTD fails the whole call, and the results of PTDs already processed
                // are not returned. A null PTD entry throws here, outside the try.
                if (_ptdsToSummarize == null ||
                    ptdToProcess.PTD.Sessions == null ||
                    ptdToProcess.PTD.Sessions.Count == 0 ||
                    ptdToProcess.PTD.StartRange == DateTime.MinValue ||
                    ptdToProcess.PTD.EndRange == DateTime.MaxValue)
                {
                    returnStatus.Status = PTDSummarizationStatus.SummarizationFailedInvalidPTD;
                    return returnStatus;
                }

                try
                {
                    // Each PTD rebuilds the processor, storages and day range. Only _pstdState
                    // carries over from one PTD to the next.
                    if (InitializeProcessor(ptdToProcess.PTD) == false)
                    {
                        returnStatus.Status = PTDSummarizationStatus.SummarizationFailedUnableToInitializeProcessor;
                        return returnStatus;
                    }


                    // Summarize!
                    if (SummarizeData() == false)
                    {
                        returnStatus.Status = PTDSummarizationStatus.SummarizationFailedCouldNotSummarizeData;
                        return returnStatus;
                    }

                    // Extract and fill the PSTD...

                    // Add in the download interaction ID to the PSTD to be saved...
                    PatientSummarizedTherapyData pstd = new PatientSummarizedTherapyData { InteractionID = ptdToProcess.PTD.DownloadInteractionID };

                    // Extract the Day data
                    if (ExtractDaySummaryData(pstd) == false)
                    {
                        returnStatus.Status = PTDSummarizationStatus.SummarizationFailedUnableToExtractPSTDDayData;
                        return returnStatus;
                    }

                    // Extract the Session data
                    if (ExtractSessionSummaryData(pstd) == false)
                    {
                        returnStatus.Status = PTDSummarizationStatus.SummarizationFailedUnableToExtractPSTDSessionData;
                        return returnStatus;
                    }

                    // Handle duplicates if any
                    if (HandleDuplicates(pstd, ptdToProcess.PTD.TransportSource) == false)
                    {
                        returnStatus.Status = PTDSummarizationStatus.SummarizationFailedUnableToProcessSummarizedData;
                        return returnStatus;
                    }

                    // Return out populated PSTD structure...
                    _pstdState.AddPatientSummarizedTherapyData(pstd, ptdToProcess.ExistingPTD);
            }
            catch (Exception exc)
            {
                Log.LogError("PTDSummarizer:Summarize - SystemException Caught ", exc, MethodBase.GetCurrentMethod().DeclaringType);
                returnStatus.Status = PTDSummarizationStatus.GeneralError;
                return returnStatus;
            }
        }

            // This is the combined PSTD from the cache, covering every PTD, not just the last one.
            returnStatus.PSTD = _pstdState.FinalPSTD;
            returnStatus.SuspectData = _pstdState.GetSuspects();
            returnStatus.Status = PTDSummarizationStatus.Success;
            returnStatus.HasNewSessions = HasNewSessions();
            return returnStatus;
        }

        public SummarizeDetailedDaysReturnStatus SummarizeDetailedDays()
        {
            // This must be set before Summarize, since InitializeProcessor hands it to the
            // storages. It stays DetailedDay for any later call on this instance.
            _summaryType = SummarizationType.DetailedDay;
            var status = Summarize();

            // A failed run leaves PSTD null, which gives null SummarizedDays.
            return new SummarizeDetailedDaysReturnStatus
            {
                SummarizedDays = status.PSTD == null ? null : status.PSTD.SummarizedDays,
                Status = status.Status,
                SuspectData = status.SuspectData
            };
        }

        /// <summary>
        /// Returns true if any new PTD has a serial number that no existing PTD has. It also
        /// returns true if a new PTD has a session ID absent from every existing PTD with that
        /// serial. With no new PTDs it returns false.
        /// </summary>
        private bool HasNewSessions()
        {
            IList<PatientTherapyDeviceData> existingPTDs = _ptdsToSummarize.Where(ptd => ptd.ExistingPTD).Select(p => p.PTD).ToList();
            IList<PatientTherapyDeviceData> newPTDs = _ptdsToSummarize.Where(ptd => !ptd.ExistingPTD).Select(p => p.PTD).ToList();
            foreach (var newPTD in newPTDs)
            {
                IList<PatientTherapyDeviceData> existingPTDsWithSameSN = existingPTDs.Where(p => p.SerialNumber == newPTD.SerialNumber).ToList();
                if (existingPTDsWithSameSN.Count == 0)
                {
                    return true;
                }

                List<uint> newSessionIds = newPTD.Sessions.Select(item => item.SessionID).ToList();
                List<uint> sessionsExisting = new List<uint>();

                sessionsExisting.AddRange(existingPTDsWithSameSN.SelectMany(ptd => ptd.Sessions).Select(session => session.SessionID).ToList());

                if (newSessionIds.Except(sessionsExisting).ToList().Count > 0)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Initialize the wave summarizer and all of its channel processors and the filters...
        /// 1) Channel processors are created in the derived classes constructors.
        /// 2) Filters are created/configured/added to the processors here.
        /// </summary>
        /// <param name="ptdToSummarize"></param>
        /// <returns></returns>
        private bool InitializeProcessor(PatientTherapyDeviceData ptdToSummarize)
        {
            bool success = true;

            try
            {
                _daysWeKnowAboutInSummary = DetermineValidDays(ptdToSummarize.Sessions.StartDate, ptdToSummarize.Sessions.EndDate);

                // With no days the range falls back to MinValue and MaxValue.
                if (_daysWeKnowAboutInSummary.Count > 0)
                {
                    _summaryStartDate = _daysWeKnowAboutInSummary[0];
                    _summaryEndDate = _daysWeKnowAboutInSummary[_daysWeKnowAboutInSummary.Count - 1];
                }
                else
                {
                    _summaryStartDate = DateTime.MinValue;
                    _summaryEndDate = DateTime.MaxValue;
                }
                _hasWaveFormData = (ptdToSummarize.ChannelSets != null && ptdToSummarize.ChannelSets.Count > 0) ? true : false;

                // Process the events...
                _eventProcessor = new PTDDeviceEventProcessor(ptdToSummarize.Sessions, DateWStartOfDayOffset);

                // Both storages receive the processor before SummarizeData runs it.
                _dayStorage = new DaySummarization(_eventProcessor, _daysWeKnowAboutInSummary, ptdToSummarize.TransportSource,
                                                   ptdToSummarize.SerialNumber, ptdToSummarize.ModelNumber, _summaryType);
                _sessionStorage = new SessionSummarization(ptdToSummarize.TransportSource, _eventProcessor, ptdToSummarize.SerialNumber,
                                                           ptdToSummarize.ModelNumber);

                // Waveform data...
                if (_hasWaveFormData)
                {
                    _waveSummarizer = new PTDWaveformSummarizer(ptdToSummarize.ChannelSets, DateWStartOfDayOffset,
                                            _sessionStorage, _dayStorage, _summaryType);
                }
            }
            catch (Exception exc)
            {
                Log.LogError("PTDSummarizer:InitializeProcessor - SystemException Caught", exc, MethodBase.GetCurrentMethod().DeclaringType);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Summarize all of the Event and waveform data
        /// </summary>
        /// <returns></returns>
        private bool SummarizeData()
        {
            bool success = true;

            try
            {
                // AddDays(1) moves the end to the midnight after the last known day, so that day
                // is processed in full. If the day list was empty the end is MaxValue, AddDays
                // throws, and this method returns false.
                _eventProcessor.Process(_summaryStartDate, _summaryEndDate.AddDays(1));

                if (_hasWaveFormData)
                {
                    _waveSummarizer.Summarize();
                }
            }
            catch (Exception exc)
            {
                Log.LogError("PTDSummarizer:SummarizeData - SystemException Caught", exc, MethodBase.GetCurrentMethod().DeclaringType);
                success = false;
            }

            return success;
        }

        /// <summary>
        ///  Extract the data we processed for days
        /// </summary>
        /// <param name="pstd"></param>
        /// <returns></returns>
        private bool ExtractDaySummaryData(PatientSummarizedTherapyData pstd)
        {
            bool success = true;

            // A null pstd is skipped and reported as success.
            if (pstd != null)
            {
                try
                {
                    foreach (DateTime summarizedDate in _daysWeKnowAboutInSummary)
                    {
                        // Every known day must have an entry in these per-day lookups. A missing
                        // one throws, is caught below, and the method returns false. InteractionID
                        // is copied from pstd, which is why it is set when pstd is created.
                        SummarizedDay day = new SummarizedDay(summarizedDate, _sleepZoneOffset, _timeZoneOffset)
                        {
                            BlowerTimeDuration = _dayStorage.GetBlowerTimeDuration()[summarizedDate],
                            BlowerTimePOU = _dayStorage.GetBlowerTimePOU()[summarizedDate],
                            ConnectTimeDuration = _dayStorage.GetConnectTimeDuration()[summarizedDate],
                            ConnectTimePOU = _dayStorage.GetConnectTimePOU()[summarizedDate],

                            DayStatistics = _dayStorage.GetDayStatistics(summarizedDate),
                            DaySettings = _dayStorage.GetDaySettings(summarizedDate),
                            DayHistograms = _dayStorage.GetDayHistograms(summarizedDate),
                            EventsAtOximetryLevelHistogram = _dayStorage.GetDayOximetryHistograms(summarizedDate),
                            DayEvents = _dayStorage.GetDayEvents(summarizedDate),
                            InteractionID = pstd.InteractionID
                        };


                        SortedList<DateTime, DaySessionInfo> intersectingSessions;

                        // Without intersecting sessions, the day keeps its constructed value.
                        if (_dayStorage.GetSessionsIntersectingDay(summarizedDate, out intersectingSessions) == true)
                        {
                            day.IntersectingSessions = intersectingSessions;
                        }

                        if(_dayStorage.GetRelativeTimePeriodicChannels().ContainsKey(summarizedDate))
                        {
                            List<RelativeTimePeriodicChannel> periodicChannels = _dayStorage.GetRelativeTimePeriodicChannels()[summarizedDate];
                            foreach (var periodicChannel in periodicChannels)
                            {
                                day.AddPeriodicChannel(periodicChannel);
                            }
                        }

                        pstd.AddSummarizedDay(day);
                    }
                }
                catch (Exception exc)
                {
                    Log.LogError("PTDSummarizer:ExtractDaySummaryData - SystemException Caught", exc, MethodBase.GetCurrentMethod().DeclaringType);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Extract the session data
        /// </summary>
        /// <param name="pstd"></param>
        /// <returns></returns>
        private bool ExtractSessionSummaryData(PatientSummarizedTherapyData pstd)
        {
            bool success = true;

            if (pstd != null)
            {
                try
                {
                    foreach (SessionInfo session in _sessionStorage.GetSessionInfo().Values)
                    {
                        // Sessions are looked up in storage by their start time.
                        DateTime sessionId = session.StartTime;
                        SummarizedSession summarizedSession = new SummarizedSession(session);

                        // When storage has nothing for a session, each part falls back to the
                        // value on a freshly built SummarizedSession. That is the only use of
                        // summarizedSession.
                        var dictOfSessionStats = _sessionStorage.GetDictionaryOfSummarizedData<Statistics, float>(sessionId) ??
                                                 summarizedSession.SessionStatistics;

                        var dictOfSessionSettings = _sessionStorage.GetDictionaryOfSummarizedData<Settings, float>(sessionId) ??
                                                    summarizedSession.SessionSettings;

                        var dictOfSessionEvents = _sessionStorage.GetDictionaryOfSummarizedData<SessionEvents, List<RelativeTimeData>>(sessionId) ??
                                                  summarizedSession.SessionEvents;

                        var dictOfSEAPHistogram = _sessionStorage.GetDictionaryOfSummarizedData<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCounterAtPressureData>>(sessionId) ??
                                                  summarizedSession.EventsAtPressureHistogram;

                        var dictOfSEAOHistogram = _sessionStorage.GetDictionaryOfSummarizedData<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>>(sessionId) ??
                                                  summarizedSession.EventsAtOximetryLevelHistogram;

                        var listOfMinIpapPressures = _sessionStorage.GetListOfMinIpapPressures(sessionId) ??
                                                     summarizedSession.MinIpapPressurePeriodic;

                        var listOfMaxIpapPressures = _sessionStorage.GetListOfMaxIpapPressures(sessionId) ??
                                                     summarizedSession.MaxIpapPressurePeriodic;

                        pstd.AddSummarizedSession(new SummarizedSession(session)
                        {
                            SessionStatistics = dictOfSessionStats,
                            SessionSettings = dictOfSessionSettings,
                            SessionEvents = dictOfSessionEvents,
                            EventsAtPressureHistogram = dictOfSEAPHistogram,
                            EventsAtOximetryLevelHistogram = dictOfSEAOHistogram,
                            MinIpapPressurePeriodic = listOfMinIpapPressures,
                            MaxIpapPressurePeriodic = listOfMaxIpapPressures
                        });
                    }
                }
                catch (Exception exc)
                {
                    Log.LogError("PTDSummarizer:ExtractSessionSummaryData - SystemException Caught", exc, typeof(PTDSummarizer));
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// If any other PSTDs have been processed that include summaries for the same time period
        /// as the PSTD currently being summarized, then the rest or all of the other PSTDs are
        /// discarded.  In this case where more data has been uploaded in a therapy session, this
        /// is done to prevent the software from having to look through the past device usage to
        /// create a composite of what might have happened.  The current session is the thing to pay
        /// attention to, nothing else really matters..
        /// </summary>
        /// <param name="pstd">The pstd containing the current therapy data for summarization.</param>
        /// <param name="transportType">The type of device that the therapy data was uploaded from.</param>
        /// <returns>Whether meaningful duplicates were found and properly handled (if no duplicates found, but all functions above this
        /// worked as expected, returns true.</returns>
        private bool HandleDuplicates(PatientSummarizedTherapyData pstd, TransportTypes transportType)
        {
            bool success = true;

            if (pstd != null)
            {
                try
                {
                    DayDuplicateProcessor processor = new DayDuplicateProcessor(_pstdState, transportType);

                    PTDSummarizationDuplicateStatus status = processor.Process(pstd);

                    // Only Failure counts as an error; every other status lets summarization go
                    // on.
                    if (status == PTDSummarizationDuplicateStatus.Duplicates_Found_Handled)
                    {
                        Log.LogInfo("PTDSummarizer:HandleDuplicates - Duplicates found, handled...");
                    }
                    else if (status == PTDSummarizationDuplicateStatus.Failure)
                    {
                        Log.LogError("PTDSummarizer:HandleDuplicates - error processing duplicates", MethodBase.GetCurrentMethod().DeclaringType);
                        success = false;
                    }
                }
                catch (Exception exc)
                {
                    Log.LogError("PTDSummarizer:HandleDuplicates - SystemException Caught", exc, MethodBase.GetCurrentMethod().DeclaringType);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Determines which days have been processed/summarized for this PTD.  Since we don't
        /// know what a reasonable start date/end date is for a group of sessions, assume that
        /// any session means that the patient wore it for at least a minute, so there should
        /// be data for those days...
        /// </summary>
        /// <returns></returns>
        private List<DateTime> DetermineValidDays(DateTime start, DateTime end)
        {
            // Get rid of the time...
            List<DateTime> _validDays = new List<DateTime>();

            try
            {
                // Lists every date from the shifted start to the shifted end, both included. A
                // start at 23:00 on one date and an end at 01:00 two dates later gives three days.
                // On an exception, the days gathered so far are returned instead of throwing.
                DateTime stepDate = DateWStartOfDayOffset(start).Date;

                // Use date('s), compare less than or equal to, not a time stamp...
                while (stepDate <= DateWStartOfDayOffset(end).Date)
                {
                    _validDays.Add(stepDate);
                    stepDate += TimeSpan.FromDays(1.0);
                }
            }
            catch (Exception exc)
            {
                Log.LogError("PTDSummarizer:DetermineValidDays - SystemException Caught", exc, MethodBase.GetCurrentMethod().DeclaringType);
            }

            return _validDays;
        }

        /// <summary>
        /// Returns an updated datetime based on the sleep cycle/time zone offset
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime DateWStartOfDayOffset(DateTime date)
        {
            // Moves a time back by the start-of-day hour and forward by the time zone offset, so
            // .Date of the result is the day it is summarized under. With start hour 12 and offset
            // -5, a reading at 11:00 becomes 18:00 of the previous date and counts toward that
            // day.
            return date - _sleepZoneOffset + TimeSpan.FromHours(_timeZoneOffset);
        }
    }
}
