using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// The count of an oximetry histogram at one oxygen saturation level.
    /// </summary>
    public class HistogramCountersAtOxygenSaturationData
    {
        public HistogramCountersAtOxygenSaturationData(int oximetryLevel)
        {
            OximetryLevel = oximetryLevel;
        }

        public int OximetryLevel { get; private set; }

        public float CounterAtOximetryLevel { get; set; }

        public DeviceDataSource DeviceDataSource { get; set; }
    }
}
