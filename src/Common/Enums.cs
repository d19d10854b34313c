namespace TourneyManager.Common
{
    /// <summary>
    /// What an app message is about; it picks the banner's icon.
    /// </summary>
    public enum SystemMessageType
    {
        Ads,
        Blinds,
        Chips,
        Payouts,
        Players,
        System,
        Timer,
        Tip,
        Tourney
    }

    /// <summary>
    /// The formats a chipset can be copied to the clipboard in.
    /// </summary>
    public enum ClipboardCopyFormat
    {
        Text,
        BBCode,
        HTML
    }

    /// <summary>
    /// Where the tourney is: waiting, running, paused or over.
    /// </summary>
    public enum TournamentStatus
    {
        NotStarted,
        Running,
        Paused,
        Ended
    }

    /// <summary>
    /// Whether a box shows its background profile's image or its background colour.
    /// </summary>
    public enum BackgroundType
    {
        Image,
        Color
    }

    /// <summary>
    /// The position of each box in Theme.BoxConfigurations.
    /// </summary>
    public enum BoxNumber
    {
        Background = 0,
        Table = 1,
        BoxOne = 2,
        BoxTwo = 3,
        Blinds = 4,
        ProgressBar = 5
    }

    /// <summary>
    /// The timer's sounds; each plays the file of the same name.
    /// </summary>
    public enum SoundFX
    {
        TimerStarted,
        TimerPaused,
        OneMinuteBlindWarning,
        TenSecondBlindWarning,
        NextLevel,
        TournamentEnded
    }
}
