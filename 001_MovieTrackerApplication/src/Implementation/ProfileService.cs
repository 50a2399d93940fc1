using System.Security.Claims;
using Microsoft.AspNetCore.Identity;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;

namespace MovieTracker.Application.Implementation;

public partial class ProfileService : IProfileService
{
    public async Task<ProfileViewModel> GetProfileAsync(ClaimsPrincipal principal)
    {
        var user = await _userManager.GetUserAsync(principal);
        if (user == null)
            return null;

        var roles = await _userManager.GetRolesAsync(user);
        var memberSince = DateOnly.FromDateTime(user.CreatedAt);
        return new ProfileViewModel
        {
            Id = user.Id,
            UserName = user.UserName,
            FirstName = user.FirstName,
            LastName = user.LastName,
            CreatedAt = user.CreatedAt,
            LastLoginAt = user.LastLoginAt,
            Roles = roles.ToList(),
            MemberSince = memberSince
        };
    }

    public async Task<IdentityResult> UpdateProfileAsync(ProfileViewModel model, ClaimsPrincipal principal)
    {
        var user = await _userManager.GetUserAsync(principal);
        if (user == null)
            return IdentityResult.Failed();

        user.UserName = model.UserName;
        user.FirstName = model.FirstName;
        user.LastName = model.LastName;

        var result = await _userManager.UpdateAsync(user);

        if (!result.Succeeded)
        {
            return result;
        }

        await _signInManager.RefreshSignInAsync(user);

        _tokenService.SetToken(await _tokenService.CreateToken(user));

        if (model.Roles != null)
        {
            var currentRoles = await _userManager.GetRolesAsync(user);
            var rolesToAdd = model.Roles.Except(currentRoles);

            await _userManager.AddToRolesAsync(user, rolesToAdd);
        }

        return result;
    }

    public async Task<ProfileViewModel> GetProfileByUserNameAsync(string UserName)
    {
        var user = _userManager.Users.FirstOrDefault(u => u.UserName == UserName);
        if (user == null)
            return null;

        var roles = await _userManager.GetRolesAsync(user);
        return new ProfileViewModel
        {
            Id = user.Id,
            UserName = user.UserName,
            FirstName = user.FirstName,
            LastName = user.LastName,
            CreatedAt = user.CreatedAt,
            LastLoginAt = user.LastLoginAt,
            Roles = roles.ToList()
        };
    }

    public async Task<ProfileViewModel> GetProfileByUserIdAsync(string userId)
    {
        var user = _userManager.Users.FirstOrDefault(u => u.Id == userId);
        if (user == null)
            return null;


        var roles = await _userManager.GetRolesAsync(user);
        return new ProfileViewModel
        {
            Id = user.Id,
            UserName = user.UserName,
            FirstName = user.FirstName,
            LastName = user.LastName,
            CreatedAt = user.CreatedAt,
            LastLoginAt = user.LastLoginAt,
            Roles = roles.ToList()
        };
    }
}
