/*
 * Serves JSON endpoints over one ApplicationDbContext for listing admins, departments, news and
 * meetings, and for creating, updating and soft-deleting admin users. Each action wraps its work
 * in try/catch, answers with an anonymous object whose status is 0 on success and 1 after an
 * exception, and passes the exception to ErrorHandling.LogError; the update and delete actions
 * also answer status 3 when no user has the posted Id. The mailing actions read an HTML template
 * from MailTemplates and fill its {{...}} placeholders by string replacement. They then set the
 * static DallefenEmail.EmailType to 2 and call SendEmail on a background task. No rows are
 * physically deleted here; a Flag column marks them instead.
 */
using Dallefen.Models;
using Dallefen.Utility;
using DrareBex.Models;
using DrareBex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Data.Entity;
using System.Data;
using System.IO;
using System.Web;
using System.Threading.Tasks;
using System.Web.UI;

namespace DrareBex.Controllers
{
    public class ApiAdminController : Controller
    {
        /// <summary>
        /// A single context is shared by all actions of this controller instance, and MVC builds a
        /// new controller per request, so tracked entities do not carry over between requests.
        /// </summary>
        ApplicationDbContext db = new ApplicationDbContext();
        [HttpPost]
        [Authorize]
        public ActionResult GetAdmins()
        {
            try
            {

                // Flag 2 marks admin accounts: SaveAdmin writes it and DeleteAdmin replaces it
                // with 0, so deleted admins drop out of this list.
                List<ApplicationUser> recList = db.Users.Where(x => x.Flag == 2).ToList();
                return Json(new { status = 0, message = "success", data = recList });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }
        [HttpPost]
        [Authorize]
        public ActionResult GetDepartment()
        {
            try
            {

                // Only departments with Flag 1 are listed; the same table supplies the EmailId
                // that SaveMeeting mails meeting notices to.
                List<DepartmentDetail> recList = db.DepartmentDetails.Where(x => x.Flag == 1).ToList();
                return Json(new { status = 0, message = "success", data = recList });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }


        [HttpPost]
        [Authorize(Roles = "ADMIN")]
        public ActionResult SaveAdmin(ApplicationUser model)
        {
            try
            {
                string mailContent = "";
                // Path.Combine with one argument returns it unchanged, so this is just the MapPath
                // result. A missing template throws here, before any user is built, and the catch
                // answers status 1.
                string filePath = System.IO.Path.Combine(
                                Server.MapPath("~/MailTemplates/loginDetailstemplate.html")
                                );

                using (StreamReader reader = new StreamReader(filePath))
                {
                    mailContent = reader.ReadToEnd();
                }
                string name = model.FirstName;
                string password = model.Password;
                string username = model.UserName;
                // Replace substitutes every occurrence, and a null value simply removes the
                // placeholder, so missing model fields leave blanks rather than failing.
                mailContent = mailContent.Replace("{{name}}", name);
                mailContent = mailContent.Replace("{{userName}}", username);
                mailContent = mailContent.Replace("{{password}}", password);
                mailContent = mailContent.Replace("{{link}}", "https://portal.example");

                // A new entity is built instead of saving the posted model, so only the fields
                // listed here are copied, and Flag and CreatedAt are always set by the server. The
                // hash comes from the posted Password through Common.ComputeSha256Hash.
                ApplicationUser _rec = new ApplicationUser
                {
                    FirstName = model.FirstName,
                    MobileNumber = model.MobileNumber,
                    Role = model.Role,
                    DepartmentId = model.DepartmentId,
                    EmailID = model.EmailID,
                    Address = model.Address,
                    UserName = model.UserName,
                    Password = model.Password,
                    PasswordHash = Common.ComputeSha256Hash(model.Password),
                    Flag = 2,
                    CreatedAt = DateTime.Now
                };

                // EmailType 2 makes SendEmail use the login sender settings. The task is not
                // awaited, so a mail failure never reaches this response; SendEmail logs its own
                // errors.
                System.Threading.Tasks.Task.Run(() =>
                {
                    DallefenEmail.EmailType = 2;
                    DallefenEmail.SendEmail(model.EmailID, "DALLEFEN Login Details", mailContent);
                });
                // Marking the entity Added makes the following SaveChanges insert it.
                db.Entry(_rec).State = System.Data.Entity.EntityState.Added;
                
                db.SaveChanges();
                
                return Json(new { status = 0, message = "success", data = _rec });
                
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }

        [HttpPost]
        [Authorize(Roles = "ADMIN")]
        public ActionResult UpdateAdmin(LoginDetails model)
        {
            try
            {
                // If no user has this Id, the action returns status 3 before any template is read
                // or any field changes.
                ApplicationUser _rec = db.Users.FirstOrDefault(x => x.Id == model.Id);
                if (_rec == null)
                {
                    return Json(new { status = 3, message = "Users data does not Exists." });
                }
                string mailContent = "";

                string filePath = System.IO.Path.Combine(
                               Server.MapPath("~/MailTemplates/loginDetailstemplate.html")
                               );

                using (StreamReader reader = new StreamReader(filePath))
                {
                    mailContent = reader.ReadToEnd();
                }
                // LoginDetails names its fields differently from ApplicationUser (Name, MobileNo,
                // EmailId), so the assignments below pair them by hand.
                string name = model.Name;
                string password = model.Password;
                string username = model.UserName;
                mailContent = mailContent.Replace("{{name}}", name);
                mailContent = mailContent.Replace("{{userName}}", username);
                mailContent = mailContent.Replace("{{password}}", password);
                mailContent = mailContent.Replace("{{link}}", "https://portal.example");

                _rec.FirstName = model.Name;
                _rec.MobileNumber = model.MobileNo;
                _rec.Address = model.Address;
                _rec.DepartmentId = model.DepartmentId;
                _rec.Role = model.Role;
                _rec.EmailID = model.EmailId;
                _rec.UserName = model.UserName;
                _rec.Password = model.Password;
                // A null Password keeps the stored hash; any other value is hashed again through
                // Common.ComputeSha256Hash.
                _rec.PasswordHash = model.Password == null ? _rec.PasswordHash : Common.ComputeSha256Hash(model.Password);
                _rec.Role = model.Role;
                _rec.UpdatedAt = DateTime.Now;

                // Setting the state to Modified marks every scalar property for update, not only
                // the ones assigned above.
                db.Entry(_rec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                // Here the mail is queued only after SaveChanges succeeds, and it goes to the
                // EmailId from the request, not the address stored before the update.
                System.Threading.Tasks.Task.Run(() =>
                {
                    DallefenEmail.EmailType = 2;
                    DallefenEmail.SendEmail(model.EmailId, "DALLEFEN Login Details", mailContent);
                });

                return Json(new { status = 0, message = "success", data = _rec });

            }
            catch (Exception ex)
            {

                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }
        [HttpPost]
        [Authorize(Roles = "ADMIN")]
        public ActionResult DeleteAdmin(LoginDetails model)
        {
            try
            {

                ApplicationUser adminRec = db.Users.FirstOrDefault(x => x.Id == model.Id);
                if (adminRec == null)
                {
                    return Json(new { status = 3, message = "Data not Exists." });
                }
                string mailContent = "";

                // The deletion template fills only {{name}}, taken from the stored record rather
                // than from the request.
                string filePath = System.IO.Path.Combine(
                               Server.MapPath("~/MailTemplates/loginDetailsDeletedTemplate.html")
                               );

                using (StreamReader reader = new StreamReader(filePath))
                {
                    mailContent = reader.ReadToEnd();
                }
                string name = adminRec.FirstName;
                mailContent = mailContent.Replace("{{name}}", name);
                // Soft delete: Flag 0 keeps the row but removes it from GetAdmins, which lists
                // only Flag 2.
                adminRec.Flag = 0;
                adminRec.UpdatedAt = DateTime.Now;
                db.Entry(adminRec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                // The lambda captures adminRec, so its EmailID is read when the task runs.
                System.Threading.Tasks.Task.Run(() =>
                {
                    DallefenEmail.EmailType = 2;
                    DallefenEmail.SendEmail(adminRec.EmailID, "DALLEFEN Login Details", mailContent);
                });
                return Json(new { status = 0, message = "success", data = adminRec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }
        [HttpPost]
        [AllowAnonymous]
        public ActionResult GetNews()
        {
            try
            {
                // The highest Id is treated as the newest item. With an empty table, newRec is
                // null and data is an empty list. The full list is not filtered by Flag.
                LatestNews newRec = db.News.OrderByDescending(x => x.Id).FirstOrDefault();
                List<LatestNews> news = db.News.ToList();
                return Json(new { status = 0, message = "success", newRec = newRec, data = news });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }
        [HttpPost]
        [Authorize]
        public ActionResult SaveNews(LatestNews model)
        {
            try
            {
                // Only News and CreatedBy come from the request; Flag and CreatedAt are set on the
                // server.
                LatestNews newsRec = new LatestNews
                {
                    News = model.News,
                    Flag = 1,
                    CreatedBy = model.CreatedBy,
                    CreatedAt = DateTime.Now,
                };
                db.Entry(newsRec).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();
                return Json(new { status = 0, message = "success", data = newsRec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }
        [HttpPost]
        [Authorize]
        public ActionResult SaveMeeting(Meeting model)
        {
            try
            {

                string mailContent = "";

                string filePath = System.IO.Path.Combine(
                               Server.MapPath("~/MailTemplates/MeetingTemplate.html")
                               );

                // One filled template is reused for every department and for the customer, so all
                // recipients get identical text.
                using (StreamReader reader = new StreamReader(filePath))
                {
                    mailContent = reader.ReadToEnd();
                }

                string meetingdate = model.MeetingDate.ToString();
                string starttime = model.StartTime.ToString();
                string endtime = model.EndTime.ToString();
                string place = model.Place;
                mailContent = mailContent.Replace("{{date}}", meetingdate);
                mailContent = mailContent.Replace("{{startTime}}", starttime);
                mailContent = mailContent.Replace("{{endTime}}", endtime);
                mailContent = mailContent.Replace("{{place}}", place);


                // The meeting is saved before the detail rows so that _rec.Id holds its stored key
                // when each MeetingDetail is built.
                Meeting _rec = new Meeting
                {
                    CustomerId = model.CustomerId,
                    MeetingDate = model.MeetingDate,
                    StartTime = model.StartTime,
                    EndTime = model.EndTime,
                    Place = model.Place,
                    PurposeOfMeeting = model.PurposeOfMeeting,
                    Flag = 1,
                    CreatedAt = DateTime.Now,
                };

                db.Entry(_rec).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();
                // Each posted department gets its own MeetingDetail, its own SaveChanges and its
                // own mail. For example, three departments give three detail rows, three saves and
                // three mails, plus one mail to the customer. A null DeptDetails makes Count()
                // throw after the meeting row is already stored.
                for (int i = 0; i < model.DeptDetails.Count(); i++)
                {
                    DepartmentList rec = model.DeptDetails[i];
                    MeetingDetail _model = new MeetingDetail
                    {
                        MeetingId = _rec.Id,
                        DepartmentId = rec.DepartmentId,
                        Flag = 1,
                        CreatedAt = DateTime.Now,
                    };

                    db.Entry(_model).State = System.Data.Entity.EntityState.Added;
                    db.SaveChanges();

                    // If no department has this Id, dept is null, and it is dereferenced inside
                    // the background task, so the resulting exception never reaches the catch
                    // below.
                    DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == rec.DepartmentId);
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        DallefenEmail.EmailType = 2;
                        DallefenEmail.SendEmail(dept.EmailId, "DALLEFEN Meeting Details", mailContent);
                    });

                }

                // The customer lookup works the same way: a missing customer shows up only inside
                // the task, not in this response.
                Customer custDetail = db.Customers.FirstOrDefault(x => x.Id == model.CustomerId);
                System.Threading.Tasks.Task.Run(() =>
                {
                    DallefenEmail.EmailType = 2;
                    DallefenEmail.SendEmail(custDetail.EmailId, "DALLEFEN Meeting Details", mailContent);
                });

                return Json(new { status = 0, message = "success", data = _rec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }
        [HttpPost]
        [Authorize]
        public ActionResult GetMeetings()
        {
            try
            {
                List<Meeting> recList = (from rec in db.Meetings where rec.Flag == 1 select rec).ToList();

                // All customers are loaded once and matched in memory rather than queried once per
                // meeting. A meeting whose customer is missing keeps CustomerName unset.
                List<Customer> cust = db.Customers.ToList();
                foreach (var rec in recList)
                {
                    Customer customer = cust.FirstOrDefault(x => x.Id == rec.CustomerId);

                    if (customer != null)
                    {
                        rec.CustomerName = customer.Name;
                    }
                }
                return Json(new { status = 0, message = "success", data = recList });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { status = 1, message = ex.Message });
            }
        }
    }
}
