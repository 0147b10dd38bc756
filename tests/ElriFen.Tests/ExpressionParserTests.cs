using System;
using System.Collections.Generic;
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
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "expr-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly SPSite site;
        private readonly SPWeb web;

        public ExpressionParserTests()
        {
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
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
      </Web>
    </Site>
  </WebApplication>
</Farm>");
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

        private SPListItem Order(string title) => Orders.Items.Cast<SPListItem>().Single(i => (string)i["Title"] == title);

        [Fact]
        public void OperatorsAndFunctionsAreComputedOnTheItemsValues()
        {
            SPList orders = Orders;
            SPListItem alpha = Order("Alpha");

            var arithmetic = new Expression(orders, "[Amount] * 2 + 1");
            Assert.Equal(SPFieldType.Number, arithmetic.CalculateType());
            Assert.Equal(21.0, Convert.ToDouble(arithmetic.Calculate(alpha)));
            Assert.Equal(7.0, Convert.ToDouble(arithmetic.Calculate(Order("Beta"))));

            var condition = new Expression(orders, "[Amount] > 5 && ToUpper([Title]) == \"ALPHA\"");
            Assert.Equal(SPFieldType.Boolean, condition.CalculateType());
            Assert.True((bool)condition.Calculate(alpha));
            Assert.False((bool)condition.Calculate(Order("Gamma")));

            Assert.Equal(new DateTime(2024, 3, 12), (DateTime)new Expression(orders, "AddDays([Due], 2.0)").Calculate(alpha));
            Assert.Equal(10.0, Convert.ToDouble(new Expression(orders, "DiffDays(AddDays([Due], 10.0), [Due])").Calculate(alpha)));
            Assert.Equal("ph", new Expression(orders, "SubString([Title], 2, 2)").Calculate(alpha));
        }

        [Fact]
        public void NodeParsersGiveTheColumnsOfTheirItem()
        {
            var parsers = new NodeParserCollection(web);
            parsers.Add(new FieldNodeParser(Order("Alpha"), new ColumnPickerItemFormater("", new ElriFen.SharePoint.ExpressionParser.KeyWords(new[] { "Workflow" }, new[] { "Me", "Now", "Today" }))));

            var missingNote = new Expression("IsNull([Note]) && [Amount] >= 10", parsers);
            Assert.Equal(SPFieldType.Boolean, missingNote.CalculateType());
            Assert.True((bool)missingNote.Calculate());

            var noted = new Expression("IsNull([Note])", parsers);
            Assert.True((bool)noted.Calculate());
            parsers.SetQueryFieldParserItem(Order("Beta"));
            Assert.False((bool)noted.Calculate());
            Assert.False((bool)missingNote.Calculate());
        }

        [Fact]
        public void CalculatorApiComputesAConditionOnAnItemAsColumnViewPermissionCallsIt()
        {
            SPListItem alpha = Order("Alpha");
            AnalizerConfiguration configuration = ElriFen.Core.Calculator.ConfigurationManager.CreateDefaultConfiguration();
            configuration.RegistKeyWords(new[] { "Me" });
            configuration.RegistKeyWords(SPConstantParser.GetDefaultNodeNames().ToArray());

            ExpressionTree Analyse(string condition, SPListItem item)
            {
                var parsers = new ElriFen.Core.Calculator.NodeParsers.NodeParserCollection();
                parsers.Add(new SPConstantParser(string.Empty, item));
                parsers.Add(new FieldParser(item, ElriFen.Core.Calculator.KeyWords.Escape(Orders.Title)));
                parsers.Add(new FieldParser(item, string.Empty));
                var context = new CalculatorContext { Web = web, List = Orders, Item = item };
                return new SharePointSyntaxAnalizer(condition, configuration, parsers, context).Analysis();
            }

            ExpressionTree tree = Analyse("[(Orders).Amount] >= 10 && [Due] < [Today]", alpha);
            Assert.Equal(typeof(TypeBoolean), tree.CalculateType());
            Assert.True((bool)tree.Calculate().GetValue());
            Assert.False((bool)Analyse("[Amount] >= 10", Order("Beta")).Calculate().GetValue());

            Assert.Throws<UnknownSymbolException>(() => Analyse("ToPeople([Title]) == [Me]", alpha));
            TypeUser.RegistRelatedFunction(configuration);
            Assert.Equal(typeof(TypeBoolean), Analyse("ToPeople([Title]) == [Me]", alpha).CalculateType());
        }

        [Fact]
        public void FieldTokensInATextAreReplacedByTheItemsValues()
        {
            SPListItem beta = Order("Beta");
            Assert.Equal("Order Beta is late, [Price] unknown",
                new ElriFen.SharePoint.FieldRegex(beta).ReplaceFields("Order [Title] is [Note], \\[Price\\] unknown"));

            var parsers = new NodeParserCollection(web);
            parsers.Add(new FieldNodeParser(beta, new ColumnPickerItemFormater("", new ElriFen.SharePoint.ExpressionParser.KeyWords(new string[0], new[] { "Now", "Today" }))));
            Assert.Equal("Beta: 3 [Price]", new ElriFen.SharePoint.FieldRegex(beta, parsers).ReplaceFieldsByParsers("[Title]: [Amount] [Price]"));
        }

        [Fact]
        public void TextThatIsNoExpressionRaisesTheParseErrors()
        {
            SPList orders = Orders;
            Assert.Throws<UnknownSymbolException>(() => new Expression(orders, "[Amount] = 5"));
            var missing = Assert.Throws<FieldNotFoundException>(() => new Expression(orders, "[Price] > 5"));
            Assert.Equal("Price", missing.Message);
            Assert.Throws<SymbolNotMatchException>(() => new Expression(orders, "([Amount] > 5))"));
            Assert.Throws<SymbolNotMatchException>(() => new Expression(orders, "[Title] == \"Alpha"));
            Assert.Throws<ParameterEmptyException>(() => new Expression(orders, "AddDays([Due],,1)"));
        }

        [Fact]
        public void ConditionBecomesCamlThatTheOtherListRuns()
        {
            SPList limits = web.Lists["Limits"];
            SPListItem bigOrders = limits.Items[0];

            var condition = new Expression(limits, "[(Orders).Amount] > [Limit]");
            condition.TestMakeCamlQuery(limits, Orders, true);
            string caml = condition.MakeCamlQueryString(Orders, bigOrders);
            Assert.Contains("<Gt>", caml);

            SPListItemCollection found = Orders.GetItems(new SPQuery { Query = caml });
            Assert.Equal(new[] { "Alpha", "Gamma" }, found.Cast<SPListItem>().Select(i => (string)i["Title"]).OrderBy(t => t).ToArray());

            var reversed = new Expression(limits, "[Limit] >= [(Orders).Amount] || [(Orders).Title] == \"Gamma\"");
            found = Orders.GetItems(new SPQuery { Query = reversed.MakeCamlQueryString(Orders, bigOrders) });
            Assert.Equal(new[] { "Beta", "Gamma" }, found.Cast<SPListItem>().Select(i => (string)i["Title"]).OrderBy(t => t).ToArray());
        }
    }
}
