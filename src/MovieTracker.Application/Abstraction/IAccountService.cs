/*
 * Declares the account operations: sign-in and sign-out, registration with any number of roles,
 * password change, and reading or updating a user's privacy settings. Only the contracts are here,
 * so the results depend on the implementing class.
 */
using Microsoft.AspNetCore.Identity;
using MovieTracker.Application.ViewModels;
using MovieTracker.Infrastructure.Identity;
using MovieTracker.Infrastructure.Identity.Enums;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MovieTracker.Application.Abstraction
{
    public interface IAccountService
    {
        Task<bool> Login(LoginViewModel vm);
        Task Logout();
        Task<string[]> Register(RegisterViewModel vm, params Roles[] roles);
        Task<IdentityResult> ChangePassword(ChangePasswordViewModel model);

        // Methods to support privacy settings
        Task<User> GetUserAsync(ClaimsPrincipal principal);
        Task<PrivacySettingsViewModel> GetPrivacySettingsAsync(User user);
        Task<bool> UpdatePrivacySettingsAsync(User user, PrivacySettingsViewModel model);
    }
}
