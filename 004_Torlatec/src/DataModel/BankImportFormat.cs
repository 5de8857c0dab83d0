/*
 * Holds one bank-statement import layout for a company and streams it in the API's binary format.
 * Column positions and format options are packed one byte each into three longs, _Format1 to
 * _Format3, and six option bits share _Flags. The properties hide the shifting and masking. A
 * negative company id marks a read-only layout. From save version 6 the packed longs are written
 * whole, while version 5 writes ten positions as single bytes, so saveFields and loadFields must
 * keep matching order per version.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class BankImportFormat : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Generated Properties

        int _CompanyId;
        public int CompanyId
        {
            get { return _CompanyId; }

            // Only the first nonzero assignment sticks; ClearCompany resets the field to 0 so that
            // a new company can be set.
            set { if (_CompanyId == 0) _CompanyId = value; /* it's not allowed yet to set CompanyId, if it is not set*/    }
        }
        public void ClearCompany()
        {
            _CompanyId = 0;
        }

        int _RowId;
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        public string _Name;

        public string _Journal;
        public string _BankAccount;
        public string _PaymentIdentifier;

        public string _DebetIdentifier;
        public string _CreditIdentifier;

        public string _LoginId;
        public string _Password;
        public string _BankAccountNo;
        public byte _CountryId;
        byte _Flags;
        public CountryCode Country { get { return (CountryCode)_CountryId; } }
        public DateTime _LastImport;

        /// <summary>
        /// _Format1 bytes 0-7: separator, lines to skip, then the date, text, amount, reference and
        /// voucher positions, then the date format.
        /// </summary>
        long _Format1;
        /// <summary>
        /// _Format2 bytes 0-7: document, account, invoice and identifier-amount positions, then the
        /// format type, the offset-account and debit/credit-identifier positions, and the IBAN
        /// format.
        /// </summary>
        long _Format2;
        /// <summary>
        /// _Format3 bytes 0-4: note, currency, currency-amount, info and phys positions; written
        /// only from save version 8.
        /// </summary>
        long _Format3;

        #endregion

        #region Custom properties
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // A null master leaves the company unchanged.
            if (MasterEntity != null)
                _CompanyId = MasterEntity.CompanyId;
        }

        /// <summary>
        /// A negative company id marks the layout as read-only. CanEdit is the exact opposite, so 0
        /// counts as editable.
        /// </summary>
        public bool _ReadOnly { get { return _CompanyId<0; } }
        public bool CanEdit { get { return _CompanyId >= 0; } }

        public bool _Reverse { get { return (_Flags & (1 << 0)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 0)) | (value ? (1 << 0) : 0)); } }
        /// <summary>
        /// One-bit value at bit 1. The setter keeps only value &amp; 1, so 2 is stored as 0.
        /// </summary>
        public int _BankAccountPos { get { return (_Flags & (1 << 1)) >> 1; } set { _Flags = (byte)((_Flags & ~(1 << 1)) | ((value & 0x1) << 1)); } }
        /// <summary>
        /// _ImportInto and _BankReconciliation both use bit 2, so setting one changes what the
        /// other reads: _ImportInto 1 is the same state as _BankReconciliation true.
        /// </summary>
        public int _ImportInto { get { return ((_Flags & (1 << 2)) >> 2); } set { _Flags = (byte)((_Flags & ~(1 << 2)) | (((value & 0x1) << 2))); } }
        public bool _BankReconciliation { get { return (_Flags & (1 << 2)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 2)) | (value ? (1 << 2) : 0)); } }
        public bool _NoneBank { get { return (_Flags & (1 << 3)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 3)) | (value ? (1 << 3) : 0)); } }
        public bool _PutLinesOnHold { get { return (_Flags & (1 << 4)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 4)) | (value ? (1 << 4) : 0)); } }
        public bool _AddVoucherNumber { get { return (_Flags & (1 << 5)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 5)) | (value ? (1 << 5) : 0)); } }

        #endregion
        #region "Tekst Format 1"
        /// <summary>
        /// Get or set the separator of this CSV-format⸱
        /// </summary>
        public char _Seperator
        {
            // The separator is only the low byte of _Format1, so a char above 0xFF loses its high
            // bits: 0x2013 is stored as 0x13.
            get { return (char)(_Format1 & 0xFF); }
            set { _Format1 = (_Format1 & ~(0xFF)) | (value & 0xFF); }
        }
        /// <summary>
        /// Get or set the Rows to skip when importing this CSV-format⸱
        /// </summary>
        public byte _SkipLines
        {
            get { return (byte)(_Format1 >> 8); }
            // Each setter clears its own byte and ORs the new one in. For bytes 0-2 the int mask
            // ~(0xFF << n) widens to a long with all upper bits set, so the higher bytes survive.
            set { _Format1 = (_Format1 & ~(0xFF << 8)) | (long)(value << 8); }
        }
        public byte _DatePos
        {
            get { return (byte)(_Format1 >> 16); }
            set { _Format1 = (_Format1 & ~(0xFF << 16)) | (long)(value << 16); }
        }

        public byte _TextPos
        {
            get { return (byte)(_Format1 >> 24); }
            set { _Format1 = (_Format1 & ~(0xFFL << 24)) | ((long)value << 24); }
        }
        public byte _AmountPos
        {
            get { return (byte)(_Format1 >> 32); }
            set { _Format1 = (_Format1 & ~(0xFFL << 32)) | ((long)value << 32); }
        }
        public byte _RefPos
        {
            get { return (byte)(_Format1 >> 40); }
            set { _Format1 = (_Format1 & ~(0xFFL << 40)) | ((long)value << 40); }
        }
        public byte _VoucherPos
        {
            get { return (byte)(_Format1 >> 48); }
            set { _Format1 = (_Format1 & ~(0xFFL << 48)) | ((long)value << 48); }
        }
        public byte _DateFormat
        {
            get { return (byte)(_Format1 >> 56); }
            // Only the low four bits of value are stored, so 18 is read back as 2.
            set { _Format1 = (_Format1 & ~(0x0FL << 56)) | ((long)(value & 0x0F) << 56); }
        }
        #endregion
        #region "GenerelBank Tekst Format 2"
        /// <summary>
        /// Get or set the Document number position in this CSV-format⸱
        /// </summary>
        public byte _DocumentPos
        {
            get { return (byte)_Format2; }
            set { _Format2 = (_Format2 & ~0xFF) | value; }
        }
        /// <summary>
        /// Get or set the Account (Nemkonto) number position in this CSV-format⸱
        /// </summary>
        public byte _AccountPos
        {
            get { return (byte)(_Format2 >> 8); }
            set { _Format2 = (_Format2 & ~(0xFF << 8)) | (long)(value << 8); }
        }
        /// <summary>
        /// Get or set the Invoice(KID) number position in this CSV-format⸱
        /// </summary>
        public byte _InvoicePos
        {
            get { return (byte)(_Format2 >> 16); }
            set { _Format2 = (_Format2 & ~(0xFF << 16)) | (long)(value << 16); }
        }

        public byte _IdentifierAmountPos
        {
            get { return (byte)(_Format2 >> 24); }
            set { _Format2 = (_Format2 & ~(0xFFL << 24)) | ((long)value << 24); }
        }

        public BankImportFormatType _Format
        { 
            get { return (BankImportFormatType)(byte)(_Format2 >> 32); }
            // The format type is stored as a byte in bits 32-39.
            set { _Format2 = (_Format2 & ~(0xFFL << 32)) | ((long)(byte)value << 32); }
        }
        public byte _OffsetAccountPos
        {
            get { return (byte)(_Format2 >> 40); }
            set { _Format2 = (_Format2 & ~(0xFFL << 40)) | ((long)value << 40); }
        }
        public byte _DCIdentifierPos
        {
            get { return (byte)(_Format2 >> 48); }
            set { _Format2 = (_Format2 & ~(0xFFL << 48)) | ((long)value << 48); }
        }
        public byte _IBANFormat
        {
            get { return (byte)(_Format2 >> 56); }
            // Only the low six bits of value are stored, so 70 is read back as 6.
            set { _Format2 = (_Format2 & ~(0x3FL << 56)) | ((long)(value & 0x3F) << 56); }
        }
        #endregion
        #region "GenerelBank Tekst Format 3"
        public byte _NotePos
        {
            get { return (byte)_Format3; }
            set { _Format3 = (_Format3 & ~0xFF) | value; }
        }
        public byte _CurrencyPos
        {
            get { return (byte)(_Format3 >> 8); }
            set { _Format3 = (_Format3 & ~(0xFF << 8)) | (long)(value << 8); }
        }
        public byte _CurrencyAmountPos
        {
            get { return (byte)(_Format3 >> 16); }
            set { _Format3 = (_Format3 & ~(0xFF << 16)) | (long)(value << 16); }
        }

        public byte _InfoPos
        {
            get { return (byte)(_Format3 >> 24); }
            set { _Format3 = (_Format3 & ~(0xFFL << 24)) | ((long)value << 24); }
        }

        public byte _PhysPos
        {
            get { return (byte)(_Format3 >> 32); }
            set { _Format3 = (_Format3 & ~(0xFFL << 32)) | ((long)value << 32); }
        }
        #endregion

        #region Streaming

        public Type BaseEntityType() { return typeof(BankImportFormat);}
        public override bool Equals(Object obj)
        {
            BankImportFormat r = obj as BankImportFormat;
            // Compared by RowId when either side has one; otherwise only the same instance is
            // equal.
            if (r != null && (r._RowId != 0 || this._RowId != 0))
                return (this._RowId == r._RowId);
            return (Object)this == (Object)r;
        }
        public override int GetHashCode()
        {
            return _RowId;
        }

        public int Version(int ClientAPIVersion)
        {
            // API 82 and up gives 9, 70-81 gives 8, 64-69 gives 7, 53-63 gives 6 and anything
            // lower gives 5. For example, API 65 gets version 7, which leaves out _Format3 and the
            // login fields.
            if (ClientAPIVersion >= 82)
                return 9;
            if (ClientAPIVersion >= 70)
                return 8;
            if (ClientAPIVersion >= 64)
                return 7;
            if (ClientAPIVersion >= 53)
                return 6;
            return 5;
        }

        public int ClassId() { return 117; }
        /// <summary>
        /// Here the company id is part of the stream, and loadFields reads it back from the stream
        /// rather than from the reader.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeNum(_CompanyId, w);
            Streaming.writeNum(_RowId, w);
            Streaming.writeString(_Name, w);
            w.write(_CountryId);
            // From version 6 the packed longs carry every position. Below 6 only ten positions go
            // out as single bytes in this order, and the separator follows later.
            if (SaveVersion >= 6)
            {
                Streaming.writeNum(_Format1, w);
                Streaming.writeNum(_Format2, w);
                if (SaveVersion >= 8)
                    Streaming.writeNum(_Format3, w);
            }
            else
            {
                w.write(_SkipLines);
                w.write(_DateFormat);
                w.write(_AmountPos);
                w.write(_TextPos);
                w.write(_DatePos);
                w.write(_RefPos);
                w.write(_VoucherPos);
                w.write(_DocumentPos);
                w.write(_AccountPos);
                w.write(_InvoicePos);
            }
            Streaming.writeSmallDateTime(_LastImport, w);
            Streaming.writeString(_PaymentIdentifier, w);
            // Version 5 streams the separator after the payment identifier; from version 6 it
            // already travels inside _Format1.
            if (SaveVersion < 6)
                w.write((byte)_Seperator);
            if (SaveVersion >= 7)
            {
                Streaming.writeString(_DebetIdentifier, w);
                Streaming.writeString(_CreditIdentifier, w);
            }
            // The login id, password and bank account number are added only from version 9.
            if (SaveVersion >= 9)
            {
                w.write(_LoginId);
                w.write(_Password);
                w.write(_BankAccountNo);
            }
            Streaming.writeString(_Journal, w);
            Streaming.writeString(_BankAccount, w);
            // _Flags goes last as one byte, after the journal and bank account keys.
            w.write(_Flags);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Versions outside 5-9 go to VersionException.Exit before any field is read.
            if (SavedWithVersion < 5 || SavedWithVersion > 9)
                VersionException.Exit(this, SavedWithVersion);

            // The company comes from the stream, so a negative (read-only) id survives a round
            // trip.
            _CompanyId = (int)r.readNum();
            _RowId = (int)r.readNum();
            _Name = r.readString(40);
            _CountryId = r.readByte();
            if (SavedWithVersion >= 6)
            {
                _Format1 = r.readNum();
                _Format2 = r.readNum();
                if (SavedWithVersion >= 8)
                    _Format3 = r.readNum();
            }
            else
            {
                // In version 5 each position passes through its setter and merges into _Format1
                // and _Format2. Bytes absent from the old stream keep what the object already
                // held, and _DateFormat keeps only its low four bits.
                _SkipLines = r.readByte();
                _DateFormat = r.readByte();
                _AmountPos = r.readByte();
                _TextPos = r.readByte();
                _DatePos = r.readByte();
                _RefPos = r.readByte();
                _VoucherPos = r.readByte();
                _DocumentPos = r.readByte();
                _AccountPos = r.readByte();
                _InvoicePos = r.readByte();
            }
            // Reads back the value written by writeSmallDateTime.
            _LastImport = Streaming.readSmallDateTimeNull(r);
            _PaymentIdentifier = r.readString(20);
            if (SavedWithVersion < 6)
                _Seperator = (char)r.readByte();
            if (SavedWithVersion >= 7)
            {
                _DebetIdentifier = r.readString(10);
                _CreditIdentifier = r.readString(10);
            }
            if (SavedWithVersion >= 9)
            {
                _LoginId = r.readString(50);
                _Password = r.readString(50);
                _BankAccountNo = r.readString(30);
            }
            // The journal and bank account are read as keys of GLDailyJournal and GLAccount.
            _Journal = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDailyJournal));
            _BankAccount = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLAccount));
            _Flags = r.readByte();
        }
        #endregion
    }
}
