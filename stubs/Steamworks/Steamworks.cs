// Stands in for Steamworks.NET (SteamManager, SteamFriends): Steam is not running here.
namespace Steamworks
{
    public static class SteamManager
    {
        public static bool Initialized
        {
            get { return false; }
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return "";
        }
    }
}
