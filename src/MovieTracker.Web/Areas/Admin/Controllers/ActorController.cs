/*
 * Lets administrators list, edit and delete actors in the Admin area. The list is read straight
 * from the database context, while single-actor lookups, updates and deletes go through the movie
 * service. Each POST action checks the anti-forgery token and redirects back to the list when it
 * succeeds. A failed delete answers 404, and a failed update shows the form again.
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
    public class ActorController : Controller
    {
        private readonly IMovieService _movieService;
        private readonly MovieTrackerDbContext _context;
        public ActorController(IMovieService movieService, MovieTrackerDbContext context)
        {
            _movieService = movieService;
            _context = context;
        }

        public async Task<IActionResult> Select()
        {
            var actors = await _context.Actors.ToListAsync();
            return View(actors);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // The service reports false when nothing was deleted, and this action turns that into
            // a 404 rather than an error page.
            var deleted = await _movieService.DeleteActorAsync(id);
            if (deleted)
            {
                return RedirectToAction(nameof(Select));
            }
            return NotFound();
        }
        public async Task<IActionResult> Edit(int id)
        {
            var actor = await _movieService.GetActorByIdAsync(id);

            if (actor == null)
            {
                return NotFound();
            }
            
            return View(actor);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Actor actor)
        {
            // Invalid input goes back to the same form so the validation messages show, and the
            // service is never called.
            if (!ModelState.IsValid)
            {
                return View(actor);
            }
            var updated = await _movieService.UpdateActorAsync(actor);
            if (updated)
            {
                return RedirectToAction(nameof(Select));
            }
            ModelState.AddModelError("", "Unable to update movie.");
            return View(actor);
        }
    }
}
