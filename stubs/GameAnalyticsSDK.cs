// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK). Not the SDK; a plain stand-in that prints
// each design event instead of sending it.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics: " + eventName + " = " + eventValue.ToString(CultureInfo.InvariantCulture));
        }
    }
}
