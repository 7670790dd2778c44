/*
 * Shows a Unity Ads placement and reports each stage to Firebase Analytics under the UnityADS
 * event with an Event parameter.
 */
using Firebase.Analytics;
using RenriRio;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAds : MonoBehaviour {
    
    public string UnityAdsIdEviromnetValue;
    
    public void ShowRewardedAd()
    {
        // The placement id is looked up in the build configuration by the key in
        // UnityAdsIdEviromnetValue, on every call.
        var config = BuildConfigLoader.LoadConfiguration();
        var vid=config.GetEnviroment(UnityAdsIdEviromnetValue);
        // If the placement is not ready, nothing is shown and only NotReady is logged.
        if (Advertisement.IsReady(vid))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(vid, options);
            FirebaseAnalytics.LogEvent("UnityADS", new Parameter("Event", "Start"));
        } else {
            FirebaseAnalytics.LogEvent("UnityADS", new Parameter("Event", "NotReady"));
        }
    }

    void HandleShowResult (ShowResult result)
    {

        // Each outcome logs its own Event value to Firebase and a matching console message. Failed
        // uses an error log.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log ("The ad was successfully shown.");
                    FirebaseAnalytics.LogEvent("UnityADS", new Parameter("Event", "Success"));
                break;
            case ShowResult.Skipped:
                    FirebaseAnalytics.LogEvent("UnityADS", new Parameter("Event", "Skiped"));
                Debug.Log ("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                    FirebaseAnalytics.LogEvent("UnityADS", new Parameter("Event", "Failed"));
                Debug.LogError ("The ad failed to be shown.");
                break;
        }	
    }
}
