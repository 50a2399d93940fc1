/*
 * Creates, edits and deletes a user's ratings of movies or TV series. The GET actions read titles
 * straight from the database context to label the form, and the writes go through the rating
 * service together with the current user's id from the security service. One RatingViewModel
 * serves both kinds of rating, with either MovieId or tvSeriesId set, and each successful create
 * or edit redirects to the Watched controller's Index.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database;

namespace MovieTracker.Web.Areas.Customer.Controllers;

[Area(nameof(Customer))]
[Authorize]
public class RatingController(
    ISecurityService securityService,
    IRatingService ratingService,
    MovieTrackerDbContext context)
    : Controller
{
    [HttpGet]
    public async Task<IActionResult> Add(int movieId)
    {
        // FindAsync looks the movie up by primary key, and an unknown id gives 404 before any form
        // is built.
        var movie = await context.Movies.FindAsync(movieId);
        if (movie == null) return NotFound();

        var model = new RatingViewModel
        {
            MovieId = movieId,
            Title = movie.Title
        };
        return View(model);
    }
    [HttpGet]
    public async Task<IActionResult> AddTvShowRating(int seriesId)
    {
        var series = await context.TvSeries.FindAsync(seriesId);
        if (series == null) return NotFound();

        var model = new RatingViewModel
        {
            tvSeriesId = seriesId,
            Title = series.Name
        };
        // The TV series form reuses the Add view, with tvSeriesId set and MovieId left unset.
        return View("add", model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Add(RatingViewModel model)
    {
        if (ModelState.IsValid)
        {
            var currentUserId = await securityService.GetCurrentUserId(User);
            // Both ids are passed as they arrive, so the service receives whichever one the form
            // carried.
            await ratingService.CreateRatingAsync(model.MovieId, model.tvSeriesId, model.Score,model.Comment,currentUserId);
            return RedirectToAction("Index", "Watched");
        }

        return View(model);
    }

    [HttpGet]
    public async Task<IActionResult> Edit(int id)
    {
        var currentUserId = await securityService.GetCurrentUserId(User);
        var rating = await ratingService.GetRatingByIdAsync(id);
        // A rating owned by another user gives the same 404 as a missing one.
        if (rating == null || rating.UserId != currentUserId)
        {
            return NotFound();
        }

        string? title = null;
        // The movie id is checked first, so the title comes from the series only when no movie id
        // is set; if the referenced record is gone, the title stays null.
        if (rating.MovieId.HasValue)
        {
            var movie = await context.Movies.FirstOrDefaultAsync(m => m.Id == rating.MovieId.Value);
            title = movie?.Title;
        }
        else if (rating.TvSeriesId.HasValue)
        {
            var tvSeries = await context.TvSeries.FirstOrDefaultAsync(s => s.Id == rating.TvSeriesId.Value);
            title = tvSeries?.Name;
        }
        
        var model = new RatingViewModel
        {
            Id = rating.Id,
            Score = rating.Score,
            Comment = rating.Comment,
            MovieId = rating.MovieId,
            tvSeriesId = rating.TvSeriesId,
            Title = title
        };

        return View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(RatingViewModel model)
    {
        if (ModelState.IsValid)
        {
            var currentUserId = await securityService.GetCurrentUserId(User);
            try
            {
                // Any exception from the update becomes one generic form error, and the form is
                // redisplayed.
                await ratingService.UpdateRatingAsync(model.Id, model.Score, model.Comment, currentUserId);
            }
            catch (Exception)
            {
                ModelState.AddModelError("", "Unable to update review.");
                return View(model);
            }
           
            return RedirectToAction("Index", "Watched");
        }

        return View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id)
    {
        var currentUserId = await securityService.GetCurrentUserId(User);
        try
        {
            // Any failure, including deleting a rating that is not the user's, ends in the same
            // redirect, with a message.
            await ratingService.DeleteRatingAsync(id, currentUserId);
        }
        catch (Exception)
        {
            // TempData carries this message across the redirect into the next request.
            TempData["Error"] = "The rating could not be deleted.";
        }

        return RedirectToAction("Index", "Watched");
    }
}
