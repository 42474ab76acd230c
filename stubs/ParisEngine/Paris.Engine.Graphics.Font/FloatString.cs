// Stand-in for the game's engine, which is not part of this code.
// A number and its text, the text made again only when the number changes.
using System;
using System.Globalization;

namespace Paris.Engine.Graphics.Font
{
    public class FloatString
    {
        private float _value;
        private string _stringValue = "0";

        public float Value
        {
            get { return _value; }
            set
            {
                if (value != _value)
                {
                    _value = value;
                    _stringValue = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public string StringValue
        {
            get { return _stringValue; }
        }
    }
}
