/*
 * Sends mail using SMTP host settings and account settings read from Web.config, and posts a
 * user's login details to an SMS gateway as a form-encoded request. SendEmail picks its sender
 * account from the static EmailType, which callers set right before calling it. Unless the routing
 * setting is "none", SendEmail sends the message to the configured routing address instead of the
 * given recipient; with "none" it goes to the real recipient plus the configured BCC list. Both
 * methods catch their own exceptions and log them through ErrorHandling.LogError: SendEmail then
 * returns false, while SendDetailsSMS gives no sign of the failure.
 */
using System.Data.Entity;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Web.Configuration;
using Dallefen.Models;
using DrareBex.Models;
using System;
using System.Net.Configuration;

using System.IO;
using System.Web;

namespace DrareBex.Utility
{
    public static class DallefenEmail
    {
        public static string RootPath = "";
        /// <summary>
        /// 1 selects the registration sender settings, 2 and 3 both select the login sender
        /// settings, and any other value leaves the sender address and password empty. Because the
        /// field is static, every caller and thread shares one value.
        /// </summary>
        public static int EmailType = 0;
        public static bool SendEmail(string recipientEmail, string subject, string body)
        {
            // Stays false unless every step up to and including Send completes; every exception
            // path returns false from the catch.
            bool flag = false;
            //************* EMAIL INITIALIZATION - START

            System.Console.WriteLine("top");

           
            System.Console.WriteLine(recipientEmail);

            string to_recipientEmail = recipientEmail;
            string from_recipientMail = "";
            string from_recipientMailPassword = "";

            try
            {
                // To identify the Sender's Mail ID according to what the Email's purpose is

                System.Configuration.Configuration rootWebConfig = WebConfigurationManager.OpenWebConfiguration("~\\Web.config");
                // Host, port and SSL come from system.net/mailSettings; only the sender address
                // and password come from appSettings.
                MailSettingsSectionGroup configurationSectionGroup = (MailSettingsSectionGroup)rootWebConfig.GetSectionGroup("system.net/mailSettings");
                // Both keys must exist: a missing one makes the indexer return null, and .Value
                // then throws into the catch, so SendEmail returns false.
                string routedRecipientMail = rootWebConfig.AppSettings.Settings["routedRecipientEmailID"].Value;
                string bccMailIDs = rootWebConfig.AppSettings.Settings["bccMailIDs"].Value;
                if (EmailType == 1)
                {
                    from_recipientMail = rootWebConfig.AppSettings.Settings["senderMailIDForRegistration"].Value;
                    from_recipientMailPassword = rootWebConfig.AppSettings.Settings["registrationMailPassword"].Value;
                }
                else if(EmailType == 2)
                {
                    System.Console.WriteLine("EmailType2");
                    from_recipientMail = rootWebConfig.AppSettings.Settings["senderMailIDForLogin"].Value;
                    from_recipientMailPassword = rootWebConfig.AppSettings.Settings["LoginMailPassword"].Value;
                }
                else if(EmailType == 3)
                {
                    System.Console.WriteLine("EmailType3");
                    from_recipientMail = rootWebConfig.AppSettings.Settings["senderMailIDForLogin"].Value;
                    from_recipientMailPassword = rootWebConfig.AppSettings.Settings["LoginMailPassword"].Value;
                }

                SmtpClient SmtpServer = new SmtpClient();
                SmtpServer.Port = configurationSectionGroup.Smtp.Network.Port;
                SmtpServer.Host = configurationSectionGroup.Smtp.Network.Host;
                SmtpServer.EnableSsl = configurationSectionGroup.Smtp.Network.EnableSsl;
                SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                SmtpServer.Credentials = new System.Net.NetworkCredential(from_recipientMail, from_recipientMailPassword);
                System.Console.WriteLine("routed");
                System.Console.WriteLine(routedRecipientMail);
                MailMessage mail;
                // The check trims the value and ignores case, so " None " counts as none. Any
                // other value sends the message to the routing address instead of the caller's
                // recipient, and without BCC.
                if (routedRecipientMail.Trim().ToLower() != "none")
                {
                    System.Console.WriteLine("if");
                    recipientEmail = routedRecipientMail;
                    mail = new MailMessage(from_recipientMail, recipientEmail, subject, body);
                    
                }
                else
                {
                    System.Console.WriteLine("else");
                    System.Console.WriteLine(recipientEmail);
                    mail = new MailMessage(from_recipientMail, recipientEmail, subject, body);
                    // Bcc.Add with a string accepts several addresses separated by commas.
                    mail.Bcc.Add(bccMailIDs);
                }

                System.Console.WriteLine("\n\nEMAIL ROUTED TO: "+ from_recipientMail + "\n");
                // The body is sent as HTML, which matches the HTML templates filled by the
                // controller.
                mail.IsBodyHtml = true;
                mail.BodyEncoding = UTF8Encoding.UTF8;
                mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
                SmtpServer.Send(mail);
                System.Console.WriteLine("\n\nEMAIL ROUTED TO: " + routedRecipientMail + "\n");
                // Logs the address the caller asked for. It was copied into to_recipientEmail
                // because recipientEmail may have been replaced by the routing address. If
                // LogMessage throws, the mail has already gone out but SendEmail still returns
                // false.
                ErrorHandling.LogMessage("To send email to " + to_recipientEmail);
                System.Console.WriteLine("\n\n TO: " + to_recipientEmail + "\n");

                flag = true;

            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("MAIL SENDING ERROR: \n\n" + ex.ToString());
                ErrorHandling.LogError(ex);
                return false;
            }
           
            return flag;
        }

