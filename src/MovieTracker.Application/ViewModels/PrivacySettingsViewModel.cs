namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// Whether others may see the user's watched and to-watch lists.
    /// </summary>
    public class PrivacySettingsViewModel
    {
        public bool IsWatchedListPublic { get; set; }
        public bool IsToWatchListPublic { get; set; }
    }
}
