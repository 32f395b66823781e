/*
 * Enumerates measurement units grouped by physical quantity. Each group's first member is set to a
 * multiple of 0x100, and the members after it count upward from that value. No group holds 256
 * members, so shifting a value right by 8 bits gives its group index. For example, Kilometers is
 * 0x301 and shifts to 3, the same index as Meters at 0x300. NoUnits at 0 sits outside every group
 * and is the enum's default value.
 */
namespace ValviDor.Framework.UnitsOfMeasure
{
    public enum UnitType
    {
        NoUnits = 0,
    
        RevolutionsPerMinute = 0x100,
        /// <summary>
        /// Takes the value one above the previous member, so KiloRevolutionsPerMinute is 0x101 and
        /// Hertz is 0x103.
        /// </summary>
        KiloRevolutionsPerMinute,
        RevolutionsPerSecond,
        Hertz,
        Kilohertz,
        DegreesPerSecond,
        RadiansPerSecond,
        GradiansPerSecond,
    
        MetersPerSecond = 0x200,
        MilesPerHour,
        KilometersPerHour,
        FeetPerSecond,
        MillimetersPerSecond,
        InchesPerSecond,
        CentimetersPerSecond,
        Knots,
    
        Meters = 0x300,
        Kilometers,
        Centimeters,
        Millimeters,
        Micrometers,
        Nanometers,
        NauticalMile,
        NauticalMileUK,
        Miles,
        Yards,
        Feet,
        Inches,
    
        Celsius = 0x400,
        Fahrenheit,
        Kelvin,
    
        Bar = 0x500,
        Millibar,
        PoundsPerSquareInch,
        KilogramsPerSquareCentimeter,
        InchesOfMercury,
        InchesOfWater,
        Pascals,
        Kilopascals,
        /// <summary>
        /// The absolute pressure units continue the gauge group rather than starting a new block,
        /// so AbsBar is 0x508 and still shifts to group 5.
        /// </summary>
        AbsBar,
        AbsMillibar,
        AbsPoundsPerSquareInch,
        AbsKilogramsPerSquareCentimeter,
        AbsInchesOfMercury,
        AbsInchesOfWater,
        AbsPascals,
        AbsKilopascals,
    
        Litres = 0x600,
        CubicCentimeters,
        Gallons,
        GallonsUS,
        Millilitres,
        Microlitres,
    
        Voltage = 0x700,
        Millivolts,
        Microvolts,
        Kilovolts,
    
        MetersPerSecondSquared = 0x800,
        Gravity,
        FeetPerSecondSquared,
        CentimetersPerSecondSquared,
    
        Seconds = 0x900,
        Minutes,
        Hours,
        Milliseconds,
        Microseconds,
        Nanoseconds,
    
        Degrees = 0xA00,
        Radians,
        Gradians,
      
        DegreesPerMetre = 0xB00,
        DegreesPerFoot,
    
        NewtonMeters = 0xC00,
        PoundForceInch,
        PoundalFoot,
        PoundForceFoot,
        TonForceFoot,
    
        Newtons = 0xD00,
        OunceForce,
        KilogramForce,
        TonForce,
    
        Watts = 0xE00,
        Milliwatts,
        Kilowatts,
        Horsepower,
    
        AirFuelRatio = 0xF00,
        /// <summary>
        /// Fuel names share the air-fuel ratio block, so Gasoline is 0xF01.
        /// </summary>
        Gasoline,
        LiquefiedPetroleumGas,
        Methanol,
        Ethanol,
        CompressedNaturalGas,
        Diesel,
        NitroMethane,
    
        /// <summary>
        /// A single-member group still reserves a whole 0x100 block.
        /// </summary>
        Bit = 0x1000,
    
        GallonsPerMinute = 0x1100,
        GallonsPerHour,
        GallonsPerSecond,
        GallonsPerMinuteUK,
        GallonsPerHourUK,
        GallonsPerSecondUK,
        LitresPerMinute,
        LitresPerHour,
        LitresPerSecond,
    
        Percentage = 0x1200,
    
        /// <summary>
        /// The highest block, 0x1300, shifts to group 19.
        /// </summary>
        UserDefined = 0x1300
    
    }
}
