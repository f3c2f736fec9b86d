namespace Zentevik.Obtedex.TherapyDataContainers.DataParsing.Common
{
    /// <summary>
    /// Helpers about therapy modes.
    /// </summary>
    public static class TherapyModeUtilities
    {
        /// <summary>
        /// True for the modes that deliver one pressure (counted as CPAP), false for
        /// the bilevel modes (EPAP and IPAP) and for Off.
        /// </summary>
        public static bool IsSinglePressureMode(TherapyModes mode)
        {
            return mode == TherapyModes.Cpap;
        }
    }
}
