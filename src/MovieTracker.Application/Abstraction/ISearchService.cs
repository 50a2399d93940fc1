/*
 * Contract for text searches over movies and TV series, which take a page number defaulting to 1,
 * and over users.
 */
using MovieTracker.Domain.Entities;
namespace MovieTracker.Application.Abstraction
{
    public interface ISearchService
    {
        Task<IEnumerable<Movie>> SearchMoviesAsync(string query, int page = 1);
        Task<IEnumerable<Infrastructure.Identity.User>> SearchUsersAsync(string query);

        Task<IEnumerable<TvSeries>> SearchTvSeriesAsync(string query, int page = 1);
    }
}
