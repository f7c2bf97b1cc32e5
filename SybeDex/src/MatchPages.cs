/*
 * Builds the swipeable pages for a match and a team: a list of match details, a map page with a
 * driving-time estimate, and two pull-to-refresh lists for standings and program. On the map page,
 * a stored location setting decides whether a map is created. When the map is ready, getInfo
 * places the facility marker and starts a location request. The first fix drives a distance-matrix
 * request whose duration enables the directions button. The host must forward OnResume, OnPause,
 * OnDestroy and OnLowMemory. The two list pages share BaseMatchPage, whose Init wires
 * pull-to-refresh to a loader that posts results back through RunOnUiThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Json;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Android.Support.V4.View;
using Android.Locations;

using Java.Interop;
using Java.Lang;
using Java.Util;

using SybeDex.BL;
using SybeDex.DAL;

using Square.Picasso;

namespace SybeDex
{
	/// <summary>
	/// Shows the match's detail pairs as title/subtitle rows, or a placeholder with logo and label
	/// when there is nothing to show; everything happens once in the constructor and there is no
	/// refresh.
	/// </summary>
	public class MatchInfoPage : LinearLayout
	{
		public ListView List;
		/// <summary>
		/// Placeholder layout shown instead of List; ToggleData keeps exactly one of the two
		/// visible.
		/// </summary>
		readonly LinearLayout noData;

		public Activity ParentActivity;

		LayoutInflater inflater;

		Match match;

		public MatchInfoPage(Activity context, Match match) : base(context)
		{
			ParentActivity = context;
			inflater = LayoutInflater.From(context);
			this.match = match;
			// Inflating into this view must come first, because every FindViewById below searches
			// the children it adds.
			inflater.Inflate(Resource.Layout.MatchInfoPage, this);

			List = FindViewById<ListView>(Resource.Id.MatchInfoList);

			noData = FindViewById<LinearLayout>(Resource.Id.LayoutNoData);
			TextView lblNoData = noData.FindViewById<TextView>(Resource.Id.LblNoData);

			ImageView imgRound1 = noData.FindViewById<ImageView>(Resource.Id.ImgRound1);
			// The two round backgrounds are tinted, the first with the configured round color and
			// the second white; SrcAtop colors the drawable only where it already has pixels, so
			// its shape is kept.
			imgRound1.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.RoundColor), PorterDuff.Mode.SrcAtop);

			ImageView imgRound2 = noData.FindViewById<ImageView>(Resource.Id.ImgRound2);
			imgRound2.Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);

			lblNoData.Text = Extensions.Translate("no_data").ToUpper();
			lblNoData.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

			// The logo is loaded only when a config with a non-empty Logo exists; otherwise the
			// image keeps whatever the layout gives it.
			ParentActivity.RunOnUiThread(() =>
			{
				ImageView imgData = noData.FindViewById<ImageView>(Resource.Id.ImgLogo);

				if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
				{
					Picasso.With(ParentActivity)
						   .Load(AppData.Config.Logo)
						   .Into(imgData);
				}
			});

			// Called last because it needs both List and noData assigned.
			getInfo();
		}

		/// <summary>
		/// Each detail pair becomes one row, key as title and value as subtitle, in the order
		/// match.Details enumerates them; for example two pairs give two rows and show the list,
		/// while no pairs or a null match show the placeholder.
		/// </summary>
		void getInfo()
		{
			if (match != null)
			{
				List<MatchInfoItem> itemList = new List<MatchInfoItem>();

				foreach (KeyValuePair<string, string> item in match.Details)
				{
					System.Console.WriteLine(item.Key + "-" + item.Value);
					itemList.Add(new MatchInfoItem { Title = item.Key, Subtitle = item.Value });
				}

				if (itemList.Count > 0)
				{
					MatchInfoAdapter adapter = new MatchInfoAdapter(ParentActivity, itemList);
					List.Adapter = adapter;

					ToggleData(true);
				}
				else
				{
					ToggleData(false);
				}
			}
			else
			{
				ToggleData(false);
			}
		}

		void ToggleData(bool available)
		{
			if (available)
			{
				List.Visibility = ViewStates.Visible;
				noData.Visibility = ViewStates.Gone;
			}
			else
			{
				List.Visibility = ViewStates.Gone;
				noData.Visibility = ViewStates.Visible;
			}
		}
	}

	/// <summary>
	/// Implements ILocationListener so the page itself can be passed to RequestLocationUpdates and
	/// receive fixes in OnLocationChanged.
	/// </summary>
	public class MatchMapPage : LinearLayout, ILocationListener
    {
        public ListView List;
        readonly LinearLayout noData;

        public Activity ParentActivity;
        LayoutInflater inflater;
        /// <summary>
        /// Kept as a field because onMapReady reads the resulting map from it.
        /// </summary>
        MyOnMapReady mapReadyCallback;
        MapView mapView;
        GoogleMap map;
        LocationManager locationManager;
        Location currentLocation;
        string locationProvider;
        /// <summary>
        /// Stays empty until getDirection finds a duration; the button is not clickable before
        /// then, so showLocation only runs on a filled URL.
        /// </summary>
        string locationUrl = string.Empty;
        /// <summary>
        /// Facility coordinates copied from the match in getInfo and used as the destination of
        /// every distance request.
        /// </summary>
        double facilityLatitude;
        double facilityLongitude;

        /// <summary>
        /// hasGPS records whether both providers were on at the last resume, hasLocation whether
        /// the facility has been placed, hasPosition whether a device fix arrived; OnResume asks
        /// for a fix only when the first two are true and the third false.
        /// </summary>
        bool hasGPS;
        bool hasLocation;
        bool hasPosition;

        /// <summary>
        /// Saved state passed on to mapView.OnCreate.
        /// </summary>
        Bundle bundle;

        LinearLayout button;
        TextView locationTitle;
        TextView locationAddress;
        TextView locationZipcode;
        TextView distanceTitle;
        TextView distanceValue;
        ProgressBar distanceLoader;

        Match match;

        AlertDialog alert;

        LinearLayout estimate;

        /// <summary>
        /// Gates map creation, location requests and all lifecycle forwarding; it is fixed for the
        /// page's lifetime once the constructor sets it.
        /// </summary>
        bool permissionSet;

        public MatchMapPage(Activity context, Bundle bundle, Match match) : base(context)
        {
            ParentActivity = context;
            inflater = LayoutInflater.From(context);
            this.bundle = bundle;
            this.match = match;
            inflater.Inflate(Resource.Layout.MatchMapPage, this);

            mapView = FindViewById<MapView>(Resource.Id.mapView);

            button = FindViewById<LinearLayout>(Resource.Id.LocationButton);
            button.SetBackgroundColor(AppUtils.GetColor(Resource.Color.MapButtonColor));
            // The handler is attached now but the button stays unclickable until a route has been
            // computed.
            button.Click += showLocation;
            button.Clickable = false;

            estimate = FindViewById<LinearLayout>(Resource.Id.EstimateLayout);

            locationTitle = FindViewById<TextView>(Resource.Id.LocationName);
            locationTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            locationAddress = FindViewById<TextView>(Resource.Id.LocationAddress);
            locationAddress.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);

            locationZipcode = FindViewById<TextView>(Resource.Id.LocationZipcode);
            locationZipcode.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);

            distanceTitle = FindViewById<TextView>(Resource.Id.DistanceTitle);
            distanceTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            distanceTitle.Text = "REISTIJD";

            distanceValue = FindViewById<TextView>(Resource.Id.DistanceValue);
            distanceValue.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            distanceLoader = FindViewById<ProgressBar>(Resource.Id.DistanceLoader);

            noData = FindViewById<LinearLayout>(Resource.Id.LayoutNoData);
            TextView lblNoData = noData.FindViewById<TextView>(Resource.Id.LblNoData);

            ImageView imgRound1 = noData.FindViewById<ImageView>(Resource.Id.ImgRound1);
            imgRound1.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.RoundColor), PorterDuff.Mode.SrcAtop);

            ImageView imgRound2 = noData.FindViewById<ImageView>(Resource.Id.ImgRound2);
            imgRound2.Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);

            lblNoData.Text = Extensions.Translate("no_data").ToUpper();
			lblNoData.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            ImageView imgData = noData.FindViewById<ImageView>(Resource.Id.ImgLogo);

			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
			{
				Picasso.With(ParentActivity)
					   .Load(AppData.Config.Logo)
					   .Into(imgData);
			}

            // Any non-empty stored value counts as enabled, whatever its content.
            if (!string.IsNullOrEmpty(AppUtils.LoadSetting(AppConstants.LOCATIONENABLED, string.Empty)))
            {
                permissionSet = true;
            }
            else
            {
                permissionSet = false;
            }

            // With the setting, the map loads asynchronously and getInfo runs later from
            // onMapReady because it needs the map; without it, map, estimate and button are
            // hidden, getInfo only fills the text fields, and locationManager stays null.
            if(permissionSet)
            {
                locationManager = (LocationManager)ParentActivity.GetSystemService(Context.LocationService);

                getMap();
            }
            else
            {
                mapView.Visibility = ViewStates.Gone;
				estimate.Visibility = ViewStates.Gone;
				button.Visibility = ViewStates.Gone;

				getInfo();
            }
        }

        void showLocation(object sender, EventArgs e)
        {
            // Opens the directions URL with a view intent, leaving the system to choose the app
            // that handles it.
            Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse(locationUrl);
            Intent mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
            ParentActivity.StartActivity(mapIntent);
        }

        /// <summary>
        /// The dialog cannot be cancelled, so the user must pick a button. The positive button
        /// opens the location source settings; on return, OnResume can retry the location request.
        /// The negative button stops the loader, shows an unavailable text and makes the estimate
        /// area tappable to reopen this dialog.
        /// </summary>
        void showDialog()
        {
            AlertDialog.Builder alertDiag = new AlertDialog.Builder(ParentActivity);
            alertDiag.SetTitle("Locatie niet beschikbaar");
            alertDiag.SetMessage("GPS Staat uit zet gps services aan om locatie te bepalen");
            alertDiag.SetCancelable(false);

            alertDiag.SetPositiveButton("Ja", delegate
            {
                Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                ParentActivity.StartActivity(intent);
            });

            alertDiag.SetNegativeButton("Nee", delegate
            {
                distanceLoader.Visibility = ViewStates.Gone;
                distanceValue.Text = "Locatie niet beschikbaar";

                // Removing before adding keeps repeated refusals from stacking several handlers,
                // which would open several dialogs per tap.
                estimate.Click -= showGpsDialog;
                estimate.Click += showGpsDialog;
            });

            alert = alertDiag.Create();

            // Skips showing the dialog when the activity is already finishing, since it would have
            // no window to attach to.
            if (!ParentActivity.IsFinishing)
            {
                alert.Show();
            }
        }

        void showGpsDialog(object sender, EventArgs e)
        {
            showDialog();
        }

        /// <summary>
        /// Returns true only when both the GPS and the network provider are enabled; either one
        /// being off counts as no location.
        /// </summary>
        bool isLocationEnabled()
        {
            if (locationManager.IsProviderEnabled(LocationManager.GpsProvider) &&
                locationManager.IsProviderEnabled(LocationManager.NetworkProvider))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the estimate, shows the loader and disables the button, then asks the first
        /// enabled provider that meets fine accuracy for updates. Min time 0 and min distance 0
        /// request fixes as often as the provider gives them; OnLocationChanged unsubscribes after
        /// the first non-null fix. With no matching provider, the dialog is shown instead.
        /// </summary>
        void getLocation()
        {
            distanceValue.Text = string.Empty;
            System.Console.WriteLine("### GETTING LOCATION...");

            distanceLoader.Visibility = ViewStates.Visible;
            button.Clickable = false;

            Criteria criteriaForLocationService = new Criteria
            {
                Accuracy = Accuracy.Fine
            };

            IList<string> acceptableLocationProviders = locationManager.GetProviders(criteriaForLocationService, true);

            // An empty string marks that no enabled provider matched the criteria.
            locationProvider = acceptableLocationProviders.Any() ? acceptableLocationProviders.First() : string.Empty;
            System.Console.WriteLine("### PROVIDER : " + locationProvider);

            if (!string.IsNullOrEmpty(this.locationProvider))
            {
                locationManager.RequestLocationUpdates(this.locationProvider, 0, 0, this);
            }
            else
            {
                System.Console.WriteLine("### SHOW ALERT FOR LOCATION PROVIDER");
                showDialog();
            }
        }

        /// <summary>
        /// A null location leaves the subscription running and hasPosition false, so a later fix
        /// can still arrive.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            currentLocation = location;
            System.Console.WriteLine("### CURRENT LOCATION : " + currentLocation);

            if (currentLocation == null)
            {
#pragma warning disable 0618
                System.Console.WriteLine("Unable to determine your location.");
#pragma warning restore 0618
                hasPosition = false;
            }
            else
            {
                getDirection(currentLocation.Latitude, currentLocation.Longitude, facilityLatitude, facilityLongitude);

                // Unsubscribing after the first usable fix means one estimate per request; a new
                // request only comes from getLocation again.
                locationManager.RemoveUpdates(this);
                hasPosition = true;
            }
        }

        /// <summary>
        /// Required by ILocationListener; provider and status changes are not acted on here.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {

        }

        public void OnProviderEnabled(string provider)
        {
         
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
           
        }

        /// <summary>
        /// Without network nothing happens. The Replace(",", ".") calls force a decimal point in
        /// the query, since ToString uses the current culture; for example 52,37 under a comma
        /// culture becomes 52.37. A thrown request or parse is turned into null data, so the method
        /// simply stops after hiding the loader.
        /// </summary>
        async void getDirection(double startLat, double startLon, double endLat, double endLon)
        {
            if (AppUtils.IsNetworkAvailable())
            {
                string url = "https://maps.googleapis.com/maps/api/distancematrix/json?origins=" + startLat.ToString().Replace(",", ".") + "," + startLon.ToString().Replace(",", ".") + "&destinations=" + endLat.ToString().Replace(",", ".") + "," + endLon.ToString().Replace(",", ".") + "&sensor=false&units=metric&mode=driving&language=nl";

                System.Console.WriteLine(url);

				// Once a position is in hand, tapping the estimate area no longer reopens the GPS
				// dialog.
				estimate.Click -= showGpsDialog;

                DistanceItem data;
                try
                {
                    data = await FetchDataAsync(url);
                }
                catch (System.Exception)
                {
                    data = null;
                }

                distanceLoader.Visibility = ViewStates.Gone;

                // Takes the first row and first element only. One origin and one destination are
                // sent, so the matrix is 1x1; a failed request or a result without a duration
                // leaves the estimate empty.
                var duration = data?.Rows.FirstOrDefault()?.Elements.FirstOrDefault()?.Duration?.Text;
                if (duration == null)
                    return;

                // For example a duration text of "25 min" is shown as "25 MIN(VANAF HUIDIGE
                // LOCATIE)", with no space before the bracket.
                distanceValue.Text = (duration + "(VANAF HUIDIGE LOCATIE)").ToUpper();

                // The directions URL uses the same start and end points as the estimate, with the
                // same decimal-point handling.
                locationUrl = "http://maps.google.com/maps?saddr=" + startLat.ToString().Replace(",", ".") + "," + startLon.ToString().Replace(",", ".") + "&daddr=" + endLat.ToString().Replace(",", ".") + "," + endLon.ToString().Replace(",", ".");

                // The button is recolored with the app color and enabled only at this point, after
                // a duration and a URL exist.
                button.SetBackgroundColor(Color.ParseColor(SybeDex.Color));
                button.Clickable = true;
            }
        }

        /// <summary>
        /// Awaits the response, then parses the JSON on a thread-pool thread via Task.Run; the
        /// using blocks dispose stream and response once DistanceItem has been built. HTTP error
        /// statuses surface as WebException from GetResponseAsync, which the caller turns into
        /// null.
        /// </summary>
        static async Task<DistanceItem> FetchDataAsync(string url)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

            using (WebResponse response = await request.GetResponseAsync())
            using (Stream stream = response.GetResponseStream())
            {
                JsonValue jsonDoc = await Task.Run(() => JsonValue.Load(stream));

                return new DistanceItem(jsonDoc);
            }
        }

        /// <summary>
        /// With a match the text fields are always filled. Only with the location setting does it
        /// move the camera to the facility at zoom 16, add a marker and start locating, which needs
        /// map to be set and is why that path runs from onMapReady.
        /// </summary>
        void getInfo()
        {
            if (match != null)
            {
                System.Console.WriteLine("### GET INFO");
                System.Console.WriteLine("### " + match.Lat + " / " + match.Lon);

				ToggleData(true);

                locationTitle.Text = match.FacilityNaam;
                locationAddress.Text = match.FacilityAdres;
                locationZipcode.Text = (match.FacilityPostcode + " " + match.FacilityStad).ToUpper();

                if (permissionSet)
                {
                    //Facility location
                    LatLng pos = new LatLng(match.Lat, match.Lon);

                    // Stored before getLocation so that any later fix has a destination to measure
                    // against.
                    facilityLatitude = match.Lat;
                    facilityLongitude = match.Lon;

                    CameraUpdate camera = CameraUpdateFactory.NewLatLngZoom(pos, 16);
                    map.AnimateCamera(camera);

                    MarkerOptions options = new MarkerOptions();
                    options.SetPosition(pos);
                    map.AddMarker(options);

                    hasLocation = true;

                    getLocation();
                }
                else
                {
                    hasLocation = false;
                }

            }
            else
            {
                System.Console.WriteLine("### CANT GET INFO");

                hasLocation = false;

                ToggleData(false);
            }
        }

        /// <summary>
        /// mapView.OnCreate must receive the saved bundle before GetMapAsync is called; the
        /// MapReady event then leads to onMapReady.
        /// </summary>
        void getMap()
        {
            System.Console.WriteLine("### CHECK MAPVIEW : " + mapView);
            System.Console.WriteLine("### CHECK BUNDLE: " + bundle);

            if (mapView != null)
            {
                System.Console.WriteLine("### GET MAP");

                mapView.OnCreate(bundle);

                mapReadyCallback = new MyOnMapReady();
                mapReadyCallback.MapReady += onMapReady;

                mapView.GetMapAsync(mapReadyCallback);
            }
            else
            {
                System.Console.WriteLine("### CANT GET MAP");
            }
        }

        /// <summary>
        /// The maps library is initialized before CameraUpdateFactory and markers are used; a
        /// missing Play Services is reported in a toast and the method carries on.
        /// </summary>
        void onMapReady(object sender, EventArgs e)
        {
            System.Console.WriteLine("### MAP READY");

            try
            {
                MapsInitializer.Initialize(ParentActivity);
            }
            catch (Android.Gms.Common.GooglePlayServicesNotAvailableException ex)
            {
                Toast.MakeText(ParentActivity, "catch google playservices not available exeption :" + ex.Message, ToastLength.Short).Show();
            }

            map = mapReadyCallback.Map;
            map.UiSettings.MyLocationButtonEnabled = false;

            // At this first OnResume, hasLocation is still false, so it only resumes the map view
            // and reads the GPS state; getInfo then starts the location request itself.
            OnResume();

            getInfo();
        }

        /// <summary>
        /// Must be called by the host. Besides resuming the map view, it retries the location
        /// request when the providers are now on, the facility is placed and no fix has arrived
        /// yet, for example after the user returns from the settings screen.
        /// </summary>
        public void OnResume()
        {
            System.Console.WriteLine("### MAPPAGE ONRESUME");

            if(permissionSet)
            {

				if (mapView != null)
				{
					mapView.OnResume();
				}

				hasGPS = isLocationEnabled();
				System.Console.WriteLine("### GPS AVAILABLE : " + hasGPS);

				if (hasGPS && hasLocation && !hasPosition)
				{
					getLocation();
				}
            }
        }

        public void OnDestroy()
        {
            System.Console.WriteLine("### MAP ONDESTROY");

            if (permissionSet && mapView != null)
            {
				mapView.OnDestroy();
            }
        }

        /// <summary>
        /// Stops location updates while paused without setting hasPosition, so the next OnResume
        /// asks again if no fix had arrived.
        /// </summary>
        public void OnPause()
        {
            System.Console.WriteLine("### MAP ONPAUSE");

            if (permissionSet)
            {
                if (mapView != null)
                {
                    mapView.OnPause();
                }

                if (locationManager != null)
                {
                    locationManager.RemoveUpdates(this);
                }
            }
        }

        public void OnLowMemory()
        {
            System.Console.WriteLine("### MAP ONLOWMEMORY");

            if (permissionSet && mapView != null)
            {
                mapView.OnLowMemory();
            }
        }

        /// <summary>
        /// Does nothing while List is null.
        /// </summary>
        void ToggleData(bool available)
        {
            if(List != null)
            {
				if (available)
				{
					List.Visibility = ViewStates.Visible;
					noData.Visibility = ViewStates.Gone;
				}
				else
				{
					List.Visibility = ViewStates.Gone;
					noData.Visibility = ViewStates.Visible;
				}
            }
        }
    }

    /// <summary>
    /// Base for the refreshable list pages. The constructor does nothing, so a subclass must call
    /// Init, which inflates the layout, hooks pull-to-refresh to the loader and starts the first
    /// load.
    /// </summary>
    public class BaseMatchPage : LinearLayout
    {
        public ScrollChildSwipeRefreshLayout FeedRefresher;
		public com.refractored.components.stickylistheaders.StickyListHeadersListView List;
        LinearLayout noData;

        public Activity ParentActivity;

        /// <summary>
        /// Loader supplied by the subclass; it runs once from Init and again on every
        /// pull-to-refresh.
        /// </summary>
        Action action;

        public string TeamId;
        public Competitie Competitie;

        LayoutInflater inflater;

        public BaseMatchPage(Activity context) : base(context)
        {
            
        }

        public void Init(Activity context, string teamId, Competitie competitie, Action action)
        {
            inflater = LayoutInflater.From(context);

            this.ParentActivity = context;
            this.TeamId = teamId;
            this.Competitie = competitie;
            this.action = action;
           
            inflater.Inflate(Resource.Layout.BaseMemberPage, this);

            this.FeedRefresher = FindViewById<ScrollChildSwipeRefreshLayout>(Resource.Id.WorkBucketsRetry);
            // The refresh spinner cycles through these colors, starting with the app color.
            this.FeedRefresher.SetColorSchemeColors(new int[] { Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.xam_orange), AppUtils.GetColor(Resource.Color.RefreshColor), AppUtils.GetColor(Resource.Color.text_gray), AppUtils.GetColor(Resource.Color.MapButtonColor) });

            context.RunOnUiThread(() =>
            {
                // The layout is measured before Refreshing is set, giving the spinner a size
                // before the first layout pass.
                this.FeedRefresher.Measure(View.MeasureSpec.Unspecified,View.MeasureSpec.Unspecified);
                this.FeedRefresher.Refreshing = true;
            });

            this.FeedRefresher.Refresh += HandleRefresh;
            // Starts the first load directly with null arguments, since the Refresh event only
            // fires when the user pulls.
            HandleRefresh(this.FeedRefresher, null);
          
			List = FindViewById<com.refractored.components.stickylistheaders.StickyListHeadersListView>(Resource.Id.MemberListView);

			noData = FindViewById<LinearLayout>(Resource.Id.LayoutNoData);
			TextView lblNoData = noData.FindViewById<TextView>(Resource.Id.LblNoData);

			ImageView imgRound1 = noData.FindViewById<ImageView>(Resource.Id.ImgRound1);
			imgRound1.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.RoundColor), PorterDuff.Mode.SrcAtop);

			ImageView imgRound2 = noData.FindViewById<ImageView>(Resource.Id.ImgRound2);
			imgRound2.Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);

			lblNoData.Text = Extensions.Translate("no_data").ToUpper();

            ImageView imgData = noData.FindViewById<ImageView>(Resource.Id.ImgLogo);

			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
			{
				Picasso.With(ParentActivity)
					   .Load(AppData.Config.Logo)
					   .Into(imgData);
			}
        }

        /// <summary>
        /// Ignores sender and arguments and just runs the subclass loader.
        /// </summary>
        void HandleRefresh(object sender, EventArgs e)
        {
            action();
        }

        /// <summary>
        /// Public so the subclasses' result callbacks can switch between list and placeholder.
        /// </summary>
        public void ToggleData(bool available)
        {
            if (available)
            {
                List.Visibility = ViewStates.Visible;
                noData.Visibility = ViewStates.Gone;
            }
            else
            {
                List.Visibility = ViewStates.Gone;
                noData.Visibility = ViewStates.Visible;
            }
        }
    }

    /// <summary>
    /// Loads the team's standings for a competition. Non-empty data builds the ranking adapter on
    /// the UI thread. Empty data, an error or a null result show the placeholder, and each of these
    /// paths also stops the spinner.
    /// </summary>
    public class PositionPage : BaseMatchPage
    {
        TeamPositionAdapter adapter;

        public PositionPage(Activity context, string teamId, Competitie competitie) : base(context)
        {
            Init(context, teamId, competitie, getData);
        }

        void getData()
        {
            System.Console.WriteLine("GETTING POSITION DATA");

            // Without a team id or a competition, no request is made.
            if (!string.IsNullOrEmpty(TeamId) && Competitie != null)
            {
                AppResult<List<Ranking>> result = AppData.GetRanking(TeamId, Competitie, false);

                if (result != null)
                {
                    result.OnSuccess(data =>
                    {
                        if (data != null && data.Count > 0)
                        {
                            // UI work is skipped once the activity is gone, because the adapter
                            // needs a live activity.
                            if (ParentActivity != null && !ParentActivity.IsFinishing)
                            {
                                System.Console.WriteLine("POSTITION DATA :" + data.Count);

                                ParentActivity.RunOnUiThread(() =>
                                {
                                    adapter = new TeamPositionAdapter(ParentActivity, data);
                                    List.Adapter = adapter;
                                    ToggleData(true);
                                    FeedRefresher.Refreshing = false;
                                });
                            }
                        }
                        else
                        {
                            ParentActivity.RunOnUiThread(() =>
                            {
                                ToggleData(false);
                                FeedRefresher.Refreshing = false;
                            });
                        }
                    });

                    result.OnError(ex =>
                    {
                        ParentActivity.RunOnUiThread(() =>
                        {
                            ToggleData(false);
                            FeedRefresher.Refreshing = false;
                        });
                    });
                }
                else
                {
                    ParentActivity.RunOnUiThread(() =>
                    {
                        ToggleData(false);
                        FeedRefresher.Refreshing = false;
                    });
                }
            }
        }
    }

    /// <summary>
    /// Loads the team's match program with the same result flow as the standings page, and opens a
    /// match detail screen when a row is tapped.
    /// </summary>
    public class ProgramPage : BaseMatchPage
    {
        TeamMatchesAdapter adapter;

        public ProgramPage(Activity context, string teamId, Competitie competitie) : base(context)
        {
            Init(context, teamId, competitie, getData);
        }

        void getData()
        {
            if (!string.IsNullOrEmpty(TeamId) && Competitie != null)
            {
                AppResult<List<MatchBase>> result = AppData.GetProgram(TeamId, Competitie, false);

                if (result != null)
                {
                    result.OnSuccess(data =>
                    {
                        if (data != null && data.Count > 0)
                        {
                            if (ParentActivity != null && !ParentActivity.IsFinishing)
                            {
                                ParentActivity.RunOnUiThread(() =>
                                {
                                    FeedRefresher.Refreshing = false;

                                    adapter = new TeamMatchesAdapter(ParentActivity, data);

                                    if (List != null)
                                    {
                                        // Removing before adding keeps each refresh from adding
                                        // another handler, which would start the detail screen
                                        // once per registration.
                                        List.ItemClick -= showMatch;
                                        List.ItemClick += showMatch;

                                        List.Adapter = adapter;
                                    }

                                    ToggleData(true);
                                });
                            }
                        }
                        else
                        {
                            ParentActivity.RunOnUiThread(() =>
                            {
                                ToggleData(false);
                                FeedRefresher.Refreshing = false;
                            });
                        }
                    });

                    result.OnError(ex =>
                    {
                        ParentActivity.RunOnUiThread(() =>
                        {
                            ToggleData(false);
                            FeedRefresher.Refreshing = false;
                        });
                    });

                }
                else
                {
                    ParentActivity.RunOnUiThread(() =>
                    {
                        ToggleData(false);
                        FeedRefresher.Refreshing = false;
                    });
                }

            }
        }

        /// <summary>
        /// Reads the tapped match from the current adapter by position and passes its match id,
        /// club team id and competition id as extras under those key names.
        /// </summary>
        void showMatch(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (adapter != null)
            {
                MatchBase match = adapter[e.Position];

                Intent intent = new Intent(ParentActivity, typeof(MatchDetailScreen));
                intent.PutExtra("matchId", match.MatchId);
                intent.PutExtra("clubTeamId", match.ClubTeamId);
                intent.PutExtra("compId", match.CompId);

				// The detail screen is started only while the hosting activity is not finishing.
				if (ParentActivity != null && !ParentActivity.IsFinishing)
				{
					ParentActivity.StartActivity(intent);
				}
            }
        }
    }
}
