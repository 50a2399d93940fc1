using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.API;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Infrastructure.DTO.Tmdb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MovieTracker.Application.Implementation
{
    /// <summary>
    /// Implementation of the <see cref="ISeriesServis"/> interface.
    /// This service handles the logic for retrieving, updating, and managing TV series data
    /// from both TMDB and the local database
    /// </summary>
    public class SeriesServis : ISeriesServis
    {
        /// <summary>
        /// Field reference to access the TMDB API client using classic Dependency Injection
        /// </summary>
        private readonly TmdbApiClient _tmdbApiClient;

        /// <summary>
        /// Field reference to access the database context using classic Dependency Injection
        /// </summary>
        private MovieTrackerDbContext _context;

        /// <summary>
        /// Parametes constructor initializing the service with necessary dependencies.
        /// </summary>
        /// <param name="tmdbApiClient">Client for accessing the TMDB API.</param>
        /// <param name="context">Database context for accessing local data.</param>
        public SeriesServis(TmdbApiClient tmdbApiClient, MovieTrackerDbContext context)
        {
            _tmdbApiClient = tmdbApiClient;
            _context = context;
        }

        /// <summary>
        /// Asynchronously retrieves a paginated list of popular TV series,
        /// combining data from the local database and TMDB if needed.
        /// </summary>
        /// <param name="page">The page number to retrieve (1-based indexing).</param>
        /// <returns>An enumerable collection of popular TV series.</returns>
        public async Task<IEnumerable<TvSeries>> GetPopularTvSeriesAsync(int page = 1)
        {
            // Twenty matches the page size the popular list is built around, so page N of local
            // rows lines up with page N from TMDB. For example, page 3 skips 40 rows and takes
            // rows 41 to 60 in ApiSeriesId order.
            const int pageSize = 20;

            // Retrieve series from the local database for the requested page
            List<TvSeries> seriesFromDb = await _context.TvSeries
                .OrderBy(s => s.ApiSeriesId) // Order by the TMDB series ID for consistency
                .Skip((page - 1) * pageSize) // Skip series from previous pages
                .Take(pageSize)              // Take series for the current page
                .ToListAsync();              // Execute the query and convert to a list

            // If fewer series are found locally than expected, fetch more from TMDB.
            if (seriesFromDb.Count < pageSize)
            {
                // This is the number of slots still open on the page. For example, 7 local rows
                // leave 13 to fill from the API.
                int missingCount = pageSize - seriesFromDb.Count;

                // The API series are only mapped here. They are not added to the context, so they
                // carry no database Id.
                List<TvSeries> seriesFromApi = await FetchSeriesFromApiAndSaveAsync(page);

                // This drops API series whose TMDB id is already among the local rows, so the page
                // never shows the same series twice. It then caps the result so the page holds at
                // most pageSize items.
                List<TvSeries> additionalSeries = seriesFromApi
                    .Where(apiSerie => !seriesFromDb.Any(dbSerie => dbSerie.ApiSeriesId == apiSerie.ApiSeriesId))
                    .Take(missingCount)
                    .ToList();

                // Local rows come first, followed by API fill-ins in TMDB response order. The
                // combined page is not re-sorted.
                seriesFromDb.AddRange(additionalSeries);
            }

            // The result may still hold fewer than pageSize items if TMDB returns too few new
            // series.
            return seriesFromDb;
        }


        /// <summary>
        /// Fetch data from the TMDB API about popular TV series and
        /// return them as a list of series.
        /// </summary>
        /// <param name="page"></param>
        /// <returns>The list of fetched series.</returns>
        private async Task<List<TvSeries>> FetchSeriesFromApiAndSaveAsync(int page)
        {
            // Call the TMDB API to fetch popular TV series for the specified page
            TmdbTvSeriesListResponseDto tmdbResponse = await _tmdbApiClient.GetSeriesAsync(page);

            // A null response or null Results gives an empty list rather than an exception.
            List<TvSeries> series = new List<TvSeries>();

            // If the API response contains results, process each series
            if (tmdbResponse?.Results != null)
            {
                // Each DTO becomes a new untracked TvSeries. Duplicates within one response are
                // kept as they are.
                foreach (TmdbTvSeriesDto dto in tmdbResponse.Results)
                {
                    // Map API data to our domain model
                    TvSeries serie = new TvSeries
                    {
                        ApiSeriesId = dto.id,           // TMDB unique identifier
                        Name = dto.name,                // Series title
                        Overview = dto.overview,        // Description/synopsis
                                                        // Parse the release date if available, otherwise null
                        ReleaseDate = DateTime.TryParse(dto.first_air_date, out DateTime parsedDate) ? parsedDate : null,
                        // Full URL to the series poster image
                        PosterUrl = string.IsNullOrEmpty(dto.poster_path) ? null : "https://image.tmdb.org/t/p/w500" + dto.poster_path,
                        // Use the first genre if available
                        Genre = dto.genre_ids?.Any() == true ? dto.genre_ids.First().ToString() : null,
                        Rating = dto.vote_average       // Average user rating from TMDB
                    };

                    // Add the series to our results list
                    series.Add(serie);
                }
            }

            // Return all TV series fetched from the API for this page
            return series;
        }

        /// <summary>
        /// Asynchronously retrieves detailed information for a specific TV series,
        /// including its seasons and episodes, combining data from the local database
        /// and TMDB API as needed.
        /// </summary>
        /// <param name="seriesId">The unique identifier of the series (TMDB ID).</param>
        /// <returns>The detailed TvSeries object, or null if not found.</returns>
        public async Task<TvSeries> GetSeriesDetailAsync(int seriesId)
        {
            // First, try to find the series in our local database including seasons and episodes
            TvSeries seriesFromDb = await _context.TvSeries
                .Include(s => s.Seasons)
                .ThenInclude(season => season.Episodes)
                .FirstOrDefaultAsync(s => s.ApiSeriesId == seriesId);

            // If found locally, return it immediately
            if (seriesFromDb != null)
            {
                // The cached series is returned with its seasons and episodes loaded, and no API
                // call is made. It is tracked by this context.
                return seriesFromDb;
            }

            // If not found, fetch details from TMDB API
            TmdbSeriesDetailDto dto = await _tmdbApiClient.GetSeriesDetailsAsync(seriesId);

            // If the API doesn't return the series, return null
            if (dto == null)
            {
                // Null means TMDB has no such series. Callers must handle a null result.
                return null;
            }

            // Create a new TvSeries object and map basic fields
            TvSeries series = new TvSeries
            {
                ApiSeriesId = dto.id,
                Name = dto.name,
                Overview = dto.overview,
                // Parse release date or set null if not available
                ReleaseDate = DateTime.TryParse(dto.first_air_date, out DateTime parsedDate) ? parsedDate : null,
                // Construct full poster URL or null if missing
                PosterUrl = string.IsNullOrWhiteSpace(dto.poster_path) ? null : "https://image.tmdb.org/t/p/w500" + dto.poster_path,
                Rating = dto.vote_average,
                // Use the first genre name if available
                Genre = dto.genres?.FirstOrDefault()?.name,
                Seasons = new List<Season>()
            };

            // Load seasons and their episodes from TMDB
            if (dto.seasons != null)
            {
                // Each season costs one more awaited API call, made one after another. A series
                // with 10 seasons means 11 TMDB requests in total.
                foreach (TmdbSeasonDto seasonDto in dto.seasons)
                {
                    // The season's episodes come from a separate season-details request keyed by
                    // SeasonNumber, not from the series DTO.
                    Season season = new Season
                    {
                        SeasonNumber = seasonDto.season_number,
                        Name = seasonDto.name,
                        Overview = seasonDto.overview,
                        // Construct full poster URL or null if missing
                        PosterUrl = string.IsNullOrWhiteSpace(seasonDto.poster_path) ? null : "https://image.tmdb.org/t/p/w500" + seasonDto.poster_path,
                        Episodes = new List<Episode>()
                    };

                    // Fetch detailed episode info for the season
                    TmdbSeasonDetailDto seasonDetails = await _tmdbApiClient.GetSeasonDetailsAsync(seriesId, season.SeasonNumber);
                    // A season whose details or episodes are missing is still added, with an empty
                    // episode list.
                    if (seasonDetails?.Episodes != null)
                    {
                        foreach (TmdbEpisodeDto episodeDto in seasonDetails.Episodes)
                        {
                            // Episodes keep TMDB order and numbering. No deduplication is done.
                            season.Episodes.Add(new Episode
                            {
                                EpisodeNumber = episodeDto.episode_number,
                                Name = episodeDto.name,
                                Overview = episodeDto.overview,
                                // Episode's air date
                                AirDate = episodeDto.air_date
                            });
                        }
                    }
                    // Seasons keep the order TMDB lists them in.
                    series.Seasons.Add(season);
                }
            }

            // The built graph is not attached to the context. Whether it is stored is up to the
            // caller, which adds it when it needs a local Id.
            return series;
        }

        /// <summary>
        /// Asynchronously retrieves a list of TV series filtered by genre from TMDB.
        /// </summary>
        /// <param name="genreId">The genre to filter series by.</param>
        /// <param name="page">The page number to retrieve (default is 1).</param>
        /// <returns>An enumerable collection of TV series matching the genre.</returns>
        public async Task<IEnumerable<TvSeries>> GetSeriesByGenreAsync(int genreId, int page = 1)
        {
            // Fetch the list of TV shows for the given genre from TMDB
            TmdbTvSeriesSearchResultDto seriesDto = await _tmdbApiClient.GetTvShowsByGenreAsync(genreId, page);

            // Map TMDB results to our internal TvSeries domain model
            List<TvSeries> seriesList = seriesDto.Results.Select(show => new TvSeries
            {
                ApiSeriesId = show.id,
                Name = show.name,
                Overview = show.overview,
                ReleaseDate = DateTime.TryParse(show.first_air_date, out DateTime parsedDate) ? parsedDate : null,
                PosterUrl = string.IsNullOrEmpty(show.poster_path) ? null : "https://image.tmdb.org/t/p/w500" + show.poster_path,
                Genre = show.genre_ids?.Any() == true ? show.genre_ids.First().ToString() : null,
                Rating = show.vote_average
            }).ToList();

            // Genre results are never cached locally. Every call hits TMDB.
            return seriesList;
        }


        /// <summary>
        /// Asynchronously retrieves a list of TV series genres from the TMDB API.
        /// </summary>
        /// <returns>An enumerable collection of genre view models.</returns>
        public async Task<IEnumerable<GenreViewModel>> GetTvGenresAsync()
        {
            // Genres come straight from TMDB with no local caching.
            TmdbTvGenreListDto genreDto = await _tmdbApiClient.GetTvGenresAsync();

            // Map each TMDB genre DTO to a GenreViewModel, or return an empty list if null
            IEnumerable<GenreViewModel> genres = genreDto.Genres?.Select(g => new GenreViewModel
            {
                Id = g.id,
                Name = g.name
            }) ?? new List<GenreViewModel>();

            // A null Genres collection yields an empty list, so callers can enumerate the result
            // without a null check.
            return genres;

        }

        /// <summary>
        /// Asynchronously retrieves a list of Czech flatrate watch provider logo URLs for a specific TV show
        /// </summary>
        /// <param name="tvShowId">The unique identifier of the TV show.</param>
        /// <returns>A list of URLs pointing to the watch provider logos.</returns>
        public async Task<List<string>> GetTvShowWatchProvidersAsync(int tvShowId)
        {
            // Fetch watch provider information for the specified TV show ID from the TMDB API.
            TmdbWatchProviderResponseDto providersDto = await _tmdbApiClient.GetWatchProvidersForTvShowAsync(tvShowId);

            // Prepare a list to hold the URLs of provider logos
            List<string> logos = new List<string>();

            // Check if there are any watch provider results for the Czech Republic ("CZ")
            if (providersDto.Results.TryGetValue("CZ", out TmdbCountryWatchProviderDto czProviders))
            {
                // Go through each flatrate provider (e.g., Netflix, HBO Max) and extract the logo
                if (czProviders.Flatrate != null)
                {
                    // Only flatrate (subscription) providers in the CZ region are collected. Rent
                    // and buy offers and other countries are ignored.
                    foreach (TmdbWatchProviderDto provider in czProviders.Flatrate)
                    {
                        // If the logo path is not empty, build the full image URL and add to the list
                        if (!string.IsNullOrEmpty(provider.logo_path))
                        {
                            // The w92 size is used for provider logos, while posters and profiles
                            // use w500.
                            logos.Add("https://image.tmdb.org/t/p/w92" + provider.logo_path);
                        }
                    }
                }
            }

            // Return the collected logo URLs
            return logos;
        }

        /// <summary>
        /// Asynchronously adds a specific series to the user's watch list. 
        /// If the series or user list entry does not exist, they are created.
        /// </summary>
        /// <param name="userId">The ID of the user.</param>
        /// <param name="seriesId">The ID of the series to add.</param>
        public async Task AddSeriesToUserWatchList(int userId, int seriesId)
        {
            // Try to find the series in the local database
            TvSeries series = await _context.TvSeries.FirstOrDefaultAsync(s => s.ApiSeriesId == seriesId);

            // If not found, retrieve it from the API and save to DB
            if (series == null)
            {
                // The full detail graph is fetched so that seasons and episodes are stored along
                // with the series.
                series = await GetSeriesDetailAsync(seriesId);
                // Adding the series also adds its new Season and Episode objects, so one save
                // inserts the whole graph.
                _context.TvSeries.Add(series);
                // This save must run before the list lookup below, because series.Id is only
                // assigned by the database on insert.
                await _context.SaveChangesAsync();
            }

            // Check if the user already has this series in their list
            UserMovieList userSeriesEntry = await _context.UserMovieLists
                .FirstOrDefaultAsync(uml => uml.UserId == userId && uml.TvSeriesId == series.Id);

            // If not, add it to the user's watch list
            if (userSeriesEntry == null)
            {
                // The lookup above ignores ListType. A user therefore has at most one entry per
                // series, and a series already on the watched list is not added to the to-watch
                // list.
                UserMovieList userSeriesList = new UserMovieList
                {
                    UserId = userId,
                    TvSeriesId = series.Id,
                    ListType = MovieListType.ToWatch
                };

                // The new entry is saved right away. Nothing is written if an entry already
                // exists.
                _context.UserMovieLists.Add(userSeriesList);
                await _context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Asynchronously adds a specific series to the user's watched list. 
        /// If the series or user list entry does not exist, they are created.
        /// </summary>
        /// <param name="userId">The ID of the user.</param>
        /// <param name="seriesId">The ID of the series to add.</param>
        public async Task AddSeriesToUserWatchedList(int userId, int seriesId)
        {
            // Try to find the series in the local database
            TvSeries series = await _context.TvSeries.FirstOrDefaultAsync(s => s.ApiSeriesId == seriesId);

            // If not found, retrieve it from the API and save to DB
            if (series == null)
            {
                // Same flow as the to-watch method. The series graph is stored first so that
                // series.Id exists for the entry.
                series = await GetSeriesDetailAsync(seriesId);
                _context.TvSeries.Add(series);
                // This save must come before the lookup below, because it is what gives series.Id
                // a value.
                await _context.SaveChangesAsync();
            }

            // Check if the user already has this series in their list
            UserMovieList userSeriesEntry = await _context.UserMovieLists
                .FirstOrDefaultAsync(uml => uml.UserId == userId && uml.TvSeriesId == series.Id);

            // If not, add it to the user's watched list
            if (userSeriesEntry == null)
            {
                // Because the lookup ignores ListType, a series already on the to-watch list is
                // not moved or duplicated here.
                UserMovieList userSeriesList = new UserMovieList
                {
                    UserId = userId,
                    TvSeriesId = series.Id,
                    ListType = MovieListType.Watched
                };

                // The entry is saved right away. Nothing is written if an entry already exists.
                _context.UserMovieLists.Add(userSeriesList);
                await _context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Asynchronously retrieves the list of TV series that the user has marked to watch.
        /// </summary>
        /// <param name="userId">The ID of the user.</param>
        /// <returns>
        /// An enumerable of TV series marked as "ToWatch" by the user.
        /// </returns>
        public async Task<IEnumerable<TvSeries>> GetToWatchSeriesList(int userId)
        {
            // The TvSeries null check skips list entries that point at something other than a
            // series, such as movies kept in the same table.
            return await _context.UserMovieLists
                .Where(uml => uml.UserId == userId &&
                              uml.ListType == MovieListType.ToWatch &&
                              uml.TvSeries != null)
                .Include(uml => uml.TvSeries!.Seasons)
                .Select(uml => uml.TvSeries!)
                .ToListAsync();
        }

        /// <summary>
        /// Asynchronously retrieves the list of TV series watched by the specified user.
        /// </summary>
        /// <param name="userId">The ID of the user.</param>
        /// <returns>
        /// An enumerable of <see cref="TvSeries"/> representing the series the user has marked as watched.
        /// </returns>
        public async Task<IEnumerable<TvSeries>> GetWatchedSeriesList(int userId)
        {
            // The same filter as the to-watch list, applied to Watched entries.
            return await _context.UserMovieLists
                .Where(uml => uml.UserId == userId &&
                              uml.ListType == MovieListType.Watched &&
                              uml.TvSeries != null)
                .Select(uml => uml.TvSeries!)
                .ToListAsync();
        }

        /// <summary>
        /// Asynchronously removes a specified TV series from the given list of the user.
        /// </summary>
        /// <param name="userId">The ID of the user.</param>
        /// <param name="apiSeriesId">The TMDB ID of the series to remove.</param>
        /// <param name="listType">The list the series is removed from.</param>
        public async Task RemoveSeriesFromUserWatchList(int userId, int apiSeriesId, MovieListType listType)
        {
            // This method takes the TMDB id and translates it to the local series first. An
            // unknown series makes the call a no-op.
            TvSeries series = await _context.TvSeries.FirstOrDefaultAsync(s => s.ApiSeriesId == apiSeriesId);
            if (series != null)
            {
                // Only an entry in the given list type is removed. An entry in the other list type
                // is left alone.
                UserMovieList userSeriesListEntry = await _context.UserMovieLists
                    .FirstOrDefaultAsync(usl => usl.UserId == userId && usl.TvSeriesId == series.Id && usl.ListType == listType);

                if (userSeriesListEntry != null)
                {
                    _context.UserMovieLists.Remove(userSeriesListEntry);
                    // Nothing is saved when no matching entry exists.
                    await _context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Asynchronously retrieves the cast for a specific series, using cached data if available,
        /// or fetching it from the external movie API if not cached.
        /// </summary>
        /// <param name="apiSeriesId">The series's ID from the external API.</param>
        /// <returns>A list of <see cref="Actor"/> entities representing the series's cast.</returns>
        public async Task<List<Actor>> GetSeriesCastAsync(int apiSeriesId)
        {
            // Find the series in the local database
            TvSeries series = await _context.TvSeries.FirstOrDefaultAsync(s => s.ApiSeriesId == apiSeriesId);
            // The local cast is used only when at least one series-actor link exists. An empty
            // result falls through to the API.
            if (series != null)
            {
                // Load actors already associated with the series from the database
                List<Actor> actorsFromDb = await _context.TSeriesActors
                    .Where(sa => sa.TvSeriesId == series.Id)
                    .Select(sa => sa.Actor)
                    .ToListAsync();

                // Return the actors if any were found in the database
                if (actorsFromDb.Any())
                {
                    // Cached actors come from the series-actor links, not from the TMDB credits.
                    return actorsFromDb;
                }
            }


            // Fetch credits from the external API
            TmdbSeriesCreditsDto creditsDto = await _tmdbApiClient.GetSeriesCreditsAsync(apiSeriesId);

            // No series-actor links are written below. Actors fetched from the API are cached, but
            // the next call for this series asks TMDB for the credits again.
            List<Actor> cast = new List<Actor>();
            if (creditsDto?.cast != null)
            {

                // Cast order follows the TMDB credits list.
                foreach (TmdbCastMemberDto castMember in creditsDto.cast)
                {
                    int tmdbActorId = castMember.id;
                    // Actors are reused by TMDB id, so an actor appearing in several series is
                    // stored only once.
                    Actor actor = await _context.Actors.FirstOrDefaultAsync(a => a.TmdbActorId == tmdbActorId);

                    if (actor == null)
                    {
                        // One extra details request is made for each actor not yet stored. A cast
                        // of 30 new actors costs 31 requests.
                        TmdbActorDetailsDto actorDetails = await _tmdbApiClient.GetActorDetailsAsync(tmdbActorId);

                        actor = new Actor
                        {
                            TmdbActorId = actorDetails.id,
                            Name = actorDetails.name,
                            Biography = actorDetails.biography,
                            Birthday = DateTime.TryParse(actorDetails.birthday, out DateTime parsedDate) ? parsedDate : null,
                            PlaceOfBirth = actorDetails.place_of_birth,
                            ProfileUrl = !string.IsNullOrEmpty(actorDetails.profile_path) ? "https://image.tmdb.org/t/p/w500" + actorDetails.profile_path : null,
                        };

                        _context.Actors.Add(actor);
                        // Saving each actor right away matters because the lookup above queries
                        // the database. If the same TMDB id appears again later in the credits, it
                        // finds the stored row instead of inserting a duplicate.
                        await _context.SaveChangesAsync();
                    }



                    // Both reused and newly created actors go into the result, so duplicate
                    // credits give duplicate entries.
                    cast.Add(actor);
                }
                // Save new actors to the database
                await _context.SaveChangesAsync();
            }
            // Missing or null credits give an empty list.
            return cast;
        }

        /// <summary>
        /// Asynchronously gets detailed information about a specific actor,
        /// using data from the local database when available, or fetching from the external movie API if not found.
        /// </summary>
        /// <param name="actorId">The ID of the actor to retrieve.</param>
        /// <returns>An <see cref="Actor"/> object containing the actor's details.</returns>
        public async Task<Actor> GetActorDetailsAsync(int actorId)
        {
            // Attempt to find the actor in the local database
            Actor actorFromDb = await _context.Actors.FirstOrDefaultAsync(a => a.TmdbActorId == actorId);
            // A hit returns the tracked entity from the database with no API call.
            if (actorFromDb != null)
            {
                // Return cached actor details from the database
                return actorFromDb;
            }


            // Fetch actor details from the external API if not found locally
            TmdbActorDetailsDto actorDto = await _tmdbApiClient.GetActorDetailsAsync(actorId);

            // The actor is cached on first lookup, so later calls and cast loading reuse this row.
            Actor actor = new Actor
            {
                TmdbActorId = actorDto.id,
                Name = actorDto.name,
                Biography = actorDto.biography,
                Birthday = DateTime.TryParse(actorDto.birthday, out DateTime parsedDate) ? parsedDate : null,
                PlaceOfBirth = actorDto.place_of_birth,
                ProfileUrl = !string.IsNullOrEmpty(actorDto.profile_path) ? "https://image.tmdb.org/t/p/w500" + actorDto.profile_path : null,
            };

            _context.Actors.Add(actor);
            await _context.SaveChangesAsync();

            // The returned actor has its database Id set by the save above.
            return actor;
        }

        /// <summary>
        /// Asynchronously gets trailer key for a series from the TMDB API
        /// </summary>
        /// <param name="seriesId">Id of selected series</param>
        /// <returns>Trailer key for requested series</returns>
        public async Task<string> GetSerieTrailerAsync(int seriesId)
        {
            // This passes straight through to the API client. Nothing is cached.
            return await _tmdbApiClient.GetSerieTrailerKeyAsync(seriesId);
        }

        /// <summary>
        /// Asynchronously deletes a TV series by ID from the database.
        /// First checks if the series exists; if not, returns early.
        /// If found, removes the series and all related entries (e.g., lists, ratings).
        /// </summary>
        /// <param name="seriesId">The ID of the series to delete.</param>
        /// <returns>
        /// True if the series was deleted; false if it was not found.
        /// </returns>
        public async Task<bool> DeleteSeriesAsync(int seriesId)
        {
            // --- Step 1: Pre-check if the series exists ---
            bool deleted = false;

            // Retrieve the series and its related data (to ensure cascading) within one query
            TvSeries series = await _context.TvSeries
                .Include(s => s.Seasons)
                    .ThenInclude(season => season.Episodes)
                .Include(s => s.TvSeriesActors)
                .FirstOrDefaultAsync(s => s.Id == seriesId);

            // If the series does not exist, return early to avoid unnecessary deletion
            if (series == null)
            {
                // False tells the caller that no series with this local Id exists.
                return deleted;
            }

            // --- Step 2: Delete all related data ---
            // Get all watch list entries referencing this series
            IQueryable<UserMovieList> relatedEntries = _context.UserMovieLists
                .Where(uml => uml.TvSeriesId == seriesId);

            // Remove these entries from the UserMovieLists table
            _context.UserMovieLists.RemoveRange(relatedEntries);

            // Remove series-actor relationships
            _context.TSeriesActors.RemoveRange(series.TvSeriesActors);

            // Remove related episodes for each season
            foreach (Season season in series.Seasons)
            {
                // Episodes are removed before their seasons, so no episode is left pointing at a
                // deleted season.
                _context.Episodes.RemoveRange(season.Episodes);
            }

            // Remove seasons of the series
            _context.Seasons.RemoveRange(series.Seasons);

            // Remove ratings on the series
            IQueryable<Rating> seriesRating = _context.Ratings.Where(r => r.TvSeriesId == seriesId);
            // Ratings are removed by local series Id, the same as list entries.
            _context.Ratings.RemoveRange(seriesRating);

            // Save all changes
            await _context.SaveChangesAsync();

            // --- Step 3: Delete the series itself ---
            _context.TvSeries.Remove(series);
            // The series is deleted only after all dependent rows were removed and saved, so no
            // foreign key still references it. The two saves are separate calls.
            await _context.SaveChangesAsync();

            // True is reached only after both saves complete without throwing.
            deleted = true;

            return deleted;
        }

        /// <summary>
        /// Asynchronously gets the series by the given id from the database.
        /// </summary>
        /// <param name="id">The identifier of the series.</param>
        /// <returns>The retrieved series.</returns>
        public async Task<TvSeries> GetSeriesByIdAsync(int id)
        {
            // FindAsync looks up the local primary key. It returns an already tracked instance
            // when one exists, or null when no row exists.
            return await _context.TvSeries.FindAsync(id);
        }

        /// <summary>
        /// Asynchronously updates the series with the given information.
        /// </summary>
        /// <param name="series">The series to update.</param>
        /// <returns>Whether the update was successful or not.</returns>
        public async Task<bool> UpdateSeriesAsync(TvSeries series)
        {
            try
            {
                // Update marks every property of the series, and its reachable graph, as modified,
                // so all columns are written.
                _context.TvSeries.Update(series);
                await _context.SaveChangesAsync();
                return true;
            }
            catch (Exception)
            {
                // Any exception, including concurrency and constraint errors, is turned into
                // false. The exception details are not passed on.
                return false;
            }
        }
    }
}
