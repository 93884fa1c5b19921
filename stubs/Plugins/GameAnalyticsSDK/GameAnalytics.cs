// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK.GameAnalytics): every event is printed to stdout.
using System;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

    public static class GameAnalytics
    {
        static void Print(string s) => Console.WriteLine("[GameAnalytics] " + s);
        static string F(float v) => v.ToString(CultureInfo.InvariantCulture);

        public static void NewDesignEvent(string eventName) => Print("design " + eventName);
        public static void NewDesignEvent(string eventName, float eventValue) => Print("design " + eventName + " = " + F(eventValue));

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
            => Print("resource " + flowType + " " + F(amount) + " " + currency + " " + itemType + ":" + itemId);

        /// <summary>
        /// The receipt and signature are ignored here, while the real SDK sends them for purchase
        /// validation.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
            => Print("business " + amount + " " + currency + " " + itemType + ":" + itemId + " cart " + cartType);
    }
}
