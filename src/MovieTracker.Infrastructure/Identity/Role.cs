/*
 * Identity role with int keys, constructible empty or with a role name.
 */
using Microsoft.AspNetCore.Identity;

namespace MovieTracker.Infrastructure.Identity
{
    public class Role : IdentityRole<int>
    {
        public Role(string role) : base(role)
        {
        }

        public Role()
        {
        }
    }

}
