/*
 * Sets up routing at start, and on each request turns a bearer token from the Authorization header
 * into the request's user. Tokens are the encrypted FormsAuthenticationTicket strings that
 * ApiTokenController issues. Decrypting one recovers the user name and role, and an expired,
 * unreadable or absent token leaves the request anonymous.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;

namespace Dallefen
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Mapped before Default, because routes are tried in order and Default would otherwise
            // read api/token as controller api, action token.
            RouteTable.Routes.MapRoute("Token", "api/token", new { controller = "ApiToken", action = "Token" });
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Event", action = "Index", id = UrlParameter.Optional });
        }

        // A request with "Authorization: Bearer <token>" runs as the user that ApiTokenController gave the token to.
        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
            string header = Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            try
            {
                // Substring(7) drops the seven-character "Bearer " prefix.
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(header.Substring(7).Trim());
                if (ticket != null && !ticket.Expired)
                {
                    Context.User = new GenericPrincipal(new GenericIdentity(ticket.Name, "Bearer"), new[] { ticket.UserData });
                }
            }
            catch (Exception)
            {
                // not a token of this site: the request stays anonymous
            }
        }
    }
}