        public static void SendDetailsSMS(LoginDetails detailRec)
        {
            try
            {
                

                // The date is day/month/two-digit year without zero padding; the time uses the
                // 12-hour hh:mm format with AM or PM.
                string dtStr = System.DateTime.Now.Day.ToString() + "/" + System.DateTime.Now.Month.ToString() + "/" + System.DateTime.Now.ToString("yy");
                string tmStr = DateTime.Now.ToString("hh:mm tt");

                string smsTxt = "Tourism Office, Dt:{{dt}}, Time:{{time}}, UserName:{{username}}, Password: {{password}} THANK YOU.";

                smsTxt = smsTxt.Replace("{{dt}}", dtStr);
                smsTxt = smsTxt.Replace("{{time}}", tmStr);
                smsTxt = smsTxt.Replace("{{username}}", detailRec.UserName);
                smsTxt = smsTxt.Replace("{{password}}", detailRec.Password);

                // Encoding the message as a form value keeps spaces, commas and colons intact when
                // it is added to the body below.
                string encodedTxt = HttpUtility.UrlEncode(smsTxt);
                // The prefix is added to MobileNo as given. The number is URL-encoded later so
                // that the plus sign is not read as a space.
                string mobilenos = "+91" + detailRec.MobileNo;
                System.Console.WriteLine(mobilenos);

                // This reads through ConfigurationManager rather than opening Web.config as
                // SendEmail does. A missing key gives null, and WebRequest.Create then throws into
                // the catch.
                string lane = System.Configuration.ConfigurationManager.AppSettings["smsGatewayURL"];

                string form = "SenderId=DALLEFEN&Message=";
                form = form + encodedTxt + "&MobileNumbers="+ HttpUtility.UrlEncode(mobilenos) + "&ApiKey=YOUR_API_KEY&ClientId=YOUR_CLIENT_ID";

                //Use the API 2.0
                // Create a request for the URL; the message (it holds the password) goes in the body, not the URL.
                WebRequest request = WebRequest.Create(lane);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] formBytes = Encoding.UTF8.GetBytes(form);
                // The body has to be written before GetResponse, which is what sends the request.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(formBytes, 0, formBytes.Length);
                }
                // Get the response.
                WebResponse response = request.GetResponse();
                // Get the stream containing content returned by the server.
                Stream dataStream = response.GetResponseStream();
                // Open the stream using a StreamReader for easy access.
                StreamReader reader = new StreamReader(dataStream);
                // Read the content.
                string responseFromServer = reader.ReadToEnd();
                // Display the content.
                System.Console.WriteLine(responseFromServer);
                // Closing the response releases the connection; the server's reply is only written
                // to the console.
                response.Close();


            }
            catch (System.Exception ex)
            {
                // The error is logged and not rethrown, so callers cannot tell whether the SMS
                // went out.
                ErrorHandling.LogError(ex);
            }

        }


    }
}
