/*
 * Holds a search query and its type, the matching movies, series and users, and the current user's
 * to-watch and watched API ids for marking results.
 */
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Identity;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// The query, its type and the results of one kind, with the user's list marks.
    /// </summary>
    public class SearchViewModel
    {
        public string? Query { get; set; }
        public string? SearchType { get; set; }
        public IEnumerable<Movie> Movies { get; set; } = new List<Movie>();
        public IEnumerable<TvSeries> TvSeries { get; set; } = new List<TvSeries>();
        public IEnumerable<User> Users { get; set; } = new List<User>();
        public List<int> UserToWatchMovieApiIds { get; set; } = new();
        public List<int> UserWatchedMovieApiIds { get; set; } = new();
        /// <summary>
        /// Series ids have their own lists, apart from the movie id lists above.
        /// </summary>
        public List<int> UserToWatchShowApiIds { get; set; } = new();
        public List<int> UserWatchedShowApiIds { get; set; } = new();
        /// <summary>
        /// Defaults to 1 when no page is set.
        /// </summary>
        public int CurrentPage { get; set; } = 1;
    }
}
