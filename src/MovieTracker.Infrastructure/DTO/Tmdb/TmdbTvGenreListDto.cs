/*
 * Wraps a list of TV genre entries from TMDB.
 */
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbTvGenreListDto
    {
        public List<TmdbGenreDto> Genres { get; set; }
    }
}
