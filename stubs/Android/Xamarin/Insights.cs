// Stand-in for Xamarin.Insights, the error-report service: it keeps each report it is given in insights.log in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity
        {
            Warning,
            Error,
            Critical
        }

        public static void Initialize(string apiKey, Android.Content.Context context, bool wait)
        {
        }

        public static void Report(Exception exception, Dictionary<string, string> extraData, Severity severity)
        {
            var line = severity + ": " + exception.Message + " " + string.Join(", ", (extraData ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value));
            lock (typeof(Insights))
                File.AppendAllText(Path.Combine(Android.Runtime.Host.DataFolder, "insights.log"), line + Environment.NewLine);
        }
    }
}
