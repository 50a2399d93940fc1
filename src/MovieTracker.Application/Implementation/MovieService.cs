/*
 * Serves movie and actor data by reading the EF Core database first and falling back to the TMDb
 * API client, turning API results into Movie and Actor entities and, in most lookups, saving them
 * so later calls are answered locally. Movies are matched to TMDb by ApiMovieId and to users'
 * lists by their database Id. A user's to-watch and watched lists are UserMovieList rows keyed by
 * user, movie Id and list type. Every method shares one injected context, so entities added or
 * loaded by one call stay tracked for later calls on the same instance.
 */
using Microsoft.EntityFrameworkCore;
using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.API;
using MovieTracker.Infrastructure.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using MovieTracker.Infrastructure.DTO.Tmdb;
using System.Threading.Tasks;
using MovieTracker.Application.ViewModels;
using MovieTracker.Application.Abstraction;

namespace MovieTracker.Application.Implementation
{
    public class MovieService : IMovieService
    {
        private readonly TmdbApiClient _tmdbApiClient;
        /// <summary>
        /// The shared context every method reads and saves through; entities added here get their
        /// database Id only after SaveChangesAsync.
        /// </summary>
        private MovieTrackerDbContext _context;

        public MovieService(TmdbApiClient tmdbApiClient, MovieTrackerDbContext context)
        {
            _tmdbApiClient = tmdbApiClient;
            _context = context;
        }

        /// <summary>
        /// Returns one page of up to 20 movies, stored rows first and topped up from the API page
        /// with the same number when the database has fewer.
        /// </summary>
        public async Task<IEnumerable<Movie>> GetPopularMoviesAsync(int page = 1)
        {
            int pageSize = 20;
            // Stored rows are paged in ApiMovieId order, so page 3 skips 40 rows and takes the
            // next 20.
            var moviesFromDb = await _context.Movies
                .OrderBy(m => m.ApiMovieId)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            if (moviesFromDb == null)
            {
                throw new InvalidOperationException("moviesFromDb is null");
            }

            // Example: if the database holds 15 rows for this page, missingCount is 5 and the
            // first 5 API movies not already in the list are appended.
            if (moviesFromDb.Count < pageSize)
            {
                int missingCount = pageSize - moviesFromDb.Count;
                var moviesFromApi = await FetchMoviesFromApiAndSaveAsync(page);

                if (moviesFromApi == null)
                {
                    moviesFromApi = new List<Movie>();
                }

                if (moviesFromApi == null)
                {
                    throw new InvalidOperationException("moviesFromApi is null");
                }

                // API movies whose ApiMovieId already appears among the stored rows are dropped,
                // so no movie shows twice on the page.
                var additionalMovies = moviesFromApi
                    .Where(apiMovie => !moviesFromDb.Any(dbMovie => dbMovie.ApiMovieId == apiMovie.ApiMovieId))
                    .Take(missingCount)
                    .ToList();

                moviesFromDb.AddRange(additionalMovies);
            }

            return moviesFromDb;
        }

        /// <summary>
        /// Builds in-memory Movie objects from a TMDb list response and does not touch the context;
        /// a null response or null Results gives an empty list.
        /// </summary>
        private async Task<List<Movie>> FetchMoviesFromApiAndSaveAsync(int page)
        {
            var tmdbResponse = await _tmdbApiClient.GetMoviesAsync(page);
            var movies = new List<Movie>();

            if (tmdbResponse?.Results != null)
            {
                foreach (var dto in tmdbResponse.Results)
                {

                    // An unparsable release date becomes null, and Genre keeps only the first
                    // genre id as text, so GenreIds [28, 12] gives "28".
                    movies.Add(new Movie
                    {
                        ApiMovieId = dto.Id,
                        Title = dto.Title,
                        Overview = dto.Overview,
                        ReleaseDate = DateTime.TryParse(dto.ReleaseDate, out var parsedDate) ? parsedDate : null,
                        PosterUrl = string.IsNullOrEmpty(dto.poster_path) ? null : $"https://image.tmdb.org/t/p/w500{dto.poster_path}",
                        Genre = dto.GenreIds?.Any() == true ? dto.GenreIds.First().ToString() : null,
                        Rating = dto.VoteAverage,
                        Runtime = dto.Runtime
                    });
                }
            }

            return movies;
        }

