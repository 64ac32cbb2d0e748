// Stand-in for the Firebase Analytics library (namespace Firebase.Analytics). Not the real library:
// nothing is sent anywhere; each logged event is printed as one line to stderr.
using System;

namespace Firebase.Analytics
{
    /// <summary>
    /// Analytics events, printed instead of sent.
    /// </summary>
    public static class FirebaseAnalytics
    {
        static bool collectionEnabled = true;

        /// <summary>
        /// Prints "Analytics: name parameterName=parameterValue" to stderr while collection is enabled.
        /// </summary>
        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            if (!collectionEnabled)
            {
                return;
            }
            Console.Error.WriteLine("Analytics: " + name + " " + parameterName + "=" + parameterValue);
        }

        /// <summary>
        /// Turns event logging on or off (on by default).
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
        }
    }
}
