/*
 * Receives a movie's credits from TMDB, keeping only the cast list.
 */
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbMovieCreditsDto
    {
        public List<TmdbCastMemberDto> cast { get; set; }
    }
}
