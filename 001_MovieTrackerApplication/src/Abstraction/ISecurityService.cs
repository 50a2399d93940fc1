using MovieTracker.Application.ViewModels;
using MovieTracker.Infrastructure.Identity;
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MovieTracker.Application.Abstraction
{
    /// <summary>
    /// Looks up Identity users and their roles.
    /// </summary>
    public interface ISecurityService
    {
        Task<User> FindUserByUsername(string username);
        Task<User> FindUserByEmail(string email);
        Task<IList<string>> GetUserRoles(User user);
        Task<User> GetCurrentUser(ClaimsPrincipal principal);
        /// <summary>
        /// Returns an int id, while FindUserByUserId takes the id as a string.
        /// </summary>
        Task<int> GetCurrentUserId(ClaimsPrincipal principal);
        Task<IdentityResult> UpdateUserAsync(User user);
        Task<User> FindUserByUserId(string userId);
    }
}
