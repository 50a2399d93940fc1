/*
 * Serves the signed-in customer's TV series pages: a paged browse list, series, actor and season
 * details, and a trailer lookup as JSON. Each action pulls its data from the injected series and
 * rating services and hands it to a view. The browse list also carries the current user's to-watch
 * and watched series ids so the view can mark those shows. Details pages return 404 when the
 * series service yields nothing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    /// <summary>
    /// Every action here needs an authenticated user and is routed under the Customer area.
    /// </summary>
    [Area("Customer")]
    [Authorize]
    public class SeriesController : Controller
    {
        private readonly ISecurityService _securityService;
        private readonly ISeriesServis _seriesService;
        private readonly IRatingService _ratingService;
        public SeriesController(ISecurityService securityService, ISeriesServis seriesService, IRatingService ratingService)
        {
            _securityService = securityService;
            _seriesService = seriesService;
            _ratingService = ratingService;
        }

        /// <summary>
        /// A genre id selects the genre listing, otherwise the popular list is shown; either way
        /// the same page number is passed on, defaulting to 1.
        /// </summary>
        public async Task<IActionResult> TvSeriesIndex(int? genreId,int page = 1)
        {
            IEnumerable<Domain.Entities.TvSeries> series;
            if (genreId.HasValue)
            {
                series = await _seriesService.GetSeriesByGenreAsync(genreId.Value, page);
            }
            else
            {
                series = await _seriesService.GetPopularTvSeriesAsync(page);
            }
            var genres = await _seriesService.GetTvGenresAsync();

            // The user's id scopes the to-watch and watched lookups that follow.
            int userId = await _securityService.GetCurrentUserId(User);

            var toWatchShows = await _seriesService.GetToWatchSeriesList(userId);

            var watchedShows = await _seriesService.GetWatchedSeriesList(userId);

            // Null entries are dropped before projecting to API ids, and the ids go into the view
            // model's movie-named id fields.
            var userToWatchShowApiIds = toWatchShows.Where(s => s != null).Select(s => s.ApiSeriesId).ToList();

            var userWatchedShowApiIds = watchedShows.Where(s => s != null).Select(s => s.ApiSeriesId).ToList();

            MainViewModel viewModel = new()
            {
                TvSeries = series,
                SearchQuery = "",
                Genres = genres,
                SelectedGenreId = genreId,
                UserToWatchMovieApiIds = userToWatchShowApiIds,
                UserWatchedMovieApiIds = userWatchedShowApiIds,
                CurrentPage = page,
            };
            return View(viewModel);
        }

        /// <summary>
        /// A missing series returns 404 before any providers, cast or reviews are fetched; those
        /// extras reach the view through ViewBag.
        /// </summary>
        public async Task<IActionResult> SeriesDetails(int id)
        {
            var series = await _seriesService.GetSeriesDetailAsync(id);
            if (series == null)
            {
                return NotFound();
            }

            var watchProviders = await _seriesService.GetTvShowWatchProvidersAsync(id);
            ViewBag.WatchProviders = watchProviders;


            var cast = await _seriesService.GetSeriesCastAsync(id);
            ViewBag.Cast = cast;

            var reviews = await _ratingService.GetRatingsForSeriesAsync(id);
            ViewBag.Reviews = reviews;

            return View(series);
        }
        public async Task<IActionResult> ActorDetails(int id)
        {
            var actor = await _seriesService.GetActorDetailsAsync(id);
            if (actor == null)
            {
                return NotFound();
            }
            return View(actor);
        }
        public async Task<IActionResult> SeasonDetails(int seriesId,int seasonNumber)
        {
            var series = await _seriesService.GetSeriesDetailAsync(seriesId);
            if (series == null)
            {
                return NotFound();
            }
            // Only the first season whose number matches is used; if the series is missing or no
            // season matches, the result is 404.
            var season = series.Seasons.FirstOrDefault(s => s.SeasonNumber == seasonNumber);
            if (season == null)
            {
                return NotFound();
            }
            return View("SeasonDetail",season);
        }

        [HttpGet]
        public async Task<IActionResult> GetTrailer(int seriesId)
        {
            // The service's trailer key is returned unchanged inside a JSON object under the
            // property trailerKey.
            var trailerKey = await _seriesService.GetSerieTrailerAsync(seriesId);
            return Json(new { trailerKey });
        }
    }
}
