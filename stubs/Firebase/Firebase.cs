// Stand-in for Firebase (Firebase, Firebase.Analytics): dependencies are always available and each
// analytics event is written as a log line "Analytics: NAME [param=value]".
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        /// <summary>
        /// Always Available here; the real check can fail on Android devices.
        /// </summary>
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;

        public static Task<DependencyStatus> FixDependenciesAsync() => Task.FromResult(CheckDependencies());
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";
        public const string EventLogin = "login";

        public static bool collectionEnabled { get; private set; }

        public static void SetAnalyticsCollectionEnabled(bool enabled) => collectionEnabled = enabled;

        public static void SetUserProperty(string name, string property) => Debug.Log("Analytics: user " + name + "=" + property);

        /// <summary>
        /// Logs even after collection is disabled, unlike the real SDK.
        /// </summary>
        public static void LogEvent(string name) => Debug.Log("Analytics: " + name);

        public static void LogEvent(string name, Parameter parameter) =>
            Debug.Log("Analytics: " + name + " " + parameter.name + "=" + parameter.value);
    }
}
