/*
 * Exercises the admin API of the running site. Each test makes its own rows with Unique names and
 * calls an ApiAdmin endpoint with the admin token that Post adds. It then checks the JSON reply,
 * the tables through Sql, and the sent mail through Mail. SaveAdmin is the common first step, and
 * later calls depend on the Id it answers.
 */
using System.Linq;
using Xunit;
using static Dallefen.Tests.Site;

namespace Dallefen.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// Saves an admin through the API with the password "first" and answers the Id from the
        /// reply's data. It fails the test unless status is 0.
        /// </summary>
        static int SaveAdmin(string name)
        {
            var reply = Post("ApiAdmin/SaveAdmin", $"FirstName={name}&MobileNumber=555&Role=ADMIN&DepartmentId=0&EmailID={name}@example.com&UserName={name}&Password=first");
            Assert.Equal(0, (int)reply["status"]);
            return (int)reply["data"]["Id"];
        }

        [Fact]
        public void SaveAdminStoresAnAdminThatSignsInAndMailsItsLogin()
        {
            string name = Unique("adm");
            int id = SaveAdmin(name);
            // The WHERE clause also requires a hash equal to SHA2 of "first", so a wrong hash
            // yields empty output instead of a row. The expected row has Flag 2 and a NULL plain
            // Password column.
            Assert.Equal("2\tNULL", Sql($"SELECT Flag, Password FROM dallefen_users WHERE Id={id} AND PasswordHash=SHA2('first', 256)"));
            // Mail polls the mail log for a message to this address whose subject or decoded body
            // holds the text. Here the body carries the user name and the plain password.
            Mail($"{name}@example.com", $"Dear {name},</p>\n<p>Your DALLEFEN admin login details:</p>\n<p>User name: {name}<br>Password: first");
            Login(name, "first");
            var admin = Post("ApiAdmin/GetAdmins")["data"].AsArray().Single(a => (int)a["Id"] == id);
            // GetAdmins must leave out both the Password and PasswordHash fields.
            Assert.Null(admin["Password"]);
            Assert.Null(admin["PasswordHash"]);
        }

        [Fact]
        public void UpdateAdminStoresTheNewDetailsAndMailsThem()
        {
            // Two fresh names, so the update moves UserName to a name that no other row holds.
            string name = Unique("adm"), renamed = Unique("adm");
            int id = SaveAdmin(name);
            // UpdateAdmin reads Name, MobileNo and EmailId, not the field names SaveAdmin uses.
            // The next check shows they land in FirstName, MobileNumber and UserName.
            var reply = Post("ApiAdmin/UpdateAdmin", $"Id={id}&Name=Renamed&MobileNo=777&Role=ADMIN&EmailId={renamed}@example.com&UserName={renamed}&Password=second");
            Assert.Equal(0, (int)reply["status"]);
            Assert.Equal($"Renamed\t777\t{renamed}", Sql($"SELECT FirstName, MobileNumber, UserName FROM dallefen_users WHERE Id={id}"));
            Mail($"{renamed}@example.com", $"User name: {renamed}<br>Password: second");
            // A second update without Password still answers 0. The login after it proves that
            // "second" survived this update.
            Assert.Equal(0, (int)Post("ApiAdmin/UpdateAdmin", $"Id={id}&Name=Renamed&Role=ADMIN&EmailId={renamed}@example.com&UserName={renamed}")["status"]);
            Login(renamed, "second");
            // An Id with no row answers status 3.
            Assert.Equal(3, (int)Post("ApiAdmin/UpdateAdmin", "Id=999999")["status"]);
        }

        [Fact]
        public void DeleteAdminRemovesItAndMailsTheAdmin()
        {
            string name = Unique("adm");
            int id = SaveAdmin(name);
            Assert.Equal(0, (int)Post("ApiAdmin/DeleteAdmin", $"Id={id}")["status"]);
            Assert.DoesNotContain(Post("ApiAdmin/GetAdmins")["data"].AsArray(), a => (int)a["Id"] == id);
            Mail($"{name}@example.com", $"Dear {name},</p>\n<p>Your DALLEFEN login has been removed.");
            Assert.Equal(3, (int)Post("ApiAdmin/DeleteAdmin", "Id=999999")["status"]);
        }

        [Fact]
        public void GetDepartmentListsActiveDepartments()
        {
            // Department inserts with Flag 1, and the second row is inserted with Flag 0, so only
            // the first may be listed.
            int active = Department(Unique("dep")), deleted = Insert("dallefen_department_details", "DepartmentName='gone', Flag=0");
            var ids = Post("ApiAdmin/GetDepartment")["data"].AsArray().Select(d => (int)d["Id"]).ToList();
            Assert.Contains(active, ids);
            Assert.DoesNotContain(deleted, ids);
        }

        [Fact]
        public void SaveNewsIsTheLatestInGetNews()
        {
            string news = Unique("news");
            var saved = Post("ApiAdmin/SaveNews", $"News={news}&CreatedBy=admin")["data"];
            Assert.Equal(1, (int)saved["Flag"]);
            // A null token: GetNews must answer without sign-in. newRec holds the latest news, so
            // this check relies on the tests running one at a time.
            var reply = Post("ApiAdmin/GetNews", "", null);
            Assert.Equal(news, (string)reply["newRec"]["News"]);
            Assert.Contains(reply["data"].AsArray(), n => (string)n["News"] == news);
        }

        [Fact]
        public void SaveMeetingAddsADetailPerDepartmentAndMailsEach()
        {
            string customer = Unique("cust"), police = Unique("police"), fire = Unique("fire");
            int customerId = Customer(customer), policeId = Department(police), fireId = Department(fire);
            // Two DeptDetails entries in indexed form-binding style should become two
            // meeting_details rows in form order. The customer and each department then get a mail
            // naming the times and the place.
            var reply = Post("ApiAdmin/SaveMeeting", $"CustomerId={customerId}&MeetingDate=2027-03-01&StartTime=10:00:00&EndTime=11:30:00&Place=Hall&PurposeOfMeeting=Plan"
                + $"&DeptDetails[0].DepartmentId={policeId}&DeptDetails[1].DepartmentId={fireId}");
            int id = (int)reply["data"]["Id"];
            Assert.Equal($"{policeId}\n{fireId}", Sql($"SELECT DepartmentId FROM dallefen_meeting_details WHERE MeetingId={id} ORDER BY Id"));
            foreach (string to in new[] { police, fire, customer })
                Mail($"{to}@example.com", "From 10:00:00 to 11:30:00<br>Place: Hall");
            // GetMeetings joins the customer, so each meeting carries the customer's name.
            Assert.Equal(customer, (string)Post("ApiAdmin/GetMeetings")["data"].AsArray().Single(m => (int)m["Id"] == id)["CustomerName"]);
        }
    }
}
