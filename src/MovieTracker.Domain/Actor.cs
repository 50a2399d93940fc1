/*
 * Holds an actor's profile, keyed by an external actor id, and links the actor to movies and TV
 * series through the MovieActor and TvSeriesActor join entities.
 */
using System.ComponentModel.DataAnnotations;

namespace MovieTracker.Domain.Entities
{
    public class Actor: Entity<int>
    {
                

        [Required]
        public int TmdbActorId { get; set; }

        [Required, MaxLength(255)]
        public string Name { get; set; }

        public string? Biography { get; set; }

        public DateTime? Birthday { get; set; }

        [Url]
        public string? ProfileUrl { get; set; }

        public string? PlaceOfBirth { get; set; }

        /// <summary>
        /// Join lists start empty, so links can be added without a null check.
        /// </summary>
        public List<MovieActor> MovieActors { get; set; } = new();

        public List<TvSeriesActor> TvSeriesActors { get; set; } = new();
    }
}
