// Stand-in for Steamworks.NET's SteamUserStats: a plain stand-in keeping the user's stats and achievements in memory
// for the run. As with current Steam clients, the user's stats are there once SteamAPI.Init has succeeded;
// StoreStats sends them to the "server" copy and posts UserStatsStored_t plus UserAchievementStored_t per newly
// unlocked achievement.
// Every stat and achievement name exists (stats start at 0, achievements locked): the game's list lives on Steam's site.
using System.Collections.Generic;

namespace Steamworks {
    public static class SteamUserStats {
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>(), storedStats = new Dictionary<string, int>();
        static readonly List<string> achieved = new List<string>(), storedAchieved = new List<string>();
        static bool received { get { return SteamAPI.initialized; } }

        static ulong GameId { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }

        public static bool SetStat(string pchName, int nData) {
            if (!received || pchName == null) return false;
            stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName) {
            if (!received || pchName == null) return false;
            if (!achieved.Contains(pchName)) achieved.Add(pchName);
            return true;
        }

        public static bool StoreStats() {
            if (!received) return false;
            var unlocked = new List<string>();
            foreach (string a in achieved) if (!storedAchieved.Contains(a)) unlocked.Add(a);
            Copy(stats, storedStats);
            storedAchieved.Clear(); storedAchieved.AddRange(achieved);
            CallbackDispatcher.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            foreach (string a in unlocked) CallbackDispatcher.Post(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = a });
            return true;
        }

        // not Steam: what the Steam servers hold, i.e. what the last StoreStats sent.
        public static IReadOnlyList<string> StoredAchievements { get { return storedAchieved.AsReadOnly(); } }
        public static IReadOnlyDictionary<string, int> StoredStats { get { return storedStats; } }

        internal static void ClearAll() {
            stats.Clear(); storedStats.Clear(); achieved.Clear(); storedAchieved.Clear();
        }

        static void Copy(Dictionary<string, int> from, Dictionary<string, int> to) {
            to.Clear();
            foreach (var p in from) to[p.Key] = p.Value;
        }
    }
}
