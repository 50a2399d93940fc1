/*
 * Serves the customer area's search page and the watched and to-watch lists of any user chosen by
 * id; the class-level Authorize lets only signed-in users reach it. Index always loads the current
 * user's four lists and reduces them to API ids before searching, so those ids travel in the model
 * with whatever results come back. WatchedList pairs each item with the viewed user's rating,
 * using one rating query per item. ToWatchList builds the same list shape as
 * ToWatchController.Index, but for an arbitrary user. Both list actions accept the filter "all",
 * "movie" or "series" and hand it back through ViewBag.CurrentFilter.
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
    public class SearchController : Controller
    {
        private readonly ISearchService _searchService;
        private readonly ISecurityService _securityService;
        private readonly ISeriesServis _seriesService;
        private readonly IMovieService _movieService;
        private readonly IRatingService _ratingService;
        public SearchController(ISearchService searchService, ISecurityService securityService, ISeriesServis seriesService, IMovieService movieService, IRatingService ratingService)
        {
            _searchService = searchService;
            _securityService = securityService;
            _seriesService = seriesService;
            _movieService = movieService;
            _ratingService = ratingService;
        }
        [HttpGet]
        public async Task<IActionResult> Index(string query, string searchType, int page = 1)
        {
            // The lists are fetched even when no search runs, so an empty query still costs four
            // list queries.
            int userId = await _securityService.GetCurrentUserId(User);

            var toWatchMovies = await _movieService.GetToWatchList(userId);
            var watchedMovies = await _movieService.GetWatchedList(userId);
            var toWatchShows = await _seriesService.GetToWatchSeriesList(userId);
            var watchedShows = await _seriesService.GetWatchedSeriesList(userId);

            // Null entries are dropped, and each list keeps the API id (ApiMovieId, ApiSeriesId)
            // rather than the local Id.
            var userToWatchMovieApiIds = toWatchMovies.Where(m => m != null).Select(m => m.ApiMovieId).ToList();
            var userWatchedMovieApiIds = watchedMovies.Where(m => m != null).Select(m => m.ApiMovieId).ToList();

            var userToWatchShowApiIds = toWatchShows.Where(s => s != null).Select(s => s.ApiSeriesId).ToList();
            var userWatchedShowApiIds = watchedShows.Where(s => s != null).Select(s => s.ApiSeriesId).ToList();

            SearchViewModel model = new()
            {
                Query = query,
                SearchType = searchType,
                UserToWatchMovieApiIds = userToWatchMovieApiIds,
                UserWatchedMovieApiIds = userWatchedMovieApiIds,
                UserToWatchShowApiIds = userToWatchShowApiIds,
                UserWatchedShowApiIds = userWatchedShowApiIds,
                CurrentPage = page
            };

            // A search runs only when both query and searchType are non-empty; otherwise the view
            // gets the model with its results left unset.
            if (!string.IsNullOrEmpty(query) && !string.IsNullOrEmpty(searchType))
            {
                // Matching ignores case, so "TvSeries" selects the series search, and an unknown
                // type runs nothing. The user search is the only one that takes no page.
                switch (searchType.ToLowerInvariant())
                {
                    case "movies":
                        model.Movies = await _searchService.SearchMoviesAsync(query, page);
                        break;
                    case "users":
                        model.Users = await _searchService.SearchUsersAsync(query);
                        break;
                    case "tvseries":
                        model.TvSeries = await _searchService.SearchTvSeriesAsync(query, page);
                        break;
                }
            }

            return View(model);
        }

        [HttpGet]
        public async Task<IActionResult> WatchedList(string userId, string filter = "all")
        {
            // An empty userId leaves uId at 0 for the list queries, while a non-numeric one makes
            // int.Parse throw.
            int uId = 0; 
            if (!string.IsNullOrEmpty(userId))
            {
                uId = int.Parse(userId);
            }
            // The string id, not uId, is passed here; when no user is found, the title falls back
            // to "User".
            var user = await _securityService.FindUserByUserId(userId);

            ViewBag.UserName = user?.UserName ?? "User";


            var model = new List<WatchedViewModel>();

            // Any filter other than "all", "movie" or "series" matches neither branch and yields
            // an empty list.
            if (filter == "all" || filter == "movie")
            {
                var watchedMovies = await _movieService.GetWatchedList(uId);
                foreach (var movie in watchedMovies)
                {
                    if (movie == null) continue;

                    // This runs one rating query per watched item. The movie's local Id goes in
                    // the second argument and 0 in the third, the reverse of the series loop
                    // below.
                    var userRating = await _ratingService.GetUserRatingAsync(uId, movie.Id, 0);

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
                var watchedSeries = await _seriesService.GetWatchedSeriesList(uId);
                foreach (var series in watchedSeries)
                {
                    var userRating = await _ratingService.GetUserRatingAsync(uId, 0, series.Id);
                    model.Add(new WatchedViewModel
                    {
                        Movie = null,
                        TvSeries = series,
                        UserRating = userRating
                    });
                }
            }

            // The filter goes back to the view unchanged, so an unknown value is echoed too.
            ViewBag.CurrentFilter = filter;
            return View(model);
        }

        /// <summary>
        /// Has no HTTP verb attribute, so it answers any method, and its items carry no ratings,
        /// unlike WatchedList.
        /// </summary>
        public async Task<IActionResult> ToWatchList(string userId, string filter = "all")
        {
            int uId = 0;
            if (!string.IsNullOrEmpty(userId))
            {
                uId = int.Parse(userId);
            }

            var user = await _securityService.FindUserByUserId(userId);

            ViewBag.UserName = user?.UserName ?? "User";


            var toWatchItems = new List<ToWatchViewModel>();

            if (filter == "all" || filter == "movie")
            {
                var movies = await _movieService.GetToWatchList(uId);
                foreach (var movie in movies)
                {
                    if (movie == null) continue;
                    toWatchItems.Add(new ToWatchViewModel { Movie = movie, TvSeries = null });
                }
            }

            if (filter == "all" || filter == "series")
            {
                var series = await _seriesService.GetToWatchSeriesList(uId);
                foreach (var tv in series)
                {
                    toWatchItems.Add(new ToWatchViewModel { Movie = null, TvSeries = tv });
                }
            }

            ViewBag.CurrentFilter = filter;
            return View(toWatchItems);
        }
    }
}
