using System;
using System.Collections.Generic;
using Encore.Logger;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.DataParsing.Common;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// Holds PTD summarized into daily and multiday measures.
    /// </summary>
    public sealed class SummaryContainer
    {
        #region Settings

        // Humidifier Setting
        internal ValuePair humidifierSetting = new ValuePair();
        // FLEX Setting
        internal ValuePair flexSetting = new ValuePair();
        // IPAP/CPAP/EPAP Pressure Settings
        internal ValuePair lastIpapPressureSetting = new ValuePair();
        internal ValuePair lastCpapPressureSetting = new ValuePair();
        internal ValuePair lastEpapPressureSetting = new ValuePair();
        
        internal ValuePair ipapPressureSetting = new ValuePair();
        internal ValuePair cpapPressureSetting = new ValuePair();
        internal ValuePair epapPressureSetting = new ValuePair();

        // Titrated Max CPAP Pressure, Titrated Min CPAP Pressure, 
        // Titrated Max IPAP Pressure, Titrated Min IPAP Pressure,
        // Titrated Max EPAP Pressure, Titrated Min EPAP Pressure
        internal ValuePair maxCpapPressureSetting = new ValuePair();
        internal ValuePair minCpapPressureSetting = new ValuePair();
        internal ValuePair maxIpapPressureSetting = new ValuePair();
        internal ValuePair minIpapPressureSetting = new ValuePair();
        internal ValuePair minEpapPressureSetting = new ValuePair();
        internal ValuePair maxEpapPressureSetting = new ValuePair();

        internal ValuePair maxPressureSetting = new ValuePair();
        internal ValuePair minPressureSupportSetting = new ValuePair();
        internal ValuePair maxPressureSupportSetting = new ValuePair();
        // Pressure Support Setting, Breath Rate Setting
        internal ValuePair pressureSupportSetting = new ValuePair();
        internal ValuePair breathRateSetting = new ValuePair();
        // AVAPS Rate setting
        internal ValuePair avapsRateSetting = new ValuePair();

        // Target Tidal Volume Setting
        internal ValuePair targetTidalVolumeSetting = new ValuePair();
        // Averages
        internal ValuePair avgHeatedTubeSetting = new ValuePair();
        internal ValuePair avgHumidityLevelSetting = new ValuePair();
        internal ValuePair avgHumidifierSetting = new ValuePair();
        // Inspiratory Time Setting
        internal ValuePair inspiratoryTimeSetting = new ValuePair();
        
        // Last Known Humidifier Settings
        internal ValuePair lastHeatedTubeSetting = new ValuePair();
        internal ValuePair lastHumidityLevelSetting = new ValuePair();
        internal ValuePair lastHumidificationMethodSetting = new ValuePair();

        // GPAP Setting
        internal ValuePair gpapActive = new ValuePair();

        // Last EZ-Start Max Pressure
        internal ValuePair lastEZStartMaxPressure = new ValuePair();

        #endregion

        #region Summarized Data

        // CPAP
        internal ValuePair averageCpapPressure = new ValuePair();
        internal ValuePair maxTitratedCpapPressure = new ValuePair();
        internal ValuePair minTitratedCpapPressure = new ValuePair();
        internal ValuePair ninetyPercentCpapPressure = new ValuePair();

        // EPAP
        internal ValuePair avgEpap = new ValuePair();
        internal ValuePair maxTitratedEpapPressure = new ValuePair();
        internal ValuePair minTitratedEpapPressure = new ValuePair();
        internal ValuePair ninetyPercentEpapPressure = new ValuePair();
        // IPAP
        internal ValuePair avgIpap = new ValuePair();
        internal ValuePair maxTitratedIpapPressure = new ValuePair();
        internal ValuePair minTitratedIpapPressure = new ValuePair();
        internal ValuePair ninetyPercentIpapPressure = new ValuePair();
        /// <summary>
        /// This is not a ValuePair, so it has no -1 reading. Empty lists mean that nothing was
        /// recorded.
        /// </summary>
        internal MaxIpapStorage maxIpapPressureList = new MaxIpapStorage();
        internal ValuePair avgPeakIpap = new ValuePair();

        // Minimum Auto Pressure
        internal ValuePair minAPAPpressure = new ValuePair();
        // ECBC: Last CPAP Pressure, Average Last CPAP Pressure
        internal ValuePair lastCpapPressure = new ValuePair();
        internal ValuePair averageLastCpapPressure = new ValuePair();

        /// <summary>
        /// Keeps every entry rather than one running value. The two lists are separate, so their
        /// lengths need not match.
        /// </summary>
        internal class MaxIpapStorage
        {
            /// <summary>
            /// Each entry is a full ValuePair, so an unused entry in the list still reads -1.
            /// </summary>
            public List<ValuePair> maxIpap = new List<ValuePair>();
            public List<ValuePair> minIpapSettings = new List<ValuePair>();
        }

        // Opening Adaptive Threshold Pressure
        internal ValuePair openingAdaptiveThresholdPressure = new ValuePair();

        // Nasal Respiratory Arousal Index/NRAH
        internal ValuePair nrahIndex = new ValuePair();
        // Apnea Index, Hypopnea Index
        internal ValuePair apneaIndex = new ValuePair();
        internal ValuePair hypopneaIndex = new ValuePair();
        // Clear Airway Hypopnea Index
        internal ValuePair clearAirwayHypopneaIndex = new ValuePair();
        // Obstructed Airway Hypopnea Index
        internal ValuePair obstructedAirwayHypopneaIndex = new ValuePair();
        // Flow Limitation Index
        internal ValuePair flowLimitationIndex = new ValuePair();
        // Vibratory Snore Index
        internal ValuePair vibratorySnoreIndex = new ValuePair();
        // Obstructed Airway Apnea Index
        internal ValuePair obstructedAirwayApneaIndex = new ValuePair();
        // Clear Airway Apnea Index
        internal ValuePair clearAirwayApneaIndex = new ValuePair();
        // RERA
        internal ValuePair reraIndex = new ValuePair();
        // Large Leak A/H Index
        internal ValuePair largeLeakAHIndex = new ValuePair();
        // Obstructed Breathing Index
        internal ValuePair obstructedBreathingIndex = new ValuePair();
        // Variable Breathing Index
        internal ValuePair variableBreathingIndex = new ValuePair();

        // Seconds of Large Leak, Seconds of Variable Breathing, Seconds of Periodic Breathing, Seconds of Apnea, Seconds of Obstructed AP Apnea, Seconds of Clear AP Apnea, Seconds at 88% and Below, Seconds of Excessive Pressure, Seconds of Classic Humidification, Seconds of System One Humidification, Seconds of Heated Tube, Passover Humidification, Disconnected Humidification, Error Humidification
        internal ValuePair secondsOfLargeLeak = new ValuePair();
        internal ValuePair secondsOfVariableBreathing = new ValuePair();
        internal ValuePair secondsOfPeriodicBreathing = new ValuePair();
        internal ValuePair secondsOfApnea = new ValuePair();
        internal ValuePair secondsOfObstructedAirwayApnea = new ValuePair();
        internal ValuePair secondsOfClearAirwayApnea = new ValuePair();
        internal ValuePair secondsAtDesaturation88AndBelow = new ValuePair();
        internal ValuePair secondsOfExcessivePressure = new ValuePair();
        internal ValuePair secondsOfClassicHumidification = new ValuePair();
        internal ValuePair secondsOfSystemOneHumidification = new ValuePair();
        internal ValuePair secondsOfHeatedTubeHumidification = new ValuePair();
        internal ValuePair secondsOfPassoverHumidification = new ValuePair();
        internal ValuePair secondsOfDisconnectedHumidification = new ValuePair();
        internal ValuePair secondsOfErrorHumidifcation = new ValuePair();

        
        // Leak
        internal ValuePair maxLeak = new ValuePair();
        // 95% Leak
        internal ValuePair ninetyPercentLeak = new ValuePair();
        // Average Leak
        internal ValuePair averageLeak = new ValuePair();
        // % Night PB
        internal ValuePair pctNightPB = new ValuePair();
        // % Night VB
        internal ValuePair pctNightVB = new ValuePair();
        // Average Breath Rate
        internal ValuePair breathRate = new ValuePair();
        // % Night CSR
        internal ValuePair pctNightCSR = new ValuePair();
        // Average Exhaled Tidal Volume
        internal ValuePair avgExhaledTidalVolume = new ValuePair();
        // Peak Flow
        internal ValuePair peakFlow = new ValuePair();
        // % Trigger Breaths
        internal ValuePair pctTrigBreaths = new ValuePair();
        // Average Pressure support
        internal ValuePair avgPressureSupport = new ValuePair();
        // Average Minute Vent
        internal ValuePair avgMinuteVent = new ValuePair();
        // Average TiTot
        internal ValuePair avgTitTot = new ValuePair();
        // 90% Pressure Support
        internal ValuePair ninetyPercentPressureSupport = new ValuePair();
        // Average Unintended Leak
        internal ValuePair averageUnintendedLeak = new ValuePair();
        // Representative Max Exhaled Tidal Volume
        internal ValuePair representativeMaxExhaledTidalVolume = new ValuePair();
        // Representative Min Exhaled Tidal Volume
        internal ValuePair representativeMinExhaledTidalVolume = new ValuePair();
        // Auto CheckStats Calc
        internal ValuePair autoCheckStatsCapable = new ValuePair();
        // ECBC: Average ambient Temperature, Average ambient humidity, 
        //       Dominant humidification method and Humidification system usage (C, QT, DL)
        //
        // Average ambient Temperature [C]
        internal ValuePair avgAmbientTemperatureCelcius = new ValuePair();

        // Average ambient humidity [% RH]
        internal ValuePair avgAmbientHumidity = new ValuePair();
        
        // Dominant humidification method
        internal ValuePair dominantHumidificationMethodSetting = new ValuePair();
       
        // Humidification system usage
        // NOTE: Don't need indivdual percentages, just an indicator if it varies throughout
        // the target therapy period
        internal ValuePair heatedTubeSettingVaries = new ValuePair();
        internal ValuePair humidityLevelSettingVaries = new ValuePair();
        internal ValuePair humidifierSettingVaries = new ValuePair();

        // HeartRate in BPM
        internal ValuePair minHeartRate = new ValuePair();
        internal ValuePair maxHeartRate = new ValuePair();
        internal ValuePair avgHeartRate = new ValuePair();

        // O2Saturation in %
        internal ValuePair minO2Saturation = new ValuePair();
        internal ValuePair maxO2Saturation = new ValuePair();
        internal ValuePair avgO2Saturation = new ValuePair();

        // Patient Disconnect Count
        internal ValuePair patientDiscoCount = new ValuePair();

        // Alarms
        internal ValuePair highPressure = new ValuePair();
        internal ValuePair lowPressure = new ValuePair();
        internal ValuePair lowMinuteVent = new ValuePair();
        internal ValuePair apneaAlarm = new ValuePair();
        internal ValuePair lowPressureSupport = new ValuePair();
        internal ValuePair lowTidalVolume = new ValuePair();

        // Data Streaming
        internal ValuePair apneaCount = new ValuePair();
        internal ValuePair rampActivation = new ValuePair();
        internal ValuePair csr = new ValuePair();
        internal ValuePair o2DesaturationCount = new ValuePair();

        /// <summary>
        /// A running value with the time it could have been set over. It reads -1 until a value of
        /// zero or more marks it used, so a stored -1 cannot be told apart from no value.
        /// </summary>
        internal class ValuePair
        {
            public ValuePair()
            { }

            /// <summary>
            /// A negative currentValue is stored but leaves the pair unused, so it still reads -1.
            /// The duration is kept either way.
            /// </summary>
            public ValuePair(float currentValue, TimeSpan totalDuration)
            {
                this.currentValue = currentValue;
                if (currentValue >= 0)
                {
                    this.notUsed = false;
                }
                this.totalDuration = totalDuration;
            }

            public float CurrentValue
            {
                get
                {
                    // The -1 here is what callers see for an entry nothing filled; a fresh
                    // container's maxLeak reads -1 for this reason.
                    return this.notUsed ? -1f : this.currentValue;
                }
            }

            /// <summary>
            /// Adds to the stored total. Nothing in this class ever sets the pair back to unused.
            /// </summary>
            public void AddValue(float val)
            {
                if (currentValue >= 0)
                {
                    this.notUsed = false;
                }
                this.currentValue += val;
            }

            /// <summary>
            /// A negative val is stored but does not mark the pair used. On an unused pair
            /// CurrentValue still gives -1; on a used one it gives the negative value.
            /// </summary>
            public void SetValue(float val)
            {
                if (val >= 0)
                {
                    this.notUsed = false;
                }
                this.currentValue = val;
            }

            /// <summary>
            /// Setting the duration never marks the pair used. For example, new ValuePair(-1, two
            /// hours) reads -1 but keeps its two hours.
            /// </summary>
            public TimeSpan TotalDuration
            {
                get
                {
                    return totalDuration;
                }
                set
                {
                    totalDuration = value;
                }
            }

            // float to keep track of the Current total for this entry
            float currentValue;
            // TimeSpan to keep track of the total duration we could have set a value.
            TimeSpan totalDuration = TimeSpan.Zero;
            // Boolean to determine whether or not this value is listed as used
            bool notUsed = true;
        }
        #endregion
    }

    /// <summary>
    /// Class used to hold a therapy session together with its durations within a day.
    /// </summary>
    class TherapySessionAndDurationPair
    {
        /// <summary>
        /// Three of the arguments are TimeSpans in a row, so swapping connectDayDuration,
        /// totalConnect and dayInclusiveSessionDuration still compiles and silently gives wrong
        /// durations.
        /// </summary>
        public TherapySessionAndDurationPair(AdjustedSessionWrapper ats, TimeSpan connectDayDuration, TimeSpan totalConnect, TimeSpan dayInclusiveSessionDuration, DateTime dayRelativeStart)
        {
            this.adjSession = ats;
            this.sessionConnectWithinDayDuration = connectDayDuration;
            this.totalConnect = totalConnect;
            this.dayInclusiveSessionDuration = dayInclusiveSessionDuration;
            this.dayRelativeStartTime = dayRelativeStart;
        }

        /// <summary>
        /// TimeSpan Duration of Session with the Day timing constraints applied.
        /// </summary>
        public TimeSpan DayInclusiveSessionConnectDuration
        {
            get
            {
                // This is the connectDayDuration argument, kept apart from TotalConnect. The two
                // differ when only part of the connect time falls within the day.
                return sessionConnectWithinDayDuration;
            }
        }

        /// <summary>
        /// Accessor of the Therapy Session.
        /// </summary>
        public AdjustedSessionWrapper TZAdjustedSession
        {
            get
            {
                return adjSession;
            }
        }

        public TimeSpan DayInclusiveTotalSessionDuration
        {
            get
            {
                return dayInclusiveSessionDuration;
            }
        }
        
        public TimeSpan TotalConnect
        {
            get
            {
                return totalConnect;
            }
        }

        public DateTime DayRelativeStartTime
        {
            get
            {
                return dayRelativeStartTime;
            }
        }
        
        /// <summary>
        /// These are set only in the constructor and there are no setters, so the pair does not
        /// change after it is built.
        /// </summary>
        TimeSpan sessionConnectWithinDayDuration;
        TimeSpan totalConnect;
        AdjustedSessionWrapper adjSession;
        TimeSpan dayInclusiveSessionDuration;
        DateTime dayRelativeStartTime;
    }
}
