// Cross-Site Lookup (013): a list's standard lookup column is converted to a Cross-Site Lookup column on the page
// _layouts/ElriFen.CrossSiteLookup/ConvertFromForm.aspx (the site collection's administrator posts the column
// chosen), through the host on a farm the test writes; the column's type is then the product's, in the farm file, and
// the page sends the user on to the column's settings page, where the Cross-Site Lookup editor shows it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test gets its own class instance under xUnit, so every test starts a fresh host on a
    /// new farm and Dispose shuts it down.
    /// </summary>
    public class ConvertLookupColumnTests : IDisposable
    {
        /// <summary>
        /// The fixed ids let the page's query string, the posted form and the farm file checks all
        /// name the same lists, web and column.
        /// </summary>
        const string ProductsId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0030a1";
        const string OrdersId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0030a2";
        const string RootWebId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f003004";
        const string OldLookupId = "0b0b0b0b-0000-4000-8000-000000003001";
        const string CrossSiteType = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";

        /// <summary>
        /// Farm is passed as a method group; it builds the farm XML around whatever url it is
        /// called with, so the web application's address comes from the host.
        /// </summary>
        readonly RunningHost host = new RunningHost(Farm);

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void ListLookupColumnBecomesCrossSiteLookup()
        {
            // The form is opened for the Orders list, asking to convert to the type named by
            // CrossSiteType.
            string page = "team/_layouts/ElriFen.CrossSiteLookup/ConvertFromForm.aspx?List=" + OrdersId + "&LookupType=" + CrossSiteType;
            string form = host.Get(page);
            // The lookup column is offered by its field id with its display name as the option
            // text.
            Assert.Contains("<option value=\"" + OldLookupId + "\">Old product</option>", form);
            // The Title text column is not offered, so only the lookup column is a candidate.
            Assert.DoesNotContain(">Title<", form);

            var fields = new Dictionary<string, string>();
            // Hidden inputs, such as the page's state fields, are posted back unchanged; their
            // values are HTML-decoded because they were encoded inside the attribute. The pattern
            // expects name, id and value in that order.
            foreach (Match hidden in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // Control names carry a container prefix, so the drop-down and the button are found by
            // the end of their names.
            string select = Regex.Match(form, "<select name=\"([^\"]+LookupFieldDropDownList)\"").Groups[1].Value;
            string ok = Regex.Match(form, "<input type=\"submit\" name=\"([^\"]+OKButton)\"").Groups[1].Value;
            fields[select] = OldLookupId;
            // Posting the submit button's name makes the page handle the request as a click on OK.
            fields[ok] = "OK";
            string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));

            // Redirects are turned off, and the returned string is then used as the URL the page
            // sends the user to.
            string next = host.Post(page, "application/x-www-form-urlencoded", body, request => request.AllowAutoRedirect = false);
            // The settings page is addressed by the list id and the column's internal name, which
            // the conversion keeps.
            Assert.EndsWith("/team/_layouts/FldEditEx.aspx?List=" + OrdersId + "&Field=OldProduct", next);
            // Cutting the absolute URL at "team/" gives a path in the same form as page; the
            // settings page must show the source list's title.
            Assert.Matches("<span id=\"[^\"]*LabelSourceListTitle\">Products</span>", host.Get(next.Substring(next.IndexOf("team/"))));

            // The farm file is read back to prove the change was saved: the column keeps its name,
            // gets the new type and still points at Products, whose id is written in braces.
            XElement column = XDocument.Load(host.FarmPath).Descendants("Field").Single(f => (string)f.Attribute("Name") == "OldProduct");
            Assert.Equal(CrossSiteType, (string)column.Attribute("Type"));
            Assert.Equal("{" + ProductsId + "}", (string)column.Attribute("List"));
        }

        /// <summary>
        /// Products sits in the root web and Orders in /team, so the old lookup column crosses webs
        /// through its List and WebId attributes. Ids the test never names are fresh Guids, and the
        /// single user is a site administrator.
        /// </summary>
        static string Farm(string url)
        {
            return @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id=""" + Guid.NewGuid() + @""" DefaultUser=""ELRIFEN\administrator"">
  <WebApplication Id=""" + Guid.NewGuid() + @""" Name=""SharePoint"" Url=""" + url + @""">
    <Site Id=""" + Guid.NewGuid() + @""" Url=""/"" Owner=""ELRIFEN\administrator"">
      <Users><User ID=""1"" LoginName=""ELRIFEN\administrator"" Name=""Administrator"" IsSiteAdmin=""TRUE"" /></Users>
      <Web Id=""" + RootWebId + @""" Url=""/"" Title=""Root"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
        <List Id=""" + ProductsId + @""" Title=""Products"" Url=""Lists/Products"" BaseTemplate=""100"" BaseType=""0"" NextId=""1"">
          <Fields><Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" /></Fields>
        </List>
        <Web Id=""" + Guid.NewGuid() + @""" Url=""/team"" Title=""Team"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
          <List Id=""" + OrdersId + @""" Title=""Orders"" Url=""Lists/Orders"" BaseTemplate=""100"" BaseType=""0"" NextId=""1"">
            <Fields>
              <Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" />
              <Field ID=""{" + OldLookupId + @"}"" Name=""OldProduct"" StaticName=""OldProduct"" DisplayName=""Old product"" Type=""Lookup"" List=""{" + ProductsId + @"}"" WebId=""" + RootWebId + @""" ShowField=""Title"" />
            </Fields>
          </List>
        </Web>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }
    }
}
