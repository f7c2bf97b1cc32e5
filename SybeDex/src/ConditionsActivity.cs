/*
 * Shows the terms-of-use page in a web view and keeps the user on it until they accept. Tapping
 * the checkbox row flips the checkbox and turns the continue button on or off. Continue saves a
 * setting marking the terms as seen, returns Result.Ok to the caller and closes. Back is ignored,
 * so accepting is the only way out.
 */
using System;
using Android.Views;
using Android.Webkit;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Graphics;

using SybeDex.DAL;

namespace SybeDex
{
	[Activity (Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class ConditionsActivity : BaseActivity
	{
		CheckBox checkbox;
		TextView button;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.conditions);

			var titleText = FindViewById<TextView> (Resource.Id.titleView);
			titleText.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			titleText.Text = "av_titel".Translate ();

			var textView = FindViewById<TextView> (Resource.Id.textView2);
			textView.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);
			textView.Text = "av_akkoord".Translate();

			checkbox = FindViewById<CheckBox> (Resource.Id.cb1);

			var layout = FindViewById<LinearLayout> (Resource.Id.layout1);
			layout.Click += onToggle;

			button = FindViewById<TextView> (Resource.Id.button1);
			button.SetBackgroundColor (Color.ParseColor (SybeDex.Color));
			button.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			button.Text = "verder".ToUpper ();
			button.Click += nextPage;

			// This must come after the Click subscription, because attaching a click listener
			// makes an Android view clickable again and would enable the button before the box is
			// checked.
			button.Clickable = false;
			button.Alpha = 0.5f; 

			var mWebView = FindViewById (Resource.Id.webview) as WebView;
			mWebView.SetWebViewClient (new BrowserWebViewClient());
			mWebView.Settings.JavaScriptEnabled = true;

			mWebView.SetBackgroundColor (global::Android.Graphics.Color.Transparent);
			mWebView.SetLayerType (Android.Views.LayerType.Software, null);
			mWebView.Settings.CacheMode = CacheModes.NoCache;
			mWebView.Settings.SetRenderPriority (WebSettings.RenderPriority.High);

			// If the page is missing, the web view stays blank and the user can still accept.
			var page = DataManager.GetPagina ("gebruikersvoorwaarden");
			if (page != null) {
				mWebView.LoadDataWithBaseURL (null, page.Html, "text/html", "utf-8", null);	
			}
		}

		public override void OnBackPressed () {
		}

		void nextPage(object sender, EventArgs e) {
			// The setting is stored before the result is set and the activity closes, so the
			// caller sees the terms as viewed when it handles Result.Ok.
			AppUtils.SaveSetting (AppConstants.VIEWEDCONDITIONS, "true");
			SetResult (Result.Ok);
			Finish ();
		}

		/// <summary>
		/// The button always follows the checkbox: checked means clickable at full opacity,
		/// unchecked means not clickable at half opacity.
		/// </summary>
		void onToggle (object sender, EventArgs e) {
			if(checkbox.Checked == true) {
				checkbox.Checked = false;
				button.Clickable = false;
				button.Alpha = 0.5f;
			} else {
				checkbox.Checked = true;
				button.Clickable = true;               
				button.Alpha = 1f;
			}
		}
	}
}
