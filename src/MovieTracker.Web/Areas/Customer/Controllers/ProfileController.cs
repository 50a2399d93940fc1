/*
 * Shows and edits the signed-in user's profile and shows another user's profile by id. Every
 * lookup and update goes to the profile service, using either the current ClaimsPrincipal or a
 * given user id, and each read returns 404 when the service yields null.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using MovieTracker.Application.Abstraction;

namespace MovieTracker.Web.Areas.Customer.Controllers
{

    [Area(nameof(Customer))]
    [Authorize]
    public class ProfileController : Controller
    {
        private readonly IProfileService _profileService;

        public ProfileController(IProfileService profileService)
        {
            _profileService = profileService;
        }

        public async Task<IActionResult> Index()
        {
            var profile = await _profileService.GetProfileAsync(User);
            if (profile == null)
                return NotFound();

            return View(profile);
        }

        [HttpGet]
        public async Task<IActionResult> Edit()
        {
            var profile = await _profileService.GetProfileAsync(User);
            if (profile == null)
                return NotFound();

            return View(profile);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(MovieTracker.Application.ViewModels.ProfileViewModel model)
        {
            // Invalid input is shown again without calling the service.
            if (!ModelState.IsValid)
                return View(model);

            var result = await _profileService.UpdateProfileAsync(model, User);

            if (!result.Succeeded)
            {
                // Each failure description is added under an empty key, so it applies to the whole
                // form rather than one field, and the form is redisplayed.
                foreach (var error in result.Errors)
                {
                    ModelState.AddModelError(string.Empty, error.Description);
                }
                return View(model);
            }

            // Success redirects to Index, so refreshing the page does not resubmit the form.
            return RedirectToAction(nameof(Index));
        }
        [HttpGet]
        public async Task<IActionResult> UserDetail(string userId)
        {
            MovieTracker.Application.ViewModels.ProfileViewModel profile;

            // A null or empty userId falls back to the current user's own profile.
            if (!string.IsNullOrEmpty(userId))
            {
                profile = await _profileService.GetProfileByUserIdAsync(userId);
            }
            else
            {
                profile = await _profileService.GetProfileAsync(User);
            }

            if (profile == null)
                return NotFound();

            return View(profile);
        }
    }
}
