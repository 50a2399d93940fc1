/*
 * Join entity linking one actor to one TV series, with an optional character name.
 */
using System.ComponentModel.DataAnnotations;

namespace MovieTracker.Domain.Entities
{
    public class TvSeriesActor : Entity<int>
    {
        [Required]
        public int TvSeriesId { get; set; }
        public TvSeries? TvSeries { get; set; }

        [Required]
        public int ActorId { get; set; }
        public Actor? Actor { get; set; }

        /// <summary>
        /// Optional, so a link can exist without a character name.
        /// </summary>
        public string? CharacterName { get; set; }
    }
}
