/*
 * Declares the movie operations the application layer offers: paged popular and by-genre listings,
 * details, genres, cast, trailer and watch providers, per-user to-watch and watched lists, and
 * lookup, update and delete of stored movies and actors. Only signatures are here, so the
 * behaviour belongs to the implementation.
 */
using MovieTracker.Domain.Entities;
using MovieTracker.Application.ViewModels;

namespace MovieTracker.Application.Abstraction
{
    public interface IMovieService
    {
        Task<IEnumerable<Movie>> GetPopularMoviesAsync(int page = 1);
        Task<IEnumerable<Movie>> GetToWatchList(int userId);
        Task<IEnumerable<Movie>> GetWatchedList(int userId);
        Task AddMovieToUserWatchList(int userId, int movieId);
        Task AddMovieToUserWatchedList(int userId, int movieId);
        Task<Movie> GetMovieDetailAsync(int movieId);
        /// <summary>
        /// Removal takes a MovieListType to pick the list and an id parameter named apiMovieId,
        /// while the add methods take movieId.
        /// </summary>
        Task RemoveMovieFromUserWatchList(int userId, int apiMovieId, MovieListType listType);
        Task<IEnumerable<Movie>> GetMoviesByGenreAsync(int genreId, int page = 1);
        Task<IEnumerable<GenreViewModel>> GetGenresAsync();
        Task<string> GetMovieTrailerAsync(int movieId);
        Task<List<string>> GetMovieWatchProvidersAsync(int movieId);
        Task<List<Actor>> GetMovieCastAsync(int movieId);
        Task<Actor> GetActorDetailsAsync(int actorId);
        Task<bool> DeleteMovieAsync(int movieId);
        Task<Movie> GetMovieByIdAsync(int id);
        Task<bool> UpdateMovieAsync(Movie movie);
        Task<bool> DeleteActorAsync(int actorId);
        Task<Actor?> GetActorByIdAsync(int id);
        Task<bool> UpdateActorAsync(Actor actor);
    }
}
