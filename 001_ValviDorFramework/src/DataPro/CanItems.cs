using System;
using System.Globalization;

namespace ValviDor.Framework.DataPro
{
    /// <summary>
    /// CAN data items: one bit per payload bit that they use.
    /// </summary>
    public interface ICanBusData
    {
        ulong DataBitMap { get; }
    }

    /// <summary>
    /// CAN_MESSAGE id (hex); an ID above 7FF is extended.
    /// </summary>
    [Serializable]
    public class CanMessageItem : KeywordItem
    {
        private SectionList _items = new SectionList();

        public static bool IsStatement(string s)
        {
            return FirstToken(s, "CAN_MESSAGE");
        }

        protected override string Keyword()
        {
            return "CAN_MESSAGE";
        }

        public override bool Parse(string s)
        {
            uint id;
            if (!base.Parse(s) || tokens.Length < 2 || !UInt32.TryParse(tokens[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out id))
                return false;
            ID = id;
            return true;
        }

        public uint ID { get; private set; }

        public bool Extended
        {
            get { return ID > 0x7FF; }
        }

        public override string DisplayName
        {
            get { return ID.ToString("X", CultureInfo.InvariantCulture); }
        }

        public override SectionList Items
        {
            get { return _items; }
        }
    }

    // the hex start bit and bit count at two token places, as a payload bit map
    [Serializable]
    public abstract class CanDataItem : KeywordItem, ICanBusData
    {
        protected int startBit;
        protected int bitCount;

        protected bool ParseBits(int index)
        {
            return tokens.Length > index + 1 &&
                Int32.TryParse(tokens[index], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out startBit) &&
                Int32.TryParse(tokens[index + 1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bitCount);
        }

        public ulong DataBitMap
        {
            get
            {
                ulong map = 0;
                for (int i = startBit; i < startBit + bitCount && i < 64; i++)
                    map |= 1UL << i;
                return map;
            }
        }
    }

    // CAN_CHANNEL name startBit bitCount
    [Serializable]
    public class CanChannelItem : CanDataItem
    {
        public static bool IsStatement(string s)
        {
            return FirstToken(s, "CAN_CHANNEL");
        }

        protected override string Keyword()
        {
            return "CAN_CHANNEL";
        }

        public override bool Parse(string s)
        {
            return base.Parse(s) && ParseBits(2);
        }

        public int StartBit
        {
            get { return startBit; }
        }
    }

    // CAN_MULTIPLEX modeSignal startBit bitCount
    [Serializable]
    public class CanMultiplexItem : CanDataItem
    {
        private SectionList _items = new SectionList();
        private uint _mode;

        public static bool IsStatement(string s)
        {
            return FirstToken(s, "CAN_MULTIPLEX");
        }

        protected override string Keyword()
        {
            return "CAN_MULTIPLEX";
        }

        public override bool Parse(string s)
        {
            return base.Parse(s) && UInt32.TryParse(tokens[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _mode) && ParseBits(2);
        }

        public uint ModeSignal
        {
            get { return _mode; }
        }

        public override SectionList Items
        {
            get { return _items; }
        }
    }
}
