/*
 * Provides a base activity with a right-side slide-out favorites menu that opens from a button or
 * by dragging a touch strip at the screen edge; it also holds FeedItem, a plain data holder. A
 * subclass calls Init after setting its content view, which wires the button and the strip, hides
 * the left button and NoDataLogo, and calls InitFavorites and LoadBanner. Widths are only known
 * once the window has focus, so OnWindowFocusChanged sizes the menu and places the strip one time.
 * OnTouch moves mainLayout with the finger and on release calls showRightMenu. showRightMenu
 * animates to the open or closed position and keeps rightMenuOut and the strip position in step.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Analytics;
using Android.Widget;
using Android.Views;
using Newtonsoft.Json;
using Android.Animation;
using Square.Picasso;
using Android.Graphics;

using RadioButton = Android.Widget.RadioButton;
using Android.Support.V7.App;

namespace SybeDex
{
	[Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ToggleFavoritesActivity : BaseFavoritesActivity, View.IOnTouchListener
	{
		RelativeLayout rightMenuButton;
		RelativeLayout leftMenuButton;
		ImageView logo;
		RelativeLayout mainLayout;
		RelativeLayout rightMenu;
		ImageView rightMenuIcon;

		/// <summary>
		/// Screen width minus the menu button width, set in OnWindowFocusChanged and zero until
		/// then.
		/// </summary>
		int rightMenuWidth;
		const int layoutSpeed = 150;
		/// <summary>
		/// True while the menu is open; it is set only by showRightMenu and read by OnTouch and
		/// toggleRightMenu.
		/// </summary>
		bool rightMenuOut;

		RelativeLayout touchAreaRight;

		float startpos;
		float move;
		/// <summary>
		/// Current translation of mainLayout during a drag, clamped between -rightMenuWidth and 0.
		/// </summary>
		float dif;
		/// <summary>
		/// Drag distance in pixels that decides whether a release opens or closes the menu.
		/// </summary>
		const int maxX = 80;

		/// <summary>
		/// Makes the size setup in OnWindowFocusChanged run only on the first focus gain.
		/// </summary>
		bool firstInit = true;

		public void Init(View view, bool bannerEnabled = true)
		{
			rightMenuButton = view.FindViewById<RelativeLayout>(Resource.Id.rightMenuButton);
			rightMenuIcon = view.FindViewById<ImageView>(Resource.Id.rightMenuIcon);
			rightMenuIcon.SetColorFilter(Color.ParseColor(SybeDex.Color), PorterDuff.Mode.SrcAtop);

			mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.MainLayout);
			rightMenu = view.FindViewById<RelativeLayout>(Resource.Id.rightMenu);
			touchAreaRight = view.FindViewById<RelativeLayout>(Resource.Id.touchAreaRight);
			// OnTouch branches on this tag.
			touchAreaRight.Tag = "right";

			rightMenuButton.Click += toggleRightMenu;
			touchAreaRight.SetOnTouchListener(this);

			leftMenuButton = view.FindViewById<RelativeLayout>(Resource.Id.leftMenuButton);
			leftMenuButton.Visibility = ViewStates.Invisible;
			leftMenuButton.Clickable = false;

			logo = view.FindViewById<ImageView>(Resource.Id.NoDataLogo);
			logo.Visibility = ViewStates.Gone;

			InitFavorites(view);
			LoadBanner(bannerEnabled);
		}

		/// <summary>
		/// Returning true for the tagged views claims the whole gesture, so the Move and Up events
		/// keep arriving at this listener.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			Console.WriteLine(e);

			switch (e.Action)
			{
				case MotionEventActions.Down:
					startpos = e.GetX();
					dif = 0;
					move = 0;
					break;
				case MotionEventActions.Move:
					move = e.GetX();
					if (v.Tag.ToString() == "right")
					{
						rightMenu.Visibility = ViewStates.Visible;
						if (!rightMenuOut)
						{
							// With the menu closed, the content follows the finger's X inside the
							// strip, so a move to -150 gives dif -150.
							dif = move;
						}
						else
						{
							// With the menu open, the content starts at -rightMenuWidth and shifts
							// by the drag. For example, width 600, startpos 20 and move 120 give
							// -600 - (20 - 120) = -500, which is 100 pixels back toward closed.
							dif = -rightMenuWidth - (startpos - move);
						}

						if (dif < -rightMenuWidth)
						{
							dif = -rightMenuWidth;
						}
						else if (dif > 0)
						{
							dif = 0;
						}
					}
					mainLayout.TranslationX = dif;
					break;
				case MotionEventActions.Up:
				case MotionEventActions.PointerUp:
					Console.WriteLine("DIF : " + dif);
					if (v.Tag.ToString() == "right")
					{
						rightMenu.Visibility = ViewStates.Visible;
						if (!rightMenuOut)
						{
							// dif is never positive after the clamp, so this tests for a drag
							// more than maxX pixels to the left.
							if (dif < -maxX)
							{
								showRightMenu(true);
							}
							else
							{
								showRightMenu(false);
							}
						}
						else if (dif < -rightMenuWidth + maxX)
						{
							showRightMenu(true);
						}
						else
						{
							showRightMenu(false);
						}
					}
					break;
			}

			if (v.Tag.ToString() == "right" || v.Tag.ToString() == "left")
			{
				return true;
			}
			return false;
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			if (hasFocus && firstInit)
			{
				Console.WriteLine("ON WINDOW FOCUS");
				// Widths are read here because views report 0 before layout. The menu fills the
				// screen except for the button's width and starts just right of the button.
				rightMenuWidth = AppUtils.GetScreenWidth(this) - rightMenuButton.Width;

				RelativeLayout.LayoutParams rightParams = new RelativeLayout.LayoutParams(rightMenuWidth, ViewGroup.LayoutParams.MatchParent);
				rightMenu.SetX(rightMenuButton.Width);
				rightMenu.LayoutParameters = rightParams;

				// Puts the touch strip flush against the right screen edge.
				touchAreaRight.TranslationX = AppUtils.GetScreenWidth(this) - touchAreaRight.Width;

				firstInit = false;
			}
		}

		/// <summary>
		/// Refreshes the favorites before opening so the menu shows current data. When opening, the
		/// strip moves to the left edge of the open menu; when closing, it returns to the screen
		/// edge.
		/// </summary>
		void showRightMenu(bool show)
		{
			rightMenu.Visibility = ViewStates.Visible;
			if (show)
			{
				RefreshFavorites();
				Animator.AnimateLayout(this, mainLayout, mainLayout.GetX(), -rightMenuWidth, AppConstants.MENUSPEED, null, null);
				rightMenuOut = true;
				touchAreaRight.TranslationX = AppUtils.GetScreenWidth(this) - rightMenuWidth - touchAreaRight.Width;
				touchAreaRight.Visibility = ViewStates.Visible;
			}
			else
			{
				Animator.AnimateLayout(this, mainLayout, mainLayout.GetX(), 0, AppConstants.MENUSPEED, null, null);
				rightMenuOut = false;
				touchAreaRight.TranslationX = AppUtils.GetScreenWidth(this) - touchAreaRight.Width;
				touchAreaRight.Visibility = ViewStates.Visible;
			}
		}

		void toggleRightMenu(object sender, EventArgs e)
		{
			if (rightMenuOut)
			{
				showRightMenu(false);
			}
			else
			{
				showRightMenu(true);
			}
		}
	}

	/// <summary>
	/// Plain data holder for one feed entry with a date, title, text, score and feed type; it has
	/// no behavior.
	/// </summary>
	public class FeedItem
	{
		public FeedItem()
		{
		}

		public DateTime Date { get; set; }
		public string Title { get; set; }
		public string Text { get; set; }

		public string Score { get; set; }

		public AppEnums.FeedType FeedType { get; set; }
	}
}
