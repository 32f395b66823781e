using System.IO;
using ValviDor.Framework.DataPro;
using ValviDor.Framework.UnitsOfMeasure;
using Xunit;

namespace Tests.Framework
{
    public class DefinitionFileTests
    {
        static string Data(string name)
        {
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        static string WriteToString(DefinitionFile file, bool noComments)
        {
            var stream = new MemoryStream();
            Assert.True(file.Write(new StreamWriter(stream), noComments));
            return System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF');
        }

        [Fact]
        public void ReadThenWriteGivesTheSameFile()
        {
            var file = new DefinitionFile();
            Assert.True(file.Read(Data("car.def")));

            Assert.Equal(File.ReadAllText(Data("car.def")).Replace("\r", ""), WriteToString(file, false).Replace("\r", ""));
            Assert.Equal(2, file.Channels.FindAll(i => i is ChannelItem).Count);
            Assert.Equal("oil pressure", file.Channels["OILP"].CommentText);
        }
    }
}
