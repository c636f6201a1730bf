/*
 * Renders the department Index and Verify pages, each returning the view named after its action
 * without a model.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace dallefen.Controllers
{
    public class DepartmentController : Controller
    {
        // GET: Department
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Verify()
        {
            return View();
        }
    }
}
