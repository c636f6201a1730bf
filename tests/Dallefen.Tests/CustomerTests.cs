/*
 * Walks a customer's event application through the running site. Application inserts a booked
 * event and a customer who refers to it. VerifyCustomer sends the application to departments, each
 * department approves or rejects it through VerifyCustomerApplication, and the admin approves or
 * rejects the whole. In these tests, customer Flag 0 is an open application, 1 follows
 * VerifyCustomer, 2 is approval and 3 is rejection. Several tests set the flag directly through
 * Application's flags argument to skip earlier steps. Results are read from the reply, from tables
 * through Sql and from mails through Mail.
 */
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Xunit;
using static Dallefen.Tests.Site;

namespace Dallefen.Tests
{
    public class CustomerTests
    {
        // A booked event and a customer who applies for it; answers (customer Id, event Id).
        static (int, int) Application(string name, string flags = "Flag=0")
        {
            // The event's booking dates come back from GetCustomers as StartDate and EndDate. Its
            // place is the name plus " park", which later checks look for.
            int eventId = Insert("dallefen_events", $"EventCategory='Concert', EventPlaceDetails='{name} park', StartBookingDate='2027-05-01', EndBookingDate='2027-05-02', Flag=1");
            return (Customer(name, $"ReferenceId={eventId}, {flags}"), eventId);
        }

        /// <summary>
        /// Answers the row with that Id, or null when it is absent, so a test can assert that a
        /// customer is left out of a list.
        /// </summary>
        static JsonNode Find(JsonNode list, int id) => list.AsArray().SingleOrDefault(r => (int)r["Id"] == id);

        /// <summary>
        /// Appends one indexed DeptDetails pair per department. For departments 11 and 12 the form
        /// ends with "&amp;DeptDetails[0].DepartmentId=11&amp;DeptDetails[1].DepartmentId=12". With
        /// no departments, only the Id is sent.
        /// </summary>
        static JsonNode Verify(int customer, params int[] departments) =>
            Post("ApiCustomer/VerifyCustomer", $"Id={customer}" + string.Concat(departments.Select((d, i) => $"&DeptDetails[{i}].DepartmentId={d}")));

        [Fact]
        public void SaveCustomerStoresTheApplicationAndWelcomesTheCustomer()
        {
            string name = Unique("cust");
            // A null token: SaveCustomer must work without sign-in. Its reply uses "code" and
            // "record", not the "status" and "data" of the admin API.
            var reply = Post("ApiCustomer/SaveCustomer", $"Name={name}&Organization=Acme&EmailId={name}@example.com&MobileNo=555&OrganizationMobileNo=777&EventId=3&ReferenceId=4&NoPeople=120", null);
            Assert.Equal(0, (int)reply["code"]);
            Assert.Equal("Acme\t555\t777\t4\t120", Sql($"SELECT Organization, MobileNo, OrganizationMobileNo, ReferenceId, NoPeople FROM dallefen_customers WHERE Id={reply["record"]["Id"]}"));
            // The greeting puts "Ms." and the organization before the name.
            Mail($"{name}@example.com", $"Dear Ms. Acme {name},");
            string other = Unique("cust");
            // The same save sent as JSON, with markup in the name. The mail check after it expects
            // the angle brackets HTML-encoded in the greeting.
            Send("ApiCustomer/SaveCustomer", $"{{\"Name\":\"<b>{other}</b>\",\"Organization\":\"Acme\",\"EmailId\":\"{other}@example.com\"}}", null, "application/json");
            Mail($"{other}@example.com", $"Dear Ms. Acme &lt;b&gt;{other}&lt;/b&gt;,");
        }

        [Fact]
        public void VerifyCustomerSendsTheApplicationToEachDepartment()
        {
            string name = Unique("cust"), police = Unique("police"), fire = Unique("fire");
            var (customer, eventId) = Application(name);
            int policeId = Department(police), fireId = Department(fire);
            // VerifyCustomer sets the customer to Flag 1. For each department, in form order, it
            // writes one customer_details row and one verify_customers row, each starting at 0 and
            // carrying the event Id and the customer's email.
            Assert.Equal(1, (int)Verify(customer, policeId, fireId)["record"]["Flag"]);
            Assert.Equal("1", Sql($"SELECT Flag FROM dallefen_customers WHERE Id={customer}"));
            Assert.Equal($"{policeId}\t0\n{fireId}\t0", Sql($"SELECT DepartmentId, DepartmentFlag FROM dallefen_customer_details WHERE CustomerId={customer} ORDER BY Id"));
            Assert.Equal($"{eventId}\t{policeId}\t0\t{name}@example.com\n{eventId}\t{fireId}\t0\t{name}@example.com",
                Sql($"SELECT EventId, DepartmentId, Flag, CustomerEmail FROM dallefen_verify_customers WHERE CustomerId={customer} ORDER BY Id"));
            foreach (string department in new[] { police, fire })
                Mail($"{department}@example.com", "Event has booked check and verify the application!");
            // An unknown customer answers code 3.
            Assert.Equal(3, (int)Verify(999999, policeId)["code"]);
        }

