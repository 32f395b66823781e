/*
 * Checks GatewayFile, whose CAN messages group the channels, scalings and inputs. Reading
 * gateway.def attaches comments to their messages and drops blank lines. Write regroups each
 * section under one comment per message and writes INPUTS and CAN_MESSAGES even when the input had
 * none. Validate returns an error count and puts the texts on each item's Errors, and the static
 * overlap helpers compare bit ranges inside one message.
 */
using System.IO;
using ValviDor.Framework.DataPro;
using Xunit;

namespace Tests.Framework
{
    public class GatewayFileTests
    {
        static GatewayFile ReadGateway()
        {
            GatewayFile file = new GatewayFile();
            Assert.True(file.Read(DefinitionFileTests.Data("gateway.def")));
            return file;
        }

        [Fact]
        public void ReadSortsMergesCommentsAndRemovesBlanks()
        {
            GatewayFile file = ReadGateway();

            CanMessageItem first = (CanMessageItem)file.CanMessages[0];
            Assert.Equal(0x100u, first.ID);
            Assert.Equal("Engine message", first.CommentText);
            Assert.Equal(new[] { "RPM", "TPS" }, new[] { first.Items[0].Name, first.Items[1].Name });
            Assert.Single(file.CanMessages[1].Items);
            Assert.False(file.Extended);
        }

        [Fact]
        public void WriteRegroupsTheSectionsByMessage()
        {
            string text = DefinitionFileTests.Write(ReadGateway(), false);

            Assert.Equal(
                "NEW_DEFINITION\nCHANNELS\n\\ Engine message\nCHANNEL RPM 1 2\nCHANNEL TPS 3 4\n\\ Wheel message\nCHANNEL WSPD 5 6\n" +
                "SCALINGS\n\\ Engine message\nSCALING RPM-RPM AX+B 0 10000 2 0 0 65535 10000\nSCALING TPS-% AX+B 0 100 2 0 0 255 100\n" +
                "\\ Wheel message\nSCALING WSPD-KPH AX+B 0 300 2 0 0 65535 300\n" +
                "INPUTS\n\\ Engine message\nINPUT RPM 1\nINPUT TPS 2\n\\ Wheel message\nINPUT WSPD 3\n" +
                "CAN_MESSAGES\nHEX\nCAN_MESSAGE 100 \\ Engine message\nCAN_CHANNEL RPM 0 10\nCAN_CHANNEL TPS 10 8\n" +
                "CAN_MESSAGE 200 \\ Wheel message\nCAN_CHANNEL WSPD 0 10\nDECIMAL\nDONE\n", text);

            GatewayFile noMessages = DefinitionFileTests.Read<GatewayFile>("CHANNELS\nCHANNEL RPM 1 2\nSCALINGS\n");
            // A channel that belongs to no CAN message is not written, and the file validates with
            // no errors.
            Assert.Equal("NEW_DEFINITION\nCHANNELS\nSCALINGS\nINPUTS\nCAN_MESSAGES\nHEX\nDECIMAL\nDONE\n", DefinitionFileTests.Write(noMessages, false));
            Assert.Equal(0, noMessages.Validate());
        }

        [Fact]
        public void ValidateCountsDuplicateIdsAndEmptyMessagesAndMarksOverlaps()
        {
            // Both 18FF0000 messages share an ID; A covers bits 0 to 9 and B bits 8 to 15, so they
            // overlap, and 300 has no channels.
            GatewayFile file = DefinitionFileTests.Read<GatewayFile>(
                "CHANNELS\nSCALINGS\nCAN_MESSAGES\nHEX\nCAN_MESSAGE 18FF0000\nCAN_CHANNEL A 0 10\nCAN_CHANNEL B 8 8\n" +
                "CAN_MESSAGE 18FF0000\nCAN_CHANNEL C 0 40\nCAN_MESSAGE 300\n");
            Assert.True(file.Extended);

            // 3 is expected for this file, which holds a duplicated ID, an empty message and one
            // overlapping pair.
            Assert.Equal(3, file.Validate());
            Assert.Equal(2, file.MessageCount(0x18FF0000));
            BaseItem empty = file.CanMessages.Find(m => m.Items.Count == 0);
            BaseItem two = file.CanMessages.Find(m => m.Items.Count == 2);
            BaseItem one = file.CanMessages.Find(m => m.Items.Count == 1);
            Assert.Equal(new[] { "Message has no channels defined" }, empty.Errors.ToArray());
            Assert.Contains("Overlaps channel B in message data", two.Items[0].Errors);
            Assert.Contains("Duplicate message CAN ID exists", one.Errors);
            // C shares no bits with anything in its own message, so its Errors stay empty.
            Assert.Empty(one.Items[0].Errors);
            Assert.Equal(1, file.ChannelCount(file.CanMessages, "B"));
        }

        [Fact]
        public void OverlapsAndAFullPayload()
        {
            // MODE covers bits 0 to 7 and REST 8 to 45; in the multiplex groups P covers 20 to 29
            // and Q 28 to 35.
            GatewayFile file = DefinitionFileTests.Read<GatewayFile>(
                "CHANNELS\nSCALINGS\nCAN_MESSAGES\nCAN_MESSAGE 10\nCAN_CHANNEL MODE 0 8\nCAN_CHANNEL REST 8 38\n" +
                "CAN_MULTIPLEX 1 20 10\nCAN_CHANNEL P 20 10\nCAN_MULTIPLEX 2 20 10\nCAN_CHANNEL Q 28 8\n");
            SectionList message = file.CanMessages[0].Items;
            CanMultiplexItem mux = (CanMultiplexItem)message[2];
            Assert.Equal(1u, mux.ModeSignal);
            Assert.Single(mux.Items);

            SectionList overlaps = new SectionList();
            // For the multiplex item, REST, P and Q are listed in message order, P included even
            // though it belongs to that item.
            GatewayFile.GetOverlapList(ref overlaps, message, mux);
            Assert.Equal(new[] { "REST", "P", "Q" }, overlaps.ConvertAll(i => i.Name).ToArray());

            overlaps = new SectionList();
            GatewayFile.GetOverlapList(ref overlaps, message, (CanChannelItem)message[0]);
            // MODE shares no bits with any other item.
            Assert.Empty(overlaps);

            Assert.True(GatewayFile.CanDataFull(message));
            Assert.False(GatewayFile.CanDataFull(mux.Items));
        }
    }
}
