/*
 * Input to AccountService.ChangePassword. All three fields are required and ConfirmPassword must
 * equal NewPassword; only the other two are passed to Identity.
 */
using System.ComponentModel.DataAnnotations;

namespace MovieTracker.Application.ViewModels
{
    public class ChangePasswordViewModel
    {
        [Required]
        [DataType(DataType.Password)]
        public string? CurrentPassword { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string? NewPassword { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Compare(nameof(NewPassword))]
        public string? ConfirmPassword { get; set; }
    }
}
