// Part of the Android stand-in: Picasso, the image library: Into(imageView) downloads the image through HttpClient (so through http_proxy) on a background thread and sets it into the view on the UI thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Square.Picasso
{
    public class Picasso : Java.Lang.Object
    {
        private static readonly Picasso Instance = new Picasso();
        internal static readonly HttpClient Http = new HttpClient();

        /// <summary>The urls whose image was loaded once: Picasso's memory cache.</summary>
        internal static readonly HashSet<string> Cached = new HashSet<string>();

        public static Picasso With(Context context) => Instance;

        public RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0)
                throw new ArgumentException("Path must not be empty.");
            return new RequestCreator(path, null);
        }

        public RequestCreator Load(int resourceId) => new RequestCreator(null, AppResources.Drawable(resourceId));
    }

    public class RequestCreator : Java.Lang.Object
    {
        private readonly string _url;
        private readonly string _drawable;

        internal RequestCreator(string url, string drawable)
        {
            _url = url;
            _drawable = drawable;
        }

        public RequestCreator Fit() => this;

        public RequestCreator CenterInside() => this;

        /// <summary>The view shows the image once it is there; a later request for the same view wins; a failed one leaves the view as it was; a null path clears it.</summary>
        public void Into(ImageView target)
        {
            lock (Requests)
                Requests[target] = this;
            if (_drawable != null || _url == null)
            {
                // No path: a pending load is cancelled and the view is cleared.
                UiThread.Run(() => Show(target, _drawable));
                return;
            }
            lock (Picasso.Cached)
            {
                if (Picasso.Cached.Contains(_url))
                {
                    UiThread.Run(() => Show(target, _url));
                    return;
                }
            }
            var busy = Host.Busy();
            Task.Run(async () =>
            {
                try
                {
                    var bytes = await Picasso.Http.GetByteArrayAsync(_url);
                    if (Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length) == null)
                        throw new InvalidOperationException("no image");
                    lock (Picasso.Cached)
                        Picasso.Cached.Add(_url);
                    UiThread.Post(() => Show(target, _url));
                }
                catch (Exception e)
                {
                    lock (Requests)
                        if (Requests.TryGetValue(target, out var latest) && latest == this)
                            Requests.Remove(target);
                    Host.Event("image not loaded: " + _url + " (" + (e.InnerException ?? e).Message + ")");
                }
                finally
                {
                    busy.Dispose();
                }
            });
        }

        private static readonly Dictionary<ImageView, RequestCreator> Requests = new Dictionary<ImageView, RequestCreator>();

        private void Show(ImageView target, string source)
        {
            lock (Requests)
            {
                if (!Requests.TryGetValue(target, out var latest) || latest != this)
                    return;
                Requests.Remove(target);
            }
            target.ImageSource = source;
        }
    }
}
