// Stand-in for UnityEngine.Social and the SocialPlatforms interfaces (Unity engine): a local platform whose user is not authenticated, so requests fail.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore[] scores { get; }
    }

    public interface ISocialPlatform
    {
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void LoadScores(ILeaderboard board, Action<bool> callback);
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
    }

    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public string id { get { return "0"; } }
            public string userName { get { return "Lerpz"; } }
            public bool authenticated { get { return false; } }
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public IScore[] scores { get; } = new IScore[0];
        }

        internal readonly ILocalUser m_user = new User();

        public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
        public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
        public void LoadScores(ILeaderboard board, Action<bool> callback) { callback(false); }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback(new IUserProfile[0]); }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static readonly Local s_local = new Local();

        public static ISocialPlatform Active { get { return s_local; } }
        public static ILocalUser localUser { get { return s_local.m_user; } }
    }
}
