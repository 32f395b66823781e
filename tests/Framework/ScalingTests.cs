/*
 * Parses single SCALING lines and checks how each kind maps raw input to values: AX+B interpolates
 * and extrapolates through its point table, AB/X and A/X divide by the input, and NO_SCALING holds
 * only limits. Scale and BackScale are checked as inverses, ToString as writing the line back, and
 * slope and offset as regenerating the table for a given input bit width. The last tests cover
 * LinearEquation.Regression and Units conversion.
 */
using ValviDor.Framework;
using ValviDor.Framework.DataPro;
using ValviDor.Framework.UnitsOfMeasure;
using Xunit;

namespace Tests.Framework
{
    public class ScalingTests
    {
        static ScalingItem Scaling(string line)
        {
            ScalingItem item = new ScalingItem();
            Assert.True(item.Parse(line));
            return item;
        }

        [Fact]
        public void AXPlusBScalesAndBackScalesThroughItsSegments()
        {
            // After the kind come min, max and the point count, then raw and value pairs; the name
            // splits at the hyphen into channel T and units 0.1C.
            ScalingItem s = Scaling("SCALING T-0.1C AX+B -400 1500 3 0 -400 1000 0 4095 1500");
            Assert.Equal("T", s.ChannelName);
            Assert.Equal(0.1, s.Factor);
            Assert.Equal(UnitType.Celsius, s.Units.GetUnitType());

            // Raw 500 is halfway from (0, -400) to (1000, 0), giving -200 tenths, which the 0.1
            // factor makes -20.0.
            Assert.Equal(-20.0, s.Scale(500), 6);
            Assert.Equal(-50.0, s.Scale(-250), 6);   // extrapolated before the first point
            Assert.Equal(150.0, s.Scale(4095), 6);
            Assert.Equal(500.0, s.BackScale(-20.0));
            Assert.Equal("-##0.0", s.GetPictureFormatString());
            Assert.Equal("SCALING T-0.1C AX+B -400 1500 3 0 -400 1000 0 4095 1500", s.ToString());
        }

        [Fact]
        public void ABDivXScalesThePeriodAndKeepsTheWheelCircumference()
        {
            ScalingItem s = Scaling("SCALING WS-KPH AB/X 0 3000 2 0 0 10000 2000 1 360");
            Assert.Equal(2.0, s.Scale(36), 6);
            Assert.Equal(36.0, s.BackScale(2.0));
            // A raw input of 0 throws rather than giving an infinite value.
            Assert.Throws<System.DivideByZeroException>(() => s.Scale(0));

            Assert.Equal(UnitType.Millimeters, s.GetWheelCircumferenceUnits());
            // The circumference is the 2000 in the line, and SetWheelCircumference rewrites that
            // field.
            Assert.Equal(2000f, s.GetWheelCircumference());
            s.SetWheelCircumference(1900f);
            Assert.Equal("SCALING WS-KPH AB/X 0 3000 2 0 0 10000 1900 1 360", s.ToString());

            // a wheel speed rescale changes the constants, not the circumference
            s.Rescale(UnitType.MilesPerHour);
            Assert.Equal(1900f, s.GetWheelCircumference());
            // With 1900 the value at 36 is 1.9 km/h, which is 1.9 / 1.609344 in mph.
            Assert.Equal(1.9 / 1.609344, s.Scale(36), 2);
        }

        [Fact]
        public void ADivXScalesTheReciprocalThroughItsTable()
        {
            ScalingItem s = Scaling("SCALING EGT-C A/X 0 1000 2 0 0 1000 500 5000 2");
            Assert.Equal(250.0, s.Scale(10), 6);
            Assert.Equal(10.0, s.BackScale(250.0));
        }

        [Fact]
        public void SlopeAndOffsetRegenerateTheTable()
        {
            ScalingItem s = Scaling("SCALING P-PSI AX+B 0 100 2 0 0 4095 100");
            double slope, offset;
            double[] x, y;
            Assert.True(s.GetSlopeOffset(out slope, out offset, 12, out x, out y));
            // With points (0, 0) and (4095, 100) the slope is 100/4095 and the offset 0.
            Assert.Equal(100.0 / 4095, slope, 9);
            Assert.Equal(0.0, offset, 9);

            // Half the slope plus offset 10 gives 10 at raw 0 and 10 + 50 = 60 at full scale.
            s.SetSlopeOffset(slope / 2, 10, 12);
            Assert.Equal(10.0, s.Scale(0), 6);
            Assert.Equal(60.0, s.Scale(4095), 0);

            Assert.Throws<System.NotSupportedException>(() => Scaling("SCALING P-PSI NO_SCALING 0 100").SetSlopeOffset(1, 0, 12));
        }

