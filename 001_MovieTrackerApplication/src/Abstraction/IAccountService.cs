using Microsoft.AspNetCore.Identity;
using MovieTracker.Application.ViewModels;
using MovieTracker.Infrastructure.Identity;
using MovieTracker.Infrastructure.Identity.Enums;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MovieTracker.Application.Abstraction
{
    /// <summary>
    /// Account operations over ASP.NET Core Identity; callers work with the Identity User type, not
    /// a domain entity.
    /// </summary>
    public interface IAccountService
    {
        Task<bool> Login(LoginViewModel vm);
        Task Logout();
        /// <summary>
        /// Any number of roles may be passed; the result is an array of strings rather than an
        /// IdentityResult.
        /// </summary>
        Task<string[]> Register(RegisterViewModel vm, params Roles[] roles);
        Task<IdentityResult> ChangePassword(ChangePasswordViewModel model);
        Task<User> GetUserAsync(ClaimsPrincipal principal);
        Task<PrivacySettingsViewModel> GetPrivacySettingsAsync(User user);
        Task<bool> UpdatePrivacySettingsAsync(User user, PrivacySettingsViewModel model);
    }
}
