/*
 * Serves the signed-in customer's movie pages: a paged list filtered by genre or falling back to
 * popular titles, a detail page, an actor page, and a JSON trailer lookup. The list action
 * combines a page of movies, the genre list and the current user's to-watch and watched lists,
 * reduced to API movie ids, into one view model. All data comes from the injected movie, rating
 * and security services, and the controller keeps no state between requests.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Application.ViewModels;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area(nameof(Customer))]
    [Authorize]
    public class MovieController : Controller
    {
        private readonly ISecurityService _securityService;
        private readonly IMovieService _movieService;
        private readonly IRatingService _ratingService;


        public MovieController(ISecurityService securityService, IMovieService movieService, IRatingService ratingService)
        {
            _securityService = securityService;
            _movieService = movieService;
            _ratingService = ratingService;
        }


        public async Task<IActionResult> MovieIndex(int? genreId, int page = 1)
        {
            IEnumerable<Domain.Entities.Movie> movies;
            // A genre id selects the genre query; without one, the same page number goes to the
            // popular list, so MovieIndex(null, 2) shows page two of popular movies.
            if (genreId.HasValue)
            {
                movies = await _movieService.GetMoviesByGenreAsync(genreId.Value,page);
            }
            else
            {
                movies = await _movieService.GetPopularMoviesAsync(page);
            }

            var genres = await _movieService.GetGenresAsync();
            int userId = await _securityService.GetCurrentUserId(User);
            var toWatchMovies = await _movieService.GetToWatchList(userId);
            var watchedMovies = await _movieService.GetWatchedList(userId);

            // Null entries are skipped before ApiMovieId is read, so a list that holds a null item
            // does not throw here.
            var userToWatchMovieApiIds = toWatchMovies
                .Where(m => m != null)
                .Select(m => m.ApiMovieId)
                .ToList();

            var userWatchedMovieApiIds = watchedMovies
                .Where(m => m != null)
                .Select(m => m.ApiMovieId)
                .ToList();

            // TotalMoviesCount is the number of movies returned for this one page, and SearchQuery
            // stays empty because this action takes no search text.
            var viewModel = new MainViewModel
            {
                Movies = movies,
                TotalMoviesCount = movies.Count(),
                SearchQuery = "",
                Genres = genres,
                SelectedGenreId = genreId,
                UserToWatchMovieApiIds = userToWatchMovieApiIds,
                UserWatchedMovieApiIds = userWatchedMovieApiIds,
                CurrentPage = page

            };
            return View(viewModel);
        }


        public async Task<IActionResult> MovieDetails(int id)
        {
            var movie = await _movieService.GetMovieDetailAsync(id);
            // A missing movie ends in 404 before the providers, cast and reviews are fetched.
            if (movie == null)
                return NotFound();

            var watchProviders = await _movieService.GetMovieWatchProvidersAsync(id);
            ViewBag.WatchProviders = watchProviders;

            var cast = await _movieService.GetMovieCastAsync(id);
            ViewBag.Cast = cast;

            var reviews = await _ratingService.GetRatingsForMovieAsync(id);
            ViewBag.Reviews = reviews;
            return View(movie);
        }
        [HttpGet]
        public async Task<IActionResult> GetTrailer(int movieId)
        {
            var trailerKey = await _movieService.GetMovieTrailerAsync(movieId);
            return Json(new { trailerKey });
        }
        public async Task<IActionResult> ActorDetails(int id)
        {
            var actor = await _movieService.GetActorDetailsAsync(id);
            if (actor == null)
                return NotFound();

            return View(actor);
        }
    }
}
