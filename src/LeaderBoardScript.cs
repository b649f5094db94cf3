/*
 * Hooks the game up to the Google Play Games leaderboard: Start activates the platform, hides the
 * leaderboard button and authenticates, revealing the button only on success. ReportScore, called
 * with a new best, submits only when signed in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class LeaderBoardScript : MonoBehaviour {

    public Button leaderboardButton;
    /// <summary>
    /// The same id opens the leaderboard UI and receives reported scores.
    /// </summary>
    private string leaderboardId = "YOUR_LEADERBOARD_ID";

    // Use this for initialization
    void Start ()
    {
        leaderboardButton.gameObject.SetActive(false);
        leaderboardButton.onClick.AddListener(OnLeaderBoardClicked);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        AuthenticateToGameCenter();
    }

    private void OnLeaderBoardClicked()
    {
        ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(leaderboardId);
    }

    public void AuthenticateToGameCenter()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                leaderboardButton.gameObject.SetActive(true);
                Debug.Log("Authentication Sucess");
            }
            else
            {
                Debug.Log("Authentication failed");
            }
        });
    }

    public void ReportScore(long score)
    {
        // While signed out the call does nothing; results are only logged.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, leaderboardId, (bool success) =>
            {
                if (success)
                {
                        
                    Debug.Log("Reported score successfully");
                    Debug.Log("New Score:" + score);
                }
                else
                {
                    Debug.Log("Failed to report score");
                }
            });
        }
    }
}
