// A local stand-in for the TMDb web API, not the TMDb service itself. It serves the routes that
// TmdbApiClient calls, under /3, with snake_case JSON computed from the made-up catalogue.json.
using System.Text.Json;

var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
var cat = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalogue.json")), json)!;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5005");
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);
var app = builder.Build();

IResult Error(int status, int code, string message) =>
    Results.Json(new { success = false, status_code = code, status_message = message }, statusCode: status);
IResult NotFound() => Error(404, 34, "The resource you requested could not be found.");

// Every request needs a non-empty api_key; its value is not checked.
app.Use(async (ctx, next) =>
{
    if (string.IsNullOrEmpty(ctx.Request.Query["api_key"]))
        await Error(401, 7, "Invalid API key: You must be granted a valid key.").ExecuteAsync(ctx);
    else await next(ctx);
});

// One page of 20, most popular first; a missing or unreadable page means 1.
object Paged<T>(IEnumerable<T> items, Func<T, double> popularity, Func<T, object> view, string? page)
{
    var all = items.OrderByDescending(popularity).ToList();
    var p = int.TryParse(page, out var n) && n > 0 ? n : 1;
    return new { page = p, results = all.Skip((p - 1) * 20).Take(20).Select(view), total_pages = (all.Count + 19) / 20, total_results = all.Count };
}
bool HasGenres(int[] ids, string? withGenres) =>
    string.IsNullOrEmpty(withGenres) || withGenres.Split(',').All(g => int.TryParse(g, out var id) && ids.Contains(id));
bool Matches(string text, string? query) => !string.IsNullOrWhiteSpace(query) && text.Contains(query.Trim(), StringComparison.OrdinalIgnoreCase);

object MovieItem(Movie m) => new { m.Id, m.Title, m.Overview, m.ReleaseDate, m.PosterPath, m.GenreIds, m.VoteAverage, m.Popularity };
object SeriesItem(Series s) => new { s.Id, s.Name, s.Overview, s.FirstAirDate, s.PosterPath, s.GenreIds, s.VoteAverage, s.Popularity };
IEnumerable<Genre> GenresOf(int[] ids, List<Genre> genres) => genres.Where(g => ids.Contains(g.Id));
object Credits(int id, Dictionary<int, string>? cast) => new
{
    id,
    cast = (cast ?? []).Select(c => (Person: cat.People.FirstOrDefault(p => p.Id == c.Key), Character: c.Value)).Where(c => c.Person != null)
        .Select(c => new { c.Person!.Id, c.Person.Name, c.Character, c.Person.ProfilePath })
};
object Providers(int id, Dictionary<string, int[]>? regions) => new
{
    id,
    results = (regions ?? []).ToDictionary(r => r.Key, r => new { flatrate = cat.Providers.Where(p => r.Value.Contains(p.ProviderId)) })
};
Season? SeasonOf(int id, int n) => cat.Series.FirstOrDefault(s => s.Id == id)?.Seasons.ElementAtOrDefault(n - 1);

var api = app.MapGroup("/3");
api.MapGet("/movie/popular", (string? page) => Paged(cat.Movies, m => m.Popularity, MovieItem, page));
api.MapGet("/tv/popular", (string? page) => Paged(cat.Series, s => s.Popularity, SeriesItem, page));
api.MapGet("/discover/movie", (string? page, string? with_genres) =>
    Paged(cat.Movies.Where(m => HasGenres(m.GenreIds, with_genres)), m => m.Popularity, MovieItem, page));
api.MapGet("/discover/tv", (string? page, string? with_genres) =>
    Paged(cat.Series.Where(s => HasGenres(s.GenreIds, with_genres)), s => s.Popularity, SeriesItem, page));
api.MapGet("/search/movie", (string? page, string? query) =>
    Paged(cat.Movies.Where(m => Matches(m.Title, query)), m => m.Popularity, MovieItem, page));
api.MapGet("/search/tv", (string? page, string? query) =>
    Paged(cat.Series.Where(s => Matches(s.Name, query)), s => s.Popularity, SeriesItem, page));
api.MapGet("/genre/movie/list", () => new { genres = cat.MovieGenres });
api.MapGet("/genre/tv/list", () => new { genres = cat.TvGenres });

