/*
 * Serves JSON endpoints for sign-in and user management: Login relays credentials to the token
 * endpoint under the webApiURL setting, and the user actions work on Users and Customers through
 * the shared ApplicationDbContext field. Every action catches exceptions, passes them to
 * ErrorHandling.LogError and replies status 1 with the message; success is status 0 and a missing
 * record is status 3. SaveUser mails login details in the background after inserting, and deleting
 * only clears Flag, which GetUsers filters on.
 */
using DrareBex.Models;
using DrareBex.Utility;
using Dallefen.UtilityModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity;
using System.Net.Mail;
using System.Net;
using Dallefen.Models;
using System.Net.Http;
using DrareBex.Controllers;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using Dallefen.Utils;

namespace DrareBex.Controllers
{
    public class ApiUserController : Controller
    {
        private ApplicationDbContext db = new ApplicationDbContext();

        /// <summary>
        /// Posts an OAuth password-grant form to webApiURL plus "api/token", blocking on .Result,
        /// and relays the parsed BearerToken. Only a 400 response gives status 1; any other status
        /// code returns status 0 with whatever token was parsed.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]

        public ActionResult Login(string username, string password)
        {

            try
            {
                var content = new Dictionary<string, string>
            {
               { "username", username },
               { "password", password},
               { "grant_type", "password" }
            };
                var requestParams = new FormUrlEncodedContent(content);

                HttpClient client = new HttpClient();

                Console.WriteLine(requestParams);
                // Concatenated directly with "api/token", so the setting must end in a slash.
                var webApiURL = ConfigurationManager.AppSettings["webApiURL"];
                Console.WriteLine("webapiurl" + webApiURL);
                HttpResponseMessage response = client.PostAsync(webApiURL + "api/token", requestParams).Result;
                // Forcing application/json makes ReadAsAsync pick the JSON formatter whatever type
                // the endpoint declared.
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                Console.WriteLine(response);
                // Parsed before the status check, so both replies carry it.
                var authToken = response.Content.ReadAsAsync<BearerToken>().Result;
                var responseTextTask = response.Content.ReadAsStringAsync();
                Console.WriteLine("res : " + responseTextTask);
                Console.WriteLine("response : " + response.StatusCode.ToString());
                var httpStatusCode = response.StatusCode;
                Console.WriteLine("responsestatus : " + responseTextTask.Status.ToString());

                if (httpStatusCode == System.Net.HttpStatusCode.BadRequest)

                    return Json(new
                    {
                        status = 1,
                        message = "Invalid Username / Password",
                        authToken
                    });

                return Json(new
                {
                    status = 0,
                    message = "success",
                    authToken
                });
            }
            catch (Exception ex)
            {
                // Network failures and bodies ReadAsAsync cannot parse end here, with status 1 and
                // no token.
                ErrorHandling.LogError(ex);
                return Json(new
                {
                    status = 1,
                    message = ex.Message
                });
            }
        }

        #region " Users "

