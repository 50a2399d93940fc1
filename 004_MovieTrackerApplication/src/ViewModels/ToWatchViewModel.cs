using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// One movie or series on the to-watch list.
    /// </summary>
    public class ToWatchViewModel
    {
        public Movie? Movie { get; set; }
        public TvSeries? TvSeries { get; set; }

        // "Movie" or "Series", the words the view compares.
        public string MediaType => Movie != null ? "Movie" : "Series";
        // The API id, which the remove and details actions take.
        public int Id => Movie?.ApiMovieId ?? TvSeries?.ApiSeriesId ?? 0;
        public string? Title => Movie?.Title ?? TvSeries?.Name;
        public string? PosterPath => Movie?.PosterUrl ?? TvSeries?.PosterUrl;
        public int TotalSeasons => TvSeries?.Seasons.Count ?? 0;
    }
}
