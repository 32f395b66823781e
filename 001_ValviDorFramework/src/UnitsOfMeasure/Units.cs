using System;
using System.Collections.Generic;

namespace ValviDor.Framework.UnitsOfMeasure
{
    /// <summary>
    /// A unit of measure, converted through the base unit of its quantity (Hz, m/s, m, K, Pa,
    /// litres, V, m/s², s, degrees, deg/m, Nm, N, W, lambda, l/s).
    /// </summary>
    [Serializable]
    public class Units
    {
        private const double StandardAtmosphere = 101325.0; // Pa

        private UnitType _type;
        private string _text;

        // size of one unit in the base unit of its quantity
        static Dictionary<UnitType, double> _factors = new Dictionary<UnitType, double>()
        {
            { UnitType.RevolutionsPerMinute, 1.0 / 60.0 },
            { UnitType.KiloRevolutionsPerMinute, 1000.0 / 60.0 },
            { UnitType.Kilohertz, 1000.0 },
            { UnitType.DegreesPerSecond, 1.0 / 360.0 },
            { UnitType.RadiansPerSecond, 1.0 / (2.0 * Math.PI) },
            { UnitType.GradiansPerSecond, 1.0 / 400.0 },

            { UnitType.MilesPerHour, 0.44704 },
            { UnitType.KilometersPerHour, 1.0 / 3.6 },
            { UnitType.FeetPerSecond, 0.3048 },
            { UnitType.MillimetersPerSecond, 0.001 },
            { UnitType.InchesPerSecond, 0.0254 },
            { UnitType.CentimetersPerSecond, 0.01 },
            { UnitType.Knots, 1852.0 / 3600.0 },

            { UnitType.Kilometers, 1000.0 },
            { UnitType.Centimeters, 0.01 },
            { UnitType.Millimeters, 0.001 },
            { UnitType.Micrometers, 1e-6 },
            { UnitType.Nanometers, 1e-9 },
            { UnitType.NauticalMile, 1852.0 },
            { UnitType.NauticalMileUK, 1853.184 },
            { UnitType.Miles, 1609.344 },
            { UnitType.Yards, 0.9144 },
            { UnitType.Feet, 0.3048 },
            { UnitType.Inches, 0.0254 },

            { UnitType.Bar, 100000.0 },
            { UnitType.Millibar, 100.0 },
            { UnitType.PoundsPerSquareInch, 6894.757293168 },
            { UnitType.KilogramsPerSquareCentimeter, 98066.5 },
            { UnitType.InchesOfMercury, 3386.389 },
            { UnitType.InchesOfWater, 249.08891 },
            { UnitType.Kilopascals, 1000.0 },
            { UnitType.AbsBar, 100000.0 },
            { UnitType.AbsMillibar, 100.0 },
            { UnitType.AbsPoundsPerSquareInch, 6894.757293168 },
            { UnitType.AbsKilogramsPerSquareCentimeter, 98066.5 },
            { UnitType.AbsInchesOfMercury, 3386.389 },
            { UnitType.AbsInchesOfWater, 249.08891 },
            { UnitType.AbsKilopascals, 1000.0 },

            { UnitType.CubicCentimeters, 0.001 },
            { UnitType.Gallons, 4.54609 },
            { UnitType.GallonsUS, 3.785411784 },
            { UnitType.Millilitres, 0.001 },
            { UnitType.Microlitres, 1e-6 },

            { UnitType.Millivolts, 1e-3 },
            { UnitType.Microvolts, 1e-6 },
            { UnitType.Kilovolts, 1e3 },

            { UnitType.Gravity, 9.80665 },
            { UnitType.FeetPerSecondSquared, 0.3048 },
            { UnitType.CentimetersPerSecondSquared, 0.01 },

            { UnitType.Minutes, 60.0 },
            { UnitType.Hours, 3600.0 },
            { UnitType.Milliseconds, 1e-3 },
            { UnitType.Microseconds, 1e-6 },
            { UnitType.Nanoseconds, 1e-9 },

            { UnitType.Radians, 180.0 / Math.PI },
            { UnitType.Gradians, 0.9 },

            { UnitType.DegreesPerFoot, 1.0 / 0.3048 },

            { UnitType.PoundForceInch, 0.1129848290276167 },
            { UnitType.PoundalFoot, 0.0421401100938048 },
            { UnitType.PoundForceFoot, 1.3558179483314004 },
            { UnitType.TonForceFoot, 9964.01641818352 * 0.3048 },

            { UnitType.OunceForce, 0.27801385095378125 },
            { UnitType.KilogramForce, 9.80665 },
            { UnitType.TonForce, 9964.01641818352 },

            { UnitType.Milliwatts, 1e-3 },
            { UnitType.Kilowatts, 1e3 },
            { UnitType.Horsepower, 745.69987158227022 },

            // an air-fuel ratio of a fuel is lambda times that fuel's stoichiometric ratio
            { UnitType.Gasoline, 1.0 / 14.7 },
            { UnitType.LiquefiedPetroleumGas, 1.0 / 15.5 },
            { UnitType.Methanol, 1.0 / 6.4 },
            { UnitType.Ethanol, 1.0 / 9.0 },
            { UnitType.CompressedNaturalGas, 1.0 / 17.2 },
            { UnitType.Diesel, 1.0 / 14.5 },
            { UnitType.NitroMethane, 1.0 / 1.7 },

            { UnitType.GallonsPerMinute, 3.785411784 / 60.0 },
            { UnitType.GallonsPerHour, 3.785411784 / 3600.0 },
            { UnitType.GallonsPerSecond, 3.785411784 },
            { UnitType.GallonsPerMinuteUK, 4.54609 / 60.0 },
            { UnitType.GallonsPerHourUK, 4.54609 / 3600.0 },
            { UnitType.GallonsPerSecondUK, 4.54609 },
            { UnitType.LitresPerMinute, 1.0 / 60.0 },
            { UnitType.LitresPerHour, 1.0 / 3600.0 },
        };

