/*
 * Copies movies, series, cast links, seasons and episodes from TmdbApiClient into
 * MovieTrackerDbContext, doing a full run at most once per seven days as recorded in
 * SeedHistories. SeedDataAsync calls the steps in a fixed order, because the credit and season
 * steps read back the Movies and TvSeries rows that the first two steps saved. Actors are shared
 * between movies and series and are matched by TmdbActorId. Each step saves its own changes, so if
 * a step throws, the earlier steps stay stored but the timestamp is not moved and the next call
 * runs everything again.
 */
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.API;
using MovieTracker.Infrastructure.DTO.Tmdb;
using Microsoft.EntityFrameworkCore;

namespace MovieTracker.Infrastructure.Database.Seeding;

public class TmdbDataSeeder
{
    private readonly TmdbApiClient _tmdbApiClient;
    private readonly MovieTrackerDbContext _context;

    public TmdbDataSeeder(
        TmdbApiClient tmdbApiClient,
        MovieTrackerDbContext context)
    {
        _tmdbApiClient = tmdbApiClient;
        _context = context;
    }

    public async Task SeedDataAsync()
    {
        // Takes the newest timestamp. An empty table gives null, which forces a seed.
        var lastSeed = await _context.SeedHistories
            .OrderByDescending(s => s.LastSeeded)
            .FirstOrDefaultAsync();

        // Example: if the last seed was on day 1 at 10:00 UTC, calls return early until day 8 at
        // 10:00; at exactly that instant the comparison is false and seeding runs.
        if (lastSeed != null && lastSeed.LastSeeded.AddDays(7) > DateTime.UtcNow)
        {
            // Není třeba znovu seedovat
            return;
        }

        // Order matters: SeedActorsAsync works from the movies stored here, and the series actor
        // and season steps work from the series stored by SeedSeriesAsync.
        await SeedMoviesAsync();
        await SeedSeriesAsync();
        await SeedActorsAsync();
        await SeedSeriesActorsAsync();
        await SeedSeriesSeasonsAndEpisodesAsync();

        // Aktualizuj čas seedování
        if (lastSeed == null)
        {
            _context.SeedHistories.Add(new SeedHistory { LastSeeded = DateTime.UtcNow });
        }
        else
        {
            // The existing row is moved forward instead of adding another, so later lookups keep
            // finding it as the newest.
            lastSeed.LastSeeded = DateTime.UtcNow;
            _context.SeedHistories.Update(lastSeed);
        }

        // The timestamp is written only after all five steps finish without throwing.
        await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Načítá filmy vždy celou stránku
    /// </summary>
    /// <param name="page"></param>
    public async Task SeedMoviesAsync(int page = 1)
    {
        // Získání seznamu filmů z TMDb API
        var moviesDto = await _tmdbApiClient.GetMoviesAsync(page);
        // First phase: collect the TMDb ids on one list page. The default page 1 is all that
        // SeedDataAsync loads.
        var movieIds = new List<int>(); // Zde budou ukládána ID filmů, která získáme v druhé fázi
        // A null response or null Results leaves the list empty, so nothing is added and the final
        // save has no changes.
        if (moviesDto?.Results is not null)
        {
            foreach (var movie in moviesDto.Results)
                movieIds.Add(movie.Id);
        }

        // Zpracování každého filmu – druhý krok stahování detailů
        foreach (var movieId in movieIds)
        {
            // Details are fetched only for ids not yet in the database, so movies stored by
            // earlier runs are not refreshed.
            if (!_context.Movies.Any(m => m.ApiMovieId == movieId))
            {
                var movieDetail = await _tmdbApiClient.GetMovieDetailsAsync(movieId);
                // A null detail response drops that movie silently; the rest of the page
                // continues.
                if (movieDetail == null)
                    continue;

                // Unparseable or missing dates become null, the poster path is appended to the
                // fixed w500 image base, and the rating is rounded to two places (7.4567 becomes
                // 7.46). Only the first genre is kept in Genre.
                var movie = new Movie
                {
                    ApiMovieId = movieDetail.id,
                    Title = movieDetail.title,
                    Overview = movieDetail.overview,
                    ReleaseDate = DateTime.TryParse(movieDetail.release_date, out var parsedDate) ? parsedDate : null,
                    PosterUrl = !string.IsNullOrWhiteSpace(movieDetail.poster_path) ? $"https://image.tmdb.org/t/p/w500{movieDetail.poster_path}" : null,
                    Rating = movieDetail.vote_average.HasValue ? Math.Round(movieDetail.vote_average.Value, 2) : null,
                    Runtime = movieDetail.runtime,
                };

                // Pokud dostupné, můžeme nastavit žánr (příklad s prvním žánrem)
                if (movieDetail.genres != null && movieDetail.genres.Any())
                    movie.Genre = movieDetail.genres.First().name;

                _context.Movies.Add(movie);
            }
      
        }
        // All movies from the page are saved together in one call.
        await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Načítá seriály vždy celou stránku
    /// </summary>
    /// <param name="page"></param>
    public async Task SeedSeriesAsync(int page = 1)
    {
        // Získání seznamu seriálů z TMDb API
        var seriesListDto = await _tmdbApiClient.GetSeriesAsync(page);
        // Same two-phase pattern as SeedMoviesAsync: list ids first, then details for the new
        // ones.
        var seriesIds = new List<int>();
        if (seriesListDto?.Results != null)
        {
            foreach (var show in seriesListDto.Results)
            {
                seriesIds.Add(show.id);
            }
        }

        // Zpracování každého seriálu – druhý krok stahování detailů
        foreach (var seriesId in seriesIds)
        {
            // Series already stored by ApiSeriesId are skipped, so their fields are never updated
            // here.
            if (!_context.TvSeries.Any(s => s.ApiSeriesId == seriesId))
            {
                var seriesDetail = await _tmdbApiClient.GetSeriesDetailsAsync(seriesId);
                if (seriesDetail == null) continue;

                // Release date comes from first_air_date; unlike movies, no runtime is stored.
                var series = new TvSeries
                {
                    ApiSeriesId = seriesDetail.id,
                    Name = seriesDetail.name,
                    Overview = seriesDetail.overview,
                    ReleaseDate = DateTime.TryParse(seriesDetail.first_air_date, out var parsedDate)
                        ? parsedDate
                        : null,
                    PosterUrl = !string.IsNullOrWhiteSpace(seriesDetail.poster_path)
                        ? $"https://image.tmdb.org/t/p/w500{seriesDetail.poster_path}"
                        : null,
                    Rating = seriesDetail.vote_average.HasValue
                        ? Math.Round(seriesDetail.vote_average.Value, 2)
                        : null
                };

                // As with movies, only the first listed genre is stored.
                if (seriesDetail.genres != null && seriesDetail.genres.Any())
                {
                    series.Genre = seriesDetail.genres.First().name;
                }

                _context.TvSeries.Add(series);
            }
        }
        // The whole page of new series is saved in one call.
        await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Načítání dat o hercích pro filmy
    /// </summary>
    public async Task SeedActorsAsync()
    {
        // Takes the ids of every stored movie, including ones from earlier runs, so each run
        // requests credits again for all of them.
        var movieAPIIds = _context.Movies.Select(m => m.ApiMovieId).ToList();
        foreach (var apiMovieId in movieAPIIds)
        {
            // The tracked entity is loaded to get the internal Id that the link rows need.
            var movie =  await _context.Movies.FirstOrDefaultAsync(m => m.ApiMovieId == apiMovieId);
            if (movie is null) continue;
            // A null response or null cast list skips the movie, including its save.
            var creditsDto = await _tmdbApiClient.GetMovieCreditsAsync(apiMovieId);
            if (creditsDto?.cast != null)
            {
                foreach (var actorDto in creditsDto.cast)
                {
                    int tmdbActorId = actorDto.id;
                    // CharacterName is the role played, from the cast entry's character field.
                    string characterName = actorDto.character;

                    // The lookup runs against the database, which works because new actors are
                    // saved right away below.
                    var actor = await _context.Actors.FirstOrDefaultAsync(a => a.TmdbActorId == tmdbActorId);
                    if (actor == null)
                    {
                        // Actor details are fetched only for actors not yet stored. A null
                        // response skips this cast entry, and no link is made.
                        var realActorDto = await _tmdbApiClient.GetActorDetailsAsync(tmdbActorId);
                        if (realActorDto is null) continue;
                        actor = new Actor
                        {
                            TmdbActorId = realActorDto.id,
                            Name = realActorDto.name,
                            Biography = realActorDto.biography,
                            Birthday = DateTime.TryParse(realActorDto.birthday, out var parsedDate)
                                ? parsedDate
                                : null,
                            PlaceOfBirth = realActorDto.place_of_birth,
                            ProfileUrl = !string.IsNullOrEmpty(realActorDto.profile_path)
                                ? $"https://image.tmdb.org/t/p/w500{realActorDto.profile_path}"
                                : null
                        };

                        _context.Actors.Add(actor);

                        // Saved at once so the actor row exists for later lookups, whether it
                        // appears again in this cast or in another title, and so actor.Id is set
                        // before the link uses it.
                        await _context.SaveChangesAsync();
                    }

                    var movieActor = new MovieActor
                    {
                        MovieId = movie.Id, // Interní ID filmu
                        ActorId = actor.Id, //ID herce
                        CharacterName = characterName
                    };
                    
                    // Checks stored links and also Local, which holds links added but not yet
                    // saved in this loop. If one actor appears twice in a cast with two roles,
                    // only the first role's link is kept.
                    var exists = await _context.MovieActors
                        .AnyAsync(ma => ma.MovieId == movie.Id && ma.ActorId == actor.Id);
                    if (!exists && !_context.MovieActors.Local.Any(ma => ma.MovieId == movie.Id && ma.ActorId == actor.Id))
                    {
                        _context.MovieActors.Add(movieActor);
                    }
                }
            
                // Links for one movie are saved together before the next movie's credits are
                // requested.
                await _context.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Mirrors SeedActorsAsync for series: it fetches each stored series' credits, creates missing
    /// actors and adds one TvSeriesActor per series and actor pair.
    /// </summary>
    public async Task SeedSeriesActorsAsync()
    {
        // Takes the ids of all stored series, so every run requests credits for all of them again.
        var seriesAPIIds  = _context.TvSeries.Select(s => s.ApiSeriesId).ToList();
        
        foreach (var apiSeriesId in seriesAPIIds)
        {
            // Načteme serial v aktuálním kontextu.
            var series = await _context.TvSeries.FirstOrDefaultAsync(s => s.ApiSeriesId == apiSeriesId);
            // The tracked series supplies the internal Id for the links.
            if (series is null) continue;
            
            // A null response or null cast skips the series without saving.
            var creditsDto = await _tmdbApiClient.GetSeriesCreditsAsync(apiSeriesId);
                
            // Zpracování herců z credits (obsahují se v cast)
            if (creditsDto?.cast != null)
            {
                foreach (var actorDto in creditsDto.cast)
                {
                    int tmdbActorId = actorDto.id;
                    string characterName = actorDto.character;

                    // Najdeme herce v DB podle TmdbActorId
                    var actor = await _context.Actors.FirstOrDefaultAsync(a => a.TmdbActorId == tmdbActorId);
                    // Only unknown actors cost a details request; a null details response skips
                    // the cast entry.
                    if (actor == null)
                    {
                        var realActorDto = await _tmdbApiClient.GetActorDetailsAsync(tmdbActorId);
                        if (realActorDto is null) continue;
                        actor = new Actor
                        {
                            TmdbActorId = realActorDto.id,
                            Name = realActorDto.name,
                            Biography = realActorDto.biography,
                            Birthday = DateTime.TryParse(realActorDto.birthday, out var parsedDate)
                                ? parsedDate
                                : null,
                            PlaceOfBirth = realActorDto.place_of_birth,
                            ProfileUrl = !string.IsNullOrEmpty(realActorDto.profile_path)
                                ? $"https://image.tmdb.org/t/p/w500{realActorDto.profile_path}"
                                : null
                        };

                        _context.Actors.Add(actor);

                        // Saved immediately so the actor can be found by later lookups and has its
                        // Id before the link below.
                        await _context.SaveChangesAsync();
                    }

                    var seriesActor = new TvSeriesActor()
                    {
                        TvSeriesId = series.Id,
                        ActorId = actor.Id,
                        CharacterName = characterName
                    };
                    
                    // The database check and the Local check together keep one link per pair, and
                    // a repeated actor keeps only its first character name.
                    var exists = await _context.TSeriesActors
                        .AnyAsync(sa => sa.TvSeriesId == series.Id && sa.ActorId == actor.Id);
                    if (!exists && !_context.TSeriesActors.Local.Any(sa => sa.TvSeriesId == series.Id && sa.ActorId == actor.Id))
                    {
                        _context.TSeriesActors.Add(seriesActor);
                    }
                }
            
                // One save per series for its links.
                await _context.SaveChangesAsync();
            }
        }
    }
    
    /// <summary>
    /// For every stored series, it fetches the season list and each season's episodes, and adds
    /// only seasons whose number the series does not already have.
    /// </summary>
    public async Task SeedSeriesSeasonsAndEpisodesAsync()
    {
        // Seasons are included so that the SeasonNumber check below sees the seasons already
        // stored.
        var seriesList = await _context.TvSeries.Include(s => s.Seasons).ToListAsync();

        // Each series costs one details request plus one request per season.
        foreach (var series in seriesList)
        {

            // Získání detailů seriálu z TMDb API, které by měly obsahovat informace o sezónách
            var seriesDto = await _tmdbApiClient.GetSeriesDetailsAsync(series.ApiSeriesId);
            if (seriesDto?.seasons != null)
            {
                foreach (var seasonDto in seriesDto.seasons)
                {
                    // A Season and its episodes are built and fetched before the existence check,
                    // so for an already stored season that work is thrown away. Stored seasons and
                    // episodes are never updated.
                    int seasonNumber = seasonDto.season_number;
                    // Vytvoříme novou instanci Season na základě dat ze seznamu sezón
                    var season = new Season
                    {
                        SeasonNumber = seasonNumber,
                        Name = seasonDto.name,
                        Overview = seasonDto.overview,
                        PosterUrl = string.IsNullOrEmpty(seasonDto.poster_path)
                            ? null
                            : $"https://image.tmdb.org/t/p/w500{seasonDto.poster_path}"
                    };

                    // Načtení detailů sezóny včetně epizod
                    var seasonDetailsDto = await _tmdbApiClient
                        .GetSeasonDetailsAsync(series.ApiSeriesId, seasonNumber);
                    // A null response or null episode list still lets the season be added, just
                    // without episodes.
                    if (seasonDetailsDto != null && seasonDetailsDto.Episodes != null)
                    {
                        foreach (var episodeDto in seasonDetailsDto.Episodes)
                        {
                            // Episodes are only attached to the new season and are saved with it
                            // through the series.
                            var episode = new Episode
                            {
                                EpisodeNumber = episodeDto.episode_number,
                                Name = episodeDto.name,
                                Overview = episodeDto.overview,
                                AirDate = episodeDto.air_date
                            };
                            // Episodes go in the order the API returns them.
                            season.Episodes.Add(episode);
                        }
                    }

                    // Přidání sezóny do kolekce seriálu, pokud tam ještě není
                    if (!series.Seasons.Any(s => s.SeasonNumber == season.SeasonNumber))
                    {
                        series.Seasons.Add(season);
                    }
                }
            }

            // Uložení změn pro daný seriál
            _context.TvSeries.Update(series);
            // Each series is saved on its own, so a failure later on keeps the seasons of series
            // already processed.
            await _context.SaveChangesAsync();
        }
    }
}
