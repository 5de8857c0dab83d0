/*
 * Holds debtor and creditor transaction history records and their compact binary stream format.
 * DebtorTrans and CreditorTrans differ only in the type code they return, which picks the entity
 * class id, the account key type and the delivery account key type. saveFields and loadFields must
 * be called on records in the same order on both sides. Each call leaves the record in the
 * stream's clientParm, so the next record stores only a change mask plus deltas against it. Flag
 * properties pack four booleans into one byte. The text, link and journal lookups derive display
 * values from the stored fields and the company.
 */
using System;
using System.Linq;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.IO;
using Torlatec.API.System;
using Torlatec.API.Service;
using Torlatec.ClientTools.DataModel;

#nullable enable

namespace Torlatec.DataModel
{
    /// <summary>
    /// Represents a transaction history record for a creditor, including details such as invoice status, account, payment information, and transaction identifiers.
    /// Used to track and manage all transactions related to a specific creditor over time.
    /// </summary>
    public class CreditorTrans : DCTrans, TorlatecBaseEntity
    {
        /// <summary>
        /// The type code 2 sends ClassId to the creditor history class and makes loadFields read
        /// the account as a Creditor key.
        /// </summary>
        public override byte __DCType() { return 2; }
        public Type BaseEntityType() { return typeof(CreditorTrans); }
        public CreditorTrans() { }
    }
    /// <summary>
    /// Represents a transaction history entry for a debtor, including details such as invoice status, account, payment information, and transaction identifiers.
    /// Used to track and manage all transactions related to a specific debtor over time.
    /// </summary>
    public class DebtorTrans : DCTrans, TorlatecBaseEntity
    {
        /// <summary>
        /// The type code 1 makes loadFields read the account and delivery account as Debtor keys,
        /// and sends ClassId to the debtor history class.
        /// </summary>
        public override byte __DCType() { return 1; }
        public Type BaseEntityType() { return typeof(DebtorTrans); }
        public DebtorTrans() { }
    }
    /// <summary>
    /// Base class for transaction history entries. Used to track and manage details such as invoice status, account, payment information, and transaction identifiers for each transaction.
    /// </summary>
    [Serializable]
    public abstract class DCTrans : TorlatecStreamableEntity
    {
        /// <summary>
        /// The bits below 128 mark fields that differ from the previous record in the stream. With
        /// no previous record, all seven are set and the fields are written in full.
        /// </summary>
        const int TransDiffDate = 1, TransDiffJournalPostedId = 2, TransDiffAccount = 4, TransDiffTransType = 8, TransDiffPostType = 16, TransDiffFlags = 32, TransDiffNumberSerie = 64;
        /// <summary>
        /// These bits, and those on the next two lines, mark optional fields that are written only
        /// when they hold a value other than zero, null or MinValue.
        /// </summary>
        const int TransDiffInvoice = 256, TransDiffAmountCur = 512, TransDiffObsoleteAmount = 1024, TransDiffSettleAmount = 2048, TransDiffDocumentRef = 4096, TransDiffText = 8192;
        const int TransDiffExchangeRegulated = 16384, TransDiffDueDate = 32768, TransDiffProject = 65536, TransDiffDelivery = 131072, TransDiffPartialOpen = 262144;
        const int TransInvoiceAN = 524288, TransShowInvoice = 1048576;
        /// <summary>
        /// Bit values inside _Flags, read and written through _Open, _Primo, _FromCreditor and
        /// _IsDCInvoice.
        /// </summary>
        const int TransFlagOpen = 1, TransFlagPrimo = 2, TransFlagFromCreditor = 4, TransFlagDCInvoice = 8;

        public Guid _InvoiceGuid;
        public long _MobilePay;

        int _CompanyId, _RowId;

        public DateTime _Date;
        public DateTime _DueDate;
        public double _Amount;
        public double _ExchangeRegulated;
        public double _AmountCur;
        public byte _Currency;
        public int _Voucher;
        public long _Invoice;
        public string? _TransType;
        public string? _InvoiceAN;
        public string? _NumberSerie;
        public int _JournalPostedId;
        public string? _Account;
        public string? _Project;
        public string? _DeliveryAccount;
        public string? _Text;
        public byte _PostType;
        byte _Flags;
        public int _DocumentRef;
        public double _SettleAmount;
        public double _AmountOpen;
        public double _AmountOpenCur;
        public Localization? LocOb;

