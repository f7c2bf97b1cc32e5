/*
 * Shows one image, loaded with Picasso from the intent's "url" extra; with no URL the image view
 * stays empty.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;

using Square.Picasso;

namespace SybeDex
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MediaDetailScreen : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MediaDetail);
            var url = Intent.GetStringExtra("url");

            var image1 = FindViewById<ImageView>(Resource.Id.image1);
            if (!string.IsNullOrEmpty(url))
			{
                // Fit waits for the view's measured size, and CenterInside scales the image so the
                // whole of it stays visible.
                Picasso.With(this).Load(url).Fit().CenterInside().Into(image1);
            }
        }
    }
}
