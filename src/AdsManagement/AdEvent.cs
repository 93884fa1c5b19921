namespace AdsManagement
{
    /// <summary>
    /// What an ad agent reports of an ad it shows.
    /// </summary>
    public enum AdEvent
    {
        Opened,
        Closed,
        Rewarded,
        Failed
    }
}
