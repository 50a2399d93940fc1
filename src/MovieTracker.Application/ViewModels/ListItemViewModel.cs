using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// One movie or series of a user's list; the to-watch and watched items build on it.
    /// </summary>
    public class ListItemViewModel
    {
        public Movie? Movie { get; set; }
        public TvSeries? TvSeries { get; set; }

        // "Movie" or "Series", the words the views compare.
        public string MediaType => Movie != null ? "Movie" : "Series";
        // The API id, which the remove and details actions take.
        public int Id => Movie?.ApiMovieId ?? TvSeries?.ApiSeriesId ?? 0;
        public string? Title => Movie?.Title ?? TvSeries?.Name;
    }
}
