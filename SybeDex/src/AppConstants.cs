/*
 * Holds shared keys and values for the app. CLUBCODE, LOCATIONENABLED and VIEWEDCONDITIONS serve
 * as setting keys for AppUtils.LoadSetting and SaveSetting. The others are a default club color, a
 * menu speed and numeric codes.
 */
namespace SybeDex
{
    public static class AppConstants
    {
        public const string PREFSKEY = "sybedex2";
        public static int SELECTCLUB;
       

        public static string SETTINGSID = "9999999";
        public static string VIEWEDCONDITIONS = "conditions";
        public static string CLUBCOLOR = "#0c60aa";
        public static string CLUBCODE = "clubcode";
        public static string LOCATIONENABLED = "location";

        public static int MENUSPEED = 150;

        public static int SELECTPHOTO = 3;
        public static int SELECTVIDEO = 4;
        public static int TAKEPHOTO = 5;
        public static int TAKEVIDEO = 6;

        public static int IMAGE = 98;
        public static int VIDEO = 99;

    }
}
