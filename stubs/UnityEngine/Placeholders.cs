// Stand-in for the Unity engine and packages: namespaces the TCM game only imports with `using`.
// A namespace exists for the compiler only if it holds a type, so each gets one empty placeholder. Not Unity's code.

namespace UnityEngine.UI
{
    public static class UIPlaceholder { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManagementPlaceholder { }
}

namespace UnityEngine.Rendering
{
    public static class RenderingPlaceholder { }
}

namespace UnityEngine.Audio
{
    public static class AudioPlaceholder { }
}

namespace Michsky.UI.Heat
{
    public static class HeatPlaceholder { }
}

namespace Cinemachine
{
    public static class CinemachinePlaceholder { }
}
