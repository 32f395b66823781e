using System;
using System.Globalization;

namespace ValviDor.Framework.DataPro
{
    /// <summary>
    /// Base of the items that a section holds: a line that starts with one keyword.
    /// </summary>
    [Serializable]
    public abstract class KeywordItem : BaseItem
    {
        protected override int IsKeyword(string s)
        {
            return Keyword().Equals(s) ? 0 : -1;
        }
    }

    // CHANNEL name ...
    [Serializable]
    public class ChannelItem : KeywordItem
    {
        // the channel's place in the file, from 0
        private ushort _number;

        public ChannelItem(ushort number)
        {
            _number = number;
        }

        public static bool IsStatement(string s)
        {
            return FirstToken(s, "CHANNEL");
        }

        protected override string Keyword()
        {
            return "CHANNEL";
        }
    }

    // SET name value
    [Serializable]
    public class SetItem : KeywordItem
    {
        private int _value;

        public static bool IsStatement(string s)
        {
            return FirstToken(s, "SET");
        }

        protected override string Keyword()
        {
            return "SET";
        }

        public override bool Parse(string s)
        {
            return base.Parse(s) && tokens.Length > 2 &&
                Int32.TryParse(tokens[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out _value);
        }

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                SetToken(2, value.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    // RECORD name ...
    [Serializable]
    public class RecordItem : KeywordItem
    {
        public static bool IsStatement(string s)
        {
            return FirstToken(s, "RECORD");
        }

        protected override string Keyword()
        {
            return "RECORD";
        }
    }

    // INPUT name ...
    [Serializable]
    public class InputItem : KeywordItem
    {
        public static bool IsStatement(string s)
        {
            return FirstToken(s, "INPUT");
        }

        protected override string Keyword()
        {
            return "INPUT";
        }
    }

    // VIEW name scalingName picture
    [Serializable]
    public class ViewItem : KeywordItem
    {
        public static bool IsStatement(string s)
        {
            return FirstToken(s, "VIEW");
        }

        protected override string Keyword()
        {
            return "VIEW";
        }

        public override bool Parse(string s)
        {
            return base.Parse(s) && tokens.Length > 3;
        }

        public string ScalingName
        {
            get { return tokens[2]; }
            set { SetToken(2, value); }
        }

        public string Picture
        {
            get { return tokens[3]; }
            set { SetToken(3, value); }
        }
    }
}
