/*
 * Tests client-side tools that need no server. They cover turning typed filter text into query
 * elements and a sort comparer, label lookup with user labels and per-thread labels, and
 * compression round trips. They also cover the binary encoding of money and dates, the display of
 * PriceDouble and EmptyDateTime, cached references, merging key words into mail text, and assorted
 * helpers. Most tests call Client.Init first. The test that swaps ClientHelper.dlgGetCache puts
 * the old delegate back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;
using Xunit;

namespace TorlatecClient.Tests
{
    public class ClientToolsTests
    {
        [Fact]
        public void FilterSortHelper_TurnsUserInputIntoFiltersAndSortOrder()
        {
            Client.Init();
            // Each Filter holds what a user typed for a column: a range plus an exclusion, a
            // contains pattern, enum texts in mixed case, a blank Vat, a column that
            // GLAccountClient lacks, and a date typed as DateTime.
            var helper = new FilterSortHelper(typeof(GLAccountClient), new[] {
                new Filter { name = "Account", value = "1000..1999;!1500" }, new Filter { name = "Name", value = "*bank*" },
                new Filter { name = "AccountType", value = "Sum;header" }, new Filter { name = "Vat", value = " " },
                new Filter { name = "NoSuchColumn", value = "1" }, new Filter { name = "FromDate", value = "2024-01-01", parameterType = typeof(DateTime) } },
                new[] { new SortingProperties("Account") { Ascending = false } });

            var pairs = helper.GetPropValuePair(out var errors).ToDictionary(p => p.Prop);
            Assert.Null(errors);
            Assert.Equal(new[] { "Account", "Name", "AccountType", "FromDate" }, pairs.Keys);  // blank input and unknown columns are left out
            var account = pairs["Account"].OrList;
            // A range becomes a single GreaterThanEqual node that holds both ends, with Value 1000
            // and SecundaryValue 1999.
            Assert.Equal(CompareOperator.GreaterThanEqual, account[0].Opr);
            Assert.Equal(("1000", "1999"), (account[0].Value, account[0].SecundaryValue));
            // "!1500" becomes a second OR node marked IsNot.
            Assert.True(account[1].IsNot);
            Assert.Equal("1500", account[1].Value);
            Assert.Equal((CompareOperator.Contains2, "bank"), (pairs["Name"].OrList[0].Opr, pairs["Name"].OrList[0].Value));
            Assert.Equal(new[] { "1", "0" }, pairs["AccountType"].OrList.Select(n => n.Value));  // enum texts become stored values
            // A DateTime-typed filter keeps its text in Arg instead of building OrList nodes.
            Assert.Equal("2024-01-01", pairs["FromDate"].Arg);

            // Changing UserInput on FilterProperties alters what the next GetPropValuePair call
            // builds.
            helper.FilterProperties.First(f => f.PropertyName == "AccountType").UserInput = "Sum;Bogus";
            pairs = helper.GetPropValuePair(out errors).ToDictionary(p => p.Prop);
            // "Bogus" is not an account type, so one error is reported and the whole AccountType
            // filter is dropped, even though Sum alone was valid.
            Assert.Single(errors);
            Assert.False(pairs.ContainsKey("AccountType"));

            helper.GetSortProperties(false);
            var accounts = new[] { new GLAccountClient { _Account = "1000" }, new GLAccountClient { _Account = "3000" }, new GLAccountClient { _Account = "2000" } };
            // The comparer from GetPropSort follows Account descending, so 1000, 3000, 2000 sort
            // to 3000, 2000, 1000.
            Array.Sort((Array)accounts, helper.GetPropSort());
            Assert.Equal(new[] { "3000", "2000", "1000" }, accounts.Select(a => a._Account));
        }

        [Fact]
        public void Localization_LabelsUserLabelsLanguagesAndAppEnums()
        {
            Client.Init();
            var en = Localization.GetLocalization(Language.en);
            // An unknown key comes back unchanged.
            Assert.Equal("NoSuchLabel", Localization.lookup("NoSuchLabel"));
            Assert.Equal("Position (Row & Column)", en.Lookup("PositionRowCol"));  // composed from other labels
            en.AddUserLabel("Debtor", "Customer");
            // The user label is found with lowercase "debtor", so lookup ignores case.
            Assert.Equal("Customer", Localization.lookup("debtor"));
            Localization.ResetAllUserLabels();
            // ResetAllUserLabels removes Customer, and the built-in text returns.
            Assert.Equal("Debtor", Localization.lookup("Debtor"));
            // a view with its own labels, set for this thread only
            var view = new Localization(Language.en, new Dictionary<string, string> { { "Debtor", "Client" } });
            Localization.SetThreadGlobalLanguage(view);
            Assert.Equal("Client", Localization.lookup("Debtor", Language.en));
            // Set back to null so the view's labels do not carry into the lookups that follow on
            // this thread.
            Localization.SetThreadGlobalLanguage(null);
            // a language without a text file falls back to English
            Assert.Equal("Debtor", Localization.lookup("Debtor", Language.da));

            // AccountType accepts text in any case; it is stored as the enum and read back as
            // "Sum".
            var acc = new GLAccountClient { AccountType = "sum" };
            Assert.Equal(GLAccountTypes.Sum, acc.AccountTypeEnum);
            Assert.Equal("Sum", acc.AccountType);
            // Unknown text gives index -1, and an out-of-range number gives null.
            Assert.Equal(-1, AppEnums.GLAccountTypes.IndexOf("Bogus"));
            Assert.Null(AppEnums.GLAccountTypes.ToString(200));
        }

        [Fact]
        public void Compression_RoundTripsThroughEveryForm()
        {
            Client.Init();
            // The numbers 0 to 1999 joined by ";" make repetitive ASCII that must pack to less
            // than half its size.
            var data = Encoding.ASCII.GetBytes(string.Join(";", Enumerable.Range(0, 2000)));
            var w = StreamingManagerReuse.Create();
            w.write(data, 0, data.Length);
            // The packed bytes are then decoded four ways, and each way must give the input back
            // exactly.
            var packed = Compression.CompressAndRelease(w);
            Assert.True(packed.Length < data.Length / 2);
            Assert.Equal(data, Compression.UncompressBuf(packed));
            // Uncompress and Decompress.run return readers, so exactly data.Length bytes are read
            // from them.
            Assert.Equal(data, Compression.Uncompress(packed).readBytes(data.Length));
            Assert.Equal(data, Torlatec.API.Decompress.run(packed, 0).readBytes(data.Length));
            Assert.Equal(data, Compression.UncompressStream(new MemoryStream(packed)).ToArray());
        }

        [Fact]
        public void Streaming_MoneyInHundredthsAndPackedDates()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // Amounts are stored in hundredths: 1.238 comes back as 1.23, so the third decimal is
            // dropped rather than rounded up.
            foreach (var m in new[] { 19.99, -19.99, 1.238 })
                Torlatec.Common.Streaming.writeMoney(m, w);
            // The length is taken before the zero is written, so the zero's size can be measured
            // on its own.
            var length = ms.Length;
            Torlatec.Common.Streaming.writeMoney(0d, w);
            Assert.Equal(length + 1, ms.Length);  // 0 is one byte
            Torlatec.Common.Streaming.writeSmallDate(new DateTime(2024, 3, 15), w);
            Torlatec.Common.Streaming.writeSmallDate(new DateTime(2001, 12, 31), w);
            // DateTime.MinValue must also survive the packed date format.
            Torlatec.Common.Streaming.writeSmallDate(DateTime.MinValue, w);
            ms.Position = 0;
            var r = new BinaryReader(ms);
            Assert.Equal(new[] { 19.99, -19.99, 1.23, 0d }, Enumerable.Range(0, 4).Select(i => Torlatec.Common.Streaming.readMoney(r)));
            Assert.Equal(new DateTime(2024, 3, 15), Torlatec.Common.Streaming.readSmallDate(r));
            Assert.Equal(new DateTime(2001, 12, 31), Torlatec.Common.Streaming.readSmallDate(r));
            Assert.Equal(DateTime.MinValue, Torlatec.Common.Streaming.readSmallDate(r));
            // The position ending at the stream's length shows that the reads consumed exactly the
            // bytes that were written.
            Assert.Equal(ms.Length, ms.Position);
        }

        [Fact]
        public void PriceDoubleDecimalsAndEmptyDateTime()
        {
            var inv = CultureInfo.InvariantCulture;
            // N2 pads to two decimals but keeps any further decimals the value has: 12.345 and
            // -0.1234 stay whole, while N1 gives 12.3.
            Assert.Equal("12.50", new PriceDouble(12.5).ToString("N2", inv));
            Assert.Equal("12.345", new PriceDouble(12.345).ToString("N2", inv));
            Assert.Equal("-0.1234", new PriceDouble(-0.1234).ToString("N2", inv));
            Assert.Equal("12.3", new PriceDouble(12.345).ToString("N1", inv));
            // Zero prints as empty text.
            Assert.Equal(string.Empty, new PriceDouble(0).ToString("N2", inv));
            // Without a format, string.Format shows all three decimals.
            Assert.Equal("Price 12.345", string.Format(inv, "Price {0}", new PriceDouble(12.345)));

            var day = new DateTime(2024, 3, 15);
            Assert.Equal(day.ToShortDateString(), new EmptyDateTime(day).ToString());
            Assert.Equal(string.Empty, new EmptyDateTime().ToString());
            // 1900-01-01 prints as empty text, just like the default value.
            Assert.Equal(string.Empty, new EmptyDateTime(new DateTime(1900, 1, 1)).ToString(null, inv));
            // A set date compares greater than an empty one, through both the typed and the object
            // overloads of CompareTo.
            Assert.Equal(1, new EmptyDateTime(day).CompareTo(new EmptyDateTime()));
            Assert.Equal(new[] { -1, -1 }, new[] { new EmptyDateTime().CompareTo(new EmptyDateTime(day)), new EmptyDateTime().CompareTo((object)new EmptyDateTime(day)) });
        }

        [Fact]
        public void ClientRows_ShowTheirOwnFieldsAndReferences()
        {
            // The underscore fields read back unchanged through the nullable properties.
            var line = new DebtorDeliveryNoteLineClient { _DiscountPct = 10, _Discount = 25.5 };
            Assert.Equal(new double?[] { 10, 25.5 }, new[] { line.DiscountPct, line.Discount });

            Client.Init();
            var employee = new EmployeeClient { _Number = "E1", _Name = "Anna" };
            var getCache = ClientHelper.dlgGetCache;
            // Swaps in a cache that answers Employee with the single test employee and passes
            // every other type on to the old delegate.
            ClientHelper.dlgGetCache = (id, type) => type == typeof(Employee) ? new SQLCache(new[] { employee }) : getCache(id, type);
            try
            {
                // EmployeeRef finds the employee in that cache by its number, E1.
                Assert.Same(employee, new ProjectBudgetPivotClient { _CompanyId = 1, _Employee = "E1" }.EmployeeRef);
            }
            finally
            {
                ClientHelper.dlgGetCache = getCache;
            }
        }

        [Fact]
        public void CheckDebtorKeyWords_MergesRecordValuesIntoMailText()
        {
            Client.Init();
            var debtor = new DebtorClient { _Account = "D1", _Name = "Anna", CreditMax = 1234.5, _Language = Language.en };
            // Tokens take the form {Table.Field}. A suffix such as .0.00 formats the value,
            // unknown Debtor fields and Invoice tokens become empty text, and a token for an
            // unknown table stays as written.
            Assert.Equal("Dear Anna (D1), limit 1,234.50 / 1234.50; ; {Other.Name}", UtilFunctions.CheckDebtorKeyWords(
                "Dear {Debtor.Name} ({Debtor.Account}), limit {Debtor.CreditMax} / {Debtor.CreditMax.0.00}; {Debtor.Nope}{Invoice.InvoiceNumber}; {Other.Name}", debtor));
            var rows = new List<TorlatecBaseEntity> { new GLAccountClient { _Account = "1000", _Name = "Cash" } };
            // With a list of rows, both GLAccount and GLAccountClient name the account row; its
            // unknown field becomes empty, which leaves the trailing space.
            Assert.Equal("1000 Cash ", UtilFunctions.CheckDebtorKeyWords("{GLAccount.Account} {GLAccountClient.Name} {GLAccount.Nope}", rows, Language.en));
        }

        [Fact]
        public void UtilFunctions_NamesErrorsDistanceAndEncodings()
        {
            Client.Init();
            Assert.Equal("United Kingdom", UtilFunctions.CountryName(CountryCode.UnitedKingdom));
            Assert.Null(UtilFunctions.CountryName(CountryCode.None));
            // Underscores become spaces, and each capital letter starts a new word.
            Assert.Equal("Account Type Name", UtilFunctions.PascalToSpace("AccountType_Name"));
            // The distance value 12345 comes back as 12.3, and a response with no rows gives 0.
            Assert.Equal(12.3, UtilFunctions.GetDistance("{\"rows\":[{\"elements\":[{\"distance\":{\"value\":12345}}]}]}", 1));
            Assert.Equal(0, UtilFunctions.GetDistance("{\"rows\":[]}", 1));
            // With five dimensions every dimension property of each group of five is named.
            var comp = new CompanyClient { NumberOfDimensions = 5, _Dim1 = "D1", _Dim2 = "D2", _Dim3 = "D3", _Dim4 = "D4", _Dim5 = "D5" };
            var dims = UtilFunctions.GetDimensionPropertiesInfoFromType(typeof(GLAccountClient));
            // Each entry of the list gets the company's dimension name, so doubling the list
            // yields D1 to D5 twice.
            Assert.Equal(new[] { "D1", "D2", "D3", "D4", "D5", "D1", "D2", "D3", "D4", "D5" }, UtilFunctions.GetAllDimensionProperties(comp, dims.Concat(dims).ToList()));
            // The semicolon-separated message becomes "Source: Account=Missing, Cash", and each
            // part of the error sits on its own CRLF-separated line.
            Assert.Equal("Error: ReferenceIntegrity\r\nFunction: Delete\r\nSource: Account=Missing, Cash\r\nRefInProperty: Vat",
                UtilFunctions.FormatError(ErrorCodes.ReferenceIntegrity, new StandardError { message = "Property;Account;Missing;Cash", inFunction = "Delete", inProperty = "Vat" }));

            var text = "Kr. Æblegade 1";
            var latin = Encoding.GetEncoding("iso-8859-1");
            // UTF-8 without a preamble, UTF-16 with its preamble, and Latin-1 bytes all read back
            // as the same text when latin is passed in; the Æ makes the three byte forms differ.
            foreach (var bytes in new[] { Encoding.UTF8.GetBytes(text), Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(text)).ToArray(), latin.GetBytes(text) })
                Assert.Equal(text, UtilFunctions.CreateStreamReader(new MemoryStream(bytes), latin).ReadToEnd());
        }
    }
}
