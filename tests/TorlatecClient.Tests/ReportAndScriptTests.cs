/*
 * Tests ledger report formatting and the two scripting modes without a server. Client's static
 * constructor performs the client startup once, and tests call Init only to trigger it; parallel
 * test runs are off because that state is static. ReportAPI.Format is checked for summing balances
 * into the chart, including sum ranges and per-dimension calculation formulas. The plain
 * expression parser is checked for values and error messages, and C# scripts are compiled against
 * a record type.
 */
using System.Linq;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Plugin;
using Torlatec.API.Service;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Xunit;
using ValueType = Torlatec.Script.ValueType;

// Localization, caches and the connection are static in the client.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorlatecClient.Tests
{
    /// <summary>
    /// Runs once what the TorlatecConnection ctor and Session.Init start before any client code.
    /// </summary>
    static class Client
    {
        /// <summary>
        /// A static constructor runs once, on first access to Client, so every test that calls
        /// Client.Init shares one setup.
        /// </summary>
        static Client()
        {
            Torlatec.WindowsAPI.Startup.OnLoad();
            Localization.SetLocalizationStrings(null);
            new Torlatec.ClientTools.Decompress();
            IdObject.Init();
        }

        /// <summary>
        /// Empty; calling it is what triggers the static constructor.
        /// </summary>
        public static void Init() { }
    }

    public class ReportAndScriptTests
    {
        /// <summary>
        /// saveIn is the sum slot that a Sum account stores its total in, which a formula reads
        /// back as Sum(n).
        /// </summary>
        static GLAccountClient Acc(int id, string no, GLAccountTypes type, string sumInfo = null, int saveIn = 0)
        {
            return new GLAccountClient { RowId = id, _Account = no, _AccountType = (byte)type, _SumInfo = sumInfo, _SaveTotal = saveIn };
        }

        [Fact]
        public void Format_SumsRangesAndEvaluatesFormulasPerDimension()
        {
            Client.Init();
            // A posting account is one whose type is above GroupEnd (GLAccount._PostingAccount).
            var posting = GLAccountTypes.GroupEnd + 1;
            var formula = Acc(4, "2000", GLAccountTypes.CalculationExpression, "Sum(1) * 2 - Account[1000]");
            formula._DimUsed = 1;
            // Account 1999 sums the range 1000..1998 and stores it in slot 1, which 2000 reads as
            // Sum(1); 2100 reads slot 9, which nothing fills.
            var chart = new SQLCache(new[] { Acc(1, "1000", posting), Acc(2, "1010", posting),
                Acc(3, "1999", GLAccountTypes.Sum, "1000..1998", 1), formula,
                Acc(5, "2100", GLAccountTypes.CalculationExpression, "Account(1000) / Sum(9)") });
            var rows = new[] {
                // an account that is not in the chart (no row id) gets a line of its own
                new FinancialBalance { _AccountNumber = "1500", _Name = "Extra", _Debit = 100 },
                new FinancialBalance { AccountRowId = 1, Dimensions = new[] { 1, 0, 0, 0, 0 }, _Debit = 10000 },
                new FinancialBalance { AccountRowId = 1, Dimensions = new[] { 2, 0, 0, 0, 0 }, _Debit = 4000 },
                new FinancialBalance { AccountRowId = 2, _Credit = 2500 } };

            var h = new ReportAPI(null, null).Format(rows, chart).ToDictionary(b => b.Account._Account);

            // The 1500 balance, which is not in the chart, gets its own line, placed between 1010
            // and 1999 in account order.
            Assert.Equal(new[] { "1000", "1010", "1500", "1999", "2000", "2100" }, h.Keys);
            // Account 1000 adds both of its dimension rows: 10000 + 4000.
            Assert.Equal(14000, h["1000"].SumAll());
            Assert.Equal(-2500, h["1010"].SumAll());
            Assert.Equal(100, h["1500"].SumAll());
            // 14000 - 2500 + 100 = 11600, since 1500 falls inside 1000..1998. Per dimension, slot
            // 1 holds 10000 for value 1, 4000 for value 2 and -2400 for none, so 2000 gives 20000
            // - 10000 = 10000, 8000 - 4000 = 4000 and -4800 - 0 = -4800.
            Assert.Equal(11600, h["1999"].SumAll());
            // per dimension 1 value: Sum(1) * 2 - Account 1000; folded to the dimension the formula uses
            Assert.Equal(new[] { "0:-4800", "1:10000", "2:4000" },
                h["2000"].SumOfDimensions.Select(b => (b.Dimensions?[0] ?? 0) + ":" + (b._Debit - b._Credit)).OrderBy(s => s));
            // a missing sum is 0, and a division by 0 gives 0
            Assert.Equal(0, h["2100"].SumAll());
        }

        [Fact]
        public void Script_RulesDivisionByZeroAndSyntaxErrors()
        {
            // false selects the built-in expression parser; the C# test below passes true.
            var ts = new TorlatecScript(false);
            double V(string s) => ts.parse(s, ValueType.Number).expr.Value();
            Assert.Equal(7, V("1 + 2 * 3"));
            Assert.Equal(-4, V("-(1 + 3)"));
            // Division by zero yields 0 rather than failing.
            Assert.Equal(0, V("10 / 0"));
            // Comparisons and logic give 1 or 0, and ?: picks 2.
            Assert.Equal(2, V("1 < 2 and not (2 = 3) ? 2 : 3"));
            Assert.Equal(1, V("'b' > 'a' or 1 / 0"));
            // '+' concatenates once a text is involved, converting the number 1 to text.
            Assert.Equal("ab1", ts.parse("'a' + \"b\" + 1", ValueType.String).expr.sValue());
            // Blank input parses to null.
            Assert.Null(ts.parse("  ", ValueType.Number));
            // Each bad input parses to null and leaves a message in px.LastError that starts with
            // the expected text; Sum is unknown to this parser.
            foreach (var (bad, error) in new[] { ("1 +", "unexpected end of script"), ("(1", "')' expected"), ("'abc", "text is not closed"),
                ("2 $ 3", "unexpected character '$'"), ("Sum(1)", "unknown function 'Sum'"), ("1 2", "';' or end of script expected") })
            {
                Assert.Null(ts.parse(bad, ValueType.Number));
                Assert.StartsWith(error, ts.px.LastError);
            }
        }

        [Fact]
        public void CSharpScripts_CompileRunAndReportTheLine()
        {
            Client.Init();
            var rec = new GLAccountClient { _Account = "1000", _Name = "Cash" };
            // RecordType binds rec in the compiled code, and ReturnValue makes the expression's
            // value the result of method.ReturnValue.
            var value = new TorlatecScript(true) { RecordType = typeof(GLAccountClient), ReturnValue = true }.parse("rec._Name + \" \" + rec._Account", ValueType.String);
            Assert.Equal("Cash 1000", value.method.ReturnValue(rec));
            // Without ReturnValue the code runs as a statement against rec and changes it.
            new TorlatecScript(true) { RecordType = typeof(GLAccountClient) }.parse("rec._Name = \"Bank\"", ValueType.Boolean).Evaluate(rec, null);
            Assert.Equal("Bank", rec._Name);
            // TestCompile returns null when the code compiles, otherwise an error carrying the
            // line number and the compiler text.
            Assert.Null(DynamicFunction.TestCompile("rec._Name = \"Bank\"", typeof(GLAccountClient), false));
            var err = DynamicFunction.TestCompile("rec.Nme = \"Bank\"", typeof(GLAccountClient), false);
            Assert.Equal(1, err.Line);
            Assert.Contains("Nme", err.Error);
        }
    }
}
