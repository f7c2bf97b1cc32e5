/*
 * Feeds a sticky-header list of matches: rows show both clubs, their logos and a state text, and a
 * header with the long date marks each calendar day. It also serves a section index for fast
 * scrolling. GetSectionIndices builds that index in the constructor as the start positions of runs
 * of equal match dates, and GetPositionForSection, GetSectionForPosition and GetSectionStart all
 * read the array. Clear empties the index and Restore rebuilds it from the unchanged match list;
 * each then notifies that the data set changed.
 */
using System;
using System.Collections.Generic;
using com.refractored.components.stickylistheaders;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using Square.Picasso;

namespace SybeDex
{
	public class ClubMatchesAdapter : BaseAdapter<Match>, IStickyListHeadersAdapter, ISectionIndexer
	{
        public class HeaderViewHolder : Java.Lang.Object {
            public TextView Title { get; set;}
        }
        
        public class ViewHolder : Java.Lang.Object {
            public TextView Text { get; set;}
        }

		private readonly List<Match> items;
		private readonly Activity context;

		private LayoutInflater inflater;
		/// <summary>
		/// Holds the section start positions in ascending order; entry i is the index of the first
		/// match in section i.
		/// </summary>
		private int[] sectionIndices;
		private Java.Lang.Object[] sectionDatesLang;

		public ClubMatchesAdapter (Activity context, List<Match> items)
		{
			this.context = context;
			this.items = items;

			inflater = LayoutInflater.FromContext(context);
			// Reads items[0] at this point, so the adapter needs at least one match when it is
			// built.
			sectionIndices = GetSectionIndices ();
		}

		public View GetHeaderView (int position, View convertView, ViewGroup parent)
		{
		    HeaderViewHolder holder = null;

		    if (convertView == null) {
                holder = new HeaderViewHolder();
                convertView = inflater.Inflate(Resource.Layout.listitem_sectionheader, parent, false);
		        holder.Title = convertView.FindViewById<TextView>(Resource.Id.team_item_title);
				convertView.Tag = holder;
		    }else{
                holder = convertView.Tag as HeaderViewHolder;
		    }

            // Labels the header with the date of the item at this position. The list shows one
            // header per run of equal header ids, so any item of that day gives the same label.
            holder.Title.Text = items[position].Date.ToStringNL("D").ToUpper();
            holder.Title.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);


			return convertView;
		}

		/// <summary>
		/// Items on the same day share a header, whatever their time.
		/// </summary>
		public long GetHeaderId (int position)
		{
			// Truncating to midnight makes 3 May at 14:00 and 3 May at 19:30 return the same tick
			// count, while the next day gives a larger one.
			return items[position].Date.Date.Ticks;
		}

		public int GetPositionForSection (int section) {
			// Out-of-range sections are clamped: with three sections, 7 becomes 2 and -1 becomes
			// 0.
			if (section >= sectionIndices.Length) {
				section = sectionIndices.Length - 1;
			} else if (section < 0) {
				section = 0;
			}
			
			return sectionIndices[section];
		}

		public int GetSectionForPosition (int position) {
			// Finds the first section that starts after the position and returns the one before
			// it. With starts [0, 3, 5], position 4 stops at i = 2 and returns 1, and position 7
			// passes every start and returns 2.
			for (int i = 0; i < sectionIndices.Length; i++) {
				if (position < sectionIndices[i]) {
					return i-1;
				}
			}
			return sectionIndices.Length-1;
		}

		public Java.Lang.Object[] GetSections () {
			return sectionDatesLang;
		}

		public void Clear(){
			// Empties both arrays without touching the items; Restore recomputes the indices from
			// them.
			sectionIndices = new int[]{};
			sectionDatesLang = new Java.Lang.Object[]{};

			NotifyDataSetChanged ();
		}

		/// <summary>
		/// Reads the first match of each section and also fills sectionDatesLang, the array
		/// GetSections returns, with that date's long time string.
		/// </summary>
		private DateTime[] GetStartingDates () {
			DateTime[] dates = new DateTime[sectionIndices.Length];
			sectionDatesLang = new Java.Lang.Object[sectionIndices.Length];

			for (int i=0; i < sectionIndices.Length; i++) {
				dates[i] = items[sectionIndices[i]].Date;

				sectionDatesLang[i] = new Java.Lang.String(dates[i].ToLongTimeString());
			}
			return dates;
		}

		private int[] GetSectionIndices () {
			List<int> sectionIndices = new List<int>();
			DateTime lastDate = items[0].Date;
			sectionIndices.Add(0);
			for (int i=1; i < items.Count; i++) {
				// Compares the full date and time, so matches on one day at different times start
				// separate sections, while GetHeaderId groups headers by day only. For the dates
				// [10:00, 10:00, 12:00] the starts are [0, 2].
				if (items[i].Date != lastDate) {
					lastDate = items[i].Date;
					sectionIndices.Add(i);
				}
			}

			// Copies the list into a plain int array, the form the other section methods index.
			var indices = new int[sectionIndices.Count] ;
			for (int i = 0; i < sectionIndices.Count; i++) {
				indices [i] = sectionIndices [i];
			}

			return indices;
		}

