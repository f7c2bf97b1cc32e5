// Part of the Android stand-in: the application object; Context is the running application, or a plain context before one starts.
namespace Android.App
{
    public class Application : Android.Content.Context
    {
        private static Android.Content.Context _context;

        public Application()
        {
            _context = this;
        }

        public Application(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : this()
        {
        }

        public static Android.Content.Context Context => _context ?? (_context = new Android.Content.Context());

        public virtual void OnCreate()
        {
        }
    }
}
