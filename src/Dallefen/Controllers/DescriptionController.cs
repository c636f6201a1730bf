/*
 * Renders six event description pages, Event1 to Event6; each action returns the view of its own
 * name with no model, so another page needs both a new action and a matching view.
 */
using System.Web;
using System.Web.Mvc;

namespace dallefen.Controllers
{
    public class DescriptionController : Controller
    {
        // GET: Description
        public ActionResult Event1()
        {
            return View();

        }
        public ActionResult Event2()
        {
            return View();

        }
        public ActionResult Event3()
        {
            return View();

        }
        public ActionResult Event4()
        {
            return View();

        }
        public ActionResult Event5()
        {
            return View();

        }
        public ActionResult Event6()
        {
            return View();

        }
    }
}
