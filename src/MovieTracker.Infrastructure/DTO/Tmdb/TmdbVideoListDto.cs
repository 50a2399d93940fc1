/*
 * Wraps a TMDB video list; Results starts empty rather than null.
 */
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbVideoListDto
    {
        public List<TmdbVideoDto> Results { get; set; } = new(); // maps to "results"
    }
}
