using MovieTracker.Domain.Entities;
using MovieTracker.Infrastructure.Identity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MovieTracker.Application.Abstraction
{
    /// <summary>
    /// Searches titles and users.
    /// </summary>
    public interface ISearchService
    {
        Task<IEnumerable<Movie>> SearchMoviesAsync(string query, int page = 1);
        /// <summary>
        /// User search takes no page and returns Identity User objects.
        /// </summary>
        Task<IEnumerable<User>> SearchUsersAsync(string query);
        Task<IEnumerable<TvSeries>> SearchTvSeriesAsync(string query, int page = 1);
    }
}
