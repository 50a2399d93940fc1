using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// One watched movie or series with the user's rating of it.
    /// </summary>
    public class WatchedViewModel : ListItemViewModel
    {
        public Rating? UserRating { get; set; }

        public string? Genre => Movie?.Genre ?? TvSeries?.Genre;
        public string? WatchedPoster => Movie?.PosterUrl ?? TvSeries?.PosterUrl;
        // Nothing stores when a title was watched; the user's rating date is the nearest one.
        public DateTime? WatchedDate => UserRating?.CreatedDate;
        public int? UserScore => UserRating?.Score;
    }
}