        /// <summary>
        /// Maps a client API version to the newest stream format that client can read, by walking
        /// down the thresholds. For example, API 80 is below 87, 84 and 81 but not below 75, so it
        /// gets format 11. API 87 and above get 14, and anything below 47 gets 3.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 87)
            {
                if (ClientAPIVersion < 84)
                {
                    if (ClientAPIVersion < 81)
                    {
                        if (ClientAPIVersion < 75)
                        {
                            if (ClientAPIVersion < 74)
                            {
                                if (ClientAPIVersion < 73)
                                {
                                    if (ClientAPIVersion < 64)
                                    {
                                        if (ClientAPIVersion < 53)
                                        {
                                            if (ClientAPIVersion < 52)
                                            {
                                                if (ClientAPIVersion < 51)
                                                {
                                                    if (ClientAPIVersion < 47) return 3;
                                                    return 4;
                                                }
                                                return 5;
                                            }
                                            return 6;
                                        }
                                        return 7;
                                    }
                                    return 8;
                                }
                                return 9;
                            }
                            return 10;
                        }
                        return 11;
                    }
                    return 12;
                }
                return 13;
            }
            return 14;
        }

        /// <summary>
        /// A type code other than 2, including the base 0, falls through to the debtor history
        /// class id.
        /// </summary>
        public int ClassId() { return (__DCType() == 2) ? (int)CompanyEntityType.CreditorTransHist : (int)CompanyEntityType.DebtorTransHist; }

        /// <summary>
        /// The order of writes here must match the order of reads in loadFields exactly, including
        /// every version and mask condition.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The record written just before this one on the same writer, or null for the first
            // record.
            var cache = w.clientParm as DCTrans;
            int diffVoucher, diffJournalPostedId, diffDate;

