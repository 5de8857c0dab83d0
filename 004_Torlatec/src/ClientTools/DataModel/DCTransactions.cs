/*
 * Shared base for the debtor and creditor transaction client rows, plus the localized column
 * captions they use. DCTransClient exposes inherited DCTrans fields as grid and report columns. It
 * derives the split debit/credit, remaining and voucher-prefix values on each read, and its few
 * editable setters raise PropertyChanged through NotifyPropertyChanged. Display attributes name
 * static properties on DCTransText and the other Text classes, so each caption is fetched from
 * Localization when the column label is read.
 */
using Torlatec.DataModel;
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using System.ComponentModel;
using Torlatec.Common.Utility;
using Newtonsoft.Json;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.System;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Abstract: DebtorTransClient and CreditorTransClient add the account columns and supply their
    /// own __DCType value.
    /// </summary>
    public abstract class DCTransClient : DCTrans, INotifyPropertyChanged
    {
        [Key]
        [NoSQL]
        public int PrimaryKeyId
        {
            // Key for the row identity, taken from the inherited RowId.
            get { return RowId; }
        }

        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public DateTime Date { get { return _Date; } }

        [Display(Name = nameof(Voucher), ResourceType = typeof(GLDailyJournalText))]
        public int Voucher { get { return _Voucher; } }

        [Display(Name = "VoucherPrefix", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public string VoucherX
        {
            get
            {
                // Looks up the number series by code. The prefix is used only when the series
                // exists and has a non-null prefix: prefix "F" with voucher 17 gives "F" followed
                // by NumberConvert's text for 17. Otherwise only that text is returned.
                var nrs = ClientHelper.GetRef(CompanyId, typeof(NumberSerie), _NumberSerie) as NumberSerie;
                if (nrs != null && nrs._Prefix != null)
                    return nrs._Prefix + NumberConvert.ToString(Voucher);
                return NumberConvert.ToString(_Voucher);
            }
        }

        [Display(Name = nameof(Open), ResourceType = typeof(GLDailyJournalText))]
        public bool Open { get { return _Open; } }

        [Display(Name = nameof(Invoice), ResourceType = typeof(GLDailyJournalText))]
        public long Invoice
        {
            get { return _Invoice; }
            set
            {
                // Writes the numeric invoice directly and notifies only Invoice; the InvoiceAN
                // setter is the one that notifies both.
                _Invoice = value;
                NotifyPropertyChanged("Invoice");
            }
        }

        [Display(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
        public string InvoiceAN
        {
            // Prefers the alphanumeric invoice number. Only when it is null does it fall back to
            // the numeric _Invoice, converted by NumberConvert.ToStringNull.
            get { return _InvoiceAN != null ? _InvoiceAN : NumberConvert.ToStringNull(_Invoice); }
            set
            {
                // How the text is split into the stored invoice fields is left to the inherited
                // SetInvoice.
                SetInvoice(value);
                NotifyPropertyChanged("Invoice"); // the cell value could have been changed, so notify this, to update the grid layout
                NotifyPropertyChanged("InvoiceAN");
            }
        }

        [AppEnum(EnumName = "DCPostType"), Display(Name = "TransactionType", ResourceType = typeof(GLDailyJournalText))]
        public string PostType
        {
            // Returns the name that AppEnums.DCPostType holds for the stored byte code.
            get { return AppEnums.DCPostType.ToString(_PostType); }
            set
            {
                // A null value leaves the post type unchanged and raises no notification.
                if (value == null)
                    return;
                // Stores the name's index in AppEnums.DCPostType as the byte code.
                _PostType = (byte)AppEnums.DCPostType.IndexOf(value);
                NotifyPropertyChanged("PostType");
            }
        }

        [Display(Name = nameof(JournalPostedId), ResourceType = typeof(GLDailyJournalText))]
        public int JournalPostedId { get { return _JournalPostedId; } }

        [Display(Name = nameof(Amount), ResourceType = typeof(GLDailyJournalText))]
        public double Amount { get { return _Amount; } }

        [Display(Name = nameof(Debit), ResourceType = typeof(GLDailyJournalText)), NoSQL]
        public double? Debit { get { if (_Amount > 0) return _Amount; return null; } }

        [Display(Name = nameof(Credit), ResourceType = typeof(GLDailyJournalText)), NoSQL]
        public double? Credit { get { if (_Amount < 0) return -_Amount; return null; } }

        [Display(Name = nameof(TransType), ResourceType = typeof(GLDailyJournalText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLTransType))]
        public string TransType
        {
            get
            {
                return _TransType;
            }
            set
            {
                // Holds the code of a GLTransType row, as the ForeignKey attribute declares; the
                // setter stores the code without checking that the row exists.
                _TransType = value;
                NotifyPropertyChanged("TransType");
            }
        }

        [Display(Name = nameof(Currency), ResourceType = typeof(GLDailyJournalText))]
        public Currencies? Currency { get { if (_Currency == 0) return null; return (Currencies)_Currency; } }

        [Display(Name = nameof(AmountCur), ResourceType = typeof(GLDailyJournalText))]
        public double? AmountCur { get { return ClientHelper.DoubleTestNull(_AmountCur); } }

        [Display(Name = nameof(DebitCur), ResourceType = typeof(GLDailyJournalText)), NoSQL]
        public double? DebitCur { get { if (_AmountCur > 0) return _AmountCur; return null; } }

        [Display(Name = nameof(CreditCur), ResourceType = typeof(GLDailyJournalText)), NoSQL]
        public double? CreditCur { get { if (_AmountCur < 0) return -_AmountCur; return null; } }

        [Display(Name = nameof(NumberSerie), ResourceType = typeof(GLDailyJournalText))]
        public string NumberSerie { get { return _NumberSerie; } }

        /// <summary>
        /// Client-side flag only: nothing here loads it from the transaction fields, so it stays
        /// false until a caller sets it.
        /// </summary>
        bool _isSettled;
        public bool IsSettled { get { return _isSettled; } set { _isSettled = value; } }

        [Display(Name = nameof(SettlementType), ResourceType = typeof(DCTransText))]
        public string SettlementType { get { return IsSettled ? Torlatec.ClientTools.Localization.lookup("IsSettled") : Torlatec.ClientTools.Localization.lookup("HasSettled"); } }

        [Display(Name = nameof(SettleAmount), ResourceType = typeof(DCTransText))]
        public double SettleAmount { get { return _SettleAmount; } }

        [Display(Name = nameof(ExchangeRegulated), ResourceType = typeof(DCTransText))]
        public double ExchangeRegulated { get { return _ExchangeRegulated; } }

        [Display(Name = nameof(DCTransText.Remaining), ResourceType = typeof(DCTransText)), NoSQL]
        public double Remaining { get { return _Amount - SettleAmount; } }

        [Display(Name = nameof(HasVoucher), ResourceType = typeof(GLDailyJournalText)), NoSQL]
        public bool HasVoucher { get { return _DocumentRef != 0; } }

        [Display(Name = nameof(DocumentRef), ResourceType = typeof(GLDailyJournalLineText)), NoSQL]
        public int DocumentRef { get { return _DocumentRef; } }

        [Display(Name = nameof(Text), ResourceType = typeof(GLDailyJournalText))]
        [StringLength(50)]
        public string Text
        {
            // Reads return the inherited TextFormat rather than _Text, so the value read back may
            // differ from what the setter stored.
            get { return TextFormat; }
            set
            {
                _Text = value;
                NotifyPropertyChanged("Text");
                
            }
        }

        public int VoucherReference { get { return _DocumentRef; } }

        [Display(Name = nameof(Project), ResourceType = typeof(PrStandardCategoryText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        public string Project { get { return _Project; } }

        [Display(Name = nameof(IsDCInvoice), ResourceType = typeof(DCTransText)), NoSQL]
        public bool IsDCInvoice { get { return _IsDCInvoice; } }

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        /// <summary>
        /// Raised by the editable setters so that bound views refresh the changed column.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // Null-conditional, so a change raised with no subscribers does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }

    /// <summary>
    /// Caption provider for Display attributes: the attribute's Name selects one of these static
    /// properties, which calls Localization.lookup each time it is read. Several lookup keys differ
    /// from the property names: SendToCollection reads "Collection" and ViewInvoiceLink reads
    /// "InvoiceLink".
    /// </summary>
    public class DCTransText
    {
        public static string Account { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }
        public static string DAccount { get { return Torlatec.ClientTools.Localization.lookup("DAccount"); } }
        public static string CAccount { get { return Torlatec.ClientTools.Localization.lookup("CAccount"); } }
        public static string InvoiceAmount { get { return Torlatec.ClientTools.Localization.lookup("InvoiceAmount"); } }
        public static string Remaining { get { return Torlatec.ClientTools.Localization.lookup("Remaining"); } }
        public static string RemainingCur { get { return Torlatec.ClientTools.Localization.lookup("RemainingCur"); } }
        public static string CashDiscount { get { return Torlatec.ClientTools.Localization.lookup("CashDiscount"); } }
        public static string CashDiscountDate { get { return Torlatec.ClientTools.Localization.lookup("CashDiscountDate"); } }
        public static string DueDate { get { return Torlatec.ClientTools.Localization.lookup("DueDate"); } }
        public static string PaymentCode { get { return Torlatec.ClientTools.Localization.lookup("PaymentCode"); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
        public static string LastInterest { get { return Torlatec.ClientTools.Localization.lookup("LastInterest"); } }
        public static string CollectionsLetters { get { return Torlatec.ClientTools.Localization.lookup("CollectionsLetters"); } }
        public static string LastCollectionLetter { get { return Torlatec.ClientTools.Localization.lookup("LastCollectionLetter"); } }
        public static string VatAmount { get { return Torlatec.ClientTools.Localization.lookup("VATamount"); } }
        public static string SettlementType { get { return Torlatec.ClientTools.Localization.lookup("SettlementType"); } }
        public static string SettleAmount { get { return Torlatec.ClientTools.Localization.lookup("SettleAmount"); } }
        public static string PaymentAmount { get { return Torlatec.ClientTools.Localization.lookup("PaymentAmount"); } }
        public static string FeeAmount { get { return Torlatec.ClientTools.Localization.lookup("FeeAmount"); } }
        public static string Paid { get { return Torlatec.ClientTools.Localization.lookup("Paid"); } }
        public static string OnHold { get { return Torlatec.ClientTools.Localization.lookup("OnHold"); } }
        public static string SendToCollection { get { return Torlatec.ClientTools.Localization.lookup("Collection"); } }
        public static string ExchangeRegulated { get { return Torlatec.ClientTools.Localization.lookup("ExchangeRegulated"); } }
        public static string PaymentDate { get { return Torlatec.ClientTools.Localization.lookup("PaymentDate"); } }
        public static string Message { get { return Torlatec.ClientTools.Localization.lookup("Message"); } }
        public static string PaymentRefId { get { return Torlatec.ClientTools.Localization.lookup("PaymentReferenceId"); } }
        public static string MergePaymId { get { return Torlatec.ClientTools.Localization.lookup("MergePayments"); } }
        public static string StatusInfo { get { return Torlatec.ClientTools.Localization.lookup("StatusInfo"); } }
        public static string PaymentStatus { get { return Torlatec.ClientTools.Localization.lookup("PaymentStatus"); } }
        public static string PartialPaymentAmount { get { return Torlatec.ClientTools.Localization.lookup("PartialPayment"); } }
        /// <summary>
        /// Composed caption: the localized VAT amount text, followed by the cash discount text in
        /// parentheses.
        /// </summary>
        public static string VatOfCashDiscount { get { return Torlatec.ClientTools.Localization.lookup("VATAmount") + " (" + Torlatec.ClientTools.Localization.lookup("CashDiscount") + ")"; } }
        public static string TransactionText { get { return Torlatec.ClientTools.Localization.lookup("TransactionText"); } }
        public static string SystemInfo { get { return Torlatec.ClientTools.Localization.lookup("SystemInfo"); } }
        public static string PaymentEndToEndId { get { return Torlatec.ClientTools.Localization.lookup("PaymentEndToEndId"); } }
        public static string PaymentCharge { get { return Torlatec.ClientTools.Localization.lookup("PaymentCharge"); } }
        public static string AllowReplacement { get { return Torlatec.ClientTools.Localization.lookup("AllowReplacement"); } }
        public static string MobilePayLink { get { return Torlatec.ClientTools.Localization.lookup("MobilePayLink"); } }
        public static string ViewInvoiceLink { get { return Torlatec.ClientTools.Localization.lookup("InvoiceLink"); } }
        public static string FromCreditor { get { return Torlatec.ClientTools.Localization.lookup("FromCreditor"); } }
        public static string FromDebtor { get { return Torlatec.ClientTools.Localization.lookup("FromDebtor"); } }
        public static string OverDue { get { return Torlatec.ClientTools.Localization.lookup("OverDue"); } }
        public static string OverDueCur { get { return Torlatec.ClientTools.Localization.lookup("OverDueCur"); } }
        public static string IsDCInvoice { get { return Torlatec.ClientTools.Localization.lookup("IsDCInvoice"); } }
    }
}
