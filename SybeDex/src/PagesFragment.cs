/*
 * Lists the pages returned by AppData.GetPages and opens the tapped one in HtmlScreen with its
 * title and HTML. The OnSuccess callback copies every page into items, then on the UI thread
 * creates the adapter, attaches the click handler and hides the loader. A null list or an error
 * only hides the loader, leaving the list empty.
 */
using System;
using System.Collections.Generic;

using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;

using Square.Picasso;
using Lsjwzh.Widget.MaterialLoadingProgressBar;

using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex
{
	public class PagesFragment : Fragment
	{
		ListView list;
		DefaultAdapter adapter;
		List<DefaultItem> items;
		View view;

		CircleProgressBar loader;

		public PagesFragment() {
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {

			view = inflater.Inflate(Resource.Layout.screen_list, container, false);

			var logo = view.FindViewById<ImageView>(Resource.Id.header_logo);
			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo)) {
				Picasso.With(view.Context).Load(AppData.Config.Logo).Into(logo);
			}

			this.list = view.FindViewById<ListView>(Resource.Id.listview);

			this.loader = view.FindViewById<CircleProgressBar>(Resource.Id.loader);
			this.loader.SetColorSchemeColors(new int[] { Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.blue), AppUtils.GetColor(Resource.Color.green), AppUtils.GetColor(Resource.Color.orange), AppUtils.GetColor(Resource.Color.red) });
			this.loader.Visibility = ViewStates.Visible;

			items = new List<DefaultItem>();

			AppResult<List<PaginaDWS>> pagesResult = AppData.GetPages();
			if (pagesResult != null) {
				pagesResult.OnSuccess((List<PaginaDWS> data) => {

					if (data != null) {
						foreach (PaginaDWS item in data) {
							// The title is upper-cased for display, and that same upper-cased text
							// is what HtmlScreen later receives as its title.
							items.Add(new DefaultItem() {
								Title = item.Title.ToUpper(),
								Content = item.Html
							});
						}

						// Views are touched only through RunOnUiThread because the result callback
						// may run off the UI thread.
						Activity.RunOnUiThread(() => {
							adapter = new DefaultAdapter(this.Activity, items);
							list.Adapter = adapter;
							// The click handler is attached only after items is filled, so each
							// row position matches an entry in it.
							list.ItemClick += this.onItemClick;
							this.loader.Visibility = ViewStates.Gone;
						});
					} else {
						Activity.RunOnUiThread(() => {
							this.loader.Visibility = ViewStates.Gone;
						});
					}
				});

				pagesResult.OnError((AggregateException ex) => {
					Activity.RunOnUiThread(() => {
						this.loader.Visibility = ViewStates.Gone;
					});
				});
			}

			return view;
		}

		private void onItemClick(object sender, AdapterView.ItemClickEventArgs e) {
			// Reads the item by row position, which works because the adapter was built from this
			// same list in the same order.
			DefaultItem item = items[e.Position];

			Intent intent = new Intent(this.Activity, typeof(HtmlScreen));
			intent.PutExtra("title", item.Title);
			intent.PutExtra("html", item.Content);
			StartActivity(intent);
		}
	}
}
