// Part of the Android stand-in: location services; the device's position is what the device's `location` command sets.
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public enum Accuracy
    {
        Fine = 1,
        Coarse = 2
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        internal Location(string provider, double latitude, double longitude)
        {
            Provider = provider;
            Latitude = latitude;
            Longitude = longitude;
        }

        public string Provider { get; }
        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => "Location[" + Provider + " " + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        internal static readonly LocationManager Device = new LocationManager();

        /// <summary>Location services are on until the device's `location off`.</summary>
        internal bool Enabled = true;
        internal Location Position;
        private readonly List<ILocationListener> _listeners = new List<ILocationListener>();

        private LocationManager()
        {
        }

        public bool IsProviderEnabled(string provider) => Enabled && (provider == GpsProvider || provider == NetworkProvider);

        /// <summary>
        /// The criteria are ignored, so both providers are listed, while Android lists only the
        /// providers that match the criteria.
        /// </summary>
        public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => enabledOnly && !Enabled ? new List<string>() : new List<string> { GpsProvider, NetworkProvider };

        /// <summary>The listener hears of the position on the UI thread, now if there is one and whenever the device moves.</summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            // The provider, minTime and minDistance are ignored, so the listener hears every
            // position that is set, while Android sends only fixes from the named provider, spaced
            // by at least that time and distance.
            lock (_listeners)
                if (!_listeners.Contains(listener))
                    _listeners.Add(listener);
            var position = Enabled ? Position : null;
            if (position != null)
                UiThread.Post(() => { if (Listening(listener)) listener.OnLocationChanged(position); });
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_listeners)
                _listeners.Remove(listener);
        }

        private bool Listening(ILocationListener listener)
        {
            lock (_listeners)
                return _listeners.Contains(listener);
        }

        /// <summary>The device's `location LAT LON` (services on) or `location off` (null).</summary>
        internal void Set(double? latitude, double? longitude)
        {
            var wasEnabled = Enabled;
            Enabled = latitude != null;
            Position = latitude != null ? new Location(GpsProvider, latitude.Value, longitude.Value) : null;
            ILocationListener[] listeners;
            lock (_listeners)
                listeners = _listeners.ToArray();
            foreach (var listener in listeners)
            {
                if (Enabled && !wasEnabled)
                    listener.OnProviderEnabled(GpsProvider);
                if (!Enabled && wasEnabled)
                    listener.OnProviderDisabled(GpsProvider);
                if (Position != null)
                    listener.OnLocationChanged(Position);
            }
        }
    }
}
