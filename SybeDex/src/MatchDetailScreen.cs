/*
 * Shows one match. The ids passed in the intent drive a background load through AppData.GetMatch.
 * Once that load succeeds, the UI thread fills the share text, the score pager (through
 * ScoreBuilder) and the three-tab match pager; until then the loader spins and the share button
 * does nothing. ShowOptions opens a dialog whose choices start the camera or a gallery picker, and
 * OnActivityResult turns the resulting file into a base64 MediaFile sent off the UI thread. The
 * file field links the start of a capture to its result and is kept across recreation through the
 * saved instance state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.SAL;
using Lsjwzh.Widget.MaterialLoadingProgressBar;
using Square.Picasso;
using Java.IO;
using Console = System.Console;

namespace SybeDex
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class MatchDetailScreen : BaseActivity
    {
        /// <summary>
        /// Null until the background load succeeds; OnActivityResult fetches the match again if it
        /// is still null.
        /// </summary>
        private Match match;
        private CircleProgressBar matchLoader;

        private List<MatchTabItem> tabItems;
        private MatchPagerAdapter pagerAdapter;

        private TextView titleText;
        private ViewPager pager;
        private PagerSlidingTabStrip indicator;
        /// <summary>
        /// The saved state from OnCreate, or an empty bundle on a fresh start, handed to
        /// MatchPagerAdapter in showPages.
        /// </summary>
        private Bundle bundle;

        private ViewPager scorePager;
        private LinePageIndicator scoreIndicator;
        private ScorePagerAdapter scorePagerAdapter;

        private string matchId, clubTeamId, compId;
        private string shareText = string.Empty;

        /// <summary>
        /// Dialog entries whose order must match the indices handled in onOptionSelected: 0
        /// takePhoto, 1 selectPhoto, 2 takeVideo, 3 selectVideo.
        /// </summary>
        private string[] options;

        /// <summary>
        /// Target or source of the current capture or pick. It is set before the camera starts,
        /// read again in OnActivityResult and stored by OnSaveInstanceState.
        /// </summary>
        private File file;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (savedInstanceState != null)		
            {
                bundle = savedInstanceState;
            }

            else
            {
                bundle = new Bundle();
            }

            Console.WriteLine("### MATCH DETAIL INIT BUNDLE : " + savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.screen_match);

            options = new string[]{"maak foto".ToUpper(),"kies bestaande foto".ToUpper(), "maak video".ToUpper(), "kies bestaande video".ToUpper()};

            // MATCH SHARE BUTTON
            FindViewById<RelativeLayout>(Resource.Id.match_c_loader).Visibility = ViewStates.Gone;
            FindViewById<RelativeLayout>(Resource.Id.match_media_loader_container).Visibility = ViewStates.Gone;

            RelativeLayout shareButton = FindViewById<RelativeLayout>(Resource.Id.match_share);
            shareButton.Visibility = ViewStates.Visible;

            ImageView shareIcon = FindViewById<ImageView>(Resource.Id.icon_share);
            shareIcon.SetColorFilter(AppUtils.GetColor(Resource.Color.darkgray), PorterDuff.Mode.SrcAtop);
           
            shareButton.Click += shareMatch;

            // Get data from intent
            matchId = Intent.GetStringExtra("matchId");
            clubTeamId = Intent.GetStringExtra("clubTeamId");
            compId = Intent.GetStringExtra("compId");

            titleText = FindViewById<TextView> (Resource.Id.match_titel);
            titleText.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
            titleText.SetTextColor (Color.ParseColor(SybeDex.Color));

			titleText.Text = "match_titel".Translate();  

			FindViewById<RelativeLayout> (Resource.Id.mypanel).SetBackgroundColor(Color.ParseColor(SybeDex.Color)); 

            // CLUB LOGO
            ImageView clubLogo = FindViewById<ImageView> (Resource.Id.clublogo);

            if (AppData.Config != null && !string.IsNullOrEmpty (AppData.Config.Logo))
            {
                Picasso.With (this).Load (AppData.Config.Logo).Into (clubLogo);
            }

			pager = FindViewById<ViewPager> (Resource.Id.match_pager);   
			indicator = FindViewById<PagerSlidingTabStrip> (Resource.Id.match_pager_indicator);   

            indicator.SetBackgroundColor (Color.ParseColor("#444444"));
            indicator.TabTextSize = AppUtils.DpToPx(10);
            indicator.IndicatorColor = Color.ParseColor (SybeDex.Color);
            indicator.ShouldExpand = true;
            indicator.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);	

            matchLoader = FindViewById<CircleProgressBar> (Resource.Id.match_loader);
            matchLoader.SetColorSchemeColors(Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.red), AppUtils.GetColor(Resource.Color.orange), AppUtils.GetColor(Resource.Color.yellow), AppUtils.GetColor(Resource.Color.green));
            // The loader stays visible until scoreBuilderCompleted reports success, so a null or
            // failed load leaves it spinning.
            matchLoader.Visibility = ViewStates.Visible;

            scorePager = FindViewById<ViewPager> (Resource.Id.score_pager);
			scoreIndicator = FindViewById<LinePageIndicator> (Resource.Id.score_indicator);

			getData ();
        }

        /// <summary>
        /// Runs GetMatch on a worker thread; a null result means no callback, and the screen stays
        /// in its loading state. The OnSuccess handler switches to the UI thread before touching
        /// any views.
        /// </summary>
        private async void getData()
        {

            await Task.Run (() => 
                {

                    var matchResult = AppData.GetMatch (matchId, clubTeamId, compId);

                    if (matchResult != null) 
                    {
                        matchResult.OnSuccess (data => 
                            {
                                match = data;

                                // ScoreBuilder takes a list, so the single match is wrapped in
                                // one.
                                var matches = new List<Match> ();
                                matches.Add (match);

                                base.RunOnUiThread (() => 
                                    {

                                        shareText = match.ShareMatchText;
                                        showScore (matches);
                                        showPages ();

                                    });

                            });
                    }

                });

        }

        /// <summary>
        /// The cancel button also routes to onOptionSelected; its negative Which value falls into
        /// the default case and does nothing.
        /// </summary>
        public void ShowOptions()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);

            builder.SetTitle("Media toevoegen");

            builder.SetItems(options, onOptionSelected);

            builder.SetNegativeButton("Annuleren".ToUpper(), onOptionSelected);

            var alert = builder.Create();
            alert.Show();


        }

        private void onOptionSelected(object sender, DialogClickEventArgs e)
        {
            switch (e.Which)
            {
                case 0:
                    takePhoto();
                    break;

                case 1:
                    selectPhoto();
                    break;

                case 2:
                    takeVideo();
                    break;

                case 3:
                    selectVideo();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// SetAction replaces the action given to the constructor, so this is a plain get-content
        /// request for any image type; the chooser's answer returns in OnActivityResult under
        /// SELECTPHOTO.
        /// </summary>
        private void selectPhoto()
        {
            var intent = new Intent("android.intent.extra.album");
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);

            StartActivityForResult(Intent.CreateChooser(intent, "Kies uit galerie..."), AppConstants.SELECTPHOTO);
        }

		/// <summary>
		/// Same as selectPhoto but for video types, answered under SELECTVIDEO.
		/// </summary>
		private void selectVideo()
		{
			var intent = new Intent("android.intent.extra.album");
			intent.SetType("video/*");
			intent.SetAction(Intent.ActionGetContent);

			StartActivityForResult(Intent.CreateChooser(intent, "Kies uit galerie..."), AppConstants.SELECTVIDEO);
		}

		/// <summary>
		/// Starts a recording only if some app can handle the intent and an output file could be
		/// created. The recorder writes into that file, so OnActivityResult reads the field rather
		/// than the returned intent.
		/// </summary>
		private void takeVideo()
		{
			var intent = new Intent(MediaStore.ActionVideoCapture);

			if (intent.ResolveActivity(PackageManager) != null)
			{
				// Cleared first so a failed creation cannot leave an older file to be passed on.
				file = null;

				try
				{
					file = createMediaFile (AppConstants.VIDEO); 
				}
				catch (IOException e)
				{
					Console.WriteLine (e);
				}

				// Continue only if the File was successfully created
				if (file != null)
				{
					intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
					StartActivityForResult(intent, AppConstants.TAKEVIDEO);
				}

			}
		}

		/// <summary>
		/// Same flow as takeVideo for a still image, answered under TAKEPHOTO.
		/// </summary>
		private void takePhoto()
		{
			var intent = new Intent(MediaStore.ActionImageCapture);

			if (intent.ResolveActivity(PackageManager) != null)
			{
				file = null;

				try
				{
					file = createMediaFile (AppConstants.IMAGE);
				}
				catch (IOException e)
				{
					Console.WriteLine (e);
				}

				// Continue only if the File was successfully created
				if (file != null)
				{
					intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
					StartActivityForResult(intent, AppConstants.TAKEPHOTO);
				}

			}
		}

        /// <summary>
        /// Creates an empty file in the public Pictures directory named from the upper-cased club
        /// name and a timestamp: the prefix CLUBNAME_yyyyMMdd_HHmmss_, then the digits
        /// CreateTempFile adds, then the suffix. A type other than IMAGE or VIDEO returns null,
        /// which the callers treat as failure. An IOException propagates to the callers.
        /// </summary>
        private static File createMediaFile(int type)
        {
            var timeStamp = new Java.Text.SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Java.Util.Date());
            var mediaFileName = AppData.Config.Clubnaam.ToUpper() + "_" + timeStamp + "_";

			var mediaStorageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
			File mediaFile = null;


            if (type == AppConstants.IMAGE)
            {
                mediaFile = File.CreateTempFile(mediaFileName, ".png", mediaStorageDir);
            }

            else if (type == AppConstants.VIDEO)
            {
                mediaFile = File.CreateTempFile(mediaFileName, ".mp4", mediaStorageDir);
            }

            return mediaFile;
        }
            
        /// <summary>
        /// Broadcasts a media-scanner request for the file so gallery apps index the new capture.
        /// </summary>
        private void addToGallery(File mediaFile)
        {
            var mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
            var contentUri = Android.Net.Uri.FromFile(mediaFile);
            mediaScanIntent.SetData(contentUri);
            this.SendBroadcast(mediaScanIntent);
        }

        /// <summary>
        /// Each branch pairs a request code with OK or Canceled, and any other combination is
        /// ignored. Both upload paths pass the file and the type string on to the upload lambda.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            AppUtils.Log("### REQUESTCODE : " + requestCode + " RESULTCODE : " + resultCode + "###");

            // The upload reads and encodes the file off the UI thread; a match that is still
            // loading, as after a recreation, is fetched first.
            Action<File, string> upload = (media, type) => Task.Run(() => UploadMedia(match ?? AppData.GetMatch(matchId, clubTeamId, compId).Wait().Result, media, type));

			// Captures: the camera wrote into the file field, so that file is scanned into the
			// gallery and uploaded. A null field skips both steps.
			if (((requestCode == AppConstants.TAKEPHOTO) && (resultCode == Result.Ok)) || ((requestCode == AppConstants.TAKEVIDEO) && (resultCode == Result.Ok)))
			{
                // Add the file to the gallery
                if (file != null)
                {
                    Console.WriteLine("### VIDEO/IMAGE CAPTURE : " + file.AbsolutePath + " ###");
                    addToGallery(file);

                    if(requestCode == AppConstants.TAKEVIDEO)
                    {
                        upload(file, "videos");
                    }

                    else
                    {
                        upload(file, "photos");
                    }

                }

			}

			else if (((requestCode == AppConstants.TAKEPHOTO) && (resultCode == Result.Canceled)) || ((requestCode == AppConstants.TAKEVIDEO) && (resultCode == Result.Canceled)))
			{
				Console.WriteLine("### IMAGE/VIDEO CAPTURE CANCELED ###");
			}

			else if (((requestCode == AppConstants.SELECTPHOTO) && (resultCode == Result.Ok)) || ((requestCode == AppConstants.SELECTVIDEO) && (resultCode == Result.Ok)))
			{

				// Picks: the returned Uri is resolved to a file path by AppUtils, and that file
				// replaces the field before the upload.
				if (data != null)
				{
					Console.WriteLine("### SELECT IMAGE/VIDEO  : " + data.Data.Path + "###");

                    file = new File(AppUtils.GetRealPathFromURI(this, data.Data));

                    if(requestCode == AppConstants.SELECTVIDEO)
                    {
                        upload(file, "videos");
                    }

                    else
                    {
                        upload(file, "photos");
                    }

				}

			}

			else if (((requestCode == AppConstants.SELECTPHOTO) && (resultCode == Result.Canceled)) || ((requestCode == AppConstants.SELECTVIDEO) && (resultCode == Result.Canceled)))
			{
				Console.WriteLine("### IMAGE/VIDEO SELECT CANCELED ###");
			}

		}

        /// <summary>
        /// Runs on a worker thread from OnActivityResult, and any type other than "videos" takes
        /// the image branch. The title joins the home and away club names with " - ". The file name
        /// is the match id plus .mp4 or .jpg, so every upload for one match carries the same name.
        /// Images go through ConvertImageToBase64String with 800, 800, while videos are encoded
        /// whole.
        /// </summary>
        private static void UploadMedia(MatchBase match, File file, string type = "photos")
        {
            Console.WriteLine("#### MEDIATYPE : " + type);

            var media = new MediaFile
            {
                Title = match.ThuisClub + " - " + match.UitClub
            };

            string b64;

            if (type == "videos")
            {
                b64 = AppUtils.ConvertVideoToBase64String(file);
                Console.WriteLine("### BASE 64 VIDEO : " + b64);
                media.Description = "upload_video_omschrijving".Translate();
                media.Filename = match.MatchId + ".mp4";
                media.Filetype = "video/mp4";
                media.File = b64;
            }

            else
            {
                b64 = AppUtils.ConvertImageToBase64String(file, 800, 800);
                Console.WriteLine("### BASE 64 IMAGE : " + b64);
                media.Description = "upload_foto_omschrijving".Translate();
                media.Filename = match.MatchId + ".jpg";
                media.Filetype = "image/jpeg";
                media.File = b64;
            }

            Console.WriteLine("START UPLOAD!");

            ApiParserDWS.Default.SendMedia(match.MatchId, media, type);
        }

        /// <summary>
        /// Stores the capture path so that, if the activity is destroyed while the camera is open,
        /// OnRestoreInstanceState can rebuild the field before OnActivityResult needs it.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (file != null)
            {
                outState.PutString("mediaUri", file.Path);
               AppUtils.Log("### on save instance file saved : " + file.Path);
            }
        }

        /// <summary>
        /// Rebuilds file only when a path was saved; otherwise the field keeps its current value.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            if (savedInstanceState.ContainsKey("mediaUri"))
            {
                file = new File(savedInstanceState.GetString("mediaUri"));
                AppUtils.Log("### on restore instance : file loaded : " + file.Path);
            }

        }
        
        /// <summary>
        /// Does nothing until getData has set shareText; after that it offers the text to any app
        /// that accepts plain-text sends.
        /// </summary>
        private void shareMatch(object sender, EventArgs e)
        {

            if (!string.IsNullOrEmpty(shareText))
            {
                var shareIntent = new Intent();
                shareIntent.SetAction(Intent.ActionSend);
                shareIntent.PutExtra(Intent.ExtraText, shareText);
                shareIntent.SetType("text/plain");
                StartActivity(shareIntent);
            }
        }

        /// <summary>
        /// Only a successful result changes the screen, and the change is applied through
        /// RunOnUiThread. A failure leaves the loader visible.
        /// </summary>
        private void scoreBuilderCompleted(object sender, EventArgs e)
        {
            if (e != null)
            {
                var args = (e as ScoreBuilder.CompletedEventArgs);

                Console.WriteLine(args.Success + " | " + args.Message);

                if (args.Success)
                {
                    // Set current values on scorePager
                    base.RunOnUiThread(() =>
                        {

                            // With no items the score pager stays empty, but the loader is still
                            // hidden below.
                            if (args.Items.Count > 0)
                            {
                                scorePagerAdapter = new ScorePagerAdapter(this, args.Items, false);
                                scorePager.Adapter = scorePagerAdapter;
                                scoreIndicator.SetViewPager(scorePager);
                                scorePagerAdapter.NotifyDataSetChanged();

                                // A single score page needs no indicator, so the indicator is
                                // hidden.
                                if (args.Items.Count == 1){
                                    scoreIndicator.Visibility = ViewStates.Gone;
    		                    }

                                // Refreshes the first page, which is the one shown right after the
                                // adapter is set.
                                scorePagerAdapter.Update(0);
                            }

                            matchLoader.Visibility = ViewStates.Gone;

                        });

                }

            }

        }

        private void showScore(List<Match> matches)
        {
            var scoreBuilder = new ScoreBuilder(matches);

            // Removing before adding keeps the handler attached once, and attaching it before
            // Start lets completion reach scoreBuilderCompleted.
            scoreBuilder.Completed -= scoreBuilderCompleted;
            scoreBuilder.Completed += scoreBuilderCompleted;

            scoreBuilder.Start();
        }

        /// <summary>
        /// Builds three tabs, for details, location and media, with indices 0 to 2. Every tab
        /// points at the same loaded match.
        /// </summary>
        private void showPages()
        {
            tabItems = new List<MatchTabItem>();
            tabItems.Add(new MatchTabItem() { Index = 0, Title = "match_tab_details".Translate(), Match = match });
            tabItems.Add(new MatchTabItem() { Index = 1, Title = "match_tab_locatie".Translate(), Match = match });
            tabItems.Add(new MatchTabItem() { Index = 2, Title = "match_tab_media".Translate(), Match = match });

            Console.WriteLine("### MATCH DETAIL : " + bundle);

            pagerAdapter = new MatchPagerAdapter(this, tabItems, bundle);
            pager.Adapter = pagerAdapter;
            // With three tabs the limit is 2, so every tab page stays alive off screen instead of
            // being rebuilt when swiped away.
            pager.OffscreenPageLimit = tabItems.Count - 1;
            // Attached after the adapter is set, because the tab strip builds its tabs from the
            // pager's adapter.
            indicator.SetViewPager(pager);
        }

        /// <summary>
        /// Lifecycle calls are forwarded to the adapter for the current page only. pagerAdapter is
        /// null until the match has loaded, which is why each call is checked first.
        /// </summary>
        protected override void OnResume()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnResume(pager.CurrentItem);

            base.OnResume();
        }

        protected override void OnPause()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnPause(pager.CurrentItem);

            base.OnPause();
        }

        protected override void OnDestroy()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnDestroy(pager.CurrentItem);

            base.OnDestroy();
        }

        public override void OnLowMemory()
        {
            if (pagerAdapter != null)
                pagerAdapter.OnLowMemory(pager.CurrentItem);

            base.OnLowMemory();
        }
    }
}
