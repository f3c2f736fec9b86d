/*
 * Turns the device event logs of a set of therapy sessions into session-level events and per-day
 * summaries for a query date range. The constructor builds a lookup from packed category/subtype
 * codes to SessionEvents values. Process then walks each session in stored order. It first
 * dispatches every logged device event through FireEventForDeviceEvent, then splits the session's
 * duration at midnights and collects the in-range slices, with their connect time, into
 * PTDEndOfDayArgs. Session start times pass through the converter delegate before any splitting,
 * so day boundaries are midnights of the converted clock. Process stores the range in startDay and
 * endDay for GetDayAndDurationPairsForEvent, and SessionStorage must be set before Process runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Events;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

#endregion

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// This class is for processing DeviceEvents from a PTD to 
    /// SessionEvents in PSTD 
    /// </summary>
    internal sealed class PTDDeviceEventProcessor
    {
        #region Delegates

        /// <summary>
        /// Signature shared by the blower, connect and both IPAP attained events, which carry the
        /// raw device event without a mapped SessionEvents value.
        /// </summary>
        internal delegate void PTDEventHandler(DeviceEvent sender, PTDEventArgs eventArgs);

        /// <summary>
        /// Used by SessionEvent; the first argument is the value found in the code map for the
        /// device event passed as sender.
        /// </summary>
        internal delegate void SessionEventHandler(SessionEvents sessionEvent, DeviceEvent sender, PTDEventArgs eventArgs);

        internal delegate void EndOfDayEventHandler(PTDEndOfDayArgs eventArgs);

        internal delegate void EndOfSessionEventHandler(AdjustedSessionWrapper adjustedSessionWrapper);

        #endregion

        #region Declarations

        /// <summary>
        /// Enumerated by Process in stored order. End-of-day grouping merges only consecutive
        /// slices on the same date, so this order decides how days are batched.
        /// </summary>
        private readonly TherapySessions processingSessions;
        /// <summary>
        /// Applied to each session's start time. Every event time and day boundary is computed from
        /// the converted start, so all day splitting happens on the converted clock.
        /// </summary>
        private readonly PTDSummarizer.DateWSleepZone dateConverter;
        /// <summary>
        /// Keys pack the device event category into the high byte and the subtype into the low
        /// byte; for example, category 3 with subtype 5 gives 0x0305. Filled once by
        /// InitializeEventMap and read by FireEventForDeviceEvent.
        /// </summary>
        private Dictionary<ushort, SessionEvents> _eventTypeSubTypeToSessionEvent;
        /// <summary>
        /// Query range bounds. Both stay MinValue until Process validates and stores them;
        /// GetDayAndDurationPairsForEvent filters event slices against them.
        /// </summary>
        private DateTime startDay = DateTime.MinValue;
        private DateTime endDay = DateTime.MinValue;

        #endregion

        #region Public Properties

        /// <summary>
        /// Process queries this for each session's Connect intervals, so it has to be assigned
        /// before Process is called with any sessions present.
        /// </summary>
        public SessionSummarization SessionStorage { get; set; }

        #endregion

        #region Constructor

        public PTDDeviceEventProcessor(TherapySessions sessions, PTDSummarizer.DateWSleepZone dateConverterDelegate)
        {
            processingSessions = sessions;
            dateConverter = dateConverterDelegate;
            // Built here so the lookup is complete before any event can be dispatched.
            InitializeEventMap();
        }
        #endregion

        #region Event Mapping
        /// <summary>
        /// Registers every category/subtype pair that is forwarded through SessionEvent. Several
        /// pairs map to the same SessionEvents value, such as the generic Event. That is allowed
        /// because only keys must be unique; a repeated key would make Dictionary.Add throw during
        /// construction.
        /// </summary>
        private void InitializeEventMap()
        {
            _eventTypeSubTypeToSessionEvent = new Dictionary<ushort, SessionEvents>();

            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.ClimateSetting, SessionEvents.ClimateSettingsChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.DaylightSavingsTime, SessionEvents.DaylightSaveTimeChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.DisplayBrightness, SessionEvents.DisplayBrightnessChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.HeatedHumidifierSetting, SessionEvents.HumidifierSettingChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.HeatedTubingSetting, SessionEvents.HeatedTubingSettingChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.RampMaxPressureSetting, SessionEvents.RampMaxPressureSettingChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.RampSetting, SessionEvents.RampSettingChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.ReliefSetting, SessionEvents.ReliefSettingChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.SmartRampOnOff, SessionEvents.SmartRampOnOffChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.SettingsChangeEvents, SettingsChangeEventType.SleepTimeSoundSetting, SessionEvents.SleepTimeSoundSettingChange);

            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressureChangeEvents, PressureChangeEventType.CPpress, SessionEvents.LargePressureChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressureChangeEvents, PressureChangeEventType.IPAPpress, SessionEvents.LargeIpapPressureChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressureChangeEvents, PressureChangeEventType.MaxPressAttained, SessionEvents.MaxPressureAttained);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressureChangeEvents, PressureChangeEventType.MinIPAPpress, SessionEvents.PressureChangeOverInterval);

            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Active_SessionStart, SessionEvents.ActiveSessionStart);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.InactiveSessionStop, SessionEvents.InactiveSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Bilevel_Turnon, SessionEvents.BilevelTurnon);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.NormalInhaleLeak, SessionEvents.NormalInhaleLeak);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.LargeInhaleLeak, SessionEvents.LargeInhaleLeak);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.ActiveSegment, SessionEvents.ActiveSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.AlarmEvent, SessionEvents.Event);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.SessionRunning, SessionEvents.Event);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.SessionStopped, SessionEvents.Event);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Flex1comfortConfig, SessionEvents.Flex1ComfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Flex2comfortConfig, SessionEvents.Flex2ComfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Flex3comfortConfig, SessionEvents.Flex3ComfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Flex4comfortConfig, SessionEvents.Flex4ComfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Flex5comfortConfig, SessionEvents.Flex5ComfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Flex6comfortConfig, SessionEvents.Flex6ComfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Flex8comfortConfig, SessionEvents.Flex8ComfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Preset1comfortConfig, SessionEvents.Preset1comfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Preset2comfortConfig, SessionEvents.Preset2comfortConfig);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.EmptyTankShutdown, SessionEvents.EmptyTankActiveTime);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.FlexLevelChange, SessionEvents.FlexLevelChange);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.HypoApnea, SessionEvents.HypopneaSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.Climate9Update, SessionEvents.Climate9Update);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.ResetAHIvalue, SessionEvents.ResetAHIvalue);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.ApneaAndRespGap, SessionEvents.ApneaAndRespGap);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.SleepTimeSoundOccurrence, SessionEvents.SleepTimeSoundOccurance);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.ReiEvent, SessionEvents.ReiSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.EventSummary, SessionEvents.Event);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.ObstructApnea, SessionEvents.ObstructiveApnea);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.NormalExhaleLeak, SessionEvents.NormalExhalationLeak);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.LargeExhaleLeak, SessionEvents.LargeExhalationLeak);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.TherapyEventsWithNoDuration, TherapyEventType.TubeDisconnect, SessionEvents.TubeDisconnect);

            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressurePointEvent, PressurePointEventType.RampStartPressurePoint, SessionEvents.RampStartPressurePoint);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressurePointEvent, PressurePointEventType.RampManualPressurePoint, SessionEvents.RampManualPressurePoint);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressurePointEvent, PressurePointEventType.SleepTimeSoundOccurencePressurePoint, SessionEvents.SleepTimeSoundOccurancePressurePoint);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressurePointEvent, PressurePointEventType.SmartRampExitPressurePoint, SessionEvents.SmartRampExitPressurePoint);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressurePointEvent, PressurePointEventType.RampEndPressurePoint, SessionEvents.RampEndPressurePoint);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.PressurePointEvent, PressurePointEventType.Climate9PressurePresent, SessionEvents.Climate9PressurePresent);

            MapTypeSubTypeToSessionEvent(DeviceEventCategory.FlowEvents, FlowEventType.LargeInhaleLeak, SessionEvents.LargeInhaleLeakBegin);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.FlowEvents, FlowEventType.Ipap, SessionEvents.IpapFlowBegin);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.FlowEvents, FlowEventType.LargeExhaleLeak, SessionEvents.LargeExhaleLeakBegin);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.FlowEvents, FlowEventType.NormalInhaleLeak, SessionEvents.NormalInhaleLeakBegin);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.FlowEvents, FlowEventType.NormalExhaleLeak, SessionEvents.NormalExhaleLeakBegin);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.FlowEvents, FlowEventType.Epap, SessionEvents.EpapFlowBegin);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.FlowEvents, FlowEventType.Depressurized_SmartRamp, SessionEvents.DepressurizedSmartRamp);


            // These share SessionEvents values with some no-duration therapy entries above. The
            // different category byte keeps their keys apart.
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.DurationBasedTherapyEvent, DurationBasedTherapyEventType.ActiveSegment, SessionEvents.ActiveSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.DurationBasedTherapyEvent, DurationBasedTherapyEventType.EmptyTankActiveTime, SessionEvents.EmptyTankActiveTime);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.DurationBasedTherapyEvent, DurationBasedTherapyEventType.InactiveSegment, SessionEvents.InactiveSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.DurationBasedTherapyEvent, DurationBasedTherapyEventType.RampSegment, SessionEvents.RampSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.DurationBasedTherapyEvent, DurationBasedTherapyEventType.ReiSegment, SessionEvents.ReiSegment);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.DurationBasedTherapyEvent, DurationBasedTherapyEventType.RiseEnableTime, SessionEvents.RiseEnableTime);
            MapTypeSubTypeToSessionEvent(DeviceEventCategory.DurationBasedTherapyEvent, DurationBasedTherapyEventType.RunSegment, SessionEvents.RunSegment);
        }

        /// <summary>
        /// Builds the packed key by shifting the category into the high byte, OR-ing in the subtype
        /// and truncating to 16 bits. Keys therefore stay distinct only while category values fit
        /// in one byte.
        /// </summary>
        private void MapTypeSubTypeToSessionEvent(ushort deviceEventType, byte deviceEventSubType, SessionEvents eventType)
        {
            _eventTypeSubTypeToSessionEvent.Add((ushort)((deviceEventType << 8) | deviceEventSubType), eventType);
        }

        /// <summary>
        /// Each typed overload takes one subtype enum, casts both values and delegates to the
        /// ushort/byte overload, so InitializeEventMap can pass enum members directly.
        /// </summary>
        private void MapTypeSubTypeToSessionEvent(DeviceEventCategory deviceEventType, SettingsChangeEventType deviceEventSubType, SessionEvents eventType)
        {
            MapTypeSubTypeToSessionEvent((ushort)deviceEventType, (byte)deviceEventSubType, eventType);
        }

        private void MapTypeSubTypeToSessionEvent(DeviceEventCategory deviceEventType, PressureChangeEventType deviceEventSubType, SessionEvents eventType)
        {
            MapTypeSubTypeToSessionEvent((ushort)deviceEventType, (byte)deviceEventSubType, eventType);
        }

        private void MapTypeSubTypeToSessionEvent(DeviceEventCategory deviceEventType, TherapyEventType deviceEventSubType, SessionEvents eventType)
        {
            MapTypeSubTypeToSessionEvent((ushort)deviceEventType, (byte)deviceEventSubType, eventType);
        }

        private void MapTypeSubTypeToSessionEvent(DeviceEventCategory deviceEventType, PressurePointEventType deviceEventSubType, SessionEvents eventType)
        {
            MapTypeSubTypeToSessionEvent((ushort)deviceEventType, (byte)deviceEventSubType, eventType);
        }

        private void MapTypeSubTypeToSessionEvent(DeviceEventCategory deviceEventType, FlowEventType deviceEventSubType, SessionEvents eventType)
        {
            MapTypeSubTypeToSessionEvent((ushort)deviceEventType, (byte)deviceEventSubType, eventType);
        }

        private void MapTypeSubTypeToSessionEvent(DeviceEventCategory deviceEventType, DurationBasedTherapyEventType deviceEventSubType, SessionEvents eventType)
        {
            MapTypeSubTypeToSessionEvent((ushort)deviceEventType, (byte)deviceEventSubType, eventType);
        }
        #endregion

        #region Events

        /// <summary>
        /// Blower, connect and the two IPAP attained events are raised for the four
        /// category/subtype pairs that FireEventForDeviceEvent tests before the map lookup; those
        /// pairs never reach SessionEvent.
        /// </summary>
        public event PTDEventHandler BlowerOccuranceEvent;

        public event PTDEventHandler ConnectOccuranceEvent;

        public event PTDEventHandler MaxIpapPressureAttainedChangeEvent;

        public event PTDEventHandler MinIpapPressureAttainedChangeEvent;

        /// <summary>
        /// Raised for every device event whose packed code is in the map, with the mapped
        /// SessionEvents value as first argument.
        /// </summary>
        public event SessionEventHandler SessionEvent;

        /// <summary>
        /// This event is fired once for each day when all the events for the particular day, that originated on the source day, have been processed.
        /// </summary>
        public event EndOfDayEventHandler EndOfDayEvent;

        /// <summary>
        /// This event is fired once for each session when all the events for the particular session, have been processed.
        /// </summary>
        public event EndOfSessionEventHandler EndOfSessionEvent;

        #endregion

        #region Processing
        /// <summary>
        /// This takes the sessions in a therapy session file and processes the PTD events into PSTD Session Events and dispatches events with readable arguments. 
        /// </summary>
        /// <param name="start"> The start date of the Server Query</param>
        /// <param name="end"> The end date of the Server Query</param>
        public void Process(DateTime start, DateTime end)
        {
            // Nothing is processed, and no end-of-day or end-of-session event fires, when either
            // bound is MinValue, the range is reversed or there are no sessions.
            if (start == DateTime.MinValue ||
                end == DateTime.MinValue ||
                start > end || processingSessions.Count == 0)
                return;

            // Stored in fields because GetDayAndDurationPairsForEvent, reached through
            // ProcessSessionForEvents, filters event slices against them.
            startDay = start;
            endDay = end;

            // prevDay and dayArgs live across sessions, so slices from consecutive sessions on the
            // same date accumulate into one PTDEndOfDayArgs.
            var prevDay = DateTime.MinValue;
            PTDEndOfDayArgs dayArgs = null;
            var connectTime = TimeSpan.Zero;
            var glomConnectTime = TimeSpan.Zero;

            foreach (var session in processingSessions)
            {
                var tzAdjustedSession = new AdjustedSessionWrapper(session, dateConverter);

                var sessionStart = dateConverter(session.SessionStartTime);
                var sessionDur = session.Duration;
                var sessionDurLeft = sessionDur;
                var sessionProgress = sessionStart;

                // Runs before the Connect query below and dispatches every event of the session,
                // even when none of the session's day slices fall in the range.
                ProcessSessionForEvents(tzAdjustedSession, sessionStart);

                List<RelativeTimeData> connectTimesInSession = null;
                // A null list means no Connect data; connect durations then stay zero for every
                // slice of this session.
                SessionStorage.GetSummarizedEventData(tzAdjustedSession.TimeZoneAdjustedSessionStart,
                    SessionEvents.Connect, out connectTimesInSession);


                // Splits the session at midnights. A session starting at 22:00 and lasting 5h
                // yields a 2h slice on its start date and a 3h slice on the next date. A
                // zero-length session produces no slices but still raises end-of-session.
                while (sessionDurLeft > TimeSpan.Zero)
                {
                    var oldDay = prevDay;

                    prevDay = sessionProgress.Date;
                    var endOfDay = prevDay + TimeSpan.FromDays(1);
                    var durationForTheDay = endOfDay < (sessionProgress + sessionDurLeft)
                                                ? endOfDay - sessionProgress
                                                : sessionDurLeft;

                    // Because && binds before ||, a slice is kept when it starts before startDay
                    // but runs past it, or when it starts within [startDay, endDay). Slices
                    // starting at or after endDay are dropped, although prevDay has already moved
                    // to their date.
                    if (sessionProgress < startDay &&
                        (sessionProgress + durationForTheDay) > startDay ||
                        (sessionProgress >= startDay && sessionProgress < endDay))
                    {

                        // A date change against the previous slice closes the pending day. Only
                        // slices that arrive consecutively are merged, so sessions out of date
                        // order can raise more than one end-of-day event for the same date.
                        if (dayArgs != null && oldDay != prevDay)
                        {
                            OnEndOfDayEvent(dayArgs);
                            dayArgs = null;
                        }

                        if (dayArgs == null)
                            dayArgs = new PTDEndOfDayArgs();

                        // Both totals are reset per slice because DetermineConnectTimeOfSession
                        // adds to its ref arguments rather than assigning them.
                        connectTime = TimeSpan.Zero;
                        glomConnectTime = TimeSpan.Zero;
                        if (connectTimesInSession != null)
                        {
                            DetermineConnectTimeOfSession(ref connectTime, ref glomConnectTime,  connectTimesInSession,
                                sessionStart, prevDay, endOfDay);
                        }

                        dayArgs.Day = prevDay;

                        // glomConnectTime is the whole session's connect total, so it repeats
                        // unchanged on each day slice of that session; connectTime holds only the
                        // part inside this day.
                        var pair = new TherapySessionAndDurationPair(tzAdjustedSession, connectTime, glomConnectTime, durationForTheDay, sessionStart);

                        dayArgs.SessionsWithDayInclusiveDurations.Add(pair);
                    }

                    // Every slice after the first starts at midnight, so only a session's first
                    // slice can begin mid-day.
                    sessionDurLeft -= durationForTheDay;
                    sessionProgress = endOfDay;
                   
                }

                // Raised for each session, whether or not it had in-range slices. It fires before
                // the end-of-day event for the session's last day, which stays pending until a
                // later date appears or Process ends.
                OnEndOfSessionEvent(tzAdjustedSession);
            }

            // Flushes the last pending day, which no later date change would close.
            if (dayArgs != null)
            {
                OnEndOfDayEvent(dayArgs);
                dayArgs = null;
            }
        }

        /// <summary>
        /// End of day event being fired when the day is complete 
        /// </summary>
        /// <param name="args">
        /// The sessions and durations collected for the completed day
        /// </param>
        private void OnEndOfDayEvent(PTDEndOfDayArgs args)
        {
            // When no handler is attached, the collected day is discarded.
            if (EndOfDayEvent != null)
                EndOfDayEvent(args);
        }

        private void OnEndOfSessionEvent(AdjustedSessionWrapper args)
        {
            if (EndOfSessionEvent != null)
                EndOfSessionEvent(args);
        }

        /// <summary>
        /// Adds to connectDayDuration the part of each connect interval that overlaps [currentDay,
        /// nextDay), and adds every interval's full length to totalConnect regardless of day.
        /// Intervals are placed on the clock by adding their relative time to the converted session
        /// start. Example: a connect at 23:00 on day D lasting 2h adds 1h through the last branch
        /// for day D, and 1h through the middle branch for day D+1; totalConnect grows by 2h in
        /// each call.
        /// </summary>
        private static void DetermineConnectTimeOfSession(ref TimeSpan connectDayDuration, ref TimeSpan totalConnect, List<RelativeTimeData> sessionConnectTimes,
            DateTime sessionStart, DateTime currentDay, DateTime nextDay)
        {
            // An interval that starts before the day and ends at or after nextDay counts as a full
            // 24 hours. One ending exactly at currentDay, or starting exactly at nextDay, adds
            // nothing to the day.
            foreach (RelativeTimeData connectTime in sessionConnectTimes)
            {
                DateTime connect = sessionStart + connectTime.RelativeTime;
                DateTime disconnect = sessionStart + connectTime.RelativeTime + connectTime.Duration;
                // Counted before any overlap test, so intervals wholly outside the day still add
                // to the total.
                totalConnect = totalConnect + (disconnect - connect);
                //if connect within day
                if (connect >= currentDay && disconnect <= nextDay)
                    connectDayDuration += connectTime.Duration;
                //if connect before day and disconnect within day
                else if (connect < currentDay && disconnect > currentDay)
                {
                    //if disconnect before next day
                    if (disconnect < nextDay)
                        connectDayDuration += disconnect - currentDay;
                    else
                        connectDayDuration += TimeSpan.FromDays(1); // spans 24 hour day
                }
                //if connect within day and disconnect in next day
                else if (disconnect > nextDay && connect < nextDay)
                    connectDayDuration += nextDay - connect;

            }
        }

        #region Inner Processing

        /// <summary>
        /// Dispatches each logged event once, with the day slices it covers. Pressure-point events
        /// get a single zero-length slice on their own date with no range check. Other events are
        /// split by GetDayAndDurationPairsForEvent, so a zero-length or out-of-range event is still
        /// dispatched, with an empty slice array.
        /// </summary>
        private void ProcessSessionForEvents(AdjustedSessionWrapper tzAdjustedSession, DateTime sessionStart)
        {
            foreach (var e in tzAdjustedSession.Session.EventLog)
            {
                var adjustedTime = sessionStart + e.EventRelativeTime;

                var timePairs = new List<PTDEventArgs.DayandDurationPair>();

                if (e is PressurePointEvent)
                {
                    timePairs.Add(new PTDEventArgs.DayandDurationPair(adjustedTime.Date, adjustedTime, TimeSpan.Zero));
                }
                else
                {
                    timePairs.AddRange(GetDayAndDurationPairsForEvent(sessionStart, e));
                }

                // The args carry the wrapper's adjusted session start alongside the slices.
                FireEventForDeviceEvent(e, new PTDEventArgs(tzAdjustedSession.TimeZoneAdjustedSessionStart, timePairs.ToArray()));
            }
        }

        private void FireEventForDeviceEvent(DeviceEvent deviceEvent, PTDEventArgs eventArgs)
        {
            // Packed the same way as the map keys, from the raw type and subtype codes.
            var val = (ushort)((deviceEvent.EventTypeCode << 8) | (deviceEvent.EventSubTypeCode));

            // These four checks run before the map lookup; a device event that matches one of them
            // goes only to its dedicated event.
            if (deviceEvent.EventType == DeviceEventCategory.StatusEvents && deviceEvent.EventSubTypeCode == 7)
            {
                FireBlowerEvent(deviceEvent, eventArgs);
            }
            else if (deviceEvent.EventType == DeviceEventCategory.StatusEvents && deviceEvent.EventSubTypeCode == 8)
            {
                FireConnectEvent(deviceEvent, eventArgs);
            }
            else if (deviceEvent.EventType == DeviceEventCategory.FlowEvents && deviceEvent.EventSubTypeCode == 8)
            {
                FireMaxIPAPAttainedChangeEvent(deviceEvent, eventArgs);
            }
            else if (deviceEvent.EventType == DeviceEventCategory.FlowEvents && deviceEvent.EventSubTypeCode == 9)
            {
                FireMinIPAPAttainedChangeEvent(deviceEvent, eventArgs);
            }
            else
            {
                // Codes not in the map are dropped without raising anything.
                if (!_eventTypeSubTypeToSessionEvent.ContainsKey(val))
                    return;

                if (SessionEvent != null)
                    SessionEvent(_eventTypeSubTypeToSessionEvent[val], deviceEvent, eventArgs);
            }
        }

        private void FireMinIPAPAttainedChangeEvent(DeviceEvent deviceEvent, PTDEventArgs eventArgs)
        {
            if (MinIpapPressureAttainedChangeEvent != null)
                MinIpapPressureAttainedChangeEvent(deviceEvent, eventArgs);
        }

        private void FireMaxIPAPAttainedChangeEvent(DeviceEvent deviceEvent, PTDEventArgs eventArgs)
        {
            if (MaxIpapPressureAttainedChangeEvent != null)
                MaxIpapPressureAttainedChangeEvent(deviceEvent, eventArgs);
        }

        private void FireConnectEvent(DeviceEvent deviceEvent, PTDEventArgs eventArgs)
        {
            if (ConnectOccuranceEvent != null)
                ConnectOccuranceEvent(deviceEvent, eventArgs);
        }

        private void FireBlowerEvent(DeviceEvent deviceEvent, PTDEventArgs eventArgs)
        {
            if (BlowerOccuranceEvent != null)
                BlowerOccuranceEvent(deviceEvent, eventArgs);
        }

        /// <summary>
        /// Walks the event from its converted start and cuts it at each midnight. An event at 23:30
        /// on day D lasting 45 min gives (D, 23:30, 30 min) and (D+1, 00:00, 15 min). A slice is
        /// kept when it ends after startDay and starts no later than endDay, so a slice beginning
        /// exactly at endDay is included. Zero or negative durations give an empty array.
        /// </summary>
        private PTDEventArgs.DayandDurationPair[] GetDayAndDurationPairsForEvent(DateTime sessionStart, DeviceEvent dEvent)
        {
            var pairs = new List<PTDEventArgs.DayandDurationPair>();
            var relStart = sessionStart + dEvent.EventRelativeTime;
            TimeSpan dayContainingPortion = new TimeSpan();
            var remainingDuration = dEvent.Duration;


            while (remainingDuration > TimeSpan.Zero)
            {
                var start = relStart.Date;
                var end = start + TimeSpan.FromDays(1);

                dayContainingPortion = end < (relStart + remainingDuration) ? end - relStart : remainingDuration;

                if ((relStart + dayContainingPortion) > startDay && relStart <= endDay)
                {
                    pairs.Add(new PTDEventArgs.DayandDurationPair(start, relStart, dayContainingPortion));
                }
                relStart = end;
                remainingDuration -= dayContainingPortion;
            }
            return pairs.ToArray();
        }

        #endregion

        #endregion
    }
}
