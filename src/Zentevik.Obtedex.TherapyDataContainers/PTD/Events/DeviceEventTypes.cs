/*
 * Byte-backed codes for device events: DeviceEventCategory supplies the type code that
 * DeviceEvent.EventTypeCode reads by casting EventType, and each sub-type enum lists values an
 * event's EventSubTypeCode may take within a category. Every member has an explicit value, so the
 * numbers, not the names or declaration order, are what codes match; renumbering a member changes
 * which code it stands for.
 */
namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Events
{
    /// <summary>
    /// The category (type code) of a device event.  In the status events sub-type 7 is a blower
    /// interval and 8 a mask connect interval; in the flow events 8 and 9 are the maximum and
    /// minimum IPAP attained.
    /// </summary>
    public enum DeviceEventCategory : byte
    {
        SettingsChangeEvents = 1,
        PressureChangeEvents = 2,
        TherapyEventsWithNoDuration = 3,
        /// <summary>
        /// PressurePointEvent's constructor sets this category, so such an event reports
        /// EventTypeCode 4.
        /// </summary>
        PressurePointEvent = 4,
        FlowEvents = 5,
        DurationBasedTherapyEvent = 6,
        /// <summary>
        /// No sub-type enum here covers this category, so its sub-type codes stay plain bytes in
        /// EventSubTypeCode.
        /// </summary>
        StatusEvents = 7
    }

    public enum SettingsChangeEventType : byte
    {
        ClimateSetting = 1,
        DaylightSavingsTime = 2,
        DisplayBrightness = 3,
        HeatedHumidifierSetting = 4,
        HeatedTubingSetting = 5,
        RampMaxPressureSetting = 6,
        RampSetting = 7,
        ReliefSetting = 8,
        SmartRampOnOff = 9,
        SleepTimeSoundSetting = 10
    }

    public enum PressureChangeEventType : byte
    {
        CPpress = 1,
        IPAPpress = 2,
        MaxPressAttained = 3,
        MinIPAPpress = 4
    }

    public enum TherapyEventType : byte
    {
        Active_SessionStart = 1,
        InactiveSessionStop = 2,
        Bilevel_Turnon = 3,
        NormalInhaleLeak = 4,
        /// <summary>
        /// Sub-type values depend on the enum: LargeInhaleLeak is 5 here but 1 in FlowEventType, so
        /// a sub-type code must be read against its event's category.
        /// </summary>
        LargeInhaleLeak = 5,
        ActiveSegment = 6,
        AlarmEvent = 7,
        SessionRunning = 8,
        SessionStopped = 9,
        Flex1comfortConfig = 10,
        Flex2comfortConfig = 11,
        Flex3comfortConfig = 12,
        Flex4comfortConfig = 13,
        Flex5comfortConfig = 14,
        Flex6comfortConfig = 15,
        Flex8comfortConfig = 16,
        Preset1comfortConfig = 17,
        Preset2comfortConfig = 18,
        EmptyTankShutdown = 19,
        FlexLevelChange = 20,
        HypoApnea = 21,
        Climate9Update = 22,
        ResetAHIvalue = 23,
        ApneaAndRespGap = 24,
        SleepTimeSoundOccurrence = 25,
        ReiEvent = 26,
        EventSummary = 27,
        ObstructApnea = 28,
        NormalExhaleLeak = 29,
        LargeExhaleLeak = 30,
        TubeDisconnect = 31
    }

    /// <summary>
    /// Casting an EventSubTypeCode to one of these enums gives a named member only for a defined
    /// value; any other byte still casts without error, to an unnamed value.
    /// </summary>
    public enum PressurePointEventType : byte
    {
        RampStartPressurePoint = 1,
        RampManualPressurePoint = 2,
        SleepTimeSoundOccurencePressurePoint = 3,
        SmartRampExitPressurePoint = 4,
        RampEndPressurePoint = 5,
        Climate9PressurePresent = 6
    }

    /// <summary>
    /// Flow event sub-types; 8 and 9 are kept for the maximum and minimum IPAP attained.
    /// </summary>
    public enum FlowEventType : byte
    {
        LargeInhaleLeak = 1,
        Ipap = 2,
        LargeExhaleLeak = 3,
        NormalInhaleLeak = 4,
        NormalExhaleLeak = 5,
        Epap = 6,
        Depressurized_SmartRamp = 7
    }

    public enum DurationBasedTherapyEventType : byte
    {
        ActiveSegment = 1,
        EmptyTankActiveTime = 2,
        InactiveSegment = 3,
        RampSegment = 4,
        ReiSegment = 5,
        RiseEnableTime = 6,
        RunSegment = 7
    }
}
