/*
 * Holds a genre's id and name, with no validation.
 */
namespace MovieTracker.Application.ViewModels
{
    public class GenreViewModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
    }
}
