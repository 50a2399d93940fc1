using System.Net.Http.Json;
using MovieTracker.Infrastructure.DTO.Tmdb;
namespace MovieTracker.Infrastructure.API;

public partial class TmdbApiClient
{
   
    /// <summary>
    /// Relative path, resolved against the client's base address in GetAsync; returns null when the
    /// fetch yields nothing.
    /// </summary>
    public async Task<TmdbMovieListResponseDto?> GetMoviesAsync(int page = 1)
    {
        
       var url = $"movie/popular?page={page}";
       var response = await GetAsync<TmdbMovieListResponseDto>(url);
       return response;
    }

    
    public async Task<TmdbTvSeriesListResponseDto?> GetSeriesAsync(int page = 1)
    {
        var url = $"tv/popular?page={page}";
        var response = await GetAsync<TmdbTvSeriesListResponseDto>(url);
        return response;
    }

    public async Task<TmdbMoviesSearchResultDto?> SearchMoviesAsync(string query, int page = 1)
    {
        // The query is escaped so spaces, ampersands and other reserved characters stay inside the
        // query parameter instead of splitting the URL.
        var url = $"search/movie?query={Uri.EscapeDataString(query)}&page={page}";
        var response = await GetAsync<TmdbMoviesSearchResultDto>(url);
        return response;
    }

    public async Task<TmdbTvSearcheResultDto?> SearchTvSeriesAsync(string query, int page = 1)
    {
        var url = $"search/tv?query={Uri.EscapeDataString(query)}&page={page}";
        var response = await GetAsync<TmdbTvSearcheResultDto>(url);
        return response;
    }

    public async Task<TmdbMovieDetailDto?> GetMovieDetailsAsync(int movieId)
    {
        var url = $"movie/{movieId}";
        var response = await GetAsync<TmdbMovieDetailDto>(url);
        return response;
    }

    public async Task<TmdbSeriesDetailDto?> GetSeriesDetailsAsync(int seriesId)
    {
        var url = $"tv/{seriesId}";
        var response = await GetAsync<TmdbSeriesDetailDto>(url);
        return response;
    }
    
    public async Task<TmdbMovieSearchResultDto?> GetMoviesByGenreAsync(int genreId, int page = 1)
    {
        // Passes a single genre id to the discover endpoint; page defaults to 1.
        var url = $"discover/movie?with_genres={genreId}&page={page}";
        var response = await GetAsync<TmdbMovieSearchResultDto>(url);
        return response;
    }
    
    /// <summary>
    /// Movie genres only; series genres come from GetTvGenresAsync.
    /// </summary>
    public async Task<TmdbGenreListDto?> GetGenresAsync()
    {
        var url = $"genre/movie/list";
        var response = await GetAsync<TmdbGenreListDto?>(url);
        return response;
    }
    
    /// <summary>
    /// Never returns null: a failed or empty fetch yields a new empty result object, so callers can
    /// read it without a null check.
    /// </summary>
    public async Task<TmdbTvSeriesSearchResultDto> GetTvShowsByGenreAsync(int genreId, int page = 1)
    {
        var url = $"discover/tv?with_genres={genreId}&page={page}";
        var response = await GetAsync<TmdbTvSeriesSearchResultDto>(url);
        return response ?? new TmdbTvSeriesSearchResultDto();
    }

    public async Task<TmdbTvGenreListDto?> GetTvGenresAsync()
    {
        var url = $"genre/tv/list";
        var response = await GetAsync<TmdbTvGenreListDto?>(url);
        return response;
    }
    
    /// <summary>
    /// Never returns null: a missing response becomes an empty video list, which the trailer lookup
    /// relies on.
    /// </summary>
    public async Task<TmdbVideoListDto> GetMovieVideosAsync(int movieId)
    {
        var url = $"movie/{movieId}/videos";
        var response = await GetAsync<TmdbVideoListDto?>(url);

        return response ?? new TmdbVideoListDto();
    }
    
