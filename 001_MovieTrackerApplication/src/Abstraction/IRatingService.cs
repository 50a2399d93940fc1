using MovieTracker.Domain.Entities;
using MovieTracker.Application.ViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MovieTracker.Application.Abstraction
{
    /// <summary>
    /// Ratings and reviews for either a movie or a TV series.
    /// </summary>
    public interface IRatingService
    {
        /// <summary>
        /// Both movieId and tvSeriesId are nullable; the pair says which kind of title is being
        /// rated.
        /// </summary>
        Task CreateRatingAsync(int? movieId, int? tvSeriesId, int score, string comment, int userId);
        Task<Rating> GetUserRatingAsync(int userId, int? movieId, int? tvSeriesId);
        Task<Rating> GetRatingByIdAsync(int id);
        /// <summary>
        /// Update and delete take the acting userId along with the rating id.
        /// </summary>
        Task UpdateRatingAsync(int ratingId, int score, string comment, int userId);
        Task DeleteRatingAsync(int ratingId, int userId);
        Task<bool> DeleteReviewAsync(int reviewId);
        Task<IList<Rating>> GetRatingsForMovieAsync(int movieId);
        Task<IList<Rating>> GetRatingsForSeriesAsync(int seriesId);
    }
}
