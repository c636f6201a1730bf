using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using DrareBex.Models;
using DrareBex.Utility;

namespace DrareBex.Controllers
{
    /// <summary>
    /// All public actions accept only POST; most require a signed-in user, while SaveCustomer,
    /// GetReferId and SaveEventPlace also accept anonymous callers.
    /// </summary>
    public class ApiCustomerController : Controller
    {
        /// <summary>
        /// There is one context per controller instance, and ASP.NET MVC creates a controller for
        /// each request, so the rows an action loads are tracked by that request's context and can
        /// be changed, marked and saved within the same action.
        /// </summary>
        ApplicationDbContext db = new ApplicationDbContext();

        /// <summary>
        /// Returns customers at stage 0 or 1 (new, or forwarded to departments), together with
        /// every customer whose permission letter has been sent; only the first list is enriched
        /// with event details.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult GetCustomers()
        {
            try
            {
                List<Customer> records = db.Customers.Where(x => x.Flag == 0 || x.Flag == 1).ToList();
                // This list is selected by LetterFlag alone, so a customer can appear in both
                // lists; SendPermissionLetter is what sets LetterFlag to 1.
                List<Customer> LetterCustomers = db.Customers.Where(x => x.LetterFlag == 1).ToList();
                // Both lookup tables are read in full once, so the loop below matches each
                // customer in memory instead of querying per row.
                List<EventList> eventlist = db.EventLists.ToList();
                List<Event> eventRec = db.Events.ToList();
                foreach (Customer rec in records)
                {
                    // EventName is first taken from the EventList row whose Id equals the
                    // customer's EventId.
                    EventList eventName = eventlist.FirstOrDefault(x => x.Id == rec.EventId);
                    if (eventName != null)
                    {
                        rec.EventName = eventName.EventName;
                    }
                    // ReferenceId points at an Event row; when one matches, its category replaces
                    // the name set above, so a customer with both matches shows the Event
                    // category.
                    Event eventRecord = eventRec.FirstOrDefault(x => x.Id == rec.ReferenceId);
                    if (eventRecord != null)
                    {
                        rec.EventName = eventRecord.EventCategory;
                        rec.AdditionalDetails = eventRecord.AdditionalDetails;
                        rec.Place = eventRecord.EventPlaceDetails;
                        rec.FromDate = eventRecord.StartBookingDate;
                        rec.ToDate = eventRecord.EndBookingDate;
                        // The nullable booking dates are formatted as day-month-year, with day and
                        // month padded to two digits; if either date is null, Value throws and the
                        // catch block answers code 1 for the whole request.
                        rec.StartDate = eventRecord.StartBookingDate.Value.ToString("dd-MM-yyyy");
                        rec.EndDate = eventRecord.EndBookingDate.Value.ToString("dd-MM-yyyy");
                    }
                }
                // The event fields are assigned on tracked entities, but this action never calls
                // SaveChanges, so they only shape this response.
                return Json(new { code = 0, status = "success", records = records, letters = LetterCustomers });
            }
            catch (Exception ex)
            {
                // On any failure the exception is logged and its message is returned with code 1;
                // the client receives no partial list.
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Works the same as GetCustomers, except that the main list also includes stage 2, the
        /// customers that ApproveCustomerApplication has approved.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult GetCustomers2()
        {
            try
            {
                List<Customer> records = db.Customers.Where(x => x.Flag == 0 || x.Flag == 1 || x.Flag == 2).ToList();
                List<Customer> LetterCustomers = db.Customers.Where(x => x.LetterFlag == 1).ToList();
                List<EventList> eventlist = db.EventLists.ToList();
                List<Event> eventRec = db.Events.ToList();
                foreach (Customer rec in records)
                {
                    EventList eventName = eventlist.FirstOrDefault(x => x.Id == rec.EventId);
                    if (eventName != null)
                    {
                        rec.EventName = eventName.EventName;
                    }
                    Event eventRecord = eventRec.FirstOrDefault(x => x.Id == rec.ReferenceId);
                    if (eventRecord != null)
                    {
                        rec.EventName = eventRecord.EventCategory;
                        rec.AdditionalDetails = eventRecord.AdditionalDetails;
                        rec.Place = eventRecord.EventPlaceDetails;
                        rec.FromDate = eventRecord.StartBookingDate;
                        rec.ToDate = eventRecord.EndBookingDate;
                        rec.StartDate = eventRecord.StartBookingDate.Value.ToString("dd-MM-yyyy");
                        rec.EndDate = eventRecord.EndBookingDate.Value.ToString("dd-MM-yyyy");
                    }
                }
                return Json(new { code = 0, status = "success", records = records, letters = LetterCustomers });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Builds the data for one user's permission letter: it finds the user by UserName, then
        /// the Customer linked through that user's CustomerId, and adds the event name, place and
        /// booking dates.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult GetLetterDetails(string Username)
        {
            try
            {
                var user = db.Users.FirstOrDefault(x => x.UserName == Username);
                // If no user matches, reading user.CustomerId throws and the action answers code
                // 1; the same happens a few lines later when no customer matches.
                var customer = db.Customers.FirstOrDefault(x => x.Id == user.CustomerId);
                var eventlist = db.EventLists.ToList();
                var eventRec = db.Events.ToList();
                var eventName = eventlist.FirstOrDefault(x => x.Id == customer.EventId);
                if (eventName != null)
                {
                    customer.EventName = eventName.EventName;
                }
                // Unlike the list actions, EventName keeps the EventList name here, and only the
                // raw dates are set, not the formatted StartDate and EndDate strings.
                var eventRecord = eventRec.FirstOrDefault(x => x.Id == customer.ReferenceId);
                if (eventRecord != null)
                {
                    customer.Place = eventRecord.EventPlaceDetails;
                    customer.FromDate = eventRecord.StartBookingDate;
                    customer.ToDate = eventRecord.EndBookingDate;
                }
                return Json(new { code = 0, status = "success", records = customer, user = user });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Lists only the approved customers (stage 2), with event name, place, and both the raw
        /// and the formatted booking dates.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult GetApprovedCustomers()
        {
            try
            {
                List<Customer> records = db.Customers.Where(x => x.Flag == 2).ToList();
                List<EventList> eventlist = db.EventLists.ToList();
                List<Event> eventRec = db.Events.ToList();
                foreach (Customer rec in records)
                {
                    EventList eventName = eventlist.FirstOrDefault(x => x.Id == rec.EventId);
                    if (eventName != null)
                    {
                        rec.EventName = eventName.EventName;
                    }
                    // In this action the EventList name is kept even when an Event row matches,
                    // because EventCategory is not copied.
                    Event eventRecord = eventRec.FirstOrDefault(x => x.Id == rec.ReferenceId);
                    if (eventRecord != null)
                    {
                        rec.Place = eventRecord.EventPlaceDetails;
                        rec.FromDate = eventRecord.StartBookingDate;
                        rec.ToDate = eventRecord.EndBookingDate;
                        rec.StartDate = eventRecord.StartBookingDate.Value.ToString("dd-MM-yyyy");
                        rec.EndDate = eventRecord.EndBookingDate.Value.ToString("dd-MM-yyyy");
                    }
                }
                return Json(new { code = 0, status = "success", records = records });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Returns the department verification rows for one customer in three lists, with each
        /// row's department name filled in.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult CheckCustomerStatus(int CustomerId, int EventId)
        {
            try
            {
                // records and all are built from the same filter, so they hold the same rows.
                List<VerifyCustomer> records = db.VerifyCustomers.Where(x => x.CustomerId == CustomerId).ToList();
                List<VerifyCustomer> all = db.VerifyCustomers.Where(x => x.CustomerId == CustomerId).ToList();
                // Flag 2 on a VerifyCustomer row is the value that VerifyCustomerApplication
                // stores together with the department rejection mail, and this list selects those
                // rows.
                List<VerifyCustomer> approved = db.VerifyCustomers.Where(x => x.CustomerId == CustomerId && x.Flag == 2).ToList();
                foreach (VerifyCustomer rec in records)
                {
                    // Each row triggers its own DepartmentDetail query; if no department matches,
                    // DepartmentName stays unset.
                    DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == rec.DepartmentId);
                    if (dept != null)
                    {
                        rec.DepartmentName = dept.DepartmentName;
                    }
                }
                foreach (VerifyCustomer rec in all)
                {
                    DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == rec.DepartmentId);
                    if (dept != null)
                    {
                        rec.DepartmentName = dept.DepartmentName;
                    }
                }
                foreach (VerifyCustomer rec in approved)
                {
                    DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == rec.DepartmentId);
                    if (dept != null)
                    {
                        rec.DepartmentName = dept.DepartmentName;
                    }
                }
                return Json(new { code = 0, status = "success", records = records, all = all, approved = approved });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Works like CheckCustomerStatus, but the all list is narrowed to the given department, so
        /// one response carries the customer's full set, that department's rows and the Flag 2
        /// rows.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult CheckImageStatus(int CustomerId, int DepartmentId)
        {
            try
            {
                List<VerifyCustomer> records = db.VerifyCustomers.Where(x => x.CustomerId == CustomerId).ToList();
                List<VerifyCustomer> all = db.VerifyCustomers.Where(x => x.CustomerId == CustomerId && x.DepartmentId == DepartmentId).ToList();
                List<VerifyCustomer> approved = db.VerifyCustomers.Where(x => x.CustomerId == CustomerId && x.Flag == 2).ToList();
                foreach (VerifyCustomer rec in records)
                {
                    DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == rec.DepartmentId);
                    if (dept != null)
                    {
                        rec.DepartmentName = dept.DepartmentName;
                    }
                }
                foreach (VerifyCustomer rec in all)
                {
                    DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == rec.DepartmentId);
                    if (dept != null)
                    {
                        rec.DepartmentName = dept.DepartmentName;
                    }
                }
                foreach (VerifyCustomer rec in approved)
                {
                    DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == rec.DepartmentId);
                    if (dept != null)
                    {
                        rec.DepartmentName = dept.DepartmentName;
                    }
                }
                return Json(new { code = 0, status = "success", records = records, all = all, approved = approved });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Records that a permission letter was produced by setting LetterFlag to 1 and stamping
        /// LetterGeneratedDate; this flag is what puts the customer in the letters list of
        /// GetCustomers and GetCustomers2.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult SendPermissionLetter(int CustomerId)
        {
            try
            {
                // An unknown CustomerId leaves rec null, so the next assignment throws and the
                // answer is code 1 with nothing saved.
                Customer rec = db.Customers.FirstOrDefault(x => x.Id == CustomerId);
                rec.LetterFlag = 1;
                rec.LetterGeneratedDate = DateTime.Now;
                // Setting the state to Modified makes SaveChanges update every mapped column of
                // the row, not only the ones changed above.
                db.Entry(rec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return Json(new { code = 0, status = "success", record = rec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Gathers what one department's screen needs: customers at stage 1, that department's
        /// verification rows with Flag other than 0 and those with Flag 0, plus the department
        /// record itself.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult GetVerifiedCustomers(int departmentId)
        {
            try
            {
                DepartmentDetail selectRec = db.DepartmentDetails.FirstOrDefault(x => x.Id == departmentId);
                List<Customer> records = db.Customers.Where(x => x.Flag == 1).ToList();
                // customers holds the rows with a nonzero Flag and verifiedCustomers the rows with
                // Flag 0, and the response keys keep these variable names.
                List<VerifyCustomer> customers = db.VerifyCustomers.Where(x => x.DepartmentId == departmentId && x.Flag != 0).ToList();
                List<VerifyCustomer> verifiedCustomers = db.VerifyCustomers.Where(x => x.DepartmentId == departmentId && x.Flag == 0).ToList();
                List<EventList> eventList = db.EventLists.ToList();
                List<Event> eventRec = db.Events.ToList();
                foreach (var rec in records)
                {
                    // If a Settings row exists for this department and the customer's EventId, the
                    // department id is copied onto the customer; if not, DepartmentId keeps
                    // whatever it held.
                    var dept = db.Settings.FirstOrDefault(x => x.DepartmentId == departmentId && x.EventId == rec.EventId);
                    if (dept != null)
                    {
                        rec.DepartmentId = dept.DepartmentId;
                    }
                    var eventName = eventList.FirstOrDefault(x => x.Id == rec.EventId);
                    if (eventName != null)
                    {
                        rec.EventName = eventName.EventName;
                    }
                    var eventRecord = eventRec.FirstOrDefault(x => x.Id == rec.ReferenceId);
                    if (eventRecord != null)
                    {
                        rec.EventName = eventRecord.EventCategory;
                        rec.Place = eventRecord.EventPlaceDetails;
                        rec.AdditionalDetails = eventRecord.AdditionalDetails;
                        rec.FromDate = eventRecord.StartBookingDate;
                        rec.ToDate = eventRecord.EndBookingDate;
                    }
                    // Every row in all three loops gets the requested department's name, read with
                    // a fresh query each time.
                    var dptRec = db.DepartmentDetails.FirstOrDefault(x => x.Id == departmentId);
                    if (dptRec != null)
                    {
                        rec.DepartmentName = dptRec.DepartmentName;
                    }
                }
                foreach (var rec in customers)
                {
                    var customersRec = db.Customers.FirstOrDefault(x => x.Id == rec.CustomerId);
                    if (customersRec != null)
                    {
                        rec.CustomerName = customersRec.Name;
                        rec.EventName = customersRec.EventName;
                    }
                    // If no Customer matched, customersRec is null and this lambda throws as soon
                    // as Events has any row, so the action ends with code 1.
                    var eventRecord = eventRec.FirstOrDefault(x => x.Id == customersRec.ReferenceId);
                    if (eventRecord != null)
                    {

                        rec.Place = eventRecord.EventPlaceDetails;
                        rec.StartDate = eventRecord.StartBookingDate.Value.ToString("dd-MM-yyyy");
                        rec.EndDate = eventRecord.EndBookingDate.Value.ToString("dd-MM-yyyy");
                    }
                    var dptRec = db.DepartmentDetails.FirstOrDefault(x => x.Id == departmentId);
                    if (dptRec != null)
                    {
                        rec.DepartmentName = dptRec.DepartmentName;
                    }
                }
                foreach (var rec in verifiedCustomers)
                {
                    // Rows in this list get EventName from EventList by their own EventId; a
                    // matching Event below then replaces it with EventCategory.
                    var eventRecord = db.EventLists.FirstOrDefault(x => x.Id == rec.EventId);
                    if (eventRecord != null)
                    {
                        rec.EventName = eventRecord.EventName;
                    }
                    var customersRec = db.Customers.FirstOrDefault(x => x.Id == rec.CustomerId);
                    if (customersRec != null)
                    {
                        rec.CustomerName = customersRec.Name;
                    }
                    var evnt = eventRec.FirstOrDefault(x => x.Id == customersRec.ReferenceId);
                    Console.WriteLine("evp");

                    Console.WriteLine(evnt?.EventPlaceDetails);
                    if (evnt != null)
                    {
                        Console.WriteLine("evp2");
                        rec.Place = evnt.EventPlaceDetails;
                        rec.StartDate = evnt.StartBookingDate.Value.ToString("dd-MM-yyyy");
                        rec.EndDate = evnt.EndBookingDate.Value.ToString("dd-MM-yyyy");
                        rec.EventName = evnt.EventCategory;
                    }
                    var dptRec = db.DepartmentDetails.FirstOrDefault(x => x.Id == departmentId);
                    if (dptRec != null)
                    {
                        rec.DepartmentName = dptRec.DepartmentName;
                    }
                }
                return Json(new { code = 0, status = "success", records = records, customers = customers, verifiedCustomers = verifiedCustomers, department = selectRec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Registers a new event application from a caller who may be anonymous. Only the listed
        /// fields are copied from the posted model, so values such as Id, Flag, LetterFlag or
        /// UpdatedAt sent by the client are ignored and the new entity keeps its defaults for them.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult SaveCustomer(Customer model)
        {
            try
            {
                Customer rec = new Customer
                {
                    EventId = model.EventId,
                    ReferenceId = model.ReferenceId,
                    OrganizationUrl = model.OrganizationUrl,
                    Name = model.Name,
                    Address = model.Address,
                    EmailId = model.EmailId,
                    GovernmentId = model.GovernmentId,
                    MobileNo = model.MobileNo,
                    OrganizationMobileNo = model.OrganizationMobileNo,
                    IdProof = model.IdProof,
                    EventDetails = model.EventDetails,
                    Organization = model.Organization,
                    NoPeople = model.NoPeople,
                    EventTicket = model.EventTicket,
                    EventCharity = model.EventCharity,
                    TicketDetails = model.TicketDetails,
                    EnteranceFee = model.EnteranceFee,
                    LiquorLicence = model.LiquorLicence,
                    LiquorDetails = model.LiquorDetails,
                    Entertainment = model.Entertainment,
                    Food = model.Food,
                    FoodDetails = model.FoodDetails,
                    GSTNo = model.GSTNo,
                    Bins = model.Bins,
                    Barriers = model.Barriers,
                    BarrierDetails = model.BarrierDetails,
                    Risk = model.Risk,
                    Toilets = model.Toilets,
                    ToiletDetails = model.ToiletDetails,
                    LiveBands = model.LiveBands,
                    Rides = model.Rides,
                    Stalls = model.Stalls,
                    Staging = model.Staging,
                    HealthSafety = model.HealthSafety,
                    Route = model.Route,
                    Guidelines = model.Guidelines,
                    OrganizationPosition = model.OrganizationPosition,
                    ParkingArea = model.ParkingArea,
                    CoverLetter = model.CoverLetter,
                    AuthorisedSignature = model.AuthorisedSignature,
                    EventPlan = model.EventPlan,
                    CreatedAt = DateTime.Now,
                };
                // The row is saved before the welcome mail is prepared, so a mail failure cannot
                // undo the registration.
                db.Entry(rec).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();
                // SendRegistrationEmail logs and swallows its own exceptions, so the response
                // stays a success even when the mail cannot be built.
                SendRegistrationEmail(rec);

                return Json(new { code = 0, status = "success", record = rec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Records one department's decision on a forwarded application. The row must already exist
        /// for this customer and department (VerifyCustomer creates it); if it does not, code 3 is
        /// returned and nothing changes.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult VerifyCustomerApplication(VerifyCustomer model)
        {
            try
            {
                VerifyCustomer verifyRec = db.VerifyCustomers.FirstOrDefault(x => x.CustomerId == model.CustomerId && x.DepartmentId == model.DepartmentId);
                // The department is loaded before the existence check because both mail templates
                // need its DepartmentName; if no department matches, building either mail throws.
                DepartmentDetail dept = db.DepartmentDetails.FirstOrDefault(x => x.Id == model.DepartmentId);
                if (verifyRec == null)
                {
                    return Json(new { code = 3, status = "Customer data not Exists." });
                }
                verifyRec.Flag = model.Flag;
                verifyRec.VerifiedBy = model.VerifiedBy;
                verifyRec.VerifiedAt = DateTime.Now;
                verifyRec.NocCopy = model.NocCopy;
                verifyRec.Comments = model.Comments;

                // Flag 2 is handled as a rejection: the reason is stored, and the rejection
                // template is filled in and its send started before the row is saved.
                if (model.Flag == 2)
                {
                    verifyRec.Reason = model.Reason;
                    Customer customerRec = db.Customers.FirstOrDefault(x => x.Id == model.CustomerId);
                    string mailContent = "";
                    string path = Path.Combine(Server.MapPath("~/MailTemplates/DepartmentApplicationRejected-Template.html"));
                    using (StreamReader reader = new StreamReader(path))
                    {
                        mailContent = reader.ReadToEnd();
                    }
                    var name = customerRec.Name;
                    mailContent = mailContent.Replace("{{name}}", HttpUtility.HtmlEncode(name));
                    mailContent = mailContent.Replace("{{reason}}", model.Reason);
                    mailContent = mailContent.Replace("{{departmentName}}", dept.DepartmentName);
                    // Task.Run starts the send on a thread-pool thread and does not wait for it,
                    // so the response does not depend on delivery; EmailType is set on the shared
                    // DallefenEmail class just before each send.
                    Task.Run(() =>
                    {
                        DallefenEmail.EmailType = 2;
                        DallefenEmail.SendEmail(customerRec.EmailId, "DALLEFEN Application Status Details", mailContent);
                    });
                }

                db.Entry(verifyRec).State = System.Data.Entity.EntityState.Modified;

                db.SaveChanges();

                // Flag 1 is handled as an approval, after the VerifyCustomer row has been saved:
                // the matching CustomerDetail gets DepartmentFlag 1 and the approval mail is sent.
                // Any other Flag value only saves the row.
                if (model.Flag == 1)
                {
                    // If no CustomerDetail exists for this pair, the next assignment throws after
                    // the VerifyCustomer change is already saved, and the client sees code 1.
                    CustomerDetail custRec = db.CustomerDetails.FirstOrDefault(x => x.CustomerId == model.CustomerId && x.DepartmentId == model.DepartmentId);
                    custRec.DepartmentFlag = 1;
                    custRec.UpdatedAt = DateTime.Now;
                    db.Entry(custRec).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();

                    Customer customerRec = db.Customers.FirstOrDefault(x => x.Id == model.CustomerId);
                    string mailContent = "";
                    string path = Path.Combine(Server.MapPath("~/MailTemplates/DepartmentApplicationApproved-Template.html"));
                    using (StreamReader reader = new StreamReader(path))
                    {
                        mailContent = reader.ReadToEnd();
                    }
                    var name = customerRec.Name;
                    mailContent = mailContent.Replace("{{name}}", HttpUtility.HtmlEncode(name));
                    mailContent = mailContent.Replace("{{departmentName}}", dept.DepartmentName);
                    Task.Run(() =>
                    {
                        DallefenEmail.EmailType = 2;
                        DallefenEmail.SendEmail(customerRec.EmailId, "DALLEFEN Application Status Details", mailContent);
                    });
                }

                return Json(new { code = 0, status = "success", record = verifyRec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Forwards a customer's application to each department listed in model.DeptDetails, then
        /// moves the customer to stage 1.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult VerifyCustomer(Customer model)
        {
            try
            {
                // The authority mail is read and filled once, so every department receives the
                // same text.
                string mailContent = "";
                string serverPath = Path.Combine(Server.MapPath("~/MailTemplates/authority-template.html"));
                using (StreamReader reader = new StreamReader(serverPath))
                {
                    mailContent = reader.ReadToEnd();
                }
                string message = "Event has booked check and verify the application!";
                mailContent = mailContent.Replace("{{message}}", message);
                mailContent = mailContent.Replace("{{link}}", "https://portal.example");
                // The customer is checked only after the template is read, so a missing template
                // file fails with code 1 even for an unknown customer.
                Customer rec = db.Customers.FirstOrDefault(x => x.Id == model.Id);
                if (rec == null)
                {
                    return Json(new { code = 3, status = "Customer data does not Exists." });
                }
                else
                {
                    // For each department a CustomerDetail and a VerifyCustomer row are added and
                    // saved separately, and nothing checks for existing rows, so a repeated call
                    // adds another pair per department. If the loop fails partway, the departments
                    // already handled keep their rows while the customer's Flag stays unchanged.
                    for (int i = 0; i < model.DeptDetails.Count(); i++)
                    {
                        var row = model.DeptDetails[i];
                        CustomerDetail custRec = new CustomerDetail
                        {
                            CustomerId = model.Id,
                            DepartmentId = row.DepartmentId,
                            CreatedAt = DateTime.Now,
                        };
                        db.Entry(custRec).State = System.Data.Entity.EntityState.Added;
                        db.SaveChanges();
                        // The VerifyCustomer row takes the customer's ReferenceId as its EventId
                        // and stores the customer's email, which SendVerifiedEmail sends to; Flag
                        // is not set here.
                        VerifyCustomer vrec = new VerifyCustomer
                        {
                            EventId = rec.ReferenceId,
                            DepartmentId = row.DepartmentId,
                            CustomerId = model.Id,
                            CustomerEmail = rec.EmailId,
                        };
                        db.Entry(vrec).State = System.Data.Entity.EntityState.Added;
                        db.SaveChanges();
                        // deptRec is declared inside the loop, so each background send captures
                        // its own department; if it is null, reading EmailId throws inside that
                        // task and not in the action.
                        var deptRec = db.DepartmentDetails.FirstOrDefault(x => x.Id == row.DepartmentId);
                        Task.Run(() =>
                        {
                            DallefenEmail.EmailType = 2;
                            DallefenEmail.SendEmail(recipientEmail: deptRec.EmailId, "DALLEFEN Event Application", mailContent);
                        });
                    }
                }
                // Stage 1 is the stage that GetVerifiedCustomers lists for departments.
                rec.Flag = 1;
                rec.UpdatedAt = DateTime.Now;
                db.Entry(rec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return Json(new { code = 0, status = "success", record = rec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Builds the welcome mail for a new registration and starts its send in the background;
        /// any exception while reading or filling the template is logged and not rethrown.
        /// </summary>
        private void SendRegistrationEmail(Customer model)
        {
            try
            {
                string mailContent = "";
                string path = Path.Combine(Server.MapPath("~/MailTemplates/welcome-template.html"));
                using (StreamReader reader = new StreamReader(path))
                {
                    mailContent = reader.ReadToEnd();
                }
                // The salutation is Mr. only when the trimmed, lower-cased Name equals male, and
                // Ms. otherwise; the organization follows, then the name if it is not blank.
                // Example: Name Guest and Organization Arts Club give Ms. Arts Club Guest, which
                // is HTML-encoded before it is inserted.
                var name = model.Name.Trim().ToLower() == "male" ? "Mr. " : "Ms. ";
                name += model.Organization;
                if (model.Name != null && model.Name.Trim().Length > 0)
                {
                    name += " " + model.Name;
                }
                mailContent = mailContent.Replace("{{name}}", HttpUtility.HtmlEncode(name));
                mailContent = mailContent.Replace("{{link}}", "https://portal.example");
                Task.Run(() =>
                {
                    DallefenEmail.EmailType = 1;
                    DallefenEmail.SendEmail(recipientEmail: model.EmailId, "DALLEFEN Account verification", mailContent);
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Fills the application status template with a fixed message, the row's DepartmentName and
        /// the link placeholder, then sends it to the row's CustomerEmail with EmailType 3; errors
        /// while building the mail are logged and swallowed.
        /// </summary>
        private void SendVerifiedEmail(VerifyCustomer model)
        {
            try
            {
                string mailContent = "";
                string path = Path.Combine(Server.MapPath("~/MailTemplates/ApplicationStatus-template.html"));
                using (StreamReader reader = new StreamReader(path))
                {
                    mailContent = reader.ReadToEnd();
                }
                string name = "Your Applivation is approved by!";
                var depName = model.DepartmentName;

                mailContent = mailContent.Replace("{{message}}", name);
                mailContent = mailContent.Replace("{{departmentName}}", depName);
                mailContent = mailContent.Replace("{{link}}", "https://portal.example");
                Task.Run(() =>
                {
                    DallefenEmail.EmailType = 3;
                    DallefenEmail.SendEmail(model.CustomerEmail, "DALLEFEN Event Application", mailContent);
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }



        /// <summary>
        /// Soft-deletes a customer: the Customer row and its department rows stay in their tables,
        /// and only the Customer's Flag and UpdatedAt change.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult DeleteCustomer(int Id)
        {
            try
            {
                Customer rec = db.Customers.FirstOrDefault(x => x.Id == Id);
                if (rec == null)
                {
                    return Json(new { code = 3, status = "Customer data not Exists." });
                }
                rec.Flag = 4; // 0 is a new application; 4 is in no customer list
                rec.UpdatedAt = DateTime.Now;
                db.Entry(rec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return Json(new { code = 0, status = "success", record = rec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Gives the final approval: the customer moves to stage 2, the Event it references is also
        /// set to Flag 2, and the approval mail is sent.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult ApproveCustomerApplication(Customer model)
        {
            try
            {
                Customer customerRec = db.Customers.FirstOrDefault(x => x.Id == model.Id);
                if (customerRec == null)
                {
                    return Json(new { code = 3, status = "Customer data not Exists." });
                }
                // The template is read before anything changes, so a missing template file leaves
                // the customer untouched and answers code 1.
                string mailContent = "";
                string path = Path.Combine(Server.MapPath("~/MailTemplates/ApplicationApproved-Template.html"));
                using (StreamReader reader = new StreamReader(path))
                {
                    mailContent = reader.ReadToEnd();
                }
                var name = customerRec.Name;
                mailContent = mailContent.Replace("{{name}}", HttpUtility.HtmlEncode(name));
                customerRec.Flag = 2;
                customerRec.UpdatedAt = DateTime.Now;
                db.Entry(customerRec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                //update the events flag to 2
                Event eventRec = db.Events.FirstOrDefault(x => x.Id == customerRec.ReferenceId);
                // The customer change was already saved on its own; if no Event matches
                // ReferenceId, eventRec is null here, so the action answers code 1, the customer
                // stays approved and no mail is sent.
                eventRec.Flag = 2;
                db.Entry(eventRec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                // The mail is started only after both saves have succeeded.
                Task.Run(() =>
                {
                    DallefenEmail.EmailType = 2;
                    DallefenEmail.SendEmail(recipientEmail: customerRec.EmailId, "DALLEFEN Application Status Details", mailContent);
                });
                return Json(new { code = 0, status = "success", record = customerRec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Final rejection: the customer moves to stage 3 and the rejection mail is sent; unlike
        /// approval, the referenced Event is left unchanged.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult RejectCustomerApplication(Customer model)
        {
            try
            {
                Customer customerRec = db.Customers.FirstOrDefault(x => x.Id == model.Id);
                if (customerRec == null)
                {
                    return Json(new { code = 3, status = "Customer data not Exists." });
                }
                string mailContent = "";
                string path = Path.Combine(Server.MapPath("~/MailTemplates/ApplicationRejected-Template.html"));
                using (StreamReader reader = new StreamReader(path))
                {
                    mailContent = reader.ReadToEnd();
                }
                var name = customerRec.Name;
                mailContent = mailContent.Replace("{{name}}", HttpUtility.HtmlEncode(name));
                customerRec.Flag = 3;
                customerRec.UpdatedAt = DateTime.Now;
                db.Entry(customerRec).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                // The send starts only after the save, so a failed save means no mail is sent.
                Task.Run(() =>
                {
                    DallefenEmail.EmailType = 2;
                    DallefenEmail.SendEmail(recipientEmail: customerRec.EmailId, "DALLEFEN Application Status Details", mailContent);
                });
                return Json(new { code = 0, status = "success", record = customerRec });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Returns the Event with the highest Id, or null in eventrecord when the table is empty;
        /// anonymous callers can read it too.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult GetReferId()
        {
            try
            {
                Event eventRecord = db.Events.OrderByDescending(x => x.Id).FirstOrDefault();
                return Json(new { code = 0, status = "success", eventrecord = eventRecord });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }

        /// <summary>
        /// Stores a venue proposed by a customer and links it to an event: first an EventPlace row
        /// marked CreatedBy Customer with Flag 1, then an EventListDetails row pairing
        /// model.EventId with the same place name.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult SaveEventPlace(EventPlace model)
        {
            try
            {
                EventPlace rec = new EventPlace
                {
                    Place = model.Place,
                    Image = model.Image,
                    Capacity = model.Capacity,
                    Description = model.Description,
                    CreatedBy = "Customer",
                    Flag = 1,
                    CreatedAt = DateTime.Now,
                };
                db.Entry(rec).State = System.Data.Entity.EntityState.Added;
                // The two inserts are saved separately, so if the second one fails, the EventPlace
                // row stays and the answer is code 1.
                db.SaveChanges();

                EventListDetails eve = new EventListDetails
                {

                    EventId = model.EventId,
                    Place = model.Place,
                    CreatedAt = DateTime.Now,
                    Flag = 1,

                };
                db.Entry(eve).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();
                return Json(new { code = 0, status = "success", rec = rec, eve = eve });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
                return Json(new { code = 1, status = ex.Message });
            }
        }
    }
}
