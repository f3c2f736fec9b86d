/*
 * Builds per-day summaries of therapy data by subscribing to a PTDDeviceEventProcessor and filing
 * what it raises under calendar days. The constructor first prepares empty per-day stores for the
 * given days and then attaches four handlers. Blower and connect occurrences add seconds and
 * time/duration entries per day. Session events are filtered by summary type and kept as
 * day-relative data. The end-of-day event runs that day's sessions through summary, histogram and
 * oximetry calculators, then writes statistics, settings, histograms and session lists for the
 * day, which callers read back through the Get methods as the live collections rather than copies.
 */
using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.DataParsing.Common;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Data used to calculate sessions one day at a time.
    /// </summary>
    internal sealed class DaySummarization
    {
        #region static members

        #region private methods

        // These functions return true if data was set, and false if there is no data to set.
        #region Day Key pair calculations
        
        private bool AddSessionToDaySet(DateTime day, DaySessionInfo info)
        {
            // A null info adds nothing and reports false; otherwise the session is filed under the
            // day, and the day's inner list is created the first time a session lands on it.
            if(info == null)
            {
                return false;
            }

            if(!sessionsIntersectingDay.ContainsKey(day))
            {
                sessionsIntersectingDay[day] = new SortedList<DateTime, DaySessionInfo>();
            }

            // Sessions are keyed by their start relative to the day, so each day's list stays
            // ordered by that start; SortedList.Add throws ArgumentException if another session on
            // the same day already has the same relative start.
            sessionsIntersectingDay[day].Add(info.DayRelativeStartTime, info);

            return true;
        }
        
        /// <summary>
        /// Replaces the whole counter list for one histogram kind on the day. A null value reports
        /// false and leaves the prepared empty list in place. The store only happens for a day that
        /// InitializeDayStorage created; the result reflects only the null check.
        /// </summary>
        private bool SetDayHistogramData(DateTime day,
                                         HistogramCounterAtMeasuredValue histoCounterType,
                                         SortedList<int, List<HistogramCounterAtPressureData>> value)
        {
            if (value == null)
            {
                return false;
            }

            Dictionary<HistogramCounterAtMeasuredValue,
                       SortedList<int, List<HistogramCounterAtPressureData>>> dayValues;
            if(eventsAtPressureHistogram.TryGetValue(day, out dayValues))
            {
                dayValues[histoCounterType] = value;
            }

            return true;
        }

        /// <summary>
        /// Same as SetDayHistogramData but for the oximetry store; since that day dictionary starts
        /// empty, the indexer adds the kind on first write instead of replacing a prepared list.
        /// </summary>
        private bool SetDayOximstryHistogramData(DateTime day, HistogramCounterAtMeasuredValue histoCounterType, SortedList<int, List<HistogramCountersAtOxygenSaturationData>> value)
        {
            if (value == null)
            {
                return false;
            }

            Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>> dayValues;
            if (eventsAtOximetryLevelHistogram.TryGetValue(day, out dayValues))
            {
                dayValues[histoCounterType] = value;
            }

            return true;
        }

        /// <summary>
        /// Settings are written only into days that InitializeDayStorage prepared; any other day
        /// returns false and nothing is stored. Writing a setting that is already present
        /// overwrites it, so for each setting the last call on a day wins.
        /// </summary>
        private bool SetDaySetting(DateTime day,
                                   Settings setting,
                                   float value)
        {
            Dictionary<Settings, float> setValue;
            if(ListOfDaysWithSettings.TryGetValue(day, out setValue))
            {
                if(setValue.ContainsKey(setting))
                {
                    setValue[setting] = value;
                }
                else
                {
                    setValue.Add(setting, value);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only negative values are rejected: -1 returns false and leaves any earlier value alone,
        /// while 0 is stored as a real zero.
        /// </summary>
        private bool SetDayStatisticIfValueGTEZero(DateTime day,
                                                    Statistics statistic,
                                                    float value)
        {
            // Added value >= 0 In order to get sessions prior to 2.4.0.0 to
            // calculate the event statistics correctly. I.e. set something to zero.
            if ( value >= 0 )
            {
                return SetDayStatistic(day, statistic, value);
            }
            return false;
        }

        /// <summary>
        /// A pair with zero or negative accumulated duration counts as absent and returns false.
        /// Otherwise CurrentValue is stored undivided, unlike SetDaySettingAverage, which divides
        /// it by the duration.
        /// </summary>
        private bool SetDaySettingIfDurationGTZero(DateTime day, Settings setting, SummaryContainer.ValuePair valPair)
        {
            if (valPair.TotalDuration <= TimeSpan.Zero)
            {
                return false;
            }
            else
            {
                return SetDaySetting(day, setting, valPair.CurrentValue);
            }
        }

        /// <summary>
        /// Tests the value here and the duration inside SetDaySettingAverage, so either a negative
        /// CurrentValue or a zero TotalDuration gives false.
        /// </summary>
        private bool SetDaySettingAverageIfValueGTEZero(DateTime day, Settings setting, SummaryContainer.ValuePair valPair)
        {
            // Added value >= 0 In order to get sessions prior to 2.4.0.0 to
            // calculate the setting statistics correctly. I.e. set something to zero.
            if ( valPair.CurrentValue >= 0 )
            {
                return SetDaySettingAverage(day, setting, valPair);
            }
            return false;
        }
        
        /// <summary>
        /// The stored setting is CurrentValue divided by the accumulated seconds, a
        /// duration-weighted mean: CurrentValue 36000 over a TotalDuration of one hour (3600 s)
        /// stores 10. The duration test runs first, so the division never sees a zero or negative
        /// divisor.
        /// </summary>
        private bool SetDaySettingAverage(DateTime day, Settings setting, SummaryContainer.ValuePair valPair)
        {
            if (valPair.TotalDuration <= TimeSpan.Zero)
            {
                return false;
            }
            else
            {
                float setVal = (float)(valPair.CurrentValue / valPair.TotalDuration.TotalSeconds);
                return SetDaySetting(day, setting, setVal);
            }
        }

        /// <summary>
        /// Unlike the statistic and setting setters, this creates storage for a day it has not
        /// seen, so events on days outside the constructor's list are still kept. Null data returns
        /// false and changes nothing.
        /// </summary>
        private bool SetDayEvent(DateTime day, SessionEvents dayEvent, RelativeTimeData rtd)
        {
            if (rtd == null)
            {
                return false;
            }
            else
            {
                Dictionary<SessionEvents, List<RelativeTimeData>> daySession;
                if (!this.ListOfDaysWithEvents.ContainsKey(day))
                {
                    daySession = new Dictionary<SessionEvents, List<RelativeTimeData>>();
                    ListOfDaysWithEvents[day] = daySession;
                }
                else
                {
                    daySession = ListOfDaysWithEvents[day];
                }

                // Add list if this is the first relative time to add to the day.
                if (!daySession.ContainsKey(dayEvent))
                {
                    // Entries are appended in the order the events arrive; nothing here sorts them
                    // by relative time.
                    daySession[dayEvent] = new List<RelativeTimeData>();
                }

                daySession[dayEvent].Add(rtd);

                return true;
            }
        }

        /// <summary>
        /// Writes only into days that already have a statistics dictionary, found through
        /// GetDayStatistics; a day outside the prepared range returns false. An existing statistic
        /// is overwritten, so the last write wins.
        /// </summary>
        private bool SetDayStatistic(DateTime day, Statistics statistic, float value)
        {
            Dictionary<Statistics, float> dayStats;
            if (this.GetDayStatistics(day, out dayStats))
            {
                if (dayStats.ContainsKey(statistic))
                {
                    dayStats[statistic] = value;
                }
                else
                {
                    dayStats.Add(statistic, value);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// On false, TryGetValue sets dayStatistics to null. On true it hands out the live
        /// dictionary, so later SetDayStatistic calls for that day show up in a reference taken
        /// earlier.
        /// </summary>
        private bool GetDayStatistics(DateTime day, out Dictionary<Statistics, float> dayStatistics)
        {
            return ListOfDaysWithStats.TryGetValue(day, out dayStatistics);
        }
       
        /// <summary>
        /// Stores CurrentValue undivided when some duration was accumulated; a zero or negative
        /// duration is treated as absent and returns false.
        /// </summary>
        private bool SetDayStatisticIfDurationGTZero(DateTime day, Statistics statistic, SummaryContainer.ValuePair valPair)
        {
            if(valPair.TotalDuration <= TimeSpan.Zero)
            {
                return false;
            }
            else
            {
                return SetDayStatistic(day, statistic, valPair.CurrentValue);
            }
        }

        /// <summary>
        /// Filters on the value before SetDayStatisticAverage filters on the duration, so both a
        /// negative value and an empty duration return false.
        /// </summary>
        private bool SetDayStatisticAverageIfValueGTEZero(DateTime day, Statistics statistic, SummaryContainer.ValuePair valPair)
        {
            // Added value >= 0 In order to get sessions prior to 2.4.0.0 to
            // calculate the setting statistics correctly. I.e. set something to zero.
            if (valPair.CurrentValue >= 0)
            {
                return SetDayStatisticAverage(day, statistic, valPair);
            }
            return false;
        }
     
        /// <summary>
        /// Same division as SetDaySettingAverage but into the statistics store: CurrentValue 27000
        /// with 5400 s of duration stores 5.
        /// </summary>
        private bool SetDayStatisticAverage(DateTime day, Statistics statistic, SummaryContainer.ValuePair valPair)
        {
            if (valPair.TotalDuration <= TimeSpan.Zero)
            {
                return false;
            }
            else
            {
                float setVal = (float)(valPair.CurrentValue / valPair.TotalDuration.TotalSeconds);
                return SetDayStatistic(day, statistic, setVal);
            }
        }

        /// <summary>
        /// A day gets an entry in sessionsIntersectingDay only through AddSessionToDaySet at end of
        /// day, so a prepared day with no sessions returns false with sessions set to null.
        /// </summary>
        public bool GetSessionsIntersectingDay(DateTime day, out SortedList<DateTime, DaySessionInfo> sessions)
        {
            sessions = null;
            bool isSuccessful = false;
            if( this.sessionsIntersectingDay.TryGetValue(day, out sessions) )
            {
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Both lookups must succeed; if the day is missing the second TryGetValue is skipped and
        /// settingValue stays 0, and a missing setting also yields 0, so callers that ignore the
        /// result read 0.
        /// </summary>
        private bool GetSummarizedDaySetting(DateTime day, Settings setting, out float settingValue)
        {
            settingValue = 0;
            bool isSuccess = false;
            Dictionary<Settings, float> dayStatistics;
            if (ListOfDaysWithSettings.TryGetValue(day, out dayStatistics) && dayStatistics.TryGetValue(setting, out settingValue))
            {
                isSuccess = true;
            }

            return isSuccess;
        }
                
        #endregion Day Key pair calculations
        #endregion private methods
        
        #endregion static members
        #region instance members

        #region Fields
        /// <summary>
        /// Transport, serial number and model are not interpreted here; they are copied into every
        /// SessionInfo built in HandleEndOfDay.
        /// </summary>
        TransportTypes _transportSource;
        string _serialNumber;
        string _modelNumber;
        SummarizationType _summaryType;

        /// <summary>
        /// Filter consulted by AddToDayEvents. InitializeDayStorage fills it for the Day and
        /// DetailedDay summary types and leaves it unassigned for any other type.
        /// </summary>
        HashSet<SessionEvents> _sessionEventsToProcess;

        // Information about what sessions intersect with each day.
        private SortedList<DateTime, SortedList<DateTime, DaySessionInfo>> sessionsIntersectingDay
            = new SortedList<DateTime, SortedList<DateTime, DaySessionInfo>>();
        
        // The days and their respective statistics. 
        private SortedList<DateTime, Dictionary<Statistics, float>> ListOfDaysWithStats
            = new SortedList<DateTime, Dictionary<Statistics, float>>();

        // The days and their respective settings. 
        private SortedList<DateTime, Dictionary<Settings, float>> ListOfDaysWithSettings
            = new SortedList<DateTime, Dictionary<Settings, float>>();

        // The days and their data for session events.
        private SortedList<DateTime, Dictionary<SessionEvents, List<RelativeTimeData>>> ListOfDaysWithEvents
            = new SortedList<DateTime, Dictionary<SessionEvents, List<RelativeTimeData>>>();        

        // The days and their respective Therapy Mode.
        private SortedList<DateTime, TherapyModes> lastOfDayTherapyMode
            = new SortedList<DateTime, TherapyModes>();
        
        // The days and their respective mode variant flags.
        private SortedList<DateTime, TherapyModeVariantFlags> lastOfDayModeVariant 
            = new SortedList<DateTime, TherapyModeVariantFlags>();
        
        // The day and their respective Device Data Source for the last session that contributed to the summary data        
        private SortedList<DateTime, DeviceDataSource> lastOfDayDeviceDataSource
            = new SortedList<DateTime, DeviceDataSource>();
        
        // The days and their Connect Time Duration in seconds.
        private SortedList<DateTime, float> connectTimeDuration
            = new SortedList<DateTime, float>();

        // The days and their Blower Time Duration in seconds.
        private SortedList<DateTime, float> blowerTimeDuration
            = new SortedList<DateTime, float>();
        
        // Pairs of Absolute time and duration for connected.
        private SortedList<DateTime, List<AbsoluteTimeDuration>> connectTimePOU
             = new SortedList<DateTime, List<AbsoluteTimeDuration>>();

        // Pairs of Absolute time and duration for blower.
        private SortedList<DateTime, List<AbsoluteTimeDuration>> blowerTimePOU
             = new SortedList<DateTime, List<AbsoluteTimeDuration>>();

        // Histogram data for each day
        private SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCounterAtPressureData>>>> eventsAtPressureHistogram
            = new SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCounterAtPressureData>>>>();

        // Oximetry Histogram data for each day
        private SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>>> eventsAtOximetryLevelHistogram
            = new SortedList<DateTime, Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>>>();
        
        // Periodic Channel collection
        private SortedList<DateTime, List<RelativeTimePeriodicChannel>> periodicChannels
            = new SortedList<DateTime, List<RelativeTimePeriodicChannel>>();
        
        #endregion Fields

        /// <summary>
        /// Create day summarization object and calculator.
        /// </summary>
        internal DaySummarization(PTDDeviceEventProcessor eventProcessor,
            List<DateTime> daysWeKnowAboutInRange,
            TransportTypes transportSource,
            string serialNumber,
            string modelNumber,
            SummarizationType summaryType)
        {
            // The summary type has to be stored before InitializeDayStorage runs, because that
            // method reads it to choose which session events to keep.
            this._summaryType = summaryType;
            // Storage is built before the handlers are attached, so the first event delivered
            // after WireEvents already finds every listed day prepared.
            this.InitializeDayStorage(daysWeKnowAboutInRange);
            this._transportSource = transportSource;
            this._serialNumber = serialNumber;
            this._modelNumber = modelNumber;
            // From here on the processor holds delegates to this instance, and each event it
            // raises updates these stores directly.
            this.WireEvents(eventProcessor);
        }

        #region private methods
        /// <summary>
        /// For a given list of dates, this will set up storage space for 
        /// statistics, events, pressure data, and target ventilation data.
        /// This storage space is populated based on other handler in this class.
        /// </summary>
        /// <param name="daysWeKnowAboutInRange">The days to set up storage in.</param>
        private void InitializeDayStorage(List<DateTime> daysWeKnowAboutInRange)
        {
            // The detailed summary keeps only a small set of therapy-feature and humidification
            // events; AddToDayEvents drops every other session event for this type.
            if(this._summaryType == SummarizationType.DetailedDay)
            {
                this._sessionEventsToProcess = new HashSet<SessionEvents>
                {
                        SessionEvents.EzStartActive,
                        SessionEvents.FlexActive,
                        SessionEvents.GpapActive,
                        SessionEvents.HeatedTubeSetting,
                        SessionEvents.HumidificationMethodSetting,
                        SessionEvents.HumidifierActiveNotSystemSettings,
                        SessionEvents.HumidifierActive,
                        SessionEvents.HumidityLevelSetting
                };
            }
            else if(this._summaryType == SummarizationType.Day)
            {
                // The day summary keeps a broad set of pressure, leak, respiratory, oximetry,
                // humidifier and setting events. The collection initializer calls HashSet.Add for
                // each entry, and Add on a member already present just returns false, so names
                // listed more than once leave a single entry.
                this._sessionEventsToProcess = new HashSet<SessionEvents>
                {
                        SessionEvents.BlowerUsageEvent,
                        SessionEvents.EpapPressureSetting16,
                        SessionEvents.EstimatedVentilatorAC,
                        SessionEvents.EstimatedVentilatorDC,
                        SessionEvents.EzStart,
                        SessionEvents.EzStartActive,
                        SessionEvents.FlexActive,
                        SessionEvents.FlowRestriction,
                        SessionEvents.FlowRestrictionSetting,
                        SessionEvents.GpapActive,
                        SessionEvents.HeatedTubeSetting,
                        SessionEvents.HeatedTubeTemps,
                        SessionEvents.HeightSetting,
                        SessionEvents.HumidificationMethodSetting,
                        SessionEvents.HumidifierActiveNotSystemSettings,
                        SessionEvents.HumidifierActive,
                        SessionEvents.HumidifierLevelTemperatureSetting,
                        SessionEvents.HumidifierLevelTemperatureSetting16,
                        SessionEvents.HumidityLevelSetting,
                        SessionEvents.Hypopnea,
                        SessionEvents.IpapPressureSetting16,
                        SessionEvents.LeakRate,
                        SessionEvents.MinEpapPressureSetting16,
                        SessionEvents.MinIpapPressureSetting16,
                        SessionEvents.MinPressureSupport16,
                        SessionEvents.MaxEpapPressureSetting16,
                        SessionEvents.MaxIpapPressureSetting16,
                        SessionEvents.MinPressureSetting,
                        SessionEvents.MinPressureSupport,
                        SessionEvents.MaxPressureSetting,
                        SessionEvents.MaxPressureSupport,
                        SessionEvents.MinSupportVentilationSetting,
                        SessionEvents.MaxSupportVentilationSetting,
                        SessionEvents.LargeLeak,
                        SessionEvents.MinEpapPressureSetting,
                        SessionEvents.MinIpapPressureSetting,
                        SessionEvents.MaxIpapPressureSetting,
                        SessionEvents.MaxPressureSupport16,
                        SessionEvents.MinPressureSupport,
                        SessionEvents.MaxPressureSupport,
                        SessionEvents.MinSupportVentilationSetting,
                        SessionEvents.MaxSupportVentilationSetting,
                        SessionEvents.O2Desaturation,
                        SessionEvents.PressureCpap16,
                        SessionEvents.PressureCycle,
                        SessionEvents.PressureEpap16,
                        SessionEvents.PressureIpap16,
                        SessionEvents.PressureMax,
                        SessionEvents.PressurePartialPressure,
                        SessionEvents.PressurePatientTriggered,
                        SessionEvents.PressureSensationSetting,
                        SessionEvents.PressureSetting,
                        SessionEvents.PressureSpontaneous,
                        SessionEvents.PressureSupportSetting,
                        SessionEvents.PressureTimeCycled,
                        SessionEvents.PressureTimedBreath,
                        SessionEvents.RampActive,
                        SessionEvents.RespiratoryEffortRelated,
                        SessionEvents.RespiratoryRateSetting16,
                        SessionEvents.Respiratory_Rate16,
                        SessionEvents.RespiratoryRateSetting,
                        SessionEvents.SPO2Data,
                        SessionEvents.SmartFlexSetting,
                        SessionEvents.TidalVolume16,
                        SessionEvents.TargetVentilation,
                        SessionEvents.TargetVentilation16,
                        SessionEvents.TargetVentilationSetting,
                        SessionEvents.TidalVolume,
                        SessionEvents.VariableBreathing,
                };
            }

            // Initialize day summarization storage.
            foreach (DateTime day in daysWeKnowAboutInRange)
            {
                // -1 marks a day with no blower or connect time yet; the occurrence handlers turn
                // it into 0 before adding the first duration, so a day still at -1 received no
                // contribution.
                blowerTimeDuration[day] = -1;
                connectTimeDuration[day] = -1;
                // These defaults remain for a day whose end-of-day event carries no sessions;
                // otherwise HandleEndOfDay overwrites them from the day's last session.
                lastOfDayTherapyMode[day] = TherapyModes.Off;
                lastOfDayModeVariant[day] = TherapyModeVariantFlags.None;
                lastOfDayDeviceDataSource[day] = DeviceDataSource.NotSet;
                // Add is used here instead of the indexer, so a date repeated in
                // daysWeKnowAboutInRange throws ArgumentException at this line, even though the
                // indexer assignments above would simply overwrite.
                ListOfDaysWithStats.Add(day, new Dictionary<Statistics, float>());
                ListOfDaysWithSettings.Add(day, new Dictionary<Settings, float>());
                ListOfDaysWithEvents.Add(day, new Dictionary<SessionEvents, List<RelativeTimeData>>());

                // The pressure histogram dictionary is kept in a local so the loop below can give
                // it an empty list for every kind.
                Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCounterAtPressureData>>>
                    events = new Dictionary<
                             HistogramCounterAtMeasuredValue,
                             SortedList<int, List<HistogramCounterAtPressureData>>>();
                eventsAtPressureHistogram.Add(day, events);

                // The oximetry histogram dictionary starts empty; kinds appear in it only when
                // SetDayOximstryHistogramData writes them.
                Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>>
                    oximetryEvents = new Dictionary<
                    HistogramCounterAtMeasuredValue,
                    SortedList<int, List<HistogramCountersAtOxygenSaturationData>>>();
                eventsAtOximetryLevelHistogram.Add(day, oximetryEvents);

                // Empty lists mean readers of the POU collections find every prepared day, even
                // one with no blower or connect activity.
                blowerTimePOU[day] = new List<AbsoluteTimeDuration>();
                connectTimePOU[day] = new List<AbsoluteTimeDuration>();

                // Enum.GetValues yields each defined member of HistogramCounterAtMeasuredValue, so
                // GetDayHistograms returns a key for every kind even before end of day runs or
                // when a kind receives no data.
                foreach (HistogramCounterAtMeasuredValue histoCounterType in
                    Enum.GetValues(typeof(HistogramCounterAtMeasuredValue)))
                {
                    events[histoCounterType] = new SortedList<int, List<HistogramCounterAtPressureData>>();
                }  
            }
        }

        #endregion private methods
        #region public methods

        /// <summary>
        /// This is the event handler to be given to the instantiated PTDDeviceEventProcessor we are 
        /// wrapping.  Will be displayed as BlowerUsageEvent type, and we get the duration for the day.
        /// </summary>
        /// <param name="sender">The device event sending the information.</param>
        /// <param name="args">The arguments provided along with the device event.</param>
        private void SetBlowerTimeDuration(Zentevik.Obtedex.TherapyDataContainers.PTD.Events.DeviceEvent sender, PTDEventArgs args)
        {
            // Only the broad Day summary also records blower occurrences as session events; the
            // duration tally below runs whatever the summary type.
            if (this._summaryType == SummarizationType.Day)
            {
                this.AddToDayEvents(SessionEvents.BlowerUsageEvent, sender, args);
            }

            // for each day it visits, keep a tally of the time the blower was active on the CPAP
            foreach (PTDEventArgs.DayandDurationPair pair in args.DaysWithDurations)
            {
                // Keys are normalized with .Date, so every piece falling on the same calendar day
                // adds to one total whatever its time of day.
                if (this.blowerTimeDuration.ContainsKey(pair.Day.Date))
                {
                    // Initialize the value to 0 seconds
                    if (this.blowerTimeDuration[pair.Day.Date] == -1)
                    {
                        this.blowerTimeDuration[pair.Day.Date] = 0;
                    }
                    // Example: a day still at -1 that receives pieces of 30 and 15 minutes goes to
                    // 0, then 1800, then 2700 seconds.
                    this.blowerTimeDuration[pair.Day.Date] += (float)pair.DayEventDuration.TotalSeconds;
                }
                else
                {
                    // A day outside the prepared range is created with this piece's seconds
                    // directly, without passing through the -1 sentinel.
                    this.blowerTimeDuration[pair.Day.Date] = (float)pair.DayEventDuration.TotalSeconds;
                }

                // The POU entry keeps the absolute time of this piece alongside the part of the
                // duration that falls on this day.
                AbsoluteTimeDuration atd = new AbsoluteTimeDuration()
                {
                    AbsoluteDateTime = pair.Time,
                    Duration = pair.DayEventDuration
                };

                // Days prepared by InitializeDayStorage already have a list; any other day gets a
                // new list holding this first entry.
                if (blowerTimePOU.ContainsKey(pair.Day.Date))
                {
                    blowerTimePOU[pair.Day.Date].Add(atd);
                }
                else
                {
                    var absoluteTimeDurationList = new List<AbsoluteTimeDuration>() { atd };
                    blowerTimePOU[pair.Day.Date] = absoluteTimeDurationList;
                }
            }
        }

        private void AddToDayEvents(SessionEvents e, Zentevik.Obtedex.TherapyDataContainers.PTD.Events.DeviceEvent sender, PTDEventArgs args)
        {
            // Events not in the set chosen for the summary type are ignored. The set has to be
            // assigned, which InitializeDayStorage does only for Day and DetailedDay.
            if (!this._sessionEventsToProcess.Contains(e))
            {
                return;
            }

            // from here on it's what we do with session events in daily reports.
            if (args.DaysWithDurations.Length > 0)
            {
                foreach (PTDEventArgs.DayandDurationPair pair in args.DaysWithDurations)
                {
                    // Changed day to time for relative time within this day.
                    TimeSpan relativeTime = pair.Time - pair.Day.Date;
                    // Example: a piece whose Time is 02:30 on its Day gets a relative time of
                    // 02:30:00, with only the duration that falls within that day.
                    RelativeTimeData rtd = new RelativeTimeData(relativeTime,
                                                                pair.DayEventDuration,
                                                                sender.Value,
                                                                sender.LocationLogged);
                    this.SetDayEvent(pair.Day.Date, e, rtd);
                }
            }
            else
            {
                // Don't have a pair of time / duration
                RelativeTimeData rtd = new RelativeTimeData(sender.EventRelativeTime + args.SessionStart.TimeOfDay,
                                                            sender.Duration,
                                                            sender.Value,
                                                            sender.LocationLogged);
                // The time is the event's offset plus the session start's time of day, filed under
                // the start date, so it can run past 24 hours: a session starting at 23:00 with an
                // event 2 hours in gives 25:00:00 on the start date.
                this.SetDayEvent(args.SessionStart.Date, e, rtd);
            }
        }

        /// <summary>
        /// Mirrors SetBlowerTimeDuration for connect time; only the Day summary also records the
        /// occurrence as a session event, under EstimatedVentilatorDC.
        /// </summary>
        private void SetConnectTimeDuration(Zentevik.Obtedex.TherapyDataContainers.PTD.Events.DeviceEvent sender, PTDEventArgs args)
        {
            if (this._summaryType == SummarizationType.Day)
            {
                this.AddToDayEvents(SessionEvents.EstimatedVentilatorDC, sender, args);
            }

            // for each day it visits, keep a tally of the time the device was connected
            foreach (PTDEventArgs.DayandDurationPair pair in args.DaysWithDurations)
            {
                // Same sentinel handling as the blower tally: the first contribution to a prepared
                // day resets -1 to 0 before adding its seconds.
                if (this.connectTimeDuration.ContainsKey(pair.Day.Date))
                {
                    // Initialize the value to 0 seconds
                    if (this.connectTimeDuration[pair.Day.Date] == -1)
                    {
                        this.connectTimeDuration[pair.Day.Date] = 0;
                    }

                    this.connectTimeDuration[pair.Day.Date] += (float)pair.DayEventDuration.TotalSeconds;
                }
                else
                {
                    // A day outside the prepared range is created with this piece's seconds
                    // directly.
                    this.connectTimeDuration[pair.Day.Date] = (float)pair.DayEventDuration.TotalSeconds;
                }
                // Each piece becomes its own POU entry, so one connect occurrence spanning
                // midnight leaves one entry on each day it touches.
                var tmpAbsoluteTimeDuration = new AbsoluteTimeDuration(){
                    AbsoluteDateTime = pair.Time,
                    Duration = pair.DayEventDuration
                };

                if (connectTimePOU.ContainsKey(pair.Day.Date))
                {
                    connectTimePOU[pair.Day.Date].Add(tmpAbsoluteTimeDuration);
                }
                else
                {
                    var absoluteTimeDurationList = new List<AbsoluteTimeDuration>() { tmpAbsoluteTimeDuration };
                    connectTimePOU[pair.Day.Date] = absoluteTimeDurationList;
                }
            }
        }

        /// <summary>
        /// This stores the begin and end statistics and settings for the day, both 
        /// for the day itself, as well as the statistics container we are using to 
        /// store the sessions intersecting with this day.  We use these facilities 
        /// to track whether pressures, leaks, and target RR or TV fall under or 
        /// over settings, and by how much.
        /// </summary>
        /// <param name="endOfDayArgs">End of day arguments.</param>
        private void HandleEndOfDay(PTDEndOfDayArgs endOfDayArgs)
        {
            // We need to record an event for last start and end of day modes.
            if (endOfDayArgs.SessionsWithDayInclusiveDurations.Count > 0)
            {
                // Mode, variant and data source for the day come from the final entry of the list,
                // which is taken as the day's last session; with no sessions the defaults set in
                // InitializeDayStorage remain.
                var tzAdjustedLastSession = endOfDayArgs.SessionsWithDayInclusiveDurations[
                                            endOfDayArgs.SessionsWithDayInclusiveDurations.Count - 1].TZAdjustedSession.Session;

                TherapyModes lastModeforTheDeviceModeCounts = tzAdjustedLastSession.TherapyMode;
                TherapyModeVariantFlags lastVariantforTheDeviceModeCounts = tzAdjustedLastSession.TherapyModeVariant;
				DeviceDataSource lastDataSource = tzAdjustedLastSession.DataSource;
                // Indexer assignment, so a day missing from the prepared range gets an entry here
                // instead of throwing.
                this.lastOfDayTherapyMode[endOfDayArgs.Day.Date] = lastModeforTheDeviceModeCounts;
                this.lastOfDayDeviceDataSource[endOfDayArgs.Day.Date] = lastDataSource;
                this.lastOfDayModeVariant[endOfDayArgs.Day.Date] = lastVariantforTheDeviceModeCounts;
            }

            // Fresh calculators on every call, so nothing from a previous day carries over; each
            // one accumulates every session pair of this day.
            DaySummaryCalculations summaryCalcs = new DaySummaryCalculations();
            DayHistogramCalculations histoCalcs = new DayHistogramCalculations();
            DayOximetryHistogramCalculations oximetryCalcs = new DayOximetryHistogramCalculations();

            foreach (TherapySessionAndDurationPair pair in endOfDayArgs.SessionsWithDayInclusiveDurations)
            {
                // Each pair is added before the checks below, so after the final pair these values
                // reflect all of the day's sessions.
                summaryCalcs.AddPairForCalculation(pair);

                // Need to check for Flex and humidifier settings here after we have the last pair.
                // These settings are from the last session for this day.
                if (summaryCalcs.MaxAvgCpap >= 0)
                {
                    // Negative results mean no value yet. These writes repeat after every pair and
                    // overwrite each other, so the stored values are the ones current after the
                    // last pair.
                    this.SetDayStatistic(endOfDayArgs.Day.Date, Statistics.MaxAverageCpapPressure, summaryCalcs.MaxAvgCpap);
                }
                if (summaryCalcs.LastFlexSetting >= 0)
                {
                    this.SetDaySetting(endOfDayArgs.Day.Date, Settings.FlexValue, summaryCalcs.LastFlexSetting);
                }
                if (summaryCalcs.LastHumidifierSetting >= 0)
                {
                    this.SetDaySetting(endOfDayArgs.Day.Date, Settings.HumidityLevel, summaryCalcs.LastHumidifierSetting);
                }
                
                // The histogram and oximetry calculators receive the same pairs in the same order
                // as the summary calculator.
                histoCalcs.AddPairForCalculation(pair);

                oximetryCalcs.AddPairForCalculation(pair);
                
                // The session is described with its time-zone adjusted start, while transport,
                // serial number and model come from this instance rather than from the session.
                SessionInfo sessionInfo = new SessionInfo(
                    _transportSource,
                    pair.TZAdjustedSession.Session.TherapyMode, 
                    pair.TZAdjustedSession.Session.DataSource,
                    _serialNumber,
                    pair.TZAdjustedSession.TimeZoneAdjustedSessionStart,
                    pair.TZAdjustedSession.Session.Duration,
                    pair.TZAdjustedSession.Session.SessionID,
                    pair.TZAdjustedSession.Session.HasDetailData,
                    pair.TZAdjustedSession.Session.Prescription,
                    _modelNumber,
                    pair.TZAdjustedSession.Session.TherapyModeVariant);

                // Pairs the session with the parts of its connect and total durations that fall
                // within this day, its start relative to the day, and its total connect time.
                DaySessionInfo info = new DaySessionInfo(pair.DayInclusiveSessionConnectDuration,
                    pair.DayInclusiveTotalSessionDuration,
                    sessionInfo,
                    pair.DayRelativeStartTime, 
                    pair.TotalConnect);

                // The result is ignored; info is never null here, so the session is filed unless
                // another one on this day has the same relative start.
                AddSessionToDaySet(endOfDayArgs.Day.Date, info);
            }

            // Integration runs once, after every pair has been added, so it works on the day's
            // complete totals. The three calls write to separate stores and do not depend on each
            // other.
            IntegrateSummaryCalculations(summaryCalcs, endOfDayArgs.Day.Date);
            IntegrateHistogramCalculations(histoCalcs, endOfDayArgs.Day.Date);
            IntegrateOximetryHistogramCalculations(oximetryCalcs, endOfDayArgs.Day.Date);
        }

        private void IntegrateHistogramCalculations(DayHistogramCalculations histoCalcs, DateTime date)
        {
            // Each list in the container replaces the day's slot for its kind; a null list is
            // skipped and the slot keeps its empty list.
            DayHistogramContainer histoContainer = histoCalcs.DayHistogramCountersAtPressure;

            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.Apnea, histoContainer.apnea);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.ClearAirwayApnea, histoContainer.clearAirwayApnea);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.FlowLimitation, histoContainer.flowLimitation);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.Hypopnea, histoContainer.hypopnea);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.MildSnore, histoContainer.mildSnore);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.ModerateSnore, histoContainer.modSnore);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.NRAH, histoContainer.NRAH);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.ObstructedAirwayApnea, histoContainer.obstructedAirwayApnea);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.Rera, histoContainer.rera);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.SevereSnore, histoContainer.sevSnore);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.VariableBreathing, histoContainer.variableBreathing);
            this.SetDayHistogramData(date, HistogramCounterAtMeasuredValue.SecondsAtPressure, histoContainer.secondsAtPressure);
        }

        private void IntegrateOximetryHistogramCalculations(DayOximetryHistogramCalculations oximetryCalcs, DateTime date)
        {
            DayOximetryHistogramContainer histoContainer = oximetryCalcs.DayHistogramCountersAtO2SaturationLevel;

            // Seconds at each saturation level are the only oximetry data integrated, and they are
            // filed under the SecondsAtPressure kind, which is the key readers of
            // GetDayOximetryHistograms must use.
            this.SetDayOximstryHistogramData(date, HistogramCounterAtMeasuredValue.SecondsAtPressure, histoContainer.secondsAtO2SaturationLevel);
            // No other histo metrics to set
        }

        /// <summary>
        /// This Integrates all of the pressure, leak, frequency, and setting statistics we calculated from 
        /// all the session information we attached to the day.
        /// </summary>
        /// <param name="summaryCalcs">The summary calculations.</param>
        /// <param name="date">The date that these will be set for.</param>
        private void IntegrateSummaryCalculations(DaySummaryCalculations summaryCalcs, DateTime date)
        {
            // Every ValuePair in the container carries a CurrentValue and a TotalDuration; the
            // setters below differ in whether they divide one by the other and in which of the two
            // they test.
            SummaryContainer sc = summaryCalcs.SummaryContainer;
            // maxDuration and humidificationMethodForTheDay track the humidification category with
            // the most seconds in the block near the end of this method.
            float maxDuration = 0.0f;
            HumidificationMethod humidificationMethodForTheDay = HumidificationMethod.Unknown;

            // The humidifier on-time is stored as seconds, and the humidifier setting as the
            // duration-weighted mean: CurrentValue 7200 over 3600 s gives 2. A negative value
            // skips the setting but keeps the on-time.
            if (sc.humidifierSetting.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.PctTimeHumidifierOn, (float)sc.humidifierSetting.TotalDuration.TotalSeconds);
                if (sc.humidifierSetting.CurrentValue >= 0)
                {
                    this.SetDaySetting(date, Settings.HumidifierSetting, (float)(sc.humidifierSetting.CurrentValue / sc.humidifierSetting.TotalDuration.TotalSeconds));
                }
            }

            this.SetDaySettingAverage(date, Settings.FlexSetting, sc.flexSetting);
            // Last-seen pressure settings are stored undivided and only when some duration was
            // accumulated.
            this.SetDaySettingIfDurationGTZero(date, Settings.MaxIpapPressure16, sc.lastIpapPressureSetting);
            this.SetDaySettingIfDurationGTZero(date, Settings.MaxCpapPressure, sc.lastCpapPressureSetting);
            this.SetDaySettingIfDurationGTZero(date, Settings.MaxEpapPressure16, sc.lastEpapPressureSetting);

            // Titrated pressure settings are duration-weighted means, each skipped when its pair
            // has no duration.
            this.SetDaySettingAverage(date, Settings.CpapAverageTitratedPressure, sc.cpapPressureSetting);
            this.SetDaySettingAverage(date, Settings.EpapAverageTitratedPressure, sc.epapPressureSetting);
            this.SetDaySettingAverage(date, Settings.IpapAverageTitratedPressure, sc.ipapPressureSetting);
            
            this.SetDayStatisticAverage(date, Statistics.AvgPressureCpap, sc.averageCpapPressure);
            this.SetDaySettingAverage(date, Settings.CpapMaxPressureRange, sc.maxCpapPressureSetting);
            this.SetDaySettingAverage(date, Settings.CpapMinPressureRange, sc.minCpapPressureSetting);
            this.SetDayStatisticAverage(date, Statistics.NinetyPctPressureCpap, sc.ninetyPercentCpapPressure);
            this.SetDayStatisticAverage(date, Statistics.NinetyPctPressureEpap, sc.ninetyPercentEpapPressure);
            this.SetDayStatisticAverage(date, Statistics.NinetyPctPressureIpap, sc.ninetyPercentIpapPressure);

            this.SetDayStatisticAverage(date, Statistics.FlowLimitationIndex, sc.flowLimitationIndex);
            this.SetDayStatisticAverage(date, Statistics.SnoreIndex, sc.vibratorySnoreIndex);
            // Peak leak also goes through the averaging setter, so the stored value is its
            // CurrentValue divided by the accumulated seconds.
            this.SetDayStatisticAverage(date, Statistics.PeakLeakRate, sc.maxLeak);
            this.SetDayStatisticAverage(date, Statistics.NinetyPctLeakRate, sc.ninetyPercentLeak);
            this.SetDayStatisticAverage(date, Statistics.AvgLeakRate, sc.averageLeak);
            this.SetDayStatisticAverage(date, Statistics.AverageUnintendedLeak, sc.averageUnintendedLeak);

            // Large-leak seconds and both percentages derived from them are written only when some
            // duration was accumulated; the percentages come from the large-leak seconds and the
            // total seconds of that pair.
            if (sc.secondsOfLargeLeak.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.NumberOfSecondsLargeLeak, sc.secondsOfLargeLeak.CurrentValue);

                float maskFitPercentage = SummarizationCalculations.GetMaskFitPercentage(sc.secondsOfLargeLeak.CurrentValue, (float)sc.secondsOfLargeLeak.TotalDuration.TotalSeconds);

                this.SetDayStatistic(date, Statistics.MaskFitPercentage, maskFitPercentage);

                float largeLeakPercentage = SummarizationCalculations.GetLargeLeakPercentage(sc.secondsOfLargeLeak.CurrentValue, (float)sc.secondsOfLargeLeak.TotalDuration.TotalSeconds);

                this.SetDayStatistic(date, Statistics.PctLargeLeak, largeLeakPercentage);
            }
            
            // Second counts for desaturation and breathing patterns are stored undivided and
            // skipped when no duration was accumulated.
            this.SetDayStatisticIfDurationGTZero(date, Statistics.SecondsOfDesaturation88AndBelow, sc.secondsAtDesaturation88AndBelow);
            this.SetDayStatisticIfDurationGTZero(date, Statistics.SecondsOfVariableBreathing, sc.secondsOfVariableBreathing);
            this.SetDayStatisticIfDurationGTZero(date, Statistics.SecondsOfPeriodicBreathing, sc.secondsOfPeriodicBreathing);

            // This write has no guard, so the day always gets MaxAutoCpapTitratedPressure,
            // whatever CurrentValue holds, including a negative one.
            this.SetDayStatistic(date, Statistics.MaxAutoCpapTitratedPressure, sc.maxTitratedCpapPressure.CurrentValue);
            this.SetDayStatisticIfDurationGTZero(date, Statistics.SecondsOfExcessivePressure, sc.secondsOfExcessivePressure);
            // Bi-level pressure extremes are stored undivided when non-negative.
            // MaxIpapPressureBiLevel written here can be replaced further down by the weighted
            // maximum.
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MaxEpapPressureBiLevel, sc.maxTitratedEpapPressure.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MaxIpapPressureBiLevel, sc.maxTitratedIpapPressure.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MinEpapPressureBiLevel, sc.minTitratedEpapPressure.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MinIpapPressureBiLevel, sc.minTitratedIpapPressure.CurrentValue);
            this.SetDayStatisticIfDurationGTZero(date, Statistics.SecondsOfApnea, sc.secondsOfApnea);
            this.SetDayStatisticIfDurationGTZero(date, Statistics.SecondsOfObstructiveApnea, sc.secondsOfObstructedAirwayApnea);
            this.SetDayStatisticIfDurationGTZero(date, Statistics.SecondsOfClearAirwayApnea, sc.secondsOfClearAirwayApnea);

            // IpapMinPressureRange has to be written here, before the max IPAP fallback below
            // reads it back.
            this.SetDaySettingAverage(date, Settings.EpapMinPressureRange, sc.minEpapPressureSetting);
            this.SetDaySettingAverage(date, Settings.IpapMaxPressureRange, sc.maxIpapPressureSetting);
            this.SetDaySettingAverage(date, Settings.IpapMinPressureRange, sc.minIpapPressureSetting);
            this.SetDayStatisticAverage(date, Statistics.PeakFlow, sc.peakFlow);

            this.SetDayStatisticAverage(date, Statistics.PctNightPeriodicBreathing, sc.pctNightPB);
            this.SetDayStatisticAverage(date, Statistics.PctNightVariableBreathing, sc.pctNightVB);
            this.SetDayStatisticAverage(date, Statistics.PctNightCSR, sc.pctNightCSR);
            this.SetDayStatisticAverage(date, Statistics.AverageBreathRate, sc.breathRate);

            this.SetDayStatisticIfDurationGTZero(date, Statistics.ApneaCount, sc.apneaCount);

            if(sc.avgPeakIpap.CurrentValue >= 0)        //We want summaries to be able to store '0'
            {
                this.SetDayStatistic(date, Statistics.AveragePeakIpap, sc.avgPeakIpap.CurrentValue);
            }

            this.SetDaySettingAverage(date, Settings.PressureSupportTidalVolumeSetting, sc.targetTidalVolumeSetting);
            this.SetDaySettingAverage(date, Settings.PressureSupportRateSetting, sc.avapsRateSetting);
            
            // When there is max IPAP data and it lines up one to one with the minimum settings,
            // MaxIpapPressureBiLevel becomes the duration-weighted mean of the max values that
            // exceed their matching minimum; lists of unequal length leave the value written
            // earlier.
            if (sc.maxIpapPressureList.maxIpap.Count > 0)
            {
                bool maxIpapValueAvailable = false;
                float maxIpapValue = 0.0f;
                TimeSpan maxIpapTimespan = TimeSpan.Zero;
                if (sc.maxIpapPressureList.maxIpap.Count == sc.maxIpapPressureList.minIpapSettings.Count)
                {
                    for (int idx = 0; idx < sc.maxIpapPressureList.maxIpap.Count; ++idx)
                    {
                        if (sc.maxIpapPressureList.maxIpap[idx].CurrentValue > sc.maxIpapPressureList.minIpapSettings[idx].CurrentValue)
                        {
                            maxIpapValueAvailable = true;
                            // Example: 20 held for 3600 s and 18 for 1800 s, both above their
                            // minimum, give (72000 + 32400) / 5400 = 19.33.
                            maxIpapValue += (sc.maxIpapPressureList.maxIpap[idx].CurrentValue * (float)sc.maxIpapPressureList.maxIpap[idx].TotalDuration.TotalSeconds);
                            maxIpapTimespan += sc.maxIpapPressureList.maxIpap[idx].TotalDuration;
                        }
                    }
                    if (maxIpapValueAvailable)
                    {
                        this.SetDayStatistic(date, Statistics.MaxIpapPressureBiLevel, maxIpapValue / (float)maxIpapTimespan.TotalSeconds);
                    }
                    else
                    {
                        // With no max value above its minimum, the day's IpapMinPressureRange
                        // setting is stored instead; if that setting is missing,
                        // GetSummarizedDaySetting leaves 0 and 0 is stored.
                        float maxIpapMin = 0.0f;
                        GetSummarizedDaySetting(date, Settings.IpapMinPressureRange, out maxIpapMin);
                        this.SetDayStatistic(date, Statistics.MaxIpapPressureBiLevel, maxIpapMin);
                    }
                }
            }

            this.SetDayStatisticAverage(date, Statistics.AvgEpapPressure, sc.avgEpap);

            this.SetDayStatisticAverage(date, Statistics.AvgMinuteVentilation, sc.avgMinuteVent);
            this.SetDayStatisticAverage(date, Statistics.AvgIpapPressure, sc.avgIpap);
            this.SetDayStatisticAverage(date, Statistics.PctTriggeredBreaths, sc.pctTrigBreaths);
            this.SetDayStatisticAverage(date, Statistics.RERAindex, sc.reraIndex);
            this.SetDayStatisticAverage(date, Statistics.AvgPressureSupport, sc.avgPressureSupport);
            this.SetDayStatisticAverage(date, Statistics.NinetyPctPressureSupport, sc.ninetyPercentPressureSupport);

            // These settings need both a non-negative value and a positive duration before the
            // duration-weighted mean is stored.
            this.SetDaySettingAverageIfValueGTEZero(date, Settings.EpapMaxPressureRange, sc.maxEpapPressureSetting);
            this.SetDaySettingAverageIfValueGTEZero(date, Settings.PressureMax, sc.maxPressureSetting);
            this.SetDaySettingAverageIfValueGTEZero(date, Settings.MinPressureSupportSetting, sc.minPressureSupportSetting);
            this.SetDaySettingAverageIfValueGTEZero(date, Settings.MaxPressureSupportSetting, sc.maxPressureSupportSetting);

            this.SetDayStatisticAverage(date, Statistics.HypopneaIndex, sc.hypopneaIndex);
            this.SetDayStatisticAverage(date, Statistics.ClearAirwayHypopneaIndex, sc.clearAirwayHypopneaIndex);
            this.SetDayStatisticAverage(date, Statistics.ObstructedAirwayHypopneaIndex, sc.obstructedAirwayHypopneaIndex);

            this.SetDayStatisticAverageIfValueGTEZero(date, Statistics.LargeLeakAHIndex, sc.largeLeakAHIndex);

            Dictionary<Statistics, float> dayStatistics;
            // This is the live statistics dictionary, taken once; statistics written after this
            // line still appear in it, so the hypopnea total and AHI below see everything written
            // before their own calls.
            this.GetDayStatistics(date, out dayStatistics);
            // A negative value is skipped here, and a zero duration is skipped inside
            // SetDaySettingAverage.
            if (sc.pressureSupportSetting.CurrentValue >= 0)
            {
                this.SetDaySettingAverage(date, Settings.PressureSupportSetting, sc.pressureSupportSetting);
            }

            if (sc.breathRateSetting.CurrentValue >= 0)
            {
                this.SetDaySettingAverage(date, Settings.MinBreathRate, sc.breathRateSetting);
            }

            // Computed from whatever statistics the dictionary holds at this point, so moving
            // writes across this line can change the total.
            float totalHypopnea = SummarizationCalculations.GetTotalHypopnea(dayStatistics);
            this.SetDayStatistic(date, Statistics.HypopneaCount, totalHypopnea);

            this.SetDayStatisticAverage(date, Statistics.NRAHindex, sc.nrahIndex);
            this.SetDayStatisticAverage(date, Statistics.ApneaIndex, sc.apneaIndex);
            this.SetDayStatisticAverage(date, Statistics.ObstructedAirwayApneaIndex, sc.obstructedAirwayApneaIndex);
            this.SetDayStatisticAverage(date, Statistics.ClearAirwayApneaIndex, sc.clearAirwayApneaIndex);
            // Runs after the apnea indexes and HypopneaCount have been written, against the same
            // live dictionary.
            float ahi = SummarizationCalculations.GetAHI(dayStatistics);

            this.SetDayStatistic(date, Statistics.AHI, ahi);
            
            this.SetDayStatisticAverageIfValueGTEZero(date, Statistics.ObstructedBreathingIndex, sc.obstructedBreathingIndex);
            
            this.SetDayStatisticAverage(date, Statistics.AveragePressure, sc.minAPAPpressure);
            this.SetDayStatisticAverage(date, Statistics.VariableBreathingIndex, sc.variableBreathingIndex);
            this.SetDayStatisticAverage(date, Statistics.AvgTidalVolume, sc.avgExhaledTidalVolume);
            this.SetDayStatisticAverage(date, Statistics.AvgTidalVolumeTimesBreathRate, sc.avgTitTot);

            // Heart-rate and saturation extremes are stored undivided when non-negative, while
            // their averages go through the duration division.
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MinHeartRate, sc.minHeartRate.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MaxHeartRate, sc.maxHeartRate.CurrentValue);
            this.SetDayStatisticAverage(date, Statistics.AverageHeartRate, sc.avgHeartRate);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MinO2Saturation, sc.minO2Saturation.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.MaxO2Saturation, sc.maxO2Saturation.CurrentValue);
            this.SetDayStatisticAverage(date, Statistics.AverageO2Saturation, sc.avgO2Saturation);
            this.SetDayStatisticAverage(date, Statistics.MaxExhaledTidalVolumeP5, sc.representativeMaxExhaledTidalVolume);
            this.SetDayStatisticAverage(date, Statistics.MinExhaledTidalVolumeP95, sc.representativeMinExhaledTidalVolume);

            this.SetDayStatisticAverage(date, Statistics.AvgHumidityLevelSetting, sc.avgHumidityLevelSetting);
            this.SetDayStatisticAverage(date, Statistics.AvgHumidifierSetting, sc.avgHumidifierSetting);
            this.SetDayStatisticAverage(date, Statistics.AvgHeatedTubeSetting, sc.avgHeatedTubeSetting);

            
            // Each humidification category with accumulated duration records its seconds and
            // competes for the dominant method. The test is strict and maxDuration starts at 0, so
            // a winner needs more than 0 seconds and an earlier category keeps a tie: Classic 1200
            // and HeatedTube 1200 leave Classic.
            if (sc.secondsOfClassicHumidification.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.SecondsOfClassicHumidification, sc.secondsOfClassicHumidification.CurrentValue);

                if (sc.secondsOfClassicHumidification.CurrentValue > maxDuration)
                {
                    maxDuration = sc.secondsOfClassicHumidification.CurrentValue;
                    humidificationMethodForTheDay = HumidificationMethod.Classic;
                }
            }

            if (sc.secondsOfSystemOneHumidification.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.SecondsOfSystemOneHumidification, sc.secondsOfSystemOneHumidification.CurrentValue);

                if (sc.secondsOfSystemOneHumidification.CurrentValue > maxDuration)
                {
                    maxDuration = sc.secondsOfSystemOneHumidification.CurrentValue;
                    humidificationMethodForTheDay = HumidificationMethod.SystemOne;
                }
            }

            if (sc.secondsOfHeatedTubeHumidification.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.SecondsOfHeatedTubeHumidification, sc.secondsOfHeatedTubeHumidification.CurrentValue);

                if (sc.secondsOfHeatedTubeHumidification.CurrentValue > maxDuration)
                {
                    maxDuration = sc.secondsOfHeatedTubeHumidification.CurrentValue;
                    humidificationMethodForTheDay = HumidificationMethod.HeatedTube;
                }
            }

            if (sc.secondsOfDisconnectedHumidification.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.SecondsOfDisconnectedHumidification, sc.secondsOfDisconnectedHumidification.CurrentValue);

                if (sc.secondsOfDisconnectedHumidification.CurrentValue > maxDuration)
                {
                    maxDuration = sc.secondsOfDisconnectedHumidification.CurrentValue;
                    humidificationMethodForTheDay = HumidificationMethod.Disconnected;
                }
            }

            if (sc.secondsOfErrorHumidifcation.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.SecondsOfErrorHumidification, sc.secondsOfErrorHumidifcation.CurrentValue);

                if (sc.secondsOfErrorHumidifcation.CurrentValue > maxDuration)
                {
                    maxDuration = sc.secondsOfErrorHumidifcation.CurrentValue;
                    humidificationMethodForTheDay = HumidificationMethod.Error;
                }
            }

            if (sc.secondsOfPassoverHumidification.TotalDuration > TimeSpan.Zero)
            {
                this.SetDayStatistic(date, Statistics.SecondsOfPassoverHumidification, sc.secondsOfPassoverHumidification.CurrentValue);

                if (sc.secondsOfPassoverHumidification.CurrentValue > maxDuration)
                {
                    maxDuration = sc.secondsOfPassoverHumidification.CurrentValue;
                    humidificationMethodForTheDay = HumidificationMethod.Passover;
                }
            }

            // With no winning category the method stays Unknown, and it is stored only when its
            // integer value is non-negative; the enum value is stored as a float.
            if((int)humidificationMethodForTheDay >= 0)
            {
                this.SetDaySetting(date, Settings.DominantHumidificationMethod, (int)humidificationMethodForTheDay);
            }

            this.SetDaySettingIfDurationGTZero(date, Settings.AutoSetCapable, sc.autoCheckStatsCapable);

            this.SetDayStatisticAverage(date, Statistics.AvgAmbientTemperatureCelcius, sc.avgAmbientTemperatureCelcius);
            this.SetDayStatisticAverage(date, Statistics.AvgAmbienttRelativeHumidity, sc.avgAmbientHumidity);
            // LastSetPressure keeps the last value undivided, while AverageLastSetPressure divides
            // it by the accumulated seconds.
            this.SetDayStatisticIfDurationGTZero(date, Statistics.LastSetPressure, sc.lastCpapPressure);
            this.SetDayStatisticAverage(date, Statistics.AverageLastSetPressure, sc.averageLastCpapPressure);
            
            this.SetDayStatisticIfDurationGTZero(date, Statistics.EzStartMaxPressure, sc.lastEZStartMaxPressure);

            this.SetDaySettingIfDurationGTZero(date, Settings.HeatedTubeVariesDuringTherapy, sc.heatedTubeSettingVaries);
            this.SetDaySettingIfDurationGTZero(date, Settings.HumidifierVariesDuringTherapy, sc.humidifierSettingVaries);
            this.SetDaySettingIfDurationGTZero(date, Settings.HumidityLevelVariesDuringTherapy, sc.humidityLevelSettingVaries);

            if (sc.inspiratoryTimeSetting.CurrentValue >= 0)
            {
                // The inspiratory time setting is the duration-weighted mean of its pair.
                this.SetDaySetting(date, Settings.InspiratoryTimeSetting, (float)(sc.inspiratoryTimeSetting.CurrentValue / sc.inspiratoryTimeSetting.TotalDuration.TotalSeconds));
            }

            this.SetDayStatisticIfDurationGTZero(date, Statistics.OpeningAdaptiveThresholdPressure, sc.openingAdaptiveThresholdPressure);

            // Last-seen humidification and heated-tube settings and the GPAP flag are stored
            // undivided when some duration was accumulated.
            this.SetDaySettingIfDurationGTZero(date, Settings.HighEndHeatedTubeTemperature, sc.lastHeatedTubeSetting);
            this.SetDaySettingIfDurationGTZero(date, Settings.LastHumidificationMethod, sc.lastHumidificationMethodSetting);
            this.SetDaySettingIfDurationGTZero(date, Settings.LastHumidityLevel, sc.lastHumidityLevelSetting);
            this.SetDaySettingIfDurationGTZero(date, Settings.GPAP, sc.gpapActive);

            // Alarm and event counts are stored as their CurrentValue; a negative count is treated
            // as absent, while zero is stored.
            this.SetDayStatisticIfValueGTEZero(date, Statistics.PatientDiscos, sc.patientDiscoCount.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.HighPressure, sc.highPressure.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.LowPressure, sc.lowPressure.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.LowExhaledMinuteVentilation, sc.lowMinuteVent.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.ApneaAlarm, sc.apneaAlarm.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.LowPressureSupport, sc.lowPressureSupport.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.LowExhaledTidalVolume, sc.lowTidalVolume.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.RampActivation, sc.rampActivation.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.CSR, sc.csr.CurrentValue);
            this.SetDayStatisticIfValueGTEZero(date, Statistics.O2DesSaturation, sc.o2DesaturationCount.CurrentValue);
        }
        
        #region Output Methods

        /// <summary>
        /// Get the days and sessions intersecting them.
        /// </summary>
        /// <returns>The days and sessions intersecting them.</returns>
        public IDictionary<DateTime, SortedList<DateTime, DaySessionInfo>> GetSessionsIntersectingDay()
        {
            // Returns the live collection, which holds only days that had at least one session
            // filed at end of day.
            return this.sessionsIntersectingDay;
        }

        /// <summary>
        /// This gets the Connect Time Duration for the day and integer in 
        /// seconds. 
        /// </summary>
        /// <returns>The time list.</returns>
        public IDictionary<DateTime, float> GetConnectTimeDuration()
        {
            // Live collection: -1 means a prepared day received no connect time, while days
            // outside the prepared range appear only once they receive some.
            return this.connectTimeDuration;
        }

        /// <summary>
        /// This gets the Connect Time Duration for the day and integer in 
        /// seconds. 
        /// </summary>
        /// <returns>The time list.</returns>
        public IDictionary<DateTime, List<AbsoluteTimeDuration>> GetConnectTimePOU()
        {
            // Each day's list holds one entry per day-split connect piece, in arrival order.
            return this.connectTimePOU;
        }

        public SortedList<DateTime, List<RelativeTimePeriodicChannel>> GetRelativeTimePeriodicChannels()
        {
            // Returns the internal collection itself, not a copy.
            return this.periodicChannels;
        }

        /// <summary>
        /// This gets the list of all relative times and durations for a given day, as parsed from events 
        /// we are watching for daily reports.
        /// </summary>
        /// <param name="day">The day to return a list for.</param>
        /// <returns>A sorted list, by start time of dictionary list of events and durations paired with 
        /// keys by SessionEvents.</returns>
        public Dictionary<SessionEvents, List<RelativeTimeData>> GetDayEvents(DateTime day)
        {
            // The indexer throws KeyNotFoundException for a day that was neither prepared nor
            // given an event through SetDayEvent.
            return this.ListOfDaysWithEvents[day];
        }

        /// <summary>
        /// This gets the Blower Time Duration for the day and integer in 
        /// seconds. 
        /// </summary>
        /// <returns>The time list.</returns>
        public IDictionary<DateTime, float> GetBlowerTimeDuration()
        {
            // Live collection with the same -1 convention as the connect tally.
            return this.blowerTimeDuration;
        }

        /// <summary>
        /// This gets the Blower Time Duration for each day and integer in 
        /// seconds. 
        /// </summary>
        /// <returns>The time list.</returns>
        public IDictionary<DateTime, List<AbsoluteTimeDuration>> GetBlowerTimePOU()
        {
            // Each day's list holds one entry per day-split blower piece, in arrival order.
            return this.blowerTimePOU;
        }

        /// <summary>
        /// This gets the ending Therapy Mode for each day.
        /// </summary>
        /// <returns>The list of end of day modes.</returns>
        public IDictionary<DateTime, TherapyModes> GetLastOfDayTherapyMode()
        {
            // Off remains for prepared days whose end-of-day event had no sessions.
            return this.lastOfDayTherapyMode;
        }

        /// <summary>
        /// This gets the mode variant flags for the last session of the day.    
        /// </summary>
        /// <returns>The list of end of day mode variants.</returns>
        public IDictionary<DateTime, TherapyModeVariantFlags> GetLastOfDayModeVariant()
        {
            // None remains for prepared days whose end-of-day event had no sessions.
            return this.lastOfDayModeVariant;
        }

        /// <summary>
        /// This gets the last session of day device data source.
        /// </summary>
        /// <returns>The list of last o fday device data source</returns>
        public IDictionary<DateTime, DeviceDataSource> GetLastOfDayDeviceDataSource()
        {
            // NotSet remains for prepared days whose end-of-day event had no sessions.
            return this.lastOfDayDeviceDataSource;
        }

        /// <summary>
        /// This gets the statistics for this day from the statistics storage 
        /// dictionary.  This key : value pair dictionary is where we store 
        /// everything from simple stats like AHI and averages, to more complex
        /// ones like deltas between our requested settings and pressures given.
        /// </summary>
        /// <param name="day">The day to use.</param>
        /// <returns>The Statistics dictionary for a given date entry.</returns>
        public Dictionary<Statistics, float> GetDayStatistics(DateTime day)
        {
            // Throws KeyNotFoundException for days not passed to the constructor; the dictionary
            // returned is the same one the setters write into.
            return this.ListOfDaysWithStats[day];
        }

        /// <summary>
        /// This gets the settings for this day from the settings storage 
        /// dictionary.  This key : value pair dictionary is where we store
        /// the information about things that were identified as fairly 
        /// persistent settings, such as max pressure differences and device
        /// mode ranges.  Truly persistent settings, should never drift from
        /// day to day, however, on the 560, as bundle sizes get smaller, the
        /// risk of them doing so while in therapy becomes more of a reality.
        /// </summary>
        /// <param name="day">The day to use.</param>
        /// <returns>The Settings dictionary for a day.</returns>
        public Dictionary<Settings, float> GetDaySettings(DateTime day)
        {
            // Throws KeyNotFoundException for days not passed to the constructor; settings written
            // after this call still appear in the returned dictionary.
            return this.ListOfDaysWithSettings[day];
        }

        public Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCounterAtPressureData>>>
            GetDayHistograms(DateTime day)
        { 
            // Every histogram kind is present as a key; kinds that received no integrated data
            // hold empty lists.
            return this.eventsAtPressureHistogram[day];
        }

        public Dictionary<HistogramCounterAtMeasuredValue, SortedList<int, List<HistogramCountersAtOxygenSaturationData>>>
            GetDayOximetryHistograms(DateTime day)
        {
            // Holds only kinds that have been written, which from
            // IntegrateOximetryHistogramCalculations is just SecondsAtPressure.
            return this.eventsAtOximetryLevelHistogram[day];
        }

        #endregion Output Methods

        #region Wire Up Methods
        /// <summary>
        /// This wires up this daily summarization and calculator with the 
        /// processor we are using to handle events. When new events come 
        /// in that need to be handled, they will trigger the approriate 
        /// event in the DeviceEventProcessor, which will forward this to 
        /// the handler for it, and bubble the consequences back up our 
        /// instance.
        /// </summary>
        /// <param name="eventProcessor">The Event we need to watch.</param>
        private void WireEvents(PTDDeviceEventProcessor eventProcessor)
        {
            // Blower and connect occurrences feed the duration tallies, session events go through
            // the summary-type filter, and end of day triggers the calculations.
            eventProcessor.BlowerOccuranceEvent += new PTDDeviceEventProcessor.PTDEventHandler(SetBlowerTimeDuration);
            eventProcessor.ConnectOccuranceEvent += new PTDDeviceEventProcessor.PTDEventHandler(this.SetConnectTimeDuration);
            // Each += adds another delegate, so wiring the same processor twice would run every
            // handler twice per event.
            eventProcessor.SessionEvent += new PTDDeviceEventProcessor.SessionEventHandler(this.AddToDayEvents);
            eventProcessor.EndOfDayEvent += new PTDDeviceEventProcessor.EndOfDayEventHandler(this.HandleEndOfDay);
        }
        #endregion Wire Up Methods
        #endregion public methods
        #endregion instance members
    }
}
