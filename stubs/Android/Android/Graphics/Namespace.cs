// Part of the Android stand-in.
namespace Android.Graphics
{
    internal static class NamespaceMarker
    {
    }
}
