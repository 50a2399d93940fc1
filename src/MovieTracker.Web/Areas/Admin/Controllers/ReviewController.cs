/*
 * Lets administrators view, edit and delete user ratings. The list and the edit form load ratings
 * from the database context with their user attached. The edit form also looks up the rated item's
 * title in either the movies table or the TV series table. Saving goes through the rating service
 * using the rating owner's user id, and deleting goes through the same service. Both return to the
 * list when they succeed.
 */
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
namespace MovieTracker.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    [Authorize(Roles = "Admin")]
    public class ReviewController : Controller
    {
        private readonly IRatingService _ratingService;
        private readonly MovieTrackerDbContext _context;
        public ReviewController(IRatingService ratingService, MovieTrackerDbContext context)
        {
            _ratingService = ratingService;
            _context = context;
        }

        public async Task<IActionResult> Select()
        {
            // Including the user loads each rating's author in the same query, so the list view
            // can show who wrote it.
            var ratings = await _context.Ratings
                .Include(r => r.User)
                .ToListAsync();
            return View(ratings);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            var deleted = await _ratingService.DeleteReviewAsync(id);
            
            if (deleted)
            {
                return RedirectToAction(nameof(Select));
            }
            return NotFound();
        }

        [HttpGet]
        public async Task<IActionResult> Edit(int id)
        {
            var rating = await _context.Ratings
                .Include(r => r.User)
                .FirstOrDefaultAsync(r => r.Id == id);
            
            if (rating == null)
            {
                return NotFound();
            }

            string? title = null;
            // The movie id is checked first, so a rating that carries both ids shows the movie's
            // title. If a rating has neither id, or the item it points to is missing, Title stays
            // null.
            if (rating.MovieId.HasValue)
            {
                var movie = await _context.Movies.FirstOrDefaultAsync(m => m.Id == rating.MovieId.Value);
                title = movie?.Title;
            }
            else if (rating.TvSeriesId.HasValue)
            {
                var tvSeries = await _context.TvSeries.FirstOrDefaultAsync(s => s.Id == rating.TvSeriesId.Value);
                title = tvSeries?.Name;
            }

            var model = new RatingViewModel
            {
                Id = rating.Id,
                MovieId = rating.MovieId,
                tvSeriesId = rating.TvSeriesId,
                Score = rating.Score,
                Comment = rating.Comment,
                Title = title
            };
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(RatingViewModel model)
        {
            if (!ModelState.IsValid)
            {
                return View(model);
            }

            // Reloading the stored rating supplies its UserId, so the service gets the original
            // author's id rather than the signed-in administrator's.
            var rating = await _context.Ratings.FirstOrDefaultAsync(r => r.Id == model.Id);
            if (rating == null)
            {
                return NotFound();
            }

            try
            {
                await _ratingService.UpdateRatingAsync(model.Id, model.Score, model.Comment, rating.UserId);
            }
            catch (System.Exception ex)
            {
                // Any exception from the service is shown as a form-level message instead of an
                // error page, and the form keeps the submitted values.
                ModelState.AddModelError("", ex.Message);
                return View(model);
            }
            
            return RedirectToAction(nameof(Select));
        }
    }
}