        public Units(UnitType type)
        {
            SetUnit(type);
        }

        public Units(Units src)
        {
            _type = src._type;
            _text = src._text;
        }

        public Units(string text)
        {
            _type = UnitLookup.StringToType(text);
            // a user-defined unit keeps its own text
            _text = (_type == UnitType.UserDefined) ? text : null;
        }

        public string ToDefString()
        {
            return (_text != null) ? _text : UnitLookup.TypeToString(_type);
        }

        public UnitType GetUnitType()
        {
            return _type;
        }

        public void SetUnit(UnitType type)
        {
            _type = type;
            _text = null;
        }

        private static QuantityType QuantityOf(UnitType type)
        {
            return (QuantityType)((int)type >> 8);
        }

        public bool IsUnitQuantity(UnitType type)
        {
            return QuantityOf(type) == QuantityOf(_type);
        }

        public bool IsQuantity(QuantityType quantity)
        {
            return QuantityOf(_type) == quantity;
        }

        private static bool IsAbsolute(UnitType type)
        {
            return type >= UnitType.AbsBar && type <= UnitType.AbsKilopascals;
        }

        private static double Factor(UnitType type)
        {
            double factor;
            return _factors.TryGetValue(type, out factor) ? factor : 1.0;
        }

        // the value in the base unit of the quantity
        private static double ToBase(UnitType type, double value)
        {
            switch (type)
            {
                case UnitType.Celsius:
                    return value + 273.15;
                case UnitType.Fahrenheit:
                    return (value - 32.0) * 5.0 / 9.0 + 273.15;
            }
            value *= Factor(type);
            // absolute pressures are gauge plus one standard atmosphere
            if (IsAbsolute(type))
                value -= StandardAtmosphere;
            return value;
        }

        private static double FromBase(UnitType type, double value)
        {
            switch (type)
            {
                case UnitType.Celsius:
                    return value - 273.15;
                case UnitType.Fahrenheit:
                    return (value - 273.15) * 9.0 / 5.0 + 32.0;
            }
            if (IsAbsolute(type))
                value += StandardAtmosphere;
            return value / Factor(type);
        }

        /// <summary>
        /// The value, given in this unit, in the unit 'to'. Units of another quantity throw.
        /// </summary>
        public double Convert(UnitType to, double value)
        {
            if (!IsUnitQuantity(to))
                throw new ArgumentException("Cannot convert between quantities", "to");
            if (to == _type)
                return value;
            return FromBase(to, ToBase(_type, value));
        }

        // the units of this quantity with their names
        public List<UnitItem> GetUnitCollection()
        {
            List<UnitItem> items = new List<UnitItem>();
            foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
            {
                if (IsUnitQuantity(type))
                {
                    string name = UnitLookup.TypeToString(type);
                    items.Add(new UnitItem(String.IsNullOrEmpty(name) ? type.ToString() : name, type));
                }
            }
            return items;
        }
    }
}
