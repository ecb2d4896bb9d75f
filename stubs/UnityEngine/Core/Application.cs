// Stand-in for UnityEngine.Application, Screen and the platform/language enums: a phone-like player whose
// language is English; OpenURL prints the address.
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, Android }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, Dutch, English, French, German, Russian, Spanish }

    public static class Application
    {
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.0";
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = -2;
    }
}
