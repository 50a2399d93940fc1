/*
 * Places a movie or TV series on a user's ToWatch or Watched list. The class maps to the
 * UserMovieLists table, and its nullable keys let an entry point at either kind of title.
 */
using MovieTracker.Domain.Entities.Interfaces;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MovieTracker.Domain.Entities
{

    [Table("UserMovieLists")]
    public class UserMovieList : Entity<int>
    {

        [Required]
        [ForeignKey("User")]
        public int UserId { get; set; }

        [ForeignKey("Movie")]
        public int? MovieId { get; set; }

        [ForeignKey("TvSeries")]
        public int? TvSeriesId { get; set; }

       
        public Movie? Movie { get; set; }

        public TvSeries? TvSeries { get; set; }

        /// <summary>
        /// An entry whose ListType is never set stays at ToWatch, the enum's zero value.
        /// </summary>
        [Required]
        public MovieListType ListType { get; set; }

        public IUser<int> User { get; set; }
    }
}
