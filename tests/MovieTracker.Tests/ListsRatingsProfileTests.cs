/*
 * Drives the customer pages end to end over HTTP and checks the stored rows through the shared
 * site fixture. The tests cover to-watch and watched lists, ratings, the own profile, and another
 * user's profile and lists. Each test signs up fresh customers through NewCustomerAsync, so rows
 * from one test never belong to another test's user. Titles are posted by their API ids, and the
 * local database keys are read back afterwards. Those keys are needed for the rating routes and
 * the rating forms, while the list and details links use the API ids.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Database;
using Xunit;

namespace MovieTracker.Tests;

/// <summary>To-watch and watched lists, ratings, profiles and another user's lists.</summary>
[Collection("site")]
public class ListsRatingsProfileTests(SiteFixture site)
{
    /// <summary>
    /// Sends the pairs as an url-encoded form and requires exactly 302 (HttpStatusCode.Redirect)
    /// back. Any error page or plain 200 fails the calling test at the step that caused it.
    /// </summary>
    private static async Task Post(HttpClient client, string url, params (string Key, string Value)[] form)
    {
        var response = await client.PostAsync(url, new FormUrlEncodedContent(form.Select(f => KeyValuePair.Create(f.Key, f.Value))));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
    }

    /// <summary>
    /// Each lookup maps an API id or user name to the local primary key. SingleAsync throws when
    /// there is no row or more than one, so a lookup also asserts that the title or user was stored
    /// exactly once.
    /// </summary>
    private Task<int> MovieKey(int apiId) => site.DbAsync(c => c.Movies.Where(m => m.ApiMovieId == apiId).Select(m => m.Id).SingleAsync());
    private Task<int> SeriesKey(int apiId) => site.DbAsync(c => c.TvSeries.Where(s => s.ApiSeriesId == apiId).Select(s => s.Id).SingleAsync());
    private Task<int> UserId(string userName) => site.DbAsync(c => c.Users.Where(u => u.UserName == userName).Select(u => u.Id).SingleAsync());
    /// <summary>
    /// Reads every rating row of one user straight from the database, so a check does not depend on
    /// how a page renders scores.
    /// </summary>
    private Task<List<Rating>> Ratings(int userId) => site.DbAsync(c => c.Ratings.Where(r => r.UserId == userId).ToListAsync());

    /// <summary>Rates a movie (local key) or, with series set, a series through the Add form.</summary>
    private static Task<HttpResponseMessage> Rate(HttpClient client, int key, int score, bool series = false) =>
        SiteFixture.PostAsync(client, "/Customer/Rating/Add", new()
        {
            [series ? "tvSeriesId" : "MovieId"] = key.ToString(), ["Score"] = score.ToString(), ["Comment"] = "fine"
        }, series ? $"/Customer/Rating/AddTvShowRating?seriesId={key}" : $"/Customer/Rating/Add?movieId={key}");

    /// <summary>
    /// The movie is added with mediaType "movie" and the series with "series" through the same
    /// AddToWatch action. Both are then found on the unfiltered index, both filters are checked,
    /// and each is removed with its own action.
    /// </summary>
    [Fact]
    public async Task ToWatchListAddsFiltersOpensAndRemovesMovieAndSeries()
    {
        var (client, _) = await site.NewCustomerAsync();
        await Post(client, "/Customer/ToWatch/AddToWatch", ("mediaType", "movie"), ("apiId", "9014"));
        await Post(client, "/Customer/ToWatch/AddToWatch", ("mediaType", "series"), ("apiId", "7003"));

        string all = await client.GetStringAsync("/Customer/ToWatch/Index");
        Assert.Contains("The Accidental Mayor", all);
        Assert.Contains("Beacon Drift", all);
        Assert.Contains("2 Seasons", all);
        // Movie details on the to-watch list link by API id (9014), and series link to the series
        // details page, also by API id.
        Assert.Contains("href=\"/Customer/ToWatch/MovieDetails/9014\"", all);
        Assert.Contains("href=\"/Customer/Series/SeriesDetails/7003\"", all);
        Assert.Contains("action=\"/Customer/ToWatch/RemoveFromWatchlist\"", all);
        Assert.Contains("name=\"seriesId\" value=\"7003\"", all);

        string movies = await client.GetStringAsync("/Customer/ToWatch/Index?filter=movie");
        // The movie filter is checked by the absence of the series item's CSS class, and the
        // series filter by the absence of the movie title.
        Assert.DoesNotContain("to-watch-item series", movies);
        string series = await client.GetStringAsync("/Customer/ToWatch/Index?filter=series");
        Assert.DoesNotContain("The Accidental Mayor", series);

        string details = await client.GetStringAsync("/Customer/ToWatch/MovieDetails/9014");
        Assert.Contains("The Accidental Mayor", details);
        Assert.Contains("href=\"/Customer/Movie/MovieDetails/9014\"", details);

        // Movies and series use different removal actions and different form keys (movieId and
        // seriesId).
        await Post(client, "/Customer/ToWatch/RemoveFromWatchlist", ("movieId", "9014"));
        await Post(client, "/Customer/ToWatch/RemoveSeriesFromWatchlist", ("seriesId", "7003"));
        all = await client.GetStringAsync("/Customer/ToWatch/Index");
        Assert.DoesNotContain("The Accidental Mayor", all);
        Assert.DoesNotContain("Beacon Drift", all);
    }

    [Fact]
    public async Task WatchedListShowsScoreFiltersOpensAndRemovesMovieAndSeries()
    {
        var (client, _) = await site.NewCustomerAsync();
        await Post(client, "/Customer/Watched/AddToWatched", ("movieId", "9005"));
        await Post(client, "/Customer/Watched/AddSeriesToWatched", ("seriesId", "7004"));
        // Rating links on the watched page carry local keys, so these keys are read back before
        // the page is checked.
        int movieKey = await MovieKey(9005), seriesKey = await SeriesKey(7004);

        string all = await client.GetStringAsync("/Customer/Watched/Index");
        Assert.Contains("Signal from Pell", all);
        Assert.Contains("Vltava Homicide", all);
        Assert.Contains($"href=\"/Customer/Rating/Add?movieId={movieKey}\"", all);
        Assert.Contains($"href=\"/Customer/Rating/AddTvShowRating?seriesId={seriesKey}\"", all);
        Assert.Contains("href=\"/Customer/Watched/MovieDetails/9005\"", all);
        Assert.DoesNotContain("Vltava Homicide", await client.GetStringAsync("/Customer/Watched/Index?filter=movie"));
        Assert.DoesNotContain("Signal from Pell", await client.GetStringAsync("/Customer/Watched/Index?filter=series"));

        // After a score of 7, the movie row shows that score and an Edit link in place of the
        // add-rating link target.
        Assert.Equal(HttpStatusCode.Redirect, (await Rate(client, movieKey, 7)).StatusCode);
        all = await client.GetStringAsync("/Customer/Watched/Index?filter=movie");
        Assert.Contains("<p class=\"user-rating\">7</p>", all);
        Assert.Contains("href=\"/Customer/Rating/Edit/", all);
        Assert.Contains("Signal from Pell", await client.GetStringAsync("/Customer/Watched/MovieDetails/9005"));

        await Post(client, "/Customer/Watched/RemoveFromWatchlist", ("movieId", "9005"));
        await Post(client, "/Customer/Watched/RemoveSeriesFromWatchlist", ("seriesId", "7004"));
        all = await client.GetStringAsync("/Customer/Watched/Index");
        Assert.DoesNotContain("Signal from Pell", all);
        Assert.DoesNotContain("Vltava Homicide", all);
    }

    [Fact]
    public async Task RatingsOfMovieAndSeriesAreAddedEditedAndDeleted()
    {
        // Rates one movie (5) and one series (9) for the same user, then edits and deletes the
        // movie rating and checks each step in the database.
        var (client, userName) = await site.NewCustomerAsync();
        int userId = await UserId(userName), movieKey = await MovieKey(9006), seriesKey = await SeriesKey(7005);
        string seriesForm = await client.GetStringAsync($"/Customer/Rating/AddTvShowRating?seriesId={seriesKey}");
        Assert.Contains("Greenhouse Kids", seriesForm);
        // The series form carries the local series key in a field named tvSeriesId; Rate posts the
        // same field name when series is true.
        Assert.Contains($"name=\"tvSeriesId\" value=\"{seriesKey}\"", seriesForm);

        Assert.Equal(HttpStatusCode.Redirect, (await Rate(client, movieKey, 5)).StatusCode);
        Assert.Equal(HttpStatusCode.Redirect, (await Rate(client, seriesKey, 9, series: true)).StatusCode);
        var ratings = await Ratings(userId);
        // Single picks the one movie rating, and its Id drives the edit and delete routes below.
        var movieRating = ratings.Single(r => r.MovieId == movieKey);
        Assert.Equal(9, ratings.Single(r => r.TvSeriesId == seriesKey).Score);

        string edit = $"/Customer/Rating/Edit/{movieRating.Id}";
        Assert.Contains("Ninety Paper Cranes", await client.GetStringAsync(edit));
        // The edit form posts the rating Id with the new score 3; the stored score must then read
        // 3 for that same Id.
        var response = await SiteFixture.PostAsync(client, edit, new()
        {
            ["Id"] = movieRating.Id.ToString(), ["MovieId"] = movieKey.ToString(), ["Score"] = "3", ["Comment"] = "less"
        }, edit);
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal(3, (await Ratings(userId)).Single(r => r.Id == movieRating.Id).Score);

        // Delete is posted with an empty form, and the row must then be gone from the user's
        // ratings.
        response = await SiteFixture.PostAsync(client, $"/Customer/Rating/Delete/{movieRating.Id}", new(), edit);
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.DoesNotContain(await Ratings(userId), r => r.Id == movieRating.Id);
    }

    [Fact]
    public async Task AnotherUsersRatingCannotBeOpenedEditedOrDeleted()
    {
        // Two customers: the owner rates a movie with 6, and the other user tries to open, edit
        // and delete that rating.
        var (owner, ownerName) = await site.NewCustomerAsync();
        var (other, _) = await site.NewCustomerAsync();
        int movieKey = await MovieKey(9007);
        await Rate(owner, movieKey, 6);
        var rating = (await Ratings(await UserId(ownerName))).Single();
        string tokenPage = $"/Customer/Rating/Add?movieId={movieKey}";

        // Opening someone else's rating for edit answers 404 rather than showing the form.
        Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync($"/Customer/Rating/Edit/{rating.Id}")).StatusCode);
        // This post has no id in the route and only sends Id and Score. The response body must
        // carry the update error message, not a redirect.
        var edit = await SiteFixture.PostAsync(other, "/Customer/Rating/Edit", new()
        {
            ["Id"] = rating.Id.ToString(), ["Score"] = "1"
        }, tokenPage);
        Assert.Contains("Unable to update review.", await edit.Content.ReadAsStringAsync());
        // The delete response is not checked. The final database read proves that neither the edit
        // nor the delete changed the row, because the score is still 6.
        await SiteFixture.PostAsync(other, $"/Customer/Rating/Delete/{rating.Id}", new(), tokenPage);
        Assert.Equal(6, (await site.DbAsync(c => c.Ratings.SingleAsync(r => r.Id == rating.Id))).Score);
    }

    [Fact]
    public async Task ProfileShowsAndEditSavesNamesAndReplacesPicture()
    {
        var (client, userName) = await site.NewCustomerAsync();
        string profile = await client.GetStringAsync("/Customer/Profile/Index");
        Assert.Contains(userName + "@example.com", profile);
        Assert.Contains("href=\"/Customer/Profile/Edit\"", profile);

        // Uploaded pictures land under the web root, so their full paths are built from
        // WebRootPath plus the stored relative path.
        string webRoot = site.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath;
        var made = new List<string>();
        // Each save fetches a fresh token from the Edit page, posts the names and a picture as
        // multipart data, and records the picture's path on disk. With two saves, made[0] is the
        // first picture and made[1] the second.
        async Task Save(string firstName, byte[] picture)
        {
            var form = new MultipartFormDataContent
            {
                { new StringContent(await SiteFixture.TokenAsync(client, "/Customer/Profile/Edit")), "__RequestVerificationToken" },
                { new StringContent(userName + "@example.com"), "Email" },
                { new StringContent(firstName), "FirstName" },
                { new StringContent("Lovelace"), "LastName" },
                { new ByteArrayContent(picture), "NewProfileImage", "me.png" }
            };
            Assert.Equal(HttpStatusCode.Redirect, (await client.PostAsync("/Customer/Profile/Edit", form)).StatusCode);
            // ProfileImagePath is read after each save, because each upload stores a new path; the
            // null-forgiving operator assumes a picture was saved.
            made.Add(webRoot + await site.DbAsync(c => c.Users.Where(u => u.UserName == userName).Select(u => u.ProfileImagePath!).SingleAsync()));
        }

        try
        {
            // The second save must replace the first: the page shows the new name and the new
            // file, the old file is removed from disk, and the new file holds exactly the bytes 4,
            // 5.
            await Save("Ada", [1, 2, 3]);
            await Save("Augusta", [4, 5]);
            profile = await client.GetStringAsync("/Customer/Profile/Index");
            Assert.Contains("Augusta Lovelace", profile);
            Assert.Contains($"src=\"/profileImages/{Path.GetFileName(made[1])}\"", profile);
            Assert.False(File.Exists(made[0]));
            Assert.Equal([4, 5], await File.ReadAllBytesAsync(made[1]));
        }
        finally
        {
            // Removes the uploaded files even when an assertion fails. File.Delete does not throw
            // for a missing file, so the already removed made[0] is harmless.
            made.ForEach(File.Delete);
        }
    }

    [Fact]
    public async Task AnotherUsersProfileShowsRatingsAndPublicListsAndHidesPrivateOnes()
    {
        // The owner puts a movie on the to-watch list and a series on the watched list and rates
        // the series with 4. The viewer then opens the owner's profile by user id.
        var (owner, ownerName) = await site.NewCustomerAsync();
        var (viewer, _) = await site.NewCustomerAsync();
        await Post(owner, "/Customer/ToWatch/AddToWatch", ("mediaType", "movie"), ("apiId", "9015"));
        await Post(owner, "/Customer/Watched/AddSeriesToWatched", ("seriesId", "7006"));
        await Rate(owner, await SeriesKey(7006), 4, series: true);
        string url = $"/Customer/Profile/UserDetail?userId={await UserId(ownerName)}";

        string page = await viewer.GetStringAsync(url);
        // Ratings show as "title: score/10", and both lists are public by default, so no private
        // notice appears.
        Assert.Contains("Halcyon Relay: 4/10", page);
        Assert.Contains("href=\"/Customer/Movie/MovieDetails/9015\"", page);
        Assert.Contains("href=\"/Customer/Series/SeriesDetails/7006\"", page);
        Assert.DoesNotContain("This list is private.", page);

        // Hides only the watched list. Afterwards the to-watch movie link stays, the watched
        // series link disappears, and the private notice appears in its place.
        var response = await SiteFixture.PostAsync(owner, "/Security/Account/PrivacySettings", new()
        {
            ["IsWatchedListPublic"] = "false", ["IsToWatchListPublic"] = "true"
        }, "/Security/Account/PrivacySettings");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        page = await viewer.GetStringAsync(url);
        Assert.Contains("href=\"/Customer/Movie/MovieDetails/9015\"", page);
        Assert.DoesNotContain("href=\"/Customer/Series/SeriesDetails/7006\"", page);
        Assert.Contains("This list is private.", page);
    }

    [Fact]
    public async Task AnotherUsersListsShowThroughSearch()
    {
        // The owner fills both lists, and the viewer reads them through the search pages by the
        // owner's user id.
        var (owner, ownerName) = await site.NewCustomerAsync();
        var (viewer, _) = await site.NewCustomerAsync();
        await Post(owner, "/Customer/ToWatch/AddToWatch", ("mediaType", "movie"), ("apiId", "9010"));
        await Post(owner, "/Customer/ToWatch/AddToWatch", ("mediaType", "series"), ("apiId", "7007"));
        await Post(owner, "/Customer/Watched/AddToWatched", ("movieId", "9016"));
        await Rate(owner, await MovieKey(9016), 9);
        int ownerId = await UserId(ownerName);

        string toWatch = await viewer.GetStringAsync($"/Customer/Search/ToWatchList?userId={ownerId}");
        Assert.Contains("Last Tram to Vysocany", toWatch);
        Assert.Contains("Night Shift at Kiosk 9", toWatch);
        // The filter link keeps the userId, and & appears HTML-encoded as &amp; in the rendered
        // href.
        Assert.Contains($"href=\"/Customer/Search/ToWatchList?userId={ownerId}&amp;filter=series\"", toWatch);
        // The viewer sees the entries without remove buttons on the to-watch list and without
        // rating links on the watched list.
        Assert.DoesNotContain("RemoveFromWatchlist", toWatch);
        string movies = await viewer.GetStringAsync($"/Customer/Search/ToWatchList?userId={ownerId}&filter=movie");
        Assert.DoesNotContain("to-watch-item series", movies);

        string watched = await viewer.GetStringAsync($"/Customer/Search/WatchedList?userId={ownerId}");
        Assert.Contains("Overclocked Hearts", watched);
        // The owner's score of 9 still shows on the watched list seen by the viewer.
        Assert.Contains("<p class=\"user-rating\">9</p>", watched);
        Assert.DoesNotContain("/Customer/Rating/", watched);
        Assert.DoesNotContain("Overclocked Hearts", await viewer.GetStringAsync($"/Customer/Search/WatchedList?userId={ownerId}&filter=series"));
    }

    /// <summary>
    /// Adding a title twice, or adding it to the other list, must leave one row per title. The list
    /// a title joined first is kept: the movie stays ToWatch even after AddToWatched, and the
    /// series stays Watched even after AddToWatch.
    /// </summary>
    [Fact]
    public async Task UserHasOneListEntryPerTitle()
    {
        var (client, userName) = await site.NewCustomerAsync();
        await Post(client, "/Customer/ToWatch/AddToWatch", ("mediaType", "movie"), ("apiId", "9012"));
        await Post(client, "/Customer/ToWatch/AddToWatch", ("mediaType", "movie"), ("apiId", "9012"));
        await Post(client, "/Customer/Watched/AddToWatched", ("movieId", "9012"));
        await Post(client, "/Customer/Watched/AddSeriesToWatched", ("seriesId", "7001"));
        await Post(client, "/Customer/ToWatch/AddToWatch", ("mediaType", "series"), ("apiId", "7001"));
        int userId = await UserId(userName), movieKey = await MovieKey(9012), seriesKey = await SeriesKey(7001);

        var entries = await site.DbAsync(c => c.UserMovieLists.Where(e => e.UserId == userId).ToListAsync());
        Assert.Equal(MovieListType.ToWatch, entries.Single(e => e.MovieId == movieKey).ListType);
        Assert.Equal(MovieListType.Watched, entries.Single(e => e.TvSeriesId == seriesKey).ListType);
        // Two rows in all means the second to-watch add of movie 9012 created no duplicate.
        Assert.Equal(2, entries.Count);
    }

    /// <summary>
    /// Removal through the other list's action must leave the entry in place: the movie is on the
    /// to-watch list but removed via Watched, and the series is on the watched list but removed via
    /// ToWatch.
    /// </summary>
    [Fact]
    public async Task RemovalTakesTitleOnlyFromTheNamedList()
    {
        var (client, _) = await site.NewCustomerAsync();
        await Post(client, "/Customer/ToWatch/AddToWatch", ("mediaType", "movie"), ("apiId", "9013"));
        await Post(client, "/Customer/Watched/AddSeriesToWatched", ("seriesId", "7002"));

        await Post(client, "/Customer/Watched/RemoveFromWatchlist", ("movieId", "9013"));
        await Post(client, "/Customer/ToWatch/RemoveSeriesFromWatchlist", ("seriesId", "7002"));
        Assert.Contains("Starling Protocol", await client.GetStringAsync("/Customer/ToWatch/Index"));
        Assert.Contains("Lodgers of Flat 4B", await client.GetStringAsync("/Customer/Watched/Index"));
    }
}
