/*
 * Checks that TryCatch.Run swallows a delegate's exception whether or not a catch callback is
 * given, and that callbacks run only on failure. Also checks that SentenceParser and
 * QuotationParser find delimiters and split text while skipping quoted, escaped and nested parts.
 */
using System;
using System.Collections.Generic;
using ElriFen.Common;
using ElriFen.Common.Text;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>024's ElriFen.Common: TryCatch, which keeps a failure from reaching the caller, and the Text parsers
    /// that 029's expression parser splits function parameters with.</summary>
    public class CommonTextTests
    {
        [Fact]
        public void TryCatchHandsTheFailureToTheCatchCodeAndGoesOn()
        {
            var caught = new List<Exception>();
            bool after = false;

            // The assignment after the throw never runs, so after staying false shows the delegate
            // stopped at the throw; caught.Add receives the exception instead of the test.
            TryCatch.Run(delegate { throw new InvalidOperationException("list is locked"); after = true; }, caught.Add);
            // No catch callback is given here, so this call must also return without throwing, or
            // the test would stop at this line.
            TryCatch.Run(delegate { throw new ArgumentException("bad"); });

            Assert.False(after);
            InvalidOperationException error = Assert.IsType<InvalidOperationException>(Assert.Single(caught));
            Assert.Equal("list is locked", error.Message);

            bool ran = false;
            // A delegate that does not throw runs to its end, and caught keeps its single entry,
            // so the callback is not invoked on success.
            TryCatch.Run(delegate { ran = true; }, caught.Add);
            Assert.True(ran);
            Assert.Single(caught);
        }

        [Fact]
        public void SentenceParserSplitsParametersOutsideQuotesAndBraces()
        {
            var parser = new SentenceParser();
            string formula = "IF([Status] = \"Open, late\", Concat('a,b', Left([Title], 3)), \"it\\\"s done\")";
            int open = formula.IndexOf('(');
            // The expected result is the last index, so the inner ')' of Left and Concat and the
            // comma-laden quoted texts are passed over.
            int close = parser.Find(formula, ')', open + 1, true, true);
            Assert.Equal(formula.Length - 1, close);

            // Takes the text strictly between the outer parentheses; for "IF(x)" open is 2 and
            // close is 4, giving Substring(3, 1), which is "x".
            string[] parameters = parser.ParseParameters(formula.Substring(open + 1, close - open - 1), ',', true, true);

            // Commas inside double quotes, single quotes and nested parentheses do not split, and
            // the escaped quote keeps its backslash in the third parameter.
            Assert.Equal(new[] { "[Status] = \"Open, late\"", "Concat('a,b', Left([Title], 3))", "\"it\\\"s done\"" }, parameters);
            // With several separators and the extra flag, the spaces around pieces are trimmed and
            // the empty piece between ";;" is dropped.
            Assert.Equal(new[] { "a", "b", "c" }, parser.ParseParameters(" a ;; b,c", new[] { ';', ',' }, true, true, true));
        }

        [Fact]
        public void QuotationParserFindsTheClosingQuoteAndDropsEscapes()
        {
            var parser = new QuotationParser('"', '\\');
            string text = "\"say \\\"hi\\\" now\" rest";

            // Searching starts just past the opening quote; the escaped quotes at indexes 6 and 10
            // are skipped, so the closing quote at 15 is returned.
            int end = parser.FindQuotation(text, 1);

            Assert.Equal(15, end);
            Assert.Equal("say \"hi\" now", parser.RemoveEscape(text.Substring(1, end - 1)));
            // The only quote after the start is escaped, so no closing quote exists and -1 comes
            // back.
            Assert.Equal(-1, parser.FindQuotation("\"never closed \\\"", 1));
        }
    }
}
