/*
 * Contract for finding identity users by user name, email or string id, reading their roles,
 * resolving the current user or its integer id from a ClaimsPrincipal, and saving user changes.
 */
using Microsoft.AspNetCore.Identity;
using MovieTracker.Infrastructure.Identity;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MovieTracker.Application.Abstraction
{
    public interface ISecurityService
    {
        Task<User> FindUserByUsername(string username);
        Task<User> FindUserByEmail(string email);
        Task<IList<string>> GetUserRoles(User user);
        Task<User> GetCurrentUser(ClaimsPrincipal principal);
        Task<int> GetCurrentUserId(ClaimsPrincipal principal);     
        Task<IdentityResult> UpdateUserAsync(User user);
        Task<User> FindUserByUserId(string userId);
    }
}
