/*
 * Shows an HTML banner passed in the intent's "banner" extra. After five seconds in the
 * foreground, or sooner when the user taps close or presses back, it opens MainActivity and closes
 * itself. All three paths end in loadMainScreen.
 */
using System;
using Android.Views;
using Android.Webkit;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Square.Picasso;
using System.Threading;

namespace SybeDex
{
	[Activity (Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class SplashBannerScreen : BaseActivity
	{
		TextView button;
		Thread waitThread;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.splashbanner);
			var html = Intent.GetStringExtra ("banner");

			button = FindViewById<TextView> (Resource.Id.button1);
			button.SetBackgroundColor (Color.ParseColor (SybeDex.Color));
			button.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			button.Text = "sluiten".ToUpper ();
			button.Click += nextPage;

			var mWebView = FindViewById (Resource.Id.webview) as WebView;
            mWebView.SetWebViewClient(new BrowserWebViewClient());
			mWebView.Settings.JavaScriptEnabled = true;

			mWebView.SetBackgroundColor (global::Android.Graphics.Color.Transparent);
			mWebView.SetLayerType (Android.Views.LayerType.Software, null);
			mWebView.Settings.CacheMode = CacheModes.NoCache;
			// The initial scale, overview mode and wide viewport together load the page zoomed
			// out, so its full width fits the screen.
			mWebView.SetInitialScale (1);
			mWebView.Settings.LoadWithOverviewMode = true;
			mWebView.Settings.UseWideViewPort = true;
			mWebView.Settings.SetLayoutAlgorithm (WebSettings.LayoutAlgorithm.SingleColumn);
			mWebView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

			if (!string.IsNullOrEmpty (html)) {
				// Widens a banner written for a fixed 320-pixel width so it fills the web view.
				// Only that exact attribute text, with single quotes, is matched.
				html = html.Replace ("width='320'", "width='100%' height='100%'");
				mWebView.LoadDataWithBaseURL (null, html, "text/html", "utf-8", null);	
			}
		}

		/// <summary>
		/// The five seconds run while the banner is in front: a pause stops them and a resume
		/// starts them again.
		/// </summary>
		protected override void OnResume () {
			base.OnResume ();
			// Each resume creates a new thread, so the countdown starts again from five seconds.
			waitThread = new Thread (() => {
				Thread.Sleep(5000);
				RunOnUiThread (loadMainScreen);
			});
			waitThread.Start ();
		}

		protected override void OnPause () {
			waitThread?.Abort ();
			base.OnPause ();
		}

		/// <summary>
		/// Back skips the default behaviour and goes to the main screen, just as the close button
		/// does.
		/// </summary>
		public override void OnBackPressed () {
			waitThread?.Abort ();
			loadMainScreen ();
		}

		void nextPage (object sender, EventArgs e) {
			waitThread.Abort ();
			loadMainScreen ();
		}

		void loadMainScreen () {
			// A timer callback already queued when the banner was closed does nothing.
			if (IsFinishing)
				return;
			Intent intent = new Intent(this, typeof(MainActivity));
			this.StartActivity(intent);
			Finish ();
		}
	}
}
