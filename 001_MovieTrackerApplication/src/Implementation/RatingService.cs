using MovieTracker.Application.Abstraction;
using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.Implementation;

public partial class RatingService : IRatingService
{
    public async Task CreateRatingAsync(int? movieId, int? tvSeriesId, int score, string comment, int userId)
    {
        var rating = new Rating
        {
            MovieId = movieId,
            TvSeriesId = tvSeriesId,
            Score = score,
            Comment = comment,
            UserId = userId,
            CreatedAt = DateTime.Now
        };

        await _ratingRepository.AddAsync(rating);
        await _ratingRepository.CompleteAsync();
    }

    public async Task<Rating?> GetUserRatingAsync(int userId, int? movieId, int? tvSeriesId)
    {
        var ratings = await _ratingRepository.FindAsync(r =>
            r.UserId == userId &&
            r.MovieId == movieId &&
            r.TvSeriesId == tvSeriesId);

        return ratings.FirstOrDefault();
    }

    public async Task<Rating?> GetRatingByIdAsync(int id)
    {
        return await _ratingRepository.GetByIdAsync(id);
    }

    public async Task UpdateRatingAsync(int ratingId, int score, string comment, int userId)
    {
        var rating = await _ratingRepository.GetByIdAsync(ratingId);
        if (rating != null && rating.UserId == userId)
        {
            rating.Score = score;
            rating.Comment = comment;
            rating.CreatedAt = DateTime.UtcNow;

            _ratingRepository.Update(rating);
            await _ratingRepository.CompleteAsync();
        }
    }

    public async Task DeleteRatingAsync(int ratingId, int userId)
    {
        var rating = await _ratingRepository.GetByIdAsync(ratingId);
        if (rating != null && rating.UserId == userId)
        {
            _ratingRepository.Remove(rating);
            await _ratingRepository.CompleteAsync();
        }
    }

    public async Task<bool> DeleteReviewAsync(int reviewId)
    {
        try
        {
            var reviewToDel = (await _ratingRepository.FindAsync(m => m.Id == reviewId)).FirstOrDefault();
            if (reviewToDel == null)
            {
                return false;
            }
            else
            {
                _ratingRepository.Remove(reviewToDel);
                await _ratingRepository.CompleteAsync();
                return true;
            }

        }
        catch (Exception)
        {
            return false;
        }
    }

    public async Task<IList<Rating>> GetRatingsForMovieAsync(int movieId)
    {
        return await _ratingRepository.FindAsync(r =>
            r.MovieId == movieId );
    }

    public async Task<IList<Rating>> GetRatingsForSeriesAsync(int seriesId)
    {
        return await _ratingRepository.FindAsync(r =>
            r.TvSeriesId == seriesId );
    }
}
