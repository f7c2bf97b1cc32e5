/*
 * Holds app-wide state for the Android application: on creation it loads three typefaces into
 * static fields and starts Insights reporting. StartTimer sets up a repeating ten-minute timer
 * whose handler refreshes data through UpdateManager using the saved club code.
 */
using System;
using System.Timers;

using Android.App;
using Android.Runtime;
using Android.Graphics;
using Android.Util;

[assembly: UsesPermission(Android.Manifest.Permission.WriteExternalStorage)]
[assembly: UsesPermission (Android.Manifest.Permission.Internet)]
[assembly: UsesPermission(Android.Manifest.Permission.AccessNetworkState)]
namespace SybeDex
{
    [Application]
    public class SybeDex : Application
	{
		public static Typeface Bold;
		public static Typeface Medium;
		public static Typeface Regular;

		public static string Color = "#000000";
		public static bool IsUniversal = false;
		public static string ClubCode = null;

	    private static Timer UpdateTimer;

		public SybeDex(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		/// <summary>
		/// Each call asks GoogleAnalytics for a new tracker from the application context.
		/// </summary>
		public static global::Android.Gms.Analytics.Tracker GetTracker()
		{
			return Android.Gms.Analytics.GoogleAnalytics.GetInstance(Android.App.Application.Context).NewTracker("UA-00000000-0");
		}

		public override void OnCreate()
		{
			base.OnCreate();

			Bold = AppUtils.GetFonts (this) ["bold"];
		    Medium = AppUtils.GetFonts (this) ["medium"];
		    Regular = AppUtils.GetFonts (this) ["regular"];


            global::System.Console.WriteLine("### MAIN INIT ###");

			global::Xamarin.Insights.Initialize("YOUR_INSIGHTS_API_KEY", this.ApplicationContext, false);
		}

        /// <summary>
        /// Each call stores a fresh timer in UpdateTimer and does not stop one started earlier.
        /// </summary>
        public static void StartTimer()
        {
            global::System.Console.WriteLine("### START UPDATE TIMER ###");

            // Ten minutes becomes 600000 milliseconds; AutoReset makes Elapsed fire repeatedly,
            // not once.
            UpdateTimer = new Timer(TimeSpan.FromMinutes(10).TotalMilliseconds);
            UpdateTimer.AutoReset = true;
            UpdateTimer.Elapsed += UpdateData;
            UpdateTimer.Start();
        }

        private static async void UpdateData(object sender, ElapsedEventArgs e)
        {
            global::System.Console.WriteLine("### UPDATE DATA ###");

            // Runs on a thread-pool thread; the club code falls back to an empty string when none
            // is saved.
            await global::SybeDex.BL.Managers.UpdateManager.Update(AppUtils.LoadSetting(AppConstants.CLUBCODE, string.Empty), false);
        }
	}
}
