/*
 * Integration tests for the admin area and two admin-facing services, run against the site that
 * the shared SiteFixture hosts. Each test inserts its own rows straight through
 * MovieTrackerDbContext and drives the admin pages with a signed-in admin HttpClient. It then
 * checks the database from a fresh scope, so the assertions see what was stored rather than
 * tracked objects. Edit tests scrape the rendered form, change a field or two and post every field
 * back, which shows the pages keep untouched values. Delete tests also check which dependent rows
 * go and which stay, and that a second delete gives 404.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Infrastructure.Identity;
using Xunit;

namespace MovieTracker.Tests;

/// <summary>
/// Tests in the "site" collection share one SiteFixture and, being one xUnit collection, do not run
/// in parallel with each other.
/// </summary>
[Collection("site")]
public class AdminTests(SiteFixture site)
{
    /// <summary>
    /// xUnit makes a new instance per test, so the counter is static and keeps rising across tests;
    /// every ++_next yields a fresh value within the run. The start is 880000 plus a multiple of 10
    /// below 100000: a draw of 42 starts at 880420, and the first ++_next gives 880421.
    /// </summary>
    private static int _next = 880000 + Random.Shared.Next(10000) * 10;

    private T Get<T>(IServiceScope scope) where T : notnull => scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Each save uses its own scope and context, which is disposed at once. SaveChangesAsync fills
    /// the generated Id on the returned entity, and callers use that Id as a key.
    /// </summary>
    private async Task<T> SaveAsync<T>(T entity) where T : class
    {
        using var scope = site.Services.CreateScope();
        var context = Get<MovieTrackerDbContext>(scope);
        context.Add(entity);
        await context.SaveChangesAsync();
        return entity;
    }

    private async Task<int> UserIdAsync(string userName)
    {
        using var scope = site.Services.CreateScope();
        // A user name with no account makes this throw.
        return (await Get<UserManager<User>>(scope).FindByNameAsync(userName))!.Id;
    }

    /// <summary>A customer's rating on a movie or series, inserted directly.</summary>
    private async Task<(Rating Rating, string UserName)> RatingAsync(int? movieId = null, int? seriesId = null)
    {
        // A new customer per rating gives every rating its own user, and a Score of 6 lies inside
        // the 1 to 10 range that the review form enforces.
        var (_, userName) = await site.NewCustomerAsync();
        var rating = await SaveAsync(new Rating
        {
            UserId = await UserIdAsync(userName), MovieId = movieId, TvSeriesId = seriesId, Score = 6, Comment = "fine"
        });
        return (rating, userName);
    }

    /// <summary>The fields of the first form on the page at url, as the browser would post them.</summary>
    private static async Task<List<KeyValuePair<string, string>>> FormAsync(HttpClient client, string url)
    {
        string html = await client.GetStringAsync(url);
        // Only inputs whose name attribute comes before value are matched. Each textarea's text is
        // taken after one optional line break, which HTML drops after the opening tag. Values are
        // HTML-decoded so the antiforgery token and any escaped text post back as they were.
        return Regex.Matches(html, "<input [^>]*name=\"([^\"]+)\"[^>]*value=\"([^\"]*)\"")
            .Concat(Regex.Matches(html, "<textarea [^>]*name=\"([^\"]+)\">\r?\n?([^<]*)</textarea>"))
            .Select(m => KeyValuePair.Create(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
    }

    private static void Set(List<KeyValuePair<string, string>> form, string name, string value)
    {
        // Any existing entries for the name are removed first, so the posted form holds exactly
        // one value for it.
        form.RemoveAll(f => f.Key == name);
        form.Add(KeyValuePair.Create(name, value));
    }

    /// <summary>The list row's Edit link and Delete form (with its antiforgery token).</summary>
    private static void AssertRowLinks(string html, string area, int id)
    {
        Assert.Contains($"href=\"/Admin/{area}/Edit/{id}\"", html);
        // Without RegexOptions.Singleline, . stops at line breaks, so the token must appear on the
        // same line as the form tag.
        Assert.Matches($"<form method=\"post\" action=\"/Admin/{area}/Delete/{id}\">.*__RequestVerificationToken", html);
    }

    /// <summary>
    /// Posts an empty form to the row's Delete action through SiteFixture.PostAsync, with the list
    /// page as the last argument.
    /// </summary>
    private static Task<HttpResponseMessage> DeleteAsync(HttpClient client, string area, int id) =>
        SiteFixture.PostAsync(client, $"/Admin/{area}/Delete/{id}", new(), $"/Admin/{area}/Select");

    [Fact]
    public async Task DashboardIsLinkedFromTheLayoutAndLinksTheThreeLists()
    {
        var admin = await site.AdminAsync();
        // The layout on the home page must link to the dashboard for an admin.
        Assert.Contains("href=\"/Admin/Dashboard/Index\"", await admin.GetStringAsync("/"));
        string html = await admin.GetStringAsync("/Admin/Dashboard/Index");
        foreach (var list in new[] { "Movie", "Actor", "Review" })
            Assert.Contains($"href=\"/Admin/{list}/Select\"", html);
    }

    [Fact]
    public async Task CustomerAndAnonymousAreRefusedEveryAdminPage()
    {
        var (customer, _) = await site.NewCustomerAsync();
        foreach (var page in new[] { "Dashboard/Index", "Movie/Select", "Movie/Edit/1", "Actor/Select", "Actor/Edit/1", "Review/Select", "Review/Edit/1" })
        {
            var response = await customer.GetAsync("/Admin/" + page);
            // A signed-in customer is redirected to the access-denied page, while a new anonymous
            // client goes to the login path set in Program.cs.
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Contains("AccessDenied", response.Headers.Location!.ToString());
            response = await site.NewClient().GetAsync("/Admin/" + page);
            Assert.Contains("/Security/Account/Login", response.Headers.Location!.ToString());
        }
    }

    [Fact]
    public async Task MovieListHasEditLinkAndDeleteFormForEachMovie()
    {
        var movie = await SaveAsync(new Movie { ApiMovieId = ++_next, Title = "Listed Movie" });
        string html = await (await site.AdminAsync()).GetStringAsync("/Admin/Movie/Select");
        Assert.Contains("Listed Movie", html);
        // The row links use the local Id, not ApiMovieId.
        AssertRowLinks(html, "Movie", movie.Id);
    }

    [Fact]
    public async Task MovieEditSavesEveryFieldAndRefusesAnEmptyTitle()
    {
        var movie = await SaveAsync(new Movie
        {
            ApiMovieId = ++_next, Title = "Before", Overview = "Plot", ReleaseDate = new DateTime(2001, 2, 3),
            Genre = "Drama", Rating = 7.25m, Runtime = 95
        });
        var admin = await site.AdminAsync();
        string url = $"/Admin/Movie/Edit/{movie.Id}";
        // Every field is scraped and posted back with only Title and Runtime changed, so the
        // checks below show the other fields survived the round trip.
        var form = await FormAsync(admin, url);
        Set(form, "Title", "After");
        Set(form, "Runtime", "96");
        var response = await admin.PostAsync(url, new FormUrlEncodedContent(form));
        Assert.Equal("/Admin/Movie/Select", response.Headers.Location!.ToString());
        using (var scope = site.Services.CreateScope())
        {
            var saved = await Get<MovieTrackerDbContext>(scope).Movies.SingleAsync(m => m.Id == movie.Id);
            Assert.Equal(("After", 96, movie.ApiMovieId), (saved.Title, saved.Runtime, saved.ApiMovieId));
            Assert.Equal(("Plot", "Drama", 7.25m, new DateTime(2001, 2, 3)), (saved.Overview, saved.Genre, saved.Rating, saved.ReleaseDate));
        }

        // An empty Title fails validation, so the page re-renders with the message instead of
        // redirecting.
        Set(form, "Title", "");
        string html = await (await admin.PostAsync(url, new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
        Assert.Contains("The Title field is required.", html);

        // A key no row has: the service's failure is shown as the form-level error.
        Set(form, "Title", "Ghost");
        Set(form, "Id", "99999999");
        html = await (await admin.PostAsync(url, new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
        Assert.Contains("Unable to update movie.", html);
    }

    [Fact]
    public async Task MovieDeleteRemovesListEntriesCastLinksAndRatings()
    {
        var movie = await SaveAsync(new Movie { ApiMovieId = ++_next, Title = "Doomed" });
        var actor = await SaveAsync(new Actor { TmdbActorId = ++_next, Name = "Stays" });
        await SaveAsync(new MovieActor { MovieId = movie.Id, ActorId = actor.Id });
        var (rating, _) = await RatingAsync(movie.Id);
        // The movie gets a cast link, a rating and a to-watch entry, so the delete has dependents
        // in three tables.
        await SaveAsync(new UserMovieList { UserId = rating.UserId, MovieId = movie.Id, ListType = MovieListType.ToWatch });

        var admin = await site.AdminAsync();
        Assert.Equal(HttpStatusCode.Redirect, (await DeleteAsync(admin, "Movie", movie.Id)).StatusCode);
        using (var scope = site.Services.CreateScope())
        {
            var context = Get<MovieTrackerDbContext>(scope);
            Assert.False(await context.Movies.AnyAsync(m => m.Id == movie.Id));
            Assert.False(await context.MovieActors.AnyAsync(ma => ma.MovieId == movie.Id));
            Assert.False(await context.Ratings.AnyAsync(r => r.MovieId == movie.Id));
            Assert.False(await context.UserMovieLists.AnyAsync(l => l.MovieId == movie.Id));
            // The actor linked to the movie must survive; only the link row goes.
            Assert.True(await context.Actors.AnyAsync(a => a.Id == actor.Id));
        }
        // Deleting the same id again must answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await DeleteAsync(admin, "Movie", movie.Id)).StatusCode);
    }

    [Fact]
    public async Task ActorListHasEditLinkAndDeleteFormForEachActor()
    {
        var actor = await SaveAsync(new Actor { TmdbActorId = ++_next, Name = "Listed Actor" });
        string html = await (await site.AdminAsync()).GetStringAsync("/Admin/Actor/Select");
        Assert.Contains("Listed Actor", html);
        AssertRowLinks(html, "Actor", actor.Id);
    }

    [Fact]
    public async Task ActorEditSavesEveryFieldAndRefusesAnEmptyName()
    {
        var actor = await SaveAsync(new Actor
        {
            TmdbActorId = ++_next, Name = "Before", Biography = "Life", Birthday = new DateTime(1970, 5, 6),
            ProfileUrl = "https://example.com/a.jpg", PlaceOfBirth = "Brno"
        });
        var admin = await site.AdminAsync();
        string url = $"/Admin/Actor/Edit/{actor.Id}";
        var form = await FormAsync(admin, url);
        Set(form, "Name", "After");
        var response = await admin.PostAsync(url, new FormUrlEncodedContent(form));
        Assert.Equal("/Admin/Actor/Select", response.Headers.Location!.ToString());
        using (var scope = site.Services.CreateScope())
        {
            var saved = await Get<MovieTrackerDbContext>(scope).Actors.SingleAsync(a => a.Id == actor.Id);
            Assert.Equal(("After", "Life", new DateTime(1970, 5, 6)), (saved.Name, saved.Biography, saved.Birthday));
            Assert.Equal((actor.TmdbActorId, "https://example.com/a.jpg", "Brno"), (saved.TmdbActorId, saved.ProfileUrl, saved.PlaceOfBirth));
        }

        Set(form, "Name", "");
        string html = await (await admin.PostAsync(url, new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
        Assert.Contains("The Name field is required.", html);
    }

    [Fact]
    public async Task ActorDeleteRemovesMovieAndSeriesLinks()
    {
        var actor = await SaveAsync(new Actor { TmdbActorId = ++_next, Name = "Doomed" });
        var movie = await SaveAsync(new Movie { ApiMovieId = ++_next, Title = "Stays" });
        var series = await SaveAsync(new TvSeries { ApiSeriesId = ++_next, Name = "Stays" });
        await SaveAsync(new MovieActor { MovieId = movie.Id, ActorId = actor.Id });
        await SaveAsync(new TvSeriesActor { TvSeriesId = series.Id, ActorId = actor.Id });

        var admin = await site.AdminAsync();
        Assert.Equal(HttpStatusCode.Redirect, (await DeleteAsync(admin, "Actor", actor.Id)).StatusCode);
        using (var scope = site.Services.CreateScope())
        {
            var context = Get<MovieTrackerDbContext>(scope);
            Assert.False(await context.Actors.AnyAsync(a => a.Id == actor.Id));
            // Both the movie and the series link rows go, while the movie itself stays.
            Assert.False(await context.MovieActors.AnyAsync(ma => ma.ActorId == actor.Id));
            Assert.False(await context.TSeriesActors.AnyAsync(sa => sa.ActorId == actor.Id));
            Assert.True(await context.Movies.AnyAsync(m => m.Id == movie.Id));
        }
        Assert.Equal(HttpStatusCode.NotFound, (await DeleteAsync(admin, "Actor", actor.Id)).StatusCode);
    }

    [Fact]
    public async Task ReviewListShowsEachRatingWithItsUser()
    {
        var movie = await SaveAsync(new Movie { ApiMovieId = ++_next, Title = "Rated" });
        var (rating, userName) = await RatingAsync(movie.Id);
        string html = await (await site.AdminAsync()).GetStringAsync("/Admin/Review/Select");
        // \\s* allows any whitespace between the id cell and the user name cell.
        Assert.Matches($"<td>{rating.Id}</td>\\s*<td>{userName}</td>", html);
        AssertRowLinks(html, "Review", rating.Id);
    }

    [Fact]
    public async Task ReviewEditSavesAnotherUsersRatingAndRefusesAScoreOutOfRange()
    {
        var series = await SaveAsync(new TvSeries { ApiSeriesId = ++_next, Name = "Rated Series" });
        var (rating, _) = await RatingAsync(seriesId: series.Id);
        var admin = await site.AdminAsync();
        string url = $"/Admin/Review/Edit/{rating.Id}";
        var form = await FormAsync(admin, url);
        // The review form shows the rated item's name as a Title field, here the series name.
        Assert.Contains(form, f => f.Key == "Title" && f.Value == "Rated Series");
        Set(form, "Score", "9");
        Set(form, "Comment", "better");
        var response = await admin.PostAsync(url, new FormUrlEncodedContent(form));
        Assert.Equal("/Admin/Review/Select", response.Headers.Location!.ToString());
        using (var scope = site.Services.CreateScope())
        {
            var saved = await Get<MovieTrackerDbContext>(scope).Ratings.SingleAsync(r => r.Id == rating.Id);
            // The rating keeps its owner's UserId even though an admin posted the edit.
            Assert.Equal((9, "better", rating.UserId), (saved.Score, saved.Comment, saved.UserId));
        }

        // 11 is outside the allowed 1 to 10, so the page re-renders with the range message and
        // still shows the series name.
        Set(form, "Score", "11");
        string html = await (await admin.PostAsync(url, new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
        Assert.Contains("The field Score must be between 1 and 10.", html);
        Assert.Contains("Rated Series", html);
    }

    [Fact]
    public async Task ReviewDeleteRemovesTheRating()
    {
        var movie = await SaveAsync(new Movie { ApiMovieId = ++_next, Title = "Rated" });
        var (rating, _) = await RatingAsync(movie.Id);
        var admin = await site.AdminAsync();
        Assert.Equal(HttpStatusCode.Redirect, (await DeleteAsync(admin, "Review", rating.Id)).StatusCode);
        using (var scope = site.Services.CreateScope())
            Assert.False(await Get<MovieTrackerDbContext>(scope).Ratings.AnyAsync(r => r.Id == rating.Id));
        // A second delete of the same rating must answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await DeleteAsync(admin, "Review", rating.Id)).StatusCode);
    }

    [Fact]
    public async Task UserAppServiceListsReadsUpdatesAndDeletesUsers()
    {
        var (_, userName) = await site.NewCustomerAsync();
        int id = await UserIdAsync(userName);
        // Update runs in one scope and the reads in a second, so the second scope sees stored
        // values rather than the first scope's tracked user.
        using (var scope = site.Services.CreateScope())
        {
            var users = Get<IUserAppService>(scope);
            Assert.Contains(await users.SelectAsync(), u => u.UserName == userName);
            await users.Update(new ProfileViewModel { UserName = userName, FirstName = "New", LastName = "Name", Email = "new@example.com" });
            // Update finds the user by UserName; a name with no account throws
            // KeyNotFoundException.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => users.Update(new ProfileViewModel { UserName = "nobody" + userName }));
        }
        using (var scope = site.Services.CreateScope())
        {
            var users = Get<IUserAppService>(scope);
            var profile = await users.GetProfileByIdAsync(id);
            Assert.Equal((userName, "New", "Name", "new@example.com"), (profile.UserName, profile.FirstName, profile.LastName, profile.Email));
            // Delete reports true only for the first call; afterwards the profile lookup gives
            // null.
            Assert.True(users.Delete(id));
            Assert.False(users.Delete(id));
            Assert.Null(await users.GetProfileByIdAsync(id));
        }
    }

    [Fact]
    public async Task SeriesServiceReadsUpdatesAndDeletesASeriesWithItsDependents()
    {
        var actor = await SaveAsync(new Actor { TmdbActorId = ++_next, Name = "Stays" });
        // The season, its episode and the cast link are saved with the series in one call through
        // its navigation collections. That save also fills series.Seasons[0].Id, which is used
        // below.
        var series = await SaveAsync(new TvSeries
        {
            ApiSeriesId = ++_next, Name = "Before",
            Seasons = { new Season { SeasonNumber = 1, Episodes = { new Episode { EpisodeNumber = 1 } } } },
            TvSeriesActors = { new TvSeriesActor { ActorId = actor.Id } }
        });
        var (rating, _) = await RatingAsync(seriesId: series.Id);
        await SaveAsync(new UserMovieList { UserId = rating.UserId, TvSeriesId = series.Id, ListType = MovieListType.Watched });

        // Update, reread and delete each run in a fresh scope, so no tracked entity hides what was
        // stored.
        using (var scope = site.Services.CreateScope())
        {
            var service = Get<ISeriesServis>(scope);
            var found = (await service.GetSeriesByIdAsync(series.Id))!;
            found.Name = "After";
            Assert.True(await service.UpdateSeriesAsync(found));
        }
        using (var scope = site.Services.CreateScope())
        {
            var service = Get<ISeriesServis>(scope);
            Assert.Equal("After", (await service.GetSeriesByIdAsync(series.Id))!.Name);
            Assert.True(await service.DeleteSeriesAsync(series.Id));
            Assert.False(await service.DeleteSeriesAsync(series.Id));
        }
        using (var scope = site.Services.CreateScope())
        {
            var context = Get<MovieTrackerDbContext>(scope);
            Assert.False(await context.TvSeries.AnyAsync(s => s.Id == series.Id));
            Assert.False(await context.Seasons.AnyAsync(s => s.TvSeriesId == series.Id));
            Assert.False(await context.Episodes.AnyAsync(e => e.SeasonId == series.Seasons[0].Id));
            Assert.False(await context.TSeriesActors.AnyAsync(sa => sa.TvSeriesId == series.Id));
            Assert.False(await context.Ratings.AnyAsync(r => r.TvSeriesId == series.Id));
            Assert.False(await context.UserMovieLists.AnyAsync(l => l.TvSeriesId == series.Id));
            // The actor survives the series delete; only dependent rows are removed.
            Assert.True(await context.Actors.AnyAsync(a => a.Id == actor.Id));
        }
    }
}