        [Fact]
        public void DepartmentsApproveOrRejectAndTheCustomerIsTold()
        {
            string name = Unique("cust"), police = Unique("police"), fire = Unique("fire");
            var (customer, _) = Application(name);
            int policeId = Department(police), fireId = Department(fire);
            Verify(customer, policeId, fireId);
            // Flag=1 is an approval by the police department: its DepartmentFlag becomes 1, and
            // the customer is mailed the department's name.
            var approved = Post("ApiCustomer/VerifyCustomerApplication", $"CustomerId={customer}&DepartmentId={policeId}&Flag=1&VerifiedBy=officer");
            Assert.Equal(0, (int)approved["code"]);
            Assert.Equal("1", Sql($"SELECT DepartmentFlag FROM dallefen_customer_details WHERE CustomerId={customer} AND DepartmentId={policeId}"));
            Mail($"{name}@example.com", $"Dear {name},</p>\n<p>The {police} department has approved");
            // Flag=2 with a Reason is a rejection. The reason is stored on the verify_customers
            // row and quoted in the mail to the customer.
            Post("ApiCustomer/VerifyCustomerApplication", $"CustomerId={customer}&DepartmentId={fireId}&Flag=2&Reason=NoExits");
            Assert.Equal("2\tNoExits", Sql($"SELECT Flag, Reason FROM dallefen_verify_customers WHERE CustomerId={customer} AND DepartmentId={fireId}"));
            Mail($"{name}@example.com", $"The {fire} department has rejected your application.</p>\n<p>Reason: NoExits");
            // An unknown customer answers code 3 even with a real department.
            Assert.Equal(3, (int)Post("ApiCustomer/VerifyCustomerApplication", $"CustomerId=999999&DepartmentId={fireId}&Flag=1")["code"]);
        }

        [Fact]
        public void CustomerListsFollowTheApplicationFlagsWithTheirEvent()
        {
            var (open, _) = Application(Unique("cust"));
            // Flags set at insert decide the lists. Of these three customers, GetCustomers shows
            // only Flag 0, GetCustomers2 shows Flag 2 but not Flag 3, and GetApprovedCustomers
            // shows Flag 2 but not Flag 0.
            var (approved, _) = Application(Unique("cust"), "Flag=2");
            var (rejected, _) = Application(Unique("cust"), "Flag=3");
            var reply = Post("ApiCustomer/GetCustomers");
            var record = Find(reply["records"], open);
            // EventName, StartDate and EndDate come from the joined event row. The dates are
            // formatted day-month-year with dashes.
            Assert.Equal("Concert\t01-05-2027\t02-05-2027", $"{record["EventName"]}\t{record["StartDate"]}\t{record["EndDate"]}");
            Assert.Null(Find(reply["records"], approved));
            var all = Post("ApiCustomer/GetCustomers2")["records"];
            Assert.NotNull(Find(all, approved));
            Assert.Null(Find(all, rejected));
            var approvedList = Post("ApiCustomer/GetApprovedCustomers")["records"];
            Assert.EndsWith(" park", (string)Find(approvedList, approved)["Place"]);
            Assert.Null(Find(approvedList, open));
        }

        [Fact]
        public void AdminApprovesOrRejectsTheApplication()
        {
            string name = Unique("cust"), other = Unique("cust");
            var (customer, eventId) = Application(name, "Flag=1");
            // Approval moves both the customer and its event to Flag 2, as the join on the next
            // line checks.
            Assert.Equal(2, (int)Post("ApiCustomer/ApproveCustomerApplication", $"Id={customer}")["record"]["Flag"]);
            Assert.Equal("2\t2", Sql($"SELECT c.Flag, e.Flag FROM dallefen_customers c JOIN dallefen_events e ON e.Id={eventId} WHERE c.Id={customer}"));
            Mail($"{name}@example.com", "Your event application has been approved.");
            var (rejected, _) = Application(other, "Flag=1");
            // Rejection moves only the customer, to Flag 3.
            Assert.Equal(0, (int)Post("ApiCustomer/RejectCustomerApplication", $"Id={rejected}")["code"]);
            Assert.Equal("3", Sql($"SELECT Flag FROM dallefen_customers WHERE Id={rejected}"));
            Mail($"{other}@example.com", "Your event application has been rejected.");
            Assert.Equal(3, (int)Post("ApiCustomer/ApproveCustomerApplication", "Id=999999")["code"]);
            Assert.Equal(3, (int)Post("ApiCustomer/RejectCustomerApplication", "Id=999999")["code"]);
        }

