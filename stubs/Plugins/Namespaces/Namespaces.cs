// Stand-ins for namespaces the game imports without using anything from them (Core, Gen,
// EZGUI.Animation, P31RestKit); a namespace needs one type to exist, hence the markers.
namespace Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace Gen
{
    internal static class NamespaceMarker
    {
    }
}

namespace EZGUI.Animation
{
    internal static class NamespaceMarker
    {
    }
}

namespace P31RestKit
{
    internal static class NamespaceMarker
    {
    }
}
