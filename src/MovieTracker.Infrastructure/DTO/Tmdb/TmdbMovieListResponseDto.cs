using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One page of movie results. Results has no default, so it is null when the response omits it.
    /// </summary>
    public class TmdbMovieListResponseDto
    {
        // The current page number of results
        public int Page { get; set; }

        // List of movies found in the response
        public List<TmdbMovieDto> Results { get; set; }

        // Total number of results matching the search/filter
        public int Total_Results { get; set; }

        // Total number of pages available
        public int Total_Pages { get; set; }
    }
}
