/*
 * Holds one bank statement line as a child record of BankStatement and converts it to and from the
 * versioned binary stream. Boolean states and the settle value are packed into the single _Flags
 * byte, and amounts are kept in cents. Optional columns are written only when their bit is set in
 * a leading field mask. saveFields and loadFields must write and read the same fields in the same
 * order for a given version, and the mask decides which optional reads happen. Offset account
 * lines are kept as a serialized byte array that GetOffsetAccount and SetOffsetAccount convert on
 * demand, and marked transactions of multi-line records are read into MultiMark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Child entity whose master is BankStatement; within a statement a line is identified by bank
    /// id, date and line number.
    /// </summary>
    public class BankStatementLine : TorlatecChildEntity
    {
        public const int CLASSID = 122;

        private int _CompanyId;
        private int _BankId;
        private int _LineNumber;
        /// <summary>
        /// Packed state bits used by the properties below; saveFields and loadFields move the whole
        /// byte unchanged, so every flag survives a round trip.
        /// </summary>
        private byte _Flags;
        public string _Account;
        public string _TransType;
        public string _Vat;
        public string _VatOperation;
        public string _Text;
        public string _JournalText;
        public string _Note;
        public string _Info;
        public string _Settlement;
        public string _IBAN;
        public DateTime _Date;
        public DateTime _PostedDate;
        public byte _AccountType;
        public string _Invoice;
        public int _Voucher;
        public int _VoucherLine;
        public int _JournalPostedId;
        public int _DocumentRef;
        /// <summary>
        /// Amount in hundredths; _Amount divides by 100, so 12345 reads as 123.45.
        /// </summary>
        public long _AmountCent;
        /// <summary>
        /// Sum of marked amounts in hundredths; it is streamed only when nonzero (mask bit 0x20000)
        /// and is loaded as 0 otherwise.
        /// </summary>
        public long _SumMarkedCent;
        public double _AmountCur;
        public Currencies _Currency;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        /// <summary>
        /// Serialized offset account lines; null means none, which is what _HasOffsetAccounts
        /// tests. SetOffsetAccount fills it and GetOffsetAccount decodes it.
        /// </summary>
        private byte[] _OffsetAccountList;
        /// <summary>
        /// Marked transactions read for a multi-line record; it stays null when the record is not
        /// multi-line or lists no entries.
        /// </summary>
        public List<BankStatementLineToTrans> MultiMark;

        /// <summary>
        /// A line counts as filled in once it has a date or a nonzero amount.
        /// </summary>
        public bool HasValues()
        {
            return Streaming.HasValue(_Date) || Streaming.HasValue(_Amount);
        }

        /// <summary>
        /// The master counts as set once SetMaster has copied a nonzero bank statement row id.
        /// </summary>
        public bool MasterIsSet()
        {
            return _BankId != 0;
        }

        public Type GetMaster()
        {
            return typeof(BankStatement);
        }

        /// <summary>
        /// Any master supplies the company, but only a BankStatement supplies the bank id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is BankStatement bankStatement)
            {
                _BankId = bankStatement.RowId;
            }
        }

        /// <summary>
        /// Each bool accessor clears its bit with &amp; ~mask and ORs it back when true, leaving
        /// the other bits of _Flags untouched.
        /// </summary>
        public bool _Void { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & ~0x01) | (value ? 0x01 : 0)); } }

        public bool _OnHold { get { return (_Flags & 0x02) != 0; } set { _Flags = (byte)((_Flags & ~0x02) | (value ? 0x02 : 0)); } }
        public bool _Primo { get { return (_Flags & 0x04) != 0; } set { _Flags = (byte)((_Flags & ~0x04) | (value ? 0x04 : 0)); } }
        public bool _InJournal { get { return (_Flags & 0x08) != 0; } set { _Flags = (byte)((_Flags & ~0x08) | (value ? 0x08 : 0)); } }
        public bool _HasPaymentCode { get { return (_Flags & 0x10) != 0; } set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0x10 : 0)); } }
        /// <summary>
        /// The settle value sits in bits 5 and 6: setting 2 stores (2 &amp; 3) &lt;&lt; 5 = 0x40,
        /// and the getter shifts 0x40 &gt;&gt; 5 back to 2. Values above 3 lose their upper bits.
        /// </summary>
        public SettleValueType _SettleValue { get { return (SettleValueType)((_Flags & 0x60) >> 5); } set { _Flags = (byte)((_Flags & ~0x60) | (((int)value & 0x03) << 5)); } }
        /// <summary>
        /// Read-only views of _Flags bits; they change only when _Flags itself is replaced, as in
        /// loadFields.
        /// </summary>
        public bool _Reconciled { get { return (_Flags & 0x40) != 0; } }
        public bool _MultiLine { get { return (_Flags & 0x80) != 0; } }
        public bool _MultiBank { get { return (_Flags & 0x20) != 0; } }

        public double _Amount { get { return _AmountCent / 100d; } }

        public double _SumMarked { get { return _SumMarkedCent / 100d; } }

        /// <summary>
        /// Set once: after a nonzero company id is stored, the setter ignores new values.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int BankId { get { return _BankId; } }
        public int LineNumber { get { return _LineNumber; } }

        /// <summary>
        /// When the other line has a bank id and this line has a line number, two lines are equal
        /// if bank id, date and line number all match. Otherwise only the same instance is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var Line = obj as BankStatementLine;
            if (Line != null && Line._BankId != 0 && _LineNumber != 0)
                return _BankId == Line._BankId && _Date == Line._Date && _LineNumber == Line._LineNumber;
            return ReferenceEquals(this, Line);
        }

        public override int GetHashCode()
        {
            // Adding 1 keeps line number 0 from making every hash 0.
            return ((_LineNumber + 1) * Util.GetHashCode(_Date));
        }

        public Type BaseEntityType()
        {
            return typeof(BankStatementLine);
        }

        /// <summary>
        /// Picks the stream format for a client. API 84 and later get 5, API below 56 gets 2, and
        /// everything in between gets 3, so API 60 gives 3. Version 4 is never chosen here,
        /// although loadFields still reads it.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 84)
                return 5;

            if (ClientAPIVersion < 56)
                return 2;
            return 3;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Fixed columns are written in a set order and optional ones only when their mask bit is
        /// set; the order must match loadFields exactly.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int fields;
            // From version 3 a mask of the optional fields present leads the record; a field that
            // is null or zero gets no bit and no bytes.
            if (SaveVersion >= 3)
            {
                fields = 0;
                if (_Invoice != null)
                    fields |= 0x1;
                if (Streaming.HasValue(_DocumentRef) )
                    fields |= 0x2;
                if (_Account != null)
                    fields |= 0x4;
                if (Streaming.HasValue(_AccountType))
                    fields |= 0x8;
                if (_VoucherLine != 0)
                    fields |= 0x10;
                if (_Vat != null)
                    fields |= 0x20;
                if (_OffsetAccountList != null)
                    fields |= 0x40;
                if (_TransType != null)
                    fields |= 0x80;
                if (_Settlement != null)
                    fields |= 0x100;
                if (_Dim1 != null)
                    fields |= 0x800;
                if (_Dim2 != null)
                    fields |= 0x1000;
                if (_Dim3 != null)
                    fields |= 0x2000;
                if (_Dim4 != null)
                    fields |= 0x4000;
                if (_Dim5 != null)
                    fields |= 0x8000;
                if (_IBAN != null)
                    fields |= 0x10000;
                if (_SumMarkedCent != 0)
                    fields |= 0x20000;
                // Journal text is stored only when it differs from _Text; a load without this bit
                // yields null.
                if (_JournalText != null && _JournalText != _Text)
                    fields |= 0x40000;
                // Notes exist only in the version 5 format, so older targets drop them.
                if (_Note != null && SaveVersion >= 5)
                    fields |= 0x200;
                if (_Info != null)
                    fields |= 0x80000;
                if (Streaming.HasValue(_AmountCur))
                    fields |= 0x100000;
                w.writeNum(fields);
            }
            else
                fields = 0xF9AF;

            w.writeNum(_BankId);
            w.writeNum(_LineNumber);
            Streaming.writeSmallDate(_Date, w);
            Streaming.writeMoney(_Amount, w);
            w.write(_Text);
            if ((fields & 0x100) != 0)
                Streaming.writeString(_Settlement, w);
            Streaming.writeSmallDate(_PostedDate, w);
            w.writeByte(_Flags);
            if ((fields & 0x1) != 0)
            {
                // Version 5 keeps the invoice as text; older formats store a number built from its
                // digits only.
                if (SaveVersion >= 5)
                    w.writeNotNullStr(_Invoice);
                else
                    w.writeNum(NumberConvert.GetOnlyNumbers(_Invoice));
            }
            w.writeNum(_Voucher);
            w.writeNum(_JournalPostedId);
            if ((fields & 0x2) != 0)
                Streaming.writeNum(_DocumentRef, w);
            // The voucher line is narrowed to a short id, so values outside the short range do not
            // survive.
            if ((fields & 0x10) != 0)
                StreamingManager.writeShortId((short)_VoucherLine, w);
            if ((fields & 0x10000) != 0)
                w.writeNotNullStr(_IBAN);
            if ((fields & 0x40000) != 0)
                w.writeNotNullStr(_JournalText);
            if ((fields & 0x200) != 0)
                w.writeNotNullStr(_Note);
            if ((fields & 0x80000) != 0)
                w.writeNotNullStr(_Info);
            if ((fields & 0x20000) != 0)
                w.writeNum(_SumMarkedCent);
            // Account type is written before the account because loadFields needs it to choose the
            // key type of the account.
            if ((fields & 0x8) != 0)
                w.writeByte(_AccountType);
            if ((fields & 0x4) != 0)
                Streaming.writeString(_Account, w);
            if ((fields & 0x80) != 0)
                Streaming.writeString(_TransType, w);
            if ((fields & 0x20) != 0)
            {
                Streaming.writeString(_Vat, w);
                Streaming.writeString(_VatOperation, w);
            }
            if ((fields & 0x800) != 0)
                Streaming.writeString(_Dim1, w);
            if ((fields & 0x1000) != 0)
                Streaming.writeString(_Dim2, w);
            if ((fields & 0x2000) != 0)
                Streaming.writeString(_Dim3, w);
            if ((fields & 0x4000) != 0)
                Streaming.writeString(_Dim4, w);
            if ((fields & 0x8000) != 0)
                Streaming.writeString(_Dim5, w);
            if ((fields & 0x100000) != 0)
            {
                StreamingManager.writeMoney(_AmountCur, w);
                w.write((byte)_Currency);
            }
            // For multi-line records, loadFields reads marked transactions until it meets a zero
            // id, so MultiMark entries are not written back here.
            if (_MultiLine)
                w.writeByte0(); // dummy to <journalid> 0
            // Offset accounts come last, matching the final read in loadFields.
            if ((fields & 0x40) != 0)
                Streaming.writeBytes(_OffsetAccountList, w);
        }

        /// <summary>
        /// Reads a record written by saveFields. Each optional field whose mask bit is missing is
        /// reset, so no value left from earlier use of the instance survives.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 2 through 5 are readable; any other version goes to
            // VersionException.Exit.
            if (SavedWithVersion < 2 || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            int fields;
            if (SavedWithVersion >= 3)
                fields = (int)r.readNum();
            else
                fields = 0xF9AF;

            _BankId = (int)r.readNum();
            // The line number is read through a short cast, so it stays in the short range.
            _LineNumber = (short)r.readNum();
            _Date = Streaming.readSmallDate(r);
            _AmountCent = r.readNum();
            // These two have no else branch below, so they are cleared here first.
            _DocumentRef = 0;
            _VoucherLine = 0;
            // Strings are read with a length limit for each column, for example 60 for the text.
            _Text = Streaming.readStringClientOrg(r, _Text, 60);
            if ((fields & 0x100) != 0)
                _Settlement = Streaming.readStringClientOrg(r, _Settlement, 200);
            else
                _Settlement = null;
            _PostedDate = Streaming.readSmallDate(r);
            _Flags = r.readByte();
            if ((fields & 0x1) != 0)
            {
                if (SavedWithVersion >= 5)
                    _Invoice = Streaming.readStringClientOrg(r, _Invoice, 20);
                else
                    _Invoice = NumberConvert.ToStringNull(r.readNum());
            }
            else
                _Invoice = null;
            _Voucher = (int)r.readNum();
            _JournalPostedId = (int)r.readNum();
            if ((fields & 0x2) != 0)
                _DocumentRef = Streaming.readNum32Null(r);
            if ((fields & 0x10) != 0)
                _VoucherLine = StreamingManager.readShortId(r);
            if ((fields & 0x10000) != 0)
                _IBAN = Streaming.readStringClientOrg(r, _IBAN, 40);
            else
                _IBAN = null;
            if ((fields & 0x40000) != 0)
                _JournalText = Streaming.readStringClientOrg(r, _JournalText, 50);
            else
                _JournalText = null;
            if ((fields & 0x200) != 0)
                _Note = Streaming.readStringClientOrg(r, _Note, 300);
            else
                _Note = null;
            if ((fields & 0x80000) != 0)
                _Info = Streaming.readStringClientOrg(r, _Info, 300);
            else
                _Info = null;
            if ((fields & 0x20000) != 0)
                _SumMarkedCent = r.readNum();
            else
                _SumMarkedCent = 0;
            if ((fields & 0x8) != 0)
                _AccountType = r.readByte();
            else
                _AccountType = 0;
            // The account type read above chooses the key type: 0 means a GL account, 1 a debtor,
            // and any other value a creditor.
            if ((fields & 0x4) != 0)
                _Account = Streaming.ReadKeyStr(r, _AccountType == 0 ? typeof(GLAccount) : (_AccountType == 1 ? typeof(Debtor) : typeof(Creditor)));
            else
                _Account = null;
            if ((fields & 0x80) != 0)
                _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            else
                _TransType = null;
            if ((fields & 0x20) != 0)
            {
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
                // The VAT operation travels with the VAT code under the same bit 0x20.
                _VatOperation = r.readString();
            }
            else
            {
                _Vat = null;
                _VatOperation = null;
            }
            if ((fields & 0x800) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = null;
            if ((fields & 0x1000) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = null;
            if ((fields & 0x2000) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = null;
            if ((fields & 0x4000) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = null;
            if ((fields & 0x8000) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = null;
            if ((fields & 0x100000) != 0)
            {
                _AmountCur = StreamingManager.readMoney(r);
                _Currency = (Currencies)r.readByte();
            }
            else
            {
                _AmountCur = 0d;
                _Currency = 0;
            }

            // Marked transactions exist only in multi-line records; the list is created on the
            // first entry.
            MultiMark = null;
            if (_MultiLine)
            {
                int id;
                // Each entry starts with a posted journal id, and a zero id ends the list.
                while ((id = (int)r.readNum()) != 0)
                {
                    var lnMark = new BankStatementLineToTrans();
                    lnMark.JournalPostedId = id;
                    lnMark.Date = Streaming.readSmallDate(r);
                    lnMark.Voucher = (int)r.readNum();
                    if (SavedWithVersion >= 5)
                        lnMark.Invoice = r.readString();
                    else
                        lnMark.Invoice = NumberConvert.ToStringNull(r.readNum());
                    lnMark.Amount = Streaming.readMoney(r);
                    lnMark.VoucherLine = StreamingManager.readShortId(r);
                    // From version 5 each entry carries a journal id, followed by a journal row id
                    // only when that id is nonzero; otherwise both stay 0.
                    if (SavedWithVersion >= 5)
                    {
                        var journalId = (int)r.readNum();
                        if (journalId != 0) {
                            lnMark.JournalId = journalId;
                            lnMark.JourRowId = (int)r.readNum();
                        }
                    }

                    if (MultiMark == null)
                        MultiMark = new List<BankStatementLineToTrans>();

                    MultiMark.Add(lnMark);
                }
            }
            if ((fields & 0x40) != 0)
                _OffsetAccountList = Streaming.readBytes(r);
            else
                _OffsetAccountList = null;
        }

        public bool _HasOffsetAccounts { get { return _OffsetAccountList != null; } }
        /// <summary>
        /// Decodes the stored bytes into lines of the requested type for this company; returns null
        /// when none are stored.
        /// </summary>
        public GLOffsetAccountLine[] GetOffsetAccount(Type type)
        {
            if (_OffsetAccountList == null)
                return null;
            return (GLOffsetAccountLine[])StreamingManager.ToArray(type, _OffsetAccountList, 88, _CompanyId);
        }

        /// <summary>
        /// Null clears the list. Otherwise the lines are serialized with a writer bound to this
        /// company and kept as bytes.
        /// </summary>
        public void SetOffsetAccount(IEnumerable<GLOffsetAccountLine> OffsetAccounts)
        {
            if (OffsetAccounts == null)
            {
                _OffsetAccountList = null;
                return;
            }

            var w = StreamingManagerReuse.Create(_CompanyId);
            w.ToStream(OffsetAccounts, false);
            _OffsetAccountList = w.ToByteArrayAndExit(0);
        }
    }

    /// <summary>
    /// One transaction marked against a multi-line bank statement line; only loadFields fills it.
    /// </summary>
    public class BankStatementLineToTrans
    {
        public DateTime Date;
        public int Voucher;
        public int JournalPostedId;
        public string Invoice;
        public int VoucherLine;
        public double Amount;
        public int JournalId;
        public int JourRowId;
    }
}
