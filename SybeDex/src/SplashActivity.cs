/*
 * Runs the app's start sequence before the main screen. The sequence fixes the club code from a
 * saved setting or the package id, then settles the location permissions. It then checks
 * connectivity and runs UpdateManager.Update on a pool thread. A successful update leads to
 * AppData.Init for the club, then the logo or splash image, the sponsor banners and the cache.
 * From there it opens the conditions screen, a splash banner or MainActivity. Without a club code
 * it opens the club list and, when that returns Ok, starts again from load. Each failure shows a
 * non-cancelable dialog whose button retries its own step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Runtime;
using Android.App;
using Android.OS;
using Lsjwzh.Widget.MaterialLoadingProgressBar;
using Android.Gms.Common;
using Android.Content.PM;
using Android.Graphics;
using Square.Picasso;
using SybeDex.BL;
using SybeDex.BL.Managers;
using SybeDex.DAL;
using SybeDex.DL;

using Android.Support.V4.App;
using System.IO;

namespace SybeDex
{
    /// <summary>
    /// MainLauncher makes this the screen the launcher opens; it is locked to portrait.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true, NoHistory = false)]
    public class SplashActivity : Activity
    {
        ImageView logo;
        CircleProgressBar loader;
        ImageView banner1;
        ImageView banner2;
        ImageView banner3;
        /// <summary>
        /// The three banner slots in order; loadSponsors fills slot i with sponsor i, which is why
        /// it stops at three.
        /// </summary>
        List<ImageView> banners;
        ImageView splashView;
        RelativeLayout logoView;

        /// <summary>
        /// Request code shared by the permission request and OnRequestPermissionsResult, which
        /// ignores any other code.
        /// </summary>
        int PERMISSION_ALL = 1;
        /// <summary>
        /// Both location permissions are asked for together, and hasPermissions needs every one of
        /// them granted.
        /// </summary>
        string[] permissions = new string[]{Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.splashscreen);

            System.Console.WriteLine("### SHOW SPLASH ###");

            logo = FindViewById<ImageView>(Resource.Id.splash_logo);
            loader = FindViewById<CircleProgressBar>(Resource.Id.circleprogressbar);
            loader.SetColorSchemeColors(AppUtils.GetColor(Resource.Color.loading_blue), AppUtils.GetColor(Resource.Color.loading_red), AppUtils.GetColor(Resource.Color.loading_yellow), AppUtils.GetColor(Resource.Color.loading_green));
            loader.Visibility = ViewStates.Visible;

            logoView = FindViewById<RelativeLayout>(Resource.Id.logoview);
            splashView = FindViewById<ImageView>(Resource.Id.splashview);
            // The splash image stays hidden until loadUi chooses between it and the logo view.
            splashView.Visibility = ViewStates.Gone;


            banners = new List<ImageView>();
            banner1 = FindViewById<ImageView>(Resource.Id.banner1);
            banner2 = FindViewById<ImageView>(Resource.Id.banner2);
            banner3 = FindViewById<ImageView>(Resource.Id.banner3);

            // Slots start hidden, and LoadSponsor shows only a slot that received a bitmap.
            banner1.Visibility = ViewStates.Gone;
            banner2.Visibility = ViewStates.Gone;
            banner3.Visibility = ViewStates.Gone;

            banners.Add(banner1);
            banners.Add(banner2);
            banners.Add(banner3);

            // A saved club code wins; the build stays universal when its package id is the
            // universal one. Otherwise a package id other than the universal one supplies the
            // code. With neither, the app runs as universal and the code is left as it was.
            if (!string.IsNullOrEmpty(AppUtils.LoadSetting(AppConstants.CLUBCODE, string.Empty)))
            {
                SybeDex.ClubCode = AppUtils.LoadSetting(AppConstants.CLUBCODE, string.Empty);
                // Even with a saved code, the universal package stays universal, so loadUi later
                // shows the club logo instead of the splash image.
                SybeDex.IsUniversal = AppUtils.AppIdentifier() == "nl.freed.sybedex2";
            }else if (AppUtils.AppIdentifier() != "nl.freed.sybedex2")
            {
                // Example: a package id "x.y.club_a" splits into "x", "y" and "club_a". The last
                // part becomes "club-a" and is saved, so the next start takes the first branch.
                string[] packageParts = AppUtils.AppIdentifier().Split('.');
                SybeDex.ClubCode = packageParts[packageParts.Length - 1];
                SybeDex.ClubCode = SybeDex.ClubCode.Replace('_', '-');
                AppUtils.SaveSetting(AppConstants.CLUBCODE, SybeDex.ClubCode);
                SybeDex.IsUniversal = false;
            }else
            {
                SybeDex.IsUniversal = true;
            }

            // Nothing else starts until this runs: load follows at once if the permissions are
            // held, or after the user answers the request.
            checkPermissions();
        }

        void checkPermissions()
        {
            if (hasPermissions(permissions))
            {
                // The flag is rewritten on every start, so a permission revoked since the last run
                // clears it here.
                AppUtils.SaveSetting(AppConstants.LOCATIONENABLED, "true");
                
                load();
            }
            else
            {
                AppUtils.SaveSetting(AppConstants.LOCATIONENABLED, string.Empty);
                // The answer arrives in OnRequestPermissionsResult with PERMISSION_ALL, and that
                // method calls load.
                ActivityCompat.RequestPermissions(this, permissions, PERMISSION_ALL);
            }
        }

        bool hasPermissions(string[] allPermissions)
        {
            // Before Android M (API 23) permissions are granted at install time, so everything
            // counts as granted.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M && permissions != null)
            {
                foreach (string permission in allPermissions)
                {
                    // Returns false at the first permission that is not granted.
                    if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, permission) != Android.Content.PM.Permission.Granted)
                    {
                        return false;
                    }
                }

                return true;
            }

            return true;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Only M and later get here, because below M hasPermissions reports true and no
            // request is made.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

                if (requestCode == PERMISSION_ALL)
                {
                    // Location counts as enabled only when every requested permission was granted.
                    // One granted out of two, or an interrupted request with none, stores an empty
                    // flag.
                    int count = permissions.Length;
                    int granted = 0;

                    foreach(Android.Content.PM.Permission grantResult in grantResults)
                    {
                        if(grantResult == Android.Content.PM.Permission.Granted)
                        {
                            granted++;
                        }
                    }
                        
                    System.Console.WriteLine("#PERMISSIONS : " + granted + "/" + count);

                    if (count > 0 && granted == count)
                    {
                        AppUtils.SaveSetting(AppConstants.LOCATIONENABLED, "true");
                        System.Console.WriteLine("### ON REQUEST PERMISSION GRANTED");
                    }
                    else
                    {
                        AppUtils.SaveSetting(AppConstants.LOCATIONENABLED, string.Empty);
                    }

                    // load runs whatever the answer, so a denial only clears the flag and the
                    // start goes on without location.
                    load();
                }

            }
            
        }

        void load()
        {


            System.Console.WriteLine("### CHECK NETWORK ###");
            // The reachability check and the update run off the UI thread; dialogs are shown
            // through RunOnUiThread.
            System.Threading.ThreadPool.QueueUserWorkItem(async delegate
            {
                // google.com serves only as a connectivity probe; the update is attempted only
                // when it answers.
                if (AppUtils.CheckIfHostsReachable("google.com"))
                {
                    System.Console.WriteLine("### HOST REACHABLE ###");

                    // Without a club code the update brings the tables that need no club, and
                    // updateFinished then opens the club list. Removing the handler before adding
                    // it keeps retries from attaching it twice.
                    UpdateManager.UpdateFinished -= updateFinished;
                    UpdateManager.UpdateFinished += updateFinished;
                    await UpdateManager.Update(SybeDex.ClubCode, false);
                }
                else
                {
                    System.Console.WriteLine("### HOST NOT REACHABLE SHOW ALERT ###");

                    // The builder is made here on the pool thread, but it is shown on the UI
                    // thread below.
                    var builder = new AlertDialog.Builder(this);
                    builder.SetMessage(Extensions.Translate("error_geen_verbinding"));
                    builder.SetCancelable(false);
                    // Retry repeats the whole check, which may show the same dialog again.
                    builder.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (a, b) =>
                    {
                        load();
                    });

                    RunOnUiThread(() =>
                    {
                        // Skips the dialog when the activity is already closing, because a window
                        // cannot be shown for it then.
                        if(!IsFinishing)
                            builder.Show();
                    });
                }
            });
        }

        void updateFinished(object sender, EventArgs e)
        {
            // Unsubscribing first makes each subscription fire once; a retry through load
            // subscribes again.
            UpdateManager.UpdateFinished -= updateFinished;
            var args = e as UpdateFinishedEventArgs;
            // Event args of another type, or with Success false, count as a failure.
            if (args != null && args.Success)
            {
                // StartTimer runs only after a successful update, before the UI is loaded.
                SybeDex.StartTimer();
                loadUi();
            }
            else
            {
                this.RunOnUiThread(() =>
                {
                    var builder = new AlertDialog.Builder(this);
                    builder.SetTitle(Extensions.Translate("error_onbekend"));
                    builder.SetMessage(string.Empty);
                    builder.SetCancelable(false);
                    builder.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (a, b) =>
                    {
                        // Retry goes back through load, so connectivity is checked again before
                        // the next update.
                        load();
                    });
                        
                    RunOnUiThread(() =>
                    {
                        if (!IsFinishing)
                            builder.Show();
                    });
                });
            }
        }

        void loadUi()
        {
            // An empty club code opens the club list, whose result comes back through
            // OnActivityResult with request code 1.
            if (string.IsNullOrEmpty(SybeDex.ClubCode))
            {
                loadClubScreen();
            }
            else
            {

                // A null result is handled by the last branch with a retry dialog. Otherwise both
                // callbacks move to the UI thread before touching views.
                var result = AppData.Init(SybeDex.ClubCode, true);
                if (result != null)
                {
                    result.OnSuccess((response) =>
                    {
                        RunOnUiThread(() =>
                        {
                            
                            // A false Result means the club was not accepted, and the dialog shows
                            // the response's own title and message.
                            if (response.Result)
                            {

                                Console.Write(AppData.Config.Clubnaam);
                                Console.WriteLine("CHECK LOGO : " + logo);
                              
                                // This code already runs on the UI thread, so the nested call runs
                                // at once, before loadSponsors and loadMain.
                                RunOnUiThread(() =>
                                {
                                    if (SybeDex.IsUniversal)
                                    {
                                        logoView.Visibility = ViewStates.Visible;
                                        splashView.Visibility = ViewStates.Gone;

                                        if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
                                        {
                                            // Fit and CenterInside scale the logo to the view's
                                            // bounds without cropping it.
                                            Picasso.With(this).Load(AppData.Config.Logo).Fit().CenterInside().Into(logo);
                                        }
                                    }
                                    else
                                    {
                                        logoView.Visibility = ViewStates.Gone;
                                        splashView.Visibility = ViewStates.Visible;
                                    }
                                   
                                });

                                // loadSponsors only queues the banner loads, so loadMain does not
                                // wait for them.
                                loadSponsors();
                                loadMain();
                            }
                            else
                            {
                                var builder = new AlertDialog.Builder(this);
                                builder.SetTitle(response.MessageTitle);
                                builder.SetMessage(response.Message);
                                builder.SetCancelable(false);
                                // On a rejected club the saved and the in-memory code are cleared,
                                // so loadUi opens the club list.
                                builder.SetPositiveButton(Extensions.Translate("knop_oke"), (a, b) =>
                                {
                                    AppUtils.SaveSetting(AppConstants.CLUBCODE, string.Empty);
                                    SybeDex.ClubCode = string.Empty;
                                    loadUi();
                                });

                                if (!IsFinishing)
                                    builder.Show();
                            }
                        });
                    });

                    // A failed Init retries only loadUi; the update is not run again.
                    result.OnError((e) =>
                    {
                        RunOnUiThread(() =>
                        {
                            var builder = new AlertDialog.Builder(this);
                            builder.SetTitle(Extensions.Translate("error_onbekend"));
                            builder.SetMessage(string.Empty);
                            builder.SetCancelable(false);
                            builder.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (s, b) =>
                            {
                                loadUi();
                            });

                            if (!IsFinishing)
                                builder.Show();
                        });
                    });

                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        var builder = new AlertDialog.Builder(this);
                        builder.SetTitle(Extensions.Translate("error_onbekend"));
                        builder.SetMessage(string.Empty);
                        builder.SetCancelable(false);
                        builder.SetPositiveButton(Extensions.Translate("error_opnieuw_proberen"), (a, b) =>
                        {
                            loadUi();
                        });
                        if (!IsFinishing)
                            builder.Show();
                    });
                }
            }
        }

        void loadSponsors()
        {
            // A null or empty sponsor list leaves all three slots hidden.
            if (AppData.Config.Appsponsors != null && AppData.Config.Appsponsors.Count() > 0)
            {

                // The order comes from RandomList, and the first entries take the slots.
                Sponsor[] sponsors = AppData.Config.Appsponsors.RandomList().ToArray();

                int count = sponsors.Length;
                // Example: with five sponsors count is 3 and two are left out; with two sponsors,
                // banner3 stays hidden.
                if (sponsors.Length > 3)
                    count = 3;

                Console.WriteLine("SPONSORCOUNT : " + count);
                for (int i = 0; i < count; i++)
                {
                    var sponsor = sponsors[i];
                    var img = banners[i];
                    LoadSponsor(sponsor, img);
                }
            }
        }

        public void LoadSponsor(Sponsor sponsor, ImageView img)
        {
            // Decoding and any download run on a pool thread; only the view update goes to the UI
            // thread.
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                Bitmap bmp;

                // Stored image bytes are used first, so a banner downloaded once is not fetched
                // again.
                if (sponsor.Image != null)
                {
                    bmp = Android.Graphics.BitmapFactory.DecodeByteArray(sponsor.Image, 0, sponsor.Image.Length);
                }
                else
                {
                    // A failed download leaves the slot hidden, as a failed decode does.
                    try
                    {
                        Java.Net.URL url = new Java.Net.URL(sponsor.Banner);
                        using (var stream = url.OpenConnection().InputStream)
                            bmp = Android.Graphics.BitmapFactory.DecodeStream(stream);
                    }
                    catch (Exception)
                    {
                        bmp = null;
                    }

                    if (bmp != null)
                    {
                        MemoryStream ms = new MemoryStream();
                        // PNG is lossless, so the quality argument 0 has no effect. The bytes are
                        // kept on the sponsor and saved through Database.SaveItem for later
                        // starts.
                        bmp.Compress(Bitmap.CompressFormat.Png, 0, ms);
                        byte[] imageData = ms.ToArray();

                        sponsor.Image = imageData;
                        Database.SaveItem<Sponsor>(sponsor);
                    }
                }

                RunOnUiThread(() =>
                {
                    if (bmp != null)
                    {
                        img.SetImageBitmap(bmp);
                        img.Visibility = ViewStates.Visible;
                    }
                });
            });
        }

        void loadDisclaimer()
        {
            // Uses request code 0. OnActivityResult opens MainActivity only on Result.Ok; any
            // other result leaves the splash showing.
            var intent = new Intent(this, typeof(ConditionsActivity));
            StartActivityForResult(intent, 0);
        }

        void loadClubScreen()
        {
            var intent = new Intent(this, typeof(ClubSelectScreen));
            // The club list is told that back is disabled, and returns through OnActivityResult
            // with request code 1.
            intent.PutExtra("backenabled", false);
            StartActivityForResult(intent, 1);

        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            AppUtils.Log("requestCode : " + requestCode + " resultCode : " + resultCode + "\n");

            // After the conditions screen the splash banner is not checked; the start goes
            // straight to MainActivity.
            if (requestCode == 0 && resultCode == Result.Ok)
            {
                loadMainScreen();
            }
            else if (requestCode == 1 && resultCode == Result.Ok)
            {
                // The club list saved the chosen club; the start goes on with it, its tables first.
                SybeDex.ClubCode = AppUtils.LoadSetting(AppConstants.CLUBCODE, string.Empty);
                load();
            }
        }

        void loadMainScreen()
        {
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
            // Finishing takes the splash off the back stack, so Back from MainActivity does not
            // return here.
            Finish();
        }

        /// <summary>
        /// The splash finishes here too, so that Back from the main screen does not return to it.
        /// </summary>
        void loadSplashBanner(string html)
        {
            var intent = new Intent(this, typeof(SplashBannerScreen));
            // The banner HTML travels to SplashBannerScreen as the "banner" extra.
            intent.PutExtra("banner", html);
            StartActivity(intent);
            Finish();
        }

        void loadMain()
        {

            // Config colours come without a leading "#", which is added here. Without a config
            // value the previous SybeDex.Color stays.
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Kleuren.Background1))
            {
                // Example: a Background1 of 0c60aa gives "#0c60aa", the form Color.ParseColor
                // reads on later screens.
                SybeDex.Color = "#" + AppData.Config.Kleuren.Background1;
            }

            Console.WriteLine("### COLOR IS SET TO : " + SybeDex.Color);

            // The steps below run only once the cache has been built.
            AppResult<bool> result = AppData.CreateCache();
            result.OnSuccess((response) => {

                // An empty VIEWEDCONDITIONS setting opens the conditions screen first, and the
                // banner and main-screen steps below are skipped.
                if (string.IsNullOrEmpty(AppUtils.LoadSetting(AppConstants.VIEWEDCONDITIONS, string.Empty)))
                {
                    RunOnUiThread(() =>
                    {
                        loadDisclaimer();
                    });
                    return;
                }


                // A non-empty Android splash banner is shown before the main screen; an empty one
                // leads straight to MainActivity.
                string html = AppData.ApiGetBanner(BannerType.Splash, DeviceType.Android);
                Console.WriteLine("HTML SPLASH : " + html);
                if (!string.IsNullOrEmpty(html))
                {
                    loadSplashBanner(html);
                    return;
                }

                loadMainScreen();
            });

        }

    }
}
