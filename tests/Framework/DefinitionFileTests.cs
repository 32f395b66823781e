/*
 * Checks DefinitionFile reading, writing, variable lookup and rescaling, using data files beside
 * the test assembly or text read from memory. Read and Write are helpers also used by the gateway
 * tests: Read fails the test when parsing fails, and Write returns the text without a byte-order
 * mark or carriage returns, so expected strings use plain newlines. Rescale changes the file's own
 * scaling along with the views naming it and the SET variables its points use; RescaleItem returns
 * a changed copy.
 */
using System;
using System.IO;
using System.Text;
using ValviDor.Framework.DataPro;
using ValviDor.Framework.UnitsOfMeasure;
using Xunit;

namespace Tests.Framework
{
    public class DefinitionFileTests
    {
        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        public static T Read<T>(string text) where T : DefinitionFile, new()
        {
            T file = new T();
            Assert.True(file.Read(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)))));
            return file;
        }

        public static string Write(DefinitionFile file, bool noComments)
        {
            MemoryStream stream = new MemoryStream();
            Assert.True(file.Write(new StreamWriter(stream), noComments));
            return Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF').Replace("\r", "");
        }

        [Fact]
        public void ReadThenWriteGivesTheSameFile()
        {
            DefinitionFile file = new DefinitionFile();
            Assert.True(file.Read(Data("car.def")));

            Assert.Equal(File.ReadAllText(Data("car.def")).Replace("\r", ""), Write(file, false));
            Assert.Equal(2, file.Channels.FindAll(i => i is ChannelItem).Count);
            Assert.Equal("oil pressure", file.Channels["OILP"].CommentText);
            Assert.False(file.IsEmpty);
        }

        [Fact]
        public void WritingWithoutCommentsDropsCommentsAndBlanksAndKeepsHex()
        {
            // A backslash starts a comment, here one on its own line and one after a CHANNEL line,
            // and the empty line is kept as a blank.
            DefinitionFile file = Read<DefinitionFile>("\\ head\nCHANNELS\nHEX\nCHANNEL A 1 \\ first\n\nSCALINGS\nDONE\n");
            Assert.True(file.Channels.Hexadecimal);

            // Without comments both comments and the blank go, but the HEX line stays.
            Assert.Equal("CHANNELS\nHEX\nCHANNEL A 1\nSCALINGS\nDONE\n", Write(file, true));
            Assert.Equal("\\ head\nCHANNELS\nHEX\nCHANNEL A 1 \\ first\n\nSCALINGS\nDONE\n", Write(file, false));
        }

        [Fact]
        public void ReadingAPathThatIsMissingKeepsTheContent()
        {
            DefinitionFile file = new DefinitionFile();
            file.CreateDefault();
            // A path that does not exist makes Read return false and leaves the CreateDefault
            // content as it was.
            Assert.False(file.Read(Data("missing.def")));
            Assert.True(file.IsDefault);
            Assert.Equal("NEW_DEFINITION\nCHANNELS\nSCALINGS\nDONE\n", Write(file, false));

            file.Empty();
            Assert.True(file.IsEmpty);
            Assert.False(file.IsDefault);
        }

        [Fact]
        public void VariablesAreFoundInChannelsBeforeRecorder()
        {
            // X is set in CHANNELS to 1 and in RECORDER to 2, while Y is set only in RECORDER.
            DefinitionFile file = Read<DefinitionFile>("CHANNELS\nSET X 1\nRECORDER\nSET X 2\nSET Y 3\nSCALINGS\nSCALING A-V AX+B 0 100 2 0 0 Y X\n");
            int value;
            // Names match without regard to case and the CHANNELS value wins; an unknown name
            // fails for both get and set.
            Assert.True(file.GetVariable("x", out value));
            Assert.Equal(1, value);
            Assert.True(file.GetVariable("Y", out value));
            Assert.Equal(3, value);
            Assert.False(file.GetVariable("Z", out value));
            Assert.False(file.SetVariable("Z", 4));

            // a scaling point that names a variable takes its value, and is written by name
            ScalingItem scaling = file.GetScaling("A");
            // The points are (0, 0) and (Y, X) = (3, 1), so raw 1 scales to 1/3.
            Assert.Equal(1.0 / 3.0, scaling.Scale(1), 6);
            Assert.Equal("SCALING A-V AX+B 0 100 2 0 0 Y X", scaling.ToString());

            Assert.True(file.SetVariable("X", 7));
            Assert.Contains("SET X 7", Write(file, false));
            // Only the CHANNELS copy of X changed; the RECORDER line keeps 2.
            Assert.Contains("SET X 2", Write(file, false));
        }

        [Fact]
        public void RescaleChangesTheScalingItsViewAndItsVariables()
        {
            DefinitionFile file = new DefinitionFile();
            Assert.True(file.Read(Data("car.def")));

            // The lower-case name still finds SPEED, and the file's scaling keeps its km/h name.
            ScalingItem copy = file.RescaleItem("speed", UnitType.MilesPerHour);
            Assert.Equal("SPEED-0.1KPH", file.GetScaling("SPEED").Name);
            Assert.Equal(file.GetScaling("SPEED").Scale(1000), copy.Scale(1000) * 1.609344, 1);

            ScalingItem scaling = file.Rescale("OILP", UnitType.Bar);
            Assert.Same(file.GetScaling("OILP"), scaling);
            Assert.Equal("OILP-0.001BAR", scaling.Name);
            Assert.Equal(6.895, scaling.Scale(4095), 3);
            ViewItem view = file.Views["OILP"] as ViewItem;
            Assert.Equal("OILP-0.001BAR", view.ScalingName);
            // The view now names the new scaling, and its picture has three decimals to match the
            // 0.001 factor.
            Assert.Equal("____0.000", view.Picture);

            file.Rescale("SPEED", UnitType.MetersPerSecond);
            int fullScale;
            Assert.True(file.GetVariable("FULLSCALE", out fullScale));
            // Rescaling SPEED also rewrote the FULLSCALE variable that its points refer to.
            Assert.Equal(5556, fullScale);
            Assert.Null(file.Rescale("NONE", UnitType.Bar));
            Assert.Throws<Exception>(() => file.Rescale("OILP", UnitType.Celsius));
        }

        [Fact]
        public void RescaleWritesTheVariablesBackWithoutAViewOfItsScaling()
        {
            const string text = "CHANNELS\nSET PMAX 1000\nSCALINGS\nSCALING FUELP-KPA AX+B 0 1000 2 0 0 4095 PMAX\n";
            // Runs once without views and once with a view that names a different scaling.
            foreach (string views in new[] { "", "VIEWS\nVIEW FUELP FUELP-PSI ____0\n" })
            {
                DefinitionFile file = Read<DefinitionFile>(text + views);
                Assert.Equal("FUELP-0.001BAR", file.Rescale("FUELP", UnitType.Bar).Name);
                int pmax;
                Assert.True(file.GetVariable("PMAX", out pmax));
                // 1000 kPa is 10 bar, so 10000 in 0.001 bar units, and it is written back to PMAX
                // in both runs.
                Assert.Equal(10000, pmax);
                Assert.EndsWith(views, Write(file, false));
            }
        }

        [Fact]
        public void RescaleOfAChannelWithNoScalingOrInAFileWithNoScalings()
        {
            DefinitionFile file = Read<DefinitionFile>("CHANNELS\nSET P 5\nSCALINGS\nSCALING BOOST-PSI NO_SCALING 0 30\n");
            ScalingItem scaling = file.Rescale("BOOST", UnitType.Kilopascals);
            // NO_SCALING holds only limits: 30 psi is about 206.84 kPa, written as 20684 in 0.01
            // kPa units.
            Assert.Equal("SCALING BOOST-0.01KPA NO_SCALING 0 20684", scaling.ToString());
            Assert.Equal(206.84, scaling.MaxOutValue, 2);

            file = Read<DefinitionFile>("CHANNELS\nCHANNEL BOOST 1 2\n");
            Assert.Null(file.GetScaling("BOOST"));
            Assert.Null(file.Rescale("BOOST", UnitType.Kilopascals));
        }

        [Fact]
        public void ScalingNamesOfAChannel()
        {
            DefinitionFile file = Read<DefinitionFile>("CHANNELS\nSCALINGS\nSCALING T-C AX+B 0 100 2 0 0 100 100\nSCALING T-F AX+B 0 100 2 0 32 100 212\n");
            // Scalings match on the channel part before the hyphen, ignoring case; an empty name
            // finds none.
            Assert.Equal(new[] { "T-C", "T-F" }, new[] { file.GetScalingNames("t")[0], file.GetScalingNames("t")[1] });
            Assert.Empty(file.GetScalingNames("U"));
            Assert.Null(file.GetScaling(""));
        }
    }
}
