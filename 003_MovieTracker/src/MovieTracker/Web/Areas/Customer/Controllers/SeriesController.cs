using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MovieTracker.Application.DTO;
using MovieTracker.Application.Interfaces;
using MovieTracker.Application.Interfaces.MovieTracker.Application.Interfaces;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain;
using MovieTracker.Domain.Entities;
using MovieTracker.Domain.Enums;
using MovieTracker.Infrastructure.Identity;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class SeriesController : Controller
    {
        private readonly ISeriesQueryService _seriesQueryService;
        private readonly IPersonQueryService _personQueryService;
        private readonly IRatingService _ratingService;

        public SeriesController(ISeriesQueryService seriesQueryService, IPersonQueryService personQueryService, IRatingService ratingService)
        {
            _seriesQueryService = seriesQueryService;
            _personQueryService = personQueryService;
            _ratingService = ratingService;
        }

        // --- 1. TvSeriesIndex Page (רשימת סדרות טלוויזיה) ---
        public async Task<IActionResult> TvSeriesIndex(int? genreId, int page = 1)
        {
            int effectiveGenreId = genreId ?? 18; // ברירת מחדל לדרמה בסדרות

            var model = await _seriesQueryService
                .GetTvSeriesIndexByGenre(effectiveGenreId, page);

            return View(model);
        }

        public async Task<IActionResult> SeriesDetails(int id)
        {
            // 1. שליפת הנתונים דרך ה-Service
            var dto = await _seriesQueryService.GetSeriesDetailsAsync(id);

            // 2. בדיקה מול ה-DTO ולא מול Tuple
            if (dto == null) return NotFound();

            // 3. יצירת ה-ViewModel לתצוגה
            return View(new SeriesDetailsViewModel
            {
                Series = dto// פה אנחנו מעבירים את ה-DTO ישירות
            });
        }

        public async Task<IActionResult> ActorDetails(int id)
        {
            var personDetails = await _personQueryService.GetPersonDetailsAsync(id);

            if (personDetails == null) return NotFound();

            return View(personDetails);
        }

        public async Task<IActionResult> SeasonDetails(int seriesId, int seasonNumber)
        {
            // 1. שליפת הנתונים דרך ה-Service
            var dto = await _seriesQueryService.GetSeasonDetailsAsync(seriesId, seasonNumber);

            // 2. בדיקה מול ה-DTO
            if (dto == null) return NotFound();

            // 3. העברת נתונים ל-ViewModel
            return View(new SeasonDetailsViewModel
            {
                Season = dto // פה אנחנו מעבירים את ה-DTO ישירות
            });
        }

        [HttpGet]
        public async Task<IActionResult> GetTrailer(int seriesId)
        {
            // 1. שליפת המועמדים כ-DTO (ulekard MovieService/SeriesService)
            var candidatesDto = await _seriesQueryService.GetTrailerCandidatesAsync(seriesId);

            // 2. אם הגענו לפה, זה אומר שה-Service החזיר DTO תקין
            // אם ה-Service עבד, candidatesDto מכיל את המידע או שהוא null בהצלחה.
            if (candidatesDto == null)
            {
                return NotFound();
            }

            // 3. החזרת ה-DTO ישירות ל-JavaScript
            return Json(candidatesDto);
        }
    }
}
