/*
 * Registers itself in Services and shows Unity Ads videos for a zone, with StartingRegion as the
 * default. The result callback only logs and grants no reward.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class RewardVideo : MonoBehaviour
{
    private void Awake()
    {
        Services.RewardVideo = this;
    }

    public void ShowVideo(string zoneID = "StartingRegion")
    {
        // When the zone has no ad ready, nothing is shown and no callback runs.
        if (Advertisement.IsReady(zoneID))
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(zoneID, options);
        }
    }

    public static bool IsReady(string zoneID = "StartingRegion")
    {
        // An empty zone id is passed on as null rather than as an empty string.
        if (string.IsNullOrEmpty(zoneID))
        {
            zoneID = null;
        }

        return Advertisement.IsReady(zoneID);
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                break;
        }
    }
}
