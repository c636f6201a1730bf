/*
 * Manages which departments and which places belong to each event through the Settings and
 * EventListDetails tables. SaveSetting replaces an event's department links, SaveEventSetting
 * appends place assignments, and the two search actions return these links filtered by an event Id
 * matched as text. None of the reads here filter on Flag. Results use status 0 for success and 1
 * for a caught, logged exception.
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
    public class ApiSettingController : Controller
    {
        ApplicationDbContext db = new ApplicationDbContext();


        [HttpPost]
        [Authorize]
        public ActionResult GetEventLists()
        {

            try
            {
                // Soft-deleted events are included here, unlike ApiEventController.GetEventLists.
                List<EventList> list = db.EventLists.ToList();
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
        public ActionResult GetSettings()
        {

            try
            {
                List<Settings> list = db.Settings.ToList();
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
        public ActionResult SaveSetting(Settings model)
        {
            try
            {
                // Replace rather than merge: every existing link for the event is deleted and
                // saved before the new ones are added. Example: event 4 linked to departments 1, 2
                // and 3, with a request listing 2 and 5, ends with exactly two rows, for 2 and 5.
                List<Settings> sList = db.Settings.Where(x => x.EventId == model.EventId).ToList();
                if(sList.Count() > 0)
                {
                    db.Settings.RemoveRange(sList);
                    db.SaveChanges();
                }
                // Each row is saved on its own, so a failure partway leaves earlier rows stored
                // with the old links already gone; a null DeptDetails makes Count() throw here,
                // after the removal.
                for (int i = 0; i < model.DeptDetails.Count(); i++)
                {
                    DepartmentList obj = model.DeptDetails[i];
                    Settings rec = new Settings();
                    rec.EventId = model.EventId;
                    rec.Department = obj.Department;
                    rec.DepartmentId = obj.DepartmentId;
                    rec.CreatedBy = model.CreatedBy;
                    rec.Flag = 1;
                    rec.CreatedAt = DateTime.Now;
                    db.Entry(rec).State = System.Data.Entity.EntityState.Added;
                    db.SaveChanges();


                }
                return Json(new { status = 0, resp_msg = "success" });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }
        [HttpPost]
        [AllowAnonymous]
        public ActionResult SearchDepartment (DepartmentSearchRecord model)
        {
            try
            {
                // A null EventId becomes empty so Trim cannot throw; Contains with an empty string
                // matches every row, so all Settings are returned.
                if(model.EventId == null)
                {
                    model.EventId = "";
                }
                // Matching is on the Id's text, so "1" also matches events 10, 11 and 21. The
                // query runs only when the result is serialized.
                var list = db.Settings.Where(x => x.EventId.ToString().Contains(model.EventId.Trim()));
         var sdList = db.Settings.Where(x => x.EventId == model.EventIds).ToList();
                List<DepartmentDetail> ldList = new List<DepartmentDetail>();
                if (sdList.Count > 0)
                {
                    // All departments are loaded and filtered in memory, keeping those with no
                    // link in sdList. Example: departments 1, 2, 3 with links to 1 and 3 give [2].
                    // When sdList is empty, ldList stays empty rather than holding every
                    // department.
                    ldList = db.DepartmentDetails.ToList().Where(x => !sdList.Any(s => s.DepartmentId == x.Id)).ToList();
                }
                return Json(new { status = 0, resp_msg = "success", details = list, departDetails = ldList,sList=sdList});
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }
        [HttpPost]
        [Authorize]
        public ActionResult SearchPlaces(PlaceSearchRecord model)
        {
            try
            {
                if (model.EventId == null)
                {
                    model.EventId = "";
                }
                // Same text match as SearchDepartment, over place assignments instead of
                // department links.
                var list = db.EventDetails.Where(x => x.EventId.ToString().Contains(model.EventId.Trim()));
                
               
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
        public ActionResult SaveEventSetting(EventListDetails model)
        {
            try
            {
                // Assignments are only added, never replaced, so saving the same place twice for
                // an event gives two rows; each is saved separately.
                for (int i = 0; i < model.PlaceDetails.Count(); i++)
                {
                    EventSettingsDetails obj = model.PlaceDetails[i];
                    EventListDetails rec = new EventListDetails();
                    rec.EventId= model.EventId;
                    rec.Place = obj.Place;
                    rec.CreatedAt=DateTime.Now;
                    rec.Flag = 1;
                    db.Entry(rec).State = System.Data.Entity.EntityState.Added;
                    db.SaveChanges();


                }
                return Json(new { status = 0, resp_msg = "success"});
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, resp_msg = ex.Message });
            }
        }
    }
}
