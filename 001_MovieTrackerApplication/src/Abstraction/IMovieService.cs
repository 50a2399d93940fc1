using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MovieTracker.Application.Abstraction
{
    /// <summary>
    /// Movie lists, details, cast, genres, trailers and watch providers, plus edits to stored
    /// movies and actors.
    /// </summary>
    public interface IMovieService
    {
        /// <summary>
        /// Page numbering starts at 1 by default.
        /// </summary>
        Task<IEnumerable<Movie>> GetPopularMoviesAsync(int page = 1);
        Task<IEnumerable<Movie>> GetToWatchList(int userId);
        Task<IEnumerable<Movie>> GetWatchedList(int userId);
        Task AddMovieToUserWatchList(int userId, int movieId);
        Task AddMovieToUserWatchedList(int userId, int movieId);
        Task<Movie> GetMovieDetailAsync(int movieId);
        /// <summary>
        /// Takes an apiMovieId, unlike the add methods that take movieId, and a MovieListType to
        /// pick which list to remove from.
        /// </summary>
        Task RemoveMovieFromUserWatchList(int userId, int apiMovieId, MovieListType listType);
        Task<IEnumerable<Movie>> GetMoviesByGenreAsync(int genreId, int page = 1);
        Task<IEnumerable<GenreViewModel>> GetGenresAsync();
        Task<string> GetMovieTrailerAsync(int movieId);
        /// <summary>
        /// Providers come back as a list of strings.
        /// </summary>
        Task<List<string>> GetMovieWatchProvidersAsync(int movieId);
        Task<List<Actor>> GetMovieCastAsync(int movieId);
        Task<Actor> GetActorDetailsAsync(int actorId);
        Task<bool> DeleteMovieAsync(int movieId);
        Task<Movie> GetMovieByIdAsync(int id);
        Task<bool> UpdateMovieAsync(Movie movie);
        Task<bool> DeleteActorAsync(int actorId);
        Task<Actor> GetActorByIdAsync(int id);
        Task<bool> UpdateActorAsync(Actor actor);
    }
}
