/*
 * Binds a list of matches to rows of the club_match_item layout, one row per match, showing each
 * side's upper-cased name, its logo loaded by Picasso, a date and a state text. Rows are recycled
 * through a view holder kept in the row's Tag, so GetView inflates and looks up views only when no
 * holder comes with the recycled view; later calls only rebind values. A side whose team belongs
 * to the club gets its background tinted with SybeDex.Color, and the other side gets a default
 * color.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using Square.Picasso;

namespace SybeDex
{
    public class ClubAdapter : BaseAdapter<Match>
    {
        /// <summary>
        /// Kept by reference as passed in; Count and the indexer read it directly.
        /// </summary>
        private readonly List<Match> items;
        private readonly Activity context;

        public ClubAdapter(Activity context, List<Match> items)
        {
            this.context = context;
            this.items = items;
        }

        public override Match this[int index] {
            get { return this.items [index]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the position, boxed as a Java object; the Match for a row comes from the
        /// indexer.
        /// </summary>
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

            // A recycled view without a MyViewHolder tag is treated like no view at all, and a
            // fresh row is inflated, so the holder fields are always set below.
            if (viewHolderTag == null)
            {
                viewHolderTag = new MyViewHolder();
                view = LayoutInflater.From(this.context).Inflate(Resource.Layout.club_match_item, parent, false);
                viewHolderTag.State = view.FindViewById<TextView>(Resource.Id.club_match_state);
                viewHolderTag.Date = view.FindViewById<TextView>(Resource.Id.club_match_datetime);

                viewHolderTag.HomeView = view.FindViewById<LinearLayout>(Resource.Id.clubmatch_homeview);
                viewHolderTag.AwayView = view.FindViewById<LinearLayout>(Resource.Id.clubmatch_awayview);

                // Home and away inflate the same sub-layout, so each id is looked up inside its
                // side's container; a lookup on the whole row would find the first occurrence for
                // both sides.
                viewHolderTag.HomeTitle = viewHolderTag.HomeView.FindViewById<TextView>(Resource.Id.team_item_title);
                viewHolderTag.AwayTitle = viewHolderTag.AwayView.FindViewById<TextView>(Resource.Id.team_item_title);

                viewHolderTag.HomeLogo = viewHolderTag.HomeView.FindViewById<ImageView>(Resource.Id.team_item_icon);
                viewHolderTag.AwayLogo = viewHolderTag.AwayView.FindViewById<ImageView>(Resource.Id.team_item_icon);

                viewHolderTag.HomeBackground = viewHolderTag.HomeView.FindViewById<ImageView>(Resource.Id.team_item_background);
                viewHolderTag.AwayBackground = viewHolderTag.AwayView.FindViewById<ImageView>(Resource.Id.team_item_background);
                viewHolderTag.HomeInner = viewHolderTag.HomeView.FindViewById<ImageView>(Resource.Id.team_item_inner);
                viewHolderTag.AwayInner = viewHolderTag.AwayView.FindViewById<ImageView>(Resource.Id.team_item_inner);
                view.Tag = viewHolderTag;
            }
                
            var match = this.items[position];

            viewHolderTag.HomeTitle.Text = match.ThuisClub.ToUpper();
            viewHolderTag.HomeTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            viewHolderTag.AwayTitle.Text = match.UitClub.ToUpper();
            viewHolderTag.AwayTitle.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            // Gives the day and abbreviated month in the current culture, upper-cased; under an
            // English culture, 5 March becomes 05 MAR.
            viewHolderTag.Date.Text = match.Date.ToString("dd MMM").ToUpper();
            viewHolderTag.Date.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            // Each tint is set on every bind, in both branches below, so a recycled row never
            // keeps the colors of the match it showed before.
            viewHolderTag.HomeInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.text_gray), Android.Graphics.PorterDuff.Mode.SrcAtop);
            viewHolderTag.AwayInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.text_gray), Android.Graphics.PorterDuff.Mode.SrcAtop);
            Console.WriteLine("thuis " + match.ThuisTeamIsOfClub + " / uit " +  match.UitTeamIsOfClub);

            // Home and away are checked independently, so both sides, one side or neither can
            // carry the club color.
            if (match.ThuisTeamIsOfClub)
            {
                viewHolderTag.HomeBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor(SybeDex.Color), Android.Graphics.PorterDuff.Mode.SrcAtop);
            }
            else
            {
                viewHolderTag.HomeBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.club_default_home), Android.Graphics.PorterDuff.Mode.SrcAtop);
            }

            if (match.UitTeamIsOfClub)
            {
                viewHolderTag.AwayBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor(SybeDex.Color), Android.Graphics.PorterDuff.Mode.SrcAtop);
            }else{
                viewHolderTag.AwayBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.club_default_home), Android.Graphics.PorterDuff.Mode.SrcAtop);
            }

            viewHolderTag.State.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            // With no logo URL the image view is cleared, so a recycled row shows no previous
            // match's logo.
            if (!String.IsNullOrEmpty(match.ThuisLogo))
            {
                // Fit with CenterInside scales the logo to the view's measured size while keeping
                // the whole image visible.
                Picasso.With(context).Load(match.ThuisLogo).Fit().CenterInside().Into(viewHolderTag.HomeLogo);
            }
            else
            {
                Picasso.With(context).Load((string)null).Into(viewHolderTag.HomeLogo);
            }

            if (!String.IsNullOrEmpty(match.UitLogo))
            {
                Picasso.With(context).Load(match.UitLogo).Fit().CenterInside().Into(viewHolderTag.AwayLogo);
            }
            else
            {
                Picasso.With(context).Load((string)null).Into(viewHolderTag.AwayLogo);
            }

            viewHolderTag.State.Text = match.StateText;

            return view;
        }

        /// <summary>
        /// Holds the row's views, found once at inflation; it derives from Java.Lang.Object so it
        /// can be stored in a View's Tag.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object {
            public TextView Date { get; set; }
            public TextView State { get; set; }

            public LinearLayout HomeView { get; set; }
            public LinearLayout AwayView{ get; set; }

            public TextView HomeTitle { get; set;}
            public TextView AwayTitle { get; set;}

            public ImageView HomeLogo { get; set;}
            public ImageView AwayLogo { get; set;}

            public ImageView HomeBackground { get; set;}
            public ImageView AwayBackground { get; set;}

            public ImageView HomeInner { get; set;}
            public ImageView AwayInner { get; set;}
        }
    }
}
