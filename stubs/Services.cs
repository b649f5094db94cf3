// Stand-ins for the services the game signs in to and shows ads from: the engine's social API with
// Play Games as its platform (a local player, the best score of each leaderboard kept in memory) and
// the ad service (no video; the ad counts as watched to the end unless a test says skipped).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Imported by LeaderBoardScript; nothing of it is called.
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum SignInStatus
    {
        Success,
        Failed
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        // A test may make sign-in fail.
        public static SignInStatus signInStatus = SignInStatus.Success;
        private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public ILocalUser localUser => this;
        public bool authenticated { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            var platform = new PlayGamesPlatform();
            Social.Active = platform;
            return platform;
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = signInStatus == SignInStatus.Success;
            callback(authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated)
            {
                bestScores[board] = Math.Max(score, bestScores.GetValueOrDefault(board));
            }
            callback(authenticated);
        }

        public void ShowLeaderboardUI(string board) => Debug.Log("Leaderboard " + board + ": best " + bestScores.GetValueOrDefault(board));
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // A test may have the ad skipped.
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ad " + placementId + ": " + result);
            options.resultCallback(result);
        }
    }
}
