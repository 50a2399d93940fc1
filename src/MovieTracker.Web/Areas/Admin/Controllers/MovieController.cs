/*
 * Gives administrators a list of all movies and forms to edit or delete one. The list queries the
 * database context directly, while fetching, updating and deleting a single movie are handed to
 * the movie service. After a successful delete or update the browser is redirected to the list, so
 * a refresh does not resubmit the form.
 */
using MovieTracker.Application.Abstraction;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace MovieTracker.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    [Authorize(Roles = "Admin")]
    public class MovieController : Controller
    {
        private readonly IMovieService _movieService;
        private readonly MovieTrackerDbContext _context;
        public MovieController(IMovieService movieService, MovieTrackerDbContext context)
        {
            _movieService = movieService;
            _context = context;
        }
        public async Task<IActionResult> Select()
        {
            var movies = await _context.Movies.ToListAsync();
            return View(movies);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // A false result means the service removed nothing, and the caller gets 404 Not Found.
            var deleted = await _movieService.DeleteMovieAsync(id);
            if (deleted)
            {
                return RedirectToAction(nameof(Select));
            }
            return NotFound();
        }
        public async Task<IActionResult> Edit(int id)
        {
            var movie = await _movieService.GetMovieByIdAsync(id);

            if (movie == null)
            {
                return NotFound();
            }

            return View(movie);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Movie movie)
        {
            if (!ModelState.IsValid)
            {
                return View(movie);
            }
            // When the service returns false, the form is shown again with a summary error under
            // an empty key, and the user's edits are kept.
            var updated = await _movieService.UpdateMovieAsync(movie);
            if (updated)
            {
                return RedirectToAction(nameof(Select));
            }
            ModelState.AddModelError("", "Unable to update movie.");
            return View(movie);
        }
    }
}
