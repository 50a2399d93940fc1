/*
 * Passes user lookups, role queries and updates through to ASP.NET Core Identity's UserManager,
 * which is injected once and used for each call. The only logic of its own is reading the current
 * user's numeric id straight from the claims.
 */
using Microsoft.AspNetCore.Identity;
using MovieTracker.Application.Abstraction;
using MovieTracker.Infrastructure.Identity;
using System.Security.Claims;

namespace MovieTracker.Application.Implementation
{
    public class SecurityIdentityService : ISecurityService
    {
        UserManager<User> userManager;
        public SecurityIdentityService(UserManager<User> userManager)
        {
            this.userManager = userManager;
        }
        public Task<User?> FindUserByEmail(string email)
        {
            return userManager.FindByEmailAsync(email);
        }
        public Task<User?> FindUserByUsername(string username)
        {
            return userManager.FindByNameAsync(username);
        }
        public Task<IList<string>> GetUserRoles(User user)
        {
            return userManager.GetRolesAsync(user);
        }
        public Task<User?> GetCurrentUser(ClaimsPrincipal principal)
        {
            return userManager.GetUserAsync(principal);
        }
        /// <summary>
        /// Reads the id from the NameIdentifier claim without a store lookup. A missing claim
        /// throws NullReferenceException, and a non-numeric value makes Int32.Parse throw
        /// FormatException.
        /// </summary>
        public Task<int> GetCurrentUserId(ClaimsPrincipal principal)
        {
            var id = Int32.Parse(principal.FindFirst(ClaimTypes.NameIdentifier).Value);
            return Task.FromResult(id);
        }
        public Task<IdentityResult> UpdateUserAsync(User user)
        {
            return userManager.UpdateAsync(user);
        }
        /// <summary>
        /// Takes the id as a string, as FindByIdAsync does, so an int from GetCurrentUserId must be
        /// converted before it is passed here.
        /// </summary>
        public Task<User?> FindUserByUserId(string userId)
        {
            return userManager.FindByIdAsync(userId);
        }
    }
}
