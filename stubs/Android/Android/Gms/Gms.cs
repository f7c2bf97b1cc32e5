// Part of the Android stand-in: Google Play services as plain stand-ins that keep what they are asked: analytics hits (analytics.log in the data folder) and the map (camera, markers).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Gms.Common
{
    public class GooglePlayServicesNotAvailableException : System.Exception
    {
    }
}

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics : Java.Lang.Object
    {
        private static readonly GoogleAnalytics Instance = new GoogleAnalytics();

        public static GoogleAnalytics GetInstance(Context context) => Instance;

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public class Tracker : Java.Lang.Object
    {
        private readonly string _trackingId;
        private string _screenName;

        internal Tracker(string trackingId)
        {
            _trackingId = trackingId;
        }

        public void SetScreenName(string screenName) => _screenName = screenName;

        /// <summary>Each hit is a line of analytics.log: tracker, hit type, screen.</summary>
        public void Send(IDictionary<string, string> parameters)
        {
            var line = _trackingId + " " + (parameters.TryGetValue("&t", out var type) ? type : "hit") + " " + _screenName;
            lock (typeof(Tracker))
                File.AppendAllText(Path.Combine(Host.DataFolder, "analytics.log"), line + System.Environment.NewLine);
        }
    }

    public class HitBuilders : Java.Lang.Object
    {
        public class ScreenViewBuilder : Java.Lang.Object
        {
            public IDictionary<string, string> Build() => new Dictionary<string, string> { { "&t", "screenview" } };
        }
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapsInitializer : Java.Lang.Object
    {
        /// <summary>
        /// This always gives 0, the success code, and sets nothing up, while the real call can
        /// return an error code when Play services are missing.
        /// </summary>
        public static int Initialize(Context context) => 0;
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal LatLng Target;
        internal float Zoom;
    }

    public class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public class GoogleMap : Java.Lang.Object
    {
        internal CameraUpdate Camera;
        internal readonly List<Marker> Markers = new List<Marker>();

        internal GoogleMap()
        {
        }

        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>
        /// The camera jumps to the update at once, while the real map animates it there over time.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => Camera = update;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options.Position);
            Markers.Add(marker);
            return marker;
        }
    }

    /// <summary>A map view: its map is ready on the UI thread after GetMapAsync; the screen shows its camera and markers.</summary>
    public class MapView : Android.Widget.FrameLayout
    {
        private GoogleMap _map;

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void OnCreate(Bundle savedInstanceState) => _map = _map ?? new GoogleMap();
        /// <summary>
        /// These lifecycle calls do nothing here, while the real MapView forwards each of them to
        /// its map.
        /// </summary>
        public void OnResume() { }
        public void OnPause() { }
        public void OnDestroy() { }
        public void OnLowMemory() { }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            var map = _map ?? (_map = new GoogleMap());
            UiThread.Post(() => callback.OnMapReady(map));
        }

        internal override string Describe() =>
            _map == null ? "" : "map" + (_map.Camera != null ? " at " + _map.Camera.Target + " zoom " + _map.Camera.Zoom.ToString(CultureInfo.InvariantCulture) : "")
                + (_map.Markers.Count > 0 ? ", markers " + string.Join(" ", _map.Markers.Select(m => m.Position)) : "");
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// The values are kept as given, while the real LatLng clamps latitude to -90..90 and wraps
        /// longitude into -180..180.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(LatLng position)
        {
            Position = position;
        }

        internal LatLng Position { get; }
    }
}
