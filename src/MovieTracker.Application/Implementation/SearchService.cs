/*
 * Answers search requests for movies, TV series and users. Movie and series searches build fixed
 * 20-item pages from one combined list: the matching database rows come first, then TMDB search
 * hits whose ids are not among those rows. A page that starts inside the local rows is topped up
 * from the API, and a page that starts past them is cut entirely from the API stream. User search
 * is a single unpaged database query. API hits become entities in memory and are not added to the
 * context here.
 */
using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.API;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Infrastructure.Identity;

namespace MovieTracker.Application.Implementation;

public class SearchService : ISearchService
{
    private readonly TmdbApiClient _tmdbApiClient;
    private readonly MovieTrackerDbContext _context;

    public SearchService(TmdbApiClient tmdbApiClient, MovieTrackerDbContext context)
    {
        _tmdbApiClient = tmdbApiClient;
        _context = context;
    }
    public async Task<IEnumerable<Movie>> SearchMoviesAsync(string query, int page = 1)
    {
        int pageSize = 20;
        // Page numbers are 1-based, so page 3 starts at index 40 of the combined list.
        int globalStart = (page - 1) * pageSize;

        // All local title matches are loaded at once. Their count picks the branch below, and the
        // same list is reused to drop API hits that are already stored.
        var localMovies = await _context.Movies.Where(m => m.Title.Contains(query)).ToListAsync();
        int localCount = localMovies.Count;

        var result = new List<Movie>();

        // For example, 45 local matches and page 3 give a globalStart of 40. Local items 40 to 44
        // fill five slots, and the other 15 come from the API.
        if (globalStart < localCount)
        {
            // Получаем часть из локальных
            int localTake = Math.Min(pageSize, localCount - globalStart);
            result.AddRange(localMovies.Skip(globalStart).Take(localTake));

            // Добавляем API данные если нужно
            var remaining = pageSize - localTake;
            if (remaining > 0)
            {
                // API pages are read from page 1 because local rows always come before API hits in
                // the combined order, so the first new hits belong right after the last local row.
                int apiPage = 1;
                var apiMovies = new List<Movie>();

                // The loop ends when enough new movies are gathered or the API returns an empty
                // page. A page made only of stored titles still moves apiPage forward.
                while (apiMovies.Count < remaining)
                {
                    var apiResults = await _tmdbApiClient.SearchMoviesAsync(query, apiPage);
                    var dtoMovies = apiResults.Results;
                    if (dtoMovies == null || !dtoMovies.Any())
                        break;
                    foreach (var dto in dtoMovies)
                    {
                        // The check compares ApiMovieId against this query's local matches only,
                        // so a stored title that also matches is not listed twice.
                        if (localMovies.Any(m => m.ApiMovieId == dto.id))
                            continue;

                        // A missing or unparsable release date becomes null and a missing poster
                        // path becomes an empty string. Genre keeps only the first genre id, as
                        // text.
                        var movie = new Movie
                        {
                            ApiMovieId = dto.id,
                            Title = dto.title,
                            Overview = dto.overview,
                            ReleaseDate = DateTime.TryParse(dto.release_date, out var parsedDate) ? parsedDate : null,
                            PosterUrl = string.IsNullOrEmpty(dto.poster_path) ? "" : "https://image.tmdb.org/t/p/w500" + dto.poster_path,
                            Genre = dto.genre_ids?.Any() == true ? dto.genre_ids.First().ToString() : null,
                            Rating = dto.vote_average,
                            Runtime = dto.runtime
                        };
                        apiMovies.Add(movie);

                        // Leaves the current API page early once enough are collected; the while
                        // condition then ends the outer loop.
                        if (apiMovies.Count >= remaining)
                            break;
                    }
                    apiPage++;
                }

                result.AddRange(apiMovies.Take(remaining));
            }
        }
        else
        {
            // Continuing the example, page 4 gives a globalStart of 60 and an apiOffset of 15.
            // That skips exactly the 15 API movies already shown on page 3.
            int apiOffset = globalStart - localCount;
            // Online results that are stored were skipped on earlier pages too, so the count starts
            // again at online page 1: offset 45 skips the first 45 new titles.
            int apiPage = 1;
            var apiMovies = new List<Movie>();

            // Collects enough to drop the leading apiOffset items and still fill a page.
            while (apiMovies.Count < apiOffset + pageSize)
            {
                var apiResults = await _tmdbApiClient.SearchMoviesAsync(query, apiPage);
                var dtoMovies = apiResults.Results;
                // If the API runs out before apiOffset + pageSize new items are found, the Skip
                // below returns a short or empty page.
                if (dtoMovies == null || !dtoMovies.Any())
                    break;
                foreach (var dto in dtoMovies)
                {
                    if (localMovies.Any(m => m.ApiMovieId == dto.id))
                        continue;

                    var movie = new Movie
                    {
                        ApiMovieId = dto.id,
                        Title = dto.title,
                        Overview = dto.overview,
                        ReleaseDate = DateTime.TryParse(dto.release_date, out var parsedDate) ? parsedDate : null,
                        PosterUrl = string.IsNullOrEmpty(dto.poster_path) ? "" : "https://image.tmdb.org/t/p/w500" + dto.poster_path,
                        Genre = dto.genre_ids?.Any() == true ? dto.genre_ids.First().ToString() : null,
                        Rating = dto.vote_average,
                        Runtime = dto.runtime
                    };
                    apiMovies.Add(movie);

                    if (apiMovies.Count >= apiOffset + pageSize)
                        break;
                }
                apiPage++;
            }

            result.AddRange(apiMovies.Skip(apiOffset).Take(pageSize));
        }

        return result;
    }
    /// <summary>
    /// Returns every user whose user name, first name, last name or email contains the query, with
    /// no paging. The optional fields are checked for null before Contains, while UserName is used
    /// directly.
    /// </summary>
    public async Task<IEnumerable<User>> SearchUsersAsync(string query)
    {
        return await _context.Users
            .Where(u =>
              u.UserName.Contains(query) ||
              (u.FirstName != null && u.FirstName.Contains(query)) ||
              (u.LastName != null && u.LastName.Contains(query)) ||
              (u.Email != null && u.Email.Contains(query)))
            .ToListAsync();
    }

