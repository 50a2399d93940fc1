/*
 * Handles registration, login, logout, password change and privacy settings through the account
 * service, turning its results into redirects or form errors. Registration reuses the submitted
 * username and password straight away for a login, and successful logins go to the Home controller
 * outside any area. Logout, password change and privacy settings need an authenticated user, and
 * the successes of the last two are reported through TempData across a redirect.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Infrastructure.Identity.Enums;
using MovieTracker.Web.Controllers;


namespace MovieTracker.Web.Areas.Security.Controllers
{
    [Area(nameof(Security))]
    public class AccountController : Controller
    {
        private IAccountService _accountService;
        public AccountController(IAccountService accountService)
        {
            _accountService = accountService;
        }

        /// <summary>
        /// Registers with the Customer role only, then signs the new account in with the same
        /// credentials.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Register(RegisterViewModel registerVM)
        {
            if (ModelState.IsValid)
            {
                string[]? errors = await _accountService.Register(registerVM, Roles.Customer);

                // A null error array means registration succeeded; otherwise each message becomes
                // a form-level error and the form is shown again.
                if (errors is null)
                {
                    LoginViewModel loginVM = new LoginViewModel
                    {
                        Username = registerVM.Username,
                        Password = registerVM.Password
                    };

                    bool isLogged = await _accountService.Login(loginVM);

                    // The controller name is derived by removing the suffix, so HomeController
                    // becomes Home, and the empty area makes the redirect leave the Security area.
                    if (isLogged)
                        return RedirectToAction("Index", nameof(HomeController).Replace("Controller", string.Empty), new { area = string.Empty });

                    // Registration has already succeeded here, so a failed automatic login only
                    // sends the user to the login page.
                    return RedirectToAction("Login");
                }

                else
                {
                    foreach (var error in errors)
                    {
                        ModelState.AddModelError(string.Empty, error);
                    }
                }
            }
            return View(registerVM);
        }
        public IActionResult Register()
        {
            return View();
        }
        public IActionResult Login()
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Login(LoginViewModel loginVM)
        {
            if (ModelState.IsValid)
            {
                // A false result sets LoginFailed on the same model, so the view can show the
                // failure without a model error.
                bool isLogged = await _accountService.Login(loginVM);

                if (isLogged)
                    return RedirectToAction("Index", nameof(HomeController).Replace("Controller", string.Empty), new { area = string.Empty });
                else
                    loginVM.LoginFailed = true;
            }

            // Invalid input and a failed login both return the posted model to the view.
            return View(loginVM);
        }
        [Authorize]
        public async Task<IActionResult> Logout()
        {
            // After signing out, the user is sent to the login action of this controller.
            await _accountService.Logout();
            return RedirectToAction("Login");
        }

        [Authorize]
        public IActionResult ChangePassword()
        {
            return View();
        }

        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangePassword(ChangePasswordViewModel model)
        {
            // Kontrola platnosti modelu
            if (!ModelState.IsValid)
            {
                return View(model);
            }

            // Pokus o změnu hesla
            var result = await _accountService.ChangePassword(model);

            // On success, TempData holds the message across the redirect to the Customer area's
            // Profile Index.
            if (result.Succeeded)
            {
                // Úspěch
                TempData["SuccessMessage"] = "Password changed successfully!";

                // Přesměrování na profil
                return RedirectToAction("Index", "Profile", new { area = "Customer" });
            }

            // Pokud selhalo, zpracování chyb (např. špatné staré heslo, Identity nepovolí heslo atd.)
            foreach (var error in result.Errors)
            {
                // Chybu nesprávného hesla vypisujeme u pole CurrentPassword
                if (error.Code == nameof(IdentityErrorDescriber.PasswordMismatch))
                {
                    ModelState.AddModelError(nameof(ChangePasswordViewModel.CurrentPassword), "The current password you entered is incorrect.");
                }
                else
                {
                    // Every other error keeps its own description at form level.
                    ModelState.AddModelError(string.Empty, error.Description);
                }
            }

            // Vrátit view s chybami
            return View(model);
        }

        /// <summary>
        /// PrivacySettings actions need a signed-in user; an anonymous visitor is sent to the login
        /// page.
        /// </summary>
        [Authorize]
        [HttpGet]
        public async Task<IActionResult> PrivacySettings()
        {
            // The user entity is resolved from the current principal and passed on to load that
            // user's settings.
            var user = await _accountService.GetUserAsync(User);
            var model = await _accountService.GetPrivacySettingsAsync(user);
            return View(model);
        }

        [Authorize]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> PrivacySettings(PrivacySettingsViewModel model)
        {
            if (ModelState.IsValid)
            {
                var user = await _accountService.GetUserAsync(User);
                bool updateResult = await _accountService.UpdatePrivacySettingsAsync(user, model);

                // On success the user is redirected back to the GET action, which reloads the
                // saved settings; a false result adds a form-level error and redisplays the posted
                // model.
                if (updateResult)
                {
                    TempData["Success"] = "Nastavení bylo úspěšně uloženo.";
                    return RedirectToAction(nameof(PrivacySettings));
                }

                ModelState.AddModelError("", "Při ukládání nastavení došlo k chybě.");
            }

            return View(model);
        }
    }
}
