/*
 * Unit-of-measure reference data: a display-name list of quantity kinds, a name and unit pair
 * type, and a case-insensitive table that maps unit abbreviations and spellings to unit types and
 * back. StringToType resolves typed text, falling back to a user-defined unit for unknown
 * non-empty text, and TypeToString recovers a text form by scanning the same table.
 */
using System;
using System.Collections.Generic;

namespace ValviDor.Framework
{
    namespace UnitsOfMeasure
    {
        /// <summary>
        /// Pairs a quantity kind with the name shown for it.
        /// </summary>
        public class Quantity
        {
            public Quantity(QuantityType type, String name)
            {
                Type = type;
                Name = name;
            }
            public QuantityType Type { get; set; }
            public String Name { get; set; }

            /// <summary>
            /// Shared, mutable static list of 20 quantity kinds in display order; any change made
            /// through this field is seen by every user of it.
            /// </summary>
            public static List<Quantity> Names = new List<Quantity>()
            {
                new Quantity(QuantityType.DimensionlessRatio, "No Units"),
                new Quantity(QuantityType.Frequency, "Frequency"),
                new Quantity(QuantityType.Velocity, "Velocity"),
                new Quantity(QuantityType.Length, "Length"),
                new Quantity(QuantityType.Temperature, "Temperature"),
                new Quantity(QuantityType.Pressure, "Pressure"),
                new Quantity(QuantityType.Volume, "Volume"),
                new Quantity(QuantityType.Potential, "Potential"),
                new Quantity(QuantityType.Acceleration, "Acceleration"),
                new Quantity(QuantityType.Time, "Time"),
                new Quantity(QuantityType.Rotation, "Rotation"),
                new Quantity(QuantityType.Gradient, "Gradient"),
                new Quantity(QuantityType.Torque, "Torque"),
                new Quantity(QuantityType.Force, "Force"),
                new Quantity(QuantityType.Power, "Power"),
                new Quantity(QuantityType.Lambda, "Lambda"),
                new Quantity(QuantityType.Bitmask, "Bitmask"),
                new Quantity(QuantityType.VolumeFlowRate, "Volume Flow Rate"),
                new Quantity(QuantityType.Percentage, "Percentage"),
                new Quantity(QuantityType.UserDefined, "User Defined")
            };
        }
        /// <summary>
        /// Pairs a display name with the unit type it stands for; nothing here requires the name to
        /// be a key of the lookup table.
        /// </summary>
        public class UnitItem
        {
            public UnitItem(String name, UnitType ut)
            {
                Name = name;
                UT = ut;
            }
            public String Name { get; set; }
            public UnitType UT { get; set; }
        }
        //static class to hold methods related to UnitTypes
        static class UnitLookup
        {
            /// <summary>
            /// Keys compare ignoring case, so "rpm", "RPM" and "Rpm" resolve alike, as do "mV" and
            /// "MV". Each key must therefore differ from the others in more than case; a clash
            /// makes Add throw while the class initializes, and every later use of UnitLookup
            /// fails. Several keys may share one unit type, e.g. "RPM" and "rev/min" both give
            /// RevolutionsPerMinute.
            /// </summary>
            static Dictionary<String, UnitType> _table = new Dictionary<string, UnitType>(StringComparer.InvariantCultureIgnoreCase)
            {
                { "RPM", UnitType.RevolutionsPerMinute }, 
                { "rev/min", UnitType.RevolutionsPerMinute }, 
                { "kRPM", UnitType.KiloRevolutionsPerMinute }, 
                { "RPS", UnitType.RevolutionsPerSecond }, 
                { "rev/s", UnitType.RevolutionsPerSecond }, 
                { "rev/sec", UnitType.RevolutionsPerSecond }, 
                { "Hz", UnitType.Hertz }, 
                { "deg/s", UnitType.DegreesPerSecond }, 
                { "deg/sec", UnitType.DegreesPerSecond }, 
                { "rad/s", UnitType.RadiansPerSecond }, 
                { "rad/sec", UnitType.RadiansPerSecond }, 
                { "grad/s", UnitType.GradiansPerSecond }, 
                { "grad/sec", UnitType.GradiansPerSecond }, 
                { "kHz", UnitType.Kilohertz }, 
                { "m/s", UnitType.MetersPerSecond }, 
                { "MPH", UnitType.MilesPerHour }, 
                { "M/H", UnitType.MilesPerHour }, 
                { "KPH", UnitType.KilometersPerHour }, 
                { "km/h", UnitType.KilometersPerHour }, 
                { "kmh", UnitType.KilometersPerHour }, 
                { "ft/s", UnitType.FeetPerSecond }, 
                { "mm/s", UnitType.MillimetersPerSecond }, 
                { "in/s", UnitType.InchesPerSecond }, 
                { "CMS", UnitType.CentimetersPerSecond }, 
                { "cm/s", UnitType.CentimetersPerSecond }, 
                { "knots", UnitType.Knots }, 
                { "m", UnitType.Meters }, 
                { "metres", UnitType.Meters }, 
                { "meters", UnitType.Meters }, 
                { "mm", UnitType.Millimeters }, 
                { "km", UnitType.Kilometers }, 
                { "cm", UnitType.Centimeters }, 
                { "in", UnitType.Inches }, 
                { "inches", UnitType.Inches }, 
                { "ft", UnitType.Feet }, 
                { "feet", UnitType.Feet }, 
                { "yards", UnitType.Yards }, 
                { "mile", UnitType.Miles }, 
                { "C", UnitType.Celsius }, 
                { "F", UnitType.Fahrenheit }, 
                { "K", UnitType.Kelvin }, 
                { "bar", UnitType.Bar }, 
                { "mbar", UnitType.Millibar }, 
                { "mb", UnitType.Millibar }, 
                { "psi", UnitType.PoundsPerSquareInch }, 
                { "kg/cm2", UnitType.KilogramsPerSquareCentimeter }, 
                { "in.Hg", UnitType.InchesOfMercury }, 
                { "in.H2O", UnitType.InchesOfWater }, 
                { "Pa", UnitType.Pascals }, 
                { "kPa", UnitType.Kilopascals }, 
                { "bar.a", UnitType.AbsBar }, 
                { "mbar.a", UnitType.AbsMillibar }, 
                { "mb.a", UnitType.AbsMillibar }, 
                { "psi.a", UnitType.AbsPoundsPerSquareInch }, 
                { "kg/cm2.a", UnitType.AbsKilogramsPerSquareCentimeter }, 
                { "in.Hg.a", UnitType.AbsInchesOfMercury }, 
                { "in.H2O.a", UnitType.AbsInchesOfWater }, 
                { "Pa.a", UnitType.AbsPascals }, 
                { "kPa.a", UnitType.AbsKilopascals }, 
                { "l", UnitType.Litres }, 
                { "litres", UnitType.Litres }, 
                { "litre", UnitType.Litres }, 
                { "ltr", UnitType.Litres }, 
                { "ml", UnitType.Millilitres }, 
                { "ul", UnitType.Microlitres }, 
                { "cc", UnitType.CubicCentimeters }, 
                { "gal", UnitType.Gallons }, 
                { "usgal", UnitType.GallonsUS }, 
                { "u.s.gal", UnitType.GallonsUS }, 
                { "V", UnitType.Voltage }, 
                { "volts", UnitType.Voltage }, 
                { "mV", UnitType.Millivolts }, 
                { "m/s^2", UnitType.MetersPerSecondSquared }, 
                { "m/s2", UnitType.MetersPerSecondSquared }, 
                { "g", UnitType.Gravity }, 
                { "CMSS", UnitType.CentimetersPerSecondSquared }, 
                { "cm/s/s", UnitType.CentimetersPerSecondSquared }, 
                { "%", UnitType.Percentage }, 
                { "percent", UnitType.Percentage }, 
                { "s", UnitType.Seconds }, 
                { "sec", UnitType.Seconds }, 
                { "min", UnitType.Minutes }, 
                { "h", UnitType.Hours }, 
                { "ms", UnitType.Milliseconds }, 
                { "us", UnitType.Microseconds }, 
                { "ns", UnitType.Nanoseconds }, 
                { "Deg", UnitType.Degrees }, 
                { "degrees", UnitType.Degrees }, 
                { "Rad", UnitType.Radians }, 
                { "radians", UnitType.Radians }, 
                { "Grad", UnitType.Gradians }, 
                { "gradians", UnitType.Gradians }, 
                { "Nm", UnitType.NewtonMeters }, 
                { "N", UnitType.Newtons }, 
                { "ozf", UnitType.OunceForce }, 
                { "kgf", UnitType.KilogramForce }, 
                { "tonf", UnitType.TonForce }, 
                { "W", UnitType.Watts }, 
                { "kW", UnitType.Kilowatts }, 
                { "mW", UnitType.Milliwatts }, 
                { "h.p.", UnitType.Horsepower }, 
                { "AFR", UnitType.AirFuelRatio }, 
                { "BIT", UnitType.Bit }, 
                { "GPM", UnitType.GallonsPerMinute }
            };

