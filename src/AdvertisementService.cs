/*
 * Wraps the rewarded placement in one call, ShowAd, which answers the listener with exactly one of
 * its two callbacks.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdvertisementService : MonoBehaviour
{
    public string rewardedPlacementId = "rewardedVideo";

    //shows a rewarded ad; only an ad watched to the end rewards the listener
    public void ShowAd(AdsListener listener)
    {
        // With no ad ready, the listener hears a skip at once, so a caller waiting on the ad
        // always gets an answer.
        if (!Advertisement.IsReady(rewardedPlacementId))
        {
            listener.OnSkippedVideo();
            return;
        }
        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            if (result == ShowResult.Finished)
            {
                listener.OnCompleteVideoWatch();
            }
            else
            {
                listener.OnSkippedVideo();
            }
        };
        Advertisement.Show(rewardedPlacementId, options);
    }
}
