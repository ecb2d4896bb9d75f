// Stand-ins for Unity's UnityEngine.Profiling and UnityEngine.Rendering namespaces: src/ only names them in
// using directives, so each holds one empty type to exist.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
    }
}
