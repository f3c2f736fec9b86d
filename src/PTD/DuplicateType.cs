namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// How the sessions of a stored day and of a new day relate.
    /// </summary>
    internal enum DuplicateType
    {
        /// <summary>
        /// Explicit numbers keep each member's value fixed even if the members are reordered.
        /// </summary>
        No_Duplicates = 0,
        No_Intersecting_Sessions = 1,
        Has_NonIntersecting_Sessions = 2,
        Duplicates_Suspect = 3
    }
}
