/*
 * Manages the signed-in customer's watched list of movies and TV series. Each action first gets
 * the current user's id from the request's claims principal through the security service. It then
 * calls the movie or series service to add, list or remove items. The index merges both kinds into
 * one list of view models, attaches the user's own rating to each entry, and passes the active
 * filter to the view. The add and remove actions are POSTs that redirect when they finish.
 */
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class WatchedController : Controller
    {
        private readonly ISecurityService _securityService;
        private readonly IMovieService _movieService;
        private readonly IRatingService _ratingService;
        private readonly ISeriesServis _seriesServis;

        public WatchedController(ISecurityService securityService , IMovieService movieService , IRatingService ratingService, ISeriesServis seriesServis)
        {
            _securityService = securityService;
            _movieService = movieService;
            _ratingService = ratingService;
            _seriesServis = seriesServis;
        }

        [HttpPost]
        public async Task<IActionResult> AddToWatched(int movieId)
        {
            int userId = await _securityService.GetCurrentUserId(User);
            await _movieService.AddMovieToUserWatchedList(userId, movieId);
            // Adding a movie sends the user to the Movie controller's MovieIndex page, while
            // adding a series returns to this controller's Index.
            return RedirectToAction("MovieIndex","Movie");
        }
        [HttpPost]
        public async Task<IActionResult> AddSeriesToWatched(int seriesId)
        {
            int userId = await _securityService.GetCurrentUserId(User);
            await _seriesServis.AddSeriesToUserWatchedList(userId, seriesId);
            return RedirectToAction("Index");
        }
        //if all no parameter then list all movie and series that watched, if filter movie then list movies, if filter series then list series
        [HttpGet]
        public async Task<IActionResult> Index(string filter = "all")
        {
            int userId = await _securityService.GetCurrentUserId(User);
            var model = new List<WatchedViewModel>();
            
            // The filter is compared exactly, so a value such as "Movie" or any unknown word
            // matches neither branch, and the view gets an empty list.
            if (filter == "all" || filter == "movie")
            {
                var watchedMovies = await _movieService.GetWatchedList(userId);
                foreach (var movie in watchedMovies)
                {
                    // Null entries in the movie list are skipped, but series entries below are
                    // used without this check.
                    if (movie == null) continue;
                    // Zero is passed as the unused series id. The rating service is called once
                    // per movie, so the number of calls grows with the length of the list.
                    var userRating = await _ratingService.GetUserRatingAsync(userId, movieId: movie.Id, tvSeriesId: 0);
                    model.Add(new WatchedViewModel
                    {
                        Movie = movie,
                        TvSeries = null,
                        UserRating = userRating
                    });
                }
            }
            
            if (filter == "all" || filter == "series")
            {
                var watchedSeries = await _seriesServis.GetWatchedSeriesList(userId);
                foreach (var series in watchedSeries)
                {
                    var userRating = await _ratingService.GetUserRatingAsync(userId, movieId: 0, tvSeriesId: series.Id);
                    model.Add(new WatchedViewModel
                    {
                        Movie = null,
                        TvSeries = series,
                        UserRating = userRating
                    });
                }
            }
            // The filter is handed back to the view exactly as it was received.
            ViewBag.CurrentFilter = filter;
            return View(model);
        }
        public async Task<IActionResult> MovieDetails(int id)
        {
            var movie = await _movieService.GetMovieDetailAsync(id);
            if (movie == null)
            {
                return NotFound();
            }
            return View(movie);
        }
        [HttpPost]
        public async Task<IActionResult> RemoveFromWatchlist(int movieId)
        {
            int userId = await _securityService.GetCurrentUserId(User);
            // MovieListType.Watched names which of the user's lists the movie is removed from, and
            // series removal below passes the same value.
            await _movieService.RemoveMovieFromUserWatchList(userId, movieId, MovieListType.Watched);
            return RedirectToAction(nameof(Index));
        }
        [HttpPost]
        public async Task<IActionResult> RemoveSeriesFromWatchlist(int seriesId)
        {
            var userId = await _securityService.GetCurrentUserId(User);
            await _seriesServis.RemoveSeriesFromUserWatchList(userId, seriesId, MovieListType.Watched);
            return RedirectToAction(nameof(Index));
        }
    }
}
