/*
 * Derives day-level summary figures from raw durations and from per-day statistic dictionaries.
 * Mask-fit and large-leak percentages are computed over the same total, so each is the complement
 * of the other. Total hypopnea and AHI are sums of only the positive component indices, and AHI
 * rounds each component first. Each method returns -1 for "not available": the percentages do so
 * when the total is not positive, and the sums do so when no component is present with a
 * non-negative value. The dictionary methods throw ArgumentNullException when the dictionary is
 * null.
 */
#region NameSpaces

using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.Histogram;

#endregion

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// This class is used to provide calculated values for summarization
    /// </summary>
    [ComVisible(false)]
    public static  class SummarizationCalculations
    {
        
        /// <summary>
        /// This method is used to calculate MaskFitPercentage
        /// </summary>
        /// <param name="secondsOfLargeLeak"></param>
        /// <param name="totalSeconds"></param>
        /// <returns></returns>
        public static float GetMaskFitPercentage(float secondsOfLargeLeak, float totalSeconds)
        {
            // A zero or negative total returns -1, the same not-available marker the other methods
            // use, and avoids division by zero. For example, 1800 s of large leak in 28800 s gives
            // 100 − 6.25 = 93.75.
            if (totalSeconds <= 0f) return -1f;
            return 100f - ((secondsOfLargeLeak / totalSeconds) * 100f);
        }

        /// <summary>
        /// This method is used to calculate LargeLeak
        /// </summary>
        /// <param name="secondsOfLargeLeak"></param>
        /// <param name="totalSeconds"></param>
        /// <returns></returns>
        public static float GetLargeLeakPercentage(float secondsOfLargeLeak, float totalSeconds)
        {
            // For a positive total this is the complement of GetMaskFitPercentage, and the two add
            // up to 100 apart from float rounding; the figures above give 6.25.
            if (totalSeconds <= 0f) return -1f;
            return (secondsOfLargeLeak / totalSeconds) * 100f;
        }

        /// <summary>
        /// This method is used to calculate total Hypopnea
        /// </summary>
        public static float GetTotalHypopnea(Dictionary<Statistics, float> dayStatistics)
        {
            // A null dictionary is an error, unlike a missing key, which only marks that one
            // component as absent.
            if (dayStatistics == null)
            {
                throw new System.ArgumentNullException("dayStatistics");
            }

            float result = 0f;
            float hypopneaIndex = 0f;
            float centralHypopneaIndex = 0f;
            float clearAirwayHypopneaIndex = 0f;
            float obstructedAirwayHypopneaIndex = 0f;

            // Check if we have hypopnea index in present day data.  If not we use -1 to
            // indicate that day does not have hypopneaIndex statistic.
            if (!dayStatistics.TryGetValue(Statistics.hypopneaIndex, out hypopneaIndex))
            {
                hypopneaIndex = -1f;
            }
            if (!dayStatistics.TryGetValue(Statistics.centralHypopneaIndex, out centralHypopneaIndex))
            {
                centralHypopneaIndex = -1f;
            }
            if (!dayStatistics.TryGetValue(Statistics.clearAirwayHypopneaIndex, out clearAirwayHypopneaIndex))
            {
                clearAirwayHypopneaIndex = -1f;
            }
            if (!dayStatistics.TryGetValue(Statistics.obstructedAirwayHypopneaIndex, out obstructedAirwayHypopneaIndex))
            {
                obstructedAirwayHypopneaIndex = -1f;
            }

            // Check if we have any non-negative value for hypopnea related statistics.
            // If not we use -1 to indicate that total hypopnea is not available on that day.
            if (hypopneaIndex >= 0 || centralHypopneaIndex >= 0 || clearAirwayHypopneaIndex >= 0 || obstructedAirwayHypopneaIndex >= 0)
            {
                // Present values of zero or below add nothing. For example, hypopnea 2.5, central
                // missing, clear-airway 0 and obstructed 1.0 give 3.5, and four present zeros give
                // 0 rather than -1.
                if (hypopneaIndex > 0)
                {
                    result += hypopneaIndex;
                }
                if (centralHypopneaIndex > 0)
                {
                    result += centralHypopneaIndex;
                }
                if (clearAirwayHypopneaIndex > 0)
                {
                    result += clearAirwayHypopneaIndex;
                }
                if (obstructedAirwayHypopneaIndex > 0)
                {
                    result += obstructedAirwayHypopneaIndex;
                }
            }
            else
            {
                // The result is -1 only when all four components are missing or negative.
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// This method is used to calculate AHI
        /// </summary>
        public static float GetAHI(Dictionary<Statistics, float> dayStatistics)
        {
            if (dayStatistics == null)
            {
                throw new System.ArgumentNullException("dayStatistics");
            }

            float result = 0f;
            float apneaIndex = 0f;
            float longPausesIndex = 0f;
            float RERAIndex = 0f;
            float hypopneaIndex = 0f;

            // Missing keys become -1 so the check below can tell absent components apart from
            // present zeros. The hypopnea component is read from totalHypopneaIndex, not from
            // hypopneaIndex.
            if (!dayStatistics.TryGetValue(Statistics.longPausesIndex, out longPausesIndex))
            {
                longPausesIndex = -1;
            }

            if (!dayStatistics.TryGetValue(Statistics.apneaIndex, out apneaIndex))
            {
                apneaIndex = -1;
            }

            if (!dayStatistics.TryGetValue(Statistics.reraIndex, out RERAIndex))
            {
                RERAIndex = -1;
            }

            if (!dayStatistics.TryGetValue(Statistics.totalHypopneaIndex, out hypopneaIndex))
            {
                hypopneaIndex = -1;
            }

            if (apneaIndex >= 0f || longPausesIndex >= 0f || RERAIndex >= 0f || hypopneaIndex >= 0f)
            {
                if (apneaIndex > 0f)
                {
                    // Each positive component is rounded to one decimal before summing, so the
                    // result is a sum of rounded parts. For example, apnea 1.26, RERA 0.44 and
                    // total hypopnea 3.5 give 1.3 + 0.4 + 3.5 = 5.2. Math.Round with a digit count
                    // rounds exact midpoints to the even digit.
                    result += Convert.ToSingle(Math.Round(apneaIndex, 1));
                }
                if (longPausesIndex > 0f)
                {
                    result += Convert.ToSingle(Math.Round(longPausesIndex, 1));
                }
                if (RERAIndex > 0f)
                {
                    result += Convert.ToSingle(Math.Round(RERAIndex, 1));
                }
                if (hypopneaIndex > 0f)
                {
                    result += Convert.ToSingle(Math.Round(hypopneaIndex, 1));
                }
            }
            else
            {
                // The result is -1 only when none of the four components is present with a
                // non-negative value.
                result = -1;
            }
            return result;
        }

    }
}
