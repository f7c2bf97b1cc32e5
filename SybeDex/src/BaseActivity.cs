/*
 * Base activity that locks screens to portrait with the app theme and reports each screen start to
 * AppUtils.Track under the runtime class name.
 */
using System;
using Android.App;
using Android.Support.V4.Widget;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Content;
using SybeDex.DAL;
using Java.IO;
using Android.Content.PM;
using Android.Provider;
using Android.Database;
using Android.Support.Design.Widget;
using Square.Picasso;

namespace SybeDex
{
	[Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BaseActivity : Activity
    {
		public BaseActivity()
			: base()
		{
		}

		protected override void OnStart() 
		{
			base.OnStart ();
			// Java's Class.toString() yields "class " plus the qualified name, so stripping the
			// prefix leaves the bare name as the tracking label.
			AppUtils.Track (base.Class.ToString ().Replace ("class ", string.Empty));
		}
	}
}
