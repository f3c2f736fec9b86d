/*
 * Checks SessionTrendCalculations.PerformCalculation and the static SummarizationCalculations
 * formulas on fixed inputs, with every expected value traceable to those inputs and no PTD or
 * PTDSummarizer involved.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;
using Zentevik.Obtedex.TherapySummarization.PTD;

namespace Zentevik.Obtedex.TherapySummarization.Tests
{
    /// <summary>
    /// The public calculations: session trends and the summary formulas.
    /// </summary>
    public class CalculationsTests
    {
        [Fact]
        public void PerformCalculation_PutsEachStatisticTypeIntoTheContainer()
        {
            // One statistic of each kind the container reads: two counters, two min-max-avg values
            // and one time-at value, but no max leak statistic.
            SessionSummary summary = new SessionSummary();
            summary.Add(new CounterStatistic(CounterTypes.Apnea_Count, 5));
            summary.Add(new CounterStatistic(CounterTypes.Humidity_Method_Counter, 3));
            summary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Average_Cpap_Pressure, 9.5f));
            summary.Add(new MinMaxAvgPctStatistic(MMAPTypes.Flex_Setting, 2f));
            summary.Add(new TimeAtStatistic(TimeAtTypes.Large_Leak, TimeSpan.FromMinutes(10)));
            SessionTrendCalculations calculations = new SessionTrendCalculations();

            calculations.PerformCalculation(summary);

            Assert.Equal(5f, calculations.SummaryContainer.apneaCount.CurrentValue);
            Assert.Equal(3f, calculations.SummaryContainer.humidifierSetting.CurrentValue);
            Assert.Equal(9.5f, calculations.SummaryContainer.averageCpapPressure.CurrentValue);
            // Large leak time is held in seconds, so 10 minutes becomes 600; maxLeak had no input
            // statistic and is expected to hold -1.
            Assert.Equal(600f, calculations.SummaryContainer.secondsOfLargeLeak.CurrentValue);
            Assert.Equal(-1f, calculations.SummaryContainer.maxLeak.CurrentValue);
            // MaxAvgCpap comes from the single 9.5 average, and the last flex and humidifier
            // settings from the 2 and 3 given above.
            Assert.Equal(9.5f, calculations.MaxAvgCpap);
            Assert.Equal(2f, calculations.LastFlexSetting);
            Assert.Equal(3f, calculations.LastHumidifierSetting);
        }

        [Fact]
        public void SummarizationCalculations_GiveMaskFitLargeLeakTotalHypopneaAndAHI()
        {
            // Both percentages take the same pair of leak seconds and total seconds: 900 of 3600
            // is 25% large leak and 75% mask fit, and a zero total gives -1 instead of a division
            // by zero.
            Assert.Equal(75f, SummarizationCalculations.GetMaskFitPercentage(900f, 3600f));
            Assert.Equal(25f, SummarizationCalculations.GetLargeLeakPercentage(900f, 3600f));
            Assert.Equal(-1f, SummarizationCalculations.GetMaskFitPercentage(900f, 0f));
            Assert.Equal(-1f, SummarizationCalculations.GetLargeLeakPercentage(900f, 0f));

            Dictionary<Statistics, float> day = new Dictionary<Statistics, float>
            {
                { Statistics.HypopneaIndex, 1.5f },
                { Statistics.ClearAirwayHypopneaIndex, 0.5f },
                { Statistics.ApneaIndex, 2.46f },
                { Statistics.RERAindex, 1f }
            };
            // The expected 2 equals HypopneaIndex 1.5 plus ClearAirwayHypopneaIndex 0.5.
            Assert.Equal(2f, SummarizationCalculations.GetTotalHypopnea(day));
            // The total is stored under HypopneaCount before GetAHI runs, and the resulting 5.5 is
            // compared to four decimal places.
            day[Statistics.HypopneaCount] = SummarizationCalculations.GetTotalHypopnea(day);
            Assert.Equal(5.5f, SummarizationCalculations.GetAHI(day), 4);

            // An empty dictionary gives -1 from both formulas, while null throws
            // ArgumentNullException.
            Assert.Equal(-1f, SummarizationCalculations.GetTotalHypopnea(new Dictionary<Statistics, float>()));
            Assert.Equal(-1f, SummarizationCalculations.GetAHI(new Dictionary<Statistics, float>()));
            Assert.Throws<ArgumentNullException>(() => SummarizationCalculations.GetAHI(null));
        }
    }
}
