/*
 * Builds a menu list from the pages DataManager returns for the "id" argument, storing on each row
 * the action to run when it is tapped. Feedback pages open a mail chooser prefilled with app and
 * device details, Share pages hand off to MainActivity.share, and any other page opens HtmlScreen
 * with its name and HTML. The list is filled synchronously inside OnCreateView, so the loader is
 * shown and hidden again in the same call.
 */
using System;
using System.Collections.Generic;
using System.Text;


using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;

using Square.Picasso;
using Lsjwzh.Widget.MaterialLoadingProgressBar;
using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex
{
	public class MoreFragment : Fragment
	{

		ListView list;
		DefaultAdapter adapter;
		/// <summary>
		/// Kept in the same order as the adapter's rows, so a click position indexes into it
		/// directly.
		/// </summary>
		List<DefaultItem> items;
		View view;

		CircleProgressBar loader;

		public MoreFragment() {
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {

			view = inflater.Inflate(Resource.Layout.screen_list, container, false);

			string id = Arguments.GetString("id");

			var logo = view.FindViewById<ImageView>(Resource.Id.header_logo);
			if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo)) {
				Picasso.With(view.Context).Load(AppData.Config.Logo).Into(logo);
			}

			this.list = view.FindViewById<ListView>(Resource.Id.listview);

			this.loader = view.FindViewById<CircleProgressBar>(Resource.Id.loader);
			this.loader.SetColorSchemeColors(new int[] { Color.ParseColor(SybeDex.Color), AppUtils.GetColor(Resource.Color.blue), AppUtils.GetColor(Resource.Color.green), AppUtils.GetColor(Resource.Color.orange), AppUtils.GetColor(Resource.Color.red) });
			this.loader.Visibility = ViewStates.Visible;

			items = new List<DefaultItem>();

			List<Pagina> pages = DataManager.GetPaginasMenu(id);
			foreach (Pagina item in pages) {
				switch (item.Type) {
					case ScreenType.Feedback:
						items.Add(new DefaultItem() {
							Title = item.Naam.ToUpper(),
							Action = showFeedback
						});
						break;

					case ScreenType.Share:
						items.Add(new DefaultItem() {
							Title = item.Naam.ToUpper(),
							Action = showShare
						});
						break;

					default:
						items.Add(new DefaultItem() {
							Title = item.Naam.ToUpper(),
							Action = () => { showDetail(item.Naam, item.Html); }
						});
						break;
				}
			}

			adapter = new DefaultAdapter(this.Activity, items);
			list.Adapter = adapter;
			list.ItemClick += this.onItemClick;

			this.loader.Visibility = ViewStates.Gone;

			return view;
		}

		private void onItemClick(object sender, AdapterView.ItemClickEventArgs e) {
			DefaultItem item = items[e.Position];
			// Runs whichever action was stored for that row when the menu was built.
			item.Action();
		}

		private void showFeedback() {

			StringBuilder body = new StringBuilder();
			// Each body line is a translated label followed by, in turn, the app id, the version
			// name, the manufacturer and model, and the Android release.
			body.AppendLine(Extensions.Translate("probleem_mail_id") + AppUtils.AppIdentifier());
			body.AppendLine(Extensions.Translate("probleem_mail_versie") + AppUtils.GetAppVersionName(this.Activity));
			body.AppendLine(Extensions.Translate("probleem_mail_device") + Build.Manufacturer + " " + Build.Model);
			body.AppendLine(Extensions.Translate("probleem_mail_os") + Build.VERSION.Release);

			// ActionSendto with a mailto URI limits the chooser to email apps. The recipient
			// address comes from a translation key.
			Intent intent = new Intent(Intent.ActionSendto, Android.Net.Uri.FromParts("mailto", Extensions.Translate("probleem_mail_emailadres"), null));
			intent.PutExtra(Intent.ExtraSubject, Extensions.Translate("probleem_mail_titel"));
			intent.PutExtra(Intent.ExtraText, body.ToString());

			this.Activity.StartActivity(Intent.CreateChooser(intent, Extensions.Translate("probleem_mail_titel")));
		}

		private void showShare() {
			((MainActivity)this.Activity).share();
		}

		private void showDetail(string title, string content) {

			// Pages without a name or HTML still appear in the list, but tapping them does
			// nothing.
			if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(content)) {
				Intent intent = new Intent(this.Activity, typeof(HtmlScreen));
				intent.PutExtra("title", title);
				intent.PutExtra("html", content);

				this.Activity.StartActivity(intent);
			}
		}

	}
}
