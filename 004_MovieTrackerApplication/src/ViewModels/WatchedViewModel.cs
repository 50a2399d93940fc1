using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// One watched movie or series with the user's rating of it.
    /// </summary>
    public class WatchedViewModel
    {
        public Movie? Movie { get; set; }
        public TvSeries? TvSeries { get; set; }
        public Rating? UserRating { get; set; }

        public string MediaType => Movie != null ? "Movie" : "Series";
        // The API id, which the remove and details actions take.
        public int Id => Movie?.ApiMovieId ?? TvSeries?.ApiSeriesId ?? 0;
        public string? Title => Movie?.Title ?? TvSeries?.Name;
        public string? Genre => Movie?.Genre ?? TvSeries?.Genre;
        public string? WatchedPoster => Movie?.PosterUrl ?? TvSeries?.PosterUrl;
        // Nothing stores when a title was watched; the user's rating date is the nearest one.
        public DateTime? WatchedDate => UserRating?.CreatedDate;
        public int? UserMovieHateRate => UserRating?.Score;
    }
}
