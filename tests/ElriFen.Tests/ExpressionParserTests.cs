/*
 * Writes a farm XML file whose root web holds the Orders and Limits lists and whose sub-web '/far'
 * holds a Tasks list, then opens it as the current farm. Expressions built from a list are
 * computed for a given item by Calculate. Expressions built from a NodeParserCollection take their
 * values from the item the parsers currently hold. Other tests cover the exceptions for text that
 * does not parse, the CAML a cross-list condition produces and what Orders returns for it,
 * constant conditions, culture-independent decimals, the web's time zone for Now and Today, and
 * person and link comparisons. The constructor opens the root web; Dispose closes it and deletes
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ElriFen.Core.Calculator;
using ElriFen.Core.Calculator.DataTypes;
using ElriFen.SharePoint.Calculator;
using ElriFen.SharePoint.Calculator.Type;
using ElriFen.SharePoint.ConditionParser.Parsers;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>029's expression parser on the lists of a farm that the test writes: column formulas computed on
    /// items, parse errors, and conditions turned into CAML that the list runs.</summary>
    public class ExpressionParserTests : IDisposable
    {
        /// <summary>
        /// A unique file name for each test instance, deleted in Dispose.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "expr-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly SPSite site;
        private readonly SPWeb web;

        public ExpressionParserTests()
        {
            // The web '/far' is 12 hours off UTC, on the side where a second shift would change the day.
            string farZone = DateTime.UtcNow.Hour < 12 ? "Etc/GMT-12" : "Etc/GMT+12";
            // Values use SharePoint's stored forms: users and groups as 'id;#name', URLs as 'url,
            // description'. Owner 99 on the second task matches no user or group in the file. The
            // Etc zone names invert their sign, so Etc/GMT-12 runs twelve hours ahead of UTC and
            // is chosen only before noon UTC, when local time is still the same day.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users><User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/><User ID='7' LoginName='CONTOSO\ann' Name='Ann'/></Users>
      <Groups><Group ID='9' Name='Payroll' Owner='7'><Member ID='7'/></Group></Groups>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + Guid.NewGuid() + @"' Title='Orders' Url='Lists/Orders' BaseTemplate='100' BaseType='0' NextId='4'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Amount' StaticName='Amount' DisplayName='Amount' Type='Number'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Due' StaticName='Due' DisplayName='Due' Type='DateTime'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Note' StaticName='Note' DisplayName='Note' Type='Text'/>
          </Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Alpha</Value><Value Name='Amount'>10</Value><Value Name='Due'>2024-03-10T00:00:00Z</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Beta</Value><Value Name='Amount'>3</Value><Value Name='Due'>2024-03-20T00:00:00Z</Value><Value Name='Note'>late</Value></Item>
            <Item ID='3' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Gamma</Value><Value Name='Amount'>7</Value><Value Name='Due'>2024-04-01T00:00:00Z</Value></Item>
          </Items>
        </List>
        <List Id='" + Guid.NewGuid() + @"' Title='Limits' Url='Lists/Limits' BaseTemplate='100' BaseType='0' NextId='2'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Limit' StaticName='Limit' DisplayName='Limit' Type='Number'/>
          </Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Big orders</Value><Value Name='Limit'>5</Value></Item>
          </Items>
        </List>
        <Web Id='" + Guid.NewGuid() + @"' Url='/far' Title='Far' Language='1033' Locale='1033' TimeZoneId='" + farZone + @"'>
          <List Id='" + Guid.NewGuid() + @"' Title='Tasks' Url='Lists/Tasks' BaseTemplate='100' BaseType='0' NextId='3'>
            <Fields>
              <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
              <Field ID='" + Guid.NewGuid() + @"' Name='Owner' StaticName='Owner' DisplayName='Owner' Type='User'/>
              <Field ID='" + Guid.NewGuid() + @"' Name='Team' StaticName='Team' DisplayName='Team' Type='User'/>
              <Field ID='" + Guid.NewGuid() + @"' Name='Link' StaticName='Link' DisplayName='Link' Type='URL'/>
              <Field ID='" + Guid.NewGuid() + @"' Name='Home' StaticName='Home' DisplayName='Home' Type='URL'/>
            </Fields>
            <Items>
              <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Pay run</Value><Value Name='Owner'>7;#Ann</Value><Value Name='Team'>9;#Payroll</Value><Value Name='Home'>http://sp.test/, Home</Value></Item>
              <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Audit</Value><Value Name='Owner'>99;#Gone</Value><Value Name='Team'>9;#Payroll</Value></Item>
            </Items>
          </List>
        </Web>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            // Loads the file as the current farm, so the SPSite created next resolves against it
            // by URL.
            SPFarm.Open(farmPath);
            site = new SPSite("http://sp.test/");
            web = site.OpenWeb();
        }

        public void Dispose()
        {
            web.Dispose();
            site.Dispose();
            File.Delete(farmPath);
        }

        private SPList Orders => web.Lists["Orders"];

        /// <summary>
        /// Single throws unless exactly one item has the title, so a duplicate title in the farm
        /// file fails early.
        /// </summary>
        private SPListItem Order(string title) => Orders.Items.Cast<SPListItem>().Single(i => (string)i["Title"] == title);

        [Fact]
        public void OperatorsAndFunctionsAreComputedOnTheItemsValues()
        {
            SPList orders = Orders;
            SPListItem alpha = Order("Alpha");

            // Alpha's Amount 10 gives 10 * 2 + 1 = 21; Beta's 3 gives 7.
            var arithmetic = new Expression(orders, "[Amount] * 2 + 1");
            Assert.Equal(SPFieldType.Number, arithmetic.CalculateType());
            Assert.Equal(21.0, Convert.ToDouble(arithmetic.Calculate(alpha)));
            Assert.Equal(7.0, Convert.ToDouble(arithmetic.Calculate(Order("Beta"))));

            // Both sides must hold: Alpha has 10 and ALPHA, while Gamma passes 7 > 5 but
            // upper-cases to GAMMA, so it is false.
            var condition = new Expression(orders, "[Amount] > 5 && ToUpper([Title]) == \"ALPHA\"");
            Assert.Equal(SPFieldType.Boolean, condition.CalculateType());
            Assert.True((bool)condition.Calculate(alpha));
            Assert.False((bool)condition.Calculate(Order("Gamma")));

            // AddDays takes a double count; the result is two days after Alpha's Due.
            Assert.Equal(new DateTime(2024, 3, 12), (DateTime)new Expression(orders, "AddDays([Due], 2.0)").Calculate(alpha));
            // DiffDays(a, b) gives a minus b in days, so ten days added and the original
            // subtracted gives 10.
            Assert.Equal(10.0, Convert.ToDouble(new Expression(orders, "DiffDays(AddDays([Due], 10.0), [Due])").Calculate(alpha)));
            // The start index counts from zero: index 2 of "Alpha" is 'p', and a length of 2 gives
            // "ph".
            Assert.Equal("ph", new Expression(orders, "SubString([Title], 2, 2)").Calculate(alpha));
        }

        [Fact]
        public void NodeParsersGiveTheColumnsOfTheirItem()
        {
            // The field parser is bound to Alpha, so column tokens resolve against that item until
            // SetQueryFieldParserItem moves it.
            var parsers = new NodeParserCollection(web);
            parsers.Add(new FieldNodeParser(Order("Alpha"), new ColumnPickerItemFormater("", new ElriFen.SharePoint.ExpressionParser.KeyWords(new[] { "Workflow" }, new[] { "Me", "Now", "Today" }))));

            // Alpha has no Note value and an Amount of 10, so both sides hold.
            var missingNote = new Expression("IsNull([Note]) && [Amount] >= 10", parsers);
            Assert.Equal(SPFieldType.Boolean, missingNote.CalculateType());
            Assert.True((bool)missingNote.Calculate());

            var noted = new Expression("IsNull([Note])", parsers);
            Assert.True((bool)noted.Calculate());
            // Moving the parsers' item changes expressions already built on them: Beta has the
            // Note "late", so IsNull fails, and Beta's Amount 3 fails >= 10.
            parsers.SetQueryFieldParserItem(Order("Beta"));
            Assert.False((bool)noted.Calculate());
            Assert.False((bool)missingNote.Calculate());
        }

        [Fact]
        public void CalculatorApiComputesAConditionOnAnItemAsColumnViewPermissionCallsIt()
        {
            SPListItem alpha = Order("Alpha");
            // Uses the lower-level calculator directly; the configuration learns Me and the
            // SharePoint constant names, so [Me] and [Today] parse as keywords.
            AnalizerConfiguration configuration = ElriFen.Core.Calculator.ConfigurationManager.CreateDefaultConfiguration();
            configuration.RegistKeyWords(new[] { "Me" });
            configuration.RegistKeyWords(SPConstantParser.GetDefaultNodeNames().ToArray());

            // Each call builds a fresh parser set for one item: constants, a field parser keyed by
            // the escaped list title for names such as [(Orders).Amount], and one for bare column
            // names.
            ExpressionTree Analyse(string condition, SPListItem item)
            {
                var parsers = new ElriFen.Core.Calculator.NodeParsers.NodeParserCollection();
                parsers.Add(new SPConstantParser(string.Empty, item));
                parsers.Add(new FieldParser(item, ElriFen.Core.Calculator.KeyWords.Escape(Orders.Title)));
                parsers.Add(new FieldParser(item, string.Empty));
                var context = new CalculatorContext { Web = web, List = Orders, Item = item };
                return new SharePointSyntaxAnalizer(condition, configuration, parsers, context).Analysis();
            }

            // Alpha's Amount 10 meets >= 10 and its Due is before today, so the tree is true;
            // Beta's Amount 3 makes the second check false.
            ExpressionTree tree = Analyse("[(Orders).Amount] >= 10 && [Due] < [Today]", alpha);
            Assert.Equal(typeof(TypeBoolean), tree.CalculateType());
            Assert.True((bool)tree.Calculate().GetValue());
            Assert.False((bool)Analyse("[Amount] >= 10", Order("Beta")).Calculate().GetValue());

            // ToPeople is unknown until TypeUser registers its functions on this same
            // configuration, so the order matters: the first analysis throws and the second gives
            // a Boolean.
            Assert.Throws<UnknownSymbolException>(() => Analyse("ToPeople([Title]) == [Me]", alpha));
            TypeUser.RegistRelatedFunction(configuration);
            Assert.Equal(typeof(TypeBoolean), Analyse("ToPeople([Title]) == [Me]", alpha).CalculateType());
        }

        [Fact]
        public void FieldTokensInATextAreReplacedByTheItemsValues()
        {
            SPListItem beta = Order("Beta");
            // Backslash-escaped brackets stay as literal text without the backslashes, while
            // [Title] and [Note] take Beta's values.
            Assert.Equal("Order Beta is late, [Price] unknown",
                new ElriFen.SharePoint.FieldRegex(beta).ReplaceFields("Order [Title] is [Note], \\[Price\\] unknown"));

            var parsers = new NodeParserCollection(web);
            parsers.Add(new FieldNodeParser(beta, new ColumnPickerItemFormater("", new ElriFen.SharePoint.ExpressionParser.KeyWords(new string[0], new[] { "Now", "Today" }))));
            // When parsers are used, a token with no matching column, such as [Price], is left as
            // written.
            Assert.Equal("Beta: 3 [Price]", new ElriFen.SharePoint.FieldRegex(beta, parsers).ReplaceFieldsByParsers("[Title]: [Amount] [Price]"));
        }

        [Fact]
        public void TextThatIsNoExpressionRaisesTheParseErrors()
        {
            SPList orders = Orders;
            // A single '=' is not an operator, so it is an unknown symbol; comparison needs '=='.
            Assert.Throws<UnknownSymbolException>(() => new Expression(orders, "[Amount] = 5"));
            // The message of FieldNotFoundException is just the column name.
            var missing = Assert.Throws<FieldNotFoundException>(() => new Expression(orders, "[Price] > 5"));
            Assert.Equal("Price", missing.Message);
            // An extra closing parenthesis and an unclosed string literal both count as unmatched
            // symbols.
            Assert.Throws<SymbolNotMatchException>(() => new Expression(orders, "([Amount] > 5))"));
            Assert.Throws<SymbolNotMatchException>(() => new Expression(orders, "[Title] == \"Alpha"));
            // An empty argument between two commas raises ParameterEmptyException.
            Assert.Throws<ParameterEmptyException>(() => new Expression(orders, "AddDays([Due],,1)"));
        }

        [Fact]
        public void ConditionBecomesCamlThatTheOtherListRuns()
        {
            SPList limits = web.Lists["Limits"];
            SPListItem bigOrders = limits.Items[0];

            // The condition belongs to Limits but names an Orders column, so the CAML takes
            // [Limit] from the Limits item (5) and compares Orders' Amount against it.
            var condition = new Expression(limits, "[(Orders).Amount] > [Limit]");
            condition.TestMakeCamlQuery(limits, Orders, true);
            string caml = condition.MakeCamlQueryString(Orders, bigOrders);
            Assert.Contains("<Gt>", caml);

            SPListItemCollection found = Orders.GetItems(new SPQuery { Query = caml });
            // Amount > 5 keeps Alpha (10) and Gamma (7) and drops Beta (3); the titles are sorted
            // so the query's return order does not matter.
            Assert.Equal(new[] { "Alpha", "Gamma" }, found.Cast<SPListItem>().Select(i => (string)i["Title"]).OrderBy(t => t).ToArray());

            // 5 >= Amount keeps only Beta (3), and the title test adds Gamma, so the Or gives Beta
            // and Gamma.
            var reversed = new Expression(limits, "[Limit] >= [(Orders).Amount] || [(Orders).Title] == \"Gamma\"");
            found = Orders.GetItems(new SPQuery { Query = reversed.MakeCamlQueryString(Orders, bigOrders) });
            Assert.Equal(new[] { "Beta", "Gamma" }, found.Cast<SPListItem>().Select(i => (string)i["Title"]).OrderBy(t => t).ToArray());
        }

        [Fact]
        public void ConditionsThatAreConstantGiveTheirValueToTheQuery()
        {
            SPList limits = web.Lists["Limits"];
            SPListItem bigOrders = limits.Items[0];

            // Both conditions use only Limits values, so with a Limit of 5 each is known without
            // Orders: 1 < 5 < 10 is true and 5 < 1 || 5 > 10 is false. The result comes back
            // through ConstantResultException.BoolResult rather than as CAML.
            Assert.True(Assert.Throws<ConstantResultException>(() => new Expression(limits, "[Limit] > 1 && [Limit] < 10").MakeCamlQueryString(Orders, bigOrders)).BoolResult);
            Assert.False(Assert.Throws<ConstantResultException>(() => new Expression(limits, "[Limit] < 1 || [Limit] > 10").MakeCamlQueryString(Orders, bigOrders)).BoolResult);
        }

        [Fact]
        public void DecimalConstantsKeepTheirFraction()
        {
            SPListItem alpha = Order("Alpha");
            // The constant keeps its fraction, so 10 == 10.4 is false.
            Assert.False((bool)new Expression(Orders, "[Amount] == 10.4").Calculate(alpha));

            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, yet "9.5" must still parse with a dot, so 10 >
            // 9.5 holds; the finally block restores the culture for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True((bool)new Expression(Orders, "[Amount] > 9.5").Calculate(alpha));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AStrayBracketIsAnUnknownSymbol()
        {
            // The exception message is the offending symbol itself.
            Assert.Equal("]", Assert.Throws<UnknownSymbolException>(() => new Expression(Orders, "[Amount] ] 5")).Message);
        }

        [Fact]
        public void NowAndTodayAreTheWebsLocalTime()
        {
            using (SPWeb far = site.OpenWeb("/far"))
            {
                SPList tasks = far.Lists["Tasks"];
                SPListItem task = tasks.Items[0];
                // The expected time comes from the web's own zone; [Now] may differ from it by at
                // most a minute.
                DateTime local = far.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);

                Assert.InRange((DateTime)new Expression(tasks, "[Now]").Calculate(task), local.AddMinutes(-1), local.AddMinutes(1));
                // [Today] must be midnight of that local date, not of a date shifted twice.
                Assert.Equal(local.Date, (DateTime)new Expression(tasks, "[Today]").Calculate(task));
            }
        }

        [Fact]
        public void APersonThatIsNoUserOrGroupIsInNoGroup()
        {
            using (SPWeb far = site.OpenWeb("/far"))
            {
                SPList tasks = far.Lists["Tasks"];
                // IN checks group membership: user 7 is a member of group 9, while owner 99
                // matches no user or group and so is in none.
                var owned = new Expression(tasks, "[Owner] IN [Team]");
                Assert.True((bool)owned.Calculate(tasks.GetItemById(1)));
                Assert.False((bool)owned.Calculate(tasks.GetItemById(2)));
            }
        }

        [Fact]
        public void AnEmptyLinkIsUnequalToALink()
        {
            using (SPWeb far = site.OpenWeb("/far"))
            {
                SPList tasks = far.Lists["Tasks"];
                SPListItem task = tasks.GetItemById(1);
                // Task 1 has a Home URL but no Link, and an empty link counts as unequal, so != is
                // true and == is false.
                Assert.True((bool)new Expression(tasks, "[Link] != [Home]").Calculate(task));
                Assert.False((bool)new Expression(tasks, "[Link] == [Home]").Calculate(task));
            }
        }
    }
}
