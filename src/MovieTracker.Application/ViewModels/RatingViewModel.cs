using System.ComponentModel.DataAnnotations;

namespace MovieTracker.Application.ViewModels
{
    /// <summary>
    /// A rating form for a movie (MovieId) or a series (tvSeriesId).
    /// </summary>
    public class RatingViewModel
    {
        public int Id { get; set; }
        public int? MovieId { get; set; }
        public int? tvSeriesId { get; set; }
        public string? Title { get; set; }

        [Range(1, 10)]
        public int Score { get; set; }

        public string? Comment { get; set; }
    }
}
