using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using MovieTracker.Application.Interfaces;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain;
using MovieTracker.Domain.Entities;
using Microsoft.AspNetCore.Authorization;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class RatingController : Controller
    {
        private readonly IRatingService _ratingService;
        private readonly IMovieQueryService _movieQueryService;
        private readonly ISeriesQueryService _seriesQueryService;

        public RatingController(
            IRatingService ratingService,
            IMovieQueryService movieQueryService,
            ISeriesQueryService seriesQueryService)
        {
            _ratingService = ratingService;
            _movieQueryService = movieQueryService;
            _seriesQueryService = seriesQueryService;
        }

        [HttpGet]
        public async Task<IActionResult> Add(int movieId)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;

            bool alreadyRated = await _ratingService
                .HasUserAlreadyRatedMovieAsync(userId, movieId);

            if (alreadyRated)
            {
                TempData["Message"] = "You have already rated this movie.";
                return RedirectToAction("Index", "Watched");
            }

            // 2. שליפת פרטי הסרט (באמצעות ה-Query Service במקום ה-Repo הישיר)
            var movieDetail = await _movieQueryService.GetMovieDetailsAsync(movieId);

            if (movieDetail == null)
            {
                return NotFound("Movie not found");
            }

            // 3. העברת המידע ל-View באמצעות ה-ViewModel
            var viewModel = new RatingViewModel
            {
                MovieId = movieId,
                MovieTitle = movieDetail.Title, // קיחת הטייטל מה-DTO
                Score = 3 // ברירת מחדל
            };

            return View(viewModel);
        }

        [HttpGet]
        public async Task<IActionResult> AddTvShowRating(int seriesId)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;

            // שליפת מידע על הסדרה
            var seriesDetail = await _seriesQueryService.GetSeriesDetailsAsync(seriesId);

            if (seriesDetail == null)
            {
                return NotFound();
            }

            var viewModel = new RatingViewModel
            {
                SeriesId = seriesId, // שדה חדש ב-VM
                MovieTitle = seriesDetail.Title, // משתמשים באותו שדה בתצוגה
                Score = 3
            };

            return View("Add", viewModel); // מעלים את אותו View
        }

        public async Task<IActionResult> Add(RatingViewModel model)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;

            if (!ModelState.IsValid) return View(model);

            try
            {
                if (model.MovieId.HasValue)
                {
                    // דירוג סרט
                    await _ratingService.AddMovieRatingAsync(
                        userId, model.MovieId.Value, model.Score,
                        model.IsPublic, model.Comment);
                }
                else if (model.SeriesId.HasValue)
                {
                    // דירוג סדרה
                    await _ratingService.AddTvShowRatingAsync(
                        userId, model.SeriesId.Value, model.Score,
                        model.IsPublic, model.Comment);
                }

                TempData["Message"] = "Rated successfully!";
                return RedirectToAction("Index", "Watched");
            }
            catch (InvalidOperationException ex)
            {
                ModelState.AddModelError("", ex.Message);
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", "An error occurred: " + ex.Message);
            }
            return View(model);
        }

        [HttpGet]
        public async Task<IActionResult> Edit(int id)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;

            // I. שליפת הביקורת הקיימת באמצעות ה-Service
            // אנחנו מוודאים שהביקורת שייכת למשתמש המחובר for security reasons
            var existingRating = await _ratingService.GetRatingByIdAndUserAsync(id, userId);

            if (existingRating == null)
            {
                return NotFound("הדירוג המבוקש לא נמצא");
            }

            // II. ממירים מה-Domain Entity (עם כל מיני אובייקטים מוקנים) ל-ViewModel פשוט
            // ב-Edit אנחנו לא בהכרח צריכים לשלוח את כל שמות הסרט מחדש, אבל מומלץ שיהיה גיבוי בשדה MovieName ב-VM.
            // לכן נמלא את ה-VM עם כל המידע שצריך על פי הסוג של הביקורת!
            var viewModel = new RatingViewModel
            {
                Id = existingRating.Id,
                Score = existingRating.Score,
                IsPublic = existingRating.IsPublic,
                Comment = existingRating.Comment,

                MovieId = existingRating.MovieId,
                SeriesId = existingRating.SeriesId,
                MovieTitle = existingRating.Movie?.Title ?? existingRating.Series?.Title
            };

            return View(viewModel);
        }

        // POST: Rating/Edit
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(RatingViewModel model)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            if (!ModelState.IsValid) return View(model);

            var rating = await _ratingService.GetRatingByIdAndUserAsync(model.Id, userId);

            if (rating == null)
            {
                TempData["ErrorMessage"] = "Invalid value";
                return RedirectToAction("Index", "Watched");
            }

            rating.Score = model.Score;
            rating.IsPublic = model.IsPublic;
            rating.Comment = model.Comment;

            await _ratingService.UpdateAsync(rating);

            TempData["SuccessMessage"] = "Review updated successfully!";
            return RedirectToAction("Index", "Watched");
        }
        // POST: Rating/Delete
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;

            // שימוש בסרביס הגנרי שמסתיר את ה-Repository
            var rating = await _ratingService.GetRatingByIdAndUserAsync(id, userId);
            if (rating != null)
            {
                await _ratingService.DeleteAsync(rating);
                await _ratingService.SaveChangesAsync();
            }

            return RedirectToAction("Index", "Watched");
        }
    }
}
