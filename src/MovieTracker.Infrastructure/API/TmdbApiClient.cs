/*
 * Wraps the TMDB v3 REST API: each public method builds a GET URL from the configured base URL and
 * API key, sends it through the injected HttpClient, and deserializes the JSON body into a DTO,
 * matching property names without regard to case. There are two error styles. The popular-list
 * methods and GetMovieDetailsAsync catch any exception and return null. Every other endpoint goes
 * through GetFromApiAsync, which returns default on 404 and lets other failures throw. The trailer
 * helpers sit on top of the video lookups and reduce a video list to a single YouTube key.
 */
using MovieTracker.Infrastructure.DTO.Tmdb;
using Microsoft.Extensions.Configuration;
using System.Text.Json;

namespace MovieTracker.Infrastructure.API
{
    public class TmdbApiClient
    {
        private readonly HttpClient _httpClient;
        private readonly string _apiKey;
        /// <summary>
        /// Fallback base URL, kept only when configuration supplies no Tmdb:BaseUrl.
        /// </summary>
        private readonly string _baseUrl = "https://api.themoviedb.org/3";


        public TmdbApiClient(HttpClient httpClient, IConfiguration configuration)
        {
            _httpClient = httpClient;
            // Read once per instance and appended as the api_key query parameter to every request
            // URL.
            _apiKey = configuration["Tmdb:ApiKey"];
            // The ?? keeps the field initializer's value when the configuration key is absent.
            _baseUrl = configuration["Tmdb:BaseUrl"] ?? _baseUrl;

        }