    /// <summary>
    /// Prefers an official YouTube trailer, then any YouTube trailer; videos on other sites are
    /// never chosen. Returns null when no YouTube trailer exists, despite the non-nullable string
    /// return type.
    /// </summary>
    public async Task<string> GetTrailerKeyAsync(int movieId)
    {
        var videos = await GetMovieVideosAsync(movieId);
    
        var allVideos = videos?.Results ?? new List<TmdbVideoDto>();

        var youTubeTrailers = allVideos
            .Where(v => v.IsYouTube)
            .ToList();

        var trailer = youTubeTrailers.FirstOrDefault(v => v.IsTrailer && v.IsOfficial)
                   ?? youTubeTrailers.FirstOrDefault(v => v.IsTrailer);

        return trailer?.Key;
    }
    /// <summary>
    /// Falls back to an empty response object so callers get no null when the fetch fails.
    /// </summary>
    public async Task<TmdbWatchProviderResponseDto> GetWatchProvidersAsync(int movieId)
    {
        var url = $"movie/{movieId}/watch/providers";
        var response = await GetAsync<TmdbWatchProviderResponseDto>(url);

        return response ?? new TmdbWatchProviderResponseDto();
    }
    public async Task<TmdbWatchProviderResponseDto> GetWatchProvidersForTvShowAsync(int tvShowId)
    {
        var url = $"tv/{tvShowId}/watch/providers";
        var response = await GetAsync<TmdbWatchProviderResponseDto>(url);
        return response ?? new TmdbWatchProviderResponseDto();
    }


    /// <summary>
    /// Unlike the other non-nullable methods here, this passes the fetch result through unchanged,
    /// so it can still be null.
    /// </summary>
    public async Task<TmdbSeasonDetailDto> GetSeasonDetailsAsync(int seriesId, int seasonNumber)
    {
        var url = $"tv/{seriesId}/season/{seasonNumber}";
        var response = await GetAsync<TmdbSeasonDetailDto>(url);
        return response;
    }
    
    public async Task<TmdbMovieCreditsDto> GetMovieCreditsAsync(int movieId)
    {
        var url = $"movie/{movieId}/credits";
        var response = await GetAsync<TmdbMovieCreditsDto?>(url);

        return response ?? new TmdbMovieCreditsDto();
    }


    /// <summary>
    /// A missing person yields an empty object rather than null, so callers cannot tell not-found
    /// apart from empty details.
    /// </summary>
    public async Task<TmdbActorDetailsDto> GetActorDetailsAsync(int actorId)
    {
        var url = $"person/{actorId}";

        var response = await GetAsync<TmdbActorDetailsDto?>(url);

        return response ?? new TmdbActorDetailsDto();
    }
    public async Task<TmdbSeriesCreditsDto> GetSeriesCreditsAsync(int seriesId)
    {
        var url = $"tv/{seriesId}/credits";

        var response = await GetAsync<TmdbSeriesCreditsDto>(url);

        return response ?? new TmdbSeriesCreditsDto();
    }

    public async Task<TmdbVideoListDto> GetTvSerieVideosAsync(int seriesId)
    {
        var url = $"tv/{seriesId}/videos";
        var response = await GetAsync<TmdbVideoListDto?>(url);

        return response ?? new TmdbVideoListDto();
    }
    
    /// <summary>
    /// Same selection as GetTrailerKeyAsync but over series videos: official YouTube trailer first,
    /// then any YouTube trailer, otherwise null.
    /// </summary>
    public async Task<string> GetSerieTrailerKeyAsync(int seriesId)
    {
        var videos = await GetTvSerieVideosAsync(seriesId);

        var allVideos = videos?.Results ?? new List<TmdbVideoDto>();

        var youTubeTrailers = allVideos
            .Where(v => v.IsYouTube)
            .ToList();

        var trailer = youTubeTrailers.FirstOrDefault(v => v.IsTrailer && v.IsOfficial)
                   ?? youTubeTrailers.FirstOrDefault(v => v.IsTrailer);

        return trailer?.Key;
    }
}
