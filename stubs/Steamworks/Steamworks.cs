// Stand-in for Steamworks.NET and its SteamManager (Steam is a host program, not rebuilt): Steam is
// not running unless a run sets SteamManager.Initialized; unlocked achievements are recorded.
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID { public ulong m_SteamID; public override string ToString() => m_SteamID.ToString(); }
    public struct AppId_t { public uint m_AppId; public override string ToString() => m_AppId.ToString(); }
    // no Steam client: no app, user or owner (zero ids, an empty name)
    public static class SteamUtils { public static AppId_t GetAppID() => default; }
    public static class SteamFriends { public static string GetPersonaName() => ""; }
    public static class SteamUser { public static CSteamID GetSteamID() => default; }
    public static class SteamApps { public static CSteamID GetAppOwner() => default; }
    public static class SteamUserStats
    {
        /// <summary>Achievements set, in order; StoreStats counts the sends.</summary>
        public static readonly List<string> Achievements = new List<string>();
        public static int StoreCount;
        public static bool SetAchievement(string name) { if (!Achievements.Contains(name)) Achievements.Add(name); return true; }
        public static bool StoreStats() { StoreCount++; return true; }
    }
}

public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get; set; }
}
