using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One page of series results. Results has no default, so it is null if absent.
    /// </summary>
    public class TmdbTvSeriesListResponseDto
    {
        public int Page { get; set; }                  // Current page number
        public List<TmdbTvSeriesDto> Results { get; set; } // List of TV series
        public int TotalResults { get; set; }           // Total results count
        public int TotalPages { get; set; }             // Total pages available
    }
}
