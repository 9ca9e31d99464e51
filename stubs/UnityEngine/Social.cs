// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms): a local player who signs in, a
// leaderboard and achievements kept in memory by the active platform, and the platform UIs, which
// print what they would show. Local is the platform active until a game activates another.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; }
        long value { get; }
        string formattedValue { get; }
        string userID { get; }
        DateTime date { get; }
        int rank { get; }
    }

    /// <summary>
    /// This interface has only these five members, while Unity's also has LoadScores,
    /// LoadAchievements and more, so a platform's LoadScores can be reached only through its own
    /// type.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public static class Social
    {
        /// <summary>
        /// Active is a plain field that starts as Local on every platform, where Unity starts with
        /// the platform's own default, such as Game Center on iOS.
        /// </summary>
        public static ISocialPlatform Active = new Local();

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }

    public class Local : ISocialPlatform
    {
        protected class User : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName { get { return "Local User"; } }
            public string id { get { return "0"; } }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
        }

        protected class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public string formattedValue { get { return value.ToString(); } }
            public string userID { get; set; }
            public DateTime date { get; set; }
            public int rank { get; set; }
        }

        protected readonly User user = new User();
        protected readonly List<Score> scores = new List<Score>();
        protected readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public ILocalUser localUser { get { return user; } }

        /// <summary>Progress only rises; reports fail while signed out.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
                achievements[achievementID] = Math.Max(progress, achievements.TryGetValue(achievementID, out double old) ? old : 0);
            callback(user.authenticated);
        }

        /// <summary>Keeps each player's best score on a board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                Score mine = scores.FirstOrDefault(s => s.leaderboardID == board && s.userID == user.id);
                if (mine == null) scores.Add(mine = new Score { leaderboardID = board, userID = user.id });
                if (score > mine.value) { mine.value = score; mine.date = DateTime.Now; }
            }
            callback(user.authenticated);
        }

        /// <summary>A board's scores, best first, ranked from 1.</summary>
        protected IScore[] Board(string board)
        {
            Score[] ranked = scores.Where(s => s.leaderboardID == board).OrderByDescending(s => s.value).ToArray();
            for (int i = 0; i < ranked.Length; i++) ranked[i].rank = i + 1;
            return ranked;
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("[Achievements] " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
        }

        public virtual void ShowLeaderboardUI()
        {
            foreach (string board in scores.Select(s => s.leaderboardID).Distinct().ToArray()) PrintBoard(board);
        }

        protected void PrintBoard(string board)
        {
            Debug.Log("[Leaderboard " + board + "] " + string.Join(", ", Board(board).Select(s => s.rank + ". " + s.userID + " " + s.value)));
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>The iOS platform; this game activates Play Games instead.</summary>
    public class GameCenterPlatform : Local { }
}
