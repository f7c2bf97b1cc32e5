/*
 * Runs a banner WebView: links to http or https addresses open outside it through an ActionView
 * intent. The banner's LinearLayout parent and the WebView are shown together when a page finishes
 * loading, and hidden together when a load error arrives.
 */
using System;
using Android.Webkit;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Widget;

namespace SybeDex
{
    public class BannerWebViewClient : WebViewClient {

        public BannerWebViewClient() : base()  
        {
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            if (request.Url.ToString() != null)
            {
                // Both schemes are matched case-insensitively. Returning true stops the WebView
                // from navigating itself, while false lets it load any other scheme in place.
                if (request.Url.ToString().StartsWith("http://",StringComparison.OrdinalIgnoreCase) || request.Url.ToString().StartsWith("https://",StringComparison.OrdinalIgnoreCase))
                {
                    view.Context.StartActivity(new Intent(Intent.ActionView,
                        Android.Net.Uri.Parse(request.Url.ToString())));
                    return true;
                }
            }

            return false;
        }

        public override void OnReceivedError (WebView view, IWebResourceRequest request, WebResourceError error)
        {
            // Requires the WebView to sit directly inside a LinearLayout, since the parent is cast
            // to one and then used without a check.
            LinearLayout parent = view.Parent as LinearLayout;
            parent.Visibility = ViewStates.Gone;
            view.Visibility = ViewStates.Gone;
            Console.WriteLine("### BANNER ERROR");
        }

        public override void OnPageFinished (WebView view, string url)
        {
            LinearLayout parent = view.Parent as LinearLayout;
            parent.Visibility = ViewStates.Visible;
            view.Visibility = ViewStates.Visible;

            base.OnPageFinished(view, url);
        }
    }
}
