// Namespaces of the shared code that the game imports without using anything from them; each holds
// only a marker so that the using directives resolve.
namespace Photon.MmoDemo.Common.Hash
{
    internal static class NamespaceMarker
    {
    }
}

namespace Photon.MmoDemo.Common.Ui
{
    internal static class NamespaceMarker
    {
    }
}

namespace Photon.MmoDemo.Common.DungeonModule.Instance
{
    internal static class NamespaceMarker
    {
    }
}

namespace Photon.MmoDemo.Common.DungeonModule.Room
{
    internal static class NamespaceMarker
    {
    }
}

namespace Photon.MmoDemo.Common.DungeonModule.Room.Maze
{
    internal static class NamespaceMarker
    {
    }
}

namespace Photon.MmoDemo.Common.DungeonModule.Room.Maze.Element
{
    internal static class NamespaceMarker
    {
    }
}
