/*
 * Builds one day's therapy summary by folding per-session values into a shared SummaryContainer.
 * Sessions come in either as TherapySessionAndDurationPair objects, whose device and oximetry
 * summaries are walked statistic by statistic, or as a SummarizedSession with a DaySessionInfo,
 * whose statistic and setting dictionaries are walked key by key. Both paths use the same two
 * measures: the session's connect time inside the day and its total connect time. Averages are
 * kept as time-weighted sums plus summed duration, and counts and durations are scaled by the
 * day's share of the session. Extremes, "last" values and change flags live in instance fields, so
 * one instance should serve one day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Accumulator for a single day. Every Add/Perform call adds to the same container and to the
    /// same running fields (last settings, maxima, change flags, carried minimum readings). Results
    /// therefore depend on every session fed in since construction, and for the "last" and
    /// change-flag values they also depend on the order of the calls.
    /// </summary>
    internal sealed class DaySummaryCalculations
    {
        /// <summary>
        /// Target of every accumulation in this class. It is created once and never replaced, so
        /// the SummaryContainer property hands callers the same object that later calls keep
        /// changing.
        /// </summary>
        private SummaryContainer summaryContainer = new SummaryContainer();
        /// <summary>
        /// Most recent non-zero flex setting seen on either input path. Gpapflex also updates it.
        /// It stays at -1 when no non-zero flex value has been fed in.
        /// </summary>
        private float lastFlexSetting = valueNegativeOne;
        /// <summary>
        /// Most recent humidifier value from HumidifierAttached, HumidifierEnabled or the
        /// HumidifierSetting counter. It is -1 until one of those arrives with a usable value.
        /// </summary>
        private float lastHumidifierSetting = valueNegativeOne;
        /// <summary>
        /// Largest raw average CPAP value seen across sessions. It is not weighted by duration, so
        /// a very short session with a high average can set it. It stays at -1 if no average CPAP
        /// statistic arrives.
        /// </summary>
        private float maxAvgCpap = valueNegativeOne;

        /// <summary>
        /// The previous session's average humidifier temperature, humidity level and heated tube
        /// temperature. Each is compared with the next session's value to detect a change during
        /// the day, and -1 means no earlier value has been stored yet, so the first session can
        /// never count as a change.
        /// </summary>
        private float currentAverageHumidifierSetting = valueNegativeOne;
        private float currentAverageHumidityLevelSetting = valueNegativeOne;
        private float currentAverageHeatedTubeSetting = valueNegativeOne;
        /// <summary>
        /// Sum of in-day connect time for sessions whose HumidifierEnabled setting is neither zero
        /// nor -1.
        /// </summary>
        private TimeSpan lastHumidifierSettingDuration = TimeSpan.Zero;

        /// <summary>
        /// Named literals used for the sentinel and threshold checks: 0 and -1 for "no value", 4
        /// for the flex value that is left out of the average, and 6 for the humidifier cut-off.
        /// </summary>
        private const float valueZero = 0.0F;
        private const float valueNegativeOne = -1.0F;
        private const float valueFour = 4.0F;
        private const float valueSix = 6.0F;

        /// <summary>
        /// The last non-zero, non -1 lowest heart rate, carried across calls. When a later session
        /// reports 0, the minimum update uses this earlier reading instead. Both input paths share
        /// it.
        /// </summary>
        private float tempValHeartRate=0;
        /// <summary>
        /// The same carry-over as the heart-rate field, applied to minimum SpO2 readings from
        /// either input path.
        /// </summary>
        private float tempValO2=0;
        /// <summary>
        /// Sticky bit flags for the heated tube, humidifier and humidity level. Each is set to 1
        /// when the matching average changes between sessions, and it is also OR'd with each
        /// session's enabled value. Once a bit is set, no code here clears it.
        /// </summary>
        private uint lastHumidifierSettingVaries;
        private uint lastHeatedTubeSettingVaries;
        private uint lastHumidityLevelSettingVaries;

        /// <summary>
        /// Exposes the running maximum of raw average CPAP values, or -1 if no average CPAP
        /// statistic has been processed.
        /// </summary>
        public float MaxAvgCpap
        {
            get
            {
                return maxAvgCpap;
            }
        }

        /// <summary>
        /// Exposes the last non-zero flex value fed in. This includes a value of 4, which is
        /// recorded here even though it is left out of the flex average.
        /// </summary>
        public float LastFlexSetting
        {
            get
            {
                return lastFlexSetting;
            }
        }

         /// <summary>
         /// Exposes the last humidifier value recorded by the humidifier cases, or -1 if none has
         /// qualified.
         /// </summary>
         public float LastHumidifierSetting
        {
             get
             {
                 return lastHumidifierSetting;
             }
        }
        /// <summary>
        /// Returns the live container, not a snapshot. Reading it before all sessions of the day
        /// are added gives partial sums.
        /// </summary>
        public SummaryContainer SummaryContainer
        {
            get
            {
                return summaryContainer;
            }
        }

        /// <summary>
        /// Entry point for the pair-based path. The device summary is processed before the oximetry
        /// summary, each only when present. The order matters for state both summaries can touch,
        /// such as the carried minimum heart-rate and SpO2 readings, which the later summary can
        /// overwrite.
        /// </summary>
        internal void AddPairForCalculation(TherapySessionAndDurationPair pair)
        {
            // A session without a device summary skips straight to the oximetry check. Nothing is
            // added for it on this branch, not even duration.
            if (pair.TZAdjustedSession.Session.TherapyDeviceSummary != null)
            {
                TherapyDeviceSummary summary = pair.TZAdjustedSession.Session.TherapyDeviceSummary;
                PerformCalculation(summary, pair);
            }

            // Oximetry values go through the same dispatcher as device values. Their heart-rate
            // and SpO2 cases feed the same minimum, maximum and average slots.
            if (pair.TZAdjustedSession.Session.OximetrySummary != null)
            {
                SessionSummary summary = pair.TZAdjustedSession.Session.OximetrySummary;
                PerformCalculation(summary, pair);
            }



        }

        /// <summary>
        /// Routes every statistic in the summary to the pair-based SetStatistic. A null summary is
        /// a no-op. Apart from the statistic itself, every statistic from this summary is weighted
        /// with the same pair durations.
        /// </summary>
        public void PerformCalculation(SessionSummary summary, TherapySessionAndDurationPair pair)
        {
            if (summary != null)
            {

                // Enum.GetValues returns the members in ascending order of their underlying
                // values, so that order fixes which statistic kind is processed first. Kinds that
                // SetStatistic has no case for are enumerated but produce no change.
                foreach (StatisticType statType in Enum.GetValues(typeof(StatisticType)))
                {
                    // The summary supplies a separate enumerator for each statistic kind. A kind
                    // with no entries yields an enumerator whose first MoveNext returns false.
                    var enumerator = summary.GetStatisticsEnumerator(statType);
                    while (enumerator.MoveNext())
                    {
                        // Current is cast to StatisticData. Each item must derive from it, or the
                        // cast throws an InvalidCastException.
                        StatisticData stat = (StatisticData)enumerator.Current;
                        SetStatistic(stat, pair, summary);
                    }

                }

            }
        }

        /// <summary>
        /// Iterate through the summarized session and put the values into the correct bins (statistics or settings)
        ///
        /// To avoid double accounting, statistics that are summarized per session but are NOT session averages are to be
        /// time weighted based on the day inclusive connect duration (overlap of session and local day) in relation to
        /// the total session connect duration.
        /// </summary>
       public void AddSummarizedSessionForCalculation(SummarizedSession ss, DaySessionInfo dsi)
        {
            //Statistics
            if (ss != null)
            {
                // A session without a statistics dictionary still reaches the settings block
                // below. Only its statistics are skipped.
                if (ss.SessionStatistics != null)
                {
                    // Each statistic key is handled once per session, and the dictionary's
                    // enumeration order is the order of processing.
                    foreach (KeyValuePair<Statistics, float> pair in ss.SessionStatistics)
                    {
                        Statistics stat = pair.Key;
                        float value = pair.Value;
                        // Negative values are dropped before dispatch, which removes the -1 "not
                        // available" marker. As a result the -1 checks inside SetStatistic are
                        // never true on this path, but zero values do get through.
                        if (value >= 0.0F)
                        {
                            SetStatistic(stat, value, dsi, ss);
                        }
                    }
                }

                //Settings
                if (ss.SessionSettings != null)
                {

                    //Add in Zero humidifier settings if humidifier is not attached for the duration of the whole day
                    if (!ss.SessionSettings.ContainsKey(Settings.HumidifierAttached))
                    {
                        // This runs only when HumidifierAttached is absent. If HumidifierEnabled
                        // is present with any value other than -1 (zero included), the session's
                        // in-day time is counted as humidifier setting 0. Example: 3600 s in the
                        // day adds 0 to the weighted sum and 3600 s to the duration, which pulls
                        // the day's mean humidifier setting toward zero.
                        if (ss.SessionSettings.Where(t => t.Key == Settings.HumidifierEnabled && !(t.Value == valueNegativeOne)).Count() > 0)
                        {
                            // A zero is added as the weighted part, so only the duration below
                            // affects the average.
                            summaryContainer.humidifierSetting.AddValue(0.0F);
                            summaryContainer.humidifierSetting.TotalDuration +=
                                dsi.SessionConnectDurationInDay;
                        }
                    }
                    // The settings dictionary is walked after the zero-humidifier check above.
                    // HumidifierEnabled is therefore handled again here, this time through
                    // SetSetting, where it can update the last humidifier value.
                    foreach (KeyValuePair<Settings, float> pair in ss.SessionSettings)
                    {
                        Settings stat = pair.Key;
                        float value = pair.Value;
                        // As with statistics, negative setting values (the -1 marker) never reach
                        // SetSetting.
                        if (value >= 0.0F)
                        {
                            //Humidifier setting handling
                            bool humidifierSettingDetected = false;
                            // The detected flag from SetSetting is received into a local and
                            // discarded, so no decision here depends on it.
                            SetSetting(stat, value, dsi, ss, out humidifierSettingDetected);
                        }
                    }
                }
            } 
        }


        /// <summary>
        /// Maps one setting of a summarized session onto the container, weighting by the session's
        /// in-day connect time. It reads ss.SessionStatistics for the three heated-tube/humidity
        /// cases and changes the class's last-value and change-flag fields. Settings that match no
        /// case are ignored.
        /// </summary>
        private void SetSetting(Settings stat, float value, DaySessionInfo dsi, SummarizedSession ss, out bool humidfierSettingDetected)
        {
            humidfierSettingDetected = false;
            // Connect time of this session that falls within the day. Every weighted sum and
            // duration in this method uses it, except the TimeSpan copies stored in the IPAP
            // minimum list.
            TimeSpan duration = dsi.SessionConnectDurationInDay;
            SummaryContainer.ValuePair data;
            switch (stat)
            {
                // A flex value of 0 changes nothing, so the last flex stays at the previous
                // setting. Any other value becomes the last flex.
                case Settings.FlexSetting:
                    if (value != valueZero) //Do not account for zero Flex Setting.  We should have the value of the setting previous to the zero setting.        
                    {
                        // A value of 4 is recorded as the last flex but left out of the
                        // time-weighted average. Example: 2 for 3600 s and 4 for 1800 s add 7200
                        // over 3600 s, so the average is 2 and not 2.67.
                        if (value != valueFour)
                        {
                            summaryContainer.flexSetting.AddValue((float)duration.TotalSeconds * value);
                            summaryContainer.flexSetting.TotalDuration += duration;
                        }
                        // Set after the average update so that a value of 4 still counts as the
                        // most recent flex.
                        lastFlexSetting = value;                      
                    }
                    break;
                // This flex variant only moves the last flex value. It adds nothing to the flex
                // average.
                case Settings.Gpapflex:
                    if (value != valueZero) //Do not account for zero Flex Setting.  We should have the value of the setting previous to the zero setting.        
                    {
                        lastFlexSetting = value;
                    }
                    break;

                // The IPAP, EPAP and CPAP pressure settings each feed two slots. The "last" slot
                // gets the value through SetValue plus the summed duration, and the average slot
                // gets seconds × value. Example: 10 for 3600 s and 12 for 1800 s give 57600 over
                // 5400 s, which is a mean of 10.67.
                case Settings.IpapPressureSetting:
                    summaryContainer.lastIpapPressureSetting.SetValue(value);
                    summaryContainer.lastIpapPressureSetting.TotalDuration += duration;
                    summaryContainer.ipapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.ipapPressureSetting.TotalDuration += duration;
                    break;
                case Settings.EpapPressureSetting:
                    summaryContainer.lastEpapPressureSetting.SetValue(value);
                    summaryContainer.lastEpapPressureSetting.TotalDuration += duration;
                    summaryContainer.epapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.epapPressureSetting.TotalDuration += duration;
                    break;
                case Settings.CpapPressureSetting:
                    summaryContainer.lastCpapPressureSetting.SetValue(value);
                    summaryContainer.lastCpapPressureSetting.TotalDuration += duration;
                    summaryContainer.cpapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.cpapPressureSetting.TotalDuration += duration;
                    break;
                // The min/max pressure bounds from here to MaxEpap are time-weighted averages of
                // each session's bound. They are not a day-wide minimum or maximum.
                case Settings.MaxCpap:
                    summaryContainer.maxCpapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.maxCpapPressureSetting.TotalDuration += duration;
                    break;
                case Settings.MinCpap:
                    summaryContainer.minCpapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.minCpapPressureSetting.TotalDuration += duration;
                    break;

                case Settings.MaxIpap:
                    summaryContainer.maxIpapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.maxIpapPressureSetting.TotalDuration += duration;
                    break;
                case Settings.MinEpap:
                    summaryContainer.minEpapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.minEpapPressureSetting.TotalDuration += duration;
                    break;
                case Settings.MaxEpap:
                    summaryContainer.maxEpapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.maxEpapPressureSetting.TotalDuration += duration;
                    break;
                // Besides the weighted average, each session's minimum IPAP is appended to a list
                // together with its in-day duration. This keeps the per-session values available,
                // which the averaged slot cannot.
                case Settings.MinIpap:
                    data = new SummaryContainer.ValuePair();
                    data.SetValue(value);
                    // The duration is rebuilt from its seconds so the list entry gets its own
                    // TimeSpan value, equal to the in-day connect time.
                    data.TotalDuration = TimeSpan.FromSeconds(duration.TotalSeconds);
                    summaryContainer.maxIpapPressureList.minIpapSettings.Add(data);
                    summaryContainer.minIpapPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.minIpapPressureSetting.TotalDuration += duration;
                    break;
                // Zero and -1 both mean no humidifier value. Those sessions add neither weighted
                // value nor duration here.
                case Settings.HumidifierAttached:

                    if (value != valueZero && value != valueNegativeOne)
                    {
                        humidfierSettingDetected = true;

                        // Values of 6 and above add zero to the weighted sum but still add
                        // duration, so they count as humidity 0 in the average. Example: 7 for
                        // 3600 s adds 0 and 3600 s, while 3 for 3600 s adds 10800 and 3600 s.
                        if (value < valueSix)
                        {
                            summaryContainer.humidifierSetting.AddValue((float)duration.TotalSeconds * value);
                        }
                        else
                        {
                            // Only the weighted part is zeroed. The duration and the last
                            // humidifier value below are updated as usual.
                            summaryContainer.humidifierSetting.AddValue(0.0F);
                        }

                        summaryContainer.humidifierSetting.TotalDuration += duration;
                        // The raw value is kept as the last humidifier setting even when it is 6
                        // or more.
                        lastHumidifierSetting = value;
                    }
                    break;
                // An enabled value only updates the last humidifier setting and the enabled-time
                // total. It does not feed the humidifier average; that is done by
                // HumidifierAttached or the zero-fill in the caller.
                case Settings.HumidifierEnabled:
                    if (value != valueZero && value != valueNegativeOne)
                    {
                        lastHumidifierSetting = value;
                        lastHumidifierSettingDuration += duration;
                    }
                    break;
                case Settings.MinPressureSupport:
                    summaryContainer.minPressureSupportSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.minPressureSupportSetting.TotalDuration += duration;
                    break;
                case Settings.MaxPressureSupport:
                    summaryContainer.maxPressureSupportSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.maxPressureSupportSetting.TotalDuration += duration;
                    break;
                case Settings.PressureSupport:
                    summaryContainer.pressureSupportSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.pressureSupportSetting.TotalDuration += duration;
                    break;
                case Settings.MaxPressure:
                    summaryContainer.maxPressureSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.maxPressureSetting.TotalDuration += duration;
                    break;
                case Settings.BreathRate:
                    summaryContainer.breathRateSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.breathRateSetting.TotalDuration += duration;
                    break;
                case Settings.AVAPSMinVentilation:
                    summaryContainer.avapsRateSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.avapsRateSetting.TotalDuration += duration;
                    break;
                case Settings.TargetTidalVolume:
                    summaryContainer.targetTidalVolumeSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.targetTidalVolumeSetting.TotalDuration += duration;
                    break;
                // Single-value settings use SetValue plus summed duration instead of a weighted
                // sum, so the value from the latest processed session is the one recorded.
                case Settings.HumidificationMethod:
                    summaryContainer.dominantHumidificationMethodSetting.SetValue(value);
                    summaryContainer.dominantHumidificationMethodSetting.TotalDuration += duration;
                    break;
                // Recorded the same way as the humidification method: the latest value plus summed
                // in-day duration.
                case Settings.AutoCheckCapable:
                    summaryContainer.autoCheckStatsCapable.SetValue(value);
                    summaryContainer.autoCheckStatsCapable.TotalDuration += duration;
                    break;
                // Change detection for the heated tube uses the session's
                // HeatedTubeTemperatureSetting statistic. If that statistic is missing, the
                // comparison is skipped, but the flag and duration are still written below.
                case Settings.HeatedTubeEnabled:
                    if (ss.SessionStatistics.ContainsKey(Statistics.HeatedTubeTemperatureSetting))
                    {
                        // A change is flagged only when an earlier session stored an average (not
                        // -1) and this session's average differs from it. Example: 30 then 32 sets
                        // the flag, while 30 then 30 leaves it alone.
                        if (currentAverageHeatedTubeSetting != valueNegativeOne &&
                            currentAverageHeatedTubeSetting != ss.SessionStatistics[Statistics.HeatedTubeTemperatureSetting])
                        {
                            lastHeatedTubeSettingVaries = 1;
                        }
                        currentAverageHeatedTubeSetting = ss.SessionStatistics[Statistics.HeatedTubeTemperatureSetting];
                    }
                    // The float setting is truncated to uint and OR'd with the sticky flag. A flag
                    // of 1 with an enabled value of 0 still records 1, and an enabled value of 2
                    // with a flag of 1 records 3.
                    summaryContainer.heatedTubeSettingVaries.SetValue(lastHeatedTubeSettingVaries | (uint)value);
                    summaryContainer.heatedTubeSettingVaries.TotalDuration += duration;
                    // Folding the value into the sticky flag makes later sessions report at least
                    // these bits, whatever their own enabled value.
                    lastHeatedTubeSettingVaries |= (uint)value;
                    break;
                // Same scheme as the heated tube case, but keyed on HumidifierTemperatureSetting
                // and writing the humidifier change flag.
                case Settings.HumidificationLevel:
                    if (ss.SessionStatistics.ContainsKey(Statistics.HumidifierTemperatureSetting))
                    {
                        if (currentAverageHumidifierSetting != valueNegativeOne &&
                            currentAverageHumidifierSetting != ss.SessionStatistics[Statistics.HumidifierTemperatureSetting])
                        {
                            lastHumidifierSettingVaries = 1;
                        }
                        currentAverageHumidifierSetting = ss.SessionStatistics[Statistics.HumidifierTemperatureSetting];
                    }
                    summaryContainer.humidifierSettingVaries.SetValue(lastHumidifierSettingVaries | (uint)value);
                    summaryContainer.humidifierSettingVaries.TotalDuration += duration;
                    lastHumidifierSettingVaries |= (uint)value;
                    break;
                // Same scheme again, keyed on HumidityLevelSetting and writing the humidity level
                // change flag.
                case Settings.SystemOneHumidityLevel:
                    if (ss.SessionStatistics.ContainsKey(Statistics.HumidityLevelSetting))
                    {
                        if (currentAverageHumidityLevelSetting != valueNegativeOne &&
                            currentAverageHumidityLevelSetting != ss.SessionStatistics[Statistics.HumidityLevelSetting])
                        {
                            lastHumidityLevelSettingVaries = 1;
                        }
                        currentAverageHumidityLevelSetting = ss.SessionStatistics[Statistics.HumidityLevelSetting];
                    }
                    summaryContainer.humidityLevelSettingVaries.SetValue(lastHumidityLevelSettingVaries | (uint)value);
                    summaryContainer.humidityLevelSettingVaries.TotalDuration += duration;
                    lastHumidityLevelSettingVaries |= (uint) value;
                    break;
                case Settings.InspiratoryTime:
                    summaryContainer.inspiratoryTimeSetting.AddValue((float)duration.TotalSeconds * value);
                    summaryContainer.inspiratoryTimeSetting.TotalDuration += duration;
                    break;
                // The three "last" humidification values below take the latest processed session's
                // value and accumulate in-day duration.
                case Settings.HeatedTubeSetting:   
                    summaryContainer.lastHeatedTubeSetting.SetValue(value);
                    summaryContainer.lastHeatedTubeSetting.TotalDuration += duration;
                    break;
                case Settings.LastHumidificationMethod:
                    summaryContainer.lastHumidificationMethodSetting.SetValue(value);
                    summaryContainer.lastHumidificationMethodSetting.TotalDuration += duration;
                    break;
                case Settings.LastHumidityLevel:
                    summaryContainer.lastHumidityLevelSetting.SetValue(value);
                    summaryContainer.lastHumidityLevelSetting.TotalDuration += duration;
                    break;
                // The default label sits among the other labels. C# matches case labels regardless
                // of where default appears, so only unlisted settings end up here.
                default:
                    break;
                case Settings.GpapEnabled:
                    summaryContainer.gpapActive.SetValue(value);
                    summaryContainer.gpapActive.TotalDuration += duration;
                    break;
                // These settings are recognised but deliberately contribute nothing to the day
                // summary.
                case Settings.RampTime:
                case Settings.SystemOneEnabled:
                case Settings.ClimateControl:
                    break;
            }
        }
        /// <summary>
        /// Maps one statistic of a summarized session onto the container. Averages are weighted by
        /// in-day connect time. Counts and durations are scaled by the in-day share of the whole
        /// session, extremes are kept as running maxima or minima, and humidity averages are
        /// weighted by their own mode durations from the same session.
        /// </summary>
        private void SetStatistic(Statistics stat, float value, DaySessionInfo dsi, SummarizedSession ss)
        {
            // In-day connect time, used as the weight and as the numerator of the day share.
            TimeSpan duration = dsi.SessionConnectDurationInDay;
            // Whole-session connect time, the denominator of the day share for counts and
            // durations.
            TimeSpan sessionConnectDuration = dsi.TotalConnect;

            // A session with zero (or negative) total connect time contributes nothing, not even
            // to maxima, minima or "last" values. This also keeps the share ratios below from
            // dividing by zero.
            if (sessionConnectDuration.TotalSeconds > 0.0)
            {
                switch (stat)
                {
                    // These statistics are recognised but not carried into the day summary.
                    case Statistics.SecondsBetweenZeroFlowBreaths:
                    case Statistics.SecondsOfLowSpO2HR:
                    case Statistics.SecondsOfNormalSpO2HR:
                    case Statistics.MinutesInLooseFitting:
                    case Statistics.MinutesInLargeLeak:
                    case Statistics.MinutesInExcessivePressure:
                    case Statistics.AmountOfCPAPCapablePatientsDisconnected:
                    case Statistics.TherapyTimeCpap:
                    case Statistics.TherapyTimeIpap:
                    case Statistics.TherapyTimeEpap:
                    case Statistics.TherapyTimePs:
                        break;
                    // Durations are split by the fraction of the session that lies in the day.
                    // Example: 600 s of large leak in a session with 14400 s of connect time, 3600
                    // s of it in the day, adds 600 × 0.25 = 150 s. This keeps a session spanning
                    // two days from being counted twice.
                    case Statistics.LargeLeakDuration:
                        summaryContainer.secondsOfLargeLeak.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfLargeLeak.TotalDuration += duration;
                        break;
                    case Statistics.ApneaDuration:
                        summaryContainer.secondsOfApnea.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfApnea.TotalDuration += duration;
                        break;
                    case Statistics.VariableDuration:
                        summaryContainer.secondsOfVariableBreathing.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfVariableBreathing.TotalDuration += duration;
                        break;
                    case Statistics.PeriodicDuration:
                        summaryContainer.secondsOfPeriodicBreathing.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfPeriodicBreathing.TotalDuration += duration;
                        break;
                    case Statistics.VariableObstructedDuration:
                        summaryContainer.secondsOfObstructedAirwayApnea.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfObstructedAirwayApnea.TotalDuration += duration;
                        break;
                    case Statistics.VariableNotObstructedDuration:
                        summaryContainer.secondsOfClearAirwayApnea.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfClearAirwayApnea.TotalDuration += duration;
                        break;
                    case Statistics.AmountOfMinutesAt88PercentSpO2:
                        summaryContainer.secondsAtDesaturation88AndBelow.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsAtDesaturation88AndBelow.TotalDuration += duration;
                        break;
                    case Statistics.ExcessivePressureDuration:
                        summaryContainer.secondsOfExcessivePressure.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfExcessivePressure.TotalDuration += duration;
                        break;
                    case Statistics.ClassicHumidifierModeDuration:
                        summaryContainer.secondsOfClassicHumidification.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfClassicHumidification.TotalDuration += duration;
                        break;
                    case Statistics.SystemOneHumidifierModeDuration:
                        summaryContainer.secondsOfSystemOneHumidification.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfSystemOneHumidification.TotalDuration += duration;
                        break;
                    case Statistics.HeatedTubeHumidifierModeDuration:
                        summaryContainer.secondsOfHeatedTubeHumidification.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfHeatedTubeHumidification.TotalDuration += duration;
                        break;
                    case Statistics.PassoverHumidifierModeDuration:
                        summaryContainer.secondsOfPassoverHumidification.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfPassoverHumidification.TotalDuration += duration;
                        break;
                    case Statistics.DisconnectedHumidifierModeDuration:
                        summaryContainer.secondsOfDisconnectedHumidification.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfDisconnectedHumidification.TotalDuration += duration;
                        break;
                    case Statistics.ErrorHumidciferModeDuration:
                        summaryContainer.secondsOfErrorHumidifcation.AddValue((float)(value * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                        summaryContainer.secondsOfErrorHumidifcation.TotalDuration += duration;
                        break;

                    // The average CPAP is both time-weighted into the day average and compared raw
                    // against the running maximum. The maximum ignores how long the session was.
                    case Statistics.AverageCpapPressure:
                        summaryContainer.averageCpapPressure.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.averageCpapPressure.TotalDuration += duration;
                        if (maxAvgCpap < value)
                        {
                            maxAvgCpap = value;
                        }
                        break;
                    case Statistics.NinetyPercIpap:
                        summaryContainer.ninetyPercentIpapPressure.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.ninetyPercentIpapPressure.TotalDuration += duration;
                        break;
                    case Statistics.NinetyPercEpap:
                        summaryContainer.ninetyPercentEpapPressure.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.ninetyPercentEpapPressure.TotalDuration += duration;
                        break;
                    case Statistics.NinetyPercCpap:
                        summaryContainer.ninetyPercentCpapPressure.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.ninetyPercentCpapPressure.TotalDuration += duration;
                        break;
                    case Statistics.MaxLeakRate:
                        summaryContainer.maxLeak.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.maxLeak.TotalDuration += duration;
                        break;
                    case Statistics.NinetyPercLeakRate:
                        summaryContainer.ninetyPercentLeak.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.ninetyPercentLeak.TotalDuration += duration;
                        break;
                    case Statistics.LeakRate:
                        summaryContainer.averageLeak.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.averageLeak.TotalDuration += duration;
                        break;
                    // Each session's highest IPAP is stored with its in-day duration in the same
                    // list object as the minimum IPAP settings. No running maximum is computed
                    // here.
                    case Statistics.HighestIpapPressure:
                        SummaryContainer.ValuePair data = new SummaryContainer.ValuePair();
                        data.SetValue(value);
                        data.TotalDuration = TimeSpan.FromSeconds(duration.TotalSeconds);
                        summaryContainer.maxIpapPressureList.maxIpap.Add(data);
                        break;
                    // The titrated maximum keeps the largest value seen. Only the value changes,
                    // and no duration is added for it.
                    case Statistics.MaxTitratedIpap:
                        if (value > summaryContainer.maxTitratedIpapPressure.CurrentValue)
                        {
                            summaryContainer.maxTitratedIpapPressure.SetValue(value);
                        }
                        break;
                    case Statistics.MaxTitratedEpap:
                        if (value > summaryContainer.maxTitratedEpapPressure.CurrentValue)
                        {
                            summaryContainer.maxTitratedEpapPressure.SetValue(value);
                        }
                        break;
                    // The titrated minimum accepts non-negative values and treats a container
                    // value of -1 as unset, so the first value is taken as is and later ones
                    // replace it only when they are smaller.
                    case Statistics.MinTitratedIpap:
                        if (value >= 0 &&
                            (summaryContainer.minTitratedIpapPressure.CurrentValue == valueNegativeOne ||
                             value < summaryContainer.minTitratedIpapPressure.CurrentValue))
                        {
                            summaryContainer.minTitratedIpapPressure.SetValue(value);
                        }
                        break;
                    case Statistics.MinTitratedEpap:
                        if (value >= 0 &&
                            (summaryContainer.minTitratedEpapPressure.CurrentValue == valueNegativeOne ||
                             value < summaryContainer.minTitratedEpapPressure.CurrentValue))
                        {
                            summaryContainer.minTitratedEpapPressure.SetValue(value);
                        }
                        break;
                    case Statistics.MaxTitratedCpap:
                        if (value > summaryContainer.maxTitratedCpapPressure.CurrentValue)
                        {
                            summaryContainer.maxTitratedCpapPressure.SetValue(value);
                        }
                        break;
                    // Unlike the other titrated bounds, the CPAP minimum is a time-weighted
                    // average, not a running minimum.
                    case Statistics.MinTitratedCpap:
                        summaryContainer.minTitratedCpapPressure.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.minTitratedCpapPressure.TotalDuration += duration;
                        break;
                    // Percentage statistics are averaged by in-day time, so a day's value is the
                    // time-weighted mean of session percentages.
                    case Statistics.PercentBreathingNight:
                        summaryContainer.pctNightPB.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.pctNightPB.TotalDuration += duration;
                        break;
                    case Statistics.VariableNight:
                        summaryContainer.pctNightVB.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.pctNightVB.TotalDuration += duration;
                        break;
                    case Statistics.ClearAirwayRespirationNight:
                        summaryContainer.pctNightCSR.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.pctNightCSR.TotalDuration += duration;
                        break;
                    case Statistics.RespiratoryRateEstimation:
                        summaryContainer.breathRate.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.breathRate.TotalDuration += duration;
                        break;
                    // Heart rate average uses the same seconds × value weighting as the other
                    // averages.
                    case Statistics.HeartRate:
                        summaryContainer.avgHeartRate.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgHeartRate.TotalDuration += duration;
                        break;
                    // A running maximum across all sessions of the day, with no weighting.
                    case Statistics.HighestHeartRate:
                        if (value > summaryContainer.maxHeartRate.CurrentValue)
                        {
                            summaryContainer.maxHeartRate.SetValue(value);
                        }
                        break;
                    // A zero or -1 reading does not replace the carried value, so the update below
                    // uses the last valid reading. Example: readings 55, 0 and 50 leave the
                    // minimum at 55, then 55, then 50.
                    case Statistics.LowestHeartRate:
                        if (value != valueZero && value != valueNegativeOne)
                        {
                            tempValHeartRate = value;
                        }
                        // While the container still holds -1, the carried reading is written in
                        // unconditionally to start the minimum.
                        if (summaryContainer.minHeartRate.CurrentValue == valueNegativeOne)
                        {
                            summaryContainer.minHeartRate.SetValue(tempValHeartRate);
                        }

                        // A carried reading of zero means no valid reading has arrived yet, and it
                        // is never allowed to lower the minimum.
                        if (summaryContainer.minHeartRate.CurrentValue > tempValHeartRate && tempValHeartRate != valueZero)
                        {
                            summaryContainer.minHeartRate.SetValue(tempValHeartRate);
                        }
                        break;
                    // Sleeping heart rate is recognised but not stored.
                    case Statistics.SleepingHeartRate:
                        break;
                    case Statistics.MeanSpO2:
                        summaryContainer.avgO2Saturation.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgO2Saturation.TotalDuration += duration;
                        break;
                    // Maximum SpO2 follows the same running-maximum rule as heart rate.
                    case Statistics.MaximumSpO2:
                        if (value > summaryContainer.maxO2Saturation.CurrentValue)
                        {
                            summaryContainer.maxO2Saturation.SetValue(value);
                        }

                        break;
                    // Minimum SpO2 uses the same carry-over and -1 start rules as lowest heart
                    // rate, through its own carried field.
                    case Statistics.MinimumSpO2:
                        if (value != valueZero && value != valueNegativeOne)
                        {
                            tempValO2 = value;
                        }

                        if (summaryContainer.minO2Saturation.CurrentValue == valueNegativeOne)
                        {
                            summaryContainer.minO2Saturation.SetValue(tempValO2);
                        }

                        if (summaryContainer.minO2Saturation.CurrentValue > tempValO2 && tempValO2 != valueZero)
                        {
                            summaryContainer.minO2Saturation.SetValue(tempValO2);
                        }
                        break;
                    case Statistics.PeakFlow:
                        summaryContainer.peakFlow.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.peakFlow.TotalDuration += duration;
                        break;
                    case Statistics.EpapPressureMean:
                        summaryContainer.avgEpap.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgEpap.TotalDuration += duration;
                        break;
                    case Statistics.IpapPressureMean:
                        summaryContainer.avgIpap.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgIpap.TotalDuration += duration;
                        break;
                    case Statistics.PercentSpontaneousBreathing:
                        summaryContainer.pctTrigBreaths.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.pctTrigBreaths.TotalDuration += duration;
                        break;
                    case Statistics.MinuteVentilation:
                        summaryContainer.avgMinuteVent.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgMinuteVent.TotalDuration += duration;
                        break;
                    case Statistics.PressureSupportMean:
                        summaryContainer.avgPressureSupport.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgPressureSupport.TotalDuration += duration;

                        break;
                    case Statistics.NinetyPercPs:
                        summaryContainer.ninetyPercentPressureSupport.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.ninetyPercentPressureSupport.TotalDuration += duration;
                        break;

                    //AHI stats
                    case Statistics.ApneaIndex:
                        // Each index is averaged by in-day time. Example: 4.0 for 3600 s and 8.0
                        // for 1800 s give 28800 over 5400 s, a mean of 5.33.
                        summaryContainer.apneaIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.apneaIndex.TotalDuration += duration;
                        break;
                    case Statistics.NrahIndex:
                        summaryContainer.nrahIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.nrahIndex.TotalDuration += duration;
                        break;
                    case Statistics.HypopneaIndex:
                        summaryContainer.hypopneaIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.hypopneaIndex.TotalDuration += duration;
                        break;
                    case Statistics.VariableUnknownIndex:
                        summaryContainer.clearAirwayHypopneaIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.clearAirwayHypopneaIndex.TotalDuration += duration;
                        break;
                    case Statistics.VariableObstructedIndex:
                        summaryContainer.obstructedAirwayHypopneaIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.obstructedAirwayHypopneaIndex.TotalDuration += duration;
                        break;
                    case Statistics.FlowLimitationIndex:
                        summaryContainer.flowLimitationIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.flowLimitationIndex.TotalDuration += duration;
                        break;
                    case Statistics.VibratorySnore:
                        summaryContainer.vibratorySnoreIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.vibratorySnoreIndex.TotalDuration += duration;
                        break;
                    case Statistics.UncertainApnea:
                        summaryContainer.clearAirwayApneaIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.clearAirwayApneaIndex.TotalDuration += duration;
                        break;
                    case Statistics.ObstructedApnea:
                        summaryContainer.obstructedAirwayApneaIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.obstructedAirwayApneaIndex.TotalDuration += duration;
                        break;
                    case Statistics.ReraIndex:
                        summaryContainer.reraIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.reraIndex.TotalDuration += duration;
                        break;
                    case Statistics.AhiInLargeLeak:
                        summaryContainer.largeLeakAHIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.largeLeakAHIndex.TotalDuration += duration;
                        break;
                    // Event counts are split by the day share of the session, which gives
                    // fractional values. Example: 120 events in a 28800 s session with 7200 s in
                    // the day adds 30.
                    case Statistics.NumberOfApneaEvents:
                        summaryContainer.apneaCount.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.apneaCount.TotalDuration += duration;
                        break;
                    case Statistics.PatientDisconnections:
                        summaryContainer.patientDiscoCount.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.patientDiscoCount.TotalDuration += duration;
                        break;
                    case Statistics.HighPressureEvents:
                        summaryContainer.highPressure.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.highPressure.TotalDuration += duration;
                        break;
                    case Statistics.LowPressureEvents:
                        summaryContainer.lowPressure.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.lowPressure.TotalDuration += duration;
                        break;
                    case Statistics.LowMinuteVentilationEvents:
                        summaryContainer.lowMinuteVent.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.lowMinuteVent.TotalDuration += duration;
                        break;
                    case Statistics.ApneaAlarms:
                        summaryContainer.apneaAlarm.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.apneaAlarm.TotalDuration += duration;
                        break;
                    case Statistics.LowPressureSupportEvents:
                        summaryContainer.lowPressureSupport.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.lowPressureSupport.TotalDuration += duration;
                        break;
                    case Statistics.LowTidalVolumeEvents:
                        summaryContainer.lowTidalVolume.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.lowTidalVolume.TotalDuration += duration;
                        break;
                    case Statistics.SpO2DesaturationEvents:
                        summaryContainer.o2DesaturationCount.AddValue(value * (float)(duration.TotalSeconds /
                                                                                    sessionConnectDuration.TotalSeconds));
                        summaryContainer.o2DesaturationCount.TotalDuration += duration;
                        break;

                    //Tidal Volume
                    case Statistics.ExhausedTidalVolume:
                        summaryContainer.avgExhaledTidalVolume.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgExhaledTidalVolume.TotalDuration += duration;
                        break;
                    case Statistics.InhaledExhaledTidalVolumeRatio:
                        summaryContainer.avgTitTot.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgTitTot.TotalDuration += duration;
                        break;
                    case Statistics.VariableBreathingIndex:
                        summaryContainer.variableBreathingIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.variableBreathingIndex.TotalDuration += duration;
                        break;
                    case Statistics.ObstructedBreathingIndex:
                        summaryContainer.obstructedBreathingIndex.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.obstructedBreathingIndex.TotalDuration += duration;
                        break;
                    // Ramp Events
                    case Statistics.RampEvents:
                        // Ramp activations and CSR events are counts and use the same day-share
                        // scaling as the events above.
                        summaryContainer.rampActivation.AddValue(value * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                        summaryContainer.rampActivation.TotalDuration += duration;
                        break;

                    case Statistics.Csr:
                        summaryContainer.csr.AddValue(value * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                        summaryContainer.csr.TotalDuration += duration;
                        break;
                    case Statistics.AvgUnintentionalLeak:
                        summaryContainer.averageUnintendedLeak.AddValue((float)duration.TotalSeconds*value);
                        summaryContainer.averageUnintendedLeak.TotalDuration += duration;
                        break;
                    case Statistics.RepresentativeMaxTidalVolume:
                        summaryContainer.representativeMaxExhaledTidalVolume.AddValue((float)duration.TotalSeconds*value);
                        summaryContainer.representativeMaxExhaledTidalVolume.TotalDuration += duration;
                        break;
                    case Statistics.RepresentativeMinTidalVolume:
                        summaryContainer.representativeMinExhaledTidalVolume.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.representativeMinExhaledTidalVolume.TotalDuration += duration;
                        break;
                    // The humidity level is weighted by the session's heated-tube mode duration
                    // and not by its in-day time, so the key HeatedTubeHumidifierModeDuration must
                    // be present in the same session's statistics.
                    case Statistics.HumidityLevelSetting: 
                        if (value == valueNegativeOne)
                        {
                            break;
                        }

                        // The mode duration is taken whole from the session, not split by the day
                        // share.
                        summaryContainer.avgHumidityLevelSetting.AddValue(ss.SessionStatistics[Statistics.HeatedTubeHumidifierModeDuration] * value);
                        summaryContainer.avgHumidityLevelSetting.TotalDuration += TimeSpan.FromSeconds(ss.SessionStatistics[Statistics.HeatedTubeHumidifierModeDuration]);
                        break;
                    // The humidifier temperature is weighted by the combined classic and System
                    // One mode durations of the same session. Both keys must be present.
                    case Statistics.HumidifierTemperatureSetting:
                        if (value == valueNegativeOne)
                        {
                            break;
                        }

                        // Example: 1800 s classic plus 3600 s System One gives 5400 s, so a
                        // setting of 3 adds 16200 and 5400 s of duration.
                        var total = ss.SessionStatistics[Statistics.ClassicHumidifierModeDuration] +
                                      ss.SessionStatistics[Statistics.SystemOneHumidifierModeDuration];
                        summaryContainer.avgHumidifierSetting.AddValue(total * value);
                        summaryContainer.avgHumidifierSetting.TotalDuration +=
                            TimeSpan.FromSeconds(total);
                        break;
                    // The heated tube temperature is weighted by the heated-tube mode duration,
                    // the same weight as the humidity level.
                    case Statistics.HeatedTubeTemperatureSetting:
                        if (value == valueNegativeOne)
                        {
                            break;
                        }

                        summaryContainer.avgHeatedTubeSetting.AddValue(ss.SessionStatistics[Statistics.HeatedTubeHumidifierModeDuration] * value);
                        summaryContainer.avgHeatedTubeSetting.TotalDuration +=
                            TimeSpan.FromSeconds(ss.SessionStatistics[Statistics.HeatedTubeHumidifierModeDuration]);
                        break;
                    case Statistics.AmbientTemperature:
                        summaryContainer.avgAmbientTemperatureCelcius.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgAmbientTemperatureCelcius.TotalDuration += duration;
                        break;
                    case Statistics.AmbientHumidity:
                        summaryContainer.avgAmbientHumidity.AddValue((float)duration.TotalSeconds * value);
                        summaryContainer.avgAmbientHumidity.TotalDuration += duration;
                        break;
                    // The current CPAP pressure feeds both a last value and a time-weighted
                    // average of those last values.
                    case Statistics.CurrentCpapPressure:
                        summaryContainer.lastCpapPressure.SetValue(value);
                        summaryContainer.lastCpapPressure.TotalDuration +=duration;
                        summaryContainer.averageLastCpapPressure.AddValue((float) duration.TotalSeconds*value);
                        summaryContainer.averageLastCpapPressure.TotalDuration += duration;
                        break;
                    // Only the first usable threshold is kept: once the container holds a
                    // non-negative value, later sessions only add duration.
                    case Statistics.OpeningAdaptiveThresholdCpap:
                        if (value != valueNegativeOne && summaryContainer.openingAdaptiveThresholdPressure.CurrentValue < 0.0)
                        {
                            summaryContainer.openingAdaptiveThresholdPressure.SetValue(value);
                        }
                        summaryContainer.openingAdaptiveThresholdPressure.TotalDuration += duration;
                        break;
                    // The final EZ-Start maximum pressure takes the latest processed session's
                    // value, plus summed in-day duration.
                    case Statistics.FinalEzStartMaxPressure:
                        summaryContainer.lastEZStartMaxPressure.SetValue(value);
                        summaryContainer.lastEZStartMaxPressure.TotalDuration += duration;
                        break;
                    // These two recorded-setting statistics are recognised and ignored.
                    case Statistics.H4ComfortSettingRecorded:
                        break;
                    case Statistics.H4RampTimeRecorded:
                        break;
                }
            }
        }

        /// <summary>
        /// Pair-based counterpart of the dictionary SetStatistic. It takes a typed statistic object
        /// and switches first on its kind (time-at, min/max/avg/pct, counter), then on its subtype.
        /// The weights come from the pair. The humidity averages and change flags look up related
        /// statistics in the same summary.
        /// </summary>
        private void SetStatistic(StatisticData stat, TherapySessionAndDurationPair pair, SessionSummary summary)
        {
            // In-day connect time of the pair's session, used as the weight. The code below
            // sometimes uses this local and sometimes reads
            // pair.DayInclusiveSessionConnectDuration directly; both are the same value.
            TimeSpan duration = pair.DayInclusiveSessionConnectDuration;
            TimeSpan sessionConnectDuration = pair.TotalConnect;

            // As on the dictionary path, a session with no connect time contributes nothing at
            // all.
            if (sessionConnectDuration.TotalSeconds > 0.0)
            {
                switch (stat.Type)
                {
                    // Time-at statistics hold a TimeSpan. Its seconds are scaled by the day share,
                    // the same way the dictionary path handles duration statistics.
                    case StatisticType.TimeAtStatistic:
                        
                        // The cast depends on statistics of this kind being TimeAtStatistic
                        // instances.
                        TimeAtStatistic tStat = (TimeAtStatistic)stat;
                        switch (tStat.TimeAtType)
                        {
                            // Time to mask is ignored. Time-at types without a case here are
                            // ignored as well.
                            case TimeAtTypes.TimeToMask:
                                break;
                            
                            // Example: a 1200 s value in a session with 7200 s of connect time,
                            // 3600 s of it in the day, adds 600 s.
                            case TimeAtTypes.LargeLeakDuration:
                                summaryContainer.secondsOfLargeLeak.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfLargeLeak.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.ApneaDuration:
                                summaryContainer.secondsOfApnea.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfApnea.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.VariableDuration:
                                summaryContainer.secondsOfVariableBreathing.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfVariableBreathing.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.PeriodicDuration:
                                summaryContainer.secondsOfPeriodicBreathing.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfPeriodicBreathing.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.VariableObstructedDuration:
                                summaryContainer.secondsOfObstructedAirwayApnea.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfObstructedAirwayApnea.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.VariableNotObstructedDuration:
                                summaryContainer.secondsOfClearAirwayApnea.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfClearAirwayApnea.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.AmountOfMinutesAt88PercentSpO2:
                                summaryContainer.secondsAtDesaturation88AndBelow.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsAtDesaturation88AndBelow.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.ExcessivePressureDuration:
                                summaryContainer.secondsOfExcessivePressure.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfExcessivePressure.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.ClassicHumidifierModeDuration:
                                summaryContainer.secondsOfClassicHumidification.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfClassicHumidification.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.SystemOneHumidifierModeDuration:
                                summaryContainer.secondsOfSystemOneHumidification.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfSystemOneHumidification.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.HeatedTubeHumidifierModeDuration:
                                summaryContainer.secondsOfHeatedTubeHumidification.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfHeatedTubeHumidification.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.DisconnectedHumidifierModeDuration:
                                summaryContainer.secondsOfDisconnectedHumidification.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfDisconnectedHumidification.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.ErrorHumidifierModeDuration:
                                summaryContainer.secondsOfErrorHumidifcation.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfErrorHumidifcation.TotalDuration +=  duration;
                                break;
                            case TimeAtTypes.PassoverHumidifierModeDuration:
                                summaryContainer.secondsOfPassoverHumidification.AddValue((float)(tStat.StatValue.TotalSeconds * (duration.TotalSeconds / sessionConnectDuration.TotalSeconds)));
                                summaryContainer.secondsOfPassoverHumidification.TotalDuration +=  duration;
                                break;
                        }
                        break;
                    // Most min/max/avg/pct values are time-weighted by in-day connect time. Some
                    // keep running extremes, and some store lists or last values.
                    case StatisticType.MinMaxAvgPctStatistic: 
                        MinMaxAvgPctStatistic mnaStat = (MinMaxAvgPctStatistic)stat;
                        switch (mnaStat.MMAPType)
                        {
                            // These subtypes are recognised and not carried into the day summary.
                            case MMAPTypes.EpochCount:
                            case MMAPTypes.CSRPercentageNightly:
                            case MMAPTypes.VariablePercentageNightly:
                            case MMAPTypes.BreathingPercentageNightly:
                            case MMAPTypes.TimeInSpo2_90To94:
                            case MMAPTypes.TimeInSpo2_85To89:
                            case MMAPTypes.TimeInSpo2_84OrBelow:
                            case MMAPTypes.HumidifierMassOutput:
                            case MMAPTypes.TimeInSpo2_95AndAbove:
                                break;

                            // Same flex rule as the settings path: 0 is ignored entirely, and 4
                            // becomes the last flex but stays out of the average.
                            case MMAPTypes.FlexSetting:   
                                if (mnaStat.StatValue != valueZero) //Do not account for zero Flex Setting.  We should have the value of the setting previous to the zero setting.        
                                {
                                    if (mnaStat.StatValue != valueFour)
                                    {
                                        summaryContainer.flexSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                        summaryContainer.flexSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                    }
                                    lastFlexSetting = mnaStat.StatValue;
                                }
                                break;
                            // Starting pressures feed both the "last" setting slot and the
                            // weighted setting average, like the pressure settings on the
                            // dictionary path.
                            case MMAPTypes.StartingIPAP:
                                summaryContainer.lastIpapPressureSetting.SetValue(mnaStat.StatValue);
                                summaryContainer.lastIpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                summaryContainer.ipapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.ipapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.StartingEPAP:
                                summaryContainer.lastEpapPressureSetting.SetValue(mnaStat.StatValue);
                                summaryContainer.lastEpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                summaryContainer.epapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.epapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.StartingCPAP:
                                    summaryContainer.lastCpapPressureSetting.SetValue(mnaStat.StatValue);
                                    summaryContainer.lastCpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                    summaryContainer.cpapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                    summaryContainer.cpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // This subtype (lower-case "pap") feeds the last CPAP pressure and its
                            // weighted average, not the average CPAP slot.
                            case MMAPTypes.CpapAverageTherapyPressure:
                                summaryContainer.lastCpapPressure.SetValue(mnaStat.StatValue);
                                summaryContainer.lastCpapPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                summaryContainer.averageLastCpapPressure.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.averageLastCpapPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // The upper-case "CPAP" subtype feeds the average CPAP and the raw
                            // running maximum, matching the AverageCpapPressure statistic on the
                            // dictionary path.
                            case MMAPTypes.CPAPAverageTherapyPressure:
                                //Average Cpap

                                summaryContainer.averageCpapPressure.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.averageCpapPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                if (maxAvgCpap < mnaStat.StatValue)
                                {
                                    maxAvgCpap = mnaStat.StatValue;
                                }
                                break;
                            case MMAPTypes.CpapMax:
                                summaryContainer.maxCpapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.maxCpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                
                                break;
                            case MMAPTypes.CpapMin:
                                summaryContainer.minCpapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.minCpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.IPAP90PercentTherapyPressure:
                                summaryContainer.ninetyPercentIpapPressure.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.ninetyPercentIpapPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.EPAP90PercentTherapyPressure:
                                summaryContainer.ninetyPercentEpapPressure.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.ninetyPercentEpapPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.CPAP90PercentTherapyPressure:
                                summaryContainer.ninetyPercentCpapPressure.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.ninetyPercentCpapPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.IpapMax:
                                summaryContainer.maxIpapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.maxIpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.EpapMin:
                                summaryContainer.minEpapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.minEpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // The raw leak value is weighted into the maxLeak slot, so that slot
                            // holds a time-weighted average of session values, not a day maximum.
                            case MMAPTypes.RawLeakLitersPerMinute:
                                summaryContainer.maxLeak.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.maxLeak.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.Leak90Percent:
                                summaryContainer.ninetyPercentLeak.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.ninetyPercentLeak.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.PressureSupport90:
                                summaryContainer.ninetyPercentPressureSupport.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.ninetyPercentPressureSupport.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.AvgLeakRateLitersPerMinute:
                                summaryContainer.averageLeak.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.averageLeak.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // The titrated extremes follow the same running max/min rules as the
                            // dictionary path and add no duration.
                            case MMAPTypes.IpapTitratedMax:
                                if (mnaStat.StatValue > summaryContainer.maxTitratedIpapPressure.CurrentValue)
                                {
                                    summaryContainer.maxTitratedIpapPressure.SetValue(mnaStat.StatValue);
                                }
                                break;
                            case MMAPTypes.EpapMaxSpan:
                                if (mnaStat.StatValue > summaryContainer.maxTitratedEpapPressure.CurrentValue)
                                {
                                    summaryContainer.maxTitratedEpapPressure.SetValue(mnaStat.StatValue);
                                }
                                break;
                            // A container value of -1 means unset. The first non-negative value is
                            // accepted, and later ones must be smaller.
                            case MMAPTypes.IpapTitratedMin:
                                if (mnaStat.StatValue >= 0 &&
                                    (summaryContainer.minTitratedIpapPressure.CurrentValue == valueNegativeOne ||
                                     mnaStat.StatValue < summaryContainer.minTitratedIpapPressure.CurrentValue))
                                {
                                    summaryContainer.minTitratedIpapPressure.SetValue(mnaStat.StatValue);
                                }
                                break;
                            case MMAPTypes.EPAPTitratedMin:
                                if (mnaStat.StatValue >= 0 &&
                                    (summaryContainer.minTitratedEpapPressure.CurrentValue == valueNegativeOne ||
                                     mnaStat.StatValue < summaryContainer.minTitratedEpapPressure.CurrentValue))
                                {
                                    summaryContainer.minTitratedEpapPressure.SetValue(mnaStat.StatValue);
                                }
                                break;
                            case MMAPTypes.CpapTitratedMax:
                                if (mnaStat.StatValue > summaryContainer.maxTitratedCpapPressure.CurrentValue)
                                {
                                    summaryContainer.maxTitratedCpapPressure.SetValue(mnaStat.StatValue);
                                }
                                break;
                            // Each session's IPAP span is appended with its in-day duration to the
                            // same list the dictionary path fills from HighestIpapPressure.
                            case MMAPTypes.IPAPSpan:

                                SummaryContainer.ValuePair data = new SummaryContainer.ValuePair();
                                data.SetValue(mnaStat.StatValue);
                                data.TotalDuration = TimeSpan.FromSeconds(duration.TotalSeconds);
                                summaryContainer.maxIpapPressureList.maxIpap.Add(data);
                                break;
                            // The minimum IPAP goes both into the per-session list and into the
                            // weighted minimum average.
                            case MMAPTypes.IpapMin:
                                // The variable data is declared in the previous case section. C#
                                // switch sections share one scope, so here it is only reassigned
                                // to a new pair, and removing the earlier declaration would break
                                // this case.
                                data = new SummaryContainer.ValuePair();
                                data.SetValue(mnaStat.StatValue);
                                data.TotalDuration = TimeSpan.FromSeconds(duration.TotalSeconds);
                                summaryContainer.maxIpapPressureList.minIpapSettings.Add(data);
                                summaryContainer.minIpapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.minIpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                
                                break;
                            case MMAPTypes.PercentBreathingNight:
                                summaryContainer.pctNightPB.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.pctNightPB.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;

                            case MMAPTypes.PercentVariableNight:
                                summaryContainer.pctNightVB.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.pctNightVB.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.PercentClearAirwayNight:
                                summaryContainer.pctNightCSR.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.pctNightCSR.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;

                            case MMAPTypes.BreathRateAvgPerMinute:
                                summaryContainer.breathRate.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.breathRate.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;


                            case MMAPTypes.ExhaledTidalVolumeLiters:
                                summaryContainer.avgExhaledTidalVolume.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgExhaledTidalVolume.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.PeakFlowRatePercent:
                                summaryContainer.peakFlow.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.peakFlow.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.AvgEPAP:
                                summaryContainer.avgEpap.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgEpap.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.AvgIPAP:
                                summaryContainer.avgIpap.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgIpap.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.PercentTriggeredBreaths:
                                summaryContainer.pctTrigBreaths.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.pctTrigBreaths.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.MinutesVentilation:
                                summaryContainer.avgMinuteVent.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgMinuteVent.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.PressureSupportAverage:
                                summaryContainer.avgPressureSupport.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgPressureSupport.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;

                            case MMAPTypes.ApneaIndex:
                                summaryContainer.apneaIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.apneaIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.NRAHIndex:
                                summaryContainer.nrahIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.nrahIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.HypopneaIndex:
                                summaryContainer.hypopneaIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.hypopneaIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.VariableHypopneaIndex:
                                summaryContainer.clearAirwayHypopneaIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.clearAirwayHypopneaIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.VariableObstructiveIndex:
                                summaryContainer.obstructedAirwayHypopneaIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.obstructedAirwayHypopneaIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.FlowLimitIndex:
                                summaryContainer.flowLimitationIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.flowLimitationIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.VibratorySnoreIndex:
                                summaryContainer.vibratorySnoreIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.vibratorySnoreIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.ClearAirwayApneaIndex:
                                summaryContainer.clearAirwayApneaIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.clearAirwayApneaIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.ObstructedApneaIndex:
                                summaryContainer.obstructedAirwayApneaIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.obstructedAirwayApneaIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.ReraIndex:
                                summaryContainer.reraIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.reraIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.AhiLargeLeakIndex:
                                summaryContainer.largeLeakAHIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.largeLeakAHIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.MinAPAPpressure:
                                summaryContainer.minAPAPpressure.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.minAPAPpressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.MaxEpapPressureSetting:
                                summaryContainer.maxEpapPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.maxEpapPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.TitAvgMaxInhaledExhaled:
                                summaryContainer.avgTitTot.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgTitTot.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.MinPressureSupport:
                                summaryContainer.minPressureSupportSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.minPressureSupportSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.MaxPressureSupport:
                                summaryContainer.maxPressureSupportSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.maxPressureSupportSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.PressureSupportAverageTherapyPressure:
                                summaryContainer.pressureSupportSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.pressureSupportSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.PressureMax:
                                summaryContainer.maxPressureSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.maxPressureSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.BreathRate:
                                summaryContainer.breathRateSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.breathRateSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.VariableBreathingIndex:
                                summaryContainer.variableBreathingIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.variableBreathingIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.ObstructedBreathingIndex:
                                summaryContainer.obstructedBreathingIndex.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.obstructedBreathingIndex.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // Same carried-minimum logic as LowestHeartRate on the dictionary
                            // path, and it shares the same carried field. The two paths therefore
                            // influence each other within one instance.
                            case MMAPTypes.LowHeartRate:
                                if (mnaStat.StatValue != valueZero && mnaStat.StatValue != valueNegativeOne)
                                {
                                    tempValHeartRate = mnaStat.StatValue;
                                }
                                if (summaryContainer.minHeartRate.CurrentValue == valueNegativeOne)
                                {
                                    summaryContainer.minHeartRate.SetValue(tempValHeartRate);
                                }

                                if (summaryContainer.minHeartRate.CurrentValue > tempValHeartRate && tempValHeartRate != valueZero)
                                {
                                    summaryContainer.minHeartRate.SetValue(tempValHeartRate);
                                }
                                break;
                            case MMAPTypes.HighestHeartRate:
                                if (mnaStat.StatValue > summaryContainer.maxHeartRate.CurrentValue)
                                {
                                    summaryContainer.maxHeartRate.SetValue(mnaStat.StatValue);
                                }
                                break;
                            case MMAPTypes.AvgHeartRate:
                                summaryContainer.avgHeartRate.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgHeartRate.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // Minimum SpO2 shares its carried reading with the dictionary path in
                            // the same way.
                            case MMAPTypes.MinSpO2:
                                if (mnaStat.StatValue != valueZero && mnaStat.StatValue != valueNegativeOne)
                                {
                                    tempValO2 = mnaStat.StatValue;
                                }

                                if (summaryContainer.minO2Saturation.CurrentValue == valueNegativeOne)
                                {
                                    summaryContainer.minO2Saturation.SetValue(tempValO2);
                                }

                                if (summaryContainer.minO2Saturation.CurrentValue > tempValO2 && tempValO2 != valueZero)
                                {
                                    summaryContainer.minO2Saturation.SetValue(tempValO2);
                                }
                                break;
                            case MMAPTypes.MaxSpO2:
                                if (mnaStat.StatValue > summaryContainer.maxO2Saturation.CurrentValue)
                                {
                                    summaryContainer.maxO2Saturation.SetValue(mnaStat.StatValue);
                                }
                                break;
                            case MMAPTypes.AvgSpO2:
                                summaryContainer.avgO2Saturation.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgO2Saturation.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                        
                            case MMAPTypes.TargetTidalVolume:
                                summaryContainer.targetTidalVolumeSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.targetTidalVolumeSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.MinuteVentTarget:
                                summaryContainer.avapsRateSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avapsRateSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.AverageUnintentionalLeak:
                                summaryContainer.averageUnintendedLeak.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.averageUnintendedLeak.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.RepresentativeMinTidalVolume:
                                summaryContainer.representativeMinExhaledTidalVolume.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.representativeMinExhaledTidalVolume.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case MMAPTypes.RepresentativeMaxTidalVolume:
                                summaryContainer.representativeMaxExhaledTidalVolume.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.representativeMaxExhaledTidalVolume.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;

                            // The heated tube temperature is weighted by the summary's heated-tube
                            // mode duration, so the summary must contain that time-at statistic.
                            case MMAPTypes.HeatedTubeTemperatureAverage:
                                if (mnaStat.StatValue == valueNegativeOne)
                                {
                                    break;
                                }
                                // FindStatistic's result is used without a null check, so the
                                // time-at statistic is required whenever this average is not -1.
                                TimeAtStatistic sd = summary.FindStatistic(TimeAtTypes.HeatedTubeHumidifierModeDuration);
                                summaryContainer.avgHeatedTubeSetting.AddValue((float)sd.StatValue.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgHeatedTubeSetting.TotalDuration += sd.StatValue;

                                break;
                            // The humidifier temperature is weighted by the summed classic and
                            // System One mode durations. Both time-at statistics must be in the
                            // summary.
                            case MMAPTypes.HumidifierTemperatureAverage:
                                if (mnaStat.StatValue == valueNegativeOne)
                                {
                                    break;
                                }

                               TimeAtStatistic classicDuration = summary.FindStatistic(TimeAtTypes.ClassicHumidifierModeDuration);
                               TimeAtStatistic systemOneDuration = summary.FindStatistic(TimeAtTypes.SystemOneHumidifierModeDuration);
                               // Example: 1800 s and 3600 s give 5400 s of weight, so a
                               // temperature of 3 adds 16200.
                               float total = (float)(classicDuration.StatValue.TotalSeconds + systemOneDuration.StatValue.TotalSeconds);

                                    summaryContainer.avgHumidifierSetting.AddValue(total * mnaStat.StatValue);
                                    // Adding the two durations separately gives the same total as
                                    // adding their sum, which matches the weight used just above.
                                    summaryContainer.avgHumidifierSetting.TotalDuration += classicDuration.StatValue;
                                    summaryContainer.avgHumidifierSetting.TotalDuration += systemOneDuration.StatValue;
             
                               break;
                            // The humidity level is weighted by the heated-tube mode duration, as
                            // on the dictionary path.
                            case MMAPTypes.HumidityLevelSetting:
                                if (mnaStat.StatValue == valueNegativeOne)
                                {
                                    break;
                                }
                                TimeAtStatistic sdAll = summary.FindStatistic(TimeAtTypes.HeatedTubeHumidifierModeDuration);
                                summaryContainer.avgHumidityLevelSetting.AddValue((float)sdAll.StatValue.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.avgHumidityLevelSetting.TotalDuration += sdAll.StatValue;
                                break;
                            case MMAPTypes.InspiratoryTimeAverage:
                                summaryContainer.inspiratoryTimeSetting.AddValue((float)duration.TotalSeconds * mnaStat.StatValue);
                                summaryContainer.inspiratoryTimeSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // The first value is kept while the container is still negative.
                            // Unlike the dictionary path, a -1 StatValue is not filtered out here
                            // and can be stored.
                            case MMAPTypes.OpeningAdaptiveThresholdValue:
                                if (summaryContainer.openingAdaptiveThresholdPressure.CurrentValue < 0.0)
                                {
                                    summaryContainer.openingAdaptiveThresholdPressure.SetValue(mnaStat.StatValue);
                                }
                                summaryContainer.openingAdaptiveThresholdPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // The latest processed session supplies the EZ-Start maximum pressure.
                            case MMAPTypes.EZStartMaxPressure:
                                summaryContainer.lastEZStartMaxPressure.SetValue(mnaStat.StatValue);
                                summaryContainer.lastEZStartMaxPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                        }
                    break;


                    // Counter statistics hold counts or coded values. Counts are scaled by the day
                    // share, and coded values become last values or change flags.
                    case StatisticType.CounterStatistic:
                        CounterStatistic cStat = (CounterStatistic)stat;
                        switch (cStat.CounterType)
                        {
                            // Example: 40 apneas in a 14400 s session with 3600 s in the day adds
                            // 10.
                            case CounterTypes.NumberOfApneaEvents:
                                summaryContainer.apneaCount.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.apneaCount.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // A counter value of 0 is ignored. Values of 6 or more add duration
                            // with a zero weighted value, the same cut-off as HumidifierAttached
                            // on the settings path.
                            case CounterTypes.HumidifierSetting:
                                if ((float)cStat.StatValue != valueZero)
                                {
                                    if ((float)cStat.StatValue < valueSix)
                                    {
                                        summaryContainer.humidifierSetting.AddValue((float)duration.TotalSeconds * (float)cStat.StatValue);
                                    }
                                    else
                                    {
                                        summaryContainer.humidifierSetting.AddValue(0.0F);
                                    }
                                    summaryContainer.humidifierSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                    // The raw counter value becomes the last humidifier setting,
                                    // even when it is 6 or more.
                                    lastHumidifierSetting = (float)cStat.StatValue;
                                }
                                break;
                            case CounterTypes.Disconnects:
                                summaryContainer.patientDiscoCount.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.patientDiscoCount.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.HighPressureEvents:
                                summaryContainer.highPressure.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.highPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.LowPressureEvents:
                                summaryContainer.lowPressure.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.lowPressure.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.LowMinuteVentilationEvents:
                                summaryContainer.lowMinuteVent.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.lowMinuteVent.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.ApneaAlarms:
                                summaryContainer.apneaAlarm.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.apneaAlarm.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.LowPressureSupportEvents:
                                summaryContainer.lowPressureSupport.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.lowPressureSupport.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.LowTidalVolumeEvents:
                                summaryContainer.lowTidalVolume.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.lowTidalVolume.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.RampEvents:
                                summaryContainer.rampActivation.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.rampActivation.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.CSREvents:
                                summaryContainer.csr.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.csr.TotalDuration += pair.DayInclusiveSessionConnectDuration;

                                break;
                            case CounterTypes.SpO2DesaturationEvents:
                                summaryContainer.o2DesaturationCount.AddValue((float)cStat.StatValue * (float)(duration.TotalSeconds / sessionConnectDuration.TotalSeconds));
                                summaryContainer.o2DesaturationCount.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;

                            // Auto-check capability takes the latest processed session's value,
                            // with in-day duration summed.
                            case CounterTypes.AutoCheckCapable:
                                summaryContainer.autoCheckStatsCapable.SetValue((float)cStat.StatValue);
                                summaryContainer.autoCheckStatsCapable.TotalDuration += duration;
                                break;

                            case CounterTypes.AverageAmbientTemperature:
                                summaryContainer.avgAmbientTemperatureCelcius.AddValue((float)cStat.StatValue * (float)duration.TotalSeconds);
                                summaryContainer.avgAmbientTemperatureCelcius.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.AverageAmbientHumidity:
                                summaryContainer.avgAmbientHumidity.AddValue((float)cStat.StatValue * (float)(float) duration.TotalSeconds);
                                summaryContainer.avgAmbientHumidity.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            // If the summary has no heated-tube temperature average, the counter
                            // is skipped entirely: no flag, no duration and no stored average
                            // change.
                            case CounterTypes.HeatedTubeEnabled:
                                MinMaxAvgPctStatistic heatedTubeTemperatureAverage = summary.FindStatistic(MMAPTypes.HeatedTubeTemperatureAverage);
                                if (heatedTubeTemperatureAverage == null)
                                {
                                    break;
                                }
                                if (currentAverageHeatedTubeSetting != valueNegativeOne &&
                                    currentAverageHeatedTubeSetting != heatedTubeTemperatureAverage.StatValue)
                                {
                                    lastHeatedTubeSettingVaries = 1;
                                }

                                currentAverageHeatedTubeSetting = heatedTubeTemperatureAverage.StatValue;
                                // The counter value is OR'd with the sticky flag before storing.
                                // As on the settings path, a change seen in any earlier session
                                // keeps the stored flag at least 1.
                                summaryContainer.heatedTubeSettingVaries.SetValue(lastHeatedTubeSettingVaries | cStat.StatValue);
                                lastHeatedTubeSettingVaries |= cStat.StatValue;
                                summaryContainer.heatedTubeSettingVaries.TotalDuration += duration;
                                break;
                            // The humidifier change flag uses the humidifier temperature average
                            // and skips the counter when that average is absent.
                            case CounterTypes.HumidifierEnabled:
                                MinMaxAvgPctStatistic humidifierTemperatureAverage = summary.FindStatistic(MMAPTypes.HumidifierTemperatureAverage);
                                if (humidifierTemperatureAverage == null)
                                {
                                    break;
                                }
                                if (currentAverageHumidifierSetting != valueNegativeOne &&
                                    currentAverageHumidifierSetting != humidifierTemperatureAverage.StatValue)
                                {
                                    lastHumidifierSettingVaries = 1;
                                }
                                currentAverageHumidifierSetting = humidifierTemperatureAverage.StatValue;
                                summaryContainer.humidifierSettingVaries.SetValue(lastHumidifierSettingVaries | cStat.StatValue);
                                lastHumidifierSettingVaries |= cStat.StatValue;
                                summaryContainer.humidifierSettingVaries.TotalDuration += duration;
                                break;
                            // The humidity level change flag uses the humidity level average. The
                            // previous session's value is stored in the same field the settings
                            // path uses, so the two input paths are compared against each other.
                            case CounterTypes.SystemOneEnabled:
                                MinMaxAvgPctStatistic humidityLevelSetting = summary.FindStatistic(MMAPTypes.HumidityLevelSetting);
                                if ( humidityLevelSetting == null)
                                {
                                    break;
                                }
                                if (currentAverageHumidityLevelSetting != valueNegativeOne &&
                                    currentAverageHumidityLevelSetting != humidityLevelSetting.StatValue)
                                {
                                    lastHumidityLevelSettingVaries = 1;
                                }
                                currentAverageHumidityLevelSetting = humidityLevelSetting.StatValue;
                                summaryContainer.humidityLevelSettingVaries.SetValue(lastHumidityLevelSettingVaries | cStat.StatValue);
                                lastHumidityLevelSettingVaries |= cStat.StatValue;
                                summaryContainer.humidityLevelSettingVaries.TotalDuration += duration;
                                break;
                            // This counter writes the last humidity level slot, not a
                            // humidifier-setting slot.
                            case CounterTypes.LastHumidifierSetting:
                                summaryContainer.lastHumidityLevelSetting.SetValue((float)cStat.StatValue);
                                summaryContainer.lastHumidityLevelSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.LastHumidifierType:
                                summaryContainer.lastHumidificationMethodSetting.SetValue((float)cStat.StatValue);
                                summaryContainer.lastHumidificationMethodSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.LastHeatedTubeSetting:
                                summaryContainer.lastHeatedTubeSetting.SetValue((float) cStat.StatValue);
                                summaryContainer.lastHeatedTubeSetting.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                            case CounterTypes.GpapEnabled:
                                summaryContainer.gpapActive.SetValue((float)cStat.StatValue);
                                summaryContainer.gpapActive.TotalDuration += pair.DayInclusiveSessionConnectDuration;
                                break;
                     
                            // This counter is recognised and ignored. Counter types without a case
                            // are ignored as well.
                            case CounterTypes.TQP:
                                break;

                        }
                        break;
                }
            }
        }
    }
}
