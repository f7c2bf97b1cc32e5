/*
 * Runs the app's main screen: a center content area that slides right to uncover a navigation menu
 * on the left, or slides left to uncover a favorites panel on the right, by button or by swipe.
 * OnCreate finds the views, wires touch and click handlers, calls InitFavorites, then setupMenu,
 * which builds the menu list and shows item 0 through setFragment. setFragment picks a fragment by
 * the item's ScreenType, hands it to switchFragment, reloads the banner and closes any open menu.
 * The menu widths used by swiping and by showLeftMenu and showRightMenu are set only in
 * OnWindowFocusChanged. The open flags, dif and currentType are shared by the touch, menu and
 * back-button code.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using SybeDex.DAL;
using Android.Webkit;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using SybeDex.BL;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Support.V4.View;
using Android.Support.V4.Content;
using Square.Picasso;

namespace SybeDex
{
	[Activity(Theme = "@style/MyTheme", ScreenOrientation=ScreenOrientation.Portrait)]
	public class MainActivity : BaseFavoritesActivity, View.IOnTouchListener
	{
		// Buttons
		RelativeLayout rightMenuButton;
		RelativeLayout leftMenuButton;
		ImageView rightMenuIcon;
		ImageView leftMenuIcon;

		// Layouts
		RelativeLayout leftMenu;
		RelativeLayout rightMenu;
		RelativeLayout mainLayout;
		/// <summary>
		/// True while that menu is shown; only showLeftMenu and showRightMenu change them, and the
		/// swipe math, the toggles and OnBackPressed branch on them.
		/// </summary>
		bool leftMenuOut = false;
		bool rightMenuOut = false;
		/// <summary>
		/// Zero until OnWindowFocusChanged sets them to the screen width minus the matching
		/// button's width, so the slid-aside content leaves a button-wide strip visible.
		/// </summary>
		int leftMenuWidth;
		int rightMenuWidth;
		const int layoutSpeed = 150;

		// Title
		TextView titleText;
		ImageView titleLogo;

		//Menu
		ListView menu;
		MenuAdapter menuAdapter;
		List<BL.MenuItem> menuItems;
		/// <summary>
		/// False until the first fragment is added; after that switchFragment replaces the fragment
		/// in the same container instead of adding another.
		/// </summary>
		bool fragmentActive = false;
		ScreenType currentType;

		//Swipe
		RelativeLayout touchAreaLeft;
		RelativeLayout touchAreaRight;
		/// <summary>
		/// startpos is the X at touch-down, move the latest X, and dif the clamped translation
		/// applied to mainLayout and tested on release.
		/// </summary>
		float startpos;
		float move;
		float dif;
		/// <summary>
		/// Drag distance in pixels that decides, on release, whether a menu snaps open or closed.
		/// </summary>
		const int maxX = 80;


		WebView banner;
		/// <summary>
		/// Makes the menu sizing in OnWindowFocusChanged run once, on the first time the window
		/// gains focus.
		/// </summary>
		bool firstInit = true;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView(Resource.Layout.Main);

			// Init layout stuff
			mainLayout = FindViewById<RelativeLayout>(Resource.Id.MainLayout);
			leftMenu = FindViewById<RelativeLayout>(Resource.Id.LeftMenu);
			rightMenu = FindViewById<RelativeLayout>(Resource.Id.RightMenu);
			RelativeLayout favoLayout = FindViewById<RelativeLayout> (Resource.Id.FavoLayout);
			banner = FindViewById<WebView>(Resource.Id.Banner);
			rightMenuButton = FindViewById<RelativeLayout> (Resource.Id.RightButton);
			leftMenuButton = FindViewById<RelativeLayout> (Resource.Id.LeftButton);
			rightMenuIcon = FindViewById<ImageView> (Resource.Id.RightIcon);
			leftMenuIcon = FindViewById<ImageView> (Resource.Id.LeftIcon);
			titleText = FindViewById<TextView> (Resource.Id.TitleText);
			titleText.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			menu = FindViewById<ListView> (Resource.Id.Menu);
			titleLogo = FindViewById<ImageView> (Resource.Id.TitleLogo);

			// The title text starts hidden; showHeaderTitle later swaps it with the logo for every
			// screen except Home.
			titleText.Visibility = ViewStates.Gone;
			touchAreaLeft = FindViewById<RelativeLayout> (Resource.Id.CenterMenu);
			// OnTouch tells the two swipe areas apart by these tags and returns false for any view
			// without one of them.
			touchAreaLeft.Tag = "left";
			touchAreaRight = FindViewById<RelativeLayout> (Resource.Id.FullScreenHolder);
			touchAreaRight.Tag = "right";

			// Set touch
			touchAreaLeft.SetOnTouchListener (this);
			touchAreaRight.SetOnTouchListener (this);

			// EventHandlers for menu toggles
			rightMenuButton.Click += toggleRightMenu;
			leftMenuButton.Click += toggleLeftMenu;

			// Version
			TextView versionText = FindViewById<TextView> (Resource.Id.Version);
			versionText.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);
			versionText.Text = String.Format (Extensions.Translate ("menu_versie"), AppUtils.GetAppVersionName (this));

			// favoLayout holds the favorites panel and the banner holder that LoadBanner hides, so
			// this must run before setupMenu reaches LoadBanner.
			InitFavorites (favoLayout);

			// Banner init
			banner.SetWebViewClient (new BannerWebViewClient ());
			banner.Settings.JavaScriptEnabled = true;
			banner.SetInitialScale (1);
			banner.Settings.LoadWithOverviewMode = true;
			banner.Settings.UseWideViewPort = true;
			banner.Settings.SetLayoutAlgorithm (WebSettings.LayoutAlgorithm.SingleColumn);
			banner.SetBackgroundColor (Color.Transparent);
			banner.Visibility = ViewStates.Gone;

			// The logo is only loaded when the config supplies a URL; otherwise titleLogo keeps
			// whatever the layout gives it.
			if (AppData.Config != null && !String.IsNullOrEmpty(AppData.Config.Logo)) {
				Picasso.With (this).Load (AppData.Config.Logo).Fit ().CenterInside ().Into (titleLogo);
			}

			// Color.ParseColor throws on a string it cannot parse, so SybeDex.Color must be a
			// valid color string here.
			setColors ();
			setupMenu ();
		}

		/// <summary>
		/// Restarts the splash screen with the given code as an extra and finishes this activity so
		/// Back cannot return to the old club's screen.
		/// </summary>
		public void SwitchClub(string code) {
			Intent switchIntent = new Intent (this, typeof(SplashActivity));
			switchIntent.PutExtra ("code", code);
			StartActivity (switchIntent);
			this.Finish ();
		}

		private void setColors(){
			leftMenuIcon.SetColorFilter (Color.ParseColor (SybeDex.Color), PorterDuff.Mode.SrcAtop);
			rightMenuIcon.SetColorFilter (Color.ParseColor (SybeDex.Color), PorterDuff.Mode.SrcAtop);
			titleText.SetTextColor (Color.ParseColor (SybeDex.Color));
		}

		/// <summary>
		/// Item 0 is treated as the home screen; it is shown without animation because no menu is
		/// open at startup.
		/// </summary>
		private void setHome(){
			if (menuItems.Count > 0) {
				setFragment (0, false);
			}
		}

		private void setupMenu(){
			// GetMenuItems may return null, in which case no adapter is set and no screen is
			// shown. In the universal build a settings entry is appended as the last item.
			menuItems = DataManager.GetMenuItems ();

			if (SybeDex.IsUniversal && menuItems != null) {
				menuItems.Add (new BL.MenuItem {
					Titel = Extensions.Translate ("menu_instellingen"),
					Id = AppConstants.SETTINGSID
				});
			}

			if (menuItems != null) {
				menuAdapter = new MenuAdapter (this, menuItems);
				menu.Adapter = menuAdapter;
				menuAdapter.Select (0, true);
				menu.ItemClick += onMenuItemClick;
				setHome ();

			}
		}

		/// <summary>
		/// Request code 1 is the one OnActivityResult checks for.
		/// </summary>
		private void loadClubScreen(){
			Intent clubsIntent = new Intent (this, typeof(ClubSelectScreen));
			clubsIntent.PutExtra ("backenabled", true);
			StartActivityForResult (clubsIntent, 1);
		}

		protected override void OnActivityResult (int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
		{
			// Only an Ok result from the club screen restarts the app at the splash screen;
			// cancelling leaves the current screen as it was.
			if (requestCode == 1 && resultCode == Result.Ok) {
				StartActivity (typeof(SplashActivity));
				this.Finish ();
			}
		}

		private void onMenuItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e){
			// The settings entry opens the club picker without changing the menu selection or the
			// shown fragment.
			if (menuItems [e.Position].Id == AppConstants.SETTINGSID) {
				loadClubScreen ();
			} else {
				menuAdapter.Select (e.Position, true);
				setFragment (e.Position);
			}
		}
			
		/// <summary>
		/// Sets the header, switches the fragment for the item at position, reloads the banner and,
		/// when animate is true, closes whichever menu is open. The Share item keeps the previous
		/// title and fragment, starts a share intent and moves the highlight back to item 0.
		/// </summary>
		private void setFragment(int position, bool animate = true){
			BL.MenuItem item = menuItems [position];

			if (item.Type != ScreenType.ShareMenu) {
				titleText.Text = item.Titel;

				if (item.Type == ScreenType.Home) {
					showHeaderTitle (false);
				} else {
					showHeaderTitle (true);
				}
			}

			switch (item.Type) {
			case ScreenType.Home:
				switchFragment (item.Type, new HomeFragment ());
				break;
			case ScreenType.News:
				Bundle news = new Bundle ();
				news.PutBoolean ("media", false);
				switchFragment (item.Type, new FeedFragment (), news);
				break;
			case ScreenType.Teams:
				switchFragment (item.Type, new TeamsFragment ());
				break;
			case ScreenType.Photos:
				Bundle photos = new Bundle ();
				photos.PutBoolean ("media", true);
				switchFragment (item.Type, new FeedFragment (), photos);
				break;
			case ScreenType.ShareMenu:
				share ();
				menuAdapter.Select (0, false);
				AppUtils.Track ("Share");
				break;
			case ScreenType.Sponsors:
				switchFragment (item.Type, new PagesFragment ());
				break;
			case ScreenType.More:
				// A More item with exactly one page shows that page's HTML directly; with zero or
				// several pages MoreFragment gets the item id instead.
				if (item.Paginas.Count == 1) {
					Bundle p = new Bundle ();
					p.PutString ("html", item.Paginas [0].Html);
					switchFragment (item.Type, new HtmlFragment (), p);
				} else {
					Bundle p = new Bundle ();
					p.PutString ("id", item.Id);
					switchFragment (item.Type, new MoreFragment (), p);
				}
				break;
			}

			// Runs for every selection, including Share, so the banner is refreshed even when the
			// fragment does not change.
			LoadBanner ();

			// setHome passes false at startup, so nothing is closed then; every other call closes
			// the open menu after switching.
			if (animate) {
				if (leftMenuOut == true) {
					showLeftMenu (false);
				} 

				if (rightMenuOut == true) {
					showRightMenu (false);
				}
			}
		}

		/// <summary>
		/// Sends the configured share text as plain text through ActionSend; does nothing when no
		/// config is loaded.
		/// </summary>
		internal void share(){
			if (AppData.Config != null) {
				// share app
				Intent shareIntent = new Intent();
				shareIntent.SetAction (Intent.ActionSend);
				shareIntent.PutExtra(Intent.ExtraText, AppData.Config.ShareTwitter);
				shareIntent.SetType ("text/plain");
				StartActivity (shareIntent);
			}
		}

		private void showHeaderTitle(bool show){
			if (show) {
				titleText.Visibility = ViewStates.Visible;
				titleLogo.Visibility = ViewStates.Gone;
			} else {
				titleText.Visibility = ViewStates.Gone;
				titleLogo.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Down records the start X, Move drags mainLayout live by the clamped dif, and Up or
		/// PointerUp snaps the menu open or closed against maxX. Example with a 600 px left menu:
		/// closed, a finger at X 50 gives dif 50, and release closes since 50 is not over 80; open,
		/// start 300 and move 100 give dif 600 - 200 = 400, and release closes since 400 is not
		/// over 520.
		/// </summary>
		public bool OnTouch (View v, MotionEvent e)
		{
			Console.WriteLine (e);

			switch(e.Action)
			{
			case MotionEventActions.Down:
				startpos = e.GetX();
				dif = 0;
				move = 0;
				break;
			case MotionEventActions.Move:
				move = e.GetX ();

				// For a closed menu dif is the finger's absolute X within the touch area, not the
				// distance from startpos.
				if (v.Tag.ToString () == "left") {
					leftMenu.Visibility = ViewStates.Visible;
					rightMenu.Visibility = ViewStates.Gone;

					if (leftMenuOut == false) {
						dif = move;
					} else {
						dif = leftMenuWidth - (startpos - move);
					}

					// Min and max
					if (dif < 0) {
						dif = 0;
					} else if (dif > leftMenuWidth) {
						dif = leftMenuWidth;
					}
				} else if (v.Tag.ToString () == "right") {
					leftMenu.Visibility = ViewStates.Gone;
					rightMenu.Visibility = ViewStates.Visible;

					// A closed right menu only gets a negative dif once the finger passes left of
					// the strip's own left edge, where GetX turns negative; for example X -100
					// gives dif -100, and release then opens the menu since -100 < -80.
					if (rightMenuOut == false) {
						dif = move;
					} else {
						// Dragging right from an open state moves dif toward 0; for example width
						// 600, start 10 and move 300 give -600 + 290 = -310, which is above -520,
						// so release closes the menu.
						dif = -rightMenuWidth - (startpos - move);
					}

					// Min and max
					if (dif < -rightMenuWidth) {
						dif = -rightMenuWidth;
					} else if (dif > 0) {
						dif = 0;
					}
				}

				mainLayout.TranslationX = dif;
				break;
			case MotionEventActions.Up:
			case MotionEventActions.PointerUp:
				Console.WriteLine ("DIF : " + dif);

				if (v.Tag.ToString () == "left") {
					leftMenu.Visibility = ViewStates.Visible;
					rightMenu.Visibility = ViewStates.Gone;

					if (leftMenuOut == false) {
						if (dif > maxX) {
							showLeftMenu (true);
						} else {
							showLeftMenu (false);
						}
					} else {
						if (dif > leftMenuWidth - maxX) {
							showLeftMenu (true);
						} else {
							showLeftMenu (false);
						}
					}
				} else if (v.Tag.ToString () == "right") {
					leftMenu.Visibility = ViewStates.Gone;
					rightMenu.Visibility = ViewStates.Visible;

					if (rightMenuOut == false) {
						if (dif < -maxX) {
							showRightMenu (true);
						} else {
							showRightMenu (false);
						}
					} else {
						if (dif < -rightMenuWidth + maxX) {
							showRightMenu (true);
						} else {
							showRightMenu (false);
						}
					}
				}
				break;
			}
			// Returning true for the tagged areas claims the gesture, so Android keeps sending
			// them the Move and Up events that follow Down.
			if (v.Tag.ToString () == "right" || v.Tag.ToString () == "left") {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Switches the content only when the type differs from the current one or is More, whose
		/// items each show their own pages. It adds the first fragment and replaces later ones,
		/// tracks the fragment's Java class name, and records currentType after Commit.
		/// </summary>
		private void switchFragment(ScreenType type, Fragment fragment, Bundle bundle = null, bool addToStack = false){
			// A screen of the same type as the current one is not replaced, except for More, whose
			// items each show their own pages.
			if (type != currentType || type == ScreenType.More) {
				Console.WriteLine ("TYPE :" + fragment.GetType ());
				FragmentTransaction ft = FragmentManager.BeginTransaction ();

				if (bundle != null) {
					fragment.Arguments = bundle;
				}

				if (fragmentActive == false) {
					ft.Add (Resource.Id.FragmentContent, fragment);
					fragmentActive = true;
				} else {
					ft.Replace (Resource.Id.FragmentContent, fragment);
				}
				if (addToStack) {
					ft.AddToBackStack(null);
				}

				// Java's Class.toString prefixes the name with "class ", which is stripped before
				// tracking.
				String name = fragment.Class.ToString ().Replace ("class ", string.Empty);
				Console.WriteLine (name);
				AppUtils.Track (name);

				ft.Commit();
				currentType = type;
			}
		}

		/// <summary>
		/// Back first closes an open menu, then returns a non-home screen to item 0, and only on
		/// Home leaves the activity. With an empty menu list on a non-home screen it does nothing.
		/// </summary>
		public override void OnBackPressed ()
		{
			if (leftMenuOut == true) {
				toggleLeftMenu (null, null);
			} else if (rightMenuOut == true) {
				toggleRightMenu (null, null);
			} else {
				if (currentType == ScreenType.Home) {
					base.OnBackPressed ();
				} else {
					if (menuItems != null && menuItems.Count > 0) {
						setFragment (0);
					}
				}
			}

		}

		/// <summary>
		/// View widths are zero until layout has run, which is why the menu widths are computed
		/// here rather than in OnCreate.
		/// </summary>
		public override void OnWindowFocusChanged (bool hasFocus)
		{
			if (hasFocus && firstInit == true) {
				Console.WriteLine ("ON WINDOW FOCUS");
				leftMenuWidth = AppUtils.GetScreenWidth (this) - leftMenuButton.Width;
				rightMenuWidth = AppUtils.GetScreenWidth (this) - rightMenuButton.Width;
				RelativeLayout.LayoutParams leftMenuParams = new RelativeLayout.LayoutParams (leftMenuWidth, RelativeLayout.LayoutParams.MatchParent);
				RelativeLayout.LayoutParams rightMenuParams = new RelativeLayout.LayoutParams (rightMenuWidth, RelativeLayout.LayoutParams.MatchParent);

				// The right menu starts a button's width from the left edge, filling the area the
				// content uncovers when it slides left by rightMenuWidth.
				rightMenu.SetX (rightMenuButton.Width);
				rightMenu.LayoutParameters = rightMenuParams;
				leftMenu.LayoutParameters = leftMenuParams;

				// Puts the right swipe strip at the right screen edge.
				touchAreaRight.TranslationX = AppUtils.GetScreenWidth (this)-touchAreaRight.Width;

				firstInit = false;
			}
		}

		/// <summary>
		/// Animates from the current X, so a release mid-swipe continues from where the finger left
		/// the content. When open, the left touch area moves with the content to stay over its
		/// visible strip, and the right one is hidden.
		/// </summary>
		private void showLeftMenu(bool show){
			leftMenu.Visibility = ViewStates.Visible;
			rightMenu.Visibility = ViewStates.Gone;
			if (show) {
				Animator.AnimateLayout (this, mainLayout, mainLayout.GetX (), leftMenuWidth, AppConstants.MENUSPEED);
				leftMenuOut = true;
				touchAreaLeft.TranslationX = leftMenuWidth;
				touchAreaLeft.Visibility = ViewStates.Visible;
				touchAreaRight.Visibility = ViewStates.Gone;
			} else {
				Animator.AnimateLayout (this, mainLayout, mainLayout.GetX (), 0, AppConstants.MENUSPEED);
				leftMenuOut = false;
				touchAreaLeft.TranslationX = 0;
				touchAreaLeft.Visibility = ViewStates.Visible;
				touchAreaRight.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Refreshes the favorites before opening. Open, the strip sits at screen width minus menu
		/// width minus strip width; for example 720 - 600 - 40 = 80, just left of the content's new
		/// right edge at 120.
		/// </summary>
		private void showRightMenu(bool show){
			leftMenu.Visibility = ViewStates.Gone;
			rightMenu.Visibility = ViewStates.Visible;
			if (show) {
				RefreshFavorites ();
				Animator.AnimateLayout (this, mainLayout, mainLayout.GetX (), -rightMenuWidth, AppConstants.MENUSPEED);
				rightMenuOut = true;
				touchAreaRight.TranslationX = AppUtils.GetScreenWidth (this) - rightMenuWidth - touchAreaRight.Width;
				touchAreaLeft.Visibility = ViewStates.Gone;
				touchAreaRight.Visibility = ViewStates.Visible;
			} else {
				Animator.AnimateLayout (this, mainLayout, mainLayout.GetX (), 0, AppConstants.MENUSPEED);
				rightMenuOut = false;
				touchAreaRight.TranslationX = AppUtils.GetScreenWidth (this) - touchAreaRight.Width;
				touchAreaLeft.Visibility = ViewStates.Visible;
				touchAreaRight.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Also called from OnBackPressed with null arguments, which these handlers never read.
		/// </summary>
		private void toggleLeftMenu(object sender, EventArgs e){
			if(leftMenuOut == true){
				showLeftMenu (false);
			}else{
				showLeftMenu (true);
			}
		}

		private void toggleRightMenu(object sender, EventArgs e){
			if (rightMenuOut == true) {
				showRightMenu (false);
			} else {
				showRightMenu (true);
			}
		}
	}

	/// <summary>
	/// Supplies the favorites panel shown in the right menu: a two-tab pager of match results and
	/// schedules, an add menu listing teams whose taps toggle favorites, and the header banner.
	/// InitFavorites must run before LoadBanner or RefreshFavorites, since it finds the views and
	/// creates the pager adapter they use.
	/// </summary>
	[Activity(Theme = "@style/MyTheme", ScreenOrientation=ScreenOrientation.Portrait)]
	public class BaseFavoritesActivity : BaseActivity{
		FavoPagerAdapter favoPagerAdapter;
		ViewPager favoPager;
		PagerSlidingTabStrip favoIndicator;

		RelativeLayout addMenuButton;
		ImageView addMenuIcon;
		bool isAddMenuOut = false;
		/// <summary>
		/// Rebuilt on every toggle; FillAfter keeps the icon at its final angle after the animation
		/// ends.
		/// </summary>
		RotateAnimation anim;

		LinearLayout favoMenu;
		TextView addFavoTitle;
		ListView addFavoList;
		List<FavoTabItem> favoTabItems;
		List<Team> addFavoItems;
		Lsjwzh.Widget.MaterialLoadingProgressBar.CircleProgressBar addFavoLoader;

		WebView banner;
		LinearLayout bannerHolder;

		// Banner
		public void LoadBanner(bool bannerEnabled = true){
			// With banners enabled, the banner is requested and its HTML loaded once the result
			// succeeds; showBanner is run on the UI thread. A null result or bannerEnabled false
			// hides the banner holder instead.
			if (bannerEnabled) {
				AppResult<string> result = AppData.GetBanner (BannerType.Header, DeviceType.Android); 

				if (result != null) {
					result.OnSuccess ((data) => {
						RunOnUiThread (() => {
							RunOnUiThread (() => {
								showBanner (data);        
							});
						});
					});
				}else{
					RunOnUiThread (() => {
						bannerHolder.Visibility = ViewStates.Gone;
					});
				}
			}else{
				RunOnUiThread (() => {
					bannerHolder.Visibility = ViewStates.Gone;
				});
			}

		}

		/// <summary>
		/// A null base URL loads the HTML as UTF-8 text with no page address to resolve relative
		/// links against.
		/// </summary>
		private void showBanner(string html){
			banner.LoadDataWithBaseURL (null, html, "text/html", "utf-8", null);
		}


		public void InitFavorites(View view){

			// Views are looked up inside the given view, not the whole activity, so it must
			// contain all of these ids.
			addMenuButton = view.FindViewById<RelativeLayout>(Resource.Id.AddButton);
			addMenuIcon = view.FindViewById<ImageView>(Resource.Id.AddIcon);
			addMenuButton.Click += toggleAddMenu;

			TextView favoTitle = view.FindViewById<TextView>(Resource.Id.FavorietenTitles);
			favoTitle.Text = Extensions.Translate ("favorieten_title").ToUpper (); 
			favoTitle.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			favoPager = view.FindViewById<ViewPager> (Resource.Id.FavorietenPager);

			favoIndicator = view.FindViewById<PagerSlidingTabStrip> (Resource.Id.FavorietenTabs);
			favoIndicator.SetBackgroundColor (Color.ParseColor ("#000000"));
			// Tab text size is given as 10 dp converted to pixels.
			favoIndicator.TabTextSize = AppUtils.DpToPx (10);
			favoIndicator.IndicatorColor = Color.ParseColor(SybeDex.Color);
			favoIndicator.ShouldExpand = true;
			favoIndicator.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);

			favoMenu = view.FindViewById<LinearLayout> (Resource.Id.FavorietenMenu);
			addFavoList = view.FindViewById<ListView> (Resource.Id.FavorietenMenuList);
			addFavoLoader = view.FindViewById<Lsjwzh.Widget.MaterialLoadingProgressBar.CircleProgressBar> (Resource.Id.FavoTeamsLoader);
			addFavoLoader.SetColorSchemeColors (Color.ParseColor (SybeDex.Color), AppUtils.GetColor (Resource.Color.light_blue_first), AppUtils.GetColor (Resource.Color.orange_first), AppUtils.GetColor (Resource.Color.red_first), AppUtils.GetColor (Resource.Color.dark_green_first));
			addFavoLoader.Visibility = ViewStates.Visible;

			addFavoTitle = view.FindViewById<TextView> (Resource.Id.FavorietenMenuTitles);
			addFavoTitle.Text = Extensions.Translate ("favorieten_select").ToUpper ();
			addFavoTitle.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			addMenuButton = view.FindViewById<RelativeLayout> (Resource.Id.AddButton);
			addMenuIcon = view.FindViewById<ImageView>(Resource.Id.AddIcon);
			// Removing before adding leaves toggleAddMenu attached once, after the subscription
			// made at the top of this method.
			addMenuButton.Click -= toggleAddMenu;
			addMenuButton.Click += toggleAddMenu;

			// setFavorites needs favoPager and favoIndicator, and setTeams needs addFavoList and
			// addFavoLoader, so both run after the lookups above.
			setFavorites ();
			setTeams ();


			bannerHolder = view.FindViewById<LinearLayout> (Resource.Id.BannerHolder);
			banner = view.FindViewById<WebView>(Resource.Id.Banner);
			banner.Settings.JavaScriptEnabled = true;
			banner.SetWebViewClient (new BannerWebViewClient());
			banner.SetInitialScale (1);
			banner.Settings.LoadWithOverviewMode = true;
			banner.Settings.UseWideViewPort = true;
			banner.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
			banner.Settings.SetLayoutAlgorithm (WebSettings.LayoutAlgorithm.SingleColumn);
			banner.Settings.JavaScriptEnabled = true;
			banner.SetBackgroundColor (Color.Transparent);
			banner.Visibility = ViewStates.Gone;
		}

		public void RefreshFavorites(){
			// The adapter is null until setFavorites has run.
			if (favoPagerAdapter != null) {
				favoPagerAdapter.NotifyDataSetChanged ();
			}
		}

		/// <summary>
		/// Opening shows the team list and turns the add icon 45 degrees; closing hides it, turns
		/// the icon back, and notifies the pager so favorites toggled meanwhile show up in the
		/// tabs.
		/// </summary>
		private void toggleAddMenu(object sender, EventArgs e){
			Console.WriteLine ("FAVO IS MENU OUT : " + isAddMenuOut);

			if (isAddMenuOut == false) {
				anim = new RotateAnimation (0, 45, Dimension.RelativeToSelf, 0.5f, 
					Dimension.RelativeToSelf, 0.5f);
				anim.Interpolator = new LinearInterpolator ();
				anim.Duration = 200;
				anim.RepeatCount = 0;
				anim.FillEnabled = true;
				anim.FillAfter = true;
				favoMenu.Visibility = ViewStates.Visible;
				isAddMenuOut = true;
			} else {
				favoPagerAdapter.NotifyDataSetChanged ();
				anim = new RotateAnimation (45, 0, Dimension.RelativeToSelf, 0.5f, 
					Dimension.RelativeToSelf, 0.5f);
				anim.Interpolator = new LinearInterpolator ();
				anim.Duration = 200;
				anim.RepeatCount = 0;
				anim.FillEnabled = true;
				anim.FillAfter = true;
				favoMenu.Visibility = ViewStates.Gone;
				isAddMenuOut = false;
			}
			addMenuIcon.StartAnimation (anim);
		}

		/// <summary>
		/// Builds the two tabs, results then schedule, and binds the tab strip to the pager.
		/// </summary>
		private void setFavorites(){
			favoTabItems = new List<FavoTabItem> ();
			favoTabItems.Add (new FavoTabItem { 
				Title = Extensions.Translate ("cluboverzicht_tab_uitslagen"),
				Type = MatchState.Result
			});
			favoTabItems.Add (new FavoTabItem { 
				Title = Extensions.Translate ("cluboverzicht_tab_programma"),
				Type = MatchState.Schedule
			});
			favoPagerAdapter = new FavoPagerAdapter (this, favoTabItems);
			favoPager.Adapter = favoPagerAdapter;
			favoIndicator.SetViewPager (favoPager);
			favoPager.PageSelected += onPageSelected;
		}

		/// <summary>
		/// Requests teams with an empty category string. The loader stays visible until the data
		/// arrives, and stays visible if the result is null.
		/// </summary>
		private void setTeams(){
			addFavoLoader.Visibility = ViewStates.Visible;
			AppResult<List<Team>> result = AppData.GetTeamsCategorie (string.Empty);

			if (result != null) {
				addFavoItems = new List<Team> ();

				result.OnSuccess ((data) => {
					RunOnUiThread (() => {
						foreach (Team t in data) {
							addFavoItems.Add (t);
						}
						TeamsAdapter adapter = new TeamsAdapter (this, addFavoItems, true);
						addFavoList.Adapter = adapter;
						// Removing before adding keeps a single click handler on the list if this
						// callback runs more than once.
						addFavoList.ItemClick -= toggleFavorite;
						addFavoList.ItemClick += toggleFavorite;
						addFavoLoader.Visibility = ViewStates.Gone;
					});
				});
			}
		}

		/// <summary>
		/// Finds the tapped team through the list's own adapter, toggles its favorite state in
		/// DataManager, then redraws the list to show the new state.
		/// </summary>
		static void toggleFavorite(Object sender, AdapterView.ItemClickEventArgs e) {
			Console.WriteLine ("Sender : " + sender);
			ListView listView = sender as ListView;
			TeamsAdapter adapter = listView.Adapter as TeamsAdapter;
			DataManager.FavoriteToggle (adapter[e.Position].TeamId);
			adapter.NotifyDataSetChanged ();
		}
					
		void onPageSelected(Object sender, ViewPager.PageSelectedEventArgs e) {
		}

		private class LoadListener:Java.Lang.Object{
			public LoadListener(){
			}

			public void ProcessHTML(string html){
				System.Console.WriteLine ("result" + html);
			}
		}
	}
}
