/*
 * Defines two application roles, Admin and Customer, valued zero and one.
 */
namespace MovieTracker.Infrastructure.Identity.Enums
{
    public enum Roles
    {
        Admin,
        Customer
    }
}
