/*
 * Exercises the direct-debit helpers returned by Common.DirectPaymentHelperInstance and
 * Common.MandateHelperInstance for a Danish LS format and an Icelandic claim format. The tests run
 * from setup and row validation, through building outgoing payment and mandate files, to reading
 * return files back into payment statuses and journal lines. The factories Nets, Iceland, Comp,
 * Trans and Mandates build in-memory records, and SQLCache objects supply the lookup tables. Some
 * tests set DirectDebitId and PaymFormatImport on a helper before calling it. Fixed-width records
 * are checked by substring offsets, and Rec042 writes incoming records at the offsets the readers
 * use.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.DirectDebitPayment;
using Torlatec.DirectDebitPayment.NETS.LS;
using Xunit;
using static Torlatec.Common.PaymentStatusLevel;

namespace TorlatecClient.Tests;

/// <summary>Direct-debit payment and mandate files, return files, status changes, bank helpers.</summary>
public class PaymentJobTests
{
    /// <summary>
    /// Fixed past payment date, used where the tests assert only minimum amounts, matching of
    /// return records or advice text.
    /// </summary>
    static readonly DateTime Easter = new DateTime(2019, 4, 23);
    // A bank day after the collection deadline and within the 90 days Nets allows.
    static readonly DateTime Due = Common.AdjustToNextBankDay(CountryCode.Denmark, DateTime.Today.AddDays(10));
    /// <summary>
    /// Danish company whose CVR appears in the LS header and trailer records and in the mandate
    /// file records.
    /// </summary>
    static readonly CompanyClient Dk = Comp(CountryCode.Denmark, id: "29403743");

    public PaymentJobTests()
    {
        Torlatec.WindowsAPI.Startup.OnLoad();
        Torlatec.ClientTools.Localization.SetLocalizationStrings(null);
        Torlatec.API.Service.IdObject.Init();
    }

    /// <summary>
    /// The default id contains a dash; the Iceland file name expects it without one.
    /// </summary>
    static CompanyClient Comp(CountryCode country, Currencies cur = Currencies.DKK, string id = "510101-2340") =>
        new CompanyClient { _Name = "Firma", _Id = id, _CountryId = country, _CurrencyId = cur };

    /// <summary>
    /// LS format with creditor number 12345, journal DD and bank account 5800. The return-file
    /// tests write records for creditor 12345.
    /// </summary>
    static DebtorPaymentFormatClient Nets() =>
        new DebtorPaymentFormatClient { _ExportFormat = (byte)DirectDebitPaymentExportFormat.NetsDK, _CredDirectDebitId = "12345", _Journal = "DD", _BankAccount = "5800" };

    /// <summary>
    /// Icelandic format with clearing bank 0301. Accounts 8100 and 8200 receive default interest
    /// and claim fees, claims under 100 are refused, and the final due date is ten days after the
    /// payment date.
    /// </summary>
    static DebtorPaymentFormatClientIceland Iceland() =>
        new DebtorPaymentFormatClientIceland { _ExportFormat = (byte)DirectDebitPaymentExportFormat.FinanceStatementIceland, _Bank = IcelandBank.Landsbanki, _BankAccount = "5800",
            _Journal = "DD", _ClearingBank = "0301", _IdentificationMark = "K1", _RecievedDefaultInterestAccount = "8100", _ClaimFeeAccount = "8200", _MinAmount = 100, _FinalDueDateDays = 10 };

    /// <summary>
    /// The row id doubles as the invoice number, so it shows up in claim accounts and in payment
    /// advice text; amount is the open amount to collect.
    /// </summary>
    static DebtorTransDirectDebit Trans(int rowId, string account, DateTime date, double amount, PaymentStatusLevel status = None)
    {
        var t = new DebtorTransDirectDebit { Trans = new DebtorTrans { RowId = rowId, _Account = account, _Invoice = rowId } };
        t._AmountOpen = amount;
        t._PaymentDate = date;
        t._PaymentStatus = status;
        return t;
    }

    /// <summary>
    /// Each listed account gets a registered mandate whose id equals the account. Accounts not
    /// listed have no mandate and fail with MandateNotRegistered.
    /// </summary>
    static SQLTableCache<DebtorPaymentMandateClient> Mandates(params string[] registered) =>
        new SQLTableCache<DebtorPaymentMandateClient>(new SQLCache(registered.Select(a => new DebtorPaymentMandateClient { _DCAccount = a, _AltMandateId = a, _Status = MandateStatus.Registered }).ToArray()));

    /// <summary>
    /// Splits on CRLF or LF and drops empty lines, so a trailing newline adds no entry.
    /// </summary>
    static string[] Lines(string file) => file.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

    // Nets delivery 0602: start record, then one 042 per payment in the columns the readers use.
    static readonly string Start0602 = "LS00212345678LS10602".PadRight(49) + "190423";
    /// <summary>
    /// Layout from offset 0: LS042 (5 characters), the creditor padded to 8, the transaction code
    /// (4) at 13, a fixed 8-digit block, the customer number padded to 15 at 25, nine zeros, the
    /// date (6) at 49, the amount in øre padded to 14 at 55, and a 14-character bank reference at
    /// 69. So 100.00 is passed in as 10000.
    /// </summary>
    static string Rec042(string creditor, string code, string customer, long ore) =>
        "LS042" + creditor.PadLeft(8, '0') + code + "00000001" + customer.PadLeft(15, '0') + new string('0', 9) + "190423" + ore.ToString().PadLeft(14, '0') + "12340000567890";

    [Fact]
    public void NetsCollectionFileFromValidatedPayments()
    {
        var fmt = Nets();
        // The helper is given the format's creditor id before validation and file creation.
        var helper = Common.DirectPaymentHelperInstance(fmt);
        helper.DirectDebitId = fmt._CredDirectDebitId;
        helper.PreValidate(Dk, null, new SQLCache(new[] { new GLDailyJournal { _Journal = "DD", _GenerateVoucher = true } }), fmt, out var pre);
        Assert.Empty(pre);
        var trans = new[] { Trans(7, "1001", Due, 125.50) };
        // The single row passes validation: account 1001 has a registered mandate, and Due is a
        // bank day inside the allowed window.
        helper.ValidatePayments(Dk, trans, fmt, Mandates("1001"), false, false, out var errors);
        Assert.Empty(errors);

        // PaymentId 1234-567890 becomes the bank reference 12340000567890: registration number
        // 1234 followed by account 567890 padded to ten digits.
        var debtors = new SQLCache(new[] { new DebtorClient { _Account = "1001", _PaymentId = "1234-567890" } });
        var lines = Lines(helper.CreatePayments(Dk, trans, Mandates("1001"), debtors, null, fmt).Single().OutputString);
        // Header LS002 and trailer LS992 both carry the company CVR 29403743.
        Assert.Equal(new[] { "LS00229403743", "LS99229403743" }, new[] { lines.First(), lines.Last() }.Select(l => l.Substring(0, 13)));
        var line = lines.Single(l => l.StartsWith("LS042"));
        // The 042 record carries code 0280 at offset 13 and the debtor account, padded to 15, at
        // offset 25.
        Assert.Equal("0280", line.Substring(13, 4));
        Assert.Equal("000000000001001", line.Substring(25, 15));
        // From offset 49: the date as yyMMdd, then 125.50 as 12550 øre padded to 14 digits, then
        // the bank reference.
        Assert.Equal(Due.ToString("yyMMdd") + "0000000001255012340000567890", line.Substring(49, 34));
        // Creating the file sets each row's payment reference to its row id.
        Assert.Equal(7, trans[0]._PaymentRefId);
    }

    [Fact]
    public void NetsSetupAndPaymentRulesReportFailingRows()
    {
        var fmt = Nets();
        // Row 1 is in EUR, and the first word of its error is 'Only'.
        var eur = Trans(1, "1001", Due, 10);
        eur.Trans._Currency = (byte)Currencies.EUR;
        // Each row breaks one rule. Row 2 has no mandate for 1002. Row 3 falls on the Saturday of
        // Due's week (6 minus DayOfWeek added to Due). Row 4 is a week back, moved back to a bank
        // day, so its deadline has passed. Row 5 is 120 days ahead, beyond the window. Rows 6 and
        // 7 collect from 1003 on the same day, and both fail. Row 8 is already FileSent and gets
        // no error.
        var rows = new[]
        {
            eur, Trans(2, "1002", Due, 10), Trans(3, "1001", Due.AddDays(6 - (int)Due.DayOfWeek), 10),
            Trans(4, "1001", Common.AdjustToNextBankDay(CountryCode.Denmark, DateTime.Today.AddDays(-7), false), 10),
            Trans(5, "1001", Common.AdjustToNextBankDay(CountryCode.Denmark, DateTime.Today.AddDays(120)), 10),
            Trans(6, "1003", Due, 10), Trans(7, "1003", Due, 20), Trans(8, "1001", Due, 10, FileSent),
        };
        Common.DirectPaymentHelperInstance(fmt).ValidatePayments(Dk, rows, fmt, Mandates("1001", "1003"), false, false, out var errors);
        // Only the first word of each row's message is compared; a row without an error gives
        // null.
        Assert.Equal(new[] { "Only", "MandateNotRegistered", "PaymentDateNotABankday", "DeadlineHasPassed", "PaymentDateNotValid", "OnlyOneCollectionPerDay", "OnlyOneCollectionPerDay", null },
            Enumerable.Range(1, 8).Select(r => errors.SingleOrDefault(e => e.RowId == r)?.Message.Split(' ')[0]));

        // A merged payment that nets to zero is refused for every row in it.
        var merged = new[] { Trans(1, "1001", Due, 10), Trans(2, "1001", Due, -10) };
        // A shared MergeDataId puts both rows in one merged payment, which nets 10 - 10 = 0.
        foreach (var t in merged)
            t.MergeDataId = "1001-x";
        Common.DirectPaymentHelperInstance(fmt).ValidatePayments(Dk, merged, fmt, Mandates("1001"), true, false, out errors);
        Assert.Equal(new[] { 1, 2 }, errors.Select(e => e.RowId));
    }

    [Fact]
    public void IcelandClaimFileForTheFormatsBank()
    {
        var comp = Comp(CountryCode.Iceland, Currencies.ISK);
        var helper = Common.DirectPaymentHelperInstance(Iceland());
        // Row 2, at 50, is below the format's minimum of 100, so it alone gets an error.
        var rows = new[] { Trans(42, "1001", Easter, 1500), Trans(2, "1001", Easter, 50) };
        helper.ValidatePayments(comp, rows, Iceland(), null, false, false, out var errors);
        Assert.Equal(2, errors.Single().RowId);

        var debtors = new SQLCache(new[] { new DebtorClient { _Account = "1001", _LegalIdent = "120190-3389" } });
        // A single Claim element is expected, for row 42.
        var file = helper.CreatePayments(comp, rows, null, debtors, null, Iceland()).Single();
        var claim = XDocument.Parse(file.OutputString).Root.Elements("Claim").Single();
        // Account joins clearing bank 0301, a fixed middle part and the row id padded to six
        // digits. PayorId is the legal id without its dash, and FinalDueDate is the payment date
        // plus the format's ten days.
        Assert.Equal("0301-66-000042 1201903389 1500.00 2019-05-03", string.Join(" ", new[] { "Account", "PayorId", "Amount", "FinalDueDate" }.Select(n => (string)claim.Element(n))));
        // The file name begins with the format's bank and the company id without its dash.
        Assert.StartsWith("Landsbanki_5101012340", file.FileName);
    }

    [Fact]
    public void NetsMandateRegisterUnregisterAndChangeFiles()
    {
        var fmt = Nets();
        // Debtor with CVR 12345678 and bank reference 1234-567890; the mandate carries the new id
        // 1001 and, for the change file, the old id 999.
        var debtors = new SQLCache(new[] { new DebtorClient { _Account = "1001", _LegalIdent = "12345678", _PaymentId = "1234-567890" } });
        var mandates = new[] { new DebtorMandateDirectDebit { _DCAccount = "1001", MandateId = "1001", OldMandateId = "999" } };
        var helper = Common.MandateHelperInstance(fmt);
        helper.DirectDebitId = "12345";
        // With DirectDebitId set first, pre-validation succeeds; the next test leaves it unset and
        // gets Error.
        Assert.Equal(DirectMandateResults.Success, helper.PreValidateMandates(Dk, fmt, out var pre));
        helper.ValidateRegister(Dk, mandates, debtors, fmt, out var errors);
        Assert.Empty(errors);

        helper.Register(Dk, mandates, debtors, out var register);
        helper.Unregister(Dk, mandates, debtors, fmt, CancellationReason.None, out var unregister);
        helper.Change(Dk, mandates, debtors, fmt, out var change);
        // Register file: the company CVR sits at offset 62 of the first line, and padded to 13 at
        // offset 23 of the second.
        Assert.Equal("29403743", Lines(register)[0].Substring(62, 8));
        Assert.Equal("0000029403743", Lines(register)[1].Substring(23, 13));
        // Third line: record 510, creditor 12345, the mandate id padded to 15, today's date as
        // yyMMdd, the debtor CVR padded to 10, and the bank reference 12340000567890.
        Assert.Equal("51012345000000000001001" + DateTime.Now.ToString("yyMMdd") + "001234567812340000567890", Lines(register)[2].TrimEnd());
        // Unregister uses record 540 with the same creditor and mandate id.
        Assert.StartsWith("54012345000000000001001", Lines(unregister)[2]);
        // The change file ends its third line with the old mandate id 999 padded to 15.
        Assert.EndsWith("000000000000999", Lines(change)[2].TrimEnd());
        Assert.Equal("0000001", Lines(change)[3].Substring(28, 7));
    }

    [Fact]
    public void NetsMandateValidationRefusesIncompleteMandates()
    {
        var fmt = Nets();
        // Each debtor lacks one thing: 1 has no CVR, 2 has a malformed bank reference, and 3 is
        // set to IBAN payment.
        var debtors = new SQLCache(new[] {
            new DebtorClient { _Account = "1", _PaymentId = "1234-567890" },
            new DebtorClient { _Account = "2", _LegalIdent = "12345678", _PaymentId = "12 34" },
            new DebtorClient { _Account = "3", _LegalIdent = "12345678", _PaymentId = "1234567890", _PaymentMethod = PaymentTypes.IBAN } });
        Func<string, string, MandateStatus, DebtorMandateDirectDebit> m = (acc, id, st) => new DebtorMandateDirectDebit { _DCAccount = acc, MandateId = id, _Status = st };
        var helper = Common.MandateHelperInstance(fmt);
        Assert.Equal(DirectMandateResults.Error, helper.PreValidateMandates(Dk, fmt, out var pre));
        // The fourth mandate's id has 16 characters, one over the limit of 15; errors come back in
        // mandate order.
        helper.ValidateRegister(Dk, new[] { m("1", "1", 0), m("2", "2", 0), m("3", "3", 0), m("1", new string('9', 16), 0) }, debtors, fmt, out var errors);
        Assert.Equal(new[] { "Debtor CVR-number is missing", "The Debtor bank account number (BBAN) doesn't have a valid format", "Debtor doesn't have a bank account number", "MandateId may not exceed 15 characters" },
            errors.Select(e => e.Message));

        // A change needs an old mandate id, which this registered mandate lacks.
        Common.MandateHelperInstance(fmt).ValidateChange(Dk, new[] { m("1", "1", MandateStatus.Registered) }, debtors, fmt, out errors);
        Assert.Equal("Column 'Old Mandate' has to be filled in", errors.Single().Message);
    }

    [Fact]
    public void LsAnalyzeFileSplitsReceivedFilesPerCreditor()
    {
        var analyzer = new LSAnalyzeFile();
        // Three 042 records, two for creditor 11111 and one for 22222, so the delivery splits into
        // two per-creditor parts with two and one lines.
        var d = string.Join("\r\n", Start0602, Rec042("11111", "0580", "1001", 100), Rec042("22222", "0530", "2002", 200), Rec042("11111", "0585", "1003", 300));
        Assert.Equal(DirectDebitFileResult.Success, analyzer.AnalyzeFile("D0602.txt", d, out var split));
        Assert.Equal(new[] { "11111 2", "22222 1" }, split.Select(s => s.directDebitId + " " + Lines(s.sbFileContent.ToString()).Length));

        // A text receipt: the spaces are removed from the CVR to give dataSupplierNo, and the
        // creditor number comes from the line after KREDITOR.
        Assert.Equal(DirectDebitFileResult.Success, analyzer.AnalyzeFile("V01.pdf", "CVR-NUMMER: 12 34 56 78\nKREDITOR\n00012345 FIRMA\nFEJL I RECORD 3", out split));
        Assert.Equal("00012345 12345678", split.Single().directDebitId + " " + split.Single().dataSupplierNo);
        // A delivery type the analyzer does not recognise gives Unknown.
        Assert.Equal(DirectDebitFileResult.Unknown, analyzer.AnalyzeFile("D01.txt", d.Replace("0602", "0777"), out split));
    }

    [Fact]
    public void LsReturnFileBooksReceivedAndRejectedPayments()
    {
        // Both rows start as FileSent.
        var paid = Trans(1, "1001", Easter, 100, FileSent);
        var rejected = Trans(2, "2002", Easter, 200, FileSent);
        var helper = Common.DirectPaymentHelperInstance(Nets());
        helper.DirectDebitId = "12345";
        helper.PaymFormatImport = Nets();
        // Record codes: 0580 for 1001 with 10000 øre, which is 100.00; 0530 for 2002; and 0580 for
        // 3003, which has no open row.
        var content = string.Join("\r\n", Start0602, Rec042("12345", "0580", "1001", 10000), Rec042("12345", "0530", "2002", 20000), Rec042("12345", "0580", "3003", 500));
        var file = new DebtorPaymentFile { _Filename = "D0602.txt", _CredDirectDebitId = "12345", _Data = Encoding.ASCII.GetBytes(content) };
        var api = new CrudAPI((Torlatec.API.Service.Session)null, null);
        var res = helper.GetReturnFiles(api, new[] { paid, rejected }, Mandates("1001", "2002"), file, null, null);

        Assert.Equal(DirectPaymentResults.Success, res.Result);
        // Code 0580 marks the paid row as received, and 0530 marks the other row as rejected.
        Assert.Equal(new[] { PaymentReceived, Rejected }, new[] { paid._PaymentStatus, rejected._PaymentStatus });
        // Account 1001 settles row 1. Account 2002 settles row 2 but is put on hold with the
        // rejection text. The 3003 line has no account or settlement, is on hold, and names the
        // unmatched customer in its error info.
        Assert.Equal(new[] { "1001 1  False", "2002 2  Afvist (0530) True", "  (-)3003 True" }, res.PaymentsReceived.Select(p => $"{p.DCAccount} {p.Settlements} {p.ErrorInfo} {p.OnHold}"));

        // A file for creditor 99999, given to a fresh helper that has no creditor id, gives Error.
        file._CredDirectDebitId = "99999";
        Assert.Equal(DirectPaymentResults.Error, Common.DirectPaymentHelperInstance(Nets()).GetReturnFiles(api, new DebtorTransDirectDebit[0], Mandates(), file, null, null).Result);

        // The program's entry: a file whose format is not in the cache stays Pending (no server call), and the summary carries the count.
        Assert.Equal("Total files imported: 0", Common.GetReturnFiles(api, new[] { paid, rejected }, null, Mandates(), new SQLCache(new DebtorPaymentFormatClient[0]), new[] { file }));
        Assert.Equal(DebtorPaymentStatus.Pending, file._Status);
    }

    [Fact]
    public void IcelandPaymentFileBecomesJournalLines()
    {
        // PaymFormatImport supplies the interest, fee and bank accounts used for the journal
        // lines.
        var helper = Common.DirectPaymentHelperInstance(Iceland());
        helper.PaymFormatImport = Iceland();
        var claim = Trans(7, "1001", Easter, 1000, FileSent);
        claim._PaymentRefId = 42;
        // TotalAmount 1070 = 1000 principal + 50 default interest + 20 notice charge; Reference 42
        // matches the claim's _PaymentRefId.
        var xml = "<P><Payment><Reference>42</Reference><BookingDate>2019-04-25</BookingDate><TotalAmount>1070</TotalAmount><DefaultInterestAmount>50</DefaultInterestAmount><NoticeChargeAmount>20</NoticeChargeAmount></Payment></P>";
        var res = helper.GetReturnFiles(null, new[] { claim }, null, new DebtorPaymentFile { _Data = Encoding.UTF8.GetBytes(xml) }, null, null);

        Assert.Equal(PaymentReceived, claim._PaymentStatus);
        // Each part becomes a negative line offset against bank account 5800: debtor 1001 settles
        // row 7 for 1000, account 8100 takes the interest of 50, and account 8200 takes the fee of
        // 20.
        Assert.Equal(new[] { "1001 -1000 7 5800", "8100 -50  5800", "8200 -20  5800" },
            res.NewJournalLines.Cast<GLDailyJournalLineClient>().Select(l => $"{l._Account} {l.Amount} {l._Settlements} {l._OffsetAccount}"));
    }

    [Fact]
    public void StatusChangesFollowThePaymentState()
    {
        var later = DateTime.Today.AddDays(30);
        // Returns the error text from ValidateChangeStatus, which is empty when the change is
        // allowed.
        Func<IDirectPaymentHelper, PaymentStatusLevel, PaymentStatusLevel, DateTime, string> check = (h, from, to, date) =>
        {
            h.ValidateChangeStatus(Dk, Trans(1, "1001", date, 10, from), to, Nets(), out var e);
            return e;
        };
        var ls = Common.DirectPaymentHelperInstance(Nets());
        // Allowed changes: resend a rejected row, hold a new row, and stop a sent row whose date
        // is 30 days away.
        Assert.Equal("", check(ls, Rejected, Resend, later) + check(ls, None, OnHold, later) + check(ls, FileSent, StopPayment, later));
        // Refused changes: resend a sent row, set None to None, hold a processed row, and stop a
        // row that was never sent.
        Assert.All(new[] { check(ls, FileSent, Resend, later), check(ls, None, None, later), check(ls, Processed, OnHold, later), check(ls, None, StopPayment, later) },
            e => Assert.EndsWith("not possible", e));
        // Stopping a sent payment dated today fails on the deadline.
        Assert.StartsWith("'Stop Payment' not possible (Deadline", check(ls, FileSent, StopPayment, DateTime.Today));
    }

    [Fact]
    public void BankHelpersIbanBicAndCalendar()
    {
        // Changing one IBAN check digit makes validation fail. BIC case is ignored, and digits
        // where the country letters belong are refused.
        Assert.True(Common.ValidateIBAN("DK50 0040 0440 1162 43"));
        Assert.False(Common.ValidateIBAN("DK51 0040 0440 1162 43"));
        Assert.True(Common.ValidateBIC("dabadkkkxxx"));
        Assert.False(Common.ValidateBIC("DABA12KK"));

        // A holiday at noon is not a bank day. Moving forward keeps the time of day, and passing
        // false moves backward to the previous bank day instead.
        Assert.False(Common.IsBankDay(CountryCode.Denmark, new DateTime(2019, 4, 22, 12, 0, 0)));
        Assert.Equal(new DateTime(2019, 4, 23, 9, 30, 0), Common.AdjustToNextBankDay(CountryCode.Denmark, new DateTime(2019, 4, 18, 9, 30, 0)));
        Assert.Equal(new DateTime(2019, 4, 17), Common.AdjustToNextBankDay(CountryCode.Denmark, new DateTime(2019, 4, 22), false));
        // Holiday names come back in Danish.
        Assert.Equal("Juleaftensdag", Common.BankHolidayName(CountryCode.Denmark, new DateTime(2019, 12, 24, 10, 0, 0)));
    }

    [Fact]
    public void PaymentAdviceTextAndStatusLog()
    {
        var rec = Trans(123, "1001", Easter, 10);
        // Without a template, a Danish company gets 'Fak:' followed by the invoice number and the
        // company name.
        Assert.Equal("Fak:123 Firma", Common.ExternalMessage(null, rec, Dk));
        // %1 and %2 are replaced by the invoice number and the company name.
        Assert.Equal("Rechnung 123 von Firma", Common.ExternalMessage("Rechnung %1 von %2", rec, Comp(CountryCode.Germany)));
        rec.invoiceNumbers = new StringBuilder("12,13");
        // With invoiceNumbers set, a German company gets 'RG:' followed by the list, and the
        // template is not used.
        Assert.Equal("RG:12,13", Common.ExternalMessage("ignored", rec, Comp(CountryCode.Germany)));
        rec._Message = "Egen tekst";
        // A row's own _Message takes precedence over the template.
        Assert.Equal("Egen tekst", Common.MessageFormat("Faktura %1", rec, Dk));

        var line = new string('x', 99);
        // Twelve lines of 99 characters are cut to the first ten.
        Assert.Equal(string.Join("\n", Enumerable.Repeat(line, 10)), Common.StatusInfoTruncate(string.Join("\n", Enumerable.Repeat(line, 12))));
    }
}