            int mask;
            if (cache != null)
            {
                mask = 0;
                if (_Date == cache._Date)
                    diffDate = 0;
                else
                {
                    // A whole-day delta from the previous record: a date two days later is written
                    // as 2.
                    diffDate = (int)(_Date - cache._Date).TotalDays;
                    mask |= TransDiffDate;
                }

                diffJournalPostedId = _JournalPostedId - cache._JournalPostedId;
                if (diffJournalPostedId != 0)
                    mask |= TransDiffJournalPostedId;

                // Format 12 added voucher deltas. Older formats write the voucher and the journal
                // posted id as absolute values even when a previous record exists, and the reader
                // then reads them as absolute values too.
                if (SaveVersion >= 12)
                    diffVoucher = _Voucher - cache._Voucher;
                else
                {
                    diffVoucher = _Voucher;
                    diffJournalPostedId = _JournalPostedId;
                }

                if (_Account != cache._Account)
                    mask |= TransDiffAccount;
                if (_TransType != cache._TransType)
                    mask |= TransDiffTransType;
                if (_PostType != cache._PostType)
                    mask |= TransDiffPostType;
                if (_Flags != cache._Flags)
                    mask |= TransDiffFlags;
                if (_NumberSerie != cache._NumberSerie)
                    mask |= TransDiffNumberSerie;
            }
            else
            {
                // 127 is the sum of the seven diff bits. Setting it makes the reader take date,
                // journal, account, type, post type, flags and number series from the stream, so
                // it never falls back to a missing previous record.
                mask = 127;
                diffVoucher = _Voucher;
                diffJournalPostedId = _JournalPostedId;
                // With no previous record the date is written as a packed small date, which the
                // format-12 reader unpacks when it has no cache.
                diffDate = SmallDate.Pack(_Date);
            }
            // These optional fields are written whenever they are set, whether or not a previous
            // record exists, because loadFields resets them before reading.
            if (_Invoice != 0)
                mask |= TransDiffInvoice;
            if (_AmountCur != 0)
                mask |= TransDiffAmountCur;
            if (_SettleAmount != 0)
                mask |= TransDiffSettleAmount;
            if (_DocumentRef != 0)
                mask |= TransDiffDocumentRef;
            if (_ExchangeRegulated != 0)
                mask |= TransDiffExchangeRegulated;
            if (_DueDate != DateTime.MinValue)
                mask |= TransDiffDueDate;
            if (_Text != null)
                mask |= TransDiffText;
            // From format 7 the mask is a variable-length number, so bits at 65536 and above can
            // be stored. Older formats write only 16 bits, and those high bits are only set inside
            // this branch.
            if (SaveVersion >= 7)
            {
                if (_Project != null)
                    mask |= TransDiffProject;
                if (_DeliveryAccount != null)
                    mask |= TransDiffDelivery;
                if (_AmountOpen != 0 || _AmountOpenCur != 0)
                    mask |= TransDiffPartialOpen;
                // Alphanumeric invoice numbers are only written from format 13. Older formats keep
                // the numeric _Invoice bit.
                if (_InvoiceAN != null && SaveVersion >= 13)
                {
                    mask |= TransInvoiceAN;
                    mask &= ~TransDiffInvoice; // _InvoiceAN is converted into _Invoice
                }
                if (_InvoiceGuid != Guid.Empty)
                    mask |= TransShowInvoice;
                w.writeNum(mask);
            }
            else
                w.write((UInt16)mask);
            // The row id is always written in full and never as a delta.
            w.writeNum(_RowId);
            w.writeNum(diffVoucher);
            Streaming.writeMoney(_Amount, w);
            if ((mask & TransDiffPartialOpen) != 0)
                Streaming.writeMoney(_AmountOpen, w);
            if ((mask & TransDiffAmountCur) != 0)
            {
                Streaming.writeNum(_Currency, w);
                Streaming.writeMoney(_AmountCur, w);
                if ((mask & TransDiffPartialOpen) != 0)
                    Streaming.writeMoney(_AmountOpenCur, w);
            }
            if ((mask & TransDiffAccount) != 0)
            {
                // Before format 9, the type code byte comes before the account key, and the reader
                // uses that byte to pick the key type.
                if (SaveVersion < 9)
                    w.writeByte(__DCType());
                Streaming.writeString(_Account, w);
            }
            if ((mask & TransDiffTransType) != 0)
                Streaming.writeString(_TransType, w);
            if ((mask & TransDiffNumberSerie) != 0)
                Streaming.writeString(_NumberSerie, w);
            if ((mask & TransDiffProject) != 0)
                Streaming.writeString(_Project, w);
            if ((mask & TransDiffDelivery) != 0)
                Streaming.writeString(_DeliveryAccount, w);
            if ((mask & TransDiffDate) != 0)
            {
                if (SaveVersion >= 12)
                    w.writeNum(diffDate);
                else
                    Streaming.writeSmallDate(_Date, w);
            }
            if ((mask & TransDiffJournalPostedId) != 0)
                w.writeNum(diffJournalPostedId);
            if ((mask & TransDiffPostType) != 0)
                w.writeByte(_PostType);
            if ((mask & TransDiffFlags) != 0)
                w.writeByte(_Flags);
            if ((mask & TransDiffInvoice) != 0)
                w.writeNum(_Invoice);
            if ((mask & TransDiffSettleAmount) != 0)
                Streaming.writeMoney(_SettleAmount, w);
            if ((mask & TransDiffDocumentRef) != 0)
                w.writeNum(_DocumentRef);
            if ((mask & TransDiffText) != 0)
                w.write(_Text);
            if ((mask & TransDiffExchangeRegulated) != 0)
                Streaming.writeMoney(_ExchangeRegulated, w);
            if ((mask & TransDiffDueDate) != 0)
                Streaming.writeSmallDate(_DueDate, w);
            if ((mask & TransInvoiceAN) != 0)
                w.write(_InvoiceAN);
            if ((mask & TransShowInvoice) != 0)
                StreamingManager.write(_InvoiceGuid, w);
            // Must come last, so that the next record saved on this writer takes its deltas from
            // this one.
            w.clientParm = this;            
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Formats 3 to 14 are accepted, and any other value goes to VersionException.Exit.
            if (SavedWithVersion < 3 || SavedWithVersion > 14)
                VersionException.Exit(this, SavedWithVersion);
            // Kept by the reader from the previous loadFields call. It must mirror the writer's
            // clientParm for the deltas to resolve to the same values.
            var cache = r.clientParm as DCTrans;

