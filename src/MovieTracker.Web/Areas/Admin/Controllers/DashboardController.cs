/*
 * Serves the Admin area's landing page to users in the Admin role, setting only the page title
 * before it renders the view.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace MovieTracker.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    [Authorize(Roles = "Admin")]
    public class DashboardController : Controller
    {
        public async Task<IActionResult> Index()
        {
            ViewData["Title"] = "Admin Dashboard";
            return View();
        }
    }
}
