/*
 * Static helpers over the Android application context or a passed context: string settings,
 * colours, fonts, screen width and dp conversion, package details, a reachability probe, analytics
 * screen views, and base64 text from picked photos and videos. Most helpers use
 * Application.Context, so they work without an activity. The font, screen width, version and URI
 * helpers need the caller's context. The reachability probe and the media conversions do their I/O
 * on the calling thread, and each media conversion holds the whole file or bitmap in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Graphics;
using Android.Support.V4.Content;

namespace SybeDex
{
    /// <summary>
    /// Helpers over Android: settings, resources, fonts, sizes, the package, the network, analytics and media files.
    /// </summary>
    public static class AppUtils
    {
        /// <summary>
        /// Settings live in the preferences named by AppConstants.PREFSKEY.
        /// </summary>
        public static string LoadSetting(string key, string defaultValue)
        {
            // Preferences are opened in private mode, so only this app reads them. A key that was
            // never saved gives defaultValue.
            return Application.Context.GetSharedPreferences(AppConstants.PREFSKEY, FileCreationMode.Private).GetString(key, defaultValue);
        }

        public static void SaveSetting(string key, string value)
        {
            var editor = Application.Context.GetSharedPreferences(AppConstants.PREFSKEY, FileCreationMode.Private).Edit();
            editor.PutString(key, value);
            // Commit writes to storage before it returns. Its success flag is not checked.
            editor.Commit();
        }

        public static Color GetColor(int colorResId)
        {
            // ContextCompat resolves the resource to an ARGB int on every API level; the Color
            // struct wraps that int.
            return new Color(ContextCompat.GetColor(Application.Context, colorResId));
        }

        public static IDictionary<string, Typeface> GetFonts(Context context)
        {
            // Each call reads all three font files from the assets again and builds new Typeface
            // objects.
            return new Dictionary<string, Typeface>
            {
                { "bold", Typeface.CreateFromAsset(context.Assets, "fonts/bold.ttf") },
                { "medium", Typeface.CreateFromAsset(context.Assets, "fonts/medium.ttf") },
                { "regular", Typeface.CreateFromAsset(context.Assets, "fonts/regular.ttf") }
            };
        }

        public static int GetScreenWidth(Context context)
        {
            return context.Resources.DisplayMetrics.WidthPixels;
        }

        public static int DpToPx(this int dp)
        {
            // The pixel value is dp times the screen density, rounded to even. At density 2.0, 16
            // dp gives 32 px. At density 1.5, 15 dp gives 22.5, which rounds to 22.
            return (int)Math.Round(dp * Application.Context.Resources.DisplayMetrics.Density);
        }

        public static string AppIdentifier()
        {
            return Application.Context.PackageName;
        }

        public static string GetAppVersionName(Context context)
        {
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        /// <summary>
        /// Whether the host answers a request; blocks until it does or fails.
        /// </summary>
        public static bool CheckIfHostsReachable(string host)
        {
            try
            {
                var request = WebRequest.Create("http://" + host);
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                // A WebException that carries a response means the server answered with an error
                // status, such as 404, so the host still counts as reachable. A timeout or a
                // failed name lookup brings no response and gives false. Exceptions of other
                // types, such as a malformed host, are not caught.
                return ex.Response != null;
            }
        }

        public static bool IsNetworkAvailable()
        {
            // This only reports that some network interface is up. It does not show that the
            // internet can be reached; CheckIfHostsReachable tests that.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// A screen hit under the screen's analytics name.
        /// </summary>
        public static void Track(string screenName)
        {
            var tracker = SybeDex.GetTracker();
            tracker.SetScreenName(screenName.Analytics());
            tracker.Send(new HitBuilders.ScreenViewBuilder().Build());
        }

        public static void Log(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The photo as JPEG in base64, scaled down to fit the size when it is larger.
        /// </summary>
        public static string ConvertImageToBase64String(Java.IO.File file, int maxWidth, int maxHeight)
        {
            var bitmap = BitmapFactory.DecodeFile(file.AbsolutePath);
            // The scale is capped at 1, so small photos keep their size but are still re-encoded.
            // For example, a 4000×3000 photo with a 1024×1024 limit gives min(0.256, 0.341) =
            // 0.256, which yields 1024×768.
            float scale = Math.Min(1f, Math.Min((float)maxWidth / bitmap.Width, (float)maxHeight / bitmap.Height));
            var scaled = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale), true);
            using (var stream = new MemoryStream())
            {
                // JPEG quality is 90. Base64 then makes the text about a third larger than the
                // bytes.
                scaled.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static string ConvertVideoToBase64String(Java.IO.File file)
        {
            // The whole video is read into one byte array before encoding.
            return Convert.ToBase64String(System.IO.File.ReadAllBytes(file.AbsolutePath));
        }

        /// <summary>
        /// The file path of a file URI, or the data column that the content resolver gives for a content URI.
        /// </summary>
        public static string GetRealPathFromURI(Context context, Android.Net.Uri uri)
        {
            // A file URI already holds the path.
            if (uri.Scheme == "file")
                return uri.Path;
            using (var cursor = context.ContentResolver.Query(uri, new[] { Android.Provider.MediaStore.MediaColumns.Data }, null, null, null))
            {
                // Only the first row is read. If the query returns no rows, reading the column
                // throws.
                cursor.MoveToFirst();
                return cursor.GetString(cursor.GetColumnIndexOrThrow(Android.Provider.MediaStore.MediaColumns.Data));
            }
        }
    }
}
