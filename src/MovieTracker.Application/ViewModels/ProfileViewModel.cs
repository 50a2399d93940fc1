/*
 * Carries a user's profile for display and editing: account fields, a stored image path, an
 * optional new upload, list visibility flags and domain entities for ratings and lists.
 */
using Microsoft.AspNetCore.Http;
using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// A user's profile; the lists stay null when the user keeps them private.
    /// </summary>
    public class ProfileViewModel
    {
        public string? UserId { get; set; }
        /// <summary>
        /// IUserAppService.Update locates the user by this name and throws KeyNotFoundException
        /// when none matches, as the admin tests show.
        /// </summary>
        public string? UserName { get; set; }
        public string? Email { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? PhoneNumber { get; set; }
        public string? ProfileImagePath { get; set; }
        /// <summary>
        /// An uploaded image file, separate from ProfileImagePath, which holds a path already
        /// stored.
        /// </summary>
        public IFormFile? NewProfileImage { get; set; }
        public DateTime JoinedDate { get; set; }
        public bool WatchedListIsPublic { get; set; }
        public bool ToWatchListIsPublic { get; set; }
        public IList<Rating>? Ratings { get; set; }
        public IEnumerable<Movie>? ToWatchMovies { get; set; }
        public IEnumerable<TvSeries>? ToWatchSeries { get; set; }
        public IEnumerable<Movie>? WatchedMovies { get; set; }
        public IEnumerable<TvSeries>? WatchedSeries { get; set; }
    }
}
