/*
 * Returns the admin Index and ScheduleMeeting pages, each rendering the view named after its
 * action with no model.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace dallefen.Controllers
{
    public class AdminController : Controller
    {
        // GET: Admin
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult ScheduleMeeting()
        {
            return View();
        }

    }
}
