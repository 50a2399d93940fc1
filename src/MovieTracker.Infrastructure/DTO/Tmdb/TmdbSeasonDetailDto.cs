/*
 * Carries a TMDB season's details, of which only the episode list is kept.
 */
using System.Collections.Generic;

namespace MovieTracker.Infrastructure.DTO.Tmdb
{
    public class TmdbSeasonDetailDto
    {
        // Episodes in the season
        public List<TmdbEpisodeDto> Episodes { get; set; }
    }
}