// The movie detail carries only these fields, far fewer than the TMDb API returns for a movie.
api.MapGet("/movie/{id:int}", (int id) => cat.Movies.FirstOrDefault(m => m.Id == id) is { } m
    ? Results.Ok(new { m.Id, m.Title, m.Overview, m.ReleaseDate, m.PosterPath, m.VoteAverage, m.Runtime, genres = GenresOf(m.GenreIds, cat.MovieGenres) })
    : NotFound());
api.MapGet("/tv/{id:int}", (int id) => cat.Series.FirstOrDefault(s => s.Id == id) is { } s
    ? Results.Ok(new
    {
        s.Id, s.Name, s.Overview, s.FirstAirDate, s.PosterPath, s.VoteAverage, genres = GenresOf(s.GenreIds, cat.TvGenres),
        seasons = s.Seasons.Select((x, i) => new
        {
            season_number = i + 1, name = $"Season {i + 1}", overview = $"Season {i + 1} of {s.Name}.",
            poster_path = $"/p{s.Id}s{i + 1}.jpg", x.AirDate, episode_count = x.Episodes.Length
        })
    })
    : NotFound());
api.MapGet("/tv/{id:int}/season/{n:int}", (int id, int n) => SeasonOf(id, n) is { } x
    ? Results.Ok(new
    {
        id = id * 100 + n, season_number = n, name = $"Season {n}", overview = $"Season {n} of {cat.Series.First(s => s.Id == id).Name}.",
        poster_path = $"/p{id}s{n}.jpg", x.AirDate,
        episodes = x.Episodes.Select((e, i) => new
        {
            episode_number = i + 1, name = e[0], overview = e[1], air_date = DateOnly.Parse(x.AirDate).AddDays(7 * i).ToString("yyyy-MM-dd")
        })
    })
    : NotFound());
api.MapGet("/person/{id:int}", (int id) => cat.People.FirstOrDefault(p => p.Id == id) is { } p ? Results.Ok(p) : NotFound());

api.MapGet("/movie/{id:int}/credits", (int id) => cat.Movies.FirstOrDefault(m => m.Id == id) is { } m ? Results.Ok(Credits(id, m.Cast)) : NotFound());
api.MapGet("/tv/{id:int}/credits", (int id) => cat.Series.FirstOrDefault(s => s.Id == id) is { } s ? Results.Ok(Credits(id, s.Cast)) : NotFound());
api.MapGet("/movie/{id:int}/videos", (int id) => cat.Movies.FirstOrDefault(m => m.Id == id) is { } m ? Results.Ok(new { id, results = m.Videos ?? [] }) : NotFound());
api.MapGet("/tv/{id:int}/videos", (int id) => cat.Series.FirstOrDefault(s => s.Id == id) is { } s ? Results.Ok(new { id, results = s.Videos ?? [] }) : NotFound());
api.MapGet("/movie/{id:int}/watch/providers", (int id) => cat.Movies.FirstOrDefault(m => m.Id == id) is { } m ? Results.Ok(Providers(id, m.Providers)) : NotFound());
api.MapGet("/tv/{id:int}/watch/providers", (int id) => cat.Series.FirstOrDefault(s => s.Id == id) is { } s ? Results.Ok(Providers(id, s.Providers)) : NotFound());

app.MapFallback(() => NotFound());
app.Run();

record Genre(int Id, string Name);
record Person(int Id, string Name, string Biography, string Birthday, string PlaceOfBirth, string ProfilePath);
record Provider(int ProviderId, string ProviderName, string LogoPath);
record Video(string Key, string Site, string Type, bool Official);
record Season(string AirDate, string[][] Episodes);
record Movie(int Id, string Title, string Overview, string ReleaseDate, string PosterPath, int[] GenreIds, double VoteAverage,
    double Popularity, int Runtime, Dictionary<int, string>? Cast, List<Video>? Videos, Dictionary<string, int[]>? Providers);
record Series(int Id, string Name, string Overview, string FirstAirDate, string PosterPath, int[] GenreIds, double VoteAverage,
    double Popularity, List<Season> Seasons, Dictionary<int, string>? Cast, List<Video>? Videos, Dictionary<string, int[]>? Providers);
record Catalogue(List<Genre> MovieGenres, List<Genre> TvGenres, List<Person> People, List<Provider> Providers, List<Movie> Movies, List<Series> Series);
