namespace Zentevik.Obtedex.TherapyDataContainers.Base
{
    /// <summary>
    /// The way the therapy data was transported from the device.
    /// </summary>
    public enum TransportTypes
    {
        Direct = 0,
        PAPII = 1,
        ModeA = 2,
        Banjo = 3
    }

    /// <summary>
    /// Where the data of a session came from.
    /// </summary>
    public enum DeviceDataSource
    {
        NotSet = 0,
        Device = 1
    }

    /// <summary>
    /// The humidification method of a day; the day and merge code name some methods differently.
    /// </summary>
    public enum HumidificationMethod
    {
        Unknown = -1,
        Classic = 0,
        SystemOne = 1,
        Smart = SystemOne,
        HeatedTube = 2,
        AutoHeatedTube = HeatedTube,
        Disconnected = 3,
        Error = 4,
        SensorError = Error,
        Passover = 5
    }
}
