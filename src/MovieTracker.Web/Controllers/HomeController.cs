/*
 * Builds the start page from the first page of popular movies and TV series, and also serves a
 * movie detail page, a privacy page and the error page.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Web.Models;

namespace MovieTracker.Web.Controllers
{
    public class HomeController : Controller
    {
        private readonly ILogger<HomeController> _logger;

        private readonly IMovieService _movieService;

        private readonly ISeriesServis _seriesServis;

        public HomeController(

            ILogger<HomeController> logger,

            IMovieService movieService,
            ISeriesServis seriesService)
        {

            _logger = logger;
            _movieService = movieService;
            _seriesServis = seriesService;
        }
        public async Task<IActionResult> Index()
        {
            // Both lists are loaded one after the other, each at page 1.
            var movies = await _movieService.GetPopularMoviesAsync(1);
            var tvSeries = await _seriesServis.GetPopularTvSeriesAsync(1);
            
            
            // TotalMoviesCount counts only the returned movies; the series are not included.
            var viewModel = new MainViewModel
            {
                Movies = movies, 
                TvSeries = tvSeries, 
                TotalMoviesCount = movies.Count(),
                SearchQuery = "" 
            };
            return View(viewModel);
        }
        public IActionResult Privacy()
        {
            return View();
        }
        
        public async Task<IActionResult> MovieDetails(int id)
        {
            var movie = await _movieService.GetMovieDetailAsync(id);
            if (movie == null)
                return NotFound();

               
            return View(movie);
        }

        /// <summary>
        /// Caching is turned off, so an error page is never stored and replayed for later requests.
        /// </summary>
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // The current Activity id is used as the request id, with HttpContext.TraceIdentifier
            // as the fallback when no Activity is current.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
