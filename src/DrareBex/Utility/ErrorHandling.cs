/*
 * Records exceptions and custom messages as ErrorLog rows, opening a new ApplicationDbContext for
 * each call. When saving an exception row itself fails, it falls back to appending the exception
 * to App_Data/error.log. GetErrorMessage chooses the message text from the exception chain, and
 * LogError pairs it with file names and line numbers taken from the stack trace.
 */
using System;
using System.Data.Entity.Validation;
using System.Diagnostics;
using System.Text;
using DrareBex.Models;

namespace DrareBex.Utility
{
    public static class ErrorHandling
    {
        public static void LogError(this Exception ex)
        {
            try
            {
                ErrorLog rec = new ErrorLog();
                rec.CreatedAt = DateTime.Now;
                rec.ErrorMessage = GetErrorMessage(ex);
                StackTrace stackTrace = new StackTrace(ex, true);
                StringBuilder sb = new StringBuilder();
                // Display information about each StackFrame
                
                foreach (StackFrame frame in stackTrace.GetFrames())
                {
                    if (frame.GetFileLineNumber() > 0 && frame != null)
                        sb.AppendLine(frame.GetFileName() + ": " + frame.GetFileLineNumber() + "," + Environment.NewLine);
                }
                rec.Location = sb.ToString();
                // A separate context keeps the caller's context, and any changes it has pending,
                // out of this save.
                using (ApplicationDbContext db = new ApplicationDbContext())
                {
                    db.ErrorLogs.Add(rec);
                    db.SaveChanges();
                }

            }
            catch (Exception)
            {
                // Any failure while building or saving the row, including a database error, sends
                // the original exception to the text file instead.
                logfile(ex);
            }
        }
        public static void logfile(Exception ex)
        {
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "error.log");
            // CreateDirectory does nothing when the folder already exists, and AppendAllText
            // creates the file if it is missing.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
        }
        /// <summary>
        /// Unlike LogError, this has no catch, so a database failure here propagates to the caller.
        /// </summary>
        public static void LogMessage(string strMessage)
        {
            ErrorLog rec = new ErrorLog();
            rec.CreatedAt = DateTime.Now;
            rec.Location = "CUSTOM";
            rec.ErrorMessage = strMessage;
            using (ApplicationDbContext db = new ApplicationDbContext())
            {
                db.ErrorLogs.Add(rec);
                db.SaveChanges();
            }
        }
        public static string GetErrorMessage(this Exception ex)
        {
            // Validation errors produce one header line per entity plus one "- Property : message"
            // line per failed property; for example, one entity with two bad fields gives three
            // lines.
            if (ex is DbEntityValidationException)
            {
                StringBuilder strBuilder = new StringBuilder();
                DbEntityValidationException validationException = (DbEntityValidationException)ex;

                foreach (var eve in validationException.EntityValidationErrors)
                {
                    strBuilder.AppendFormat("{0} failed validation\n", eve.Entry.Entity.GetType());
                    foreach (var ve in eve.ValidationErrors)
                    {
                        strBuilder.AppendFormat("- {0} : {1}", ve.PropertyName, ve.ErrorMessage);
                        strBuilder.AppendLine();
                    }
                }

                return strBuilder.ToString();
            }

            // With two nested levels, the innermost message is returned. With only one level, the
            // inner exception's full ToString is returned, stack trace included; otherwise the
            // exception's own Message is used.
            if (ex.InnerException != null && ex.InnerException.InnerException != null)
            {
                return ex.InnerException.InnerException.Message;
            }

            if (ex.InnerException != null)
            {
                return ex.InnerException.ToString();
            }

            return ex.Message;
        }
    }
}
