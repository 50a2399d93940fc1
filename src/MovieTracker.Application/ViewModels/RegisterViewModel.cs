/*
 * Registration input that AccountService.Register maps onto a new User. Every field is required,
 * Email must look like an address, and RepeatedPassword must equal Password, which is the only
 * copy passed on.
 */
using System.ComponentModel.DataAnnotations;

namespace MovieTracker.Application.ViewModels
{
    public class RegisterViewModel
    {
        [Required]
        public string? FirstName { get; set; }

        [Required]
        public string? LastName { get; set; }

        [Required]
        public string? Username { get; set; }

        [Required]
        [EmailAddress]
        public string? Email { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string? Password { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Compare(nameof(Password))]
        public string? RepeatedPassword { get; set; }
    }
}