        [Fact]
        public void SignedAndSignBitTablesKeepToTheirBits()
        {
            // 14 value bits copied under a 16-bit sign bit
            ScalingItem bits = Scaling("SCALING V-V AX+B -200 200 8 0 0 16383 100 16384 0 32767 100 32768 0 49151 -100 49152 0 65535 -100");
            double slope, offset;
            double[] x, y;
            Assert.True(bits.GetSlopeOffset(out slope, out offset, 16, out x, out y));
            Assert.Equal(ScalingItem.SignType.SignBit, bits.InputSignType);
            Assert.Equal(14, bits.ValueBitCount);
            // The slope comes from one 0 to 16383 ramp up to 100, not from the whole 16-bit range.
            Assert.Equal(100.0 / 16383, slope, 9);

            // a 12-bit two's complement input, given limits past its range
            ScalingItem signed = Scaling("SCALING G-G AX+B -1000 1000 4 0 0 2047 1000 2048 -1000 4095 -1");
            Assert.True(signed.GetSlopeOffset(out slope, out offset, 12, out x, out y));
            Assert.Equal(ScalingItem.SignType.Signed, signed.InputSignType);
            // The table regenerated for 12 bits reads 2048 to 4095 as -2048 to -1, so 2047 × 0.25
            // = 511.75 and 2048 gives -2048 × 0.25 = -512.
            signed.SetSlopeOffset(0.25, 0, 12);
            Assert.Equal(511.75, signed.Scale(2047), 0);
            Assert.Equal(-512.0, signed.Scale(2048), 0);
        }

        [Fact]
        public void APictureThatExactlyFitsKeepsItsPrefixAndALongerOneDropsIt()
        {
            ScalingItem s = Scaling("SCALING BOOST-0.01BAR AX+B 0 300 2 0 0 4095 300");
            s.Rescale(UnitType.Kilopascals);
            // Both calls are for the kPa units set just above; only the first keeps its leading
            // underscores.
            Assert.Equal("___##0.00", s.GetPicture("___##0.00"));
            Assert.Equal("##0.00", s.GetPicture("_#0"));
        }

        [Fact]
        public void RegressionNeedsTwoDistinctX()
        {
            double slope = 0, offset = 0;
            // The points (0, 1), (1, 3) and (2, 5) lie on y = 2x + 1.
            Assert.True(LinearEquation.Regression(new double[] { 0, 1, 2 }, new double[] { 1, 3, 5 }, 3, ref slope, ref offset));
            Assert.Equal(2.0, slope, 9);
            Assert.Equal(1.0, offset, 9);
            // One point, or two with the same x, define no line, so Regression returns false.
            Assert.False(LinearEquation.Regression(new double[] { 1 }, new double[] { 1 }, 1, ref slope, ref offset));
            Assert.False(LinearEquation.Regression(new double[] { 2, 2 }, new double[] { 1, 3 }, 2, ref slope, ref offset));
        }

        [Fact]
        public void UnitsConvertWithOffsetsAndAbsolutePressure()
        {
            // Temperature conversions add offsets, 100 C to 212 F and 0 C to 273.15 K, and gauge
            // to absolute bar adds 1.01325.
            Assert.Equal(212.0, new Units(UnitType.Celsius).Convert(UnitType.Fahrenheit, 100), 9);
            Assert.Equal(273.15, new Units("C").Convert(UnitType.Kelvin, 0), 9);
            Assert.Equal(1.0, new Units("psi").Convert(UnitType.Bar, 14.5037738), 6);
            Assert.Equal(1.01325, new Units(UnitType.Bar).Convert(UnitType.AbsBar, 0), 9);
            Assert.Equal(6.4, new Units(UnitType.Gasoline).Convert(UnitType.Methanol, 14.7), 9);
            Assert.Equal(100.0, new Units(UnitType.KilometersPerHour).Convert(UnitType.MilesPerHour, 160.9344), 9);
            Assert.Throws<System.ArgumentException>(() => new Units(UnitType.Bar).Convert(UnitType.Celsius, 1));
        }

        [Fact]
        public void UnitsKnowTheirQuantityAndText()
        {
            Units furlongs = new Units("furlongs");
            // An unknown unit name is kept as given and counts as UserDefined.
            Assert.Equal("furlongs", furlongs.ToDefString());
            Assert.True(furlongs.IsQuantity(QuantityType.UserDefined));
            Assert.Equal("", new Units("").ToDefString());
            Assert.True(new Units(UnitType.NoUnits).IsQuantity(QuantityType.DimensionlessRatio));

            Units psi = new Units("PSI");
            Assert.True(psi.IsUnitQuantity(UnitType.AbsKilopascals));
            Assert.False(psi.IsUnitQuantity(UnitType.Celsius));
            var names = psi.GetUnitCollection().ConvertAll(u => u.Name);
            Assert.Equal(16, names.Count);
            Assert.Contains("bar.a", names);
            Assert.DoesNotContain("C", names);
        }
    }
}
