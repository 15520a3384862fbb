// Stand-in for the game engine's Application (network state and system language from the device
// settings, frame-rate wish, opening a link: logged as `[Application] OpenURL <url>`).
using System;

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
}
