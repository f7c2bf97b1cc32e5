// Part of the Android stand-in: framework fragments, added to and replaced in their container view with their lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        internal int ContainerId;
        internal View View;

        public Fragment()
        {
        }

        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity _activity;
        internal readonly List<Fragment> Added = new List<Fragment>();
        internal readonly Stack<List<KeyValuePair<bool, Fragment>>> BackStack = new Stack<List<KeyValuePair<bool, Fragment>>>();

        internal FragmentManager(Activity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void Dispatch(Action<Fragment> call)
        {
            foreach (var fragment in Added.ToList())
                call(fragment);
        }

        /// <summary>Adds (true) or removes (false) each fragment of a transaction, in order.</summary>
        internal void Execute(IEnumerable<KeyValuePair<bool, Fragment>> operations)
        {
            foreach (var operation in operations)
            {
                if (operation.Key)
                    Attach(operation.Value);
                else
                    Detach(operation.Value);
            }
        }

        private void Attach(Fragment fragment)
        {
            var container = _activity.FindViewById(fragment.ContainerId) as ViewGroup;
            if (container == null)
                throw new InvalidOperationException("No view found for the fragment's container id " + Host.IdName(fragment.ContainerId));
            fragment.Activity = _activity;
            Added.Add(fragment);
            // In this stub a fragment gets only OnCreate, OnCreateView and OnResume. Android also
            // calls onAttach, onActivityCreated and onStart.
            fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(LayoutInflater.From(_activity), container, null);
            if (fragment.View != null)
                container.AddView(fragment.View);
            if (_activity.Lifecycle == Activity.State.Resumed)
                fragment.OnResume();
        }

        private void Detach(Fragment fragment)
        {
            // Removal here only takes the view out. Android also calls onPause, onDestroyView and
            // onDestroy on the fragment.
            if (Added.Remove(fragment))
                (fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View);
        }

        internal bool PopBackStack()
        {
            if (BackStack.Count == 0)
                return false;
            Execute(BackStack.Pop().AsEnumerable().Reverse().Select(o => new KeyValuePair<bool, Fragment>(!o.Key, o.Value)));
            return true;
        }

        internal void DestroyAll()
        {
            foreach (var fragment in Added.ToList())
                Detach(fragment);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action<List<KeyValuePair<bool, Fragment>>>> _steps = new List<Action<List<KeyValuePair<bool, Fragment>>>>();
        private bool _addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            _steps.Add(operations =>
            {
                fragment.ContainerId = containerViewId;
                operations.Add(new KeyValuePair<bool, Fragment>(true, fragment));
            });
            return this;
        }

        /// <summary>Removes the fragments in that container, then adds this one.</summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _steps.Add(operations =>
            {
                foreach (var old in _manager.Added.Where(f => f.ContainerId == containerViewId))
                    operations.Add(new KeyValuePair<bool, Fragment>(false, old));
                fragment.ContainerId = containerViewId;
                operations.Add(new KeyValuePair<bool, Fragment>(true, fragment));
            });
            return this;
        }

        /// <summary>
        /// The name is ignored in this stub; Android keeps it so popBackStack can return to a named
        /// entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            return this;
        }

        /// <summary>Runs the transaction later on the UI thread, as Android does.</summary>
        public int Commit()
        {
            UiThread.Post(() =>
            {
                var operations = new List<KeyValuePair<bool, Fragment>>();
                foreach (var step in _steps)
                    step(operations);
                _manager.Execute(operations);
                if (_addToBackStack)
                    _manager.BackStack.Push(operations);
            });
            // This stub always returns 0. Android returns the new back stack entry's id after
            // AddToBackStack, or a negative number otherwise.
            return 0;
        }
    }
}
