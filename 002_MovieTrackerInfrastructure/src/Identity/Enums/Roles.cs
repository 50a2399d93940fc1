namespace MovieTracker.Infrastructure.Identity.Enums;

/// <summary>
/// Identity role names; Admin is the administrator, Customer the regular user.
/// </summary>
public enum Roles
{
    Admin,
    Customer
}
