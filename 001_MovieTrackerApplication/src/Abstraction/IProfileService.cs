using MovieTracker.Application.ViewModels;
using Microsoft.AspNetCore.Identity;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MovieTracker.Application.Abstraction
{
    /// <summary>
    /// Profiles can be looked up by the signed-in principal, by user name or by user id.
    /// </summary>
    public interface IProfileService
    {
        Task<ProfileViewModel> GetProfileAsync(ClaimsPrincipal principal);
        /// <summary>
        /// Returns an IdentityResult so callers can report Identity errors.
        /// </summary>
        Task<IdentityResult> UpdateProfileAsync(ProfileViewModel model, ClaimsPrincipal principal);
        Task<ProfileViewModel> GetProfileByUserNameAsync(string UserName);
        /// <summary>
        /// The user id is passed as a string here.
        /// </summary>
        Task<ProfileViewModel> GetProfileByUserIdAsync(string userId);
    }
}
