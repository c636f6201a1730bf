/*
 * Exposes JSON endpoints that list, create, edit and soft-delete department records through one
 * Entity Framework context. Every action returns an object whose status is 0 on success, 1 when an
 * exception was caught and logged (resp_msg then carries its message), or 3 when the requested Id
 * has no row. Deletion only sets Flag to 0, and GetDepartments returns only rows whose Flag is 1,
 * so a deleted department drops out of the list but stays in the table.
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
    public class ApiDepartmentController : Controller
    {

        /// <summary>
        /// Context used by every action of this controller instance for both queries and saves.
        /// </summary>
        ApplicationDbContext db = new ApplicationDbContext();

        [HttpPost]
        [Authorize]
        public ActionResult GetDepartments()
        {

            try
            {
                // Flag 1 marks live rows; rows soft-deleted by DeleteDepartment have Flag 0 and
                // are left out.
                List<DepartmentDetail> list = db.DepartmentDetails.Where(x => x.Flag == 1).ToList();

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
        public ActionResult SaveDepartment(DepartmentDetail model)
        {
            try
            {

                // A fresh entity is built instead of saving the bound model, so only these contact
                // fields come from the client; Flag is forced to 1 and the creation time comes
                // from the server clock.
                DepartmentDetail obj = new DepartmentDetail();
                obj.DepartmentName = model.DepartmentName;
                obj.AuthorityName = model.AuthorityName;
                obj.EmailId = model.EmailId;
                obj.MobileNo = model.MobileNo;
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
        public ActionResult UpdateDepartment(DepartmentDetail model)
        {
            try
            {

                DepartmentDetail obj = db.DepartmentDetails.FirstOrDefault(x => x.Id == model.Id);
                if (obj == null)
                {
                    return Json(new { status = 3, resp_msg = "Department data does not Exists." });
                }
                // Overwrites the client-editable fields on the stored row; CreatedBy, CreatedAt
                // and Flag keep their values, so updating a soft-deleted department does not bring
                // it back into the list.
                obj.DepartmentName = model.DepartmentName;
                obj.AuthorityName = model.AuthorityName;
                obj.EmailId = model.EmailId;
                obj.MobileNo = model.MobileNo;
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
        public ActionResult DeleteDepartment(int Id)
        {
            try
            {
                DepartmentDetail obj = db.DepartmentDetails.FirstOrDefault(x => x.Id == Id);
                if (obj == null)
                {
                    return Json(new { status = 3, resp_msg = "Data not Exists." });
                }
                // Soft delete: the row stays stored with Flag 0, so a second call on the same Id
                // finds it again and also returns status 0.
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
    }
}
