using System.Net;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using MovieTracker.Infrastructure.Identity;
using Xunit;

namespace MovieTracker.Tests;

[Collection("site")]
public class HomeAndAccountTests(SiteFixture site)
{
    [Fact]
    public async Task StartCreatesRolesAndAdmin()
    {
        using var scope = site.Services.CreateScope();
        var roles = scope.ServiceProvider.GetRequiredService<RoleManager<Role>>();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<User>>();
        Assert.True(await roles.RoleExistsAsync("Admin"));
        Assert.True(await roles.RoleExistsAsync("Customer"));
        var admin = await users.FindByNameAsync("admin");
        Assert.NotNull(admin);
        Assert.True(await users.CheckPasswordAsync(admin, "admin"));
        Assert.True(await users.IsInRoleAsync(admin, "Admin"));
    }

    [Fact]
    public async Task HomePageListsPopularMoviesAndSeries()
    {
        string html = await site.NewClient().GetStringAsync("/");
        Assert.Contains("/Home/MovieDetails/9029\">The Long Star Winter</a>", html);
        Assert.Contains("/Customer/Series/SeriesDetails/7001\">The Tin Parliament</a>", html);
    }
}
