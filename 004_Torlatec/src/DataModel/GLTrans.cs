using System;
using System.Collections;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.ClientTools;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;
using System.ComponentModel;
using Newtonsoft.Json;
namespace Torlatec.DataModel
{
    public class GLTrans : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASSID = 5;
        [JsonIgnore]
        public short Flags { get => _Flags; }

        ///<summary>Description: Secondary journal</summary>
        public int JournalId;
        public int JourRowId;
        public int BankStatementLine;

        TableFieldDataRow userFields;

        ///<summary>Description: Dimension: Department</summary>
        public string _Dimension1;
        ///<summary>Description: Dimension: Responsible</summary>
        public string _Dimension2;
        ///<summary>Description: Dimension: Project</summary>
        public string _Dimension3;
        ///<summary>Description: Dimension: Site</summary>
        public string _Dimension4;
        public string _Dimension5;

        ///<summary>Description: Stores the account</summary>
        public string _Account;

        internal int _CompanyId;
        ///<summary>Description: Date of transaction</summary>
        public DateTime _Date;
        ///<summary>Description: Document date</summary>
        public DateTime _DocumentDate;
        ///<summary>Description: Voucher number</summary>
        public int _Voucher;
        ///<summary>Description: Invoice number of document</summary>
        public int _Invoice;
        public string _NumberSerie;
        ///<summary>Description: Stores transaction type</summary>
        public string _TransType;
        ///<summary>Description: Transaction journal posted id</summary>
        public int _JournalPostedId;
        ///<summary>Description: Voucher line number</summary>
        public int _VoucherLine;
        ///<summary>Description: Details</summary>
        public string _Text;
        ///<summary>Description: Reference number for reconsiliation</summary>
        public string _ReferenceNumber;

        private short _Flags;

        ///<summary>Description: Stores vat code.</summary>
        public string _Vat;
        ///<summary>Description: Used for vat reporting</summary>
        public string _VatOperation;
        ///<summary>Description: Currency: Foreign currency code</summary>
        public byte _Currency;
        ///<summary>Description: Stores reference to relevant document</summary>
        public int _DocumentRef;
        public GLTransRefType _DCType;
        /// <summary>Description: Creditor/Debitor/FAMId/GLAccount</summary>
        public string _DCAccount;
        public double _Qty;
        public long _AmountCent;
        public long _AmountCurCent;
        public long _AmountVatCent;
        public long _AmountBaseCent;
        ///<summary>Description: Stores project this transaction should be attached to.</summary>
        public string _Project;
        public string _PrCategory;
        /// <summary>Asset transaction type</summary>
        public FAMTransCodes _AssetPostType;

