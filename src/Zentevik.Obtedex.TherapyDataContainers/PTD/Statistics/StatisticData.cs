using System;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics
{
    /// <summary>
    /// A statistic of a session summary; Type tells which of the derived classes it is.
    /// </summary>
    public abstract class StatisticData
    {
        public abstract StatisticType Type { get; }
    }

    /// <summary>
    /// The time a condition held during the session.
    /// </summary>
    public class TimeAtStatistic : StatisticData
    {
        public TimeAtStatistic(TimeAtTypes timeAtType, TimeSpan statValue)
        {
            TimeAtType = timeAtType;
            StatValue = statValue;
        }

        public override StatisticType Type
        {
            get { return StatisticType.TimeAtStatistic; }
        }

        public TimeAtTypes TimeAtType { get; private set; }

        public TimeSpan StatValue { get; private set; }
    }

    /// <summary>
    /// A minimum, maximum, average or percentage; -1 when not available.
    /// </summary>
    public class MinMaxAvgPctStatistic : StatisticData
    {
        public MinMaxAvgPctStatistic(MMAPTypes mmapType, float statValue)
        {
            MMAPType = mmapType;
            StatValue = statValue;
        }

        public override StatisticType Type
        {
            get { return StatisticType.MinMaxAvgPctStatistic; }
        }

        public MMAPTypes MMAPType { get; private set; }

        public float StatValue { get; private set; }
    }

    /// <summary>
    /// A count.
    /// </summary>
    public class CounterStatistic : StatisticData
    {
        public CounterStatistic(CounterTypes counterType, uint statValue)
        {
            CounterType = counterType;
            StatValue = statValue;
        }

        public override StatisticType Type
        {
            get { return StatisticType.CounterStatistic; }
        }

        public CounterTypes CounterType { get; private set; }

        public uint StatValue { get; private set; }
    }
}
