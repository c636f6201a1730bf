/*
 * Serves JSON endpoints for event types, event places and bookings, all backed by one Entity
 * Framework context. Events and places follow one pattern: create forces Flag to 1, update copies
 * the client fields onto the stored row, delete sets Flag to 0, and the list actions return only
 * Flag 1 rows. SaveEvent also links a new event to every live department by adding one Settings
 * row per department, and the place lookups join an event's place assignments with EventPlace rows
 * by place name. GetEventLists, the two lookups by Id and SaveEventBooking allow anonymous
 * callers; every other action needs an authenticated user. Responses use status 0 for success, 1
 * for a caught and logged exception and 3 for a missing Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.SessionState;
using DrareBex.Models;
using Dallefen.UtilityModels;
using Newtonsoft.Json;
using DrareBex.Utility;
using System.Data.OleDb;
using System.Data;
using MySql.Data.MySqlClient;


namespace DrareBex.Controllers
{
    public class ApiEventController : Controller
    {

        /// <summary>
        /// One context serves every query and save of this controller instance.
        /// </summary>
        ApplicationDbContext db = new ApplicationDbContext();

        [HttpPost]
        [AllowAnonymous]
        public ActionResult GetEventLists()
        {

            try
            {
                // Only live events; those removed by DeleteEventList carry Flag 0.
                List<EventList> list = db.EventLists.Where(x => x.Flag == 1).ToList();

                return Json(new { status = 0, resp_msg = "success", details = list });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }


        }
        [HttpPost]
        [Authorize]
        public ActionResult SaveEventList(EventList model)
        {
            try
            {

                // Copies only the event's name, image, description and creator; unlike SaveEvent,
                // no Settings rows are created for departments.
                EventList obj = new EventList();
                obj.EventName = model.EventName;
                obj.EventImage = model.EventImage;
                obj.EventDescription = model.EventDescription;
                obj.CreatedBy = model.CreatedBy;
                obj.Flag = 1;
                obj.CreatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj });


            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [Authorize]
        public ActionResult SaveEvent(EventList model)
        {
            try
            {

                // Same fields as SaveEventList, but saved on their own first so that obj.Id holds
                // the stored key before it is copied into the Settings rows below.
                EventList obj = new EventList();
                obj.EventName = model.EventName;
                obj.EventImage = model.EventImage;
                obj.EventDescription = model.EventDescription;
                obj.CreatedBy = model.CreatedBy;
                obj.Flag = 1;
                obj.CreatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();
                // dList is a query, not a list: the foreach runs it once and the JSON result runs
                // it again when departDetails is serialized. Example: with live departments 2 and
                // 5, two Settings rows are queued, each carrying the new event's Id.
                var dList = db.DepartmentDetails.Where(x => x.Flag == 1);
                foreach (var rec in dList)
                {
                    Settings sobj = new Settings();
                    sobj.DepartmentId = rec.Id;
                    sobj.EventId = obj.Id;
                    sobj.Department = rec.DepartmentName;
                    sobj.Flag = 1;
                    sobj.CreatedAt = DateTime.Now;
                    db.Entry(sobj).State = System.Data.Entity.EntityState.Added;
                    

                }
                // One save writes all queued Settings rows; if it throws, the event saved above
                // stays stored without them and the catch returns status 1.
                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj, departDetails = dList });


            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [Authorize]
        public ActionResult UpdateEventList(EventList model)
        {
            try
            {

                EventList obj = db.EventLists.FirstOrDefault(x => x.Id == model.Id);
                if (obj == null)
                {
                    return Json(new { status = 3, resp_msg = "Events data does not Exists." });
                }
                // Overwrites the editable fields; CreatedBy, CreatedAt and Flag keep their stored
                // values.
                obj.EventName = model.EventName;
                obj.EventImage = model.EventImage;
                obj.EventDescription = model.EventDescription;
                obj.UpdatedBy = model.UpdatedBy;
                obj.UpdatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [Authorize]
        public ActionResult DeleteEventList(int Id)
        {
            try
            {
                EventList obj = db.EventLists.FirstOrDefault(x => x.Id == Id);
                if (obj == null)
                {
                    return Json(new { status = 3, resp_msg = "Data not Exists." });
                }
                // Soft delete; the row stays in EventLists and the Flag 1 filter in GetEventLists
                // hides it.
                obj.Flag = 0;
                obj.UpdatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [Authorize]
        public ActionResult GetEventPlaces()
        {

            try
            {
                // Live places only; DeleteEventPlace sets Flag 0 to hide a place.
                List<EventPlace> list = db.Places.Where(x => x.Flag == 1).ToList();

                return Json(new { status = 0, resp_msg = "success", details = list });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }


        }
        [HttpPost]
        [Authorize]
        public ActionResult SaveEventPlace(EventPlace model)
        {
            try
            {

                // New place built from the client's name, image, capacity, description and
                // creator, with Flag forced to 1 and a server timestamp.
                EventPlace obj = new EventPlace();
                obj.Place = model.Place;
                obj.Image = model.Image;
                obj.Capacity = model.Capacity;
                obj.Description = model.Description;
                obj.CreatedBy = model.CreatedBy;
                obj.Flag = 1;
                obj.CreatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [Authorize]
        public ActionResult UpdateEventPlace(EventPlace model)
        {
            try
            {

                EventPlace obj = db.Places.FirstOrDefault(x => x.Id == model.Id);
                if (obj == null)
                {
                    return Json(new { status = 3, resp_msg = "Events Place data does not Exists." });
                }
                obj.Capacity = model.Capacity;
                obj.Place = model.Place;
                obj.Image = model.Image;
                obj.Description = model.Description;
                obj.UpdatedBy = model.UpdatedBy;
                obj.UpdatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [Authorize]
        public ActionResult DeleteEventPlace(int Id)
        {
            try
            {
                EventPlace obj = db.Places.FirstOrDefault(x => x.Id == Id);
                if (obj == null)
                {
                    return Json(new { status = 3, resp_msg = "Data not Exists." });
                }
                // Soft delete as for events; GetEventPlaces stops returning the row.
                obj.Flag = 0;
                obj.UpdatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult GetEVentPlaceById(string Id)
        {
            try
            {
                // A non-numeric Id makes Int32.Parse throw, which the catch turns into status 1.
                int rId = Int32.Parse(Id);
                List<EventListDetails> eList = db.EventDetails.Where(x => x.EventId == rId).ToList();
                // All places are loaded, including those with Flag 0, so a soft-deleted place
                // still supplies details for assignments that name it.
                List<EventPlace> pList = db.Places.ToList();
                foreach (var rec in eList)
                {
                    // Places are matched by name, not by key: the first place with that name wins,
                    // and an assignment with no matching place keeps Description, PlaceImage and
                    // Capacity as loaded. Example: an assignment whose Place is "Hall A" takes the
                    // image, capacity and description of the first EventPlace named "Hall A".
                    EventPlace dt = pList.FirstOrDefault(x => x.Place == rec.Place);
                    if (dt != null)
                    {
                        // These values are set on tracked entities but no SaveChanges follows, so
                        // they only enrich the response.
                        rec.Description = dt.Description;
                        rec.PlaceImage = dt.Image;
                        rec.Capacity = dt.Capacity;
                    }
                }
                
                return Json(new { status = 0, resp_msg = "success", details = eList });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult GetEventById(string Id,string EventPlaceId)
        {
            try
            {
                // Both Ids must parse, and the row must match both the assignment Id and the event
                // Id; when none does, placeRec is null and the response still has status 0.
                int rId = Int32.Parse(Id);
                int pId = Int32.Parse(EventPlaceId);
                EventListDetails placeRec = db.EventDetails.FirstOrDefault(x=>x.Id == pId && x.EventId == rId);
                
                return Json(new { status = 0, resp_msg = "success", details = placeRec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });

            }
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult SaveEventBooking(DrareBex.Models.Event model)
        {
            try
            {

                // Booking fields are copied from the client as they are, with only CreatedAt set
                // by the server; no Flag is assigned here.
                DrareBex.Models.Event obj = new DrareBex.Models.Event();
                obj.EventCategory = model.EventCategory;
                obj.AdditionalDetails = model.AdditionalDetails;
                obj.EventPlaceDetails = model.EventPlaceDetails;
                obj.StartBookingDate = model.StartBookingDate;
                obj.StartBookingTime = model.StartBookingTime;
                obj.EndBookingDate = model.EndBookingDate;
                obj.EndBookingTime = model.EndBookingTime;
                obj.CreatedAt = DateTime.Now;
                db.Entry(obj).State = System.Data.Entity.EntityState.Added;

                db.SaveChanges();

                return Json(new { status = 0, resp_msg = "success", details = obj });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }
    }
}
