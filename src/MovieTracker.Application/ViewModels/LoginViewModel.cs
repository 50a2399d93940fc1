/*
 * Login form input for AccountService.Login, which reads only Username and Password; LoginFailed
 * has no validation.
 */
using System.ComponentModel.DataAnnotations;

namespace MovieTracker.Application.ViewModels
{
    public class LoginViewModel
    {
        [Required]
        public string? Username { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string? Password { get; set; }

        public bool LoginFailed { get; set; }
    }
}
