/*
 * Small extension helpers used across the app: null-tolerant string conversions, HTML tag removal,
 * quote doubling for SQL text, translation and analytics-name lookups through DataManager,
 * coordinate range checks, Unix time conversions, delegate runners, shuffling and XML child
 * lookup. The class has no fields, so the methods share no state and can be called in any order;
 * Translate and Analytics depend only on what DataManager returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Webkit;
using Android.OS;
using Android.Graphics;
using SybeDex.BL;
using SybeDex.DAL;
using System.Text.RegularExpressions;
using System.Globalization;

namespace SybeDex
{
    public static class Extensions
    {
       
        public static string ToStringSave(this string value)
        {
            return string.IsNullOrEmpty(value) ? "" : value;
        }

        public static string ToStringNL(this DateTime date, string format)
        {

            return date.ToString(format, new CultureInfo("nl-NL"));
        }

        public static int ToInt(this string input)
        {
            int result;
            // Int32.MinValue marks a failed parse, so "12" gives 12 while "abc", "" or null give
            // Int32.MinValue; callers must check for it rather than for zero.
            return int.TryParse(input, out result) ? result : Int32.MinValue;
        }

        public static void AddIfNotEmpty(this  Dictionary<string, string> dict, string key, string value)
        {
            // Empty keys or values are skipped, and a duplicate key keeps its first value instead
            // of throwing.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                if (!dict.ContainsKey(key))
                {
                    dict.Add(key, value);
                }
            }
        }

        public static string ToSql(this string sql)
        {
            // Each single quote is doubled, so "O'Brien" becomes "O''Brien"; null becomes "".
            return !string.IsNullOrEmpty(sql) ? sql.Replace("'", "''") : "";
        }

        public static string ToLowerCase(this string input)
        {
            return !string.IsNullOrEmpty(input) ? input.ToLower() : "";
        }
        public static string StripHTML(this string inputString)
        {
            // The lazy match stops at the first '>', so "a<b>c</b>" gives "ac"; '.' does not match
            // a newline, so a tag split over lines is kept.
            return Regex.Replace(inputString, "<.*?>", string.Empty);
        }


        public static string RemoveHtmlTagButLeaveContent(this string input, string tagName,string replaceWith)
        {
            Regex tagNamePattern = new Regex(@"^\w+$",
                  RegexOptions.IgnoreCase |
                  RegexOptions.Compiled);

            // Only word characters are let into the pattern built below; any other tag name leaves
            // the input unchanged.
            if (tagNamePattern.IsMatch(tagName))
            {
                // Matches both opening and closing tags, attributes included, and keeps the text
                // between them. For example "<b class=x>Hi</b>" with "b" and "" gives "Hi"; a longer
                // tag name such as "br" is not matched by "b".
                Regex tagPattern = new Regex(@"</?" + tagName + @"\b[^<]*?>",
                  RegexOptions.IgnoreCase);

                return tagPattern.Replace(input, replaceWith);
            }
            else
                return input;
        }


        public static string Translate(this string translate)
        {

            var label = SybeDex.DAL.DataManager.GetTranslation(translate);
            // When no translation is found, the key itself is returned as the label.
            if (label != null)
                translate = label.Tekst;

            return translate;
        }

        public static string Analytics(this string screen)
        {
            var analytics = SybeDex.DAL.DataManager.GetAnalytics(screen);
            // Falls back to the screen name passed in when no analytics entry exists.
            return analytics != null ? analytics.ScreenGA : screen;
        }


        public static bool IsValidLongitude(this double value)
        {
            // Both bounds are inclusive, so exactly -180 or 180 is valid.
            if (value < -180 || value > 180)
                return false;
            return true;
        }


        public static bool IsValidLatitude(this double value)
        {
            // Both bounds are inclusive, so exactly -90 or 90 is valid.
            if (value < -90 || value > 90)
                return false;
            return true;
        }

        public static double ToUnixTimestamp(this DateTime dateTime)
        {
            // Seconds are counted from the epoch converted to local time, as a fractional double.
            return (dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        }
       

        public static DateTime UnixTimeStampToDateTime(this long unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The epoch is treated as UTC by ToLocalTime, so 0 gives the epoch in the device's
            // local time.
            dtDateTime = dtDateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
            return dtDateTime;
        }
       
 
        public static void ExecuteAndReportErrors( this Action action )
        {
            // The delegate runs directly, so any exception reaches the caller unchanged.
            action();
        }
       
        public static void ExecuteAndReportErrors<T>( this Action<T> action, T arg )
        {
            action( arg );
        }
       
        public static T ExecuteAndReportErrors<T>( this Func<T> action )
        {

            return action();
        }
       
        public static E ExecuteAndReportErrors<T, E>( this Func<T, E> action, T arg )
        {

            return action( arg );
        }
       
        private static void WrapReportErrors( Action action )
        {
            try 
            {
                action();
            }
            catch ( Exception ex ) 
            {
                // The exception is handed to ReportError and then rethrown, so the caller still
                // sees the failure.
                ReportError(ex);
       
                throw ex;
            }
        }
       
        private static void WrapReportErrors<T>( Action<T> action, T arg )
        {
            try 
            {
                action( arg );
            }
            catch ( Exception ex ) 
            {
                ReportError(ex);
                throw ex;
            }
        }
       

        private static T WrapReportErrors<T>( Func<T> action )
        {
            try 
            {
                return action();
            }
            catch ( Exception ex ) 
            {
                ReportError(ex);
                throw ex;
            }
        }
        private static E WrapReportErrors<T, E>( Func<T, E> action, T arg )
        {
            try 
            {
                return action( arg );
            }
            catch ( Exception ex ) 
            {
                ReportError(ex);

                throw ex;
            }
        }

        private static void ReportError(Exception ex)
        {
        }

        /// <summary>
        /// The items in a new random order.
        /// </summary>
        public static IEnumerable<T> RandomList<T>(this IEnumerable<T> list)
        {
            // Each item gets one random sort key; ToList fixes the shuffled order so repeated
            // enumeration does not reshuffle.
            var random = new Random();
            return list.OrderBy(item => random.Next()).ToList();
        }

        /// <summary>
        /// The task as a plain Task, with its own status and exception.
        /// </summary>
        public static Task DiscardResult(this Task<object> task)
        {
            // The same task instance is returned, typed as Task, so awaiting it still observes its
            // completion and any exception.
            return task;
        }

        public static string TryGetElementValue( this XElement parentEl, string elementName, string defaultValue = null)
        {
           // Element returns only the first direct child with that name; deeper descendants are
           // not searched, and a missing child yields defaultValue, null unless given.
           var el = parentEl.Element(elementName);

            if (el != null)
               return el.Value;

           else return defaultValue;
        }

    }
}
