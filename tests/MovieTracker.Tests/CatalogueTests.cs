/*
 * Exercises the customer catalogue pages, the search pages and the TMDb seeding against the shared
 * site fixture. Most tests sign up a fresh customer, post forms, then read the rendered HTML,
 * using the two helpers to find list items and ids. Tests that need controlled API data build
 * their own services over FakeTmdb and a scoped database context. They wrap that work in a
 * transaction that is never committed, so the shared database keeps its seeded rows. The seeding
 * test moves the seed history timestamp and puts it back in a finally block for the same reason.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MovieTracker.Application.Implementation;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.API;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Infrastructure.Database.Seeding;
using Xunit;

namespace MovieTracker.Tests;

/// <summary>Customer/Movie, Customer/Series, Customer/Search and the catalogue seeding.</summary>
[Collection("site")]
public class CatalogueTests(SiteFixture site)
{
    /// <summary>
    /// Both constants are prefixes: Details is joined with an API id, as in
    /// "/Customer/Movie/MovieDetails/9029".
    /// </summary>
    private const string MovieIndex = "/Customer/Movie/MovieIndex", Details = "/Customer/Movie/MovieDetails/";

    /// <summary>
    /// Splits the page on "&lt;li&gt;" and returns the first piece that holds the href followed by
    /// a closing quote. The quote keeps "…/9003" from matching "…/90031". If no piece matches,
    /// First throws, which fails the test.
    /// </summary>
    private static string Item(string html, string href) => html.Split("<li>").First(part => part.Contains(href + "\""));

    /// <summary>
    /// Captures every numeric id that follows "action/" and ends in a quote, in page order.
    /// Repeated links stay in the list, which is why some callers apply Distinct or Order.
    /// </summary>
    private static List<int> Ids(string html, string action) =>
        Regex.Matches(html, action + @"/(\d+)""").Select(m => int.Parse(m.Groups[1].Value)).ToList();

    /// <summary>
    /// Every form post in this class passes MovieIndex as the extra argument of
    /// SiteFixture.PostAsync.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient client, string url, Dictionary<string, string> form) =>
        SiteFixture.PostAsync(client, url, form, MovieIndex);

    [Fact]
    public async Task MovieListShowsPopularGenrePagesAndListMarks()
    {
        // A new customer per test keeps list marks and ratings from other tests off this page.
        var (client, _) = await site.NewCustomerAsync();
        await Post(client, "/Customer/ToWatch/AddToWatch", new() { ["mediaType"] = "movie", ["apiId"] = "9029" });
        await Post(client, "/Customer/Watched/AddToWatched", new() { ["movieId"] = "9013" });

        string html = await client.GetStringAsync(MovieIndex);
        Assert.Contains("href=\"/Customer/Movie/MovieIndex?genreId=18\">Drama</a>", html);
        // The unfiltered first page holds exactly 20 movie detail links.
        Assert.Equal(20, Ids(html, "MovieDetails").Count);
        Assert.Contains("[on to-watch list]", Item(html, Details + "9029"));
        Assert.Contains("[watched]", Item(html, Details + "9013"));
        // A title on neither list still renders an add form that carries its apiId.
        Assert.Contains("name=\"apiId\" value=\"9003\"", Item(html, Details + "9003"));

        Assert.Contains(9008, Ids(await client.GetStringAsync(MovieIndex + "?page=2"), "MovieDetails"));

        html = await client.GetStringAsync(MovieIndex + "?genreId=18&page=2");
        // The second Drama page holds exactly these two ids, in this order. Both pager links keep
        // the genreId, and the Next link shows that a third page exists.
        Assert.Equal(new[] { 9001, 9008 }, Ids(html, "MovieDetails"));
        Assert.Contains("MovieIndex?genreId=18&amp;page=1\">Previous page", html);
        Assert.Contains("MovieIndex?genreId=18&amp;page=3\">Next page", html);
    }

    [Fact]
    public async Task MovieDetailsShowCastCzProvidersReviewsAndRateLink()
    {
        var (client, userName) = await site.NewCustomerAsync();
        // Ratings are posted with the local row id, not the API id, so that id is looked up first.
        int id = await site.DbAsync(db => db.Movies.Where(m => m.ApiMovieId == 9010).Select(m => m.Id).SingleAsync());
        var response = await Post(client, "/Customer/Rating/Add", new() { ["MovieId"] = id.ToString(), ["Score"] = "8", ["Comment"] = "Gripping tram ride" });
        // A successful rating post answers with a redirect rather than a re-rendered form.
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);

        string html = await client.GetStringAsync(Details + "9010");
        Assert.Contains("href=\"/Customer/Movie/ActorDetails/5001\">Marta Vesela</a>", html);
        // Provider logos are matched by file name; l1 belongs to a region the page does not show.
        Assert.Contains("/w92/l2.png", html);
        Assert.Contains("/w92/l3.png", html);
        Assert.DoesNotContain("/w92/l1.png", html); // US only
        // The review line joins user name, score and comment with a middle dot.
        Assert.Contains($"{userName}: 8 · Gripping tram ride", html);
        Assert.Contains($"href=\"/Customer/Rating/Add?movieId={id}\">Rate</a>", html);
        Assert.Contains("/Customer/Movie/GetTrailer?movieId=9010", html);
    }

    [Fact]
    public async Task TrailerIsTheFirstYouTubeTrailer()
    {
        var (client, _) = await site.NewCustomerAsync();
        // Each call returns a JSON object with a single trailerKey. The key is null when a title
        // has no trailer that qualifies, as 9008 shows. The series endpoint takes seriesId instead
        // of movieId.
        Assert.Equal("{\"trailerKey\":\"yt9001fan\"}", await client.GetStringAsync("/Customer/Movie/GetTrailer?movieId=9001"));
        Assert.Equal("{\"trailerKey\":\"yt9016tr\"}", await client.GetStringAsync("/Customer/Movie/GetTrailer?movieId=9016"));
        Assert.Equal("{\"trailerKey\":null}", await client.GetStringAsync("/Customer/Movie/GetTrailer?movieId=9008"));
        Assert.Equal("{\"trailerKey\":\"yt7004tr\"}", await client.GetStringAsync("/Customer/Series/GetTrailer?seriesId=7004"));
    }

    [Fact]
    public async Task ActorPagesShowThePerson()
    {
        var (client, _) = await site.NewCustomerAsync();
        string html = await client.GetStringAsync("/Customer/Movie/ActorDetails/5007");
        Assert.Contains("<h1>Lena Farkasova</h1>", html);
        Assert.Contains("Brno, Czechia", html);
        Assert.Contains("first noticed in a student short film", html);
        // The series area serves the same person page under its own route.
        Assert.Contains("<h1>Ren Takeshiro</h1>", await client.GetStringAsync("/Customer/Series/ActorDetails/5010"));
    }

    [Fact]
    public async Task SeriesListShowsCardsGenresAndPager()
    {
        var (client, _) = await site.NewCustomerAsync();
        string html = await client.GetStringAsync("/Customer/Series/TvSeriesIndex");
        Assert.Contains("href=\"/Customer/Series/TvSeriesIndex?genreId=80\"", html);
        Assert.Contains("href=\"/Customer/Series/SeriesDetails/7001\">The Tin Parliament</a>", html);
        // The first series link on the page belongs to the newest list.
        Assert.Equal(7004, Ids(html, "SeriesDetails").First()); // newest first
        // Slicing from the "Best score" heading skips the newest list, so the first link found is
        // the top-rated one. If the heading is missing, IndexOf returns -1 and the slice throws.
        Assert.Equal(7006, Ids(html[html.IndexOf("Best score")..], "SeriesDetails").First()); // best rated first
        Assert.Contains("TvSeriesIndex?page=2\">Next page", html);

        html = await client.GetStringAsync("/Customer/Series/TvSeriesIndex?genreId=35");
        // A series can appear in more than one card list, so ids are made distinct and sorted
        // before they are compared.
        Assert.Equal(new[] { 7002, 7005, 7007 }, Ids(html, "SeriesDetails").Distinct().Order());
        Assert.Contains("TvSeriesIndex?genreId=35&amp;page=2\">Next page", html);
    }

    [Fact]
    public async Task SeriesDetailsShowSeasonsCastProvidersReviewsFormsAndRateLink()
    {
        var (client, userName) = await site.NewCustomerAsync();
        int id = await site.DbAsync(db => db.TvSeries.Where(s => s.ApiSeriesId == 7002).Select(s => s.Id).SingleAsync());
        // The series rating form names its field tvSeriesId, unlike MovieId in the movie rating
        // form.
        await Post(client, "/Customer/Rating/Add", new() { ["tvSeriesId"] = id.ToString(), ["Score"] = "6", ["Comment"] = "Noisy flat" });

        string html = await client.GetStringAsync("/Customer/Series/SeriesDetails/7002");
        // Season links carry both seriesId and seasonNumber, encoded as &amp; in the HTML.
        Assert.Contains("href=\"/Customer/Series/SeasonDetails?seriesId=7002&amp;seasonNumber=2\">Season 2</a>", html);
        Assert.Contains("href=\"/Customer/Series/ActorDetails/5007\">Lena Farkasova</a>", html);
        Assert.Contains("/w92/l1.png", html);
        Assert.DoesNotContain("/w92/l2.png", html); // US only
        Assert.Contains($"{userName}: 6 · Noisy flat", html);
        // Series use a separate rating action, AddTvShowRating, and pass the local id as seriesId.
        Assert.Contains($"href=\"/Customer/Rating/AddTvShowRating?seriesId={id}\">Rate</a>", html);
        Assert.Contains("action=\"/Customer/Watched/AddSeriesToWatched\"", html);
        Assert.Contains("/Customer/Series/GetTrailer?seriesId=7002", html);
    }

    [Fact]
    public async Task SeasonPageListsEpisodes()
    {
        var (client, _) = await site.NewCustomerAsync();
        string html = await client.GetStringAsync("/Customer/Series/SeasonDetails?seriesId=7001&seasonNumber=3");
        Assert.Contains("<h1>Season 3</h1>", html);
        Assert.Contains("<strong>2. Dissent</strong> (2013-10-09): A councillor breaks ranks.", html);
        // Counts episode headings of the form "<strong>N. " to show that season 3 holds exactly
        // three episodes.
        Assert.Equal(3, Regex.Matches(html, "<strong>\\d+\\. ").Count);
        // A season number beyond the stored seasons gives 404 rather than an empty page.
        var missing = await client.GetAsync("/Customer/Series/SeasonDetails?seriesId=7001&seasonNumber=4");
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task SearchFindsMoviesSeriesAndUsers()
    {
        var (client, userName) = await site.NewCustomerAsync();
        // Adding 9013 to the to-watch list lets the search result show that mark.
        await Post(client, "/Customer/ToWatch/AddToWatch", new() { ["mediaType"] = "movie", ["apiId"] = "9013" });

        string html = await client.GetStringAsync("/Customer/Search/Index?query=Star&searchType=movies");
        // The first results page for "Star" holds exactly these three movies. The pager link shows
        // that more results come from a second page.
        Assert.Equal(new[] { 9013, 9027, 9029 }, Ids(html, "MovieDetails").Order());
        Assert.Contains("[on to-watch list]", Item(html, Details + "9013"));
        // A movie that is not on any list gets a watched form carrying its movieId.
        Assert.Contains("name=\"movieId\" value=\"9029\"", html);
        Assert.Contains("Search?query=Star&amp;searchType=movies&amp;page=2\">Next page", html);

        html = await client.GetStringAsync("/Customer/Search/Index?query=Tin&searchType=tvseries");
        Assert.Contains("href=\"/Customer/Series/SeriesDetails/7001\">The Tin Parliament</a>", html);

        int userId = await site.DbAsync(db => db.Users.Where(u => u.UserName == userName).Select(u => u.Id).SingleAsync());
        // Searching for the customer's own user name must list that user, with links to the
        // profile and both public lists keyed by user id.
        html = await client.GetStringAsync($"/Customer/Search/Index?query={userName}&searchType=users");
        Assert.Contains($"/Customer/Profile/UserDetail?userId={userId}\"", html);
        Assert.Contains($"/Customer/Search/WatchedList?userId={userId}\"", html);
        Assert.Contains($"/Customer/Search/ToWatchList?userId={userId}\"", html);

        html = await client.GetStringAsync("/Customer/Search/Index");
        Assert.Contains("<input type=\"search\" name=\"query\" />", html);
        // With no query the page shows only the empty search box and no result heading.
        Assert.DoesNotContain("<h2>", html);
    }

    [Fact]
    public async Task FirstSeedingStoredPopularTitlesCastSeasonsAndHistory()
    {
        // Reads the database directly to check what the startup seeding stored.
        using var scope = site.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>();
        Assert.True(await db.SeedHistories.AnyAsync());
        Assert.Equal(3, await db.MovieActors.CountAsync(ma => ma.Movie.ApiMovieId == 9029));
        // Seasons and episodes are loaded eagerly so they can be counted in memory.
        var series = await db.TvSeries.Include(s => s.Seasons).ThenInclude(s => s.Episodes).SingleAsync(s => s.ApiSeriesId == 7001);
        Assert.Equal(new[] { 1, 2, 3 }, series.Seasons.Select(s => s.SeasonNumber).Order());
        Assert.Equal(4, series.Seasons.Single(s => s.SeasonNumber == 2).Episodes.Count);
        Assert.Equal(4, await db.TSeriesActors.CountAsync(sa => sa.TvSeriesId == series.Id));
        // Character names are sorted so the check does not depend on insert order.
        Assert.Equal("Charlie,Judge Orlov,Sergeant Vale", string.Join(",",
            await db.MovieActors.Where(ma => ma.Movie!.ApiMovieId == 9029).Select(ma => ma.CharacterName).OrderBy(c => c).ToListAsync()));
        Assert.Equal("Agent Kell,Captain Hale,Jo,Nico", string.Join(",",
            await db.TSeriesActors.Where(sa => sa.TvSeriesId == series.Id).Select(sa => sa.CharacterName).OrderBy(c => c).ToListAsync()));
    }

    [Fact]
    public async Task CastNamingAnActorTwiceLinksThemOnceWithTheFirstRole()
    {
        // One credits answer that lists the same person id twice with two different roles. It is
        // served for two movies and one series.
        var twice = new { cast = new[] { new { id = 880210, name = "Bo Twin", character = "Elder twin" }, new { id = 880210, name = "Bo Twin", character = "Younger twin" } } };
        // Any path not in the switch gets null, which FakeTmdb turns into a 404.
        var tmdb = new FakeTmdb((path, _) => path switch
        {
            "/movie/880110/credits" or "/movie/880111/credits" or "/tv/770110/credits" => twice,
            "/person/880210" => new { id = 880210, name = "Bo Twin" },
            _ => null
        });
        using var scope = site.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>();
        await using var transaction = await db.Database.BeginTransactionAsync(); // rolled back at the end
        db.Movies.Add(new Movie { ApiMovieId = 880110, Title = "Twin Peak Road" });
        db.TvSeries.Add(new TvSeries { ApiSeriesId = 770110, Name = "Twin Harbour" });
        // The rows must be saved before seeding, since the seeder looks for stored titles that
        // still lack a cast.
        await db.SaveChangesAsync();
        var seeder = new TmdbDataSeeder(tmdb.Client(), db);
        await seeder.SeedActorsAsync();
        await seeder.SeedSeriesActorsAsync();
        // A movie stored later gets its cast through the movie service.
        db.Movies.Add(new Movie { ApiMovieId = 880111, Title = "Twin Lake" });
        await db.SaveChangesAsync();
        // The third title is stored after seeding, so its cast can only come from MovieService.
        await new MovieService(tmdb.Client(), db).GetMovieCastAsync(880111);

        // Two movies each link the actor once with the first role, which gives "Elder twin" twice.
        // "Younger twin" never appears.
        Assert.Equal("Elder twin,Elder twin", string.Join(",",
            await db.MovieActors.Where(ma => ma.Actor!.TmdbActorId == 880210).Select(ma => ma.CharacterName).ToListAsync()));
        Assert.Equal("Elder twin", Assert.Single(
            await db.TSeriesActors.Where(sa => sa.Actor!.TmdbActorId == 880210).Select(sa => sa.CharacterName).ToListAsync()));
    }

    [Fact]
    public async Task SeedingRunsAgainOnlyAfterSevenDaysAndAddsNoDuplicates()
    {
        // Four row counts taken in a fixed order, so Assert.Equal can compare two snapshots
        // element by element.
        async Task<int[]> Counts(MovieTrackerDbContext db) =>
            [await db.Movies.CountAsync(), await db.Seasons.CountAsync(), await db.Episodes.CountAsync(), await db.MovieActors.CountAsync()];
        async Task Seed()
        {
            using var scope = site.Services.CreateScope();
            // Seeding is resolved from a new scope each time, so it gets its own context.
            await scope.ServiceProvider.GetRequiredService<TmdbDataSeeder>().SeedDataAsync();
        }
        // The newest LastSeeded value is saved so the finally block can restore it and leave the
        // shared fixture as it was.
        var original = await site.DbAsync(db => db.SeedHistories.OrderByDescending(s => s.LastSeeded).Select(s => s.LastSeeded).FirstAsync());
        var before = await site.DbAsync(Counts);
        await Seed();
        // Seeding again right after startup must change none of the counts.
        Assert.Equal(before, await site.DbAsync(Counts));

        try
        {
            // Setting every history row eight days back makes seeding due on the next run.
            await site.DbAsync(db => db.SeedHistories.ExecuteUpdateAsync(s => s.SetProperty(h => h.LastSeeded, DateTime.UtcNow.AddDays(-8))));
            await Seed();
            // The run must have stamped every history row within the last five minutes.
            Assert.True(await site.DbAsync(db => db.SeedHistories.AllAsync(h => h.LastSeeded > DateTime.UtcNow.AddMinutes(-5))));
            Assert.Equal(3, await site.DbAsync(db => db.Seasons.CountAsync(s => s.TvSeriesId == db.TvSeries.Single(t => t.ApiSeriesId == 7001).Id)));
            // A second run must not repeat a season number within a series: 7001 still has three
            // seasons, and no group has two rows.
            Assert.False(await site.DbAsync(db => db.Seasons.GroupBy(s => new { s.TvSeriesId, s.SeasonNumber }).AnyAsync(g => g.Count() > 1)));
        }
        finally
        {
            // Restores the saved timestamp even when an assertion above fails.
            await site.DbAsync(db => db.SeedHistories.ExecuteUpdateAsync(s => s.SetProperty(h => h.LastSeeded, original)));
        }
    }

    /// <summary>A TMDb of the test's own: answers from routes, counts requests, 404 for the rest.</summary>
    private sealed class FakeTmdb(Func<string, int, object?> route) : HttpMessageHandler
    {
        /// <summary>
        /// Counts every request, including the ones answered with 404. Tests use it to show when
        /// the services read stored rows instead of calling the API.
        /// </summary>
        public int Requests;
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            Requests++;
            var query = System.Web.HttpUtility.ParseQueryString(request.RequestUri!.Query);
            // The client's base URL ends in "/3", so AbsolutePath looks like "/3/movie/880100".
            // Dropping the first two characters leaves "/movie/880100" for the route. The page
            // number comes from the query string and is 1 when it is missing or not a number.
            object? body = route(request.RequestUri.AbsolutePath[2..], int.TryParse(query["page"], out int p) ? p : 1);
            // A null route answer becomes 404 with an empty JSON object as body. Any other answer
            // is serialized as a 200 body.
            return Task.FromResult(new HttpResponseMessage(body == null ? HttpStatusCode.NotFound : HttpStatusCode.OK)
            { Content = new StringContent(JsonSerializer.Serialize(body ?? new { })) });
        }

        /// <summary>
        /// Builds a real TmdbApiClient over this handler with an in-memory base URL and key, so
        /// every call lands in SendAsync.
        /// </summary>
        public TmdbApiClient Client() => new(new HttpClient(this), new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["Tmdb:BaseUrl"] = "http://tmdb.test/3", ["Tmdb:ApiKey"] = "k" }).Build());
    }

    [Fact]
    public async Task SearchPagesStoredThenOnlineResultsWithoutRepeatsOrGaps()
    {
        // 50 online results per kind; the first two are also stored.
        var movies = Enumerable.Range(880001, 50).Select(i => new { id = i, title = $"Zebra Tale {i}" }).ToList();
        var shows = Enumerable.Range(770001, 50).Select(i => new { id = i, name = $"Zebra Show {i}" }).ToList();
        // Twenty results per page, so the 50 items split into pages of 20, 20 and 10, and page 4
        // is empty.
        var tmdb = new FakeTmdb((path, page) => path switch
        {
            "/search/movie" => new { results = movies.Skip((page - 1) * 20).Take(20) },
            "/search/tv" => new { results = shows.Skip((page - 1) * 20).Take(20) },
            _ => null
        });
        using var scope = site.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>();
        await using var transaction = await db.Database.BeginTransactionAsync(); // rolled back at the end
        // The first two results of each kind are also stored locally, so search has to merge
        // stored rows with online ones.
        db.Movies.AddRange(movies.Take(2).Select(m => new Movie { ApiMovieId = m.id, Title = m.title }));
        db.TvSeries.AddRange(shows.Take(2).Select(s => new TvSeries { ApiSeriesId = s.id, Name = s.name }));
        await db.SaveChangesAsync();
        var search = new SearchService(tmdb.Client(), db);

        List<int> movieIds = [], showIds = [];
        // Four pages are enough to reach the end of the 50 online results.
        for (int page = 1; page <= 4; page++)
        {
            movieIds.AddRange((await search.SearchMoviesAsync("Zebra", page)).Select(m => m.ApiMovieId));
            showIds.AddRange((await search.SearchTvSeriesAsync("Zebra", page)).Select(s => s.ApiSeriesId));
        }
        // Sorting and comparing against all 50 ids shows that each result appears exactly once
        // across the pages. A stored row shown again online would add a repeat, and a skipped
        // online row would leave a gap.
        Assert.Equal(movies.Select(m => m.id), movieIds.Order());
        Assert.Equal(shows.Select(s => s.id), showIds.Order());
    }

    [Fact]
    public async Task ServicesFetchOnceThenServeStoredRows()
    {
        var tmdb = new FakeTmdb((path, _) => path switch
        {
            "/movie/880100" => new { id = 880100, title = "Paper Moon Lane", genres = new[] { new { id = 18, name = "Drama" } } },
            "/movie/880100/credits" => new { cast = new[] { new { id = 880200, name = "Ada Quill" } } },
            "/person/880200" => new { id = 880200, name = "Ada Quill", place_of_birth = "Tabor" },
            _ => null
        });
        using var scope = site.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>();
        await using var transaction = await db.Database.BeginTransactionAsync(); // rolled back at the end
        var movies = new MovieService(tmdb.Client(), db);
        var series = new SeriesServis(tmdb.Client(), db);

        var movie = await movies.GetMovieDetailAsync(880100);
        Assert.True(movie!.Id > 0);
        Assert.Equal("Ada Quill", Assert.Single(await movies.GetMovieCastAsync(880100)).Name);
        // The first fetch costs three requests: the details, the credits and the one person.
        Assert.Equal(3, tmdb.Requests);
        Assert.True(await db.MovieActors.AnyAsync(ma => ma.MovieId == movie.Id));

        // Clearing the tracker makes the second round read from the database, not from tracked
        // entities.
        db.ChangeTracker.Clear();
        Assert.Equal(movie.Id, (await movies.GetMovieDetailAsync(880100))!.Id);
        Assert.Single(await movies.GetMovieCastAsync(880100));
        Assert.Equal("Tabor", (await movies.GetActorDetailsAsync(880200))!.PlaceOfBirth);
        // Series 7001 comes from the startup seeding. FakeTmdb has no route for it, so it must be
        // served from stored rows.
        Assert.Equal(3, (await series.GetSeriesDetailAsync(7001)).Seasons.Count);
        Assert.Equal(4, (await series.GetSeriesCastAsync(7001)).Count);
        // The request count is still three after every later call, so nothing else reached the
        // API.
        Assert.Equal(3, tmdb.Requests);
    }
}
