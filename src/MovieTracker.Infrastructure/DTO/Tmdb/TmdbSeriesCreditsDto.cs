/*
 * Receives a TV series' credits from TMDB, keeping only the cast list.
 */
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbSeriesCreditsDto
    {
        public List<TmdbCastMemberDto> cast { get; set; }
    }
}
