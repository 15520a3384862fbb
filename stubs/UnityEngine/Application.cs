// Stand-in for the game engine's Application (network state and system language from the device
// settings, frame-rate wish, opening a link: logged as `[Application] OpenURL <url>`).
using System;
using System.Threading;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static NetworkReachability internetReachability => Stubs.Device.NetworkReachable
            ? NetworkReachability.ReachableViaLocalAreaNetwork
            : NetworkReachability.NotReachable;

        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Stubs.Device.Language, true, out SystemLanguage language) && Enum.IsDefined(language)
                ? language
                : SystemLanguage.Unknown;

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);
    }

    /// <summary>Work for the start of the next frame, through the engine's main-thread context.</summary>
    internal static class Later
    {
        private static SynchronizationContext _engine;

        internal static void NextFrame(Action work)
        {
            if (_engine == null || Environment.CurrentManagedThreadId == Engine.mainThread)
            {
                Engine.InstallContext();
                _engine = SynchronizationContext.Current;
            }
            _engine.Post(_ => work(), null);
        }
    }
}
