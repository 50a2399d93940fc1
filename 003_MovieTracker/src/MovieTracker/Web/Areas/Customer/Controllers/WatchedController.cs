using Microsoft.AspNetCore.Mvc;
using MovieTracker.Domain;
using Microsoft.AspNetCore.Authorization;
using MovieTracker.Application.Interfaces;
using System.Security.Claims;
using MovieTracker.Application.ViewModels;
using MovieTracker.Application.DTO;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class WatchedController : Controller
    {
        private readonly IWatchedService _watchedService;
        private readonly IWatchlistQueryService _watchlistQueryService;

        public WatchedController(
            IWatchedService watchedService,
            IWatchlistQueryService watchlistQueryService)
        {
            _watchedService = watchedService;
            _watchlistQueryService = watchlistQueryService;
        }

        [HttpPost]
        public async Task<IActionResult> AddToWatched(int movieId)
        {
            if (movieId <= 0) return BadRequest();

            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            bool isAlreadyWatched = await _watchedService.HasUserAlreadyWatchedMovieAsync(userId, movieId);
            if (isAlreadyWatched)
                return Json(new { success = true, alreadyExists = true, message = "Already in Watched list!" });

            await _watchedService.AddMovieToWatchedAsync(userId, movieId);
            return Json(new { success = true, alreadyExists = false, message = "Added to watched list!" });
        }

        [HttpPost]
        public async Task<IActionResult> AddSeriesToWatched(int seriesId)
        {
            if (seriesId <= 0) return BadRequest();

            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            bool isAlreadyWatched = await _watchedService.HasUserAlreadyWatchedSeriesAsync(userId, seriesId);
            if (isAlreadyWatched)
                return Json(new { success = true, alreadyExists = true, message = "Already in Watched list!" });

            await _watchedService.AddSeriesToWatchedAsync(userId, seriesId);
            return Json(new { success = true, alreadyExists = false, message = "Added to watched list!" });
        }

        [HttpGet]
        public async Task<IActionResult> Index(string filter = "all")
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;

            var result = await _watchlistQueryService.GetMyWatchedListAsync(userId, new WatchlistFilterDTO { Filter = filter });
            return View(result);
        }

        public async Task<IActionResult> MovieDetails(int id)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            var result = await _watchlistQueryService.GetWatchedMovieDetailsAsync(id, userId);
            return View(result);
        }


        [HttpPost]
        public async Task<IActionResult> RemoveFromWatchlist(int movieId)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            await _watchedService.RemoveMovieFromWatchedAsync(userId, movieId);
            return Json(new { success = true });
        }

        [HttpPost]
        public async Task<IActionResult> RemoveSeriesFromWatchlist(int seriesId)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            await _watchedService.RemoveSeriesFromWatchedAsync(userId, seriesId);
            return Json(new { success = true });
        }
    }
}
