using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace Dallefen.Tests
{
    // Calls the running site (scripts/start.sh) as its pages do, and reads MariaDB and the stand-ins' logs.
    public static class Site
    {
        public const string Url = "http://127.0.0.1:6040/";
        static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri(Url) };
        static readonly string Run = Path.Combine(Root(), ".run");
        static readonly Lazy<string> AdminToken = new Lazy<string>(() =>
        {
            string name = Unique("admin");
            Sql($"INSERT INTO dallefen_users (FirstName, Role, CustomerId, DepartmentId, UserName, Password, PasswordHash, Flag) VALUES ('Test Admin', 'ADMIN', 0, 0, '{name}', 'secret', SHA2('secret', 256), 2)");
            return Login(name, "secret");
        });
        static int counter;

        public static string Token => AdminToken.Value;

        public static string Unique(string prefix) => prefix + DateTime.Now.Ticks + Interlocked.Increment(ref counter);

        public static HttpResponseMessage Send(string path, object form, string token = null, string method = "POST")
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            if (form != null)
                request.Content = new FormUrlEncodedContent(form.GetType().GetProperties().Select(p => new KeyValuePair<string, string>(p.Name.Replace("__", "."), p.GetValue(form)?.ToString())));
            if (token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return Http.Send(request);
        }

        // POSTs the form with the admin's token and answers the JSON reply.
        public static JsonNode Post(string path, object form = null, string token = "admin")
        {
            var response = Send(path, form ?? new { }, token == "admin" ? Token : token);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
        }

        public static string Login(string username, string password)
        {
            var reply = Post("ApiUser/Login", new { username, password }, null);
            Assert.Equal(0, (int)reply["status"]);
            return (string)JsonNode.Parse((string)reply["authToken1"]["Result"])["access_token"];
        }

        public static string Sql(string query)
        {
            var mysql = Process.Start(new ProcessStartInfo("mysql", new[] { "-N", "-B", "dallefen", "-e", query }) { RedirectStandardOutput = true });
            string output = mysql.StandardOutput.ReadToEnd().Trim();
            mysql.WaitForExit();
            Assert.Equal(0, mysql.ExitCode);
            return output;
        }

        // Waits for the stand-in's log (mail.log or sms.log) to hold a text, and answers the log.
        public static string WaitForLog(string file, string text)
        {
            string log = "";
            for (int i = 0; i < 100 && !log.Contains(text); i++, Thread.Sleep(100))
                log = File.Exists(Path.Combine(Run, file)) ? File.ReadAllText(Path.Combine(Run, file)) : "";
            Assert.Contains(text, log);
            return log;
        }

        static string Root()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "db", "schema.sql")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
