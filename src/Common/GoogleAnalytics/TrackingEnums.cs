namespace SilverlightGoogleAnalytics.Enums
{
    /// <summary>
    /// The part of the app an analytics event comes from.
    /// </summary>
    public enum TrackingCategories
    {
        PTMSetup,
        Timer
    }

    /// <summary>
    /// The app actions that are tracked.
    /// </summary>
    public enum TrackingActions
    {
        UpgradedToNewVersion,
        InstalledFromWeb,
        InstalledFromWebFailed,
        UnhandledErrorOccured,
        TourneyStarted
    }
}
