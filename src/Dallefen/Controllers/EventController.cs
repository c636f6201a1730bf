/*
 * Declares two view-only controllers: AdminEventController serves the event settings, place and
 * list form pages, and EventController serves the event index, list, three fest pages, place
 * choice and availability. No action reads input or passes a model to its view.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace dallefen.Controllers
{
    public class AdminEventController : Controller
    {
        public ActionResult EventSettings()
        {
            return View();
        }

        public ActionResult EventPlace()
        {
            return View();
        }

        public ActionResult EventListForm()
        {
            return View();
        }

    }

    public class EventController : Controller
    {
        // GET: Event
        public ActionResult Index()
        {
            return View();
        }

        //GET: EventList
        public ActionResult EventList()
        {
            return View();
        }


        //GET: Fest
        public ActionResult Fest1()
        {
            return View();

        }
        public ActionResult Fest2()
        {
            return View();

        }
        public ActionResult Fest3()
        {
            return View();

        }
        //GET: ChoosePlace
        public ActionResult ChoosePlace()
        {
            return View();

        }
        // GET: Availability
        public ActionResult Availability()
        {
            // Looked up under the Event view folder first, so it can differ from the page
            // AvailabilityController renders for the same action name.
            return View();

        }
    }
}