        [Fact]
        public void PermissionLetterIsListedAndItsDetailsFound()
        {
            string name = Unique("cust");
            var (customer, _) = Application(name, "Flag=2");
            // A USER login tied to the customer. GetLetterDetails finds the letter through this
            // UserName, and its reply's user carries the CustomerId.
            Insert("dallefen_users", $"Role='USER', CustomerId={customer}, UserName='{name}', Flag=1");
            // SendPermissionLetter sets LetterFlag to 1, and the customer then appears in the
            // letters list of GetCustomers.
            Assert.Equal(1, (int)Post("ApiCustomer/SendPermissionLetter", $"CustomerId={customer}")["record"]["LetterFlag"]);
            Assert.NotNull(Find(Post("ApiCustomer/GetCustomers")["letters"], customer));
            // Send without a token: GetLetterDetails must refuse with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, Send("ApiCustomer/GetLetterDetails", $"Username={name}").StatusCode);
            var letter = Post("ApiCustomer/GetLetterDetails", $"Username={name}");
            Assert.Equal($"{name} park", (string)letter["records"]["Place"]);
            Assert.Equal(customer, (int)letter["user"]["CustomerId"]);
        }

        [Fact]
        public void StatusChecksNameEachDepartment()
        {
            var (customer, _) = Application(Unique("cust"));
            string police = Unique("police"), fire = Unique("fire");
            int policeId = Department(police), fireId = Department(fire);
            Verify(customer, policeId, fireId);
            Post("ApiCustomer/VerifyCustomerApplication", $"CustomerId={customer}&DepartmentId={fireId}&Flag=2&Reason=No");
            // Even with EventId 0, records lists each department in verify order. "approved" holds
            // only the fire row, the one given Flag 2 just before.
            var status = Post("ApiCustomer/CheckCustomerStatus", $"CustomerId={customer}&EventId=0");
            Assert.Equal(new[] { police, fire }, status["records"].AsArray().Select(r => (string)r["DepartmentName"]));
            Assert.Equal(fire, (string)status["approved"].AsArray().Single()["DepartmentName"]);
            // "all" holds only the asked department, while "records" holds the rows of both
            // departments.
            var image = Post("ApiCustomer/CheckImageStatus", $"CustomerId={customer}&DepartmentId={policeId}");
            Assert.Equal(police, (string)image["all"].AsArray().Single()["DepartmentName"]);
            Assert.Equal(2, image["records"].AsArray().Count);
        }

        [Fact]
        public void GetVerifiedCustomersSplitsADepartmentsApplications()
        {
            string name = Unique("cust"), police = Unique("police");
            var (customer, _) = Application(name);
            int policeId = Department(police);
            Verify(customer, policeId);
            // Before the department acts, the customer appears in records and in
            // verifiedCustomers, and customers is empty. After Flag=1 it moves to customers,
            // carrying the event place.
            var reply = Post("ApiCustomer/GetVerifiedCustomers", $"departmentId={policeId}");
            Assert.Equal(police, (string)Find(reply["records"], customer)["DepartmentName"]);
            Assert.Equal(name, (string)reply["verifiedCustomers"].AsArray().Single()["CustomerName"]);
            Assert.Empty(reply["customers"].AsArray());
            Post("ApiCustomer/VerifyCustomerApplication", $"CustomerId={customer}&DepartmentId={policeId}&Flag=1");
            reply = Post("ApiCustomer/GetVerifiedCustomers", $"departmentId={policeId}");
            Assert.Equal($"{name} park", (string)reply["customers"].AsArray().Single()["Place"]);
            Assert.Empty(reply["verifiedCustomers"].AsArray());
        }

        [Fact]
        public void DeletedCustomerLeavesTheCustomerLists()
        {
            var (customer, _) = Application(Unique("cust"));
            // Deleting drops the customer from both lists, and an unknown Id answers code 3.
            Assert.Equal(0, (int)Post("ApiCustomer/DeleteCustomer", $"Id={customer}")["code"]);
            Assert.Null(Find(Post("ApiCustomer/GetCustomers")["records"], customer));
            Assert.Null(Find(Post("ApiCustomer/GetCustomers2")["records"], customer));
            Assert.Equal(3, (int)Post("ApiCustomer/DeleteCustomer", "Id=999999")["code"]);
        }

        [Fact]
        public void CustomerSavesAPlaceForAnEvent()
        {
            string place = Unique("place");
            // A null token. One call writes a place row marked as created by Customer and an
            // event_lists_details row tying the place to EventId 7. The reply answers them as rec
            // and eve.
            var reply = Post("ApiCustomer/SaveEventPlace", $"Place={place}&Capacity=300&Description=Lawn&EventId=7", null);
            Assert.Equal("Customer\t300\t1", Sql($"SELECT CreatedBy, Capacity, Flag FROM dallefen_place WHERE Id={reply["rec"]["Id"]}"));
            Assert.Equal($"7\t{place}\t1", Sql($"SELECT EventId, Place, Flag FROM dallefen_event_lists_details WHERE Id={reply["eve"]["Id"]}"));
        }
    }
}
