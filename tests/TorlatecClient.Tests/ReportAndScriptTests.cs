using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlatec.API;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Plugin;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.Service;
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
        static Client()
        {
            Torlatec.WindowsAPI.Startup.OnLoad();
            Localization.SetLocalizationStrings(null);
            new Torlatec.ClientTools.Decompress();
            IdObject.Init();
        }

        public static void Init() { }
    }

    /// <summary>
    /// Answers every byte call with Reply, as the server would; the request is dropped.
    /// </summary>
    sealed class ReplyService : ITorlatecService
    {
        public byte[] Reply;
        public Task<byte[]> Call(Session ses, StreamingManagerReuse cs) { cs.Release(); return Task.FromResult(Reply); }
        public byte[] CallSync(Session ses, StreamingManagerReuse cs) => Call(ses, cs).Result;
        public Task<long> CallLong(Session ses, StreamingManagerReuse cs) => throw new NotSupportedException();
        public Task<ErrorCodes> CallErrorCode(Session ses, StreamingManagerReuse cs) => throw new NotSupportedException();
        public Task<ErrorCodes> CallErrorCodeAsync(Session ses, StreamingManagerReuse cs) => throw new NotSupportedException();
        public void CallVoid(Session ses, StreamingManagerReuse cs) => throw new NotSupportedException();
        public long CallSyncLong(Session ses, StreamingManagerReuse cs) => throw new NotSupportedException();
        public ErrorCodes CallSyncErrorCode(Session ses, StreamingManagerReuse cs) => throw new NotSupportedException();

        /// <summary>
        /// A query reply: the records and the control byte, raw after 4 zero bytes or deflated.
        /// </summary>
        public static byte[] Records(bool compress, params TorlatecStreamableEntity[] recs)
        {
            var w = StreamingManagerReuse.Create();
            if (!compress)
                w.FillEmpty(4);
            w.ToStream(recs);
            w.writeByte0();
            return compress ? Compression.CompressAndRelease(w) : w.ToByteArrayAndExit();
        }
    }

    public class ReportAndScriptTests
    {
        static GLAccountClient Acc(int id, string no, GLAccountTypes type, string sumInfo = null, int saveIn = 0)
        {
            return new GLAccountClient { RowId = id, _Account = no, _AccountType = (byte)type, _SumInfo = sumInfo, _SaveTotal = saveIn };
        }

        [Fact]
        public void J26_Format_SumsRangesAndEvaluatesFormulasPerDimension()
        {
            Client.Init();
            // A posting account is one whose type is above GroupEnd (GLAccount._PostingAccount).
            var posting = GLAccountTypes.GroupEnd + 1;
            var formula = Acc(4, "2000", GLAccountTypes.CalculationExpression, "Sum(1) * 2 - Account[1000]");
            formula._DimUsed = 1;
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

            Assert.Equal(new[] { "1000", "1010", "1500", "1999", "2000", "2100" }, h.Keys);
            Assert.Equal(14000, h["1000"].SumAll());
            Assert.Equal(-2500, h["1010"].SumAll());
            Assert.Equal(100, h["1500"].SumAll());
            Assert.Equal(11600, h["1999"].SumAll());
            // per dimension 1 value: Sum(1) * 2 - Account 1000; folded to the dimension the formula uses
            Assert.Equal(new[] { "0:-4800", "1:10000", "2:4000" },
                h["2000"].SumOfDimensions.Select(b => (b.Dimensions?[0] ?? 0) + ":" + (b._Debit - b._Credit)).OrderBy(s => s));
            // a missing sum is 0, and a division by 0 gives 0
            Assert.Equal(0, h["2100"].SumAll());
        }

        [Fact]
        public void J55_TriggersAndCalculatedFields_LoadParseAndRun()
        {
            Client.Init();
            // the connection's own WCF client is never called; keep it off the built-in hosts
            Environment.SetEnvironmentVariable("TORLATEC_SERVER", "localhost");
            var service = new ReplyService();
            var session = new Session(new TorlatecConnection(service));
            // a saved logged-in session (Session.ToArray layout): internal key 0, compressed replies
            var st = StreamingManagerReuse.Create();
            st.writeNum(0); st.writeNum(0); st.writeByte(1); st.writeByte(1);
            st.write(new byte[16], 0, 16); st.ToStream(new User());
            StreamingManager.writeSmallDateTime(DateTime.Now, st); st.writeNum(0); st.writeNum(0); st.writeByte0();
            session.FromArray(st.ToByteArrayAndExit());
            session.NoCheck = true;
            // a company as it arrives from the server
            var api = new QueryAPI(session, (Company)StreamingManager.Clone(new CompanyClient()));
            var rec = new GLAccountClient { _Account = "1000", _Name = "Cash", _CurBalance = 12345 };

            var trigger = new TableTrigger { _Script = "Name = Account + ' bank'; _Percentage = CurBalance > 100" };
            var broken = new TableTrigger { _Script = "Name = " };
            trigger.SetMaster(rec); broken.SetMaster(rec);
            service.Reply = ReplyService.Records(false, trigger, broken);  // raw: 4 zero bytes, then the records
            var triggers = new DynamicTriggers();
            triggers.Load(api).Wait();
            Assert.True(SpinWait.SpinUntil(() => triggers.HasValues, 5000));
            var run = triggers.GetProps(rec);
            Assert.Single(run);  // a script that does not parse is dropped
            run[0].expr.Evaluate(rec, null);
            Assert.Equal("1000 bank", rec._Name);
            Assert.True(rec._Percentage);

            var field = new TableProperty { _Script = "CurBalance * 2", _PropertyType = CustomTypeCode.Double };
            var unknown = new TableProperty { _Script = "Foo + 1", _PropertyType = CustomTypeCode.Double };
            field.SetMaster(rec); unknown.SetMaster(rec);
            service.Reply = ReplyService.Records(true, field, unknown);  // deflated
            var props = new DynamicsProperty();
            props.Load(api).Wait();
            Assert.True(SpinWait.SpinUntil(() => props.HasValues, 5000));
            var calc = Assert.Single(props.GetProps(rec));  // a name the record does not have is refused
            Assert.Equal(246.9, (double)UtilFunctions.GetCalculatedFieldValue(calc, rec, out var evaluating), 9);
            // a record without the member fails once, and the field is switched off
            Assert.True(double.IsNaN((double)UtilFunctions.GetCalculatedFieldValue(calc, new object(), out evaluating)));
            Assert.True(calc.HasException);
            Assert.Null(UtilFunctions.GetCalculatedFieldValue(calc, rec, out evaluating));
        }

        [Fact]
        public void J55_Script_RulesDivisionByZeroAndSyntaxErrors()
        {
            var ts = new TorlatecScript(false);
            double V(string s) => ts.parse(s, ValueType.Number).expr.Value();
            Assert.Equal(7, V("1 + 2 * 3"));
            Assert.Equal(-4, V("-(1 + 3)"));
            Assert.Equal(0, V("10 / 0"));
            Assert.Equal(2, V("1 < 2 and not (2 = 3) ? 2 : 3"));
            Assert.Equal(1, V("'b' > 'a' or 1 / 0"));
            Assert.Equal("ab1", ts.parse("'a' + \"b\" + 1", ValueType.String).expr.sValue());
            Assert.Null(ts.parse("  ", ValueType.Number));
            foreach (var (bad, error) in new[] { ("1 +", "unexpected end of script"), ("(1", "')' expected"), ("'abc", "text is not closed"),
                ("2 $ 3", "unexpected character '$'"), ("Sum(1)", "unknown function 'Sum'"), ("1 2", "';' or end of script expected") })
            {
                Assert.Null(ts.parse(bad, ValueType.Number));
                Assert.StartsWith(error, ts.px.LastError);
            }
        }

        [Fact]
        public void J55_CSharpScripts_CompileRunAndReportTheLine()
        {
            Client.Init();
            var rec = new GLAccountClient { _Account = "1000", _Name = "Cash" };
            var value = new TorlatecScript(true) { RecordType = typeof(GLAccountClient), ReturnValue = true }.parse("rec._Name + \" \" + rec._Account", ValueType.String);
            Assert.Equal("Cash 1000", value.method.ReturnValue(rec));
            new TorlatecScript(true) { RecordType = typeof(GLAccountClient) }.parse("rec._Name = \"Bank\"", ValueType.Boolean).Evaluate(rec, null);
            Assert.Equal("Bank", rec._Name);
            Assert.Null(DynamicFunction.TestCompile("rec._Name = \"Bank\"", typeof(GLAccountClient), false));
            var err = DynamicFunction.TestCompile("rec.Nme = \"Bank\"", typeof(GLAccountClient), false);
            Assert.Equal(1, err.Line);
            Assert.Contains("Nme", err.Error);
        }
    }
}
