/*
 * Drives the user endpoints of a running site over HTTP and checks the JSON replies, the database
 * rows and the mail and log output they leave behind. The helpers come from the static Site class:
 * Post parses a JSON reply, Send exposes the raw status code, Sql and Insert read and seed tables,
 * and Mail and WaitForLog check what was sent. Names come from Unique, so each test works only on
 * rows it created.
 */
using System.Linq;
using System.Net;
using Xunit;
using static Dallefen.Tests.Site;

namespace Dallefen.Tests
{
    public class UserTests
    {
        /// <summary>
        /// Creates a user with password "first" plus extra. Extra lands at the end of the form, so
        /// callers can append fields such as "&amp;SendSMS=1". Fails unless the status is 0, then
        /// returns the new Id.
        /// </summary>
        static int SaveUser(string name, string extra = "")
        {
            var reply = Post("ApiUser/SaveUser", $"CustomerId=0&Role=USER&MobileNumber=98765&EmailID={name}@example.com&UserName={name}&Password=first{extra}");
            Assert.Equal(0, (int)reply["status"]);
            return (int)reply["usersdata"]["Id"];
        }

        [Fact]
        public void LoginGivesATokenThatOpensAuthorizeActions()
        {
            // With no token, or a malformed one, the request is refused; only the shared Token
            // opens it.
            Assert.Equal(HttpStatusCode.Unauthorized, Send("ApiUser/GetUsers", "").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Send("ApiUser/GetUsers", "", "not-a-token").StatusCode);
            Assert.Equal(HttpStatusCode.OK, Send("ApiUser/GetUsers", "", Token).StatusCode);
            // A null token sends the login unauthenticated; status 1 with this fixed message means
            // the credentials were rejected.
            var wrong = Post("ApiUser/Login", "username=nobody&password=wrong", null);
            Assert.Equal(1, (int)wrong["status"]);
            Assert.Equal("Invalid Username / Password", (string)wrong["message"]);
        }

        [Fact]
        public void GetUsersFillsFirstNameFromTheCustomer()
        {
            string name = Unique("cust");
            int customer = Customer(name);
            string active = Unique("user"), inactive = Unique("user");
            // Two users of one customer: only the active one (Flag=1) may be listed, with
            // FirstName taken from the customer name and no password columns.
            Insert("dallefen_users", $"Role='USER', CustomerId={customer}, UserName='{active}', Password='pw', PasswordHash=SHA2('pw', 256), Flag=1");
            Insert("dallefen_users", $"Role='USER', CustomerId={customer}, UserName='{inactive}', Flag=0");
            var users = Post("ApiUser/GetUsers")["usersdata"].AsArray();
            var user = users.Single(u => (string)u["UserName"] == active);
            Assert.Equal(name, (string)user["FirstName"]);
            Assert.Null(user["Password"]);
            Assert.Null(user["PasswordHash"]);
            Assert.DoesNotContain(users, u => (string)u["UserName"] == inactive);
        }

        [Fact]
        public void SaveUserStoresTheHashAndSendsLoginDetails()
        {
            string name = Unique("user");
            int id = SaveUser(name);
            // Sql joins columns with a tab, so this requires Flag 1, a NULL plain Password and a
            // PasswordHash equal to SHA-256 of "first".
            Assert.Equal("1\tNULL", Sql($"SELECT Flag, Password FROM dallefen_users WHERE Id={id} AND PasswordHash=SHA2('first', 256)"));
            Mail($"{name}@example.com", $"User name: {name}<br>Password: first");
            // Three in a row: a gateway reply left open would hold a connection and hang the third.
            foreach (string texted in new[] { Unique("user"), Unique("user"), Unique("user") })
            {
                SaveUser(texted, "&SendSMS=1");
                Assert.Contains($"+9198765\tTourism Office", WaitForLog("sms.log", $"UserName:{texted}, Password: first"));
                // The logged gateway request must not carry the user name in URL-encoded form.
                Assert.DoesNotContain($"UserName%3a{texted}", WaitForLog("sms-gateway.log", "/api/v2/SendSMS"));
                Mail($"{texted}@example.com", "Password: first");
                Login(texted, "first");
            }
            // The first user was saved without SendSMS, so no SMS entry may name it.
            Assert.DoesNotContain($"UserName:{name},", WaitForLog("sms.log", "Tourism Office"));
        }

        [Fact]
        public void UpdateUserChangesThePasswordThatSignsIn()
        {
            string name = Unique("user");
            int id = SaveUser(name);
            var reply = Post("ApiUser/UpdateUser", $"Id={id}&CustomerId=0&UserName={name}&Password=second&Role=USER&Flag=1");
            Assert.Equal(0, (int)reply["status"]);
            // An update without Password still succeeds, and the login below shows it kept
            // "second".
            Assert.Equal(0, (int)Post("ApiUser/UpdateUser", $"Id={id}&CustomerId=0&UserName={name}&Role=USER&Flag=1")["status"]);
            string token = Login(name, "second");
            Assert.Equal(1, (int)Post("ApiUser/Login", $"username={name}&password=first", null)["status"]);
            // Status 3 answers an Id that matches no user.
            Assert.Equal(3, (int)Post("ApiUser/UpdateUser", "Id=999999&UserName=x&Password=x")["status"]);
            // A user may not change an account, nor make one an admin.
            Assert.Equal(HttpStatusCode.Unauthorized, Send("ApiUser/UpdateUser", $"Id={id}&UserName={name}&Role=ADMIN&Flag=1", token).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Send("ApiAdmin/SaveAdmin", $"UserName={Unique("adm")}&Password=x&Role=ADMIN", token).StatusCode);
            // The rejected calls left the role unchanged.
            Assert.Equal("USER", Sql($"SELECT Role FROM dallefen_users WHERE Id={id}"));
        }

        [Fact]
        public void DeletedUserCannotSignIn()
        {
            string name = Unique("user");
            int id = SaveUser(name);
            Assert.Equal(0, (int)Post("ApiUser/DeleteUser", $"Id={id}")["status"]);
            // Deletion only clears Flag; the row stays, yet login fails.
            Assert.Equal("0", Sql($"SELECT Flag FROM dallefen_users WHERE Id={id}"));
            Assert.Equal(1, (int)Post("ApiUser/Login", $"username={name}&password=first", null)["status"]);
            Assert.Equal(3, (int)Post("ApiUser/DeleteUser", "Id=999999")["status"]);
        }

        [Fact]
        public void SearchUserFindsCustomersWhoseIdContainsTheText()
        {
            int id = Customer(Unique("cust"));
            // The padded value must still find the customer.
            var found = Post("ApiUser/SearchUser", $"CustomerId= {id} ")["data"].AsArray();
            Assert.Contains(found, c => (int)c["Id"] == id);
            Assert.All(found, c => Assert.Contains(id.ToString(), ((int)c["Id"]).ToString()));
            // Searching for only the last digit, e.g. "4" for id 1234, still finds it, so matching
            // is by substring.
            Assert.Contains(Post("ApiUser/SearchUser", $"CustomerId={id % 10}")["data"].AsArray(), c => (int)c["Id"] == id);
        }
    }
}
