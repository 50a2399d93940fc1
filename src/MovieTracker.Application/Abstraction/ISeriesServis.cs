/*
 * Declares the TV series counterpart of the movie contract: paged popular and by-genre listings,
 * details, genres, cast, trailer, watch providers, per-user to-watch and watched lists, and
 * lookup, update and delete of stored series.
 */
using MovieTracker.Domain.Entities;
using MovieTracker.Application.ViewModels;
namespace MovieTracker.Application.Abstraction
{
    public interface ISeriesServis
    {

        Task<IEnumerable<TvSeries>> GetPopularTvSeriesAsync(int page = 1);
        Task<TvSeries> GetSeriesDetailAsync(int seriesId);
        Task<IEnumerable<TvSeries>> GetSeriesByGenreAsync(int genreId, int page = 1);
        Task<IEnumerable<GenreViewModel>> GetTvGenresAsync();
        Task<List<string>> GetTvShowWatchProvidersAsync(int tvShowId);
        Task AddSeriesToUserWatchList(int userId, int seriesId);
        Task AddSeriesToUserWatchedList(int userId, int seriesId);

        Task<IEnumerable<TvSeries>> GetToWatchSeriesList(int userId);

        Task<IEnumerable<TvSeries>> GetWatchedSeriesList(int userId);

        /// <summary>
        /// Removal takes MovieListType, the same list selector type as the movie contract, together
        /// with an id parameter named apiSeriesId.
        /// </summary>
        Task RemoveSeriesFromUserWatchList(int userId, int apiSeriesId, MovieListType listType);


        Task<List<Actor>> GetSeriesCastAsync(int seriesId);
        Task<Actor> GetActorDetailsAsync(int actorId);
        Task<string> GetSerieTrailerAsync(int seriesId);
        Task<bool> DeleteSeriesAsync(int seriesId);
        Task<TvSeries?> GetSeriesByIdAsync(int id);
        Task<bool> UpdateSeriesAsync(TvSeries series);
    }
}
