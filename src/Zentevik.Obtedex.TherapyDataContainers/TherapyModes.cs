using System;

namespace Zentevik.Obtedex.TherapyDataContainers
{
    /// <summary>
    /// The therapy mode a session ran in.
    /// </summary>
    public enum TherapyModes
    {
        Off = 0,
        Cpap = 1,
        Bilevel = 2
    }

    /// <summary>
    /// Variants of a therapy mode.
    /// </summary>
    [Flags]
    public enum TherapyModeVariantFlags
    {
        None = 0
    }
}
