// Plain stand-in for Steamworks.NET (no Steam client), written from the game's calls.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>Local achievement store: every id is treated as defined and starts locked.</summary>
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> s_achieved = new Dictionary<string, bool>();
        private static readonly Dictionary<string, bool> s_stored = new Dictionary<string, bool>();

        private static ulong GameId => (ulong)new CGameID(SteamUtils.GetAppID());

        internal static void ResetState()
        {
            s_achieved.Clear();
            s_stored.Clear();
        }

        /// <summary>Queues a UserStatsReceived_t (k_EResultOK) for the next SteamAPI.RunCallbacks.</summary>
        public static bool RequestCurrentStats()
        {
            SteamAPI.Enqueue(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (string.IsNullOrEmpty(pchName)) return false;
            s_achieved.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName) => Keep(pchName, true);

        public static bool ClearAchievement(string pchName) => Keep(pchName, false);

        private static bool Keep(string pchName, bool achieved)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            s_achieved[pchName] = achieved;
            return true;
        }

        /// <summary>Stores changed achievements: queues UserStatsStored_t, then a UserAchievementStored_t per changed one.</summary>
        public static bool StoreStats()
        {
            ulong gameId = GameId;
            var changed = new List<string>();
            foreach (KeyValuePair<string, bool> kv in s_achieved)
            {
                s_stored.TryGetValue(kv.Key, out bool was);
                if (was != kv.Value) changed.Add(kv.Key);
            }
            SteamAPI.Enqueue(new UserStatsStored_t { m_nGameID = gameId, m_eResult = EResult.k_EResultOK });
            foreach (string id in changed)
            {
                s_stored[id] = s_achieved[id];
                SteamAPI.Enqueue(new UserAchievementStored_t { m_nGameID = gameId, m_rgchAchievementName = id });
            }
            return true;
        }

        /// <summary>No achievement schema here: "name" and "desc" answer the id, "hidden" answers "0".</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            if (string.IsNullOrEmpty(pchName)) return "";
            switch (pchKey)
            {
                case "name":
                case "desc":
                    return pchName;
                case "hidden":
                    return "0";
                default:
                    return "";
            }
        }
    }

    public static class SteamUtils
    {
        /// <summary>Fixed app id (480, Valve's Spacewar test app).</summary>
        public static AppId_t GetAppID() => new AppId_t(480);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => "Player";
    }
}
