/*
 * Defines a split template and its child split lines. Each line names an allocation account, an
 * offset account and a transaction type, and holds an amount or percentage, period settings and
 * five allocation dimensions. SetMaster links a line to its template by copying the template's row
 * id into _SplitRowId. Both classes stream every field in a fixed order, with one exception: a 100
 * percent accrual line stores its percentage as a single zero byte, which loadFields turns back
 * into 100.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
namespace Torlatec.DataModel
{
    public class GLSplitLine : TorlatecChildEntity, TorlatecStreamableEntity
    {
        int _SplitRowId;
        int _RowId;
        int _CompanyId;
        public byte _Periods;
        public byte _EneryNthMonth;
        public byte _Flags;
        public string _TransType;
        public string _AllocAccount;
        public string _OffsetAccount;
        public double _Amount;
        public double _Pct;
        public string _AllocDim1;
        public string _AllocDim2;
        public string _AllocDim3;
        public string _AllocDim4;
        public string _AllocDim5;
        /// <summary>
        /// Only the offset account, allocation account, amount and percentage count as content.
        /// </summary>
        public bool HasValues() { return _OffsetAccount != null || _AllocAccount != null || Streaming.HasValue(_Amount) || Streaming.HasValue(_Pct); }
        public bool MasterIsSet() { return _SplitRowId != default(int); }
        public Type GetMaster() { return typeof(GLSplitTemplate); }
        /// <summary>
        /// MasterEntity must not be null, because its CompanyId is read before any type check. Only
        /// a GLSplitTemplate master sets the link, and it resets _RowId to 0 so the line is stored
        /// as new.
        /// </summary>
        public void SetMaster(Torlatec.Common.TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var pay = MasterEntity as GLSplitTemplate;
            if (pay != null)
            {
                _SplitRowId = pay.RowId;
                _RowId = 0;
            }
        }
        /// <summary>
        /// Both booleans live in _Flags: bit value 1 is accrual and 2 is first day in month. Each
        /// setter clears its own bit and then sets it, leaving other bits alone. Example: _Flags 3
        /// with _Accrual set to false becomes 2.
        /// </summary>
        public bool _Accrual { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }
        public bool _FirstDayInMonth { get { return (_Flags & 2) != 0; } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }
        public Type BaseEntityType() { return typeof(GLSplitLine); }
        /// <summary>
        /// Once either side has one, the row id alone decides equality; the template row id is not
        /// compared. Two unsaved lines (both 0) match only if they are the same instance.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var line = obj as GLSplitLine;
            if (line != null && (line._RowId != 0 || _RowId != 0))
                return _RowId == line._RowId;
            return this == line;
        }
        public override int GetHashCode() { return _RowId; }
        public int Version(int ClientAPIVersion) { return 1;  }
        public int ClassId() { return 84; }
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeNum(_SplitRowId);
            w.write(_Flags);
            w.writeNum(_Periods);
            w.writeNum(_EneryNthMonth);
            w.writeMoney(_Amount);
            // A 100 percent accrual line writes one zero byte instead of the money value.
            // loadFields reverses this, so a stored 0 on an accrual line always loads as 100.
            if (_Pct == 100d && _Accrual)
                w.writeByte0();
            else
                w.writeMoney(_Pct);
            w.writeString(_AllocAccount);
            w.writeString(_OffsetAccount);
            w.writeString(_TransType);
            w.writeString(_AllocDim1);
            w.writeString(_AllocDim2);
            w.writeString(_AllocDim3);
            w.writeString(_AllocDim4);
            w.writeString(_AllocDim5);
        }
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Any saved version other than 1 throws VersionException.
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _SplitRowId = (int)r.readNum();
            // _Flags must be read before _Pct, because the accrual bit decides how a zero
            // percentage is read back.
            _Flags = r.readByte();
            _Periods = r.readByteNull();
            _EneryNthMonth = r.readByteNull();
            _Amount = r.readMoneyNull();
            _Pct = r.readMoney();
            if (_Pct == 0d && _Accrual)
                _Pct = 100d;
            // Account, transaction type and dimension fields are read as keys of their lookup
            // types, in the order saveFields wrote them.
            _AllocAccount = r.ReadKeyStr(typeof(GLAccount));
            _OffsetAccount = r.ReadKeyStr(typeof(GLAccount));
            _TransType = r.ReadKeyStr(typeof(GLTransType));
            _AllocDim1 = r.ReadKeyStr(typeof(GLDimType1));
            _AllocDim2 = r.ReadKeyStr(typeof(GLDimType2));
            _AllocDim3 = r.ReadKeyStr(typeof(GLDimType3));
            _AllocDim4 = r.ReadKeyStr(typeof(GLDimType4));
            _AllocDim5 = r.ReadKeyStr(typeof(GLDimType5));
        }
        public int SplitRowId { get { return _SplitRowId; } set { _SplitRowId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }

    public class GLSplitTemplate : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey
    {
        int _CompanyId;
        int _RowId;
        public string _Name;
        byte _Flags;
        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return string.Empty; } }
        public string PropertyOfKeyStr { get { return "Name"; } }
        public DateTime UpdatedAt { get; set; }

        public Boolean HasNotes { get { return false; } set { } }
        public Boolean HasDocs { get { return false; } set { } }
        public Type BaseEntityType() { return typeof(GLSplitTemplate); }

        public object Attachment { get; set; }

        public override bool Equals(Object obj)
        {
            var template = obj as GLSplitTemplate;
            if (template != null && (template._RowId != 0 || _RowId != 0))
                return _RowId == template._RowId;
            return this == template;
        }
        public override int GetHashCode() { return _RowId; }
        public int Version(int ClientAPIVersion) { return 1;  }
        public int ClassId() { return 83; }
        /// <summary>
        /// Stores the row id, then the name (read back with a 40-character limit), then the flag
        /// byte.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeString(_Name);
            w.write(_Flags);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Name = r.readString(40);
            _Flags = r.readByte();
        }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
