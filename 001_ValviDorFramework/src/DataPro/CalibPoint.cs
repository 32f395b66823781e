using System;
using System.Globalization;

namespace ValviDor.Framework.DataPro
{
    /// <summary>
    /// Resolves a variable (a SET item) by name.
    /// </summary>
    public delegate bool GetVariable(string name, out int value);

    /// <summary>
    /// A calibration value: a number, or a variable name whose value is looked up.
    /// </summary>
    [Serializable]
    public struct CalibValue
    {
        public int Value;
        public string Variable;

        // false for a token that is not a number: it is then kept as a variable name
        public bool Parse(string token)
        {
            if (Int32.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out Value))
            {
                Variable = null;
                return true;
            }
            Variable = token;
            return false;
        }

        public bool IsVariable()
        {
            return !String.IsNullOrEmpty(Variable);
        }

        public override string ToString()
        {
            return IsVariable() ? Variable : Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public struct CalibPoint
    {
        public CalibValue In;
        public CalibValue Out;

        public override string ToString()
        {
            return In.ToString() + " " + Out.ToString();
        }
    }
}
