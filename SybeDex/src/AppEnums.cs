/*
 * The app's enumerations, nested in one static class so callers reach them as AppEnums.MenuType,
 * AppEnums.FeedType and AppEnums.CompetitionViewType.
 */
namespace SybeDex
{
    public static class AppEnums
    {
        public enum MenuType {
            Home,
            Feed,
            Teams,
            Media,
            More,
            Debug
        }

        public enum FeedType {
            Twitter,
            Facebook,
            Images,
            Videos,
            Score,
            News
        }

        public enum CompetitionViewType
        {
            Team,
            Uitslagen,
            Stand,
            Programma
        }
    }
}
