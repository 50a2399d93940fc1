/*
 * Holds one page of TMDB TV series results with paging totals; Results defaults to an empty list.
 */
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbTvSeriesSearchResultDto
    {
        public int Page { get; set; }
        public List<TmdbTvSeriesDto> Results { get; set; } = new();
        public int TotalPages { get; set; }
        public int TotalResults { get; set; }
    }
}