        private byte[] _CustomFields;

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
        }

        /// <summary>First in year</summary>
        public bool _FirstInYear { get { return (_Flags & 6) != 0; } }

        /// <summary>Correction</summary>
        public bool _Correction { get { return (int)(_Flags & 1) != 0; } set { _Flags = (short)((_Flags & ~1) | (value ? 1 : 0)); } }

        /// <summary>Primo transaction</summary>
        public bool _PrimoTrans { get { return (int)(_Flags & 2) != 0; } set { _Flags = (short)((_Flags & ~2) | (value ? 2 : 0)); } }

        /// <summary>Year result transfer</summary>
        public bool _YearTransfer { get { return (int)(_Flags & 4) != 0; } set { _Flags = (short)((_Flags & ~4) | (value ? 4 : 0)); } }

        /// <summary>Allocation</summary>
        public bool _Allocation { get { return (int)(_Flags & 8) != 0; } set { _Flags = (short)((_Flags & ~8) | (value ? 8 : 0)); } }

        /// <summary>Canceled</summary>
        public bool _Canceled { get { return (int)(_Flags & 16) != 0; } set { _Flags = (short)((_Flags & ~16) | (value ? 16 : 0)); } }


        /// <summary>Accrual</summary>
        public bool _Accrual { get { return (int)(_Flags & 32) != 0; } set { _Flags = (short)((_Flags & ~32) | (value ? 32 : 0)); } }


        /// <summary>Accrued</summary>
        public bool _Accrued { get { return (int)(_Flags & 64) != 0; } set { _Flags = (short)((_Flags & ~64) | (value ? 64 : 0)); } }


        /// <summary>Allocated</summary>
        public bool _Allocated { get { return (int)(_Flags & 128) != 0; } set { _Flags = (short)((_Flags & ~128) | (value ? 128 : 0)); } }

        /// <summary>Void</summary>
        public bool _Void { get { return (int)(_Flags & 256) != 0; } set { _Flags = (short)((_Flags & ~256) | (value ? 256 : 0)); } }

        /// <summary>Reconciled</summary>
        public bool _Reconciled { get { return (int)(_Flags & 512) != 0; } set { _Flags = (short)((_Flags & ~512) | (value ? 512 : 0)); } }


        /// <summary>PostCalculated</summary>
        public bool _PostCalculated { get { return (int)(_Flags & 1024) != 0; } set { _Flags = (short)((_Flags & ~1024) | (value ? 1024 : 0)); } }

        /// <summary>VatEntered</summary>
        public bool _VatEntered { get { return (int)(_Flags & 2048) != 0; } set { _Flags = (short)((_Flags & ~2048) | (value ? 2048 : 0)); } }

        /// <summary>HasNote</summary>
        public bool _HasNote { get { return (int)(_Flags & 4096) != 0; } set { _Flags = (short)((_Flags & ~4096) | (value ? 4096 : 0)); } }

        public Guid GetDocumentGuid()
        {
            return Document.GetGuid(_CompanyId, Util.Value(_DocumentRef));
        }

        public override bool Equals(object obj)
        {
            var glt = obj as GLTrans;
            if (glt == null)
                return false;

            // Identity is voucher, voucher line, date, journal-posted id, amount and account;
            // other fields such as dimensions or text are ignored.
            return (_Voucher == glt._Voucher && _VoucherLine == glt._VoucherLine && _Date == glt._Date && _JournalPostedId == glt._JournalPostedId &&
                _Amount == glt._Amount && _Account == glt._Account);
        }

        public override int GetHashCode()
        {
            // This uses only fields that Equals also compares, so equal lines hash alike. The
            // product may overflow, which unchecked int arithmetic allows.
            return (_Voucher + 1) * (_JournalPostedId + 1) * (_VoucherLine + 1) * _Date.GetHashCode() * Util.GetHashCode(_Account);
        }

        public int Version(int ClientAPIVersion)
        {
            return _version(ClientAPIVersion);
        }

        internal static int _version(int ClientAPIVersion)
        {
            // This maps the client API version to the stream version: below 65 gives 4, below 71
            // gives 5, below 81 gives 6, below 88 gives 7, and otherwise 8.
            if (ClientAPIVersion < 88)
            {
                if (ClientAPIVersion < 81)
                {
                    if (ClientAPIVersion < 71)
                    {
                        if (ClientAPIVersion < 65)
                            return 4;
                        return 5;
                    }
                    return 6;
                }
                return 7;
            }
            return 8;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            long mask = 0;
            // The previous line written to the same stream is the base for the delta encoding;
            // when it is null every keyed field is written in full.
            var Prev = w.clientParm as GLTrans;

            // An empty VAT code is turned into null because whether a VAT amount is written
            // depends on _Vat being non-null, while the reader uses IsNullOrEmpty. Without this,
            // an empty code would write an amount that the reader never reads, and the stream
            // would fall out of step.
            if (_Vat != null && _Vat.Length == 0)
                _Vat = null; // this is necessay!

            int Voucher, Date, Jpid;
            if (Prev != null)
            {
                if (_Dimension1 != Prev._Dimension1)
                    mask |= 1L << 0;

                if (_Dimension2 != Prev._Dimension2)
                    mask |= 1L << 1;

                if (_Dimension3 != Prev._Dimension3)
                    mask |= 1L << 2;

                if (_Dimension4 != Prev._Dimension4)
                    mask |= 1L << 26;

                if (_Dimension5 != Prev._Dimension5)
                    mask |= 1L << 27;

                if (!StreamingManager.equal(_Text, Prev._Text))
                    mask |= 1L << 5;

                if (_TransType != Prev._TransType)
                    mask |= 1L << 6;

                if (_Vat != Prev._Vat)
                    mask |= 1L << 8;

                if (_NumberSerie != Prev._NumberSerie)
                    mask |= 1L << 10;

                if (_Account != Prev._Account)
                    mask |= 1L << 13;

                // From version 5 on, date, voucher and journal-posted id are written as
                // differences from the previous line. For example, 1003 after 1000 is written as
                // 3, and a date two days later is written as 2.
                if (SaveVersion >= 5)
                {
                    if (_Date != Prev._Date)
                    {
                        // TotalDays is truncated to whole days, so any time-of-day difference is
                        // lost; the reader rebuilds the date with AddDays.
                        Date = (int)(_Date - Prev._Date).TotalDays;
                        mask |= 1L << 9;
                    }
                    else
                        Date = 0;

                    if ((Voucher = _Voucher - Prev._Voucher) != 0)
                        mask |= 1L << 11;

                    if ((Jpid = _JournalPostedId - Prev._JournalPostedId) != 0)
                        mask |= 1L << 12;
                }
                else
                {
                    if (_Date != Prev._Date)
                    {
                        Date = SmallDate.Pack(_Date);
                        mask |= 1L << 9;
                    }
                    else
                        Date = 0;

                    if (_Voucher != Prev._Voucher)
                    {
                        Voucher = _Voucher;
                        mask |= 1L << 11;
                    }
                    else
                        Voucher = 0;

                    if (_JournalPostedId != Prev._JournalPostedId)
                    {
                        Jpid = _JournalPostedId;
                        mask |= 1L << 12;
                    }
                    else
                        Jpid = 0;
                }

                // Bits 16 and 17 carry _DCType itself rather than a changed flag. The reader masks
                // it with 3, so only values 0 to 3 survive a round trip.
                mask |= ((long)_DCType) << 16;
                if (_DCAccount != Prev._DCAccount)
                    mask |= 1L << 18;

                if (_VatOperation != Prev._VatOperation)
                    mask |= 1L << 20;

                if (_VoucherLine != Prev._VoucherLine)
                    mask |= 1L << 4;

                // Project is delta-encoded only from version 7; older streams have no project
                // field.
                if (_Project != Prev._Project && SaveVersion >= 7)
                    mask |= 1L << 28;

            }
            else
            {
                // For the first line the date is written packed, not as a delta. The reader
                // handles this with SmallDate.Unpack when it has no previous line.
                Date = SmallDate.Pack(_Date);
                Jpid = _JournalPostedId;
                Voucher = _Voucher;
                mask = (1L << 0) | (1L << 1) | (1L << 2) | (1L << 4) | (1L << 5) | (1L << 6) | (1L << 8) |
                       (1L << 9) | (1L << 10) | (1L << 11) | (1L << 12) | (1L << 13) |
                       (1L << 26) | (1L << 27);

                mask |= ((long)_DCType) << 16;
                // Without a previous line, the DC account and VAT operation bits are always set,
                // so the reader never falls back to a previous line that does not exist.
                mask |= 1L << 18; // string storage always tag
                mask |= 1L << 20; // string storage always tag

                if ((_Project != null) && SaveVersion >= 7)
                    mask |= 1L << 28;
            }

            // The flags from here on do not depend on Prev. They are set each time the value is
            // present, and the reader clears or defaults the field when the bit is missing.
            if (JournalId != 0 && SaveVersion >= 6)
                mask |= 1L << 30;

            if (_Flags != 0)
                mask |= 1L << 15;

            if (Streaming.HasValue(_Currency))
                mask |= 1L << 14;

            if (Streaming.HasValue(_DocumentRef))
                mask |= 1L << 7;

            if (Streaming.HasValue(_AmountBase))
                mask |= 1L << 19;

            if (Streaming.HasValue(_Invoice))
                mask |= 1L << 3;

            if (Streaming.HasValue(_DocumentDate))
                mask |= 1L << 22;

            // Qty, reference number and project category are written only for versions that can
            // carry the 64-bit mask or the later fields.
            if (Streaming.HasValue(_Qty) && SaveVersion >= 6)
                mask |= 1L << 24;

            if (_ReferenceNumber != null && SaveVersion >= 6)
                mask |= 1L << 25;

            if (Streaming.HasValue(_PrCategory) && SaveVersion >= 7)
                mask |= 1L << 29;

            // Bit 31 and bit 32 lie outside the three-byte mask, so they are only meaningful when
            // SaveVersion is 6 or higher.
            if (_AssetPostType != 0 && SaveVersion >= 6)
                mask |= 1L << 31;

            if ((userFields != null || _CustomFields != null) && SaveVersion >= 6)
                mask |= 1L << 32;

            if (SaveVersion >= 6)
                w.writeNum((long)mask);
            else
            {
                // Old three-byte masks cannot hold bits above 23, so VoucherLine (4), Dimension5
                // (27), Invoice (3) and Dimension4 (26) are moved into 23, 4, 21 and 3. loadFields
                // reverses exactly this mapping, so both tables must change together.
                var mask4 = mask;
                // Test the original mask, not mask4, so a bit set by an earlier remap is not
                // remapped a second time.
                if ((mask & (1L << 4)) != 0)
                {
                    mask4 &= ~(1L << 4);
                    mask4 |= 1L << 23;
                }
                if ((mask & (1L << 27)) != 0)
                {
                    mask4 &= ~(1L << 27);
                    mask4 |= 1L << 4;
                }
                if ((mask & (1L << 3)) != 0)
                {
                    mask4 &= ~(1L << 3);
                    mask4 |= 1L << 21;
                }
                if ((mask & (1L << 26)) != 0)
                {
                    mask4 &= ~(1L << 26);
                    mask4 |= 1L << 3;
                }
                w.writeByte((byte)mask4);
                w.writeByte((byte)(mask4 >> 8));
                w.writeByte((byte)(mask4 >> 16));
            }

            // The write order below must match loadFields field for field; the mask only says
            // which fields are present, not where they are.
            if ((mask & (1L << 11)) != 0)
                w.writeNum((long)Voucher);

            if ((mask & (1L << 9)) != 0)
            {
                // In version 5 and later, Date holds a day delta when there is a previous line, or
                // a packed date when there is none.
                if (SaveVersion >= 5)
                    w.writeNum((long)Date);
                else
                    Streaming.writeSmallDate(_Date, w);
            }

            if ((mask & (1L << 5)) != 0)
                w.write(_Text);

            if ((mask & (1L << 12)) != 0)
                w.writeNum((long)Jpid);

            if ((mask & (1L << 15)) != 0)
                StreamingManager.writeShortId(_Flags, w);

            if ((mask & (1L << 19)) != 0)
                Streaming.writeMoneyNotNull(_AmountBase, w);

            if ((mask & (1L << 3)) != 0)
                w.writeNum((long)_Invoice);

            if ((mask & (1L << 22)) != 0)
                Streaming.writeSmallDate(_DocumentDate, w);

            if ((mask & (1L << 4)) != 0)
                StreamingManager.writeShortId((short)_VoucherLine, w);

            if ((mask & (1L << 24)) != 0)
                Streaming.writeMoneyNotNull(_Qty, w);

            if ((mask & (1L << 25)) != 0)
                w.writeNotNullStr(_ReferenceNumber);

            // The amount is always written, with no mask bit.
            Streaming.writeMoney(_Amount, w);

            if ((mask & (1L << 14)) != 0)
            {
                Streaming.writeNum(_Currency, w);
                Streaming.writeMoney(_AmountCur, w);
            }

            if ((mask & (1L << 7)) != 0)
                w.writeNum((long)_DocumentRef);

            if ((mask & (1L << 18)) != 0)
                Streaming.writeString(_DCAccount, w);

            if ((mask & (1L << 13)) != 0)
                Streaming.writeString(_Account, w);

            if ((mask & (1L << 10)) != 0)
                Streaming.writeString(_NumberSerie, w);

            if ((mask & (1L << 8)) != 0)
                Streaming.writeString(_Vat, w);

            if ((mask & (1L << 6)) != 0)
                Streaming.writeString(_TransType, w);

            if ((mask & (1L << 0)) != 0)
                Streaming.writeString(_Dimension1, w);

            if ((mask & (1L << 1)) != 0)
                Streaming.writeString(_Dimension2, w);

            if ((mask & (1L << 2)) != 0)
                Streaming.writeString(_Dimension3, w);

            if ((mask & (1L << 26)) != 0)
                Streaming.writeString(_Dimension4, w);

            if ((mask & (1L << 27)) != 0)
                Streaming.writeString(_Dimension5, w);

            // The VAT amount has no mask bit; it is present exactly when a VAT code is set, which
            // is why the empty-string normalisation above is needed.
            if (_Vat != null)
                Streaming.writeMoney(_AmountVat, w);

            if ((mask & (1L << 20)) != 0)
                Streaming.writeString(_VatOperation, w);

            if ((mask & (1L << 28)) != 0)
                Streaming.writeString(_Project, w);

            if ((mask & (1L << 29)) != 0)
                Streaming.writeString(_PrCategory, w);

            if ((mask & (1L << 31)) != 0)
                w.writeByte((byte)_AssetPostType);

            if ((mask & (1L << 32)) != 0)
            {
                // Parsed user fields take priority. Packing them needs the writer's company, so
                // _CompanyId is taken from the writer first, since UserFieldDef reads it.
                if (userFields != null)
                {
                    _CompanyId = w.CompanyId;
                    var pack = userFields.PackFieldsInStreamingManager(UserFieldDef());
                    if (pack != null)
                    {
                        w.writeBytes(pack);
                        // The packed buffer is released once it has been written.
                        pack.Release();
                    }
                    else
                        w.writeByte0(); // no userfields saved
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }

            if ((mask & (1L << 30)) != 0)
            {
                w.writeNum(this.JournalId);
                w.writeNum(this.JourRowId);
                w.writeNum(this.BankStatementLine);
            }

            // This line becomes the base for the next line's delta.
            w.clientParm = this;
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only stream versions 4 through 8 are readable; anything else is rejected before the
            // mask is read.
            if (SavedWithVersion < 4 || SavedWithVersion > 8)
            {
                VersionException.Exit(this, SavedWithVersion);
            }
            // When a bit is missing, most fields are copied from T. T is null only for the first
            // line, where the writer sets every one of those bits.
            var T = r.clientParm as GLTrans;
            _CompanyId = r.CompanyId;
            long mask;
            if (SavedWithVersion >= 6)
                mask = r.readNum();
            else
            {
                // Versions below 6 store the mask as three raw bytes, so only bits 0 to 23 exist
                // there; the remaps below move the bits that the writer relocated back to their
                // current positions.
                mask = r.readByte() + (r.readByte() << 8) + (r.readByte() << 16);
                // The order of these four remaps matters: bit 4 must move to 27 before bit 23 is
                // moved into bit 4, and bit 3 must move to 26 before bit 21 is moved into bit 3,
                // or the second step would be undone.
                if ((mask & (1L << 4)) != 0)
                {
                    mask &= ~(1L << 4);
                    mask |= 1L << 27;
                }
                if ((mask & (1L << 23)) != 0)
                {
                    mask &= ~(1L << 23);
                    mask |= 1L << 4;
                }
                if ((mask & (1L << 3)) != 0)
                {
                    mask &= ~(1L << 3);
                    mask |= 1L << 26;
                }
                if ((mask & (1L << 21)) != 0)
                {
                    mask &= ~(1L << 21);
                    mask |= 1L << 3;
                }
            }

            if ((mask & (1L << 11)) != 0)
            {
                // A version 5 or later delta is added to the previous value. With no previous
                // line, the stored value is absolute.
                if (SavedWithVersion >= 5 && T != null)
                    _Voucher = T._Voucher + (int)r.readNum();
                else
                    _Voucher = (int)r.readNum();
            }
            else
                _Voucher = T._Voucher;

            if ((mask & (1L << 9)) != 0)
            {
                if (SavedWithVersion >= 5)
                {
                    if (T != null)
                        _Date = T._Date.AddDays((int)r.readNum());
                    else
                        _Date = SmallDate.Unpack((short)r.readNum());
                }
                else
                    _Date = Streaming.readSmallDate(r);
            }
            else
                _Date = T._Date;

            if ((mask & (1L << 5)) != 0)
                _Text = r.readString();
            else
                _Text = T._Text;

            if ((mask & (1L << 12)) != 0)
            {
                if (SavedWithVersion >= 5 && T != null)
                    _JournalPostedId = T._JournalPostedId + (int)r.readNum();
                else
                    _JournalPostedId = (int)r.readNum();
            }
            else
                _JournalPostedId = T._JournalPostedId;

            // If bit 15 is clear, _Flags is reset to zero.
            if ((mask & (1L << 15)) != 0)
                _Flags = StreamingManager.readShortId(r);
            else
                _Flags = 0;

            if ((mask & (1L << 19)) != 0)
                _AmountBaseCent = r.readNum();
            else
                _AmountBaseCent = 0;

            // These optional fields are reset first, so a reused instance does not carry over
            // values from an earlier read when their bits are absent.
            _Invoice = 0;
            _DocumentDate = DateTime.MinValue;
            _Qty = 0;
            _ReferenceNumber = null;
            if ((mask & (1L << 3)) != 0)
                _Invoice = (int)r.readNum();

            if ((mask & (1L << 22)) != 0)
                _DocumentDate = Streaming.readSmallDate(r);

            // VoucherLine falls back to 0 when there is no previous line, unlike most other delta
            // fields, which require T.
            if ((mask & (1L << 4)) != 0)
                _VoucherLine = StreamingManager.readShortId(r);
            else if (T != null)
                _VoucherLine = T._VoucherLine;
            else
                _VoucherLine = 0;

            if ((mask & (1L << 24)) != 0)
                _Qty = Streaming.readMoney32(r);

            if ((mask & (1L << 25)) != 0)
                _ReferenceNumber = r.readString();

            _AmountCent = r.readNum();

            if ((mask & (1L << 14)) != 0)
            {
                _Currency = r.readByte();
                _AmountCurCent = r.readNum();
            }
            else
            {
                _Currency = 0;
                _AmountCurCent = 0;
            }


            if ((mask & (1L << 7)) != 0)
                _DocumentRef = (int)r.readNum();
            else
                _DocumentRef = 0;

            // The DC type selects the key table used to read _DCAccount: 0 means GLAccount, then
            // Debtor, Creditor, and otherwise FAM.
            _DCType = ((GLTransRefType)((mask >> 16) & 3));
            if ((mask & (1L << 18)) != 0)
                _DCAccount = Streaming.ReadKeyStr(r, _DCType == 0 ? typeof(GLAccount) : (_DCType == GLTransRefType.Debtor ? typeof(Debtor) : (_DCType == GLTransRefType.Creditor ? typeof(Creditor) : typeof(FAM))));
            else
                _DCAccount = T._DCAccount;

            if ((mask & (1L << 13)) != 0)
                _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            else
                _Account = T._Account;

            if ((mask & (1L << 10)) != 0)
                _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            else
                _NumberSerie = T._NumberSerie;

            if ((mask & (1L << 8)) != 0)
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            else
                _Vat = T._Vat;

            if ((mask & (1L << 6)) != 0)
                _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            else
                _TransType = T._TransType;

            if ((mask & (1L << 0)) != 0)
                _Dimension1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dimension1 = T._Dimension1;

            if ((mask & (1L << 1)) != 0)
                _Dimension2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dimension2 = T._Dimension2;

            if ((mask & (1L << 2)) != 0)
                _Dimension3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dimension3 = T._Dimension3;

            if ((mask & (1L << 26)) != 0)
                _Dimension4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dimension4 = T._Dimension4;

            if ((mask & (1L << 27)) != 0)
                _Dimension5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dimension5 = T._Dimension5;

            // This must mirror the writer's _Vat != null check. It only agrees with it because
            // empty codes are normalised to null before writing.
            if (!string.IsNullOrEmpty(_Vat))
                _AmountVatCent = r.readNum();
            else
                _AmountVatCent = 0L;

            if ((mask & (1L << 20)) != 0)
                _VatOperation = Streaming.ReadKeyStr(r, typeof(GLVatType));
            else
                _VatOperation = T._VatOperation;

            if ((mask & (1L << 28)) != 0)
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
            else
                _Project = T != null ? T._Project : null;

            // Project category is not delta-encoded; an absent bit means null.
            if ((mask & (1L << 29)) != 0)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else
                _PrCategory = null;

            if ((mask & (1L << 31)) != 0)
                _AssetPostType = (FAMTransCodes)r.readByte();
            else
                _AssetPostType = FAMTransCodes.None;

            if ((mask & (1L << 32)) != 0)
            {
                bool unchanged;
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                // The raw bytes are always kept. Any parsed row is dropped unless the stream is
                // for outside use and actually holds user fields, so it is rebuilt lazily from
                // _CustomFields.
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                _CustomFields = null;
                userFields = null;
            }

            if ((mask & (1L << 30)) != 0)
            {
                this.JournalId = (int)r.readNum();
                this.JourRowId = (int)r.readNum();
                this.BankStatementLine = (int)r.readNum();
            }

            // This line becomes the base for decoding the next line.
            r.clientParm = this;
        }

        #region user fields
        /// <summary>
        /// Parsed user fields are used first. Otherwise the raw bytes are parsed on demand through
        /// UserField, and null is returned when neither exists.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
            {
                if (_CustomFields != null)
                    return UserField[index];
                return null;
            }
            return userFields[index];
        }
        public Int64 GetUserFieldInt64(int index) { return TableFieldDataRow._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime GetUserFieldDateTime(int index) { return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime? GetUserFieldDateTimeNull(int index) { return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public Double GetUserFieldDouble(int index) { return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public float GetUserFieldSingle(int index) { return TableFieldDataRow._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public bool GetUserFieldBoolean(int index) { return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public string GetUserFieldString(int index) { return TableFieldDataRow._getString(userFields ?? (_CustomFields == null ? null : UserField), index); }
        /// <summary>
        /// Get the value of this field in the specified user field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        public Int64 GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        /// <summary>
        /// Get the value of this field in the specified user field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        /// <summary>
        /// Get the value of this field in the specified user field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        /// <summary>
        /// Get the value of this field in the specified user field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        public Double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        /// <summary>
        /// Get the value of this field in the specified user field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        /// <summary>
        /// Get the value of this field in the specified user field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        /// <summary>
        /// Get the value of this field in the specified user field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldInt64(string Name, Int64 value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldDouble(string Name, Double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldInt64(int index, Int64 value)
        {
            // With no parsed row, a default value such as zero is not stored unless raw fields
            // already exist. This avoids creating a user-field row just to hold an empty value.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != null || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldDouble(int index, Double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Sets the value of this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public int UserFieldTableId() { return CLASSID; }
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name); }
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name); }
        /// <summary>
        /// Sets the value this field in the specified user-field index
        /// </summary>
        /// <param name="Name">The name of the field you want to set</param>
        /// <param name="value">The value you want to set</param>
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value); }
        /// <summary>
        /// sets the value this field in the specified user-field index
        /// </summary>
        /// <param name="index">The index of the field you want to set</param>
        /// <param name="value">The value you want to set</param>
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields
        {
            get
            {
                return UserFieldDef();
            }
        }
        public IdKey FieldUserMasterRef(int index, int TableId) { return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index)); }
        public IdKey FieldMasterRef(int index, Type RefType) { return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index)); }
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        /// <summary>
        /// The row is created lazily from _CustomFields and the company. Reading this property
        /// therefore makes userFields non-null, and saveFields then writes the packed row instead
        /// of the raw bytes.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID));
            }
            set
            {
                userFields = value;
            }
        }
        #endregion

        public virtual Type BaseEntityType()
        {
            return typeof(GLTrans);
        }

        /// <summary>
        /// The company can only be set once; later assignments are ignored while it is non-zero.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        [JsonIgnore]
        public double _Amount { get { return _AmountCent / 100d; } }
        [JsonIgnore]
        public double _AmountCur { get { return _AmountCurCent / 100d; } }
        [JsonIgnore]
        public double _AmountVat { get { return _AmountVatCent / 100d; } }
        [JsonIgnore]
        public double _AmountBase { get { return _AmountBaseCent / 100d; } }
    }
}
