/*
 * Renders the branch Index view with no model; there is no state or other logic.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace dallefen.Controllers
{
    public class BranchController : Controller
    {
        // GET: Branch
        public ActionResult Index()
        {
            return View();
        }
    }
}
