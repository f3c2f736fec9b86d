namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// The histograms of summarized days and sessions.  The day, merge and session code name one
    /// histogram differently: the names of one histogram share one value.
    /// </summary>
    public enum HistogramCounterAtMeasuredValue
    {
        Apnea = 1,
        TotalApneas = Apnea,
        ClearAirwayApnea = 2,
        TotalClearAirwayApneas = ClearAirwayApnea,
        FlowLimitation = 3,
        TotalFlowLimitations = FlowLimitation,
        Hypopnea = 4,
        TotalHypopneas = Hypopnea,
        MildSnore = 5,
        SecondsWithMildSnore = MildSnore,
        TotalMildSnores = MildSnore,
        ModerateSnore = 6,
        ModSnore = ModerateSnore,
        SecondsWithModerateSnore = ModerateSnore,
        TotalModerateSnores = ModerateSnore,
        NRAH = 7,
        NominalRespiratoryAmplitudHypopnea = NRAH,
        TotalNRAH = NRAH,
        ObstructedAirwayApnea = 8,
        TotalObstructiveApneas = ObstructedAirwayApnea,
        Rera = 9,
        RERA = Rera,
        RespiratoryEffortRelatedArousal = Rera,
        TotalReras = Rera,
        SevereSnore = 10,
        SevSnore = SevereSnore,
        SecondsWithSevereSnore = SevereSnore,
        TotalSevereSnores = SevereSnore,
        VariableBreathing = 11,
        TotalVariableBreathings = VariableBreathing,
        SecondsAtPressure = 12,
        TotalSecondsAtPressures = SecondsAtPressure,
        SECS_ON = SecondsAtPressure
    }
}
