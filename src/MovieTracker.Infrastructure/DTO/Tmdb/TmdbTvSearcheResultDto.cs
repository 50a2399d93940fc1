/*
 * Holds the TV series matches of a TMDB search; no paging fields are kept.
 */
namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    using System.Collections.Generic;

    public class TmdbTvSearcheResultDto
        {
            public List<TmdbTvSeriesDto> Results { get; set; }
            
        }
}
