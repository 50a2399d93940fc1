/*
 * Carries the error page's request id and whether it is non-empty.
 */
namespace MovieTracker.Web.Models
{
    public class ErrorViewModel
    {
        public string? RequestId { get; set; }

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }
}
