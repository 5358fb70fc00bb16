// Stand-in for the AppsFlyer SDK: records the key, app id and init call, and logs them.
using UnityEngine;

public static class AppsFlyer
{
    public static string devKey { get; private set; }
    public static string appId { get; private set; }
    public static string callbackObject { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        devKey = key;
        Debug.Log("AppsFlyer: key " + key);
    }

    public static void setAppID(string id)
    {
        appId = id;
        Debug.Log("AppsFlyer: app id " + id);
    }

    public static void init(string key, string callbackObjectName)
    {
        devKey = key;
        callbackObject = callbackObjectName;
        Debug.Log("AppsFlyer: init " + callbackObjectName);
    }
}
