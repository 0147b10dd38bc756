using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using ElriFen.EnterpriseSolution.DAL;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The Permission Manager site served by the host (sites/permissionmanager) as a browser reaches it: the sign-in
    /// form of Default.aspx, then the .asmx services with the session and SecurableSid cookies it set, and without
    /// them. The site's database is one of the test's own (ELRIFEN_DB of the host), the farm the sample one with a SID
    /// for ELRIFEN\administrator, the default user of Configuration/Update.xml.
    /// </summary>
    public class PermissionManagerSiteServedTests
    {
        [Fact]
        public void SignedInAdministratorReachesTheServicesAndOthersAreRefused()
        {
            string database = "elrifen_site_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Execute("CREATE DATABASE " + database);
            string saved = Environment.GetEnvironmentVariable(DatabaseStarter.ConnectionSetting);
            Environment.SetEnvironmentVariable(DatabaseStarter.ConnectionSetting,
                new NpgsqlConnectionStringBuilder(DatabaseStarter.ConnectionString) { Database = database }.ConnectionString);
            try
            {
                using (var host = new RunningHost(url => File.ReadAllText(Path.Combine(RunningHost.RepositoryRoot, "sites", "farm.xml"))
                    .Replace("http://127.0.0.1:8080/", url)
                    .Replace(@"LoginName=""ELRIFEN\administrator"" Name=""administrator""", @"Sid=""S-1-5-21-500"" LoginName=""ELRIFEN\administrator"" Name=""administrator"""),
                    "permissionmanager"))
                {
                    var cookies = new CookieContainer();
                    string form = Send(host.Url + "Default.aspx", null, cookies).Body;
                    string viewState = Regex.Match(form, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;

                    var refused = Send(host.Url + "Default.aspx", Form("__VIEWSTATE", viewState, "UserNameTextBox", @"ELRIFEN\alice",
                        "PasswordTextBox", "pw", "SignInButton", "Sign In"), cookies);
                    Assert.Contains("MessageLabel\">", refused.Body);
                    Assert.DoesNotContain("MessageLabel\"></span>", refused.Body);

                    var signedIn = Send(host.Url + "Default.aspx", Form("__VIEWSTATE", viewState, "UserNameTextBox", @"ELRIFEN\administrator",
                        "PasswordTextBox", "pw", "SignInButton", "Sign In"), cookies);
                    Assert.Equal(HttpStatusCode.Found, signedIn.Status);
                    Assert.EndsWith("/Main.aspx", signedIn.Location);

                    var users = Send(host.Url + "Services/SystemUserManager.asmx/GetAllSystemUsers", "", cookies);
                    Assert.Equal(HttpStatusCode.OK, users.Status);
                    Assert.Contains("\"Name\":\"ELRIFEN\\\\administrator\"", users.Body);
                    Assert.Contains("\"IsDefaultAdmin\":true", users.Body);

                    string logsQuery = Form("pageIndex", "1", "pageItemAccount", "10");
                    var logs = Send(host.Url + "Services/LogManager.asmx/GetOperationLogInfo", logsQuery, cookies);
                    Assert.True(logs.Status == HttpStatusCode.OK, logs.Body);
                    Assert.Contains("<string", logs.Body);

                    // Each service's method group, as the page's script calls it (HTTP POST of its parameters).
                    var calls = new[]
                    {
                        new[] { "PermissionManager.asmx/GetNormalString", Form("base64String", Convert.ToBase64String(Encoding.UTF8.GetBytes("abc"))), ">abc<" },
                        new[] { "SearchManager.asmx/ResolvePrincipal", Form("webAppId", "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f000002", "siteId", "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f000003", "names", @"ELRIFEN\alice", "principalType", "1"), "alice" },
                    };
                    foreach (string[] call in calls)
                    {
                        var reply = Send(host.Url + "Services/" + call[0], call[1], cookies);
                        Assert.True(reply.Status == HttpStatusCode.OK, call[0] + "\n" + reply.Body);
                        Assert.Contains(call[2], reply.Body);
                        Assert.Contains("InvalidAuthorizationException", Send(host.Url + "Services/" + call[0], call[1], new CookieContainer()).Body);
                    }

                    var anonymous = new CookieContainer();
                    var noUsers = Send(host.Url + "Services/SystemUserManager.asmx/GetAllSystemUsers", "", anonymous);
                    Assert.Equal(HttpStatusCode.InternalServerError, noUsers.Status);
                    Assert.Contains("InvalidAuthorizationException", noUsers.Body);
                    var noLogs = Send(host.Url + "Services/LogManager.asmx/GetOperationLogInfo", logsQuery, anonymous);
                    Assert.Contains("InvalidAuthorizationException", noLogs.Body);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(DatabaseStarter.ConnectionSetting, saved);
                NpgsqlConnection.ClearAllPools();
                Execute("DROP DATABASE IF EXISTS " + database + " WITH (FORCE)");
            }
        }

        private static string Form(params string[] pairs)
        {
            var form = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
                form.Append(i == 0 ? "" : "&").Append(pairs[i]).Append('=').Append(Uri.EscapeDataString(pairs[i + 1]));
            return form.ToString();
        }

        private class Reply
        {
            public HttpStatusCode Status;
            public string Body;
            public string Location;
        }

        private static Reply Send(string url, string form, CookieContainer cookies)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = false;
            request.Timeout = 120000;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(form);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return new Reply { Status = response.StatusCode, Body = reader.ReadToEnd(), Location = response.Headers["Location"] };
        }

        private static void Execute(string sql)
        {
            using (var connection = new NpgsqlConnection(DatabaseStarter.ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }
    }
}