        /// <summary>
        /// Adds a movie, identified by its TMDb id, to the user's to-watch list, first storing the
        /// movie if the database lacks it.
        /// </summary>
        public async Task AddMovieToUserWatchList(int userId, int apiMovieId)
        {
            var movie = await _context.Movies.FirstOrDefaultAsync(m => m.ApiMovieId == apiMovieId);
            if (movie == null)
            {
                // Throws when the API returns no details, so no list entry is created for an
                // unknown id.
                var dto = await _tmdbApiClient.GetMovieDetailsAsync(apiMovieId);
                if (dto == null)
                {
                    throw new Exception($"Nepodařilo se načíst film s API ID {apiMovieId} z TMDb.");
                }

                // Rating is rounded to two places, so 7.456 is stored as 7.46; Genre is the name
                // of the first listed genre.
                var newMovie = new Movie
                {
                    ApiMovieId = dto.id,
                    Title = dto.title,
                    Overview = dto.overview,
                    ReleaseDate = DateTime.TryParse(dto.release_date, out var parsedDate) ? parsedDate.Date : null,
                    PosterUrl = string.IsNullOrEmpty(dto.poster_path) ? null : $"https://image.tmdb.org/t/p/w500{dto.poster_path}",
                    Rating = dto.vote_average.HasValue ? Math.Round(dto.vote_average.Value, 2) : null,
                    Runtime = dto.runtime,
                    Genre = dto.genres?.FirstOrDefault()?.name
                };

                _context.Movies.Add(newMovie);
                // Saving before building the list entry gives the new movie the Id that the
                // entry's MovieId needs.
                await _context.SaveChangesAsync();
                movie = newMovie;
            }

            // The check ignores ListType, so if the movie is already on any of the user's lists,
            // nothing is added.
            var userMovieListEntry = await _context.UserMovieLists
                .FirstOrDefaultAsync(uml => uml.UserId == userId && uml.MovieId == movie.Id);

            if (userMovieListEntry == null)
            {
                var userMovieList = new UserMovieList
                {
                    UserId = userId,
                    MovieId = movie.Id,
                    ListType = MovieListType.ToWatch
                };
                _context.UserMovieLists.Add(userMovieList);
                await _context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Same steps as AddMovieToUserWatchList, but the new entry gets ListType Watched; movieId
        /// here is the TMDb id.
        /// </summary>
        public async Task AddMovieToUserWatchedList(int userId, int movieId)
        {
            var movie = await _context.Movies.FirstOrDefaultAsync(m => m.ApiMovieId == movieId);
            if (movie == null)
            {
                var dto = await _tmdbApiClient.GetMovieDetailsAsync(movieId);
                if (dto == null)
                {
                    throw new Exception($"Nepodařilo se načíst film s API ID {movieId} z TMDb.");
                }
                var newMovie = new Movie
                {
                    ApiMovieId = dto.id,
                    Title = dto.title,
                    Overview = dto.overview,
                    ReleaseDate = DateTime.TryParse(dto.release_date, out var parsedDate) ? parsedDate.Date : null,
                    PosterUrl = string.IsNullOrEmpty(dto.poster_path) ? null : $"https://image.tmdb.org/t/p/w500{dto.poster_path}",
                    Rating = dto.vote_average.HasValue ? Math.Round(dto.vote_average.Value, 2) : null,
                    Runtime = dto.runtime,
                    Genre = dto.genres?.FirstOrDefault()?.name
                };

                _context.Movies.Add(newMovie);
                await _context.SaveChangesAsync();
                movie = newMovie;
            }

            // As with the to-watch list, an existing entry of any list type for this user and
            // movie stops a second one being added.
            var userMovieListEntry = await _context.UserMovieLists
                .FirstOrDefaultAsync(uml => uml.UserId == userId && uml.MovieId == movie.Id);

            if (userMovieListEntry == null)
            {
                var userMovieList = new UserMovieList
                {
                    UserId = userId,
                    MovieId = movie.Id,
                    ListType = MovieListType.Watched
                };
                _context.UserMovieLists.Add(userMovieList);
                await _context.SaveChangesAsync();
            }
        }


        /// <summary>
        /// Loads the user's to-watch movies by following each matching entry's Movie navigation
        /// inside the query.
        /// </summary>
        public async Task<IEnumerable<Movie>> GetToWatchList(int userId)
        {
            var userMovies = await _context.UserMovieLists
                .Where(uml => uml.UserId == userId && uml.ListType == MovieListType.ToWatch)
                .Select(uml => uml.Movie)
                .ToListAsync();

            return userMovies;
        }

        /// <summary>
        /// Same as GetToWatchList, but for entries of type Watched.
        /// </summary>
        public async Task<IEnumerable<Movie>> GetWatchedList(int userId)
        {
            var userMovies = await _context.UserMovieLists
                .Where(uml => uml.UserId == userId && uml.ListType == MovieListType.Watched)
                .Select(uml => uml.Movie)
                .ToListAsync();
            return userMovies;
        }

        /// <summary>
        /// Looks a movie up by TMDb id, returning the stored row if there is one, otherwise
        /// fetching, saving and returning it, so a second call for the same id is served from the
        /// database.
        /// </summary>
        public async Task<Movie?> GetMovieDetailAsync(int movieId)
        {
            var movieFromDb = await _context.Movies.FirstOrDefaultAsync(m => m.ApiMovieId == movieId);

            if (movieFromDb != null)
            {
                return movieFromDb;
            }

            var dto = await _tmdbApiClient.GetMovieDetailsAsync(movieId);
            if (dto == null)
            {
                throw new Exception($"Movie with ID {movieId} not found from TMDb API.");
            }

            var movie = new Movie
            {
                ApiMovieId = dto.id,
                Title = dto.title,
                Overview = dto.overview,
                ReleaseDate = DateTime.TryParse(dto.release_date, out var parsedDate) ? parsedDate.Date : null,
                PosterUrl = string.IsNullOrEmpty(dto.poster_path) ? null : $"https://image.tmdb.org/t/p/w500{dto.poster_path}",
                Rating = dto.vote_average.HasValue ? Math.Round(dto.vote_average.Value, 2) : null,
                Runtime = dto.runtime,
                Genre = dto.genres?.FirstOrDefault()?.name
            };

            _context.Movies.Add(movie);
            await _context.SaveChangesAsync();

            return movie;
        }


        /// <summary>
        /// Removes only the entry whose list type matches listType; a missing movie or entry makes
        /// the call do nothing.
        /// </summary>
        public async Task RemoveMovieFromUserWatchList(int userId, int apiMovieId, MovieListType listType)
        {
            var movie = await _context.Movies.FirstOrDefaultAsync(m => m.ApiMovieId == apiMovieId);
            if (movie != null)
            {
                var userMovieListEntry = await _context.UserMovieLists
                    .FirstOrDefaultAsync(uml => uml.UserId == userId && uml.MovieId == movie.Id && uml.ListType == listType);
                if (userMovieListEntry != null)
                {
                    _context.UserMovieLists.Remove(userMovieListEntry);
                    await _context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Reads one page of a genre straight from the API and returns it without storing anything,
        /// mapping fields as FetchMoviesFromApiAndSaveAsync does.
        /// </summary>
        public async Task<IEnumerable<Movie>> GetMoviesByGenreAsync(int genreId, int page = 1)
        {
            var movieDto = await _tmdbApiClient.GetMoviesByGenreAsync(genreId, page);

            var movies = movieDto.Results.Select(movie => new Movie
            {
                ApiMovieId = movie.Id,
                Title = movie.Title,
                Overview = movie.Overview,
                ReleaseDate = DateTime.TryParse(movie.ReleaseDate, out var date) ? date : null,
                PosterUrl = string.IsNullOrEmpty(movie.poster_path) ? null : $"https://image.tmdb.org/t/p/w500{movie.poster_path}",
                Genre = movie.GenreIds?.Any() == true ? movie.GenreIds.First().ToString() : null,
                Rating = movie.VoteAverage,
                Runtime = movie.Runtime
            }).ToList();
            return movies;
        }

        /// <summary>
        /// A null Genres collection gives an empty list; otherwise the projection is returned as a
        /// deferred sequence.
        /// </summary>
        public async Task<IEnumerable<GenreViewModel>> GetGenresAsync()
        {
            var genreDto = await _tmdbApiClient.GetGenresAsync();

            var genres = genreDto.Genres?.Select(g => new GenreViewModel
            {
                Id = g.id,
                Name = g.name
            }) ?? new List<GenreViewModel>();

            return genres;
        }

        /// <summary>
        /// Passes through whatever trailer key the API client returns for this movie id.
        /// </summary>
        public async Task<String> GetMovieTrailerAsync(int movieId)
        {

            var key = await _tmdbApiClient.GetTrailerKeyAsync(movieId);

            return key;

        }

        /// <summary>
        /// Collects logo URLs only for the "CZ" region's flatrate providers; no CZ entry, or no
        /// flatrate list, gives an empty list.
        /// </summary>
        public async Task<List<string?>> GetMovieWatchProvidersAsync(int movieId)
        {
            var providersDto = await _tmdbApiClient.GetWatchProvidersAsync(movieId);

            var logos = new List<string?>();
            if (providersDto.Results.TryGetValue("CZ", out var czProviders) && czProviders.Flatrate != null)
            {
                foreach (var provider in czProviders.Flatrate)
                {
                    // Providers without a logo path are skipped, so the list may be shorter than
                    // the provider list.
                    if (!string.IsNullOrEmpty(provider.logo_path))
                    {
                        logos.Add($"https://image.tmdb.org/t/p/w92{provider.logo_path}");
                    }
                }
            }
            return logos;
        }



        /// <summary>
        /// Returns a movie's cast, using stored MovieActor links when there are any and otherwise
        /// building them from the API credits.
        /// </summary>
        public async Task<List<Actor>> GetMovieCastAsync(int apiMovieId)
        {
            var movie = await _context.Movies.FirstOrDefaultAsync(m => m.ApiMovieId == apiMovieId);
            // The movie must already be stored under this TMDb id, because links need its database
            // Id; otherwise an empty list is returned.
            if (movie == null)
            {
                return new List<Actor>();
            }

            var actorsFromDb = await _context.MovieActors
                .Where(ma => ma.MovieId == movie.Id)
                .Select(ma => ma.Actor)
                .ToListAsync();

            // Any stored link counts as a complete cast, so the API is not asked again once one
            // exists.
            if (actorsFromDb.Any())
            {
                return actorsFromDb;
            }

            var creditsDto = await _tmdbApiClient.GetMovieCreditsAsync(apiMovieId);
            var cast = new List<Actor>();

            if (creditsDto.cast != null)
            {
                foreach (var castMember in creditsDto.cast)
                {
                    int tmdbActorId = castMember.id;
                    // castMember.character is stored as CharacterName, and null becomes an empty
                    // string.
                    string characterName = castMember.character ?? "";

                    // Actors are reused by TmdbActorId; a new one is saved at once so its Id can
                    // be used for the link below.
                    var actor = await _context.Actors.FirstOrDefaultAsync(a => a.TmdbActorId == tmdbActorId);
                    if (actor == null)
                    {
                        var actorDetails = await _tmdbApiClient.GetActorDetailsAsync(tmdbActorId);
                        actor = new Actor
                        {
                            TmdbActorId = actorDetails.id,
                            Name = actorDetails.name,
                            Biography = actorDetails.biography,
                            Birthday = DateTime.TryParse(actorDetails.birthday, out var parsedDate) ? parsedDate : null,
                            PlaceOfBirth = actorDetails.place_of_birth,
                            ProfileUrl = !string.IsNullOrEmpty(actorDetails.profile_path) ? $"https://image.tmdb.org/t/p/w500{actorDetails.profile_path}" : null
                        };

                        _context.Actors.Add(actor);
                        await _context.SaveChangesAsync();
                    }
                    var exists = await _context.MovieActors.AnyAsync(ma => ma.MovieId == movie.Id && ma.ActorId == actor.Id);
                    // Links are saved only after the loop, so Local is checked as well; if the
                    // same actor appears twice in the credits, only one link is added, though the
                    // actor still appears twice in the returned list.
                    if (!exists && !_context.MovieActors.Local.Any(ma => ma.MovieId == movie.Id && ma.ActorId == actor.Id))
                    {
                        var movieActor = new MovieActor
                        {
                            MovieId = movie.Id,
                            ActorId = actor.Id,
                            CharacterName = characterName
                        };

                        _context.MovieActors.Add(movieActor);
                    }

                    cast.Add(actor);
                }
                // Persists all links added in the loop in one save.
                await _context.SaveChangesAsync();
            }

            return cast;
        }

        /// <summary>
        /// Finds an actor by TMDb id, or fetches, stores and returns one, so later calls are
        /// answered from the database.
        /// </summary>
        public async Task<Actor?> GetActorDetailsAsync(int actorId)
        {
            var actorFromDb = await _context.Actors.FirstOrDefaultAsync(a => a.TmdbActorId == actorId);
            if (actorFromDb != null)
            {
                return actorFromDb;
            }
            var actorDto = await _tmdbApiClient.GetActorDetailsAsync(actorId);

            var actor = new Actor
            {
                TmdbActorId = actorDto.id,
                Name = actorDto.name,
                Biography = actorDto.biography,
                Birthday = DateTime.TryParse(actorDto.birthday, out var parsedDate) ? parsedDate : null,
                PlaceOfBirth = actorDto.place_of_birth,
                ProfileUrl = !string.IsNullOrEmpty(actorDto.profile_path) ? $"https://image.tmdb.org/t/p/w500{actorDto.profile_path}" : null
            };

            _context.Actors.Add(actor);
            await _context.SaveChangesAsync();

            return actor;
        }

        /// <summary>
        /// Deletes a movie by its database Id, not its TMDb id, and returns false when no such row
        /// exists.
        /// </summary>
        public async Task<bool> DeleteMovieAsync(int movieId)
        {
            bool deleted = false;
            var movie = await _context.Movies.FirstOrDefaultAsync(m => m.Id == movieId);
            if (movie == null)
            {
                return deleted;
            }

            // List entries, actor links and ratings for the movie are removed before the movie
            // itself, so no remaining rows point at it; each step is saved on its own.
            var relatedEntries = _context.UserMovieLists.Where(uml => uml.MovieId == movieId);
            _context.UserMovieLists.RemoveRange(relatedEntries);
            await _context.SaveChangesAsync();

            var movieActors = _context.MovieActors.Where(ma => ma.MovieId == movieId);
            _context.MovieActors.RemoveRange(movieActors);
            await _context.SaveChangesAsync();

            var movieRating = _context.Ratings.Where(r => r.MovieId == movieId);
            _context.Ratings.RemoveRange(movieRating);
            await _context.SaveChangesAsync();

            _context.Movies.Remove(movie);
            await _context.SaveChangesAsync();

            deleted = true;

            return deleted;
        }

        /// <summary>
        /// FindAsync looks up the primary key among tracked entities first, then in the database,
        /// and yields null when neither has it.
        /// </summary>
        public async Task<Movie> GetMovieByIdAsync(int id)
        {
            return await _context.Movies.FindAsync(id);
        }

        public async Task<Actor?> GetActorByIdAsync(int id)
        {
            return await _context.Actors.FindAsync(id);
        }

        /// <summary>
        /// Update marks the movie as modified for saving; any exception from the update or save is
        /// reported as false instead of being thrown.
        /// </summary>
        public async Task<bool> UpdateMovieAsync(Movie movie)
        {
            try
            {
                _context.Movies.Update(movie);
                await _context.SaveChangesAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes an actor by database Id after removing its movie links and TSeriesActors links,
        /// each saved separately; returns false when no such actor exists.
        /// </summary>
        public async Task<bool> DeleteActorAsync(int actorId)
        {
            bool deleted = false;
            var actor = await _context.Actors.FirstOrDefaultAsync(a => a.Id == actorId);
            if (actor == null)
            {
                return deleted;
            }

            var movieActors = _context.MovieActors.Where(ma => ma.ActorId == actorId);
            _context.MovieActors.RemoveRange(movieActors);
            await _context.SaveChangesAsync();

            var seriesActors = _context.TSeriesActors.Where(sa => sa.ActorId == actorId);
            _context.TSeriesActors.RemoveRange(seriesActors);
            await _context.SaveChangesAsync();

            _context.Actors.Remove(actor);
            await _context.SaveChangesAsync();
            deleted = true;
            return deleted;
        }

        /// <summary>
        /// Like UpdateMovieAsync: marks the actor as modified and turns any failure into false.
        /// </summary>
        public async Task<bool> UpdateActorAsync(Actor actor)
        {
            try
            {
                _context.Actors.Update(actor);
                await _context.SaveChangesAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

}
