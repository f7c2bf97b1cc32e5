using System;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;
using SybeDex.SAL;

namespace SybeDex
{
    /// <summary>
    /// Callback wrapper that stores the map and raises MapReady once the map is available.
    /// </summary>
    public class MyOnMapReady : Java.Lang.Object, IOnMapReadyCallback
    {
        // We need somewhere to store the result of the map being ready
        // for future reference:
        public GoogleMap Map { get; private set; }

        // A custom event that will notify invokers when the Map is ready:
        public event EventHandler MapReady;

        // Is called when the map is ready (raised-event)...
        public void OnMapReady(GoogleMap googleMap)
        {
			Map = googleMap;

            if (MapReady != null)
                MapReady(this, EventArgs.Empty);
        }
    }
}
