using UnityEngine;

/// <summary>
/// Sets the AppsFlyer key and app ID, then starts tracking with a callback named by string.
/// </summary>
public class MyAppflyer : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }
    void AppsFlyerTrackerCallbacks()
    {
        Debug.Log("AppsFlyerTrackerCallbacks ...");
    }
    // Update is called once per frame
    void Update()
    {

    }

}
