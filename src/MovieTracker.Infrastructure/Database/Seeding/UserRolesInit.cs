/*
 * Returns two join rows that give user Id 1, the fixed Id of the admin built in UserInit, both
 * role Id 1 and role Id 2.
 */
using Microsoft.AspNetCore.Identity;

namespace MovieTracker.Infrastructure.Database.Seeding;

internal class UserRolesInit
{
    public List<IdentityUserRole<int>> GetRolesForAdmin()
    {
        var roles = new List<IdentityUserRole<int>>
        {
            new IdentityUserRole<int>()
            {
                UserId = 1,
                RoleId = 1
            },
            new IdentityUserRole<int>()
            {
                UserId = 1,
                RoleId = 2
            },
        };

        return roles;
    }
}
