// Part of the Android stand-in.
namespace Android.OS
{
    internal static class NamespaceMarker
    {
    }
}
