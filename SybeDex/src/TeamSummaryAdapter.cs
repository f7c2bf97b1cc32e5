/*
 * Binds a list of MatchItem entries to a sticky-header list, one row per match showing the
 * opposing club, a home or away label, the date, a score or time, a ranking badge and up to four
 * recent results. The header members return one empty header with id 0 and no sections for every
 * row. Update swaps in a new list and redraws. GetView inflates a row once, caches its child views
 * in a holder stored in the Tag, and on every bind first resets what a recycled row may still
 * carry before filling in the current match.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using SybeDex.BL;
using Square.Picasso;
using String = System.String;

namespace SybeDex
{
    public class TeamSummaryAdapter : BaseAdapter<MatchItem>, IStickyListHeadersAdapter
    {
        /// <summary>
        /// Caches the child views of one match row; Games holds GameOne to GameFour in that order
        /// so results can be assigned by index.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
            public LinearLayout LeftDigitHolder { get; set; }
            public TextView LeftDigit { get; set; }
            public LinearLayout LeftDigitLine { get; set; }
            public LinearLayout RightDigitHolder { get; set; }
            public TextView RightDigit { get; set; }
            public LinearLayout RightDigitLine { get; set; }
            public LinearLayout CenterDigitHolder { get; set; }
            public TextView CenterDigit { get; set; }
            public LinearLayout CenterDigitLine { get; set; }
            public TextView HomeAway { get; set; }
            public TextView Date { get; set; }
            public ImageView Icon { get; set; }
            public ImageView IconBackground { get; set; }
            public ImageView Inner { get; set; }
            public LinearLayout TopLine { get; set; }

            public TextView Ranking { get; set; }
            public TextView GameOne { get; set; } 
            public TextView GameTwo { get; set; } 
            public TextView GameThree { get; set; }
            public TextView GameFour { get; set; }

            public List<TextView> Games { get; set; }
        }

        /// <summary>
        /// Not readonly because Update replaces it; the adapter holds the caller's list, not a
        /// copy.
        /// </summary>
        private List<MatchItem> items;
        private readonly Activity context;

        public TeamSummaryAdapter(Activity context, List<MatchItem> items)
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Every row reports header id 0 and gets a plain new View, so the list behaves as a single
        /// section with a blank header.
        /// </summary>
        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            return new View(parent.Context);
        }

        public long GetHeaderId(int position)
        {
            return 0;
        }

        public int GetPositionForSection(int section)
        {
            return 0;
        }

        public int GetSectionForPosition(int position)
        {
            return 0;
        }

        public Java.Lang.Object[] GetSections()
        {
            return new Java.Lang.Object[0];
        }

        /// <summary>
        /// Replaces the whole list reference and redraws; there is no section state to rebuild
        /// here.
        /// </summary>
        public void Update(List<MatchItem> items)
        {
            this.items = items;
            NotifyDataSetChanged();
        }

        public override MatchItem this[int index]
        {
            get { return items[index]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the position wrapped as a Java.Lang.Object rather than the MatchItem; the typed
        /// indexer gives the match itself.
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
            // A convertView is reused only when its Tag holds a MyViewHolder; otherwise a new row
            // is inflated and cached below.
            if (view != null)
            {
                viewHolder = view.Tag as MyViewHolder;
            }

            if (viewHolder == null)
            {
                viewHolder = new MyViewHolder();

                view = LayoutInflater.From(context).Inflate(Resource.Layout.team_match_item, parent, false);

                viewHolder.Title = view.FindViewById<TextView>(Resource.Id.ListItemTitle);
                viewHolder.HomeAway = view.FindViewById<TextView>(Resource.Id.HomeAway);
                viewHolder.Date = view.FindViewById<TextView>(Resource.Id.Date);

                viewHolder.LeftDigitHolder = view.FindViewById<LinearLayout>(Resource.Id.LeftDigitHolder);
                viewHolder.CenterDigitHolder = view.FindViewById<LinearLayout>(Resource.Id.CenterDigitHolder);
                viewHolder.RightDigitHolder = view.FindViewById<LinearLayout>(Resource.Id.RightDigitHolder);

                viewHolder.LeftDigit = view.FindViewById<TextView>(Resource.Id.LeftDigit);
                viewHolder.CenterDigit = view.FindViewById<TextView>(Resource.Id.CenterDigit);
                viewHolder.RightDigit = view.FindViewById<TextView>(Resource.Id.RightDigit);

                viewHolder.LeftDigitLine = view.FindViewById<LinearLayout>(Resource.Id.LeftDigitLine);
                viewHolder.CenterDigitLine = view.FindViewById<LinearLayout>(Resource.Id.CenterDigitLine);
                viewHolder.RightDigitLine = view.FindViewById<LinearLayout>(Resource.Id.RightDigitLine);

                viewHolder.Icon = view.FindViewById<ImageView>(Resource.Id.Icon);
                viewHolder.IconBackground = view.FindViewById<ImageView>(Resource.Id.IconBackground);
                viewHolder.Inner = view.FindViewById<ImageView>(Resource.Id.Inner);
                viewHolder.TopLine = view.FindViewById<LinearLayout>(Resource.Id.TopLine);

                viewHolder.Ranking = view.FindViewById<TextView>(Resource.Id.Ranking);
                viewHolder.GameOne = view.FindViewById<TextView>(Resource.Id.GameOne);
                viewHolder.GameTwo = view.FindViewById<TextView>(Resource.Id.GameTwo);
                viewHolder.GameThree = view.FindViewById<TextView>(Resource.Id.GameThree);
                viewHolder.GameFour = view.FindViewById<TextView>(Resource.Id.GameFour);

                // The order matters, because the result loop below writes Stats.Results[i] into
                // Games[i], so the first result lands in GameOne.
                viewHolder.Games = new List<TextView>();
                viewHolder.Games.Add(viewHolder.GameOne);
                viewHolder.Games.Add(viewHolder.GameTwo);
                viewHolder.Games.Add(viewHolder.GameThree);
                viewHolder.Games.Add(viewHolder.GameFour);

                view.Tag = viewHolder;
            }

            var item = items[position];

            string title;
            string logoUrl;
            string thuisUit;

            // The title and logo show the other side of the match: when the home team is the
            // club's own, the away club is shown with the literal THUIS, otherwise the home club
            // with UIT. A null or empty club name gives an empty title rather than calling ToUpper
            // on it.
            if (item.MatchBase.ThuisTeamIsOfClub)
            {
                title =
                    string.IsNullOrEmpty(item.MatchBase.UitClub)
                        ? string.Empty
                        : item.MatchBase.UitClub.ToUpper();
                logoUrl = item.MatchBase.UitLogo;
                thuisUit = "THUIS";
            }
            else
            {
                title = string.IsNullOrEmpty(item.MatchBase.ThuisClub) ? string.Empty : item.MatchBase.ThuisClub.ToUpper();
                logoUrl = item.MatchBase.ThuisLogo;
                thuisUit = "UIT";
            }

            viewHolder.Title.Text = title;
            viewHolder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            viewHolder.HomeAway.Text = thuisUit;
            viewHolder.HomeAway.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            
            viewHolder.Date.Text = item.MatchBase.Date.ToStringNL("dd MMM").ToUpper();
            viewHolder.Date.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);

            viewHolder.Ranking.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            viewHolder.Ranking.Background.SetAlpha(125);

            viewHolder.GameOne.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            viewHolder.GameTwo.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            viewHolder.GameThree.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            viewHolder.GameFour.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            // Every badge is reset to a hidden, uncoloured dash at alpha 110 before the results
            // are applied, so a recycled row shows no badge that this match lacks.
            foreach (var game in viewHolder.Games)
            {
                game.Text = "-";
                game.Background.ClearColorFilter();
                game.Background.SetAlpha(110);
                game.Visibility = ViewStates.Gone;
            }

            // The digit underlines start invisible on every bind, and only a finished result with
            // a dash turns one on.
            viewHolder.LeftDigitLine.Visibility = ViewStates.Invisible;
            viewHolder.CenterDigitLine.Visibility = ViewStates.Invisible;
            viewHolder.RightDigitLine.Visibility = ViewStates.Invisible;

            viewHolder.LeftDigitLine.SetBackgroundColor(Color.ParseColor(SybeDex.Color));
            viewHolder.RightDigitLine.SetBackgroundColor(Color.ParseColor(SybeDex.Color));

            // split is read only when hideLeftRightHolders stays false, and both branches that
            // leave it false first replace split with the parts of StateText.
            var split = new string[2];
            var hideLeftRightHolders = false;

            //Get the state of the match
            if (item.MatchBase.State == MatchState.Result && string.IsNullOrEmpty(item.MatchBase.Exception))
            {
                // A finished match without Exception shows StateText as a score when it contains a
                // dash, e.g. 3-1 splits into 3 and 1 around a centre dash; the underline goes
                // under the left digit when the club's team played at home and under the right one
                // otherwise. A result without a dash is shown whole in the centre.
                if (item.MatchBase.StateText.Contains("-"))
                {
                    // Only split[0] and split[1] are shown later, so any further parts are
                    // ignored.
                    split = item.MatchBase.StateText.Split(new[] { "-" }, System.StringSplitOptions.None);

                    if (item.MatchBase.ThuisTeamIsOfClub)
                    {
                        viewHolder.LeftDigitLine.Visibility = ViewStates.Visible;
                        viewHolder.RightDigitLine.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        viewHolder.LeftDigitLine.Visibility = ViewStates.Invisible;
                        viewHolder.RightDigitLine.Visibility = ViewStates.Visible;
                    }


                    viewHolder.CenterDigit.Text = "-";
                }
                else
                {
                    hideLeftRightHolders = true;
                }
            }
            else if (item.MatchBase.StateText.Contains(":"))
            {
                // Any other match whose StateText contains a colon, e.g. 14:30, is shown as 14 and
                // 30 around a centre colon, with both underlines left invisible.
                split = item.MatchBase.StateText.Split(new[] { ":" }, System.StringSplitOptions.None);


                viewHolder.CenterDigit.Text = ":";
            }
            else
            {
                // With neither separator found, the whole StateText goes to the centre and both
                // side holders collapse.
                hideLeftRightHolders = true;
            }

            if (!hideLeftRightHolders)
            {
                // The holders are made visible explicitly because a recycled row may have had them
                // set to Gone.
                viewHolder.LeftDigitHolder.Visibility = ViewStates.Visible;
                viewHolder.RightDigitHolder.Visibility = ViewStates.Visible;

                viewHolder.LeftDigit.Text = split[0];
                viewHolder.RightDigit.Text = split[1];
            }
            else
            {

                viewHolder.LeftDigitHolder.Visibility = ViewStates.Gone;
                viewHolder.RightDigitHolder.Visibility = ViewStates.Gone;
                viewHolder.CenterDigit.Text = item.MatchBase.StateText;
            }

            viewHolder.LeftDigit.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            viewHolder.CenterDigit.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);
            viewHolder.RightDigit.SetTypeface(SybeDex.Bold, TypefaceStyle.Normal);

            // Reset to visible first, since the null Stats branch and the zero ranking case both
            // set it to Gone on earlier binds.
            viewHolder.Ranking.Visibility = ViewStates.Visible;
            // Ranking 0 means no position is known and hides the badge, as a null Stats does.
            if (item.Stats != null)
            {
                if (item.Stats.Ranking == 0)
                {
                    viewHolder.Ranking.Text = "-";
                    viewHolder.Ranking.Visibility = ViewStates.Gone;
                }
                else
                    viewHolder.Ranking.Text = item.Stats.Ranking.ToString();

                // Fills at most as many badges as there are Games views, four here; e.g. results
                // Winst, Verloren give GameOne a W in Green and GameTwo a V in Red, while
                // GameThree and GameFour stay hidden from the reset above. Any value other than
                // Winst or Gelijk is drawn as V.
                if (item.Stats.Results.Count > 0)
                {
                    for (int i = 0; i < item.Stats.Results.Count && i < viewHolder.Games.Count; i++)
                    {
                        MatchResult result = item.Stats.Results[i];
                        if (result == MatchResult.Winst)
                        {
                            viewHolder.Games[i].Text = "W";
                            viewHolder.Games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.Green), PorterDuff.Mode.SrcAtop);
                            viewHolder.Games[i].Visibility = ViewStates.Visible;
                        }
                        else if (result == MatchResult.Gelijk)
                        {
                            viewHolder.Games[i].Text = "G";
                            viewHolder.Games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.Orange), PorterDuff.Mode.SrcAtop);
                            viewHolder.Games[i].Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            viewHolder.Games[i].Text = "V";
                            viewHolder.Games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.Red), PorterDuff.Mode.SrcAtop);
                            viewHolder.Games[i].Visibility = ViewStates.Visible;
                        }

                        // Full alpha marks a filled badge, against the 110 set by the reset.
                        viewHolder.Games[i].Background.SetAlpha(255);
                    }
                }
                else
                    System.Console.WriteLine("NO RESULTS");
            }
            else
                viewHolder.Ranking.Visibility = ViewStates.Gone;

            // The top line is hidden only on the first row and shown again on every other bind, so
            // recycling cannot carry the hidden state further down the list.
            viewHolder.TopLine.Visibility = ViewStates.Visible;
            if (position == 0)
            {
                viewHolder.TopLine.Visibility = ViewStates.Invisible;
            }

            // The icon colours are set on every bind, so a recycled row does not keep filters from
            // an earlier row.
            viewHolder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconBackground), PorterDuff.Mode.SrcAtop);
            viewHolder.Inner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconColor), PorterDuff.Mode.SrcAtop);

            // With no logo URL the icon is cleared, so a recycled row shows no previous row's
            // logo.
            if (!string.IsNullOrEmpty(logoUrl))
            {
                Picasso.With(context).Load(logoUrl).Fit().CenterInside().Into(viewHolder.Icon);
            }
            else
            {
                Picasso.With(context).Load((string)null).Into(viewHolder.Icon);
            }

            // Rows take the two background colours in turn by position parity.
            if (position % 2 == 1)
            {
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            }
            else
            {
                view.SetBackgroundColor(Color.ParseColor("#05000000"));
            }

            return view;
        }

    }
}
