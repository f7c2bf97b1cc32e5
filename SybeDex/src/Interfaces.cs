/*
 * Callback contracts for tab widgets: reselection reported by index, and a custom view built per
 * tab position.
 */
using Android.Views;

namespace SybeDex
{
    public interface IOnTabReselectedListener
    {
        void OnTabReselected(int position);
    }

    public interface ICustomTabProvider
    {
        View GetCustomTabView(ViewGroup parent, int position);
    }
}
