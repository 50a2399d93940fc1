/*
 * Checks startup identity seeding, the public home pages and the account flows through the shared
 * site fixture. Role and admin checks resolve Identity managers from a scope. The model check
 * builds two separate contexts and compares their seeded role data. The other tests drive the site
 * over HTTP with anonymous, admin or newly registered customer clients and read back status codes,
 * redirect locations and page text. Where a test needs to see stored state, it loads the user
 * through UserManager.
 */
using System.Net;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MovieTracker.Infrastructure.Database;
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
        // The admin password is the one the fixture exposes as AdminPassword.
        Assert.True(await users.CheckPasswordAsync(admin, SiteFixture.AdminPassword));
        Assert.True(await users.IsInRoleAsync(admin, "Admin"));

        // Each build of the model seeds the same role rows.
        var options = new DbContextOptionsBuilder<MovieTrackerDbContext>().UseNpgsql("Host=127.0.0.1").EnableServiceProviderCaching(false).Options;
        // Each call makes a new context with service provider caching turned off, so the model is
        // built afresh each time. Only the design-time model is read, so no query is sent to the
        // host. It returns the ConcurrencyStamp of every seeded Role row. Equal arrays from two
        // builds show the stamps come out the same each time.
        object?[] RoleStamps()
        {
            using var db = new MovieTrackerDbContext(options, scope.ServiceProvider.GetRequiredService<IConfiguration>());
            return db.GetService<IDesignTimeModel>().Model.FindEntityType(typeof(Role))!.GetSeedData().Select(r => r["ConcurrencyStamp"]).ToArray();
        }
        Assert.Equal(RoleStamps(), RoleStamps());
    }

    [Fact]
    public async Task HomePageListsPopularMoviesAndSeries()
    {
        // The page lists the stored movies by API id, topped up from the API's popular page.
        var first = await site.DbAsync(c => c.Movies.OrderBy(m => m.ApiMovieId).FirstAsync());
        // The page is HTML-decoded so a title with special characters matches its stored text.
        string html = WebUtility.HtmlDecode(await site.NewClient().GetStringAsync("/"));
        Assert.Contains($"/Home/MovieDetails/{first.ApiMovieId}\">{first.Title}</a>", html);
        Assert.Contains("/Customer/Series/SeriesDetails/7001\">The Tin Parliament</a>", html);
    }

    [Fact]
    public async Task PublicMovieAndPrivacyAndErrorPagesShow()
    {
        string html = await site.NewClient().GetStringAsync("/Home/MovieDetails/9013");
        Assert.Contains("<h1>Starling Protocol</h1>", html);
        Assert.Equal(HttpStatusCode.OK, (await site.NewClient().GetAsync("/Home/Privacy")).StatusCode);
        Assert.Contains("An error occurred while processing your request.", await site.NewClient().GetStringAsync("/Home/Error"));
    }

    [Fact]
    public async Task AdminLogsInAndWrongPasswordIsShown()
    {
        var client = await site.AdminAsync();
        Assert.Contains("Log out (admin)", await client.GetStringAsync("/"));

        // A failed login answers 200 with the form and its error message, not a redirect.
        var failed = await SiteFixture.PostAsync(site.NewClient(), "/Security/Account/Login", new() { ["Username"] = "admin", ["Password"] = "wrong" });
        Assert.Equal(HttpStatusCode.OK, failed.StatusCode);
        Assert.Contains("Wrong user name or password.", await failed.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task RegisterSignsInAsCustomerAndWeakPasswordShowsIdentityErrors()
    {
        var (client, userName) = await site.NewCustomerAsync();
        Assert.Contains($"Log out ({userName})", await client.GetStringAsync("/"));
        using (var scope = site.Services.CreateScope())
        {
            var users = scope.ServiceProvider.GetRequiredService<UserManager<User>>();
            // A new registration holds only the Customer role.
            Assert.Equal(["Customer"], await users.GetRolesAsync((await users.FindByNameAsync(userName))!));
        }

        var anonymous = site.NewClient();
        // "abc" is shorter than the six-character minimum. Registration re-renders the form with
        // the Identity error and does not sign the visitor in.
        var weak = await SiteFixture.PostAsync(anonymous, "/Security/Account/Register", new()
        {
            ["FirstName"] = "F", ["LastName"] = "L", ["Username"] = "weak" + userName, ["Email"] = "weak@example.com",
            ["Password"] = "abc", ["RepeatedPassword"] = "abc"
        }, "/Security/Account/Register");
        string html = WebUtility.HtmlDecode(await weak.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, weak.StatusCode);
        Assert.Contains("Passwords must be at least 6 characters.", html);
        Assert.DoesNotContain("Log out", html);
    }

    [Fact]
    public async Task LogoutSignsOut()
    {
        var (client, _) = await site.NewCustomerAsync();
        var response = await client.GetAsync("/Security/Account/Logout");
        // Logout redirects to the login page, given as a relative path.
        Assert.Equal("/Security/Account/Login", response.Headers.Location?.OriginalString);
        var profile = await client.GetAsync("/Customer/Profile/Index");
        // After logout the cookie no longer grants access, so the profile page redirects to an
        // absolute login URL.
        Assert.StartsWith("http://localhost/Security/Account/Login", profile.Headers.Location?.ToString());
    }

    [Fact]
    public async Task ChangePasswordTakesTheNewOneAndRefusesAWrongCurrentOne()
    {
        var (client, userName) = await site.NewCustomerAsync();
        var wrong = await SiteFixture.PostAsync(client, "/Security/Account/ChangePassword", new()
        {
            ["CurrentPassword"] = "Wrong1!", ["NewPassword"] = "Newer1!", ["ConfirmPassword"] = "Newer1!"
        }, "/Security/Account/ChangePassword");
        // A wrong current password keeps the user on the form with an error.
        Assert.Contains("The current password you entered is incorrect.", await wrong.Content.ReadAsStringAsync());

        // The change only works when "Secret1!" is the customer's current password. It then
        // redirects to the profile page.
        var changed = await SiteFixture.PostAsync(client, "/Security/Account/ChangePassword", new()
        {
            ["CurrentPassword"] = "Secret1!", ["NewPassword"] = "Newer1!", ["ConfirmPassword"] = "Newer1!"
        }, "/Security/Account/ChangePassword");
        Assert.Equal("/Customer/Profile", changed.Headers.Location?.OriginalString);

        // A login with the new password redirects, which means it succeeded.
        var login = await SiteFixture.PostAsync(site.NewClient(), "/Security/Account/Login", new() { ["Username"] = userName, ["Password"] = "Newer1!" });
        Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
    }

    [Fact]
    public async Task PrivacySettingsAreStored()
    {
        // Anonymous visitors are sent to login, and the query string carries the return address.
        var anonymous = await site.NewClient().GetAsync("/Security/Account/PrivacySettings");
        Assert.StartsWith("/Security/Account/Login", anonymous.Headers.Location!.PathAndQuery);
        var (client, userName) = await site.NewCustomerAsync();
        // A new customer sees at least one checked box in the privacy settings.
        Assert.Contains("checked", await client.GetStringAsync("/Security/Account/PrivacySettings"));
        var saved = await SiteFixture.PostAsync(client, "/Security/Account/PrivacySettings", new()
        {
            ["IsWatchedListPublic"] = "false", ["IsToWatchListPublic"] = "true"
        }, "/Security/Account/PrivacySettings");
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        // After the redirect, the settings page shows the saved confirmation message.
        Assert.Contains("Nastavení bylo úspěšně uloženo.", WebUtility.HtmlDecode(await client.GetStringAsync("/Security/Account/PrivacySettings")));

        using var scope = site.Services.CreateScope();
        var user = await scope.ServiceProvider.GetRequiredService<UserManager<User>>().FindByNameAsync(userName);
        // The stored user shows both flags exactly as posted.
        Assert.False(user!.IsWatchedListPublic);
        Assert.True(user.IsToWatchListPublic);
    }
}