        /// <summary>
        /// Lists Flag 1 accounts with role USER and replaces each FirstName with the Name of the
        /// customer whose Id equals its CustomerId; customers are loaded once and matched in
        /// memory, and unmatched users keep their own name. Nothing is saved, so only the reply
        /// sees the change.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult GetUsers()
        {
            try
            {
                List<Dallefen.Models.ApplicationUser> recs = db.Users.Where(x => x.Flag == 1 && x.Role == "USER").ToList();
                var custlist = db.Customers.ToList();

                foreach (var rec in recs)
                {
                    var cust = custlist.FirstOrDefault(x => x.Id == rec.CustomerId);
                    if (cust != null)
                    {
                        rec.FirstName = cust.Name;
                    }

                }
                return Json(new
                {
                    status = 0,
                    message = "success",
                    usersdata = recs
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new
                {
                    status = 1,
                    message = ex.Message
                });
            }
        }

        /// <summary>
        /// Inserts a user with Flag 1, an empty Address, the given password and its SHA-256 hash;
        /// mail and the optional SMS go out only after SaveChanges succeeds, so a failed insert
        /// sends nothing.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "ADMIN")]
        public ActionResult SaveUser(Dallefen.Models.ApplicationUser model)
        {
            try
            {
                // A missing SendSMS field defaults to "0"; only the trimmed value "1" sends the
                // SMS.
                var SendSMS = Request.Form["SendSMS"] != null ? Request.Form["SendSMS"].Trim() : "0";
                var record = new Dallefen.Models.ApplicationUser();
                record.CustomerId = model.CustomerId;
                record.Role = model.Role;

                record.MobileNumber = model.MobileNumber;
                record.EmailID = model.EmailID;
                record.UserName = model.UserName;
                record.Address = "";
                record.Password = model.Password;
                record.PasswordHash = Dallefen.Utility.Common.ComputeSha256Hash(model.Password);
                record.Flag = 1;
                record.CreatedAt = DateTime.Now;
                db.Entry(record).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();

                // FirstName is never set on record, so {{name}} is replaced with null, which
                // String.Replace treats as removal.
                SendLoginEmail(record);
                if (SendSMS == "1")
                {
                    DallefenEmail.SendDetailsSMS(new LoginDetails { UserName = record.UserName, Password = record.Password, MobileNo = record.MobileNumber });
                }
                return Json(new
                {
                    status = 0,
                    message = "success",
                    usersdata = record
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new
                {
                    status = 1,
                    message = ex.Message
                });
            }
        }

        /// <summary>
        /// Fills login-template.html with the name, user name, password and a fixed portal link,
        /// then sends it via Task.Run without waiting. The try block covers loading and filling
        /// only; exceptions inside the task body are not caught here.
        /// </summary>
        private void SendLoginEmail(ApplicationUser model)
        {
            try
            {
                Console.WriteLine("sendLoginEmail");
                string mailContent = "";
                string filePath = System.IO.Path.Combine(Server.MapPath("~/MailTemplates/login-template.html"));
                using (StreamReader reader = new StreamReader(filePath))
                {
                    mailContent = reader.ReadToEnd();
                }
                var Name = model.FirstName;
                var Username = model.UserName;
                var Password = model.Password;





                // Replace is case-sensitive, so template placeholders must match exactly,
                // including {{Password}} with a capital P.
                mailContent = mailContent.Replace("{{name}}", Name);

                mailContent = mailContent.Replace("{{userName}}", Username);
                mailContent = mailContent.Replace("{{Password}}", Password);
              
                mailContent = mailContent.Replace("{{link}}", "https://portal.example");

                // Not awaited, so the request returns before the mail is sent and a send failure
                // never reaches the reply.
                Task.Run(() =>
                {
                    DallefenEmail.EmailType = 2;
                    DallefenEmail.SendEmail(model.EmailID, "DALLEFEN Login Details", mailContent);
                    Console.WriteLine("task");
                    Console.WriteLine(model.EmailID);
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Overwrites CustomerId, UserName, Password, Role and Flag on the user with the posted Id,
        /// keeping EmailID and MobileNumber; an unknown Id gives status 3. Password is copied even
        /// when null, but PasswordHash is recomputed only for a non-null password.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "ADMIN")]
        public ActionResult UpdateUser(Dallefen.Models.ApplicationUser model)
        {
            try
            {
                Dallefen.Models.ApplicationUser rec = db.Users.FirstOrDefault(x => x.Id == model.Id);
                if (rec == null)
                {
                    return Json(new
                    {
                        status = 3,
                        message = "Users data does not Exists."
                    });
                }
                rec.CustomerId = model.CustomerId;
                rec.UserName = model.UserName;
                rec.Password = model.Password;
                rec.PasswordHash = model.Password == null ? rec.PasswordHash : Dallefen.Utility.Common.ComputeSha256Hash(model.Password);

                rec.Role = model.Role;
                // Taken from the post as-is; an omitted Flag binds to 0 and hides the user from
                // GetUsers like DeleteUser does.
                rec.Flag = model.Flag;
                rec.UpdatedAt = DateTime.Now;
                db.Entry(rec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return Json(new
                {
                    status = 0,
                    message = "success",
                    usersdata = rec
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new
                {
                    status = 1,
                    message = ex.Message
                });
            }
        }

        /// <summary>
        /// Soft delete: sets Flag to 0 and stamps UpdatedAt, keeping the row; repeating it succeeds
        /// again, and an unknown Id gives status 3.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "ADMIN")]
        public ActionResult DeleteUser(int Id)
        {
            try
            {
                Dallefen.Models.ApplicationUser rec = db.Users.FirstOrDefault(x => x.Id == Id);
                if (rec == null)
                {
                    return Json(new
                    {
                        status = 3,
                        message = "Data not Exists."
                    });
                }
                rec.Flag = 0;
                rec.UpdatedAt = DateTime.Now;
                db.Entry(rec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return Json(new
                {
                    status = 0,
                    message = "success",
                    usersdata = rec
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new
                {
                    status = 1,
                    message = ex.Message
                });
            }
        }
        /// <summary>
        /// Searches customers, not users: returns each customer whose Id, as text, contains the
        /// trimmed CustomerId, so "1" matches Ids 1, 10 and 21. A null CustomerId becomes empty and
        /// matches all customers.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult SearchUser(UserSearchRecord model)
        {
            try
            {

                if (model.CustomerId == null)
                {
                    model.CustomerId = "";
                }

                // Passed to Json unevaluated; the query runs when the result is written, after
                // this method returns.
                var customerQuery = db.Customers.Where(x => x.Id.ToString().Contains(model.CustomerId.Trim()));
                Console.WriteLine("=======>");
                Console.WriteLine("=======>");

                return Json(new
                {
                    status = 0,
                    message = "success",
                    data = customerQuery
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new
                {
                    status = 1,
                    message = ex.Message
                });
            }
        }



        #endregion
    }
}
