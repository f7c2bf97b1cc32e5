/*
 * Defines two list item models and two ListView adapters that draw them as single title rows. Each
 * adapter keeps the activity and the list it was given, and reports one row per list entry. Rows
 * are filled by the view-holder pattern: a recycled row carries its holder in Tag, so the layout
 * is inflated and its title looked up only when no holder is found. Rows alternate between a
 * transparent and a faintly tinted background by index parity.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Runtime;
using Android.App;
using Android.OS;
using Android.Locations;
using Android.Graphics;
using Square.Picasso;
using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex
{
    public class DebugItem
    {
        public DebugItem()
        {

        }

        public string Title { get; set; }
        public string Code { get; set; }

    }

    public class DebugAdapter : BaseAdapter<DebugItem>
    {
        /// <summary>
        /// The list is held by reference, not copied, so Count and GetView read the caller's
        /// current contents.
        /// </summary>
        List<DebugItem> items;
        Activity context;
        public DebugAdapter(Activity context, List<DebugItem> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        public override DebugItem this[int index]
        {
            get { return items[index]; }
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Returns the position, not the item; the indexer gives the item itself.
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
            // A convertView whose Tag is not a MyViewHolder is treated like no view at all, and a
            // fresh row is inflated.
            MyViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();
                // Passing parent with attachToRoot false sizes the row by the list's layout params
                // and leaves attaching to the ListView.
                view = LayoutInflater.From(context).Inflate(Resource.Layout.cm_defaultitem, parent, false);
                //Find our controls
                holder.Title = view.FindViewById<TextView>(Resource.Id.title);
                view.Tag = holder;
            }

            //Fill in  the values.
            holder.Title.Text = items[position].Title;

            // Position 0 is even and gets the tinted background, position 1 is odd and stays
            // transparent, and so on down the list.
            if (position % 2 == 1)
            {
                //odd row  
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            }
            else
            {
                //even row
                view.SetBackgroundColor(Color.ParseColor("#05000000"));
            }

            //Finally return the view
            return view;
        }

        private class MyViewHolder : Java.Lang.Object
        {
            public MyViewHolder()
            {
            }

            public TextView Title { get; set; }
        }
    }

    public class DefaultItem
    {
        public DefaultItem()
        {

        }

        public string Title { get; set; }
        public string Color { get; set; }
        public string Id { get; set; }
        public string Content { get; set; }
        public Action Action { get; set; }

    }

    public class DefaultAdapter : BaseAdapter<DefaultItem>
    {
        List<DefaultItem> items;
        Activity context;
        public DefaultAdapter(Activity context, List<DefaultItem> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        public override DefaultItem this[int index]
        {
            get { return items[index]; }
        }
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

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();
                view = LayoutInflater.From(context).Inflate(Resource.Layout.cm_defaultitem, parent, false);
                //Find our controls
                holder.Title = view.FindViewById<TextView>(Resource.Id.title);
                view.Tag = holder;
            }

            //Fill in  the values.
            holder.Title.Text = items[position].Title;
            // Every row title uses the shared SybeDex.Medium typeface.
            holder.Title.SetTypeface(SybeDex.Medium, TypefaceStyle.Normal);
            // Color must be a string Color.ParseColor accepts, such as "#0c60aa". Both branches
            // set a color, so a recycled row never keeps the previous item's color.
            if (items[position].Color != null)
            {
                holder.Title.SetTextColor(Color.ParseColor(items[position].Color));
            }
            else
            {
                holder.Title.SetTextColor(Color.ParseColor("#000000"));
            }

            if (position % 2 == 1)
            {
                //odd row  
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            }
            else
            {
                //even row
                view.SetBackgroundColor(Color.ParseColor("#05000000"));
            }
            //Finally return the view
            return view;
        }

        private class MyViewHolder : Java.Lang.Object
        {
            public MyViewHolder()
            {
            }

            public TextView Title { get; set; }
        }
    }


}
