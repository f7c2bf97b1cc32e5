/*
 * Shows an HTML string, passed in the fragment's "html" argument, inside a WebView beneath the
 * configured logo. The WebView runs JavaScript through a BrowserWebViewClient, skips the cache,
 * and draws in software on a transparent background.
 */
using Android.Views;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Webkit;

using Square.Picasso;
using Lsjwzh.Widget.MaterialLoadingProgressBar;

using SybeDex.DAL;


namespace SybeDex
{
	public class HtmlFragment : Fragment
	{
		View view;
		CircleProgressBar loader;

		public HtmlFragment() {
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			view = inflater.Inflate(Resource.Layout.screen_html, container, false);

			string html = Arguments.GetString("html");

			var logo = view.FindViewById<ImageView>(Resource.Id.header_logo);
			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo)) {
				Picasso.With(view.Context).Load(AppData.Config.Logo).Into(logo);
			}

			loader = view.FindViewById<CircleProgressBar>(Resource.Id.loader);
			loader.SetColorSchemeColors(new int[] { Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.blue), AppUtils.GetColor(Resource.Color.green), AppUtils.GetColor(Resource.Color.orange), AppUtils.GetColor(Resource.Color.red) });
			loader.Visibility = ViewStates.Visible;

			WebView htmlView = (view.FindViewById(Resource.Id.html_view) as WebView);

			htmlView.SetWebViewClient(new BrowserWebViewClient());
			htmlView.Settings.JavaScriptEnabled = true;

			htmlView.SetBackgroundColor(Android.Graphics.Color.Transparent);
			// The software layer type turns off hardware acceleration for this one view.
			htmlView.SetLayerType(LayerType.Software, null);

			htmlView.Settings.CacheMode = CacheModes.NoCache;
			htmlView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

			// With a null base URL, relative links and resources in the HTML have nothing to
			// resolve against. The text is declared as UTF-8.
			htmlView.LoadDataWithBaseURL(null, html, "text/html", "utf-8", null);

			return view;
		}

	}
}
