/*
 * Creates, reads, updates and deletes Rating rows through the shared database context. Each rating
 * points at a movie, a TV series or both, through nullable ids. Owner-scoped update and delete
 * match on both rating id and user id. DeleteReviewAsync matches on id alone and reports a missing
 * row as false instead of throwing. The per-title listings filter through the related Movie or
 * TvSeries entity and load each rating's User.
 */
using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MovieTracker.Application.Implementation
{
    public class RatingService : IRatingService
    {
        private MovieTrackerDbContext _context;
        public RatingService(MovieTrackerDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// At least one target id is required; both may be set, and the score and comment are
        /// stored as given, stamped with the current UTC time.
        /// </summary>
        public async Task CreateRatingAsync(int? movieId, int? tvSeriesId, int score, string comment, int userId)
        {
            if (!movieId.HasValue && !tvSeriesId.HasValue)
            {
                throw new ArgumentException("Either movieId or tvSeriesId must be provided.");
            }

            var rating = new Rating
            {
                MovieId = movieId,
                TvSeriesId = tvSeriesId,
                Score = score,
                Comment = comment,
                CreatedDate = DateTime.UtcNow,
                UserId = userId
            };
            _context.Ratings.Add(rating);
            await _context.SaveChangesAsync();
        }
        /// <summary>
        /// Returns the first rating by this user that matches either given id. If both ids are null
        /// the predicate is false for every row and the result is null. If both are given, a match
        /// on either one counts.
        /// </summary>
        public async Task<Rating> GetUserRatingAsync(int userId, int? movieId, int? tvSeriesId)
        {
            return await _context.Ratings
                                  .FirstOrDefaultAsync(r => r.UserId == userId &&
                                  ((movieId.HasValue && r.MovieId == movieId) || (tvSeriesId.HasValue && r.TvSeriesId == tvSeriesId)));
        }

        public async Task<Rating> GetRatingByIdAsync(int id)
        {
            return await _context.Ratings
                                  .FirstOrDefaultAsync(r => r.Id == id);
        }



        /// <summary>
        /// Because the lookup also filters on userId, a rating owned by someone else raises the
        /// same exception as a missing one.
        /// </summary>
        public async Task UpdateRatingAsync(int ratingId, int score, string comment, int userId)
        {
            var rating = await _context.Ratings
                                       .FirstOrDefaultAsync(r => r.Id == ratingId && r.UserId == userId);

            if (rating == null)
            {
                throw new Exception("Rating not found or unauthorized.");
            }

            rating.Score = score;
            rating.Comment = comment;

            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Uses the same owner-scoped lookup as UpdateRatingAsync, then removes the row and saves.
        /// </summary>
        public async Task DeleteRatingAsync(int ratingId, int userId)
        {
            var rating = await _context.Ratings
                                       .FirstOrDefaultAsync(r => r.Id == ratingId && r.UserId == userId);

            if (rating == null)
            {
                throw new Exception("Rating not found or unauthorized.");
            }

            _context.Ratings.Remove(rating);

            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Looks the rating up by id only, with no user filter, and returns false rather than
        /// throwing when nothing matches; true means the row was removed and saved.
        /// </summary>
        public async Task<bool> DeleteReviewAsync(int reviewId)
        {
            var isReviewFound = false;
            // This lookup is synchronous, unlike the others in this class; only the save that
            // follows is awaited.
            var review = _context.Ratings.FirstOrDefault(r => r.Id == reviewId);
            if (review == null)
            {
                return isReviewFound;
            }
            _context.Ratings.Remove(review);
            await _context.SaveChangesAsync();
            isReviewFound = true;
            return isReviewFound;
        }

        /// <summary>
        /// movieId is compared with the related Movie's ApiMovieId, not with the rating's MovieId
        /// column, so callers pass that value.
        /// </summary>
        public async Task<IList<Rating>> GetRatingsForMovieAsync(int movieId)
        {
            return await _context.Ratings
                .Include(r => r.User)
                .Where(r => r.Movie.ApiMovieId == movieId)
                .ToListAsync();
        }

        /// <summary>
        /// Like the movie listing, this filters on the related series' ApiSeriesId and includes
        /// each rating's User.
        /// </summary>
        public async Task<IList<Rating>> GetRatingsForSeriesAsync(int seriesId)
        {
            return await _context.Ratings
                                  .Include(r => r.User)
                                  .Where(r => r.TvSeries.ApiSeriesId == seriesId)
                                  .ToListAsync();
        }


    }
}
