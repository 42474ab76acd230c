// Stand-in for the game's engine, which is not part of this code.
// Clock and time strings.
using System.Diagnostics;

namespace Paris.Engine
{
    public static class DateHelper
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>Seconds of real time since the program started.</summary>
        public static float GetRunningTime()
        {
            return (float)_clock.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// "minutes:seconds", with hours in front from one hour on and ".hundredths" after for MilliSeconds;
        /// each part written with numberFormat (e.g. "{0:00}"): 83.456 s gives 01:23.45.
        /// </summary>
        public static string ConvertFloatToTimeString(float seconds, TimeFormat format, string numberFormat)
        {
            int hundredths = (int)(global::System.Math.Max(0f, seconds) * 100f);
            int total = hundredths / 100;
            string text = string.Format(numberFormat, total / 60 % 60) + ":" + string.Format(numberFormat, total % 60);
            if (total >= 3600)
                text = string.Format(numberFormat, total / 3600) + ":" + text;
            if (format == TimeFormat.MilliSeconds)
                text += "." + string.Format(numberFormat, hundredths % 100);
            return text;
        }
    }
}
