/*
 * Gives the media player its texts as properties; each property calls Get with a key that equals
 * its own name, on every read, so nothing is cached here.
 */
namespace BraroVan.Document.Editor.Properties
{
    using System.Globalization;
    using System.Resources;

    internal static partial class Strings
    {

        public static string MediaPlayer_NotInstalled => Get("MediaPlayer_NotInstalled");
        public static string MediaPlayer_LoadError_Format => Get("MediaPlayer_LoadError_Format");
        public static string MediaPlayer_Play => Get("MediaPlayer_Play");
        public static string MediaPlayer_Pause => Get("MediaPlayer_Pause");
        public static string MediaPlayer_Stop => Get("MediaPlayer_Stop");
        public static string MediaPlayer_Seek => Get("MediaPlayer_Seek");
        public static string MediaPlayer_Volume => Get("MediaPlayer_Volume");
    }
}
