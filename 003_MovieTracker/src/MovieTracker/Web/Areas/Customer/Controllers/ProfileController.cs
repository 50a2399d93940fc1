using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using MovieTracker.Application.Interfaces;
using MovieTracker.Application.Services;
using MovieTracker.Infrastructure.Identity; 
using MovieTracker.Application.ViewModels;
using Microsoft.AspNetCore.Identity;

namespace MovieTracker.Web.Areas.Customer.Controllers
{
    [Area("Customer")]
    [Authorize]
    public class ProfileController : Controller
    {
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly IProfileQueryService _profileQueryService;
        private readonly IMovieQueryService _movieQueryService;
        private readonly IRatingService _ratingService;
        private readonly ISeriesQueryService _seriesQueryService;

        // מינימום 20 ביקורות אם לא סומן הכל
        private const int MinimumPublicRatingsWhenNotSelected = 20;

        public ProfileController(
            UserManager<ApplicationUser> usermanager,
            IProfileQueryService profileQueryService,
            IMovieQueryService movieQueryService,
            IRatingService ratingService,
            ISeriesQueryService seriesQueryService)
        {
            _userManager = usermanager;
            _profileQueryService = profileQueryService;
            _movieQueryService = movieQueryService;
            _ratingService = ratingService;
            _seriesQueryService = seriesQueryService;
        }

        public async Task<IActionResult> Index()
        {
            string userId = _userManager.GetUserId(User);

            var model = await _profileQueryService.GetMyProfileAsync(userId);
            if (model == null) return NotFound();

            var profile = await _userManager.FindByIdAsync(userId);
            if (profile != null)
            {
                var roles = await _userManager.GetRolesAsync(profile);
                model.RoleName = roles.FirstOrDefault() ?? "User"; 
            }

            return View(model);
        }
        [HttpGet]
        public async Task<IActionResult> Edit()
        {
            string userId = _userManager.GetUserId(User);
            var model = await _profileQueryService.GetMyProfileAsync(userId);
            if (model == null) return NotFound();

            var profileDetails = await _userManager.GetUserAsync(User);
            if (profileDetails != null)
            {
                var userRoles = await _userManager.GetRolesAsync(profileDetails);
                ViewBag.CurrentRole = userRoles.FirstOrDefault() ?? "User";
            }

            return View(model);
        }

        // POST: Profile/Edit
        [HttpPost]
        public async Task<IActionResult> Edit(ProfileViewModel model)
        {
            string userId = _userManager.GetUserId(User);

            bool showEverything = model.ShowAllPublicRatings;

            int currentPublicRatingsCount = await _profileQueryService.GetPublicRatingsCountAsync(userId);

            // 1. בדיקת חוקיות: אם לא סימל "הכל" וניסה לשמור כמות נמוכה ממינימום
            if (!showEverything && model.MaxPublicRatingsToShow < MinimumPublicRatingsWhenNotSelected)
            {
                ModelState.AddModelError("MaxPublicRatingsToShow", $"Minimum reviews to display is {MinimumPublicRatingsWhenNotSelected}.");
            }

            // 2. בדיקת ("מלכודת"): האם מספר הביקורות שהמשתמש בחר להציג קטן או שווה לכמות שכבר פרסם?
            // אם כן - לא מאפשרים שמירה (כי לא הגיוני לצמצם תצוגה להגדיר, כבר כל הקיים מוצג)
            if (!showEverything && model.MaxPublicRatingsToShow <= currentPublicRatingsCount)
            {
                // הוספת הודעת שגיאה שתופיע באדום ליד שדה ההזנה
                ModelState.AddModelError("MaxPublicRatingsToShow",
                    $"The number of reviews you chose to show ({model.MaxPublicRatingsToShow}) is not greater than the number of reviews you have " +
                    $"({currentPublicRatingsCount}). Since all your public reviews are already visible, please mark 'Show Everything'.");
            }

            // --- שלב 3: אם יש שגיאות (בדיקת ולידציה או מלכודת) - מחזירים את המשתמש לדף ---
            if (!ModelState.IsValid)
            {
                var userDetails = await _userManager.GetUserAsync(User);
                if (userDetails != null)
                {
                    var userRoles = await _userManager.GetRolesAsync(userDetails);
                    ViewBag.CurrentRole = userRoles.FirstOrDefault() ?? "User";
                }
                return View(model);
            }

            // --- שלב 4: שמירה מול הדאטה בייס (רק אם עברנו את כל הבדיקות ואין שגיאות) ---
            if (model.ShowAllPublicRatings)
            {
                await _profileQueryService.UpdateShowAllRatingsAsync(userId);
            }
            else
            {
                // שליחת הנתון המספרי לשירות כדי שיעדכן לנו את ה-Settings ואת ה-UserProfile
                await _profileQueryService.SaveCustomLimitSettingsAsync(userId, model.MaxPublicRatingsToShow);
            }

            return RedirectToAction(nameof(Index));
        }

        // GET: Profile/UserDetail/{userId}
        [HttpGet]
        public async Task<IActionResult> UserDetail(string userId)
        {
            var model = await _profileQueryService.GetPublicUserProfileDetailAsync(userId);

            if (model == null || (!model.IsPublic && model.PublicRatings.Count == 0))
            {
                return NotFound();
            }

            return View(model);
        }
    }
}