        /// <summary>
        /// Returns null on any failure (non-success status, network error or malformed JSON), so
        /// callers must null-check rather than catch.
        /// </summary>
        public async Task<TmdbMovieListResponseDto> GetMoviesAsync(int page = 1)
        {
            try
            {
                string url = $"{_baseUrl}/movie/popular?api_key={_apiKey}&language=en-US&page={page}";

                HttpResponseMessage response = await _httpClient.GetAsync(url);
                // Throws on non-2xx; the catch below turns that into a null result.
                response.EnsureSuccessStatusCode();

                string content = await response.Content.ReadAsStringAsync();

                // Case-insensitive matching lets JSON names bind to DTO properties that differ
                // only in letter case.
                var movieResponse = JsonSerializer.Deserialize<TmdbMovieListResponseDto>(content, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                return movieResponse;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same fetch-and-swallow pattern as GetMoviesAsync, against the popular TV endpoint.
        /// </summary>
        public async Task<TmdbTvSeriesListResponseDto> GetSeriesAsync(int page = 1)
        {
            try
            {
                string url = $"{_baseUrl}/tv/popular?api_key={_apiKey}&language=en-US&page={page}";

                HttpResponseMessage response = await _httpClient.GetAsync(url);
                response.EnsureSuccessStatusCode();

                string content = await response.Content.ReadAsStringAsync();

                var tvResponse = JsonSerializer.Deserialize<TmdbTvSeriesListResponseDto>(content, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                return tvResponse;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// EscapeDataString keeps spaces and ampersands from breaking the query string, e.g. "Tom
        /// &amp; Jerry" becomes "Tom%20%26%20Jerry"; a null query makes it throw
        /// ArgumentNullException, which is not caught here.
        /// </summary>
        public async Task<TmdbMoviesSearchResultDto> SearchMoviesAsync(string query, int page = 1)
        {
            string url = $"{_baseUrl}/search/movie?api_key={_apiKey}&language=en-US&query={Uri.EscapeDataString(query)}&page={page}";
            return await GetFromApiAsync<TmdbMoviesSearchResultDto>(url);
        }

        public async Task<TmdbTvSearcheResultDto> SearchTvSeriesAsync(string query, int page = 1)
        {
            string url = $"{_baseUrl}/search/tv?api_key={_apiKey}&language=en-US&query={Uri.EscapeDataString(query)}&page={page}";
            return await GetFromApiAsync<TmdbTvSearcheResultDto>(url);
        }

        /// <summary>
        /// Unlike GetSeriesDetailsAsync, this catches everything and returns null, so a missing
        /// movie and a failed request look the same to callers.
        /// </summary>
        public async Task<TmdbMovieDetailDto> GetMovieDetailsAsync(int movieId)
        {
            try
            {
                string url = $"{_baseUrl}/movie/{movieId}?api_key={_apiKey}&language=en-US";

                HttpResponseMessage response = await _httpClient.GetAsync(url);
                response.EnsureSuccessStatusCode();

                string content = await response.Content.ReadAsStringAsync();

                TmdbMovieDetailDto movie = JsonSerializer.Deserialize<TmdbMovieDetailDto>(content, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                return movie;
            }
            catch
            {
                return null;
            }
        }

        public async Task<TmdbSeriesDetailDto> GetSeriesDetailsAsync(int seriesId)
        {
            string url = $"{_baseUrl}/tv/{seriesId}?api_key={_apiKey}&language=en-US";
            return await GetFromApiAsync<TmdbSeriesDetailDto>(url);
        }

        /// <summary>
        /// Shared helper for most endpoints: a 404 yields default (null for these DTO classes), and
        /// any other non-success status throws HttpRequestException to the caller, as do network
        /// and JSON errors.
        /// </summary>
        private async Task<T?> GetFromApiAsync<T>(string url)
        {
            HttpResponseMessage response = await _httpClient.GetAsync(url);

            if (!response.IsSuccessStatusCode)
            {
                // Se a API retornar 404, trata de forma limpa
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return default;
                }

                // Reached only for non-404 failures, so this call always throws here.
                response.EnsureSuccessStatusCode(); // Lança erro para outros códigos
            }

            string json = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Uses the discover endpoint filtered by a single genre id, paged like the popular lists.
        /// </summary>
        public async Task<TmdbMovieSearchResultDto> GetMoviesByGenreAsync(int genreId, int page = 1)
        {
            string url = $"{_baseUrl}/discover/movie?api_key={_apiKey}&language=en-US&with_genres={genreId}&page={page}";
            return await GetFromApiAsync<TmdbMovieSearchResultDto>(url);
        }

        public async Task<TmdbGenreListDto> GetGenresAsync()
        {
            // The genre list is not paged, so no page parameter is sent.
            string url = _baseUrl + "/genre/movie/list?api_key=" + _apiKey + "&language=en-US";
            return await GetFromApiAsync<TmdbGenreListDto>(url);
        }

        public async Task<TmdbTvSeriesSearchResultDto> GetTvShowsByGenreAsync(int genreId, int page = 1)
        {
            string url = $"{_baseUrl}/discover/tv?api_key={_apiKey}&language=en-US&with_genres={genreId}&page={page}";
            return await GetFromApiAsync<TmdbTvSeriesSearchResultDto>(url);
        }

        public async Task<TmdbTvGenreListDto> GetTvGenresAsync()
        {
            string url = _baseUrl + "/genre/tv/list?api_key=" + _apiKey + "&language=en-US";
            return await GetFromApiAsync<TmdbTvGenreListDto>(url);
        }

        public async Task<TmdbVideoListDto> GetMovieVideosAsync(int movieId)
        {
            string url = $"{_baseUrl}/movie/{movieId}/videos?api_key={_apiKey}&language=en-US";
            return await GetFromApiAsync<TmdbVideoListDto>(url);
        }

        public async Task<string> GetTrailerKeyAsync(int movieId)
        {
            var videosDto = await GetMovieVideosAsync(movieId);
            // ToLower makes the match case-insensitive, and the null-conditionals skip entries
            // with no Site or Type. The first match in API order wins: for [YouTube Teaser, Vimeo
            // Trailer, YouTube Trailer], the third entry's key is returned.
            var trailer = videosDto?.Results?.FirstOrDefault(v => v.Site?.ToLower() == "youtube" && v.Type?.ToLower() == "trailer");
            // Null when the video list is missing (404), empty, or holds no YouTube trailer.
            return trailer?.Key;
        }

        public async Task<TmdbWatchProviderResponseDto?> GetWatchProvidersAsync(int movieId)
        {
            // Unlike most calls here, no language parameter is sent to the watch-provider
            // endpoint.
            string url = $"{_baseUrl}/movie/{movieId}/watch/providers?api_key={_apiKey}";
            return await GetFromApiAsync<TmdbWatchProviderResponseDto>(url);
        }

        public async Task<TmdbWatchProviderResponseDto?> GetWatchProvidersForTvShowAsync(int tvShowId)
        {
            string url = $"{_baseUrl}/tv/{tvShowId}/watch/providers?api_key={_apiKey}";
            return await GetFromApiAsync<TmdbWatchProviderResponseDto>(url);
        }

        public async Task<TmdbSeasonDetailDto?> GetSeasonDetailsAsync(int seriesId, int seasonNumber)
        {
            // The season number is placed straight into the path, so the series id and the season
            // number must both exist for a non-null result.
            string url = $"{_baseUrl}/tv/{seriesId}/season/{seasonNumber}?api_key={_apiKey}&language=en-US";
            return await GetFromApiAsync<TmdbSeasonDetailDto>(url);
        }


        public async Task<TmdbMovieCreditsDto?> GetMovieCreditsAsync(int movieId)
        {
            string url = $"{_baseUrl}/movie/{movieId}/credits?api_key={_apiKey}&language=en-US";
            return await GetFromApiAsync<TmdbMovieCreditsDto>(url);
        }

        public async Task<TmdbActorDetailsDto?> GetActorDetailsAsync(int actorId)
        {
            string url = $"{_baseUrl}/person/{actorId}?api_key={_apiKey}&language=en-US";
            return await GetFromApiAsync<TmdbActorDetailsDto>(url);
        }

        public async Task<TmdbSeriesCreditsDto?> GetSeriesCreditsAsync(int seriesId)
        {
            string url = $"{_baseUrl}/tv/{seriesId}/credits?api_key={_apiKey}&language=en-US";
            return await GetFromApiAsync<TmdbSeriesCreditsDto>(url);
        }

        public async Task<TmdbVideoListDto> GetTvSerieVideosAsync(int seriesId)
        {
            string url = $"{_baseUrl}/tv/{seriesId}/videos?api_key={_apiKey}&language=en-US";
            return await GetFromApiAsync<TmdbVideoListDto>(url);
        }

        /// <summary>
        /// Same selection rule as GetTrailerKeyAsync, applied to the series' videos.
        /// </summary>
        public async Task<string> GetSerieTrailerKeyAsync(int seriesId)
        {
            var videosDto = await GetTvSerieVideosAsync(seriesId);
            var trailer = videosDto?.Results?.FirstOrDefault(v => v.Site?.ToLower() == "youtube" && v.Type?.ToLower() == "trailer");
            return trailer?.Key;
        }
    }
}