            int mask;
            if (SavedWithVersion >= 7)
                mask = (int)r.readNum();
            else
                mask = r.readUInt16();
            _CompanyId = r.CompanyId;
            _AmountOpen = 0;    // must be zeroed to allow new cache to be smaller or have less fields
            _Currency = 0;      // must be zeroed to allow new cache to be smaller or have less fields
            _AmountCur = 0;     // must be zeroed to allow new cache to be smaller or have less fields
            _AmountOpenCur = 0; // must be zeroed to allow new cache to be smaller or have less fields
            // Like the four fields above, each field read below only when its mask bit is set is
            // reset here, so an unset bit yields the default and not a value left from earlier.
            _Project = null;
            _DeliveryAccount = null;
            _SettleAmount = 0;
            _DocumentRef = 0;
            _Invoice = 0;
            _Text = null;
            _ExchangeRegulated = 0; 
            _DueDate = DateTime.MinValue;
            _InvoiceAN = null;
            _InvoiceGuid = Guid.Empty;
            _RowId = (int)r.readNum();
            // The voucher is a delta only from format 12 with a previous record, matching the
            // writer's choice.
            if (SavedWithVersion >= 12 && cache != null)
                _Voucher = cache._Voucher + (int)r.readNum();
            else
                _Voucher = (int)r.readNum();
            _Amount = Streaming.readMoney(r);
            if ((mask & TransDiffPartialOpen) != 0)
                _AmountOpen = Streaming.readMoney(r);
            if ((mask & TransDiffAmountCur) != 0)
            {
                _Currency = r.readByte();
                _AmountCur = Streaming.readMoney(r);
                if ((mask & TransDiffPartialOpen) != 0)
                    _AmountOpenCur = Streaming.readMoney(r);
            }
            // With the bit clear, the account is copied from the previous record. The dereference
            // relies on the writer setting every diff bit when it had no previous record.
            if ((mask & TransDiffAccount) != 0)
            {
                var dcType = (byte)__DCType();
                if (SavedWithVersion < 9)
                    dcType = r.readByte();

                // A type code other than 1 or 2, possible from the pre-9 byte or the base class,
                // leaves the account null.
                if (dcType == 1)
                    _Account = Streaming.ReadKeyStr(r, typeof(Debtor));
                else if (dcType == 2)
                    _Account = Streaming.ReadKeyStr(r, typeof(Creditor));
                else
                    _Account = null;
            }
            else
                _Account = cache!._Account;
            if ((mask & TransDiffTransType) != 0)
                _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            else
                _TransType = cache!._TransType;
            if ((mask & TransDiffNumberSerie) != 0)
                _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            else
                _NumberSerie = cache!._NumberSerie;
            // Project and delivery account have no previous-record fallback, so they stay null
            // from the reset when their bits are clear.
            if ((mask & TransDiffProject) != 0)
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
            if ((mask & TransDiffDelivery) != 0)
                _DeliveryAccount = Streaming.ReadKeyStr(r, (__DCType() == 1) ? typeof(Debtor) : typeof(Creditor));
            if ((mask & TransDiffDate) != 0)
            {
                if (SavedWithVersion >= 12)
                {
                    // With a previous record the number is a day count added to its date; without
                    // one it is a packed small date.
                    if (cache != null)
                        _Date = cache._Date.AddDays(r.readNum());
                    else
                        _Date = SmallDate.Unpack((short)r.readNum());
                }
                else
                    _Date = Streaming.readSmallDate(r);
            }
            else
                _Date = cache!._Date;
            // In format 12 and later with a previous record, the value is a delta added to the
            // previous id. Otherwise it is read as the absolute id.
            if ((mask & TransDiffJournalPostedId) != 0)
            {
                if (SavedWithVersion >= 12 && cache != null) 
                    _JournalPostedId = cache._JournalPostedId + (int)r.readNum();
                else
                    _JournalPostedId = (int)r.readNum();
            }
            else
                _JournalPostedId = cache!._JournalPostedId;
            if ((mask & TransDiffPostType) != 0)
                _PostType = r.readByte();
            else
                _PostType = cache!._PostType;
            if ((mask & TransDiffFlags) != 0)
                _Flags = r.readByte();
            else
                _Flags = cache!._Flags;
            if ((mask & TransDiffInvoice) != 0)
                _Invoice = r.readNum();
            // The value is read and thrown away only to move past a field that saveFields no
            // longer writes.
            if ((mask & TransDiffObsoleteAmount) != 0)
                Streaming.readMoney(r);
            if ((mask & TransDiffSettleAmount) != 0)
                _SettleAmount = Streaming.readMoney(r);
            if ((mask & TransDiffDocumentRef) != 0)
                _DocumentRef = (int)r.readNum();
            if ((mask & TransDiffText) != 0)
                _Text = r.readString();
            if ((mask & TransDiffExchangeRegulated) != 0)
                _ExchangeRegulated = Streaming.readMoney32Null(r);
            if ((mask & TransDiffDueDate) != 0)
                _DueDate = Streaming.readSmallDate(r);
            // The numeric _Invoice is taken from NumberConvert.GetOnlyNumbers on the string, which
            // replaces any value read under the numeric invoice bit. The string is kept only when
            // that call reports it valid.
            if ((mask & TransInvoiceAN) != 0)
            {
                var invNo = r.readString();
                _Invoice = NumberConvert.GetOnlyNumbers(invNo, out var isValidInv);

                if (isValidInv)
                    _InvoiceAN = invNo;
                else
                    _InvoiceAN = null;
            } 
            if ((mask & TransShowInvoice) != 0)
                _InvoiceGuid = r.GetGuid();
            // Mirrors the writer, so the next record read takes this one as its base.
            r.clientParm = this;
        }
        /// <summary>
        /// Each setter clears its own bit and then sets it again only when the value is true,
        /// leaving the other bits of _Flags as they were.
        /// </summary>
        public bool _Open { get { return (_Flags & TransFlagOpen) != 0; } set { _Flags = (byte)((_Flags & ~TransFlagOpen) | (value ? TransFlagOpen : 0)); } }
        public bool _Primo { get { return (_Flags & TransFlagPrimo) != 0; } set { _Flags = (byte)((_Flags & ~TransFlagPrimo) | (value ? TransFlagPrimo : 0)); } }
        public bool _FromCreditor { get { return (_Flags & TransFlagFromCreditor) != 0; } set { _Flags = (byte)((_Flags & ~TransFlagFromCreditor) | (value ? TransFlagFromCreditor : 0)); } }
        public bool _IsDCInvoice { get { return (_Flags & TransFlagDCInvoice) != 0; } set { _Flags = (byte)((_Flags & ~TransFlagDCInvoice) | (value ? TransFlagDCInvoice : 0)); } }
        /// <summary>
        /// The base returns 0. The debtor and creditor subclasses override it with 1 and 2.
        /// </summary>
        public virtual byte __DCType() { return 0; }
        public override bool Equals(object obj)
        {
            var other = obj as DCTrans;
            // Two records with a non-zero row id must also share date and account to be equal.
            // When both ids are 0, only reference equality counts.
            if (other != null && (_RowId != 0 || other._RowId != 0))    // RowId is unique only if it's not 0
                return _RowId == other._RowId && _Date == other._Date && _Account == other._Account;
            return this == other;
        }
		
        public override int GetHashCode()
		{
            // Stays consistent with Equals: records equal by row id share the hash, and records
            // equal by reference alike share it.
            return _RowId;
		}
        /// <summary>
        /// Gets or sets the identifier of the company associated with this object.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        /// <summary>
        /// Unlike CompanyId, which can only be set while it is still 0, the row id can be changed
        /// at any time.
        /// </summary>
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        /// <summary>
        /// Uses the same rule as loadFields: _Invoice gets the number taken from the string, and
        /// _InvoiceAN keeps the string only if it is valid.
        /// </summary>
        public void SetInvoice(string Invoice)
        {
            _Invoice = NumberConvert.GetOnlyNumbers(Invoice, out var isValidInv);
            
            if (isValidInv)
                _InvoiceAN = Invoice;
            else
                _InvoiceAN = null;
        }

        public string? TextFormat
        {
            // Precedence is explicit text, then transaction type, then post type name, then
            // invoice label, else null. For example, with no text or type, post type set and
            // _InvoiceAN "A12", it returns the localized post type name followed by ": A12".
            get {
                if (_Text != null)
                    return _Text;
                if (_TransType != null)
                    return _TransType;
                if (_PostType != 0)
                {
                    // The enum name of the post type is used as the lookup key. A LocOb set on the
                    // record overrides the global localization.
                    string first = Enum.GetName(typeof(DCPostType), IdObject.get(_PostType));
                    var second = LocOb != null ? LocOb.Lookup(first) : Localization.lookup(first);
                    if (_InvoiceAN != null)
                        return second + ": " + _InvoiceAN;
                    if (_Invoice != 0)
                        return second + ": " + NumberConvert.ToString(_Invoice);
                    return second;
                }
                    
                // With no post type, an alphanumeric invoice number wins over the numeric one.
                if (_Invoice != 0 || _InvoiceAN != null)
                {
                    var second = LocOb != null ? LocOb.Lookup("Invoice") : Localization.lookup("Invoice");
                    return second + ": " + (_InvoiceAN ?? NumberConvert.ToString(_Invoice));
                }
                
                return null;
            }
        }
        
        public string? _ViewInvoiceLink()
        {
            // Null when no invoice guid is stored. Otherwise the guid is appended as the query of
            // the document address.
            return _InvoiceGuid == Guid.Empty ? null : "https://web.torlatec.com/document/invoice?" + _InvoiceGuid.ToString();
        }

        public string? _MobilePayLink()
        {
            // A link is built only when both the open amount and the invoice number are positive.
            // Otherwise it returns null.
            if (_AmountOpen > 0 && _Invoice > 0)
            {
                // Copies the company's number into _MobilePay once. It is then reused on later
                // calls without another company lookup.
                if (_MobilePay == 0 && Company.Get(CompanyId) is Company co)
                {
                    _MobilePay = co._MobilePay;
                }

                if (_MobilePay > 0)
                {
                    // The amount uses invariant culture with two decimals, so 1234.5 becomes
                    // 1234.50. The invoice comment is escaped for the query string.
                    return Torlatec.Common.Utility.StringBuilderReuse.Create().Append("https://mobilepay.dk/erhverv/betalingslink/betalingslink-svar?phone=").Append(_MobilePay)
                     .Append("&amount=").Append(_AmountOpen.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))
                     .Append("&comment=").Append(System.Uri.EscapeDataString(Localization.lookup("Invoice") + _Invoice)).Append("&lock=1").ToStringAndRelease();
                }
            }

            return null;
        }

        [Reporting]
        public GLDailyJournalPostedClient? JournalPostedRef
        {
            get
            {
                // Returns null when the company or the global session is missing.
                var ced = Company.Get(_CompanyId);
                if (ced == null) return null;
                // The posted-journal cache is loaded once per company, blocking on the async load,
                // and then kept on the company for later records.
                if (ced.GLPosted == null)
                {
                    if (Session.GlobalSession == null)
                        return null;

                    var cache = new IRowIdCache<GLDailyJournalPostedClient>();
                    cache.Load(new QueryAPI(Session.GlobalSession, ced)).GetAwaiter().GetResult();
                    ced.GLPosted = cache;
                }
                // Looks up the posted journal by this record's _JournalPostedId in the company's
                // cache.
                return ced.GLPosted.Get(_JournalPostedId);
            }
        }
    }
}
