/*
 * Lets the signed-in user add titles to their to-watch list, view it with a filter, open a movie's
 * details and remove entries. Every action resolves the user from the request through
 * ISecurityService. Adds and removes are POSTs that redirect afterwards, so a reload does not
 * repeat them. Index builds the same list shape as SearchController.ToWatchList, but only for the
 * current user.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class ToWatchController : Controller
    {
        private readonly ISecurityService _securityService;
        private readonly IMovieService _movieService;
        private readonly ISeriesServis _seriesServis;

        public ToWatchController(ISecurityService securityService,IMovieService movieService,ISeriesServis seriesService)
        {
            _securityService = securityService;
            _movieService = movieService;
            _seriesServis = seriesService;
            
        }

        [HttpPost]
        public async Task<IActionResult> AddToWatch(string mediaType, int apiId)
        {
            int userId = await _securityService.GetCurrentUserId(User);
            // mediaType must be exactly "movie" or "series", case included; any other value adds
            // nothing and still redirects to the movie index. apiId goes to the service unchanged.
            if (mediaType == "movie")
            {
                await _movieService.AddMovieToUserWatchList(userId, apiId);
                return RedirectToAction("MovieIndex", "Movie");
            }
            else if (mediaType == "series")
            {
                await _seriesServis.AddSeriesToUserWatchList(userId, apiId);
                return RedirectToAction("TvSeriesIndex", "Series");
            }

            return RedirectToAction("MovieIndex", "Movie");
        }

        public async Task<IActionResult> Index(string filter = "all")
        {
            int userId = await _securityService.GetCurrentUserId(User);
            var toWatchItems = new List<ToWatchViewModel>();

            // A filter outside "all", "movie" and "series" gives an empty list; for example, "tv"
            // shows nothing.
            if (filter == "all" || filter == "movie")
            {
                var movies = await _movieService.GetToWatchList(userId);
                foreach (var movie in movies)
                {
                    if (movie == null) continue;
                    toWatchItems.Add(new ToWatchViewModel { Movie = movie, TvSeries = null });
                }
            }

            if (filter == "all" || filter == "series")
            {
                var series = await _seriesServis.GetToWatchSeriesList(userId);
                foreach (var tv in series)
                {
                    toWatchItems.Add(new ToWatchViewModel { Movie = null, TvSeries = tv });
                }
            }

            ViewBag.CurrentFilter = filter;

            return View(toWatchItems);
        }

        /// <summary>
        /// Has no verb attribute, so any method reaches it; an unknown id gives 404 instead of an
        /// empty view.
        /// </summary>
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
            // Only the ToWatch list entry is targeted, and both remove actions return to Index
            // with its default filter "all".
            await _movieService.RemoveMovieFromUserWatchList(userId, movieId, MovieListType.ToWatch);
            return RedirectToAction("Index", "ToWatch");
        }

        [HttpPost]
        public async Task<IActionResult> RemoveSeriesFromWatchlist(int seriesId)
        {
            int userId = await _securityService.GetCurrentUserId(User);
            await _seriesServis.RemoveSeriesFromUserWatchList(userId, seriesId, MovieListType.ToWatch);
            return RedirectToAction("Index", "ToWatch");
        }
    }
}
