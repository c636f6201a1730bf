/*
 * Renders the Availability view by name convention; no model, input or data access is involved.
 */
using System.Web;
using System.Web.Mvc;

namespace dallefen.Controllers

{
    public class AvailabilityController : Controller
    {
        // GET: Availability
        public ActionResult Availability()
        {
            return View();
        }
    }
}
