using System;
using System.Collections.Generic;

namespace ValviDor.Framework.DataPro
{
    /// <summary>
    /// One line of a definition file: a keyword, its tokens and an optional trailing "\ " comment.
    /// A line is written back as it was read until one of its tokens is changed.
    /// </summary>
    [Serializable]
    public class BaseItem
    {
        protected string[] tokens = new string[0];
        private string _text = String.Empty;
        private bool _changed;
        private string _comment;
        private List<string> _errors = new List<string>();

        /// <summary>
        /// While set, comments and blank lines are left out when a file is written.
        /// </summary>
        public static bool FilterComments = false;

        private static readonly char[] _blanks = new char[] { ' ', '\t' };

        // index of a "\" that starts a comment, or -1
        protected static int CommentStart(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && (i == 0 || Char.IsWhiteSpace(s[i - 1])) && (i + 1 == s.Length || Char.IsWhiteSpace(s[i + 1])))
                    return i;
            }
            return -1;
        }

        public virtual bool Parse(string s)
        {
            s = (s == null) ? String.Empty : s.Trim();
            int c = CommentStart(s);
            _comment = (c < 0) ? null : s.Substring(c);
            _text = (c < 0) ? s : s.Substring(0, c).TrimEnd();
            _changed = false;
            tokens = _text.Split(_blanks, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0 || IsKeyword(tokens[0]) < 0)
                return false;
            Name = (tokens.Length > 1) ? tokens[1] : null;
            return true;
        }

        protected virtual int IsKeyword(string s)
        {
            return 0;
        }

        protected virtual string Keyword()
        {
            return (tokens.Length > 0) ? tokens[0] : String.Empty;
        }

        // sets one token, so the line is written with the new value
        protected void SetToken(int index, string value)
        {
            if (index >= tokens.Length)
            {
                string[] t = new string[index + 1];
                tokens.CopyTo(t, 0);
                for (int i = tokens.Length; i < index; i++)
                    t[i] = String.Empty;
                tokens = t;
            }
            tokens[index] = value;
            _changed = true;
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (tokens.Length > 1 && tokens[1] != value)
                    SetToken(1, value);
            }
        }

        public virtual string DisplayName
        {
            get { return Name; }
        }

        // the raw comment, "\ text"
        public string Comment
        {
            get { return _comment; }
            protected set { _comment = value; }
        }

        // the comment's text alone
        public string CommentText
        {
            get
            {
                if (String.IsNullOrEmpty(_comment))
                    return String.Empty;
                return _comment.Substring(1).Trim();
            }
            set { _comment = String.IsNullOrEmpty(value) ? null : "\\ " + value; }
        }

        // the child items; null for a leaf
        public virtual SectionList Items
        {
            get { return null; }
        }

        public List<string> Errors
        {
            get { return _errors; }
        }

        public virtual bool IsHexStatement
        {
            get { return false; }
        }

        public virtual void Copy(BaseItem src)
        {
            tokens = (string[])src.tokens.Clone();
            _text = src._text;
            _changed = src._changed;
            _comment = src._comment;
            _name = src._name;
            _errors = new List<string>(src._errors);
        }

        protected string Line()
        {
            return _changed ? String.Join(" ", tokens) : _text;
        }

        public override string ToString()
        {
            string line = Line();
            if (String.IsNullOrEmpty(_comment) || FilterComments)
                return line;
            return String.IsNullOrEmpty(line) ? _comment : line + " " + _comment;
        }

        protected static bool FirstToken(string s, string keyword)
        {
            s = s.TrimStart();
            return s.StartsWith(keyword, StringComparison.Ordinal) &&
                (s.Length == keyword.Length || Char.IsWhiteSpace(s[keyword.Length]));
        }
    }

    /// <summary>
    /// A statement the reader does not interpret, such as NEW_DEFINITION, DONE or HEX.
    /// </summary>
    [Serializable]
    public class StatementItem : BaseItem
    {
        public StatementItem()
        {
        }

        public StatementItem(string statement)
        {
            Parse(statement);
        }

        public static bool IsStatement(string s)
        {
            return !String.IsNullOrEmpty(s) && s.Trim().Length > 0;
        }

        public override bool IsHexStatement
        {
            get { return tokens.Length > 0 && tokens[0].Equals("HEX", StringComparison.OrdinalIgnoreCase); }
        }
    }

    [Serializable]
    public class BlankItem : BaseItem
    {
        public static bool IsStatement(string s)
        {
            return String.IsNullOrEmpty(s) || s.Trim().Length == 0;
        }

        public override bool Parse(string s)
        {
            base.Parse(String.Empty);
            return true;
        }
    }

    [Serializable]
    public class CommentItem : BaseItem
    {
        public CommentItem()
        {
        }

        public CommentItem(string comment)
        {
            Parse(comment);
        }

        public static bool IsStatement(string s)
        {
            return !String.IsNullOrEmpty(s) && s.TrimStart().StartsWith("\\");
        }

        public override bool Parse(string s)
        {
            base.Parse(String.Empty);
            Comment = s.Trim();
            return true;
        }
    }

    [Serializable]
    public class SectionItem : BaseItem
    {
        public enum SectionType { Unknown, Channels, Recorder, Scalings, CanMessages, Inputs, Views }

        private static readonly string[] _keywords = new string[] { null, "CHANNELS", "RECORDER", "SCALINGS", "CAN_MESSAGES", "INPUTS", "VIEWS" };

        private SectionType _type;
        private SectionList _items = new SectionList();

        public SectionItem()
        {
            _type = SectionType.Unknown;
        }

        public SectionItem(SectionType type)
        {
            _type = type;
            Parse(_keywords[(int)type]);
        }

        public static SectionType GetSectionType(string statement)
        {
            for (int i = 1; i < _keywords.Length; i++)
            {
                if (FirstToken(statement, _keywords[i]))
                    return (SectionType)i;
            }
            return SectionType.Unknown;
        }

        public SectionType GetSectionType()
        {
            return _type;
        }

        public override bool Parse(string s)
        {
            if (!base.Parse(s))
                return false;
            _type = GetSectionType(s);
            return true;
        }

        protected override int IsKeyword(string s)
        {
            return Array.IndexOf(_keywords, s) > 0 ? 0 : -1;
        }

        public override SectionList Items
        {
            get { return _items; }
        }
    }
}
