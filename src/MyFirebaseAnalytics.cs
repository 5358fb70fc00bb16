/*
 * Sets up Firebase Analytics at Start and gives the rest of the game event logging through
 * Singleton. If dependencies are unavailable, it asks Firebase to fix them and checks again in the
 * continuation, initializing only when they become available. Initializing enables collection and
 * sets the sign-up method user property; the LogEvent overloads forward straight to Firebase.
 */
using Firebase.Analytics;
using UnityEngine;
using Firebase;

public class MyFirebaseAnalytics : Singleton<MyFirebaseAnalytics>
{

    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    // Start is called before the first frame update
    void Start()
    {
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            // The continuation runs when the async fix finishes and may run off Unity's main
            // thread.
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase(); // Initialize Firebase
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase(); // Initialize Firebase
        }
    }
    void InitializeFirebase()
    {
        Debug.Log("Enabling data collection.");
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        Debug.Log("Set user properties.");
        // Set the user's sign up method.
        FirebaseAnalytics.SetUserProperty(
          FirebaseAnalytics.UserPropertySignUpMethod,
          "Google");

    }

    void OnDestroy()
    {
    }
    public void AnalyticsLogin()
    {
        Debug.Log("Logging a login event.");
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
    }
    public void LogEvent(string text)
    {
        FirebaseAnalytics.LogEvent(text);
    }
    /// <summary>
    /// Attaches the value as a "score" parameter; OnLoseGame uses it to send the point count with
    /// "game_failed".
    /// </summary>
    public void LogEvent(string text, int score)
    {
        FirebaseAnalytics.LogEvent(
                     text,
                     new Parameter("score", score));

    }
}
