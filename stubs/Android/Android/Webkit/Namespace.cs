// Part of the Android stand-in.
namespace Android.Webkit
{
    internal static class NamespaceMarker
    {
    }
}
