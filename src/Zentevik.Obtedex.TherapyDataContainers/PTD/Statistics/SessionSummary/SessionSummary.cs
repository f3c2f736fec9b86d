using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics.SessionSummary
{
    /// <summary>
    /// The statistics the device summarized for one session.
    /// </summary>
    public class SessionSummary
    {
        #region Private Fields

        private readonly List<StatisticData> statistics = new List<StatisticData>();

        #endregion

        #region Public Methods

        public void Add(StatisticData statistic)
        {
            statistics.Add(statistic);
        }

        /// <summary>
        /// Enumerates each statistic of the given type once.
        /// </summary>
        public IEnumerator GetStatisticsEnumerator(StatisticType type)
        {
            return statistics.Where(s => s.Type == type).GetEnumerator();
        }

        /// <summary>
        /// The time-at statistic of the given type, null when the summary has none.
        /// </summary>
        public TimeAtStatistic FindStatistic(TimeAtTypes type)
        {
            return statistics.OfType<TimeAtStatistic>().FirstOrDefault(s => s.TimeAtType == type);
        }

        /// <summary>
        /// The min/max/avg/pct statistic of the given type, null when the summary has none.
        /// </summary>
        public MinMaxAvgPctStatistic FindStatistic(MMAPTypes type)
        {
            return statistics.OfType<MinMaxAvgPctStatistic>().FirstOrDefault(s => s.MMAPType == type);
        }

        #endregion
    }

    /// <summary>
    /// The therapy statistics of a session.
    /// </summary>
    public class TherapyDeviceSummary : SessionSummary
    {
    }
}
