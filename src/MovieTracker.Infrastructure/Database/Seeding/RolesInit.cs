/*
 * Builds the two Identity roles, Admin and Customer, that the database context seeds through
 * HasData.
 */
using MovieTracker.Infrastructure.Identity;
using System;
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.Database.Seeding
{
    class RolesInit
    {
        public List<Role> GetRoles()
        {
            List<Role> roles = new List<Role>();

            // Id, NormalizedName and ConcurrencyStamp are fixed literals, so the seeded rows stay
            // identical on every model build; Identity finds roles by the upper-case
            // NormalizedName.
            var admin = new Role
            {
                Id = 1,
                Name = "Admin",
                NormalizedName = "ADMIN",
                ConcurrencyStamp = "5b0e4e1c-6f0a-4c43-9d3e-1f2a7c9b0a01"
            };

            var customer = new Role
            {
                Id = 2,
                Name = "Customer",
                NormalizedName = "CUSTOMER",
                ConcurrencyStamp = "5b0e4e1c-6f0a-4c43-9d3e-1f2a7c9b0a02"
            };

            roles.Add(admin);
            roles.Add(customer);

            return roles;
        }
    }
}
