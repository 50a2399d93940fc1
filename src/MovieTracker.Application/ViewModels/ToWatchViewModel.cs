namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// One movie or series on the to-watch list.
    /// </summary>
    public class ToWatchViewModel : ListItemViewModel
    {
        public string? PosterPath => Movie?.PosterUrl ?? TvSeries?.PosterUrl;
        public int TotalSeasons => TvSeries?.Seasons.Count ?? 0;
    }
}
