// Part of the Android stand-in: Android.Content.PM (permissions, orientation, the package manager with the app's package info from the manifest).
namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's own package (as the manifest gives it); other packages are not installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Android.Runtime.Host.PackageName)
                throw new System.InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { VersionName = Android.Runtime.Host.VersionName };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }
}
