/*
 * Wraps ASP.NET Core Identity for the account pages. Login and Logout go through SignInManager's
 * cookie sign-in, Register and UpdatePrivacySettingsAsync write users through UserManager, and
 * GetUserAsync turns a claims principal back into its User. ChangePassword instead takes its user
 * from the current HttpContext, so it needs a live request with a signed-in user. Results come
 * back as a bool, an IdentityResult, or Register's null-or-messages array.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Infrastructure.Identity;
using MovieTracker.Infrastructure.Identity.Enums;
using System.Security.Claims;

namespace MovieTracker.Application.Implementation
{
    /// <summary>
    /// Account operations over the Identity user and sign-in managers; the password change acts on
    /// the user of the current request.
    /// </summary>
    public class AccountService : IAccountService
    {
        private readonly UserManager<User> _userManager;
        private readonly SignInManager<User> _signInManager;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public AccountService(UserManager<User> userManager, SignInManager<User> signInManager, IHttpContextAccessor httpContextAccessor)
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _httpContextAccessor = httpContextAccessor;
        }

        public async Task<bool> Login(LoginViewModel vm)
        {
            // The two false arguments make the cookie non-persistent and keep failed attempts from
            // counting toward lockout. Any non-success, including a locked-out or
            // two-factor-required result, comes back as false.
            var result = await _signInManager.PasswordSignInAsync(vm.Username!, vm.Password!, false, false);
            return result.Succeeded;
        }

        public Task Logout()
        {
            return _signInManager.SignOutAsync();
        }

        /// <summary>
        /// Null on success, else the descriptions of Identity's errors.
        /// </summary>
        public async Task<string[]> Register(RegisterViewModel vm, params Roles[] roles)
        {
            User user = new User
            {
                UserName = vm.Username,
                Email = vm.Email,
                FirstName = vm.FirstName!,
                LastName = vm.LastName!
            };

            var result = await _userManager.CreateAsync(user, vm.Password!);
            if (result.Succeeded)
            {
                // Roles are added in order under their enum names, and the loop stops at the first
                // failure. The user created above stays, with the roles added before that failure:
                // with roles A and B where B fails, the user exists with A and B's errors are
                // returned.
                foreach (var role in roles)
                {
                    result = await _userManager.AddToRoleAsync(user, role.ToString());
                    if (!result.Succeeded)
                        break;
                }
            }

            return result.Succeeded ? null! : result.Errors.Select(e => e.Description).ToArray();
        }

        public async Task<IdentityResult> ChangePassword(ChangePasswordViewModel model)
        {
            var user = await _userManager.GetUserAsync(_httpContextAccessor.HttpContext!.User);
            if (user == null)
            {
                return IdentityResult.Failed(new IdentityError { Description = "User not found." });
            }

            var result = await _userManager.ChangePasswordAsync(user, model.CurrentPassword!, model.NewPassword!);
            if (result.Succeeded)
            {
                // ChangePasswordAsync changes the security stamp, so the cookie is reissued here
                // to keep the current session valid.
                await _signInManager.RefreshSignInAsync(user);
            }
            return result;
        }

        public async Task<User> GetUserAsync(ClaimsPrincipal principal)
        {
            // The ! only silences the compiler; a principal with no matching user still yields
            // null.
            return (await _userManager.GetUserAsync(principal))!;
        }

        public Task<PrivacySettingsViewModel> GetPrivacySettingsAsync(User user)
        {
            return Task.FromResult(new PrivacySettingsViewModel
            {
                IsWatchedListPublic = user.IsWatchedListPublic,
                IsToWatchListPublic = user.IsToWatchListPublic
            });
        }

        public async Task<bool> UpdatePrivacySettingsAsync(User user, PrivacySettingsViewModel model)
        {
            // The passed user is changed in memory first, so it keeps the new values even when
            // UpdateAsync fails.
            user.IsWatchedListPublic = model.IsWatchedListPublic;
            user.IsToWatchListPublic = model.IsToWatchListPublic;
            var result = await _userManager.UpdateAsync(user);
            return result.Succeeded;
        }
    }
}
