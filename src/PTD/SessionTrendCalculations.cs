/*
 * Copies the statistics of one session summary into a single SummaryContainer, field by field, and
 * tracks three values alongside it. PerformCalculation walks every StatisticType, pulls that
 * type's statistics out of the summary, and hands each one to SetStatistic. SetStatistic casts the
 * statistic to its concrete class and dispatches on its subtype to one container field. Besides
 * the container, the instance keeps the largest average CPAP pressure seen, the last flex setting
 * and the last nonzero humidity method value. The container and these three values live as long as
 * the instance, so repeated PerformCalculation calls on one instance build on the results of
 * earlier ones.
 */
#region NameSpaces

using System;
using System.Runtime.InteropServices;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;

#endregion

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
   
    /// <summary>
    /// Calculates 
    /// 1. Sessio Summary from SessionSummary Container present in adjusted session.
    /// </summary>
    [ComVisible(false)]
    public sealed class SessionTrendCalculations
    {
        #region Private variables

        /// <summary>
        /// Target of every SetStatistic write. It is created once per instance and returned by the
        /// SummaryContainer property, so it keeps receiving values from every later
        /// PerformCalculation call on this instance.
        /// </summary>
        private SummaryContainer summaryContainer = new SummaryContainer();
        /// <summary>
        /// -1 means no Flex_Setting statistic has been processed yet. Otherwise it holds the value
        /// of the most recently processed one, so the result depends on the order in which the
        /// summary enumerates its statistics.
        /// </summary>
        private float _lastFlexSetting = -1;
        /// <summary>
        /// -1 means no nonzero Humidity_Method_Counter has been seen. Unlike humidifierSetting in
        /// the container, it accepts any nonzero value, including values of 6 or more.
        /// </summary>
        private float _lastHumidifierSetting = -1;
        /// <summary>
        /// Running maximum of Average_Cpap_Pressure values. Starting at -1 lets any value above -1
        /// replace it the first time one arrives; if none arrives it stays -1.
        /// </summary>
        private float _maxAvgCpap = -1;

        #endregion

        #region Public Properties

        /// <summary>
        /// This holds getter for SummaryContainer
        /// </summary>
        public SummaryContainer SummaryContainer
        {
            get
            {
                return summaryContainer;
            }
        }

        /// <summary>
        /// Largest average CPAP pressure across every summary passed to this instance, or -1 when
        /// none of them carried one.
        /// </summary>
        public float MaxAvgCpap
        {
            get { return _maxAvgCpap; }
        }
        ///Property to get last FLEX settings.
        public float LastFlexSetting
        {
            get
            {
                return _lastFlexSetting;
            }
        }
        ///Property to get last Humidifer settings.
        public float LastHumidifierSetting
        {
            get
            {
                return _lastHumidifierSetting;
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Performs summary calculations on the given SessionSummary.  All values assigned to the
        /// SummaryContainer are in system units.
        /// </summary>
        public void PerformCalculation(SessionSummary summary)
        {
            // A null summary is ignored rather than rejected, leaving the container and the three
            // tracked values untouched.
            if (summary != null)
            {
                // Iterates every declared StatisticType, so a type added to the enum is queried
                // here automatically. SetStatistic still acts only on the three types it has cases
                // for.
                foreach (StatisticType statType in Enum.GetValues(typeof(StatisticType)))
                {
                    // The enumerator is non-generic, so its items come back as object and must be
                    // cast. A separate enumerator is obtained for each statistic type.
                    System.Collections.IEnumerator enumerator = summary.GetStatisticsEnumerator(statType);
                    while (enumerator.MoveNext())
                    {
                        // This cast throws InvalidCastException if the summary yields an item that
                        // is not a StatisticData.
                        StatisticData data = (StatisticData)enumerator.Current;
                        SetStatistic(data);
                    }
                }
            }
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Assigns the value of the StatisticData to the appropriate element of the SummaryContainer
        /// </summary>
        /// <param name="stat">StatisticData.StatValue is assumed to hold display units</param>
        private void SetStatistic(StatisticData stat)
        {
            // Dispatches on the Type tag, not on the runtime class. Each branch casts to the class
            // that its tag implies, so a statistic whose tag and class disagree throws. Tags and
            // subtypes with no case are dropped without effect.
            switch (stat.Type)
            {
                case StatisticType.CounterStatistic:
                    // Counter values are cast to Single before being stored. Every counter except
                    // the humidity method counter goes straight to its own container field.
                    CounterStatistic cStatistic = (CounterStatistic)stat;
                    switch (cStatistic.CounterType)
                    {
                        // Most cases map one to one: the subtype picks a container field and the
                        // value is handed to that field's SetValue.
                        case CounterTypes.Patient_Disconnect_Duration_Count:
                            summaryContainer.patientDiscoCount.SetValue((Single)cStatistic.StatValue);
                            break;
                        // Apnea_Count is the only statistic in this method routed through AddValue
                        // instead of SetValue. How repeated apnea counts combine therefore depends
                        // on AddValue, not on this switch.
                        case CounterTypes.Apnea_Count:
                            summaryContainer.apneaCount.AddValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.High_Pressure_Count:
                            summaryContainer.highPressure.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Low_Pressure_Count:
                            summaryContainer.lowPressure.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Low_Minute_Vent_Count:
                            summaryContainer.lowMinuteVent.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Low_Pressure_Support_Count:
                            summaryContainer.lowPressureSupport.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Low_TV_Count:
                            summaryContainer.lowTidalVolume.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Ramp_Count:
                            summaryContainer.rampActivation.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Apnea_Alarm_Count:
                            summaryContainer.apneaAlarm.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.CSR_Count:
                            summaryContainer.csr.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.O2_Desaturation_Count:
                            summaryContainer.o2DesaturationCount.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.AutoCheck_Stat_Capable:
                            summaryContainer.autoCheckStatsCapable.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Ambient_Temperature_Celsius:
                            summaryContainer.avgAmbientTemperatureCelcius.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Ambient_Humidity:
                            summaryContainer.avgAmbientHumidity.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.Humidity_Method_Counter:
                            // A zero is skipped entirely: neither the container nor
                            // _lastHumidifierSetting changes, so a zero never overwrites an
                            // earlier nonzero value.
                            if ((Single)cStatistic.StatValue != 0)
                            {
                                // Only values below 6 reach the container. For example, 3 is
                                // stored in humidifierSetting and also in _lastHumidifierSetting,
                                // while 7 updates only _lastHumidifierSetting. Negative nonzero
                                // values also pass this test.
                                if ((Single)cStatistic.StatValue < 6)
                                {
                                    summaryContainer.humidifierSetting.SetValue((Single)cStatistic.StatValue);
                                }
                                // Updated for every nonzero value. After the values 2 and then 7
                                // it holds 7, even though the container received only 2.
                                _lastHumidifierSetting = (Single)cStatistic.StatValue;
                            }
                            break;
                        case CounterTypes.DominantHumidificationMethod:
                            summaryContainer.dominantHumidificationMethodSetting.SetValue((Single)cStatistic.StatValue);
                            break;
                        case CounterTypes.HeatedTubeSettingVaries_Count:
                            summaryContainer.heatedTubeSettingVaries.SetValue((Single)cStatistic.StatValue);
                            break;

                        case CounterTypes.LastHeatedTubeSetting_Counter:
                            summaryContainer.lastHeatedTubeSetting.SetValue((Single)cStatistic.StatValue);
                            break;

                        case CounterTypes.HumidityLevelSettingVaries_Count:
                            summaryContainer.humidityLevelSettingVaries.SetValue((Single)cStatistic.StatValue);
                            break;

                        case CounterTypes.LastHumidityLevelSetting_Counter:
                            summaryContainer.lastHumidityLevelSetting.SetValue((Single)cStatistic.StatValue);
                            break;

                        case CounterTypes.HumidificationMethodSettingVaries_Count:
                            summaryContainer.humidifierSettingVaries.SetValue((Single)cStatistic.StatValue);
                            break;

                        case CounterTypes.LastHumidificationMethodSetting_Counter:
                            summaryContainer.lastHumidificationMethodSetting.SetValue((Single)cStatistic.StatValue);
                            break;

                        case CounterTypes.GPAP_Active_Count:
                            summaryContainer.gpapActive.SetValue((Single)cStatistic.StatValue);
                            break;
                    }
                    // Counter subtypes not listed in the inner switch end here with no effect.
                    break;
                case StatisticType.MinMaxAvgPctStatistic:
                    // MinMaxAvgPct values are passed through as they are, without the Single cast
                    // that the counter branch applies.
                    MinMaxAvgPctStatistic mmapStatistic = (MinMaxAvgPctStatistic)stat;
                    switch (mmapStatistic.MMAPType)
                    {
                        case MMAPTypes.Minimum_APAP_Pressure:
                            summaryContainer.minAPAPpressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Maximum_CPAP_Pressure:
                            summaryContainer.maxTitratedCpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Maximum_Leak:
                            summaryContainer.maxLeak.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Average_Leak:
                            summaryContainer.averageLeak.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Ninety_Percent_Leak:
                            summaryContainer.ninetyPercentLeak.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Average_Cpap_Pressure:
                            summaryContainer.averageCpapPressure.SetValue(mmapStatistic.StatValue);
                            // The comparison is strict, so a value equal to the current maximum
                            // changes nothing. For example, averages of 8.5 then 7.2 leave
                            // _maxAvgCpap at 8.5, and a later 9.0 raises it. The container field
                            // receives each value regardless of this check.
                            if (_maxAvgCpap < mmapStatistic.StatValue)
                            {
                                _maxAvgCpap = mmapStatistic.StatValue;
                            }
                            break;
                        case MMAPTypes.Minimum_CPAP_Pressure:
                            summaryContainer.minCpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Maximum_CPAP_Pressure_Setting:
                            summaryContainer.maxCpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Last_CPAP_Pressure_Setting:
                            summaryContainer.lastCpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Last_IPAP_Setting:
                            summaryContainer.lastIpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Last_EPAP_Setting:
                            summaryContainer.lastEpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Ninety_Percent_CPAP_Pressure:
                            summaryContainer.ninetyPercentCpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Ninety_Percent_EPAP_Pressure:
                            summaryContainer.ninetyPercentEpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Ninety_Percent_IPAP_Pressure:
                            summaryContainer.ninetyPercentIpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Ninety_Percent_Pressure_Support:
                            summaryContainer.ninetyPercentPressureSupport.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_EPAP_Setting:
                            summaryContainer.maxEpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_IPAP_Setting:
                            summaryContainer.maxIpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Min_EPAP_Setting:
                            summaryContainer.minEpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_Titrated_EPAP:
                            summaryContainer.maxTitratedEpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_Titrated_IPAP:
                            summaryContainer.maxTitratedIpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Min_Titrated_EPAP:
                            summaryContainer.minTitratedEpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Min_Titrated_IPAP:
                            summaryContainer.minTitratedIpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Average_IPAP:
                            summaryContainer.avgIpap.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Average_EPAP:
                            summaryContainer.avgEpap.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Average_Pressure_Support:
                            summaryContainer.avgPressureSupport.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Min_IPAP_Setting:
                            summaryContainer.minIpapPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_Pressure_Support_Setting:
                            summaryContainer.maxPressureSupportSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Min_Pressure_Support_Setting:
                            summaryContainer.minPressureSupportSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Pressure_Support_Setting:
                            summaryContainer.pressureSupportSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_Pressure_Setting:
                            summaryContainer.maxPressureSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Breath_Rate:
                            summaryContainer.breathRate.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Breath_Rate_Setting:
                            summaryContainer.breathRateSetting.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Percent_Triggered_Breaths:
                            summaryContainer.pctTrigBreaths.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Peak_Flow:
                            summaryContainer.peakFlow.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Minute_Ventilation:
                            summaryContainer.avgMinuteVent.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Percent_Periodic_Breathing:
                            summaryContainer.pctNightPB.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Percent_Variable_Breathing:
                            summaryContainer.pctNightVB.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Percent_CSR:
                            summaryContainer.pctNightCSR.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Apnea_Hypopnea_Index:
                            summaryContainer.apneaIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.NRAH_Index:
                            summaryContainer.nrahIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Hypopnea_Index:
                            summaryContainer.hypopneaIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Clear_Airway_Hypopnea_Index:
                            summaryContainer.clearAirwayHypopneaIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Obstructed_Airway_Hypopnea_Index:
                            summaryContainer.obstructedAirwayHypopneaIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Large_Leak_Apnea_Hypopnea_Index:
                            summaryContainer.largeLeakAHIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.RERA_Index:
                            summaryContainer.reraIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        
                        case MMAPTypes.Flow_Limitation_Index:
                            summaryContainer.flowLimitationIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Vibratory_Snore_Index:
                            summaryContainer.vibratorySnoreIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Variable_Breathing_Index:
                            summaryContainer.variableBreathingIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Obstructed_Breathing_Index:
                            summaryContainer.obstructedBreathingIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Clear_Airway_Apnea_Index:
                            summaryContainer.clearAirwayApneaIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Obstructed_Airway_Apnea_Index:
                            summaryContainer.obstructedAirwayApneaIndex.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Min_Heart_Rate:
                            summaryContainer.minHeartRate.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_Heart_Rate:
                            summaryContainer.maxHeartRate.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Average_Heart_Rate:
                            summaryContainer.avgHeartRate.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Min_O2_Saturation:
                            summaryContainer.minO2Saturation.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Max_O2_Saturation:
                            summaryContainer.maxO2Saturation.SetValue(mmapStatistic.StatValue);
                            break;
                        case MMAPTypes.Average_O2_Saturation:
                            summaryContainer.avgO2Saturation.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Flex_Setting:
                            summaryContainer.flexSetting.SetValue(mmapStatistic.StatValue);
                            // Overwritten on every Flex_Setting statistic. With several in one
                            // summary, or across calls, the last one processed wins, whereas
                            // _maxAvgCpap keeps the largest.
                            _lastFlexSetting = mmapStatistic.StatValue;
                            break;

                        case MMAPTypes.Average_Peak_IPAP:
                            summaryContainer.avgPeakIpap.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Average_Exhaled_Tidal_Volume:
                            summaryContainer.avgExhaledTidalVolume.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Average_TitTot:
                            summaryContainer.avgTitTot.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Target_Tidal_Volume_Setting:
                            summaryContainer.targetTidalVolumeSetting.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.AVAPS_Rate_After_Trigger_Timeout_Setting:
                            summaryContainer.avapsRateSetting.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Average_Unintended_Leakage:
                            summaryContainer.averageUnintendedLeak.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Representative_Min_Exhaled_Tidal_Volume:
                            summaryContainer.representativeMinExhaledTidalVolume.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Representative_Max_Exhaled_Tidal_Volume:
                            summaryContainer.representativeMaxExhaledTidalVolume.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Average_Heated_Tube_Setting:
                            summaryContainer.avgHeatedTubeSetting.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Average_Humidifier_Setting:
                            summaryContainer.avgHumidifierSetting.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Average_Humidity_Level_Setting:
                            summaryContainer.avgHumidityLevelSetting.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Inspiratory_Time_Setting:
                            summaryContainer.inspiratoryTimeSetting.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.Pressure_During_Opening_Adaptive_Threshold:
                            summaryContainer.openingAdaptiveThresholdPressure.SetValue(mmapStatistic.StatValue);
                            break;

                        case MMAPTypes.EZStart_Max_Pressure_Setting:
                            summaryContainer.lastEZStartMaxPressure.SetValue(mmapStatistic.StatValue);
                            break;

                        // The EZStart end pressure is written to lastCpapPressure. That field is
                        // separate from lastCpapPressureSetting, which Last_CPAP_Pressure_Setting
                        // sets above.
                        case MMAPTypes.EZStart_End_Pressure_Setting:
                            summaryContainer.lastCpapPressure.SetValue(mmapStatistic.StatValue);
                            break;
                    }
                    // MMAP subtypes with no case end here, leaving the container unchanged.
                    break;
                case StatisticType.TimeAtStatistic:
                    // TimeAt values are durations. Each case stores the total seconds as a float
                    // and keeps any fractional part; for example, 1 h 30 min becomes 5400.
                    TimeAtStatistic toStatistic = (TimeAtStatistic)stat;
                    switch (toStatistic.TimeAtType)
                    {
                        // Patient disconnect time has an explicit empty case, so it never reaches
                        // the container. The disconnect count is handled separately by the
                        // Patient_Disconnect_Duration_Count counter case.
                        case TimeAtTypes.Patient_Disconnect:
                            break;
                        case TimeAtTypes.Apnea:
                            summaryContainer.secondsOfApnea.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;
                        case TimeAtTypes.Variable_Breathing:
                            summaryContainer.secondsOfVariableBreathing.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;
                        case TimeAtTypes.Periodic_Breathing:
                            summaryContainer.secondsOfPeriodicBreathing.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Large_Leak:
                            summaryContainer.secondsOfLargeLeak.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.ClearAirwayApnea:
                            // The float casts here are the same conversion as the Single casts in
                            // the neighbouring cases.
                            summaryContainer.secondsOfClearAirwayApnea.SetValue((float)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.ObstructedAirwayApnea:
                            summaryContainer.secondsOfObstructedAirwayApnea.SetValue((float)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.O2DesaturationAt88AndBelow:
                            summaryContainer.secondsAtDesaturation88AndBelow.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Time_Excessive_Pressure:
                            summaryContainer.secondsOfExcessivePressure.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Classic_Humidification:
                            summaryContainer.secondsOfClassicHumidification.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Total_System_One_Humidification:
                            summaryContainer.secondsOfSystemOneHumidification.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Heated_Tube_Temp_Humidification:
                            summaryContainer.secondsOfHeatedTubeHumidification.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Passover_Humidification:
                            summaryContainer.secondsOfPassoverHumidification.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Water_Chamber_Disconnected_Humidification:
                            summaryContainer.secondsOfDisconnectedHumidification.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;

                        case TimeAtTypes.Humidifier_Error_Humidification:
                            summaryContainer.secondsOfErrorHumidifcation.SetValue((Single)toStatistic.StatValue.TotalSeconds);
                            break;
                    }
                    // Every branch leaves the outer switch here. One statistic therefore touches
                    // at most one container field, plus one tracked value for three subtypes: the
                    // humidity method counter, the average CPAP pressure and the flex setting.
                    break;
            }
        }
        #endregion Private Methods
    }
}
