using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    /// <summary>
    /// One page of movie search results. Results is null when the response omits it.
    /// </summary>
    public class TmdbMoviesSearchResultDto
    {
        public List<TmdbMovieDetailDto> Results { get; set; }
    }
}
