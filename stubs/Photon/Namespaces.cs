// Replaces the Photon client and server libraries: namespaces the game imports without using anything from them.
namespace ExitGames.Logging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Exit_Games.Logging
{
    internal static class NamespaceMarker
    {
    }
}

namespace ExitGames.Client.Photon.LoadBalancing
{
    internal static class NamespaceMarker
    {
    }
}
