using System.ComponentModel.DataAnnotations;

namespace MovieTracker.Domain.Entities
{
    /// <summary>
    /// Join row linking one actor to one movie, with the character played.
    /// </summary>
    public class MovieActor : Entity<int>
    {
        [Required]
        public int MovieId { get; set; }
        public Movie? Movie { get; set; }

        [Required]
        public int ActorId { get; set; }
        public Actor? Actor { get; set; }

        public string? CharacterName { get; set; }
    }
}
