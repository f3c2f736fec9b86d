/*
 * Collects per-session therapy data pushed by a device event processor and keeps it in lookup
 * tables keyed by session start time. The constructor hands this object to the processor and
 * subscribes handlers. While a session runs, handlers append filtered session events and
 * two-minute periodic IPAP series. At end of session a handler records the session info, then
 * folds in pressure and oximetry histograms and trend summaries as settings and statistics. Every
 * store is a SortedList keyed by DateTime, so enumeration runs in ascending start order, and the
 * public getters hand back the stored collections themselves, or null or false when nothing exists
 * for a start time.
 */
using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Events;
using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Instances are built only through the internal constructor, which ties the instance to one
    /// event processor. Every later write arrives through the handlers it subscribes there.
    /// </summary>
    internal sealed class SessionSummarization
    {
        /// <summary>
        /// Event types that AddToSessionEvents keeps; events of any other type are dropped without
        /// notice. It is filled once in the constructor, before any handler is subscribed.
        /// </summary>
        private HashSet<SessionEvents> _sessionEventsToProcess;
        /// <summary>
        /// Session info keyed by the time-zone-adjusted start passed in at end of session. Entries
        /// are added with SortedList.Add, so a second end-of-session for the same adjusted start
        /// throws ArgumentException instead of replacing the entry.
        /// </summary>
        private SortedList<DateTime, SessionInfo> sInfo = new SortedList<DateTime, SessionInfo>();

        /// <summary>
        /// Recorded events are nested as session start (taken from the event args), then event
        /// type, then occurrences in arrival order. Repeated occurrences are all kept; nothing is
        /// merged or deduplicated.
        /// </summary>
        private SortedList<DateTime, Dictionary<SessionEvents, List<RelativeTimeData>>> listOfSessionsEvents =
            new SortedList<DateTime, Dictionary<SessionEvents, List<RelativeTimeData>>>();
        /// <summary>
        /// Per-session statistics by Statistics key; a later write for the same session and key
        /// overwrites the earlier value.
        /// </summary>
        private SortedList<DateTime, Dictionary<Statistics, float>> listOfSessionStatistics =
            new SortedList<DateTime, Dictionary<Statistics, float>>();
        /// <summary>
        /// Per-session settings by Settings key, with the same overwrite rule as the statistics
        /// table.
        /// </summary>
        private SortedList<DateTime, Dictionary<Settings, float>> listOfSessionSettings =
            new SortedList<DateTime, Dictionary<Settings, float>>();
        /// <summary>
        /// Pressure histograms per session: each counter kind maps to a SortedList indexed by int
        /// bins, held by reference as the histogram calculation produced it. Each start time is
        /// written at most once.
        /// </summary>
        private SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCounterAtPressureData>>> sessionEventsAtPressureHistogram =
            new SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCounterAtPressureData>>>();
        /// <summary>
        /// Oximetry histogram per session; only one counter kind is ever written into it, under the
        /// SecondsAtPressure key.
        /// </summary>
        private SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>>> sessionEventsAtO2SaturationLevelHistogram =
            new SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>>>();
        /// <summary>
        /// Minimum attained IPAP values per session as blocks of two-minute samples; an event that
        /// starts exactly where the last block ends is merged into that block.
        /// </summary>
        private SortedList<DateTime, List<RelativeTimePeriodicData>> minIpapPressurePeriodic = new SortedList<DateTime, List<RelativeTimePeriodicData>>();
        /// <summary>
        /// Maximum attained IPAP values per session, built the same way as the minimum series.
        /// </summary>
        private SortedList<DateTime, List<RelativeTimePeriodicData>> maxIpapPressurePeriodic = new SortedList<DateTime, List<RelativeTimePeriodicData>>();
        /// <summary>
        /// Device identity fields are set once here and copied into every SessionInfo built at end
        /// of session.
        /// </summary>
        private TransportTypes _transportSource;
        private string _serialNumber;
        private string _modelNumber;

        /// <summary>
        /// Order matters here. The filter set is built before the handlers are subscribed, because
        /// AddToSessionEvents calls Contains on it and a null set would throw
        /// NullReferenceException. A null eventProcessor throws at the SessionStorage assignment,
        /// after the identity fields have already been stored.
        /// </summary>
        internal SessionSummarization(TransportTypes transportSource, PTDDeviceEventProcessor eventProcessor, string serialNumber, string modelNumber)
        {
            _transportSource = transportSource;
            _serialNumber = serialNumber;
            _modelNumber = modelNumber;

            InitializeSessionEventsToProcessList();
            // Gives the processor a direct reference back to this store, in addition to the event
            // subscriptions below.
            eventProcessor.SessionStorage = this;
            WireEvents(eventProcessor);
        }

        private void InitializeSessionEventsToProcessList()
        {
            // Only membership is checked, so order is irrelevant. The dedicated handlers for
            // blower, mask-connect and min/max IPAP events also pass through this filter, which is
            // why their types are listed. A new event type must be added here or its occurrences
            // are discarded.
            _sessionEventsToProcess = new HashSet<SessionEvents>
            {
                SessionEvents.Flex2ComfortConfig,
                SessionEvents.Event,
                SessionEvents.LargeInhaleLeak,
                SessionEvents.LargeExhaleLeakBegin,
                SessionEvents.RiseEnableTime,
                SessionEvents.BilevelTurnon,
                SessionEvents.NormalInhaleLeak,
                SessionEvents.Flex1ComfortConfig,
                SessionEvents.RampSegment,
                SessionEvents.ActiveSegment,
                SessionEvents.InactiveSegment,
                SessionEvents.DaylightSaveTimeChange,
                SessionEvents.DisplayBrightnessChange,
                SessionEvents.HumidifierSettingChange,
                SessionEvents.ActiveSessionStart,
                SessionEvents.PressureChangeOverInterval,
                SessionEvents.MaxPressureAttained,
                SessionEvents.LargeIpapPressureChange,
                SessionEvents.SmartRampExitPressurePoint,
                SessionEvents.ReliefSettingChange,
                SessionEvents.HeatedTubingSettingChange,
                SessionEvents.RampMaxPressureSettingChange,
                SessionEvents.RampSettingChange,
                SessionEvents.SleepTimeSoundSettingChange,
                SessionEvents.LargePressureChange,
                SessionEvents.ClimateSettingsChange,
                SessionEvents.LargeExhalationLeak,
                SessionEvents.NormalExhalationLeak,
                SessionEvents.SmartRampOnOffChange,
                SessionEvents.SmartRampOnOffChange,
                SessionEvents.TubeDisconnect,
                SessionEvents.RampEndPressurePoint,
                SessionEvents.NormalInhaleLeakBegin,
                SessionEvents.Flex3ComfortConfig,
                SessionEvents.Flex5ComfortConfig,
                SessionEvents.Flex4ComfortConfig,
                SessionEvents.MaxAttainedIpapPressure,
                SessionEvents.MinAttainedIpapPressure,
                SessionEvents.NormalExhaleLeakBegin,
                SessionEvents.RampStartPressurePoint,
                SessionEvents.SleepTimeSoundOccurancePressurePoint,
                SessionEvents.RampManualPressurePoint,
                SessionEvents.Climate9PressurePresent,
                SessionEvents.LargeInhaleLeakBegin,
                SessionEvents.ObstructiveApnea,
                SessionEvents.EpapFlowBegin,
                SessionEvents.Climate9Update,
                SessionEvents.HypopneaSegment,
                SessionEvents.SleepTimeSoundOccurance,
                SessionEvents.ReiSegment,
                SessionEvents.ApneaAndRespGap,
                SessionEvents.ResetAHIvalue,
                SessionEvents.DepressurizedSmartRamp,
                SessionEvents.BlowerState,
                SessionEvents.IsMaskConnected,
                SessionEvents.Preset2comfortConfig,
                SessionEvents.RunSegment,
                SessionEvents.Flex6ComfortConfig,
                SessionEvents.FlexLevelChange,
                SessionEvents.Preset1comfortConfig,
                SessionEvents.EmptyTankActiveTime,
                SessionEvents.Flex8ComfortConfig,
                SessionEvents.IpapFlowBegin
            };
        }

        /// <summary>
        /// Turns one duration event into periodic samples and stores them under the session start.
        /// One copy of the event value is emitted per period, counting down from the duration while
        /// the remainder stays above zero. For example, 300000 ms with a 120000 ms period steps
        /// through 300000, 180000 and 60000, giving three samples; a zero duration gives none. If
        /// the event begins exactly where the session's last block ends, the samples extend that
        /// block; otherwise a new block starts at the event's relative time.
        /// </summary>
        private static void AddDurationDataAsPeriodicDataToListSafely(SortedList<DateTime, List<RelativeTimePeriodicData>> store, uint periodInMS, DeviceEvent sender, PTDEventArgs args)
        {
            List<int> periodicData = new List<int>();
            // For a positive duration the loop runs ceil(duration / period) times: 240000 ms runs
            // exactly twice, and 240001 ms runs three times.
            for (double ms = sender.Duration.TotalMilliseconds; ms > 0; ms = ms - periodInMS)
            {
                // Every sample in the batch carries the same event value, cast to int.
                periodicData.Add((int)sender.Value);
            }

            // First event for this session starts the list with a single block, so the code below
            // can always read a last element.
            if (!store.ContainsKey(args.SessionStart))
            {
                RelativeTimePeriodicData rtpd = new RelativeTimePeriodicData(sender.EventRelativeTime, periodInMS, periodicData);
                // The block is created with this event's relative time and the caller's period.
                store[args.SessionStart] = new List<RelativeTimePeriodicData>() { rtpd };
                return;
            }

            List<RelativeTimePeriodicData> ssEventData = store[args.SessionStart];
            // Only the most recent block is compared; earlier blocks are never extended.
            RelativeTimePeriodicData currentRTPD = ssEventData[ssEventData.Count - 1];
            TimeSpan Duration = currentRTPD.Duration;
            // Absolute end of the last block: session start plus the block's offset plus its
            // duration.
            DateTime endOfCurrentRTPD = (args.SessionStart + currentRTPD.RelativeTime) + Duration;
            // Absolute instant at which the new event begins. SessionStart appears in both values,
            // so only the relative times decide the comparison.
            DateTime endOfSenderEvent = (args.SessionStart + sender.EventRelativeTime);
            // A positive delta means a gap after the last block; a negative one means the event
            // begins before that block ends.
            TimeSpan deltaInTime = endOfSenderEvent - endOfCurrentRTPD;
            // Contiguity must be exact. A block ending at 16 min followed by an event at 16 min is
            // merged; an event at 16 min 1 s, or one overlapping the block, opens a new block.
            if (deltaInTime == TimeSpan.Zero)
            {
                // Extends the existing block's sample list in place. Each of the two callers uses
                // a single period for its store, so the merged samples share the block's period.
                currentRTPD.PeriodicData.AddRange(periodicData);
            }
            else
            {
                // Gap or overlap: the new block is anchored at the event's own relative time.
                RelativeTimePeriodicData rtpd = new RelativeTimePeriodicData(sender.EventRelativeTime, periodInMS, periodicData);
                store[args.SessionStart].Add(rtpd);
            }

            return;
        }

        /// <summary>
        /// Records one device event under its session and type. It returns without effect when args
        /// or sender is null, or when eventType is not in the filter set. The per-session
        /// dictionary and the per-type list are created on first use, so callers need no setup.
        /// Each call appends one RelativeTimeData holding the event's offset, duration, value and
        /// logged location.
        /// </summary>
        private void AddToSessionEvents(SessionEvents eventType, DeviceEvent sender, PTDEventArgs args)
        {
            if ((args == null) || (sender == null) || (!_sessionEventsToProcess.Contains(eventType))) { return; }
            // The key is the args' SessionStart, not the time-zone-adjusted start used for sInfo.
            // Lookups by start time elsewhere find these events only when the two values are
            // equal.
            DateTime sessionStartTime = args.SessionStart;
            Dictionary<SessionEvents, List<RelativeTimeData>> eventsForSession;
            // Lazily creates the session's dictionary, so the first event of a session allocates
            // it.
            if (!listOfSessionsEvents.ContainsKey(sessionStartTime))
            {
                eventsForSession = new Dictionary<SessionEvents, List<RelativeTimeData>>();
                listOfSessionsEvents[sessionStartTime] = eventsForSession;
            }
            else
            {
                eventsForSession = listOfSessionsEvents[sessionStartTime];
            }

            // Offset, duration, value and logged location are taken from the event as they are;
            // nothing is converted here.
            RelativeTimeData rtd = new RelativeTimeData(sender.EventRelativeTime, sender.Duration, sender.Value, sender.LocationLogged);
            // Creates the list the first time this type appears for the session.
            if (!eventsForSession.ContainsKey(eventType))
            {
                eventsForSession[eventType] = new List<RelativeTimeData>();
            }
            // Appended at the end, so each list keeps the order in which the processor raised the
            // events.
            eventsForSession[eventType].Add(rtd);
        }

        /// <summary>
        /// Upserts one setting for the session at day. The day's dictionary is created on first
        /// use, then the value is replaced or added. The result is false in every case, so callers
        /// cannot use it to tell whether anything was written.
        /// </summary>
        private bool SetSessionSetting(DateTime day, Settings setting, float value)
        {
            if (!listOfSessionSettings.ContainsKey(day))
            {
                Dictionary<Settings, float> dayDict = new Dictionary<Settings, float>();
                listOfSessionSettings.Add(day, dayDict);
            }
            // The dictionary is certain to exist at this point, either from an earlier call or
            // from the block just above.
            Dictionary<Settings, float> sessionDictSettings = listOfSessionSettings[day];
            if (sessionDictSettings.ContainsKey(setting))
            {
                sessionDictSettings[setting] = value;
            }
            else
            {
                sessionDictSettings.Add(setting, value);
            }

            return false;
        }

        /// <summary>
        /// Negative values are skipped and return false, leaving any earlier value in place. Zero
        /// and positive values are written, so 0 replaces an earlier 5 but -1 does not.
        /// </summary>
        private bool SetSessionSettingIfValueGTEZero(DateTime day, Settings setting, float value)
        {
            if (value < 0)
                return false;

            return SetSessionSetting(day, setting, value);
        }

        /// <summary>
        /// Same upsert as SetSessionSetting, but into the statistics table; it also returns false
        /// every time.
        /// </summary>
        private bool SetSessionStatistic(DateTime day, Statistics statistic, float value)
        {
            if (!listOfSessionStatistics.ContainsKey(day))
            {
                Dictionary<Statistics, float> dayDict = new Dictionary<Statistics, float>();
                listOfSessionStatistics.Add(day, dayDict);
            }
            Dictionary<Statistics, float> sessionDictStatistics = listOfSessionStatistics[day];
            if (sessionDictStatistics.ContainsKey(statistic))
            {
                sessionDictStatistics[statistic] = value;
            }
            else
            {
                sessionDictStatistics.Add(statistic, value);
            }

            return false;
        }

        /// <summary>
        /// Negative guard for statistics; behaves like SetSessionSettingIfValueGTEZero.
        /// </summary>
        private bool SetSessionStatisticIfValueGTEZero(DateTime day, Statistics statistic, float value)
        {
            if (value < 0)
                return false;

            return SetSessionStatistic(day, statistic, value);
        }

        /// <summary>
        /// Subscribes six handlers. Max and min IPAP events feed both the event table and the
        /// periodic series. Blower and connect events go into the event table as BlowerState and
        /// IsMaskConnected. The generic SessionEvent passes straight to AddToSessionEvents with the
        /// type the processor supplies, and EndOfSessionEvent triggers the summary pass. Nothing
        /// here unsubscribes, so the processor's delegates keep this instance reachable.
        /// </summary>
        private void WireEvents(PTDDeviceEventProcessor eventProcessor)
        {

            eventProcessor.MaxIpapPressureAttainedChangeEvent += this.SetMaxAttainedIpapPressurePeriodic;
            eventProcessor.MinIpapPressureAttainedChangeEvent += this.SetMinAttainedIpapPressurePeriodic;
            eventProcessor.BlowerOccuranceEvent += this.State_Blower;
            eventProcessor.ConnectOccuranceEvent += this.State_Connect;
            eventProcessor.SessionEvent += this.AddToSessionEvents;
            eventProcessor.EndOfSessionEvent += this.HandleEndOfSession;
        }

        /// <summary>
        /// Runs once per finished session. It stores the SessionInfo first, then folds in whichever
        /// of the pressure histogram, oximetry histogram and trend summaries the session reports.
        /// Every table is keyed by the time-zone-adjusted start, so all of this session's summary
        /// data lands under one key. The SessionInfo must come first because
        /// IntegrateTrendSummaryCalculations reads sInfo[startTime].Duration, which would throw
        /// KeyNotFoundException otherwise.
        /// </summary>
        private void HandleEndOfSession(AdjustedSessionWrapper tzAdjSession)
        {
            SessionInfo sessionInfo = new SessionInfo(_transportSource, tzAdjSession.Session.TherapyMode, tzAdjSession.Session.DataSource, _serialNumber, tzAdjSession.TimeZoneAdjustedSessionStart, tzAdjSession.Session.Duration,
                                       tzAdjSession.Session.SessionID, tzAdjSession.Session.HasDetailData, tzAdjSession.Session.Prescription, _modelNumber, tzAdjSession.Session.TherapyModeVariant);
            sessionInfo.HasDetailData = tzAdjSession.Session.HasDetailData;
            // SortedList.Add throws ArgumentException if this adjusted start is already present,
            // which aborts the rest of this method for the repeated session.
            sInfo.Add(tzAdjSession.TimeZoneAdjustedSessionStart, sessionInfo);

            if (tzAdjSession.Session.HasPressureHistogram)
            {
                // A fresh calculator for each session, so histogram counts never carry over from
                // one session to the next.
                SessionHistogramCalculations sessionHistogramCalculations = new SessionHistogramCalculations();
                sessionHistogramCalculations.AddSessionForCalculation(tzAdjSession);
                SessionHistogramContainer sessionHistogramCountersAtPressure = sessionHistogramCalculations.SessionHistogramCountersAtPressure;
                // If a pressure histogram is already stored for this start, the call returns false
                // and this one is dropped.
                IntegrateHistogramCalculations(sessionHistogramCountersAtPressure, tzAdjSession.TimeZoneAdjustedSessionStart);
            }

            // The oximetry histogram is handled independently, so a session may have either
            // histogram, both, or neither.
            if (tzAdjSession.Session.HasOximetryHistogram)
            {
                SessionOximetryHistrogramCalculations
                            sessionOximetryHistrogramCalculations =
                            new SessionOximetryHistrogramCalculations();
                // Also a fresh calculator per session, fed the same wrapper as the pressure step.
                sessionOximetryHistrogramCalculations.AddSessionForCalculation(tzAdjSession);
                SessionOximetryHistogramContainer sessionOximetryHistrogramCountersAtSaturationLevel = sessionOximetryHistrogramCalculations.SessionOximetryHistogramCountersAtSaturationLevel;
                IntegrateOximetryHistogramCalculations(sessionOximetryHistrogramCountersAtSaturationLevel, tzAdjSession.TimeZoneAdjustedSessionStart);
            }

            // The flags gate the whole trend block, while the null checks below decide which
            // summaries are actually processed. A session flagged as having a summary whose object
            // is null contributes nothing.
            if (tzAdjSession.Session.HasTherapyDeviceSummary || tzAdjSession.Session.HasOximetrySummary)
            {
                // One calculator serves both summaries, therapy first and oximetry second. Both
                // passes write under the same session key, so any non-negative value from the
                // oximetry pass replaces the therapy pass's value for the same setting or
                // statistic.
                SessionTrendCalculations sessionTrendCalculations = new SessionTrendCalculations();

                if (tzAdjSession.Session.TherapyDeviceSummary != null)
                {
                    sessionTrendCalculations.PerformCalculation(tzAdjSession.Session.TherapyDeviceSummary);
                    IntegrateTrendSummaryCalculations(sessionTrendCalculations.SummaryContainer, tzAdjSession.TimeZoneAdjustedSessionStart);

                    // Written after the integration pass under its own key, and only when the
                    // calculator reports a non-negative value.
                    if (sessionTrendCalculations.LastFlexSetting >= 0f)
                    {
                        // use the last flex setting that the summarization data was built on
                        SetSessionSetting(tzAdjSession.TimeZoneAdjustedSessionStart, Settings.LastFlexSetting, sessionTrendCalculations.LastFlexSetting);
                    }

                    // Same rule as the flex setting: stored only when non-negative, under the
                    // LastHumidifierSetting key.
                    if (sessionTrendCalculations.LastHumidifierSetting >= 0f)
                    {
                        SetSessionSetting(tzAdjSession.TimeZoneAdjustedSessionStart, Settings.LastHumidifierSetting, sessionTrendCalculations.LastHumidifierSetting);
                    }
                }

                if (tzAdjSession.Session.OximetrySummary != null)
                {
                    // The oximetry summary runs through the same calculator and integration path
                    // as the therapy summary.
                    sessionTrendCalculations.PerformCalculation(tzAdjSession.Session.OximetrySummary);
                    IntegrateTrendSummaryCalculations(sessionTrendCalculations.SummaryContainer, tzAdjSession.TimeZoneAdjustedSessionStart);
                }
            }
        }

        /// <summary>
        /// Copies the twelve pressure-histogram counter lists into a new per-session dictionary. It
        /// returns false for a null container, or when the start time already has a histogram, so
        /// the first histogram stored for a session wins. Each SortedList is stored as a reference
        /// rather than a copy, so later changes to the container's lists show up in this table.
        /// </summary>
        private bool IntegrateHistogramCalculations(SessionHistogramContainer histogramCountersAtPressure, DateTime sessionStartTime)
        {
            if (histogramCountersAtPressure == null) { return false; }

            Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCounterAtPressureData>> sessionEventsAtPressureDict;
            // The new dictionary is registered in the table before it is filled. Any later call
            // for the same start hits the else branch.
            if (!sessionEventsAtPressureHistogram.ContainsKey(sessionStartTime))
            {
                sessionEventsAtPressureDict = new Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCounterAtPressureData>>();
                sessionEventsAtPressureHistogram[sessionStartTime] = sessionEventsAtPressureDict;
            }
            else
            {
                return false; //should not add once added
            }

            // Each counter kind gets its own key. A reader using the dictionary indexer with a
            // kind not assigned here gets KeyNotFoundException.
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.Apnea] = histogramCountersAtPressure.apnea;
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.Hypopnea] = histogramCountersAtPressure.hypopnea;
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.FlowLimitation] = histogramCountersAtPressure.flowLimitation;
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.NominalRespiratoryAmplitudHypopnea] = histogramCountersAtPressure.NRAH;

            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.VariableBreathing] = histogramCountersAtPressure.variableBreathing;

            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.SecondsWithSevereSnore] = histogramCountersAtPressure.sevSnore;
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.SecondsWithModerateSnore] = histogramCountersAtPressure.modSnore;
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.SecondsWithMildSnore] = histogramCountersAtPressure.mildSnore;


            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.SecondsAtPressure] = histogramCountersAtPressure.secondsAtPressure;
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.ObstructedAirwayApnea] = histogramCountersAtPressure.obstructedAirwayApnea;

            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.RespiratoryEffortRelatedArousal] = histogramCountersAtPressure.rera;
            sessionEventsAtPressureDict[HistogramCounterAtMeasuredValue.ClearAirwayApnea] = histogramCountersAtPressure.clearAirwayApnea;

            return true;
        }

        /// <summary>
        /// Follows the same rule as the pressure histogram: null or already-present returns false,
        /// and the first stored histogram stays.
        /// </summary>
        private bool IntegrateOximetryHistogramCalculations(SessionOximetryHistogramContainer oximetryHistogramCountersAtSaturationLevel, DateTime sessionStartTime)
        {
            if (oximetryHistogramCountersAtSaturationLevel == null) { return false; }

            Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>> sessionEventsAtO2SaturationDict;
            if (!sessionEventsAtO2SaturationLevelHistogram.ContainsKey(sessionStartTime))
            {
                sessionEventsAtO2SaturationDict = new Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, HistogramCountersAtOxygenSaturationData>>();
                sessionEventsAtO2SaturationLevelHistogram[sessionStartTime] = sessionEventsAtO2SaturationDict;
            }
            else
            {
                return false; //should not add once added
            }

            // The seconds-per-saturation-level list is filed under the SecondsAtPressure key, so
            // readers of the oximetry table must look it up under that key.
            sessionEventsAtO2SaturationDict[HistogramCounterAtMeasuredValue.SecondsAtPressure] = oximetryHistogramCountersAtSaturationLevel.secondsAtOximetryLevel;

            return true;
        }

        /// <summary>
        /// Copies values from a trend summary container into the session's settings and statistics.
        /// Nearly every value goes through the IfValueGTEZero wrappers, so a negative value leaves
        /// any earlier entry untouched instead of writing. Two statistics, TotalHypopneaCount and
        /// PrimaryTotalApneaIndex, are computed from what is already stored, so their position in
        /// this sequence matters. It returns false only for a null container.
        /// </summary>
        private bool IntegrateTrendSummaryCalculations(SummaryContainer sessionTrendContainer, DateTime startTime)
        {
            if (sessionTrendContainer == null) { return false; }

            // Setting and statistic writes are interleaved; the helper's name, not the position,
            // decides which table receives each value.
            SetSessionSettingIfValueGTEZero(startTime, Settings.HumidifierSetting, sessionTrendContainer.humidifierSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.FlexSetting, sessionTrendContainer.flexSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.LastCpapPressureSetting, sessionTrendContainer.lastCpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.LastEpapPressureSetting, sessionTrendContainer.lastEpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.LastIpapPressureSetting, sessionTrendContainer.lastIpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.CpapPressureSetting, sessionTrendContainer.cpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.EpapPressureSetting, sessionTrendContainer.epapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.IpapPressureSetting, sessionTrendContainer.ipapPressureSetting.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageCpap, sessionTrendContainer.averageCpapPressure.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.CpapMaxSetting, sessionTrendContainer.maxCpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.CpapMinSetting, sessionTrendContainer.minCpapPressureSetting.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.NinetyPercentPressureCpap, sessionTrendContainer.ninetyPercentCpapPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.NinetyPercentPressureEpap, sessionTrendContainer.ninetyPercentEpapPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.NinetyPercentPressureIpap, sessionTrendContainer.ninetyPercentIpapPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.VibratorySnoreIndex, sessionTrendContainer.vibratorySnoreIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.FlowLimitationIndex, sessionTrendContainer.flowLimitationIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.MaxLeak, sessionTrendContainer.maxLeak.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.NinetyPercentLeak, sessionTrendContainer.ninetyPercentLeak.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AvgAndRMSLeak, sessionTrendContainer.averageLeak.CurrentValue);
            // Large-leak seconds get an explicit check instead of the wrapper, because two more
            // statistics are derived from the same value.
            if (sessionTrendContainer.secondsOfLargeLeak.CurrentValue >= 0)
            {
                SetSessionStatistic(startTime,
                                    Statistics.LargeLeak,
                                    sessionTrendContainer.secondsOfLargeLeak.CurrentValue);
                // Percentages are derived only for sessions with positive duration. sInfo must
                // already hold this start, which HandleEndOfSession ensures, or the indexer throws
                // KeyNotFoundException.
                if (sInfo[startTime].Duration > TimeSpan.Zero)
                {
                    // Sum of the recorded mask-connected durations stored under this exact start.
                    // It is zero when no connect events were kept under that key.
                    TimeSpan totalConnectTime = GetTotalConnectTime(startTime);

                    // Both percentages receive the large-leak seconds and the connect time in
                    // seconds; for example, 2 h 30 min of connect time is passed as 9000.
                    float maskFitPercentage = SummarizationCalculations.GetMaskFitPercentage(sessionTrendContainer.secondsOfLargeLeak.CurrentValue, (float)totalConnectTime.TotalSeconds);
                    SetSessionStatistic(startTime, Statistics.MaskFitPercentage, maskFitPercentage);

                    float largeLeakPercentage = SummarizationCalculations.GetLargeLeakPercentage(sessionTrendContainer.secondsOfLargeLeak.CurrentValue, (float)totalConnectTime.TotalSeconds);
                    SetSessionStatistic(startTime, Statistics.PercentOfReportedMaskOffTimeThatWasLargeLeakTime, largeLeakPercentage);
                }
            }
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfVariableBreathing, sessionTrendContainer.secondsOfVariableBreathing.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfPeriodicBreathing, sessionTrendContainer.secondsOfPeriodicBreathing.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.CpapMaxSummary, sessionTrendContainer.maxTitratedCpapPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.EpapMaxSummary, sessionTrendContainer.maxTitratedEpapPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.IpapMaxSummary, sessionTrendContainer.maxTitratedIpapPressure.CurrentValue);

            //Titrated EPAP Event
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.TitratedEPAPMinimumValue, sessionTrendContainer.minTitratedEpapPressure.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.TitratedIPAPMinimumValue, sessionTrendContainer.minTitratedIpapPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfApnea, sessionTrendContainer.secondsOfApnea.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfObstructedAirwayApnea, sessionTrendContainer.secondsOfObstructedAirwayApnea.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfClearAirwayApnea, sessionTrendContainer.secondsOfClearAirwayApnea.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.EpapMinSetting, sessionTrendContainer.minEpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.IpapMaxSetting, sessionTrendContainer.maxIpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.IpapMinSetting, sessionTrendContainer.minIpapPressureSetting.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.PeakFlow, sessionTrendContainer.peakFlow.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.PercentOfReportedMaskOffTimeThatWasPeriodicBreathing, sessionTrendContainer.pctNightPB.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.PercentOfReportedMaskOffTimeThatWasVariableBreathing, sessionTrendContainer.pctNightVB.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.PercentOfReportedMaskOffTimeThatWasCsr, sessionTrendContainer.pctNightCSR.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageBreathRate, sessionTrendContainer.breathRate.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.TotalApneaCount, sessionTrendContainer.apneaCount.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AvgDevelopedIPAP, sessionTrendContainer.avgPeakIpap.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageEpap, sessionTrendContainer.avgEpap.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageMinuteVentilation, sessionTrendContainer.avgMinuteVent.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageIpap, sessionTrendContainer.avgIpap.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AvgPatientTriggeredBreaths, sessionTrendContainer.pctTrigBreaths.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.RespiratoryEffortRelatedArousalIndex, sessionTrendContainer.reraIndex.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AvgPressureSupport, sessionTrendContainer.avgPressureSupport.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.NinetyPercentPressureSupport, sessionTrendContainer.ninetyPercentPressureSupport.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.EpapCurrentMaxSetting, sessionTrendContainer.maxEpapPressureSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.PressureMax, sessionTrendContainer.maxPressureSetting.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.PressureSupportMinSetting, sessionTrendContainer.minPressureSupportSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.PressureSupportMaxSetting, sessionTrendContainer.maxPressureSupportSetting.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.PressureSupportSetting, sessionTrendContainer.pressureSupportSetting.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.BreathRateSetting, sessionTrendContainer.breathRateSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.TargetTidalVolumeSetting, sessionTrendContainer.targetTidalVolumeSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.AvapsRateSetting, sessionTrendContainer.avapsRateSetting.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.HypopneaIndex, sessionTrendContainer.hypopneaIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.ClearAirwayHypopneaIndex, sessionTrendContainer.clearAirwayHypopneaIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.ObstructiveAirwayHypopneaIndex, sessionTrendContainer.obstructedAirwayHypopneaIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.LargeLeakAHIndex, sessionTrendContainer.largeLeakAHIndex.CurrentValue);

            // Placed after the statistics written above so the calculation sees them; moving it
            // earlier would hand it a dictionary with fewer entries. The table exists here only if
            // some earlier statistic was written for this start.
            if (listOfSessionStatistics.ContainsKey(startTime))
            {
                Dictionary<Statistics, float> statisticsList = listOfSessionStatistics[startTime];
                float totalHypopnea = SummarizationCalculations.GetTotalHypopnea(statisticsList);
                // A negative result from the calculation is not stored.
                SetSessionStatisticIfValueGTEZero(startTime, Statistics.TotalHypopneaCount, totalHypopnea);
            }

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.ClearAirwayApneaIndex, sessionTrendContainer.clearAirwayApneaIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.ObstructiveAirwayApneaIndex, sessionTrendContainer.obstructedAirwayApneaIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.ApneaIndex, sessionTrendContainer.apneaIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.NominalRespiratoryAmplitudeHypopneaIndex, sessionTrendContainer.nrahIndex.CurrentValue);
            // Same pattern for the GetAHI result, placed now that the apnea index statistics above
            // are also stored.
            if (listOfSessionStatistics.ContainsKey(startTime))
            {
                Dictionary<Statistics, float> statisticsList = listOfSessionStatistics[startTime];
                float ahi = SummarizationCalculations.GetAHI(statisticsList);
                SetSessionStatisticIfValueGTEZero(startTime, Statistics.PrimaryTotalApneaIndex, ahi);


            }
            // Taken directly from the container, separately from the PrimaryTotalApneaIndex
            // computed just above.
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.TotalApneaHypopneaIndex, sessionTrendContainer.obstructedBreathingIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.TitratedAPAPMinimumPressure, sessionTrendContainer.minAPAPpressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.VariableBreathingIndex, sessionTrendContainer.variableBreathingIndex.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageExhaledTidalVolume, sessionTrendContainer.avgExhaledTidalVolume.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageTitTot, sessionTrendContainer.avgTitTot.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.MinimumHeartRate, sessionTrendContainer.minHeartRate.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.MaximumHeartRate, sessionTrendContainer.maxHeartRate.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageHeartRate, sessionTrendContainer.avgHeartRate.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.MinimumO2Sat, sessionTrendContainer.minO2Saturation.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.MaximumO2Sat, sessionTrendContainer.maxO2Saturation.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageO2Sat, sessionTrendContainer.avgO2Saturation.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsAtDesaturation88AndBelow, sessionTrendContainer.secondsAtDesaturation88AndBelow.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfExcessivePressure, sessionTrendContainer.secondsOfExcessivePressure.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.RepresentativeMaxExhaledTidalVolume, sessionTrendContainer.representativeMaxExhaledTidalVolume.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.RepresentativeMinExhaledTidalVolume, sessionTrendContainer.representativeMinExhaledTidalVolume.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageUnintendedLeak, sessionTrendContainer.averageUnintendedLeak.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.AutoCheckStatsCapable, sessionTrendContainer.autoCheckStatsCapable.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.DominantHumidificationMethodSetting, sessionTrendContainer.dominantHumidificationMethodSetting.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageAmbientHumidity, sessionTrendContainer.avgAmbientHumidity.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageAmbientTemperatureCelcius, sessionTrendContainer.avgAmbientTemperatureCelcius.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageHeatedTubeSetting, sessionTrendContainer.avgHeatedTubeSetting.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageHumidifierSetting, sessionTrendContainer.avgHumidifierSetting.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.AverageHumidityLevelSetting, sessionTrendContainer.avgHumidityLevelSetting.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfClassicHumidification, sessionTrendContainer.secondsOfClassicHumidification.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfSystemOneHumidification, sessionTrendContainer.secondsOfSystemOneHumidification.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfHeatedTubeHumidification, sessionTrendContainer.secondsOfHeatedTubeHumidification.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfPassoverHumidification, sessionTrendContainer.secondsOfPassoverHumidification.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfDisconnectedHumidification, sessionTrendContainer.secondsOfDisconnectedHumidification.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.SecondsOfErrorHumidifcation, sessionTrendContainer.secondsOfErrorHumidifcation.CurrentValue);


            SetSessionStatisticIfValueGTEZero(startTime, Statistics.LastCpapPressure, sessionTrendContainer.lastCpapPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.LastEZStartMaxPressure, sessionTrendContainer.lastEZStartMaxPressure.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.HumidifierSettingVaries, sessionTrendContainer.humidifierSettingVaries.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.HumidityLevelSettingVaries, sessionTrendContainer.humidityLevelSettingVaries.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.HeatedTubeSettingVaries, sessionTrendContainer.heatedTubeSettingVaries.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.InspiratoryTimeSetting, sessionTrendContainer.inspiratoryTimeSetting.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.OpeningAdaptiveThresholdPressure, sessionTrendContainer.openingAdaptiveThresholdPressure.CurrentValue);

            SetSessionSettingIfValueGTEZero(startTime, Settings.LastHumidificationMethodSetting, sessionTrendContainer.lastHumidificationMethodSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.LastHumidityLevelSetting, sessionTrendContainer.lastHumidityLevelSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.LastHeatedTubeSetting, sessionTrendContainer.lastHeatedTubeSetting.CurrentValue);
            SetSessionSettingIfValueGTEZero(startTime, Settings.GPAPActive, sessionTrendContainer.gpapActive.CurrentValue);

            SetSessionStatisticIfValueGTEZero(startTime, Statistics.PatientDiscoCount, sessionTrendContainer.patientDiscoCount.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.HighPressure, sessionTrendContainer.highPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.LowPressure, sessionTrendContainer.lowPressure.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.LowMinuteVent, sessionTrendContainer.lowMinuteVent.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.ApneaAlarm, sessionTrendContainer.apneaAlarm.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.LowPressureSupport, sessionTrendContainer.lowPressureSupport.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.LowTidalVolume, sessionTrendContainer.lowTidalVolume.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.RampActivation, sessionTrendContainer.rampActivation.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.CSR, sessionTrendContainer.csr.CurrentValue);
            SetSessionStatisticIfValueGTEZero(startTime, Statistics.O2Desaturation, sessionTrendContainer.o2DesaturationCount.CurrentValue);

            // Returns true whenever the container is non-null; the individual writes report
            // nothing back.
            return true;
        }

        /// <summary>
        /// Handles MaxIpapPressureAttainedChangeEvent. It records the event in the event table,
        /// then adds it to the max-IPAP periodic series in two-minute slots (2 × 60 × 1000 = 120000
        /// ms).
        /// </summary>
        private void SetMaxAttainedIpapPressurePeriodic(DeviceEvent sender, PTDEventArgs args)
        {
            AddToSessionEvents(SessionEvents.MaxAttainedIpapPressure, sender, args);
            AddDurationDataAsPeriodicDataToListSafely(maxIpapPressurePeriodic, 2 * 60 * 1000, sender, args);
        }

        /// <summary>
        /// Mirror of the max handler for MinIpapPressureAttainedChangeEvent, writing to the minimum
        /// series with the same 120000 ms period.
        /// </summary>
        private void SetMinAttainedIpapPressurePeriodic(DeviceEvent sender, PTDEventArgs args)
        {
            AddToSessionEvents(SessionEvents.MinAttainedIpapPressure, sender, args);
            AddDurationDataAsPeriodicDataToListSafely(minIpapPressurePeriodic, 2 * 60 * 1000, sender, args);
        }

        /// <summary>
        /// Blower state events are filed as BlowerState; that type is in the filter set, so they
        /// are kept.
        /// </summary>
        private void State_Blower(DeviceEvent sender, PTDEventArgs args)
        {
            AddToSessionEvents(SessionEvents.BlowerState, sender, args);
        }

        /// <summary>
        /// Mask connect events are filed as IsMaskConnected; their durations later feed
        /// GetTotalConnectTime.
        /// </summary>
        private void State_Connect(DeviceEvent sender, PTDEventArgs args)
        {
            AddToSessionEvents(SessionEvents.IsMaskConnected, sender, args);
        }

        /// <summary>
        /// Adds up the Duration of every IsMaskConnected occurrence stored under startTime. It
        /// returns TimeSpan.Zero when the session or the event type has no entries. For example,
        /// occurrences of 2 h and 30 min give 2 h 30 min.
        /// </summary>
        private TimeSpan GetTotalConnectTime(DateTime startTime)
        {
            TimeSpan connectDuration = new TimeSpan();

            if (listOfSessionsEvents != null && listOfSessionsEvents.ContainsKey(startTime) && listOfSessionsEvents[startTime].ContainsKey(SessionEvents.IsMaskConnected))
            {
                foreach (RelativeTimeData rtd in listOfSessionsEvents[startTime][SessionEvents.IsMaskConnected])
                {
                    connectDuration += rtd.Duration;
                }
            }

            return connectDuration;
        }

        /// <summary>
        /// Returns the internal SortedList itself, typed as IDictionary. Changes made through it
        /// alter this object's state, and enumeration runs in ascending start order.
        /// </summary>
        public IDictionary<DateTime, SessionInfo> GetSessionInfo()
        {
            return sInfo;
        }

        /// <summary>
        /// Two-level lookup. It returns false with eventData set to null if either the session or
        /// the event type is missing; otherwise it returns the stored list itself, in arrival
        /// order.
        /// </summary>
        public bool GetSummarizedEventData(DateTime sessionStartTime, SessionEvents eventType, out List<RelativeTimeData> eventData)
        {
            eventData = null;
            Dictionary<SessionEvents, List<RelativeTimeData>> sessionData;
            List<RelativeTimeData> d;
            if (listOfSessionsEvents.TryGetValue(sessionStartTime, out sessionData) && sessionData.TryGetValue(eventType, out d))
            {
                eventData = d;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses a store by runtime type: the first field whose type is SortedList&lt;DateTime,
        /// Dictionary&lt;T, U&gt;&gt; is returned. T and U must match one field exactly; for
        /// example, Statistics with float yields the statistics table and Settings with float
        /// yields the settings table. The two histogram tables differ only in their value list
        /// type. For any other pair every as-cast yields null, and so does the method.
        /// </summary>
        private SortedList<DateTime, Dictionary<T, U>> GetDictionaryMemberForSpecificTypes<T, U>()
        {
            SortedList<DateTime, Dictionary<T, U>> retval = listOfSessionsEvents as SortedList<DateTime, Dictionary<T, U>> ??
                                                            listOfSessionStatistics as SortedList<DateTime, Dictionary<T, U>> ??
                                                            listOfSessionSettings as SortedList<DateTime, Dictionary<T, U>> ??
                                                            sessionEventsAtPressureHistogram as SortedList<DateTime, Dictionary<T, U>> ??
                                                            sessionEventsAtO2SaturationLevelHistogram as SortedList<DateTime, Dictionary<T, U>>;
            return retval;
        }

        /// <summary>
        /// Returns the session's dictionary from the store matching T and U, or null when that
        /// store has nothing for sessionStartTime. If no store matches T and U, dictionaryData is
        /// null and ContainsKey throws NullReferenceException. The returned dictionary is the
        /// stored one, not a copy.
        /// </summary>
        public Dictionary<T, U> GetDictionaryOfSummarizedData<T, U>(DateTime sessionStartTime)
        {
            SortedList<DateTime, Dictionary<T, U>> dictionaryData = GetDictionaryMemberForSpecificTypes<T, U>();

            if (!dictionaryData.ContainsKey(sessionStartTime))
            {
                return null;
            }
            return dictionaryData[sessionStartTime];
        }

        /// <summary>
        /// Returns null when no min-IPAP block exists for this start. Otherwise it returns the
        /// internal list of blocks, in the order they were created.
        /// </summary>
        public List<RelativeTimePeriodicData> GetListOfMinIpapPressures(DateTime sessionStartTime)
        {
            if (!minIpapPressurePeriodic.ContainsKey(sessionStartTime))
            {
                return null;
            }
            return minIpapPressurePeriodic[sessionStartTime];
        }

        /// <summary>
        /// Returns null when no max-IPAP block exists for this start. Otherwise it returns the
        /// internal list of blocks, in creation order.
        /// </summary>
        public List<RelativeTimePeriodicData> GetListOfMaxIpapPressures(DateTime sessionStartTime)
        {
            if (!maxIpapPressurePeriodic.ContainsKey(sessionStartTime))
            {
                return null;
            }

            return maxIpapPressurePeriodic[sessionStartTime];
        }
    }
}
