namespace TourneyManager.Common.Tourney
{
    /// <summary>
    /// A background picture for the timer screen, looked up by its ID.
    /// </summary>
    public class BackgroundProfile : ThemeProfile
    {
        public int ProfileID { get; set; }
    }
}
