/*
 * Contract for ratings that carry a score and optional comment and point at a movie or a TV series
 * through two nullable ids; update and delete also take the acting user's id.
 */
using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.Abstraction
{
    public interface IRatingService
    {
        Task CreateRatingAsync(int? movieId, int? tvSeriesId, int score, string? comment, int userId);
        Task<Rating?> GetUserRatingAsync(int userId, int? movieId, int? tvSeriesId);
        Task<Rating?> GetRatingByIdAsync(int id);
        Task UpdateRatingAsync(int ratingId, int score, string? comment, int userId);
        Task DeleteRatingAsync(int ratingId, int userId);

        Task<bool> DeleteReviewAsync(int reviewId);

        Task<IList<Rating>> GetRatingsForMovieAsync(int movieId);

        Task<IList<Rating>> GetRatingsForSeriesAsync(int seriesId);

    }
}
