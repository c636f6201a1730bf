/*
 * Issues bearer tokens: a POST with grant_type password and matching credentials gets an encrypted
 * FormsAuthenticationTicket, which MvcApplication.Application_AuthenticateRequest later decrypts
 * to set the request's user. The password is hashed with Common.ComputeSha256Hash and compared
 * with the stored PasswordHash. Every failure, thrown or not, returns status 400 with an error and
 * error_description body.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using Dallefen.Utility;
using DrareBex.Models;
using DrareBex.Utility;

namespace DrareBex.Controllers
{
    public class ApiTokenController : Controller
    {
        ApplicationDbContext db = new ApplicationDbContext();

        // api/token: the bearer token for grant_type password, as ApiUserController.Login asks for it.
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Token(string username, string password, string grant_type)
        {
            try
            {
                string hash = password == null ? null : Common.ComputeSha256Hash(password);
                // Only users whose Flag is nonzero match. Any grant_type other than password gives
                // null, so it fails with the same invalid_grant reply as a wrong password.
                var user = grant_type == "password" ? db.Users.FirstOrDefault(x => x.UserName == username && x.Flag != 0 && x.PasswordHash == hash) : null;
                if (user == null)
                {
                    Response.StatusCode = 400;
                    return Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
                }
                int expiresIn = 24 * 60 * 60;
                // The role goes into the ticket's UserData, which becomes the principal's only
                // role on later requests; a null Role is stored as an empty string.
                var ticket = new FormsAuthenticationTicket(1, user.UserName, DateTime.Now, DateTime.Now.AddSeconds(expiresIn), false, user.Role ?? "");
                return Json(new { access_token = FormsAuthentication.Encrypt(ticket), token_type = "bearer", expires_in = expiresIn });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                Response.StatusCode = 400;
                return Json(new { error = "server_error", error_description = ex.Message });
            }
        }
    }
}
