/*
 * Binds a list of Ranking rows to a standings list with sticky headers, grouping consecutive rows
 * that share a Periode into sections. The constructor computes sectionIndices, the start position
 * of each run, and the section methods (GetSectionForPosition, GetPositionForSection,
 * GetSectionStart) all read that array, so it must match the current items. Clear empties the
 * section data and Restore rebuilds it from items, each followed by NotifyDataSetChanged so the
 * list redraws. GetHeaderView draws the period title and column labels, GetView draws one team's
 * row, and both reuse inflated views through a holder kept in the view's Tag.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using SybeDex.BL;
using Square.Picasso;
using String = System.String;

namespace SybeDex
{
    public class TeamPositionAdapter : BaseAdapter<Ranking>, IStickyListHeadersAdapter
    {
        /// <summary>
        /// Caches the child views of one row layout so a recycled row is rebound without repeated
        /// FindViewById lookups; it derives from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
            public TextView Ranking { get; set; }
            public ImageView Icon { get; set; }
            public ImageView IconBackground { get; set; }
            public ImageView Inner { get; set; }
            public TextView Played { get; set; }
            public TextView Won { get; set; }
            public TextView Draws { get; set; }
            public TextView Lost { get; set; }
            public TextView Points { get; set; }
            public TextView Goals { get; set; }
            public TextView Minus { get; set; }
        }

        /// <summary>
        /// Plays the same caching role for the header layout, holding the period title and the
        /// column labels.
        /// </summary>
        public class HeaderViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
            public TextView Position { get; set; }
            public TextView Played { get; set; }
            public TextView Won { get; set; }
            public TextView Draws { get; set; }
            public TextView Lost { get; set; }
            public TextView Points { get; set; }
            public TextView Goals { get; set; }
            public TextView Minus { get; set; }
        }

        /// <summary>
        /// This is the caller's list itself, not a copy, and sectionIndices is derived from it, so
        /// after the caller changes the list Restore has to run before the section methods answer
        /// for the new rows.
        /// </summary>
        private readonly List<Ranking> items;
        private readonly Activity context;
        private readonly LayoutInflater inflater;

        /// <summary>
        /// Ascending start positions of each run of equal Periode, e.g. periods A,A,B,B,B,C give
        /// {0,2,5}; it is empty when items is empty or after Clear.
        /// </summary>
        private int[] sectionIndices;
        /// <summary>
        /// Holds the period names returned by GetSections; it is filled only by GetStartingPeriods,
        /// with one entry per element of sectionIndices.
        /// </summary>
        private Java.Lang.Object[] sectionPeriodsLang;

        public TeamPositionAdapter(Activity context, List<Ranking> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
            // The sections must exist before the list asks for headers or section positions, so
            // they are computed here from the initial items.
            sectionIndices = GetSectionIndices();
        }

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            HeaderViewHolder holder;
            // A null convertView means nothing can be recycled, so the header layout is inflated
            // and its views cached in the Tag; otherwise the cached holder is reused and only the
            // texts and typefaces are set again below.
            if (convertView == null)
            {
                holder = new HeaderViewHolder();
                convertView = inflater.Inflate(Resource.Layout.competition_header, parent, false);

                holder.Title = convertView.FindViewById<TextView>(Resource.Id.ListItemTitle);
                holder.Position = convertView.FindViewById<TextView>(Resource.Id.ListItemHeaderRanking);

                holder.Played = convertView.FindViewById<TextView>(Resource.Id.Played);
                holder.Won = convertView.FindViewById<TextView>(Resource.Id.Won);
                holder.Draws = convertView.FindViewById<TextView>(Resource.Id.Draws);
                holder.Lost = convertView.FindViewById<TextView>(Resource.Id.Lost);
                holder.Points = convertView.FindViewById<TextView>(Resource.Id.Points);
                holder.Goals = convertView.FindViewById<TextView>(Resource.Id.Goals);
                holder.Minus = convertView.FindViewById<TextView>(Resource.Id.puntenmindering);

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as HeaderViewHolder;
            }

            // The title comes from the Periode of the row the header is requested for, so every
            // row of one section yields the same title.
            holder.Title.Text = items[position].Periode.ToUpper();
            holder.Title.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            // The labels are reassigned on every bind, so a recycled header shows the translated
            // texts rather than whatever it held before.
            holder.Position.Text = "stand_stand".Translate();
            holder.Played.Text = "stand_gespeeld".Translate();
            holder.Won.Text = "stand_gewonnen".Translate();
            holder.Draws.Text = "stand_gelijk".Translate();
            holder.Lost.Text = "stand_verloren".Translate();
            holder.Points.Text = "stand_punten".Translate();
            holder.Goals.Text = "stand_doelpunten".Translate();
            holder.Minus.Text = "stand_puntenmindering".Translate();

            holder.Position.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);
            holder.Played.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);
            holder.Won.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);
            holder.Draws.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);
            holder.Lost.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);
            holder.Points.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);
            holder.Goals.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);
            holder.Minus.SetTypeface(SybeDex.Regular, TypefaceStyle.Normal);

            return convertView;
        }

        /// <summary>
        /// The header id is the position of the first row with the same Periode, so each period
        /// has a header of its own.
        /// </summary>
        public long GetHeaderId(int position)
        {
            return items.FindIndex(r => r.Periode == items[position].Periode);
        }

        /// <summary>
        /// Clamps the requested section into the array before indexing, e.g. with {0,2,5} a section
        /// of 7 gives position 5 and a section of -1 gives position 0.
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

        public int GetSectionForPosition(int position)
        {
            // Finds the first section start past the position and returns the section before it; a
            // position at or after the last start falls through to the last section. With {0,2,5},
            // position 3 fails 3<0 and 3<2, matches 3<5 at i=2 and returns 1, while position 5
            // matches nothing and returns 2. With an empty array the result is -1.
            for (int i = 0; i < sectionIndices.Length; i++)
            {
                if (position < sectionIndices[i])
                {
                    return i - 1;
                }
            }

            return sectionIndices.Length - 1;
        }

        public Java.Lang.Object[] GetSections()
        {
            return sectionPeriodsLang;
        }

        /// <summary>
        /// Only the section arrays are emptied; items is left as it is, and Restore rebuilds the
        /// sections from it.
        /// </summary>
        public void Clear()
        {
            sectionIndices = new int[0];
            sectionPeriodsLang = new Java.Lang.Object[0];
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Takes the period name of each section from its first row and stores the same names in
        /// sectionPeriodsLang, so both arrays line up index for index with sectionIndices.
        /// </summary>
        private string[] GetStartingPeriods()
        {
            var res = new string[sectionIndices.Length];
            sectionPeriodsLang = new Java.Lang.Object[sectionIndices.Length];

            for (int i = 0; i < sectionIndices.Length; i++)
            {
                res[i] = items[sectionIndices[i]].Periode;
                sectionPeriodsLang[i] = res[i];
            }

            return res;
        }

        /// <summary>
        /// Walks items once, starting a new section whenever a row's Periode differs from the
        /// previous row's. Only adjacent rows are compared, so a period that reappears after
        /// another one starts a second section.
        /// </summary>
        private int[] GetSectionIndices()
        {
            // With no rows there are no sections, and this return keeps items[0] below from being
            // read on an empty list.
            if (items.Count == 0)
            {
                return new int[0];
            }

            var sectionIndices = new List<int>();
            string lastPeriode = items[0].Periode;
            sectionIndices.Add(0);

            for (int i = 1; i < items.Count; i++)
            {
                if (items[i].Periode != lastPeriode)
                {
                    lastPeriode = items[i].Periode;
                    sectionIndices.Add(i);
                }
            }

            // Copies the List<int> into the int[] type the section field uses.
            int[] sections = new int[sectionIndices.Count];
            for (int i = 0; i < sectionIndices.Count; i++)
            {
                sections[i] = sectionIndices[i];
            }

            return sections;
        }

        /// <summary>
        /// Recomputes sectionIndices from the current items, e.g. after Clear or after the shared
        /// list was changed, and then tells the list to redraw.
        /// </summary>
        public void Restore()
        {
            sectionIndices = GetSectionIndices();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Maps a row to the first row of its section by going from row to section and back; with
        /// {0,2,5}, row 4 gives section 1 and start 2.
        /// </summary>
        public int GetSectionStart(int itemPosition)
        {
            return GetPositionForSection(GetSectionForPosition(itemPosition));
        }

        public override Ranking this[int index]
        {
            get
            {
                return items[index];
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the position wrapped as a Java.Lang.Object rather than the Ranking; the typed
        /// indexer gives the row itself.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder viewHolder = null;
            View view = convertView;
            // A view is reused only if its Tag holds a MyViewHolder; any other convertView is
            // replaced by a freshly inflated row.
            if (view != null)
            {
                viewHolder = view.Tag as MyViewHolder;
            }

            if (viewHolder == null)
            {
                viewHolder = new MyViewHolder();
                view = LayoutInflater.From(context).Inflate(Resource.Layout.team_rank_item, parent, false);

                viewHolder.Title = view.FindViewById<TextView>(Resource.Id.ListItemTitle);
                viewHolder.Ranking = view.FindViewById<TextView>(Resource.Id.Ranking);
                viewHolder.Icon = view.FindViewById<ImageView>(Resource.Id.Icon);
                viewHolder.IconBackground = view.FindViewById<ImageView>(Resource.Id.IconBackground);
                viewHolder.Inner = view.FindViewById<ImageView>(Resource.Id.Inner);

                viewHolder.Played = view.FindViewById<TextView>(Resource.Id.Played);
                viewHolder.Won = view.FindViewById<TextView>(Resource.Id.Won);
                viewHolder.Draws = view.FindViewById<TextView>(Resource.Id.Draws);
                viewHolder.Lost = view.FindViewById<TextView>(Resource.Id.Lost);
                viewHolder.Points = view.FindViewById<TextView>(Resource.Id.Points);
                viewHolder.Goals = view.FindViewById<TextView>(Resource.Id.Goals);
                viewHolder.Minus = view.FindViewById<TextView>(Resource.Id.puntenmindering);

                view.Tag = viewHolder;
            }

            var item = items[position];

            viewHolder.Title.Text = item.Naam;
            viewHolder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            viewHolder.Ranking.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            viewHolder.Ranking.Background.SetAlpha(125);

            // Both filters are set on every bind before the club check, so a recycled row that
            // earlier showed a club team loses its highlight colour.
            viewHolder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconBackground), PorterDuff.Mode.SrcAtop);
            viewHolder.Inner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconColor), PorterDuff.Mode.SrcAtop);
            // Rows marked IsOfClub get SybeDex.Color over the icon background instead of the
            // default colour.
            if (item.IsOfClub)
            {
                viewHolder.IconBackground.Background.SetColorFilter(Color.ParseColor(SybeDex.Color), PorterDuff.Mode.SrcAtop);
            }

            viewHolder.Ranking.Text = item.Positie.ToString();

            viewHolder.Played.Text = item.Gespeeld.ToString();
            // Played and Points keep full background alpha while the other stat columns use 125,
            // and every value is set on each bind so recycled rows match.
            viewHolder.Played.Background.SetAlpha(255);
            viewHolder.Played.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            viewHolder.Won.Text = item.Gewonnen.ToString();
            viewHolder.Won.Background.SetAlpha(125);
            viewHolder.Won.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            viewHolder.Draws.Text = item.Gelijk.ToString();
            viewHolder.Draws.Background.SetAlpha(125);
            viewHolder.Draws.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            viewHolder.Lost.Text = item.Verloren.ToString();
            viewHolder.Lost.Background.SetAlpha(125);
            viewHolder.Lost.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            viewHolder.Points.Text = item.Punten.ToString();
            viewHolder.Points.Background.SetAlpha(255);
            viewHolder.Points.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            viewHolder.Goals.Text = item.DoelpuntenVoor + "-" + item.DoelpuntenTegen;
            viewHolder.Goals.Background.SetAlpha(125);
            viewHolder.Goals.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            viewHolder.Minus.Text = item.PuntenMindering.ToString();
            viewHolder.Minus.Background.SetAlpha(125);
            viewHolder.Minus.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            // The column is hidden on every bind and shown only for a negative PuntenMindering, so
            // zero or positive values leave it empty and a recycled row cannot keep it visible.
            viewHolder.Minus.Visibility = ViewStates.Invisible;

            if (item.PuntenMindering < 0)
            {
                viewHolder.Minus.Visibility = ViewStates.Visible;
            }

            // A row without Logo still goes through Picasso with a null path instead of leaving
            // the ImageView alone, so the Icon is rebound for this row too.
            if (!string.IsNullOrEmpty(item.Logo))
            {
                Picasso.With(context).Load(item.Logo).Fit().CenterInside().Into(viewHolder.Icon);
            }
            else
            {
                Picasso.With(context).Load((string)null).Into(viewHolder.Icon);
            }

            // Even and odd positions take the two background colours in turn, giving alternating
            // row shading.
            if (position % 2 == 1)
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            else
                view.SetBackgroundColor(Color.ParseColor("#05000000"));

            return view;
        }

    }
}
