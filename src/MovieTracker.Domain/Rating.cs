/*
 * Stores one user's score and optional comment, with nullable foreign keys to a movie and to a TV
 * series. The ForeignKey attributes name the navigation properties below.
 */
using MovieTracker.Domain.Entities.Interfaces;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MovieTracker.Domain.Entities
{
    public class Rating : Entity<int>
    {

        [Required]
        [ForeignKey("User")]
        public int UserId { get; set; }

        [ForeignKey("Movie")]
        public int? MovieId { get; set; }

        [ForeignKey("TvSeries")]
        public int? TvSeriesId { get; set; }

        public int Score { get; set; }

        public string? Comment { get; set; }

        /// <summary>
        /// This is filled with the current UTC time when the object is created, and a caller can
        /// overwrite it.
        /// </summary>
        public DateTime CreatedDate { get; set; } = DateTime.UtcNow;

        public IUser<int> User { get; set; }

        public Movie? Movie { get; set; }

        public TvSeries? TvSeries { get; set; }
    }
}
