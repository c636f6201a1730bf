using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

// The tests read rows that other tests insert (the latest booking, the active departments), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dallefen.Tests
{
    // Calls the running site (scripts/start.sh) as its pages do, and reads MariaDB and the stand-ins' logs.
    public static class Site
    {
        static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:6040/") };
        static readonly string Run = Path.Combine(Root(), ".run");
        /// <summary>
        /// The admin is created and signed in once per run, on first use, and every Post shares its
        /// token. The site must find the same SHA-256 hash.
        /// </summary>
        static readonly Lazy<string> AdminToken = new Lazy<string>(() =>
        {
            string name = Unique("admin");
            Insert("dallefen_users", $"FirstName='Test Admin', Role='ADMIN', UserName='{name}', PasswordHash=SHA2('secret', 256), Flag=2");
            return Login(name, "secret");
        });
        static int counter;

        public static string Token => AdminToken.Value;

        /// <summary>
        /// Ticks modulo 100000000 followed by an ever-rising counter, e.g. "adm" + 12345678 + 7
        /// gives "adm123456787", keeps names apart within a run and across runs.
        /// </summary>
        public static string Unique(string prefix) => prefix + DateTime.Now.Ticks % 100000000 + Interlocked.Increment(ref counter);

        public static HttpResponseMessage Send(string path, string form, string token = null, string type = "application/x-www-form-urlencoded")
        {
            // A null form sends a GET; any other form sends a POST.
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, path);
            if (form != null)
                request.Content = new StringContent(form, Encoding.UTF8, type);
            if (token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return Http.Send(request);
        }

        // POSTs the form ("a=1&b=2") with the admin's bearer token, or the one given, and answers the JSON reply.
        public static JsonNode Post(string path, string form = "", string token = "admin")
        {
            // "admin" is a marker for Site's own admin token. Null sends no Authorization header.
            var response = Send(path, form, token == "admin" ? Token : token);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
        }

        public static string Login(string username, string password)
        {
            var reply = Post("ApiUser/Login", $"username={username}&password={password}", null);
            Assert.Equal(0, (int)reply["status"]);
            return (string)reply["authToken"]["access_token"];
        }

        public static string Sql(string query)
        {
            // -N -B drops column headers and prints columns tab-separated and rows
            // newline-separated, which is why expected results use \t and \n.
            var mysql = Process.Start(new ProcessStartInfo("mysql", new[] { "-N", "-B", "dallefen", "-e", query }) { RedirectStandardOutput = true });
            string output = mysql.StandardOutput.ReadToEnd().Trim();
            mysql.WaitForExit();
            Assert.Equal(0, mysql.ExitCode);
            return output;
        }

        // Inserts a row ("Col='x', Other=1") and answers its Id.
        public static int Insert(string table, string values) =>
            int.Parse(Sql($"INSERT INTO {table} SET {values}; SELECT LAST_INSERT_ID()"));

        public static int Customer(string name, string values = "Flag=0") =>
            Insert("dallefen_customers", $"Name='{name}', EmailId='{name}@example.com', {values}");

        public static int Department(string name) =>
            Insert("dallefen_department_details", $"DepartmentName='{name}', EmailId='{name}@example.com', Flag=1");

        // Waits for the stand-in's log (mail.log or sms.log) to hold a text, and answers the log.
        public static string WaitForLog(string file, string text)
        {
            string log = "";
            // Polls up to 100 times, 100 ms apart, about ten seconds in all.
            for (int i = 0; i < 100 && !log.Contains(text); i++, Thread.Sleep(100))
                log = File.Exists(Path.Combine(Run, file)) ? File.ReadAllText(Path.Combine(Run, file)) : "";
            Assert.Contains(text, log);
            return log;
        }

        // Waits for a mail to the address whose subject or decoded body holds the text, and answers them.
        public static string Mail(string to, string text)
        {
            string found = null;
            for (int i = 0; i < 100 && found == null; i++, Thread.Sleep(100))
            {
                string log = File.Exists(Path.Combine(Run, "mail.log")) ? File.ReadAllText(Path.Combine(Run, "mail.log")) : "";
                // Only messages that reached "END MESSAGE" are decoded, so a half-written mail is
                // skipped until the next poll.
                found = log.Split("MESSAGE FOLLOWS").Where(m => m.Contains($"b'To: {to}'") && m.Contains("END MESSAGE")).Select(Decode).FirstOrDefault(m => m.Contains(text));
            }
            Assert.True(found != null, $"no mail to {to} holds {text}");
            return found;
        }

        static string Decode(string message)
        {
            // Keeps lines written as b'...' without the b' and the closing quote. The first empty
            // line ends the headers, and the rest is the base64 body.
            var lines = message.Split('\n').Where(l => l.StartsWith("b'")).Select(l => l.Substring(2, l.Length - 3)).ToList();
            string body = string.Concat(lines.Skip(lines.IndexOf("") + 1));
            return lines.First(l => l.StartsWith("Subject:")) + "\n" + Encoding.UTF8.GetString(Convert.FromBase64String(body));
        }

        public static string Root()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the build output until a folder holds db/schema.sql.
            while (!File.Exists(Path.Combine(dir, "db", "schema.sql")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
