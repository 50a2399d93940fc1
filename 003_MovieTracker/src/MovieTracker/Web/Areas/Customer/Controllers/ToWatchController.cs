using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MovieTracker.Application.DTO;
using MovieTracker.Application.Interfaces;
using MovieTracker.Infrastructure.Identity;
using System.Security.Claims;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class ToWatchController : Controller
    {
        private readonly IToWatchService _toWatchService;
        private readonly IWatchlistQueryService _watchlistQueryService;

        public ToWatchController(
            IToWatchService toWatchService, 
            IWatchlistQueryService watchlistQueryService)
        {
            _toWatchService = toWatchService;
            _watchlistQueryService = watchlistQueryService;
        }

        [HttpPost]
        public async Task<IActionResult> AddToWatch(string mediaType, int apiId)
        {
            if (string.IsNullOrEmpty(mediaType) || apiId <= 0)
                return BadRequest(new { success = false, message = "Invalid data received" });

            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;

            try
            {
                if (mediaType.Equals("movie", StringComparison.OrdinalIgnoreCase))
                {
                    bool exists = await _toWatchService.HasUserAlreadyAddedMovieAsync(userId, apiId);
                    if (exists) return Json(new { success = false, message = "This movie is already in your list" });
                    await _toWatchService.AddMovieToWatchAsync(userId, apiId);
                }
                else if (mediaType.Equals("tv", StringComparison.OrdinalIgnoreCase))
                {
                    bool exists = await _toWatchService.HasUserAlreadyAddedSeriesAsync(userId, apiId);
                    if (exists) return Json(new { success = false, message = "This series is already in your list" });
                    await _toWatchService.AddSeriesToWatchAsync(userId, apiId);
                }
                else
                {
                    return BadRequest(new { success = false, message = "Unknown media type" });
                }

                return Json(new { success = true, message = "Added to WatchList successfully" });
            }
            catch (Exception ex)
            {
                return StatusCode(500, new { success = false, message = "Server error: " + ex.Message });
            }
        }

        public async Task<IActionResult> Index(string filter = "all")
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            var model = await _watchlistQueryService.GetMyToWatchListAsync(userId, new WatchlistFilterDTO { Filter = filter });
            return View(model);
        }

        // --- 3. Details & Removal ---
        public async Task<IActionResult> MovieDetails(int id)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            var result = await _watchlistQueryService.GetToWatchMovieDetailsAsync(id, userId);

            if (result == null) return RedirectToAction(nameof(Index));
            return View(result);
        }

        [HttpPost]
        public async Task<IActionResult> RemoveFromWatchlist(int movieId)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            bool removed = await _toWatchService.RemoveMovieFromWatchlistAsync(userId, movieId);
            return Json(new { success = removed });
        }

        [HttpPost]
        public async Task<IActionResult> RemoveSeriesFromWatchlist(int seriesId)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier)!;
            bool removed = await _toWatchService.RemoveSeriesFromWatchlistAsync(userId, seriesId);
            return Json(new { success = removed });
        }
    }
}
