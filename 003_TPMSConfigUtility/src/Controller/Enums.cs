namespace TPMSConfigUtility.Controller
{
    public enum MeasurementType
    {
        None,
        Simple,
        Advanced
    }

    /// <summary>
    /// The box's system type, as GetBoxInfo reports it.
    /// </summary>
    public enum SystemCode
    {
        Unknown = 0,
        Pro = 1,
        Lite = 2
    }

    /// <summary>
    /// How a stored sensor is assigned to a corner.
    /// </summary>
    public enum CornerMode
    {
        None = 0,
        CustomerSet = 2
    }
}
