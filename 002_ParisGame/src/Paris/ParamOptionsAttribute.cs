using System;

namespace Paris
{
    /// <summary>Names the enum of values a command-line option (a ParamOptions member) takes.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ParamOptionsAttribute : Attribute
    {
        public Type ValuesType { get; private set; }

        public ParamOptionsAttribute(Type valuesType)
        {
            ValuesType = valuesType;
        }
    }
}
