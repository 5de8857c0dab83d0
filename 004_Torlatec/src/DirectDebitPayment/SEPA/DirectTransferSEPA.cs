/*
 * Builds the values a SEPA direct-debit payment file needs and adjusts them per company country:
 * message, file and payment-info ids, file names, cleaned names, BIC and IBAN, address lines,
 * rounded control sums, and flags for optional elements. BankSpecTypeInstance picks a subclass by
 * country, and each subclass overrides only the hooks that differ from the base defaults. The
 * caller then fills the public fields, calls AllowedCharactersRegEx and ReplaceCharactersRegEx to
 * set up the text-cleaning patterns, and queries the other methods, which read that shared state.
 * A StringWriter subclass reports a chosen encoding. The second namespace holds the data classes
 * for transactions, mandates, received payments, errors and responses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.ClientTools;
using Torlatec.DataModel;
using System.Text.RegularExpressions;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using System.Xml.Serialization;
using System.IO;

namespace Torlatec.DirectDebitPayment.SEPA
{
    /// <summary>
    /// Base strategy with virtual hooks. Constructors set only debPaymFormat, so company,
    /// bankStatement and numberSeqPaymentFileId must be assigned before any method that reads them,
    /// or those methods throw NullReferenceException on the null field.
    /// </summary>
    abstract class BankSpecificSettings
    {
        public DebtorPaymentFormatClientSEPA debPaymFormat;
        public string companyCountryId;
        public int numberSeqPaymentFileId;
        public Company company;
        public BankStatement bankStatement;
        /// <summary>
        /// Filled only when AllowedCharactersRegEx is called. Every name, address and id cleaner
        /// passes it to Common.RegularExpressionReplace.
        /// </summary>
        protected string allowedCharactersRegEx;
        /// <summary>
        /// Filled only when ReplaceCharactersRegEx is called. It stays null in every class except
        /// the German one.
        /// </summary>
        protected Dictionary<string, string> replaceCharactersRegEx;

        /// <summary>
        /// Copies the incoming format into a new SEPA-specific format object, then chooses the
        /// subclass from the company's country. Any country other than Denmark, the Netherlands or
        /// Germany gets the default settings. The company is used here only for that choice and is
        /// not stored.
        /// </summary>
        public static BankSpecificSettings BankSpecTypeInstance(DebtorPaymentFormat debPaymFormat, Company company)
        {
            var format = new DebtorPaymentFormatClientSEPA();
            StreamingManager.Copy(debPaymFormat, format);
            switch(company._CountryId)
            {
                case CountryCode.Denmark: return new BankSpecificSettingsDK(format);
                case CountryCode.Netherlands: return new BankSpecificSettingsNL(format);
                case CountryCode.Germany: return new BankSpecificSettingsDE(format);
                default: return new BankSpecificSettingsDefault(format);
            }
        }

        /// <summary>
        /// The base and the German override both return UTF-8, and no other class here changes it.
        /// </summary>
        public virtual Encoding EncodingFormat()
        {
            return Encoding.UTF8;
        }

        public virtual void AllowedCharactersRegEx()
        {
            // A negated class: every character outside it is removed or replaced. Inside the
            // brackets the '-' is escaped, so it keeps only space, '-' and '?' there, not a range.
            allowedCharactersRegEx = @"[^a-zA-Z0-9 \-?:().,'+/]";
        }

        /// <summary>
        /// A null map means no character-to-text substitutions in the base.
        /// </summary>
        public virtual void ReplaceCharactersRegEx()
        {
            replaceCharactersRegEx = null;
        }

        public virtual string MessageId()
        {
            // "TORLATEC" plus two 7-digit zero-padded numbers. Company 42 with file 15 gives
            // "TORLATEC00000420000015" (21 chars). PadLeft never shortens, so longer numbers make
            // the id longer.
            return string.Format("{0}{1}{2}", "TORLATEC", company.CompanyId.ToString().PadLeft(7, '0'), numberSeqPaymentFileId.ToString().PadLeft(7, '0'));
        }
        
        public virtual string Filename(DirectDebitScheme schemeType)
        {
            return string.Format("{0}_{1}_{2}_{3}_{4}", "SEPA", schemeType, numberSeqPaymentFileId.ToString().PadLeft(5, '0'), company.CompanyId, DateTime.Now.Ticks);

        }

        /// <summary>
        /// Null becomes empty. [^\w\d] removes every character that is not a letter, a digit or an
        /// underscore, and the result is uppercased, so "daba dk-kk" becomes "DABADKKK".
        /// </summary>
        public virtual string CompanyBIC()
        {
            var BIC = this.bankStatement._SWIFT ?? string.Empty;
            if (BIC != string.Empty)
            {
                BIC = Regex.Replace(BIC, @"[^\w\d]", "");
                BIC = BIC.ToUpper();
            }
            return BIC;
        }

        /// <summary>
        /// Same cleanup as CompanyBIC, applied to the bank statement's IBAN.
        /// </summary>
        public virtual string CompanyIBAN()
        {
            var IBAN = this.bankStatement._IBAN ?? string.Empty;
            if (IBAN != string.Empty)
            {
                IBAN = Regex.Replace(IBAN, @"[^\w\d]", "");
                IBAN = IBAN.ToUpper();
            }
            return IBAN;
        }

        /// <summary>
        /// CompanyName and CreditorName both read company._Name through the same cleaning, so they
        /// match unless a subclass overrides one of them.
        /// </summary>
        public virtual string CompanyName()
        {
            return Common.RegularExpressionReplace(company._Name, allowedCharactersRegEx, replaceCharactersRegEx);
        }

        /// <summary>
        /// The base returns null for every address. Only the Dutch subclass supplies address lines,
        /// and no class here overrides the country methods.
        /// </summary>
        public virtual string[] CompanyAddress()
        {
            return null;
        }

        public virtual string CompanyCountry()
        {
            return null;
        }

        public virtual string CreditorName()
        {
            return Common.RegularExpressionReplace(company._Name, allowedCharactersRegEx, replaceCharactersRegEx);
        }

        public virtual string[] CreditorAddress()
        {
            return null;
        }

        public virtual string CreditorCountry()
        {
            return null;
        }

        /// <summary>
        /// The base returns null. Only the Danish subclass returns values, and only for Nordea.
        /// </summary>
        public virtual string Identification()
        {
            return null;
        }

        public virtual string SchemeNameCd()
        {
            return null;
        }

        /// <summary>
        /// The debtor's BIC comes from _SWIFT and its IBAN from BankAccount, both cleaned the same
        /// way as the company's.
        /// </summary>
        public virtual string DebtorBIC(DebtorClient debtor)
        {
            var BIC = debtor._SWIFT ?? string.Empty;
            if (BIC != string.Empty)
            {
                BIC = Regex.Replace(BIC, @"[^\w\d]", "");
                BIC = BIC.ToUpper();
            }
            return BIC;
        }

        public virtual string DebtorIBAN(DebtorClient debtor)
        {
            var IBAN = debtor.BankAccount ?? string.Empty;
            if (IBAN != string.Empty)
            {
                IBAN = Regex.Replace(IBAN, @"[^\w\d]", "");
                IBAN = IBAN.ToUpper();
            }
            return IBAN;
        }

        public virtual string DebtorName(DebtorClient debtor)
        {
            return Common.RegularExpressionReplace(debtor.Name, allowedCharactersRegEx, replaceCharactersRegEx);
        }

        public virtual string[] DebtorAddress(DebtorClient debtor)
        {
            return null;
        }

        public virtual string DebtorCountry(DebtorClient debtor)
        {
            return null;
        }

        /// <summary>
        /// The double becomes a decimal, and Math.Round uses to-even rounding at the midpoint, so
        /// 10.125 gives 10.12 rather than 10.13.
        /// </summary>
        public virtual decimal CtrlSumHeader(double ctrlSum)
        {
            return Math.Round((decimal)ctrlSum, 2);
        }

        /// <summary>
        /// The base leaves both control sums unflagged but flags the transaction count. The German
        /// and Dutch subclasses change these flags.
        /// </summary>
        public virtual bool CtrlSumHeaderSpecified()
        {
            return false;
        }

        public virtual decimal CtrlSum(double ctrlSum)
        {
            return Math.Round((decimal)ctrlSum, 2);
        }

        public virtual bool CtrlSumSpecified()
        {
            return false;
        }

        public virtual bool NbOfTxsSpecified()
        {
            return true;
        }

        public virtual bool BatchBooking()
        {
            return false;
        }

        public virtual bool TestMarked()
        {
            return false;
        }

        /// <summary>
        /// Returns the id unchanged. No subclass here overrides it.
        /// </summary>
        public virtual string IdentificationId(string identificationId)
        {
            return identificationId;
        }

        /// <summary>
        /// File 15 and record 3 give "000015-000003-MERGED", 20 characters. This overload does no
        /// truncation, and PadLeft does not shorten longer numbers.
        /// </summary>
        public virtual string PaymentInfoId(int fileSeqNumber, int recordSeqNumber)
        {
            var compId = string.Format("{0}-{1}-MERGED", fileSeqNumber.ToString().PadLeft(6, '0'), recordSeqNumber.ToString().PadLeft(6, '0'));
            return Common.RegularExpressionReplace(compId, allowedCharactersRegEx, replaceCharactersRegEx);
        }

        /// <summary>
        /// File 15 with account "ABC" gives "15-ABC". The string is cleaned first, then cut to 35
        /// characters.
        /// </summary>
        public virtual string PaymentInfoId(int fileSeqNumber, string account)
        {
            var compId = string.Format("{0}-{1}", fileSeqNumber, account);
            compId = Common.RegularExpressionReplace(compId, allowedCharactersRegEx, replaceCharactersRegEx);
            if (compId.Length > 35)
                compId = compId.Substring(0, 35);
            return compId;
        }

        /// <summary>
        /// Sequence number, a dash, then the collection date as eight yyyyMMdd digits, cleaned and
        /// capped at 35 characters.
        /// </summary>
        public virtual string PaymentInfoId(int fileSeqNumber, DateTime collectionDate)
        {
            var compId = string.Format("{0}-{1}", fileSeqNumber, collectionDate.ToString("yyyyMMdd"));
            compId = Common.RegularExpressionReplace(compId, allowedCharactersRegEx, replaceCharactersRegEx);
            if (compId.Length > 35)
                compId = compId.Substring(0, 35);
            return compId;
        }

        /// <summary>
        /// The text is cleaned and cut to c*140 characters, then split into pieces of up to 140
        /// characters taken at indexes divisible by 140. With c = 1, 200 characters yield one
        /// 140-character item, 50 characters yield one 50-character item, and empty cleaned text
        /// yields an empty list.
        /// </summary>
        public virtual List<string> Ustrd(string externalAdvText)
        {
            const int c = 1;
            const int maxStrLen = 140;

            var ustrdText = Common.RegularExpressionReplace(externalAdvText, allowedCharactersRegEx, replaceCharactersRegEx);
            if (ustrdText != string.Empty)
            {
                if (ustrdText.Length > c * maxStrLen)
                    ustrdText = ustrdText.Substring(0, c * maxStrLen);
                // Each character index is projected, and only multiples of maxStrLen start a
                // piece. The last piece takes whatever remains.
                return ustrdText.Select((x, i) => i).Where(i => i % maxStrLen == 0).Select(i => ustrdText.Substring(i, ustrdText.Length - i >= maxStrLen ? maxStrLen : ustrdText.Length - i)).ToList();
            }
            else
                return new List<string>();
        }
    }

    /// <summary>
    /// German settings differ in the character set, the substitution map, the file name and the
    /// control-sum and transaction-count flags, which depend on the configured bank.
    /// </summary>
    class BankSpecificSettingsDE : BankSpecificSettings
    {
        public BankSpecificSettingsDE(DebtorPaymentFormatClientSEPA debPaymFormat)
        {
            this.debPaymFormat = debPaymFormat;
        }

        public override Encoding EncodingFormat()
        {
            return Encoding.UTF8;
        }

        public override void AllowedCharactersRegEx()
        {
            // Adds German umlauts and ß to the kept characters. The '-' is escaped as in the
            // base.
            allowedCharactersRegEx = @"[^a-zA-Z0-9äöüÄÖÜß \-?:().,'+/]";
        }

        /// <summary>
        /// Maps Æ, Ø and Å, upper and lower case, to two-letter spellings such as "AE" and "oe".
        /// </summary>
        public override void ReplaceCharactersRegEx()
        {
            replaceCharactersRegEx = new Dictionary<string, string>() { { "Æ", "AE" }, { "Ø", "OE" }, { "Å", "AA" }, { "æ", "ae" }, { "ø", "oe" }, { "å", "aa" } };
        }
        
        /// <summary>
        /// Adds a bank label after "SEPA": "Kreditwirtschaft" for Deutsche_Kreditwirtschaft and
        /// "Standart" for every other bank. Otherwise it has the same shape as the base name.
        /// </summary>
        public override string Filename(DirectDebitScheme schemeType)
        {
            string SEPABankName;
            SEPABank bank = debPaymFormat.Bank;
            if (bank == SEPABank.Deutsche_Kreditwirtschaft)
                SEPABankName = "Kreditwirtschaft";
            else
                SEPABankName = "Standart";
            return string.Format("{0}_{1}_{2}_{3}_{4}_{5}", "SEPA", SEPABankName, schemeType, numberSeqPaymentFileId.ToString().PadLeft(5, '0'), company.CompanyId, DateTime.Now.Ticks);
        }

        public override bool CtrlSumHeaderSpecified()
        {
            return true;
        }

        /// <summary>
        /// For Deutsche_Kreditwirtschaft, both the payment-level control sum and the transaction
        /// count are unflagged. Every other German bank flags them.
        /// </summary>
        public override bool CtrlSumSpecified()
        {
            SEPABank bank = this.debPaymFormat.Bank;
            if (bank == SEPABank.Deutsche_Kreditwirtschaft)
                return false;
            return true;
        }

        public override bool NbOfTxsSpecified()
        {
            SEPABank bank = this.debPaymFormat.Bank;
            if (bank == SEPABank.Deutsche_Kreditwirtschaft)
                return false;
            return true;
        }

    }

    class BankSpecificSettingsDefault : BankSpecificSettings
    {
        public BankSpecificSettingsDefault(DebtorPaymentFormatClientSEPA debPaymFormat)
        {
            this.debPaymFormat = debPaymFormat;
        }
    }

    /// <summary>
    /// Danish settings change only the Nordea identification and scheme code. The BatchBooking and
    /// TestMarked overrides return the same false as the base.
    /// </summary>
    class BankSpecificSettingsDK : BankSpecificSettings
    {
        public BankSpecificSettingsDK(DebtorPaymentFormatClientSEPA debPaymFormat)
        {
            this.debPaymFormat = debPaymFormat;
        }

        /// <summary>
        /// For Nordea, returns the bank statement's contract id, which requires bankStatement to be
        /// set.
        /// </summary>
        public override string Identification()
        {
            SEPABank bank = this.debPaymFormat.Bank;
            if (bank == SEPABank.Nordea)
                return this.bankStatement._ContractId;
            return null;
        }

        public override string SchemeNameCd()
        {
            SEPABank bank = this.debPaymFormat.Bank;
            if (bank == SEPABank.Nordea)
                return "CUST";
            return null;
        }

        public override bool BatchBooking()
        {
            return false;
        }

        public override bool TestMarked()
        {
            return false;
        }

    }

    /// <summary>
    /// Dutch settings build two address lines of at most 70 characters each, flag both control sums
    /// and take batch booking from the payment format.
    /// </summary>
    class BankSpecificSettingsNL : BankSpecificSettings
    {
        public BankSpecificSettingsNL(DebtorPaymentFormatClientSEPA debPaymFormat)
        {
            this.debPaymFormat = debPaymFormat;
        }

        public override string[] CompanyAddress()
        {
            var Address1 = Common.RegularExpressionReplace(company._Address1, allowedCharactersRegEx, replaceCharactersRegEx);
            var Address2 = Common.RegularExpressionReplace(company._Address2, allowedCharactersRegEx, replaceCharactersRegEx);
            var Address3 = Common.RegularExpressionReplace(company._Address3, allowedCharactersRegEx, replaceCharactersRegEx);
            Address2 = string.Format("{0} {1}", Address2, Address3);
            Address2 = Address2 != null && Address2.Length > 70 ? Address2.Substring(0, 70) : Address2;
            Address3 = null;
            return new string[] { Address1, Address2, Address3 };
        }

        public override string[] CreditorAddress()
        {
            var Address1 = Common.RegularExpressionReplace(company._Address1, allowedCharactersRegEx, replaceCharactersRegEx);
            var Address2 = Common.RegularExpressionReplace(company._Address2, allowedCharactersRegEx, replaceCharactersRegEx);
            var Address3 = Common.RegularExpressionReplace(company._Address3, allowedCharactersRegEx, replaceCharactersRegEx);
            Address2 = string.Format("{0} {1}", Address2, Address3);
            Address2 = Address2 != null && Address2.Length > 70 ? Address2.Substring(0, 70) : Address2;
            Address3 = null;
            return new string[] {  Address1, Address2, Address3 };
        }

        /// <summary>
        /// All five debtor fields are cleaned first, and the branch then chooses how to pack them
        /// into two lines.
        /// </summary>
        public override string[] DebtorAddress(DebtorClient debtor)
        {
            var Address1 = Common.RegularExpressionReplace(debtor._Address1, allowedCharactersRegEx, replaceCharactersRegEx);
            var Address2 = Common.RegularExpressionReplace(debtor._Address2, allowedCharactersRegEx, replaceCharactersRegEx);
            var Address3 = Common.RegularExpressionReplace(debtor._Address3, allowedCharactersRegEx, replaceCharactersRegEx);
            var Zipcode = Common.RegularExpressionReplace(debtor._ZipCode, allowedCharactersRegEx, replaceCharactersRegEx);
            var City = Common.RegularExpressionReplace(debtor._City, allowedCharactersRegEx, replaceCharactersRegEx);
            if (debtor._ZipCode == null)
            {
                Address1 = string.Format("{0} {1}", Address1, Address2);
                Address1 = Address1 != null && Address1.Length > 70 ? Address1.Substring(0, 70) : Address1;
                Address2 = string.Format("{0} {1}", Address3, City).Trim();
                Address2 = Address2 != null && Address2.Length > 70 ? Address2.Substring(0, 70) : Address2;
            }
            else
            {
                Address1 = string.Format("{0} {1} {2}", Address1, Address2, Address3);
                Address1 = Address1 != null && Address1.Length > 70 ? Address1.Substring(0, 70) : Address1;
                Address2 = string.Format("{0} {1}", Zipcode, City).Trim();
                Address2 = Address2 != null && Address2.Length > 70 ? Address2.Substring(0, 70) : Address2;
            }
            Address3 = null;
            return new string[] { Address1, Address2, Address3 };
        }

        public override bool CtrlSumSpecified()
        {
            return true;
        }

        public override bool CtrlSumHeaderSpecified()
        {
            return true;
        }

        /// <summary>
        /// Returns the format's BatchBooking setting as is.
        /// </summary>
        public override bool BatchBooking()
        {
            return !this.debPaymFormat.BatchBooking ? false : true;
        }
    }

    /// <summary>
    /// A plain StringWriter reports UTF-16. This one reports whatever encoding is passed to the
    /// constructor, so an XML declaration written through it names that encoding.
    /// </summary>
    public class Utf8StringWriter : StringWriter
    {
        private Encoding EncodingFormat;

        public Utf8StringWriter(Encoding EncodingFormat)
        {
            this.EncodingFormat = EncodingFormat;
        }

        public override Encoding Encoding { get { return EncodingFormat; } }
    }
}

namespace Torlatec.DirectDebitPayment
{
    /// <summary>
    /// Mandate row with an error text and a previous mandate id, both raising change notifications.
    /// </summary>
    public class DebtorMandateDirectDebit : DebtorPaymentMandateClient
    {
        string _ErrorInfo;
        [Display(Name = "System Info")]
        public string ErrorInfo { get { return _ErrorInfo; } set { _ErrorInfo = value; NotifyPropertyChanged("ErrorInfo"); } }
        string _OldMandateId;
        [Display(Name = "OldMandateId", ResourceType = typeof(DebtorMandateText))]
        public string OldMandateId { get { return _OldMandateId; } set { _OldMandateId = value; NotifyPropertyChanged("OldMandateId"); } }
    }

    /// <summary>
    /// Open debtor transaction extended with direct-debit payment data, merge bookkeeping and error
    /// info.
    /// </summary>
    public class DebtorTransDirectDebit : DebtorTransOpenClient
    {
        [StringLength(50)]
        [Display(Name = "PaymentCode", ResourceType = typeof(DCTransText))]
        public string PaymentId { get { return _PaymentId; } set { _PaymentId = value; NotifyPropertyChanged("PaymentId"); } }
        string _ErrorInfo;
        [Display(Name = "SystemInfo", ResourceType = typeof(DCTransText))]
        public string ErrorInfo { get { return _ErrorInfo; } set { _ErrorInfo = value; NotifyPropertyChanged("ErrorInfo"); } }
        string _MergeDataId;
        [Display(Name = "MergePaymId", ResourceType = typeof(DCTransText))]
        public string MergeDataId { get { return _MergeDataId; } set { _MergeDataId = value; NotifyPropertyChanged("MergeDataId"); } }
        double _MergedAmount;
        public double MergedAmount { get { return _MergedAmount; } set { _MergedAmount = value; } }
        string _TransactionText;
        [Display(Name = "InvoiceText", ResourceType = typeof(PaymentFormatText))]
        public string TransactionText { get { return _TransactionText; } set { _TransactionText = value; NotifyPropertyChanged("TransactionText"); } }
        double _PaymentAmount;
        /// <summary>
        /// Precedence on read: a nonzero MergedAmount, then a nonzero partial payment, then the
        /// open amount, in currency when Currency is non-null and in base amount otherwise. The
        /// last step also stores that amount in the backing field. For example, with no merge, no
        /// partial payment and Currency set, it returns _AmountOpenCur.
        /// </summary>
        public double PaymentAmount
        {
            get
            {
                if (MergedAmount != 0d)
                    return MergedAmount;
                if (_PartialPaymentAmount != 0d)
                    return _PartialPaymentAmount;
                if (this.Currency != null)
                    _PaymentAmount = _AmountOpenCur;
                else
                    _PaymentAmount = _AmountOpen;
                return _PaymentAmount;
            }
            set
            {
                _PaymentAmount = value;
            }
        }
        public double _UsedCachDiscount;
        [Display(Name = "UsedCachDiscount", ResourceType = typeof(GLDailyJournalLineText))]
        public double UsedCachDiscount { get { return _UsedCachDiscount; } set { _UsedCachDiscount = value; NotifyPropertyChanged("UsedCachDiscount"); } }
        bool _AllowReplacement;
        [Display(Name = "AllowReplacement", ResourceType = typeof(DCTransText))]
        public bool AllowReplacement { get { return _AllowReplacement; } set { _AllowReplacement = value; NotifyPropertyChanged("AllowReplacement"); } }

        public bool hasBeenMerged;
        public bool hasDifference;
        public StringBuilder rowNumbers;
        public StringBuilder invoiceNumbers;
        public bool settleTypeRowId;
        public bool hasErr;
        public bool invisibleRow;
    }

    /// <summary>
    /// One received payment as a plain record: mandate, account, date, amount, text, settlements,
    /// error info, hold flag, document reference and invoice.
    /// </summary>
    public class PaymentsReceived
    {
        public string Mandate;
        public string DCAccount;
        public DateTime PaymentDate;
        public double Amount;
        public string Text;
        public string Settlements;
        public string ErrorInfo;
        public bool OnHold;
        public int DocumentRef;
        public string Invoice;
    }

    public class DirectPaymentError
    {
        public string Message { get; set; }
        public int RowId { get; set; }
    }

    /// <summary>
    /// Collects the results of reading return files: updated transactions, received payments,
    /// mandate changes and inserts, errors, new payment files and journal lines, plus a flag for
    /// whether journal lines should be inserted.
    /// </summary>
    public class GetReturnFilesResponse
    {
        public DirectPaymentResults Result;
        public List<DebtorTransDirectDebit> TransactionsUpdated;
        public List<PaymentsReceived> PaymentsReceived;
        public List<TorlatecBaseEntity> MandateDebtorUpdated;
        public List<DebtorPaymentMandate> MandateInsert;
        public List<DirectPaymentError> Errors;
        public List<DebtorPaymentFile> NewPaymentFiles;
        public List<GLDailyJournalLine> NewJournalLines; 
        public bool insertGLJournal;
    }

    /// <summary>
    /// Generated file content with its name and extension, plus a flag for zipping.
    /// </summary>
    public class CreatePaymentsResponse
    {
        public string OutputString { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public bool Zip { get; set; }
    }

    /// <summary>
    /// Error message tied to a row id. It has the same shape as DirectPaymentError.
    /// </summary>
    public class MandateError
    {
        public string Message { get; set; }
        public int RowId { get; set; }
    }
}
