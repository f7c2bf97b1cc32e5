/*
 * Shows an HTML string passed in the Intent extra html, under a header titled by the extra title,
 * with the club logo from the config when one is set. BrowserWebViewClient hands http and https
 * links to another app through an ActionView intent. It shows a transparent progress dialog from
 * page start to page finish and hides the WebView on a load error. JIFace wraps a string in a div
 * with white text and writes it to the console.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;

namespace SybeDex
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class HtmlScreen : ToggleFavoritesActivity
    {
        public HtmlScreen()
        {
        }

        protected override void OnCreate(Bundle bundle){
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.screen_html);

            RelativeLayout header = FindViewById<RelativeLayout>(Resource.Id.header);
            Init(header, false);

            string html = Intent.GetStringExtra("html");
            string title = Intent.GetStringExtra("title");

            ImageView clublogo = FindViewById<ImageView>(Resource.Id.header_image);
            if (DAL.AppData.Config != null && !String.IsNullOrEmpty(DAL.AppData.Config.Logo))
            {
                Square.Picasso.Picasso.With(this).Load(DAL.AppData.Config.Logo).Into(clublogo);
            }

            TextView titleTextview = FindViewById<TextView>(Resource.Id.header_title);
            titleTextview.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            titleTextview.Text = title;
            titleTextview.SetTextColor(Color.ParseColor(SybeDex.Color));

            Android.Webkit.WebView browser = FindViewById(Resource.Id.html_webview) as Android.Webkit.WebView;
            browser.SetWebViewClient(new BrowserWebViewClient());
            browser.Settings.JavaScriptEnabled = true;
            browser.SetBackgroundColor(Color.Transparent);
            browser.SetLayerType(LayerType.Software, null);

            // JavaScript is on, rendering uses a software layer over a transparent background, and
            // the cache mode is NoCache.
            browser.Settings.CacheMode = Android.Webkit.CacheModes.NoCache;
            browser.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

            // With a null base URL, the string is loaded directly as a text/html page in UTF-8.
            browser.LoadDataWithBaseURL (null, html, "text/html", "utf-8", null);
        }
    }

    public class BrowserWebViewClient : WebViewClient {
        private ProgressDialog preloader;

        public BrowserWebViewClient() : base()  
        {
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
        {
            // Only http and https, in any letter case, leave the app, and returning true stops the
            // WebView from following them. Other schemes return false and load in place.
            if (url != null)
            {
                if (url.StartsWith("http://",StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://",StringComparison.OrdinalIgnoreCase))
                {
                    view.Context.StartActivity(new Intent(Intent.ActionView,
                                                          Android.Net.Uri.Parse(url)));
                    return true;
                }
            }
            return false;
        }

        public override void OnReceivedError (WebView view, IWebResourceRequest request, WebResourceError error)
        {
            view.Visibility = ViewStates.Gone;
        }

        public override void OnPageStarted(WebView view, String url, Android.Graphics.Bitmap favicon)
        {
            // A dialog is created on each page start; one still open from an earlier start is
            // dismissed first, as only the most recent one is kept.
            preloader?.Dismiss();
            preloader = ProgressDialog.Show(view.Context,"","");
            // The dialog window is made transparent and its content is replaced by the
            // loadingdialog layout, so only that layout shows instead of the empty title and
            // message.
            preloader.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            preloader.SetContentView (Resource.Layout.loadingdialog);


            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished (WebView view, string url)
        {
            preloader.Dismiss ();

            base.OnPageFinished(view, url);
        }
    }

    public class JIFace
    {
        public JIFace()
        {

        }

        public void Print(string data)
        {
            data = "<div style=\"color:white;\">" + data + "</div>";

            Console.WriteLine(data);
        }
    }
}
