namespace ValviDor.Framework.UnitsOfMeasure
{
    /// <summary>
    /// One member per UnitType group: a unit's quantity is (int)unit >> 8.
    /// </summary>
    public enum QuantityType
    {
        DimensionlessRatio,
        Frequency,
        Velocity,
        Length,
        Temperature,
        Pressure,
        Volume,
        Potential,
        Acceleration,
        Time,
        Rotation,
        Gradient,
        Torque,
        Force,
        Power,
        Lambda,
        Bitmask,
        VolumeFlowRate,
        Percentage,
        UserDefined
    }
}
