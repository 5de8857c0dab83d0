/*
 * Defines two streamable ledger entities: a named offset-account template keyed by a short row
 * number, and its child lines. Each child line carries an account, an amount or percentage, a VAT
 * code and up to five dimension codes. SetMaster links a line to its template by copying the
 * template's row number into _GLOffsetAccountId. Both classes use row ids for equality and
 * hashing. Each class writes its fields in saveFields and reads them back in loadFields in the
 * same order, and its loadFields rejects any saved version other than 1.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class GLOffsetAccountLine : TorlatecChildEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        protected internal int _RowId;
        internal short _GLOffsetAccountId;

        public GLJournalAccountType _AccountType;
        public string _Text;
        public string _Account;
        public string _Vat;
        public double _Amount;
        public double _Pct;

        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;

        /// <summary>
        /// Only text, account, amount and percentage count as content, so a line holding just a VAT
        /// code or dimensions reports no values.
        /// </summary>
        public bool HasValues() { return _Text != null || _Account != null || Streaming.HasValue(_Amount) || Streaming.HasValue(_Pct); }

        public bool MasterIsSet() { return Streaming.HasValue(_GLOffsetAccountId); }
        public Type GetMaster() { return typeof(GLOffsetAccountTemplate); }
        /// <summary>
        /// A null master is ignored. The company id is taken from any master. A template master
        /// also links the line by its row number, cast to short, and clears _RowId so the line
        /// counts as new. A GLAccount master instead fills in the account and forces the Finans
        /// account type.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity == null)
                return;
            _CompanyId = MasterEntity.CompanyId;

            var pay = MasterEntity as GLOffsetAccountTemplate;
            if (pay != null)
            {
                _GLOffsetAccountId = (short)pay.RowId;
                _RowId = 0;
                return;
            }

            var employee = MasterEntity as GLAccount;
            if (employee != null)
            {
                _Account = employee._Account;
                _AccountType = GLJournalAccountType.Finans;
            }
        }
        public Type BaseEntityType() { return typeof(GLOffsetAccountLine); }
        /// <summary>
        /// Once either side has a nonzero row id, lines match by row id and template id. While both
        /// row ids are 0, only the same instance matches. GetHashCode uses only _RowId, which equal
        /// lines always share.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var line = obj as GLOffsetAccountLine;
            if (line != null && (line._RowId != 0 || _RowId != 0))
                return _RowId == line._RowId && _GLOffsetAccountId == line._GLOffsetAccountId;
            return this == line;
        }
        public override int GetHashCode() { return _RowId; }


        public int Version(int ClientAPIVersion) { return 1;  }

        public int ClassId() { return 164;  }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Builds a presence mask so that only set fields are streamed. Example: a line with
            // account "1000", amount 50 and nothing else gives flags 2|4 = 6. The stream then
            // holds 6, the row id, the amount, the account type byte and the account string.
            int flags = 0;
            if (_GLOffsetAccountId != default(int))
                flags |= 1;
            if (_Account != default(string))
                flags |= 2;
            if (Streaming.HasValue(_Amount))
                flags |= 4;
            if (_Text != default(string))
                flags |= 8;
            if (Streaming.HasValue(_Pct))
                flags |= 16;
            if (_Vat != default(string))
                flags |= 32;
            if (_Dim1 != default(string))
                flags |= 256;
            if (_Dim2 != default(string))
                flags |= 512;
            if (_Dim3 != default(string))
                flags |= 1024;
            if (_Dim4 != default(string))
                flags |= 2048;
            if (_Dim5 != default(string))
                flags |= 4096;

            w.writeNum(flags);

            // The row id is always written, right after the mask. The other fields follow in a
            // fixed order (template id, amount, pct, text, account, VAT, dims) that differs from
            // bit order and must match loadFields exactly.
            w.writeNum(_RowId);
            if ((flags & 1) != 0)
                StreamingManager.writeShortId(_GLOffsetAccountId, w);
            if ((flags & 4) != 0)
                w.writeMoneyNotNull(_Amount);
            if ((flags & 16) != 0)
                w.writeMoneyNotNull(_Pct);
            if ((flags & 8) != 0)
                w.writeNotNullStr(_Text);
            if ((flags & 2) != 0)
            {
                // The account type is stored only alongside an account, so a line without an
                // account loads with the Finans type.
                w.write((byte)_AccountType);
                w.writeString(_Account);
            }
            if ((flags & 32) != 0)
                w.writeString(_Vat);
            if ((flags & 256) != 0)
                w.writeString(_Dim1);
            if ((flags & 512) != 0)
                w.writeString(_Dim2);
            if ((flags & 1024) != 0)
                w.writeString(_Dim3);
            if ((flags & 2048) != 0)
                w.writeString(_Dim4);
            if ((flags & 4096) != 0)
                w.writeString(_Dim5);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;

            var flags = (int)r.readNum();
            _RowId = (int)r.readNum();

            // Flag-controlled fields are reset here or in the else branches, so an object reused
            // for loading keeps no values from an earlier record.
            _GLOffsetAccountId = default(short);
            _Amount = default(double);
            _Pct = default(double);
            if ((flags & 1) != 0)
                _GLOffsetAccountId = StreamingManager.readShortId(r);
            if ((flags & 4) != 0)
                _Amount = r.readMoneyNull();
            if ((flags & 16) != 0)
                _Pct = r.readMoney16Null();
            if ((flags & 8) != 0)
                _Text = r.readStringClientOrg(_Text, 50);
            else
                _Text = null;
            if ((flags & 2) != 0)
            {
                _AccountType = (GLJournalAccountType)r.readByte();
                _Account = r.ReadKeyStr(typeof(GLAccount));
            }
            else
            {
                _AccountType = GLJournalAccountType.Finans;
                _Account = null;
            }
            if ((flags & 32) != 0)
                _Vat = r.ReadKeyStr(typeof(GLVat));
            else
                _Vat = null;
            if ((flags & 256) != 0)
                _Dim1 = r.ReadKeyStr(typeof(GLDimType1));
            else
                _Dim1 = null;
            if ((flags & 512) != 0)
                _Dim2 = r.ReadKeyStr(typeof(GLDimType2));
            else
                _Dim2 = null;
            if ((flags & 1024) != 0)
                _Dim3 = r.ReadKeyStr(typeof(GLDimType3));
            else
                _Dim3 = null;
            if ((flags & 2048) != 0)
                _Dim4 = r.ReadKeyStr(typeof(GLDimType4));
            else
                _Dim4 = null;
            if ((flags & 4096) != 0)
                _Dim5 = r.ReadKeyStr(typeof(GLDimType5));
            else
                _Dim5 = null;

        }

        #region properties
        /// <summary>
        /// Through this setter the company id can be assigned only while it is still 0. SetMaster
        /// and loadFields write the field directly and bypass this rule.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        public int GLOffsetAccountId { get { return _GLOffsetAccountId; } }
        #endregion
    }

    public class GLOffsetAccountTemplate : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey
    {
        int _CompanyId;
        /// <summary>
        /// The row number is held as a short, so the setter truncates: for example, 40000 becomes
        /// -25536.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return string.Empty; } }
        public string PropertyOfKeyStr { get { return "Name"; } }
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Notes and documents are never reported, and assignments to these properties are
        /// discarded.
        /// </summary>
        public Boolean HasNotes { get { return false; } set { } }
        public Boolean HasDocs { get { return false; } set { } }

        short _RowNo;
        public string _Name;

        public Type BaseEntityType() { return typeof(GLOffsetAccountTemplate); }
        /// <summary>
        /// Once either side has a row number, templates match by row number; otherwise only the
        /// same instance matches.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var template = obj as GLOffsetAccountTemplate;
            if (template != null && (template._RowNo != 0 || _RowNo != 0))
                return _RowNo == template._RowNo;
            return this == template;
        }
        public override int GetHashCode() { return _RowNo; }

        public object Attachment { get; set; }

        public int Version(int ClientAPIVersion) { return 1; }

        public int ClassId() { return 163; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.writeString(_Name);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);

            // The row number must be read first, because this lookup needs it. The lookup finds
            // the cached template with the same company and row number, falling back to this
            // object, and passes that name to readString along with a 40-character limit.
            var defValue = (GLOffsetAccountTemplate)Company.GetRecordFromCache(_CompanyId, typeof(GLOffsetAccountTemplate), _RowNo) ?? this;
            _Name = r.readString(defValue._Name, 40);
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
