/*
 * Lets the user pick a club from a list loaded through AppData.GetClubs, with a spinning loader
 * shown until the list arrives. Choosing a row clears the caches, stores that club's code as a
 * setting, resets the club in the data manager and closes the screen with Result.Ok. An Intent
 * extra can block the back button, so the screen can then be left only by choosing a club.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Text;
using Android.Text.Method;
using SybeDex.BL;
using SybeDex.DAL;
using System.Collections.Generic;

namespace SybeDex
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ClubSelectScreen : BaseActivity
    {
        List<DWSClub> items;
        Lsjwzh.Widget.MaterialLoadingProgressBar.CircleProgressBar loader;
        /// <summary>
        /// Read from the backenabled extra, and true when the extra is absent; when it is false,
        /// OnBackPressed does nothing.
        /// </summary>
        bool backEnabled;

        protected override void OnCreate(Bundle savedInstanceState){
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.club_select_screen);

            backEnabled = Intent.GetBooleanExtra ("backenabled", true);

            RelativeLayout header =  FindViewById<RelativeLayout>(Resource.Id.club_select_header);
            header.Visibility = ViewStates.Gone;

            RelativeLayout officialHeader =  FindViewById<RelativeLayout>(Resource.Id.main_official_header);
            officialHeader.Visibility = ViewStates.Gone;

            LinearLayout tabStrip =  FindViewById<LinearLayout>(Resource.Id.tabstrip);
            tabStrip.Visibility = ViewStates.Gone;

            TextView HeaderTitle = FindViewById<TextView> (Resource.Id.header_title);
            HeaderTitle.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            HeaderTitle.Text = "instellingen_kies_club_titel".Translate();

            ListView list = FindViewById<ListView>(Resource.Id.club_select_list);
            list.ItemClick += this.onItemClick;

            //loader
            loader = FindViewById<Lsjwzh.Widget.MaterialLoadingProgressBar.CircleProgressBar>(Resource.Id.club_select_loader);
            loader.SetColorSchemeColors(new int[] {
                AppUtils.GetColor(Resource.Color.twentyfive_gray),
                AppUtils.GetColor(Resource.Color.sibling_red),
                AppUtils.GetColor(Resource.Color.ondeck_yellow),
                AppUtils.GetColor(Resource.Color.slideview_purple)
            });

            loader.Visibility = ViewStates.Visible;

            var data = AppData.GetClubs(false);
            if (data != null)
            {
                // The success callback switches to the UI thread through RunOnUiThread before
                // touching the list and the loader. items is set in the same step as the adapter,
                // so a click can only come after items is filled.
                data.OnSuccess((clubs) =>
                {
                    RunOnUiThread(delegate
                        {
                            ClubSelectAdapter adapter = new ClubSelectAdapter(this, clubs);
                            items = clubs;

                            list.Adapter = adapter;

                            loader.Visibility = ViewStates.Gone;
                        });
                });
            }
            else
            {
                // With no data source, the loader is only hidden and the list stays empty.
                RunOnUiThread(delegate
                        {
                            loader.Visibility = ViewStates.Gone;
                        });
            }


        }

        public override void OnBackPressed()
        {
            if (backEnabled == true)
            {
                base.OnBackPressed ();
            }
        }


        void onItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            //clear cache
            DAL.DataManager.ClearMemoryCache();
            // Cached data and the viewed-conditions setting are reset before the new code is saved
            // and DataManager resets the club.
            AppData.ClearCache();

            AppUtils.SaveSetting (AppConstants.VIEWEDCONDITIONS, string.Empty);
            // The clicked position indexes items directly, matching the adapter built from the
            // same list.
            AppUtils.SaveSetting (AppConstants.CLUBCODE, items [e.Position].Code);

            DAL.DataManager.ResetClub();

            SetResult (Result.Ok);
            this.Finish ();

        }
    }
}
