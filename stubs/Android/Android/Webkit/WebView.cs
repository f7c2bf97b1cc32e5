// Part of the Android stand-in: WebView keeps the page (url or HTML) it was given and calls its client around each load.
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        NoCache = 2
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
    }

    public class WebSettings : Java.Lang.Object
    {
        public enum LayoutAlgorithm
        {
            Normal,
            SingleColumn
        }

        public enum RenderPriority
        {
            Normal,
            High
        }

        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        /// <summary>
        /// CacheMode starts at 0 here, a value CacheModes does not name. Android's settings start
        /// at LOAD_DEFAULT (-1).
        /// </summary>
        public CacheModes CacheMode { get; set; }
        internal LayoutAlgorithm Algorithm;
        internal RenderPriority Priority;

        public void SetLayoutAlgorithm(LayoutAlgorithm l) => Algorithm = l;
        public void SetRenderPriority(RenderPriority priority) => Priority = priority;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient()
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
    }

    public class WebView : ViewGroup
    {
        private WebViewClient _client;
        internal string Url;
        internal string Html;

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void SetInitialScale(int scaleInPercent)
        {
        }

        /// <summary>
        /// This stub ignores mimeType, encoding and historyUrl and keeps data as HTML text.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl;
            Html = data;
            Load(baseUrl ?? "about:blank");
        }

        /// <summary>The client hears of the load on the UI thread: started, then finished.</summary>
        private void Load(string url)
        {
            UiThread.Post(() =>
            {
                // Nothing is fetched here: both callbacks run in the same posted step, and no
                // error callback runs. Android reports the finish only after the page has loaded.
                _client?.OnPageStarted(this, url, null);
                _client?.OnPageFinished(this, url);
            });
        }

        /// <summary>A tap on the page follows its first link: the client may take it over, else the page loads it.</summary>
        internal override bool HandleTap(View fromChild)
        {
            var link = Regex.Match(Html ?? "", "<a[^>]*\\shref=['\"]([^'\"]*)", RegexOptions.IgnoreCase);
            if (!link.Success)
                return base.HandleTap(fromChild);
            var url = System.Net.WebUtility.HtmlDecode(link.Groups[1].Value);
            if (_client == null || !_client.ShouldOverrideUrlLoading(this, new ResourceRequest { Url = Android.Net.Uri.Parse(url) }))
            {
                Url = url;
                Html = null;
                Load(url);
            }
            return true;
        }

        private class ResourceRequest : Java.Lang.Object, IWebResourceRequest
        {
            public Android.Net.Uri Url { get; set; }
        }

        /// <summary>The page's text without its markup, shortened.</summary>
        internal override string Describe()
        {
            if (Html == null)
                return Url != null ? "url " + Url : "";
            var text = Regex.Replace(Regex.Replace(Html, "<(script|style)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "\\s+", " ").Trim();
            text = System.Net.WebUtility.HtmlDecode(text);
            var images = Regex.Matches(Html, "<img[^>]*\\ssrc=['\"]([^'\"]*)", RegexOptions.IgnoreCase);
            return "page \"" + (text.Length > 120 ? text.Substring(0, 120) + "..." : text) + "\""
                + (images.Count > 0 ? " images " + string.Join(" ", images.Cast<Match>().Select(m => m.Groups[1].Value)) : "");
        }
    }
}
