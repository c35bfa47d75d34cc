// Stand-in for Unity's namespaces that the game's files import but take nothing from (UnityEngine.SceneManagement,
// UnityEngine.Rendering, UnityEngine.Networking.PlayerConnection): each holds one empty internal marker so that the
// imports compile. Leaves out everything in them; there is one scene here and no scene loading.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Rendering
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Networking.PlayerConnection
{
    internal static class NamespaceMarker
    {
    }
}
