// Stand-in for DOTween's enums and delegates: the values and callback types the game names.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutQuad, InExpo, InCirc, OutCirc, InOutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D }

    public enum AxisConstraint { None, Y }

    public enum LogBehaviour { ErrorsOnly }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}

// DOTween's plugin namespaces, which src/ names only in using directives.
namespace DG.Tweening.Plugins
{
    internal static class PluginsNamespace { }
}

namespace DG.Tweening.Plugins.Options
{
    internal static class OptionsNamespace { }
}
