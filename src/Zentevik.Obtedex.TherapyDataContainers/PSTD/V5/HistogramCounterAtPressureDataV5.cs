using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V5
{
    /// <summary>
    /// The counts of one histogram at one pressure, per CPAP, EPAP and IPAP pressure, with the
    /// mode and source they were counted in.
    /// </summary>
    public class HistogramCounterAtPressureDataV5
    {
        public HistogramCounterAtPressureDataV5(float pressure)
        {
            Pressure = pressure;
        }

        public float Pressure { get; private set; }

        public float CpapCounterAtPressure { get; set; }

        public float EpapCounterAtPressure { get; set; }

        public float IpapCounterAtPressure { get; set; }

        public TherapyModes TherapyMode { get; set; }

        public TherapyModeVariantFlags ModeVariant { get; set; }

        public DeviceDataSource DeviceDataSource { get; set; }
    }
}