		public void Restore(){
			sectionIndices = GetSectionIndices ();

			NotifyDataSetChanged ();
		}

		/// <summary>
		/// Maps a position to the first position of its section: with starts [0, 3, 5], position 4
		/// gives 3.
		/// </summary>
		public int GetSectionStart(int itemPosition){
			return GetPositionForSection(GetSectionForPosition(itemPosition));
		}


		public override Match this[int index] {
			get { return this.items [index]; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override int Count {
			get { 
				return items.Count;
			}
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            MyViewHolder viewHolderTag = null;
            var view = convertView;
            if (view != null)
                viewHolderTag = convertView.Tag as MyViewHolder;

            if (viewHolderTag == null)
            {
                viewHolderTag = new MyViewHolder();
                view = LayoutInflater.From(context).Inflate(Resource.Layout.listitem_club_games, parent, false);

                viewHolderTag.HomeTitle = view.FindViewById<TextView>(Resource.Id.container_listitem_club_info_teamtitel_home);
                viewHolderTag.AwayTitle = view.FindViewById<TextView>(Resource.Id.container_listitem_club_info_teamtitel_away);

                viewHolderTag.Info = view.FindViewById<TextView>(Resource.Id.team_stats_game_information);

                viewHolderTag.HomeIcon = view.FindViewById<ImageView>(Resource.Id.container_listitem_club_info_teamicon_home);
                viewHolderTag.AwayIcon = view.FindViewById<ImageView>(Resource.Id.container_listitem_club_info_teamicon_away);

                viewHolderTag.HomeIconBackground = view.FindViewById<ImageView>(Resource.Id.container_listitem_club_info_teamicon_home_bg);
                viewHolderTag.AwayIconBackground = view.FindViewById<ImageView>(Resource.Id.container_listitem_club_info_teamicon_away_bg);

                viewHolderTag.HomeInner = view.FindViewById<ImageView>(Resource.Id.container_listitem_club_info_teamicon_home_inner);
                viewHolderTag.AwayInner = view.FindViewById<ImageView>(Resource.Id.container_listitem_club_info_teamicon_away_inner);
                view.Tag = viewHolderTag;
            }
                
            var item = this.items[position];

            viewHolderTag.HomeTitle.Text = item.ThuisClub ;
            viewHolderTag.HomeTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            viewHolderTag.AwayTitle.Text = item.UitClub;
            viewHolderTag.AwayTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            viewHolderTag.Info.Text = item.StateText;
            viewHolderTag.Info.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            // Both backgrounds return to the default color on every bind before any club color is
            // applied, so a recycled row keeps no highlight from its previous match.
            viewHolderTag.HomeIconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.club_default_home), Android.Graphics.PorterDuff.Mode.SrcAtop);
            viewHolderTag.HomeInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.text_gray), Android.Graphics.PorterDuff.Mode.SrcAtop);

            viewHolderTag.AwayIconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.club_default_home), Android.Graphics.PorterDuff.Mode.SrcAtop);
            viewHolderTag.AwayInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.text_gray), Android.Graphics.PorterDuff.Mode.SrcAtop);

            // Only one side is highlighted: when the home team belongs to the club, the away side
            // is not checked.
            if (item.ThuisTeamIsOfClub)
            {
                viewHolderTag.HomeIconBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor(SybeDex.Color), Android.Graphics.PorterDuff.Mode.SrcAtop);
            }else if (item.UitTeamIsOfClub)
            {
                viewHolderTag.AwayIconBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor(SybeDex.Color), Android.Graphics.PorterDuff.Mode.SrcAtop);
            }

            // An empty logo URL still goes through Picasso, with a null path, which clears any
            // logo left in the view from an earlier bind.
            if (!String.IsNullOrEmpty(item.ThuisLogo))
            {
                Picasso.With(context).Load(item.ThuisLogo).Fit().CenterInside().Into(viewHolderTag.HomeIcon);
            }
            else
            {
                Picasso.With(context).Load((string)null).Into(viewHolderTag.HomeIcon);
            }

            if (!String.IsNullOrEmpty(item.UitLogo))
            {
                Picasso.With(context).Load(item.UitLogo).Fit().CenterInside().Into(viewHolderTag.AwayIcon);
            }
            else
            {
                Picasso.With(context).Load((string)null).Into(viewHolderTag.AwayIcon);
            }



			// Odd and even positions get different background colors, so rows are shaded
			// alternately; position 0 takes the second color.
			if (position % 2 == 1)
			{
				view.SetBackgroundColor(Color.ParseColor ("#00000000"));
			}
			else
			{
				view.SetBackgroundColor(Color.ParseColor ("#05000000"));
			}

			return view;
		}

        private class MyViewHolder : Java.Lang.Object {
            public TextView HomeTitle { get; set; }
            public TextView AwayTitle { get; set; }

            public ImageView HomeIcon { get; set; }
            public ImageView AwayIcon { get; set; }

            public ImageView HomeIconBackground { get; set; }
            public ImageView AwayIconBackground { get; set; }

            public ImageView HomeInner { get; set;}
            public ImageView AwayInner { get; set;}

            public TextView Info { get; set; }
        }
	}
}
