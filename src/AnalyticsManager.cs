using GameAnalyticsSDK;

/// <summary>
/// The game's one door to GameAnalytics.
/// </summary>
public static class AnalyticsManager
{
    /// <summary>
    /// A design event; its name parts are separated by ':' (for example "Game:start").
    /// </summary>
    public static void NewDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void NewDesignEvent(string eventName, float eventValue)
    {
        GameAnalytics.NewDesignEvent(eventName, eventValue);
    }

    /// <summary>
    /// A currency gained (Source) or spent (Sink).
    /// </summary>
    public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
    }

    /// <summary>
    /// A real-money purchase on Google Play; amount is in cents.
    /// </summary>
    public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
    {
        GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, cartType, receipt, signature);
    }
}
