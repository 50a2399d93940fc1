using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MovieTracker.Application.Interfaces;
using MovieTracker.Application.Interfaces.MovieTracker.Application.Interfaces;
using MovieTracker.Application.Services;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class SearchController : Controller
    {
        private readonly ISearchService _searchService;
        private readonly ISeriesQueryService _seriesQueryService;
        private readonly IMediaQueryService _mediaQueryService;
        private readonly IProfileQueryService _profileQueryService;

        public SearchController(
            ISearchService searchService,
            ISeriesQueryService seriesQueryService,
            IMediaQueryService mediaQueryService,
            IProfileQueryService profileQueryService)
        {
            _searchService = searchService;
            _seriesQueryService = seriesQueryService;
            _mediaQueryService = mediaQueryService;
            _profileQueryService = profileQueryService;
        }

        [HttpGet]
        public async Task<IActionResult> Index(string query, string searchType, int page = 1)
        {
            if (string.IsNullOrWhiteSpace(query)) return RedirectToAction("Index", "Home");

            ViewBag.Message = TempData["Message"];
            ViewBag.SearchType = searchType;
            ViewBag.CurrentQuery = query;

            return View(await _searchService.SearchAsync(query, searchType, page));
        }

        // --- WatchedList ---
        [HttpGet]
        public async Task<IActionResult> WatchedList(string userId, string filter = "all")
        {
            var model = await _profileQueryService.SearchProfileWatchListAsync(userId, filter);
            return View(model);
        }

        public async Task<IActionResult> ToWatchList(string userId, string filter = "all")
        {
            var model = await _profileQueryService.SearchProfileToWatchListAsync(userId, filter);
            return View(model);
        }
    }
}
