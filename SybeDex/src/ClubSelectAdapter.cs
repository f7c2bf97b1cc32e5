/*
 * Binds a list of clubs to list rows, each showing the club's name and logo over a tinted round
 * icon. GetView reuses a recycled row when its tag holds a view holder. Otherwise it inflates the
 * row layout and caches the child views in a new holder. Every field is then filled again, because
 * a reused row still shows the previous club's values.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Widget;
using Android.App;
using Android.Views;
using Android.Graphics;
using Android.Runtime;
using Square.Picasso;
using Java.Lang;

namespace SybeDex
{
	/// <summary>
	/// The adapter keeps a reference to the list it is given rather than a copy, so changes to that
	/// list show up after the adapter is told its data changed.
	/// </summary>
	public class ClubSelectAdapter : BaseAdapter<BL.DWSClub>
	{
		List<BL.DWSClub> items;
		Activity context;
		public ClubSelectAdapter(Activity context, List<BL.DWSClub> items)
			: base()
		{
			this.context = context;
			this.items = items;
		}

		public override BL.DWSClub this[int index] {
			get { return items[index]; }
		}

		/// <summary>
		/// The position doubles as the row id, so an id belongs to a place in the list rather than
		/// to a club.
		/// </summary>
		public override long GetItemId (int position)
		{
			return position;
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return position;
		}

		public override int Count {
			get {
				// A null list counts as zero rows instead of failing.
				return items?.Count ?? 0;
			}
		}
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			MyViewHolder holder = null;
			var view = convertView; 

			// Only a row this adapter built carries a MyViewHolder in its Tag; any other view is
			// treated as absent and a fresh row is inflated.
			if (view != null)
				holder = view.Tag as MyViewHolder;

			if(holder == null)
			{
				holder = new MyViewHolder ();
				view = LayoutInflater.From(context).Inflate(Resource.Layout.clubselectitem, parent, false);
				holder.Title = view.FindViewById<TextView>(Resource.Id.titleView);
				holder.Icon = view.FindViewById<ImageView>(Resource.Id.imageView1);
				holder.IconBackground = view.FindViewById<ImageView>(Resource.Id.calrezoIconBackround);
				holder.Inner = view.FindViewById<ImageView>(Resource.Id.calrezoIconInner);
				view.Tag = holder;
			}

			holder.Title.Text = items[position].Name;
			holder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
			// The tints are applied on every bind, not only when the row is created, so a recycled
			// row gets them even if its drawables lost them.
			holder.IconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.body_text_1), PorterDuff.Mode.SrcAtop);
			holder.Inner.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.white), PorterDuff.Mode.SrcAtop);
            
            // A row with no logo is cleared, so a recycled view shows no other club's logo.
            if (!string.IsNullOrEmpty(items[position].Logo))
			{
                Picasso.With(context).Load(items[position].Logo).Fit().CenterInside().Into(holder.Icon);
			}
			else
			{
                Picasso.With(context).Load((string)null).Into(holder.Icon);
			}

			// Rows alternate: positions 0, 2 and 4 get the faint dark tint, and 1, 3 and 5 stay
			// transparent. Both branches set a colour, so a recycled row never keeps the other
			// stripe.
			if (position % 2 == 1) {
				view.SetBackgroundColor(Color.ParseColor("#00000000"));
			} else {
				view.SetBackgroundColor(Color.ParseColor("#05000000"));
			}
            
			return view;
		}

		/// <summary>
		/// Extends Java.Lang.Object because View.Tag can only hold Java objects.
		/// </summary>
		class MyViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
			public ImageView Icon { get; set; }
			public ImageView IconBackground { get; set; }
			public ImageView Inner { get; set; }
		}
	}
}
