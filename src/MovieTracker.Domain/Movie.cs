/*
 * Describes a movie by its external API id, with optional details, and connects it to users' lists
 * and, through MovieActor join rows, to its cast.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using MovieTracker.Domain.Entities.Interfaces;
using MovieTracker.Domain.Entities;

namespace MovieTracker.Domain.Entities
{
    public class Movie : Entity<int>
    {
        [Required]
        public int ApiMovieId { get; set; }

        [Required, MaxLength(255)]
        public string Title { get; set; }

        public string? Overview { get; set; }

        public DateTime? ReleaseDate { get; set; }

        [Url]
        public string? PosterUrl { get; set; }

        public string? Genre { get; set; }

        /// <summary>
        /// This is a single nullable decimal score stored on the movie itself, separate from the
        /// per-user Rating entity rows.
        /// </summary>
        public decimal? Rating { get; set; }

        public int? Runtime { get; set; }

        // Navigation property
        public List<UserMovieList>? UserMovieLists { get; set; }

        //  Many-to-Many Navigation Property
        public List<MovieActor> MovieActors { get; set; } = new();
    }
}
