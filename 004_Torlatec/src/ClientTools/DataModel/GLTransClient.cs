/*
 * Presents general ledger transaction rows and account-total rows as read-only client tables for
 * display and reporting. Each property reads a backing field of GLTrans or GLTransSum. Amounts
 * stored as whole cents are divided by 100 to give doubles. Names and linked records are looked up
 * on each read through ClientHelper, keyed by the row's _CompanyId. GLTransSumSort orders total
 * rows for list sorting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Rows of this table cannot be inserted, updated or deleted from the client. Date, Account,
    /// Voucher, VoucherLine and JournalPostedId together are marked as the key. Lookup properties
    /// resolve their reference again on every get, so a grid that shows them pays for one
    /// ClientHelper call per cell.
    /// </summary>
    [ClientTable(LabelKey = "LedgerTransactions", CanDelete = false, CanUpdate = false, CanInsert = false)]
    public class GLTransClient : GLTrans
    {
        /// <summary>
        /// These cent totals are public and are not set in this class. Total, VoucherTotal and
        /// TotalCur divide them by 100, so 12345 is shown as 123.45.
        /// </summary>
        public long _Total;
        public long _VoucherTotal;
        public long _TotalCur;

        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText)), Key]
        public DateTime Date { get { return _Date; } }

        [Display(Name = "DocumentDate", ResourceType = typeof(GLDailyJournalText))]
        public DateTime DocumentDate { get { return _DocumentDate; } }

        [Display(Name = "Account", ResourceType = typeof(GLDailyJournalText)), Key]
        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string Account { get { return _Account; } }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string Name { get { return ClientHelper.GetName(_CompanyId, typeof(GLAccount), _Account); } }

        [Display(Name = "AccountType", ResourceType = typeof(GLTableText))]
        [AppEnum(EnumName = "GLAccountTypes")]
        public string AccountType { get { var r = ClientHelper.GetRef(_CompanyId, typeof(GLAccount), _Account); return r != null ? AppEnums.GLAccountTypes.ToString((r is GLAccount) ? ((GLAccount)r)._AccountType : Convert.ToByte(ClientHelper.GetProperty(r, "AccountType"))) : null; } }

        [Display(Name = "Voucher", ResourceType = typeof(GLDailyJournalText)), Key]
        public int Voucher { get { return _Voucher; } }

        [Display(Name = "VoucherPrefix", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public string VoucherX { get { var r = ClientHelper.GetRef(_CompanyId, typeof(Torlatec.DataModel.NumberSerie), _NumberSerie) as Torlatec.DataModel.NumberSerie; return r != null && r._Prefix != null ? r._Prefix + NumberConvert.ToString(Voucher) : NumberConvert.ToString(_Voucher); } }

        [Display(Name = "VoucherLine", ResourceType = typeof(GLDailyJournalText)), Key]
        public int VoucherLine { get { return _VoucherLine; } }

        [Display(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
        public int Invoice { get { return _Invoice; } }

        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText)), Key]
        public int JournalPostedId { get { return _JournalPostedId; } }



        /// <summary>
        /// This is the signed amount, so -2550 cents gives -25.5.
        /// </summary>
        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        public double Amount { get { return _AmountCent / 100d; } }

        /// <summary>
        /// A positive amount is a debit unless the row is a correction, which swaps the sides. A
        /// negative correction amount shows here with its sign kept: -500 cents with Correction
        /// gives -5.0, and Credit is 0. A zero amount is 0 on both sides.
        /// </summary>
        [Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double Debit { get { return _AmountCent > 0 && !_Correction || _AmountCent < 0 && _Correction ? _AmountCent / 100d : 0; } }

        /// <summary>
        /// This mirrors Debit with the sign turned. -500 cents without correction gives 5.0, and
        /// 500 with correction gives -5.0. A row is never non-zero on both sides.
        /// </summary>
        [Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double Credit { get { return _AmountCent < 0 && !_Correction || _AmountCent > 0 && _Correction ? -_AmountCent / 100d : 0; } }

        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        public string Text
        {
            get
            {
                string DC;
                // Order of precedence: an explicit _Text wins, then a linked debtor, creditor,
                // asset or account, then the primo flag, then the year-transfer flag.
                if (_Text != null)
                    DC = _Text;
                else if (_DCAccount != null)
                    switch (_DCType)
                    {
                        // The name found is followed by ", <Invoice label>: n" only when _Invoice
                        // is non-zero. If no name is found, the localized "Debtor" label and the
                        // raw account are used instead. Each StringBuilderReuse.Create is finished
                        // with ToStringAndRelease, and any new branch should keep that pairing.
                        case GLTransRefType.Debtor:
                            string name = ClientHelper.GetName(_CompanyId, typeof(Debtor), _DCAccount);
                            if (name != null)
                                DC = _Invoice == 0 ? name : (StringBuilderReuse.Create(name).Append(',').Append(' ').Append(Torlatec.ClientTools.Localization.lookup("Invoice")).Append(':').Append(' ').Append(_Invoice)).ToStringAndRelease();
                            else
                                DC = _Invoice == 0 ? Torlatec.ClientTools.Localization.lookup("Debtor") + ": " + _DCAccount : (StringBuilderReuse.Create(Torlatec.ClientTools.Localization.lookup("Debtor")).Append(':').Append(' ').Append(_DCAccount).Append(',').Append(' ').Append(Torlatec.ClientTools.Localization.lookup("Invoice")).Append(':').Append(' ').Append(_Invoice)).ToStringAndRelease();
                            break;
                        // Same layout as the debtor case, using the creditor table and the
                        // "Creditor" label.
                        case GLTransRefType.Creditor:
                            string name2 = ClientHelper.GetName(_CompanyId, typeof(Creditor), _DCAccount);
                            if (name2 != null)
                                DC = _Invoice == 0 ? name2 : (StringBuilderReuse.Create(name2).Append(',').Append(' ').Append(Torlatec.ClientTools.Localization.lookup("Invoice")).Append(':').Append(' ').Append(_Invoice)).ToStringAndRelease();
                            else
                                DC = _Invoice == 0 ? Torlatec.ClientTools.Localization.lookup("Creditor") + ": " + _DCAccount : (StringBuilderReuse.Create(Torlatec.ClientTools.Localization.lookup("Creditor")).Append(':').Append(' ').Append(_DCAccount).Append(',').Append(' ').Append(Torlatec.ClientTools.Localization.lookup("Invoice")).Append(':').Append(' ').Append(_Invoice)).ToStringAndRelease();
                            break;
                        case GLTransRefType.Asset:
                            // An asset shows as "key, name". The invoice number is never added,
                            // and DC stays null if the asset is not found.
                            var Asset = ClientHelper.GetRef(_CompanyId, typeof(FAM), _DCAccount);
                            DC = Asset != null ? Asset.KeyStr + ", " + Asset.KeyName : null;
                            break;
                        // Any other reference type is looked up as a GL account. When no name is
                        // found, DC becomes null rather than falling back to a label.
                        default:
                            string name3 = ClientHelper.GetName(_CompanyId, typeof(GLAccount), _DCAccount);
                            if (name3 != null)
                                DC = _Invoice == 0 ? name3 : (StringBuilderReuse.Create(name3).Append(',').Append(' ').Append(Torlatec.ClientTools.Localization.lookup("Invoice")).Append(':').Append(' ').Append(_Invoice)).ToStringAndRelease();
                            else
                                DC = null;
                            break;
                    }
                else if (_PrimoTrans)
                    DC = Torlatec.ClientTools.Localization.lookup("Primo");
                else if (_YearTransfer)
                    DC = Torlatec.ClientTools.Localization.lookup("YearTransfer");
                else
                    DC = null;

                // With no transaction type, DC is used, or the account Name if DC is null. With
                // type "X" and DC null, the result is "X". When DC came from _Text "Paid", the
                // result is "Paid X". When DC came from a reference such as "Acme", the result is
                // "X, Acme".
                return _TransType == null ? DC ?? Name : DC == null ? _TransType : _Text != null ? DC + " " + _TransType : _TransType + ", " + DC;
            }
        }

        [Display(Name = "Correction", ResourceType = typeof(GLDailyJournalText))]
        public bool Correction { get { return _Correction; } }

        [Display(Name = "PrimoTrans", ResourceType = typeof(GLDailyJournalText))]
        public bool PrimoTrans { get { return _PrimoTrans; } }

        [Display(Name = "YearTransfer", ResourceType = typeof(GLDailyJournalText))]
        public bool YearTransfer { get { return _YearTransfer; } }

        [Display(Name = "Allocated", ResourceType = typeof(GLDailyJournalText))]
        public bool Allocated { get { return _Allocated; } }

        [Display(Name = "Allocation", ResourceType = typeof(GLDailyJournalText))]
        public bool Allocation { get { return _Allocation; } }

        [Display(Name = "Canceled", ResourceType = typeof(GLDailyJournalText))]
        public bool Canceled { get { return _Canceled; } }

        [Display(Name = "Accrual", ResourceType = typeof(GLSplitAccountText))]
        public bool Accrual { get { return _Accrual; } }

        [Display(Name = "Accrued", ResourceType = typeof(GLDailyJournalText))]
        public bool Accrued { get { return _Accrued; } }

        [Display(Name = "Void", ResourceType = typeof(GLDailyJournalText))]
        public bool Void { get { return _Void; } }

        [Display(Name = "PostCalculated", ResourceType = typeof(GLDailyJournalText))]
        public bool PostCalculated { get { return _PostCalculated; } }

        [Display(Name = "Reconciled", ResourceType = typeof(GLDailyJournalText))]
        public bool Reconciled { get { return _Reconciled; } }

        [Display(Name = "Serie", ResourceType = typeof(NumberSerieText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.NumberSerie))]
        public string NumberSerie { get { return _NumberSerie; } }

        [Display(Name = "Vat", ResourceType = typeof(GLDailyJournalText))]
        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string Vat { get { return _Vat; } }

        [Display(Name = "VatOperation", ResourceType = typeof(GLDailyJournalText))]
        [ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        public string VatOperation { get { return _VatOperation; } }

        [Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        [ForeignKey(ForeignKeyTable = typeof(GLTransType))]
        public string TransType { get { return _TransType; } }

        [Display(Name = "Currency", ResourceType = typeof(GLDailyJournalText))]
        [AppEnum(EnumName = "Currencies")]
        public string Currency { get { return _Currency == 0 ? null : AppEnums.Currencies.ToString((int)_Currency); } }

        [Display(Name = "AmountCur", ResourceType = typeof(GLDailyJournalText))]
        public double AmountCur { get { return _AmountCurCent / 100d; } }

        [Display(Name = "DebitCur", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double DebitCur { get { return _AmountCurCent > 0 && !_Correction || _AmountCurCent < 0 && _Correction ? _AmountCurCent / 100d : 0; } }

        /// <summary>
        /// Mirrors DebitCur with the sign turned. A currency amount of 300 cents with Correction
        /// gives -3.0.
        /// </summary>
        [Display(Name = "CreditCur", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double CreditCur { get { return _AmountCurCent < 0 && !_Correction || _AmountCurCent > 0 && _Correction ? -_AmountCurCent / 100d : 0; } }

        [Display(Name = "VatAmount", ResourceType = typeof(GLDailyJournalText))]
        public double AmountVat { get { return _AmountVatCent / 100d; } }

        [Display(Name = "AmountBase", ResourceType = typeof(GLDailyJournalText))]
        public double AmountBase { get { return _AmountBaseCent / 100d; } }

        [Display(Name = "HasVoucher", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public bool HasVoucher { get { return _DocumentRef != 0; } }

        [Display(Name = "DocumentRef", ResourceType = typeof(GLDailyJournalLineText))]
        public int DocumentRef { get { return _DocumentRef; } }

        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        [AppEnum(EnumName = "GLTransRefType")]
        public string DCType { get { return _DCAccount != null ? AppEnums.GLTransRefType.ToString((int)_DCType) : null; } }

        [Display(Name = "DCAccount", ResourceType = typeof(GLDailyJournalText))]
        public string DCAccount { get { return _DCAccount; } }

        [Display(Name = "ReferenceName", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public string DCName { get { return _DCAccount != null ? ClientHelper.GetName(_CompanyId, _DCType == GLTransRefType.GLAccount ? typeof(GLAccount) : _DCType == GLTransRefType.Debtor ? typeof(Debtor) : _DCType == GLTransRefType.Creditor ? typeof(Creditor) : typeof(Torlatec.DataModel.FAM), _DCAccount) : null; } }

        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public string LegalIdent { get { if (_DCAccount != null) { var dcacc = ClientHelper.GetRef(_CompanyId, _DCType == GLTransRefType.GLAccount ? typeof(GLAccount) : _DCType == GLTransRefType.Debtor ? typeof(Debtor) : typeof(Creditor), _DCAccount); return dcacc != null ? _DCType == GLTransRefType.GLAccount ? ((dcacc as GLAccount)?._LegalIdent) : ((dcacc as Torlatec.DataModel.DCAccount)?._LegalIdent) : null; } else return null; } }

        [Display(Name = "VatEntered", ResourceType = typeof(GLSplitAccountText))]
        public bool VatEntered { get { return _VatEntered; } }

        /// <summary>
        /// Only a negative posted-journal id counts as simulated. Zero and positive ids do not.
        /// </summary>
        [Display(Name = "Simulated", ResourceType = typeof(GLDailyJournalText))]
        public bool Simulated { get { return _JournalPostedId < 0; } }

        [Display(Name = "ReferenceNumber", ResourceType = typeof(DCOrderText))]
        public string ReferenceNumber { get { return _ReferenceNumber; } }

        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty { get { return _Qty; } }

        [Display(Name = "Project", ResourceType = typeof(ProjectTransClientText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        public string Project { get { return _Project; } }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        public bool HasNote { get { return _HasNote; } }

        [Display(Name = "Total", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double Total { get { return _Total / 100d; } }

        [Display(Name = "VoucherTotal", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double VoucherTotal { get { return _VoucherTotal / 100d; } }

        [Display(Name = "TotalCur", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double TotalCur { get { return _TotalCur / 100d; } }

        /// <summary>
        /// Reconciled or primo gives 3, even when the row is also void. A void row that is neither
        /// gives 4. Every other row gives 1.
        /// </summary>
        public byte State { get { return _Reconciled || _PrimoTrans ? (byte)3 : _Void ? (byte)4 : (byte)1; } }

        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory))]
        public string PrCategory { get { return _PrCategory; } }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(_CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [Reporting]
        public GLAccountClient Master { get { return ClientHelper.GetRefClient<GLAccountClient>(_CompanyId, typeof(GLAccount), _Account); } }

        /// <summary>
        /// These typed references return null unless the reference type matches, so at most one of
        /// offset account, creditor, debtor or asset is non-null for a row.
        /// </summary>
        [Reporting]
        public GLAccountClient RefOffsetAccount { get { return _DCType == GLTransRefType.GLAccount && _DCAccount != null ? ClientHelper.GetRefClient<GLAccountClient>(_CompanyId, typeof(GLAccount), _DCAccount) : null; } }

        [Reporting]
        public CreditorClient RefCreditor { get { return _DCType == GLTransRefType.Creditor && _DCAccount != null ? ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Creditor), _DCAccount) : null; } }

        [Reporting]
        public DebtorClient RefDebtor { get { return _DCType == GLTransRefType.Debtor && _DCAccount != null ? ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Debtor), _DCAccount) : null; } }

        [Reporting]
        public GLVatClient VatCode { get { return ClientHelper.GetRefClient<GLVatClient>(_CompanyId, typeof(GLVat), _Vat); } }

        [Reporting]
        public NumberSerieClient RefNumberSerie { get { return ClientHelper.GetRefClient<NumberSerieClient>(_CompanyId, typeof(Torlatec.DataModel.NumberSerie), _NumberSerie); } }

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        [Reporting]
        public FamClient AssetRef { get { return _DCType == GLTransRefType.Asset ? ClientHelper.GetRefClient<FamClient>(_CompanyId, typeof(Torlatec.DataModel.FAM), _DCAccount) : null; } }

        [Reporting]
        public GLDailyJournalPostedClient JournalPostedRef
        {
            // The posted-journal cache is shared by every row of the same company. The first call
            // loads it fully and blocks the calling thread until Load finishes. Later calls only
            // look up _JournalPostedId.
            get
            {
                var Comp = Company.Get(_CompanyId);
                if (Comp == null)
                    return null;
                if (Comp.GLPosted == null)
                {
                    // Without a global session the method returns null before any cache exists, so
                    // the load is tried again on the next call.
                    var session = Torlatec.API.Service.Session.GlobalSession;
                    if (session == null)
                        return null;
                    // The cache is assigned to the company only after Load completes, so if loading
                    // throws, the company keeps no cache and a later call can try again.
                    var cache = new IRowIdCache<GLDailyJournalPostedClient>();
                    cache.Load(new Torlatec.API.System.QueryAPI(session, Comp)).GetAwaiter().GetResult();
                    Comp.GLPosted = cache;
                    return cache.Get(_JournalPostedId);
                }
                return Comp.GLPosted.Get(_JournalPostedId);
            }
        }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(_CompanyId); } }

        /// <summary>
        /// Returns the row itself. JsonIgnore keeps this self-reference out of Newtonsoft
        /// serialization, which would otherwise loop back into the same object.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Each dimension code points at its own dimension table. The RefDimension properties below
        /// resolve these same codes to client objects.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return _Dimension1; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return _Dimension2; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return _Dimension3; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return _Dimension4; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return _Dimension5; } }

        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(_CompanyId, typeof(GLDimType1), _Dimension1); } }
        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(_CompanyId, typeof(GLDimType2), _Dimension2); } }
        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(_CompanyId, typeof(GLDimType3), _Dimension3); } }
        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(_CompanyId, typeof(GLDimType4), _Dimension4); } }
        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(_CompanyId, typeof(GLDimType5), _Dimension5); } }
    }

    /// <summary>
    /// Adds no members. It gives total rows the same columns as GLTransClient under a separate
    /// type.
    /// </summary>
    public class GLTransClientTotal : GLTransClient
    {
    }


    /// <summary>
    /// Compares GLTransSum objects for non-generic sorting. Passing any other type makes the casts
    /// throw InvalidCastException.
    /// </summary>
    public class GLTransSumSort : System.Collections.IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (GLTransSum)_x;
            var y = (GLTransSum)_y;

            // y is compared with x, so later dates sort first. A row dated 1 March comes before
            // one dated 1 February.
            int xy = y._Date.CompareTo(x._Date);
            if (xy != 0)
                return xy;
            // Within a date, dimensions are compared in ascending order from 1 to 5.
            // string.Compare puts null before any string and uses the current culture's ordering.
            xy = string.Compare(x._Dimension1, y._Dimension1);
            if (xy != 0)
                return xy;
            xy = string.Compare(x._Dimension2, y._Dimension2);
            if (xy != 0)
                return xy;
            xy = string.Compare(x._Dimension3, y._Dimension3);
            if (xy != 0)
                return xy;
            xy = string.Compare(x._Dimension4, y._Dimension4);
            if (xy != 0)
                return xy;
            xy = string.Compare(x._Dimension5, y._Dimension5);
            // Rows equal in date and all five dimensions return 0, so their relative order is left
            // to the sort algorithm.
            return xy;
        }
    }

    /// <summary>
    /// Holds per-date account totals, further split by dimension. Like the transaction table, it is
    /// read-only, and it is also excluded from backup.
    /// </summary>
    [ClientTable(LabelKey = "AccountTotals", CanDelete = false, CanUpdate = false, Backup = false, CanInsert = false)]
    public class GLTransSumClient : GLTransSum
    {
        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText)), Key]
        public DateTime Date { get { return _Date; } }

        [Display(Name = "Account", ResourceType = typeof(GLTableText)), Key]
        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string Account { get { return _Account; } }

        [Display(Name = "AccountType", ResourceType = typeof(GLTableText))]
        [AppEnum(EnumName = "GLAccountTypes")]
        public string AccountType { get { var r = (GLAccount)ClientHelper.GetRef(_CompanyId, typeof(GLAccount), _Account); return r != null ? AppEnums.GLAccountTypes.ToString((int)r._AccountType) : null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return _Dimension1; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return _Dimension2; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return _Dimension3; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return _Dimension4; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return _Dimension5; } }

        /// <summary>
        /// Debit minus credit in cents, then divided by 100. A debit of 150000 and a credit of
        /// 40000 give 1100.0.
        /// </summary>
        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        public double Amount { get { return (_Debit - _Credit) / 100d; } }

        /// <summary>
        /// Debit and Credit are separate non-negative-style totals here. They are not derived from
        /// a signed amount with a correction flag as in GLTransClient.
        /// </summary>
        [Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        public double Debit { get { return _Debit / 100d; } }

        [Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        public double Credit { get { return _Credit / 100d; } }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name { get { return ClientHelper.GetName(_CompanyId, typeof(GLAccount), _Account); } }

        /// <summary>
        /// Resolves the account through the same ClientHelper cache used by Name, but returns the
        /// full client object for reporting.
        /// </summary>
        [Reporting]
        public GLAccountClient RefAccount { get { return ClientHelper.GetRefClient<GLAccountClient>(_CompanyId, typeof(GLAccount), _Account); } }

        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(_CompanyId, typeof(GLDimType1), _Dimension1); } }
        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(_CompanyId, typeof(GLDimType2), _Dimension2); } }
        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(_CompanyId, typeof(GLDimType3), _Dimension3); } }
        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(_CompanyId, typeof(GLDimType4), _Dimension4); } }
        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(_CompanyId, typeof(GLDimType5), _Dimension5); } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(_CompanyId); } }

        /// <summary>
        /// Same self-reference as in GLTransClient, and kept out of JSON for the same reason.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
    }
}
