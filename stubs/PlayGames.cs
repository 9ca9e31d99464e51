// Stand-in for the Google Play Games plug-in: a platform on the engine's local social platform,
// so the local player signs in, and scores and achievements are kept in memory. It adds sign-out,
// achievement steps, the default board for the UI, and loading scores and users.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled;
        static PlayGamesPlatform instance;
        string defaultLeaderboard;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null) instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null) instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SetDefaultLeaderboardForUI(string lbid) { defaultLeaderboard = lbid; }

        public void SignOut() { user.authenticated = false; }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (user.authenticated)
                achievements[achievementID] = (achievements.TryGetValue(achievementID, out double old) ? old : 0) + steps;
            callback(user.authenticated);
        }

        public void LoadScores(string leaderboardId, Action<IScore[]> callback) { callback(Board(leaderboardId)); }

        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            callback(userIds.Where(id => id == user.id).Select(id => (IUserProfile)user).ToArray());
        }

        public override void ShowLeaderboardUI() { PrintBoard(defaultLeaderboard); }
    }
}
