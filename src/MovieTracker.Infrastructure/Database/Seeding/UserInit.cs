using Microsoft.AspNetCore.Identity;
using MovieTracker.Infrastructure.Identity;

namespace MovieTracker.Infrastructure.Database.Seeding;

internal class UserInit
{
    /// <summary>
    /// Builds the default admin with fixed Id 1, which the role links use; the normalized name and
    /// email are filled in by hand in upper case. The password is the setting Seed:AdminPassword.
    /// </summary>
    public User GetAdmin(string plainPassword)
    {
        var passwordHasher = new PasswordHasher<User>();
        
        var user = new User
        {
            Id = 1,
            FirstName = "AdminFirstName",
            LastName = "AdminLastName",
            UserName = "admin",
            NormalizedUserName = "ADMIN",
            Email = "admin@admin.example",
            NormalizedEmail = "ADMIN@ADMIN.EXAMPLE",
            EmailConfirmed = true,
            SecurityStamp = Guid.NewGuid().ToString(),
            ConcurrencyStamp = Guid.NewGuid().ToString(),
            PhoneNumber = null,
            PhoneNumberConfirmed = false,
            TwoFactorEnabled = false,
            LockoutEnd = null,
            LockoutEnabled = true,
            AccessFailedCount = 0
        };
        
        // The password is hashed per call, so each call yields a different hash for the same text.
        user.PasswordHash = passwordHasher.HashPassword(user, plainPassword);
        
        return user;
    }
}
