/*
 * Feeds a sticky-header list of matches: each row shows home and away clubs, a state text and
 * logos, and rows are grouped under date headers. Section starts are computed from items in the
 * constructor and again in Restore. GetSectionForPosition, GetPositionForSection and
 * GetSectionStart translate between row positions and those starts, while GetHeaderId groups rows
 * by calendar day. Equal dates must sit next to each other, because a section only breaks where
 * Date changes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using Square.Picasso;
using Android.Graphics;
using com.refractored.components.stickylistheaders;
using Java.Lang;
using Android.Content;
using Android.Gms.Analytics;

namespace SybeDex
{
	public class TeamMatchesAdapter : BaseAdapter<MatchBase>, IStickyListHeadersAdapter, ISectionIndexer
	{
		List<MatchBase> items;
		Activity context;

		LayoutInflater inflater;

		/// <summary>
		/// Item positions where each section begins, ascending and starting at 0. For example,
		/// dates A, A, B, B, B, C give [0, 2, 5].
		/// </summary>
		private int[] sectionIndices;
		/// <summary>
		/// Time strings for each section start; GetStartingDates fills them, Clear empties them and
		/// GetSections returns them.
		/// </summary>
		private Java.Lang.Object[] sectionDatesLang;

		public TeamMatchesAdapter(Activity context, List<MatchBase> items) : base()
		{
			this.context = context;
			this.items = items;
			inflater = LayoutInflater.FromContext(context);
			sectionIndices = GetSectionIndices();
		}

		/// <summary>
		/// Header views are recycled through a HeaderViewHolder kept in the view's Tag, so the
		/// title lookup happens only when a header is inflated.
		/// </summary>
		public View GetHeaderView(int position, View convertView, ViewGroup parent)
		{
			HeaderViewHolder holder;

			if (convertView == null) 
			{
				holder = new HeaderViewHolder ();
				convertView = inflater.Inflate(Resource.Layout.cell_match_header, parent, false);
				holder.Title = convertView.FindViewById<TextView>(Resource.Id.header_text);
				convertView.Tag = holder;
			} 
			else 
			{
				holder = convertView.Tag as HeaderViewHolder;
			}

			holder.Title.Text = items [position].Date.ToStringNL ("D").ToUpper();
			holder.Title.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);
			return convertView;
		}

		/// <summary>
		/// Returns midnight of the item's date in ticks, so all matches on one calendar day share
		/// an id, and therefore a header, whatever their time.
		/// </summary>
		public long GetHeaderId(int position)
		{
			return new DateTime (items [position].Date.Year, items [position].Date.Month, items [position].Date.Day).Ticks;
		}

		/// <summary>
		/// Clamps the section into range. With starts [0, 2, 5], section 7 becomes 2 and returns 5,
		/// and section -1 becomes 0 and returns 0.
		/// </summary>
		public int GetPositionForSection(int section) 
		{
			if (section >= sectionIndices.Length) 
			{
				section = sectionIndices.Length - 1;
			}
			else if (section < 0)
			{
				section = 0;
			}
			return sectionIndices[section];
		}

		/// <summary>
		/// Returns the index of the last start at or before the position. With [0, 2, 5], position
		/// 3 stops at 5 and returns 1, while position 6 passes every start and returns 2.
		/// </summary>
		public int GetSectionForPosition (int position) 
		{
			for (int index = 0; index < sectionIndices.Length; index++) 
			{
				if (position < sectionIndices[index]) 
				{
					return index - 1;
				}
			}
			return sectionIndices.Length - 1;
		}

		public Java.Lang.Object[] GetSections() 
		{
			return sectionDatesLang;
		}

		public void Clear()
		{
			sectionIndices = new int[0];
			sectionDatesLang = new Java.Lang.Object[0];
			NotifyDataSetChanged ();
		}

		/// <summary>
		/// Reads the date at each section start and stores its ToLongTimeString as a Java string
		/// for GetSections.
		/// </summary>
		DateTime[] GetStartingDates() 
		{
			DateTime[] dates = new DateTime[sectionIndices.Length];
			sectionDatesLang = new Java.Lang.Object[sectionIndices.Length];
			for (int i = 0; i < sectionIndices.Length; i++) 
			{
				dates[i] = items[sectionIndices[i]].Date;
				sectionDatesLang[i] = new Java.Lang.String (dates [i].ToLongTimeString());
			}
			return dates;
		}

		/// <summary>
		/// Reads items[0] as the first start, so it needs a non-empty list.
		/// </summary>
		int[] GetSectionIndices() 
		{
			List<int> list = new List<int>();
			DateTime lastDate = items[0].Date;
			list.Add(0);
			for (int i = 1; i < items.Count; i++) 
			{
				if (items[i].Date != lastDate) 
				{
					lastDate = items[i].Date;
					list.Add(i);
				}
			}

			int[] sectionStarts = new int[list.Count];

			for (int i = 0; i < list.Count; i++)
			{
				sectionStarts [i] = list [i];
			}

			return sectionStarts;
		}

		/// <summary>
		/// Recomputes the section starts from the current items and refreshes the list.
		/// </summary>
		public void Restore()
		{
			sectionIndices = GetSectionIndices();
			NotifyDataSetChanged ();
		}

		/// <summary>
		/// Maps a position to the first position of its section. With [0, 2, 5], position 4 gives
		/// section 1 and returns 2.
		/// </summary>
		public int GetSectionStart(int itemPosition) 
		{
			return GetPositionForSection(GetSectionForPosition(itemPosition));
		}
				
		public override MatchBase this[int index] {  get { return items [index]; } }

		public override long GetItemId(int position) 
		{
			return position;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override int Count 
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Reuses the row and its MyViewHolder when convertView carries one; otherwise it inflates
		/// cell_match_team and caches the views in a new holder.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent) 
		{
			MyViewHolder viewHolder = null;

			View view = convertView;
			if (view != null)
				viewHolder = view.Tag as MyViewHolder;

			if (viewHolder == null) 
			{
				viewHolder = new MyViewHolder ();

				view = LayoutInflater.From (context).Inflate (Resource.Layout.cell_match_team, parent, false);

				viewHolder.HomeTitle = view.FindViewById<TextView> (Resource.Id.match_home);
				viewHolder.AwayTitle = view.FindViewById<TextView> (Resource.Id.match_away);
				viewHolder.Info = view.FindViewById<TextView> (Resource.Id.match_tijd);

				viewHolder.HomeIcon = view.FindViewById<ImageView> (Resource.Id.icon_home);
				viewHolder.AwayIcon = view.FindViewById<ImageView> (Resource.Id.icon_away);

				viewHolder.HomeIconBackground = view.FindViewById<ImageView> (Resource.Id.bol_home);
				viewHolder.AwayIconBackground = view.FindViewById<ImageView> (Resource.Id.bol_away);

				viewHolder.HomeInner = view.FindViewById<ImageView> (Resource.Id.bol_inner_home);
				viewHolder.AwayInner = view.FindViewById<ImageView> (Resource.Id.bol_inner_away);

				view.Tag = viewHolder;
			}

			var match = items [position];

			viewHolder.HomeTitle.Text = match.ThuisClub;
			viewHolder.HomeTitle.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);

			viewHolder.AwayTitle.Text = match.UitClub;
			viewHolder.AwayTitle.SetTypeface (SybeDex.Medium, TypefaceStyle.Normal);

			viewHolder.Info.Text = match.StateText;
			viewHolder.Info.SetTypeface (SybeDex.Bold, TypefaceStyle.Normal);

			// All four circle backgrounds are reset to dark gray and white on every bind, so a
			// recycled row loses the club color set for an earlier match.
			viewHolder.HomeIconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.darkgray), PorterDuff.Mode.SrcAtop);
			viewHolder.HomeInner.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.white), PorterDuff.Mode.SrcAtop);

			viewHolder.AwayIconBackground.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.darkgray), PorterDuff.Mode.SrcAtop);
			viewHolder.AwayInner.Background.SetColorFilter (AppUtils.GetColor(Resource.Color.white), PorterDuff.Mode.SrcAtop);

			// The club color marks the side played by the club's team. Home is checked first, so
			// when both flags are set only home is colored.
			if (match.ThuisTeamIsOfClub) 
			{
				viewHolder.HomeIconBackground.Background.SetColorFilter (Color.ParseColor(SybeDex.Color), PorterDuff.Mode.SrcAtop);
			}
			else if (match.UitTeamIsOfClub) 
			{
				viewHolder.AwayIconBackground.Background.SetColorFilter (Color.ParseColor(SybeDex.Color), PorterDuff.Mode.SrcAtop);
			}

			// Without a logo URL the icon is cleared, so a recycled row shows no previous
			// match's logo.
			if (!string.IsNullOrEmpty (match.ThuisLogo))
			{
				Picasso.With (context).Load (match.ThuisLogo).Fit ().CenterInside ().Into (viewHolder.HomeIcon);
			}
			else
			{
				Picasso.With (context).Load ((string)null).Into (viewHolder.HomeIcon);
			}

			if (!string.IsNullOrEmpty (match.UitLogo))
			{
				Picasso.With (context).Load (match.UitLogo).Fit ().CenterInside ().Into (viewHolder.AwayIcon);
			}
			else
			{
				Picasso.With (context).Load ((string)null).Into (viewHolder.AwayIcon);
			}

			// Alternating backgrounds: odd positions are transparent and even positions get a
			// faint dark tint.
			if ((position % 2) == 1) 
			{
				view.SetBackgroundColor (Color.ParseColor ("#00000000"));
			}
			else 
			{
				view.SetBackgroundColor (Color.ParseColor ("#05000000"));
			}

			return view;
		}

		/// <summary>
		/// The holder types derive from Java.Lang.Object so they can be stored in a view's Tag.
		/// </summary>
		public class HeaderViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
		}

		public class ViewHolder : Java.Lang.Object
		{
			public TextView Text { get; set; }
		}

		class MyViewHolder : Java.Lang.Object
		{
			public TextView HomeTitle { get; set; }
			public TextView AwayTitle { get; set; }
			public ImageView HomeIcon { get; set; }
			public ImageView AwayIcon { get; set; }
			public ImageView HomeIconBackground { get; set; }
			public ImageView AwayIconBackground { get; set; }
			public ImageView HomeInner { get; set; }
			public ImageView AwayInner { get; set; }
			public TextView Info { get; set; }
		}
	}
}
