/*
 * Contract for reading a profile as a ProfileViewModel, found by the signed-in principal, a user
 * name or a string user id, and for updating it with an IdentityResult.
 */
using MovieTracker.Application.ViewModels;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;

namespace MovieTracker.Application.Abstraction
{
    public interface IProfileService
    {
        Task<ProfileViewModel> GetProfileAsync(ClaimsPrincipal principal);
        Task<IdentityResult> UpdateProfileAsync(ProfileViewModel model, ClaimsPrincipal principal);
        Task<ProfileViewModel> GetProfileByUserNameAsync(string userName);
        Task<ProfileViewModel> GetProfileByUserIdAsync(string userId);

    }

}
