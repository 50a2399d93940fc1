/*
 * Identity user with int keys, extended with profile details and list-visibility flags and also
 * exposed through the domain's IUser interface.
 */
using System;
using Microsoft.AspNetCore.Identity;
using MovieTracker.Domain.Entities.Interfaces;

namespace MovieTracker.Infrastructure.Identity
{
    public class User : IdentityUser<int>, IUser<int>
    {
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        /// <summary>
        /// Set at construction; EF overwrites it with the stored value when loading a user.
        /// </summary>
        public virtual DateTime CreatedDate { get; set; } = DateTime.UtcNow;
        public virtual string? ProfileImagePath {  get; set; }
        public virtual bool IsWatchedListPublic { get; set; } = true;
        public virtual bool IsToWatchListPublic { get; set; } = true;
    }
    
}