            //look it up, get our unittype
            public static UnitType StringToType(String s)
            {
                // Known text maps through the table, e.g. "km/h" to KilometersPerHour, while
                // unknown non-empty text such as "furlongs" becomes UserDefined. On a failed
                // lookup TryGetValue writes default(UnitType) into unitType, so an empty string
                // returns default(UnitType). s must not be null, since Dictionary.TryGetValue
                // throws ArgumentNullException on a null key.
                UnitType unitType = UnitType.NoUnits;
                if (!_table.TryGetValue(s, out unitType) && !String.IsNullOrEmpty(s))
                {
                    unitType = UnitType.UserDefined;
                }
                return unitType;
            }
            //itereate it, get our string. Not particularly pretty, but works
            public static String TypeToString(UnitType ut)
            {
                // Linear scan returning the first key mapped to ut. For a unit with aliases, which
                // alias comes back depends on the dictionary's enumeration order, which Dictionary
                // does not guarantee. Units that appear as no value in the table, including
                // NoUnits and UserDefined, have no text form.
                foreach (KeyValuePair<String, UnitType> kvp in _table)
                {
                    if (kvp.Value == ut)
                    {
                        return kvp.Key;
                    }
                }
                // Reached for any unit with no key in the table; callers receive an empty string
                // rather than null.
                return String.Empty;

            }
        }
    }
}