    /// <summary>
    /// Uses the same paging scheme as SearchMoviesAsync, over local series matched by Name and TMDB
    /// TV results matched by ApiSeriesId.
    /// </summary>
    public async Task<IEnumerable<TvSeries>> SearchTvSeriesAsync(string query, int page = 1)
    {
        int pageSize = 20;
        int globalStart = (page - 1) * pageSize;

        // Локальные сериалы
        var localSeries = await _context.TvSeries.Where(s => s.Name.Contains(query)).ToListAsync();
        int localCount = localSeries.Count;

        var result = new List<TvSeries>();

        if (globalStart < localCount)
        {
            // Сначала из локальных
            int localTake = Math.Min(pageSize, localCount - globalStart);
            result.AddRange(localSeries.Skip(globalStart).Take(localTake));

            // With 8 local matches on page 1, localTake is 8 and the API fills the remaining 12
            // slots.
            int remaining = pageSize - localTake;
            if (remaining > 0)
            {
                int apiPage = 1;
                var apiSeries = new List<TvSeries>();

                while (apiSeries.Count < remaining)
                {
                    var dto = await _tmdbApiClient.SearchTvSeriesAsync(query, apiPage);
                    if (dto.Results == null || !dto.Results.Any())
                        break;

                    foreach (var show in dto.Results)
                    {
                        // Skips series already stored among this query's local matches, so no
                        // series appears twice across the local and API parts.
                        if (localSeries.Any(s => s.ApiSeriesId == show.id))
                            continue;

                        // Built like the movie entities, but the date comes from first_air_date
                        // and there is no runtime.
                        var newSeries = new TvSeries
                        {
                            ApiSeriesId = show.id,
                            Name = show.name,
                            Overview = show.overview,
                            ReleaseDate = DateTime.TryParse(show.first_air_date, out var parsedDate) ? parsedDate : null,
                            PosterUrl = string.IsNullOrEmpty(show.poster_path) ? "" : "https://image.tmdb.org/t/p/w500" + show.poster_path,
                            Genre = show.genre_ids?.Any() == true ? show.genre_ids.First().ToString() : null,
                            Rating = show.vote_average
                        };
                        apiSeries.Add(newSeries);

                        if (apiSeries.Count >= remaining)
                            break;
                    }

                    apiPage++;
                }

                result.AddRange(apiSeries.Take(remaining));
            }
        }
        else
        {
            // Весь pageSize из API с точным смещением
            int apiOffset = globalStart - localCount;
            // Offset 20 skips the first 20 new series, counted from online page 1.
            int apiPage = 1;

            var apiSeries = new List<TvSeries>();

            // For page 2 with 8 local series, apiOffset is 12, so 32 new series are gathered. The
            // first 12, already shown on page 1, are skipped and the next 20 are returned.
            while (apiSeries.Count < apiOffset + pageSize)
            {
                var dto = await _tmdbApiClient.SearchTvSeriesAsync(query, apiPage);
                if (dto.Results == null || !dto.Results.Any())
                    break;

                foreach (var show in dto.Results)
                {
                    if (localSeries.Any(s => s.ApiSeriesId == show.id))
                        continue;

                    var newSeries = new TvSeries
                    {
                        ApiSeriesId = show.id,
                        Name = show.name,
                        Overview = show.overview,
                        ReleaseDate = DateTime.TryParse(show.first_air_date, out var parsedDate) ? parsedDate : null,
                        PosterUrl = string.IsNullOrEmpty(show.poster_path) ? "" : "https://image.tmdb.org/t/p/w500" + show.poster_path,
                        Genre = show.genre_ids?.Any() == true ? show.genre_ids.First().ToString() : null,
                        Rating = show.vote_average
                    };
                    apiSeries.Add(newSeries);

                    if (apiSeries.Count >= apiOffset + pageSize)
                        break;
                }

                apiPage++;
            }

            result.AddRange(apiSeries.Skip(apiOffset).Take(pageSize));
        }

        return result;
    }
}
