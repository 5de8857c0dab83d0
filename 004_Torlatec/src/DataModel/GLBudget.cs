/*
 * Defines a budget header, a link from a budget to a sub-budget, and budget lines, and each
 * converts itself to and from the versioned binary stream. GLBudget is keyed by its name and
 * identified by row id. GLBudgetBudget and GLBudgetLine are children whose master is the budget,
 * and they refer to it by that name. Budget lines are written as a chain: each record stores only
 * the fields that differ from the previous line, which writer and reader both keep in clientParm.
 * Lines must therefore be read in the order they were written, and the first line carries every
 * field.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using System;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Budget. The budget contains on detail data which you can find in the  Budgets. All the settings made in the header are valid for all the lines of the budget.
    /// </summary>
    public class GLBudget : TorlatecBaseEntity, IdKey, IRowId
    {
        /// <summary>
        /// Attachment bits: 0x1 for notes and 0x2 for documents; they are streamed only from
        /// version 2.
        /// </summary>
        private byte AttachmentFlags;

        private int _CompanyId;
        private int _RowId;
        public DateTime _FromDate;
        public DateTime _ToDate;
        public string _Name;
        public string _Comment;
        public string _BaseBudget;
        /// <summary>
        /// Bit 0x01 is the active flag, and the whole byte is streamed.
        /// </summary>
        private byte _Flags;

        #region "standard"
        /// <summary>
        /// The budget name doubles as its key string, and child records use it to point at their
        /// master.
        /// </summary>
        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return string.Empty; } }
        public string PropertyOfKeyStr { get { return "Name"; } }

        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return (AttachmentFlags & 0x1) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x1) | (value ? 0x1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 0x2) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x2) | (value ? 0x2 : 0)); } }
        public object Attachment { get; set; }
        #endregion

        public bool _Active { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & ~0x01) | (value ? 0x01 : 0)); } }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        public Type BaseEntityType()
        {
            return typeof(GLBudget);
        }

        /// <summary>
        /// Once either side has a row id, equality depends on the row id alone; two unsaved budgets
        /// are equal only when they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var model = obj as GLBudget;
            if (model != null)
            {
                if (model._RowId != 0 || _RowId != 0)
                    return _RowId == model._RowId;
            }
            return ReferenceEquals(this, model);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Clients below API 87 get version 1, which has no attachment byte; API 87 and above get
        /// 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 87)
                return 1;
            return 2; // Attachment was added in SaveVersion 2
        }

        public int ClassId()
        {
            return 123;
        }

        /// <summary>
        /// The field order here must match loadFields; the attachment byte is appended only for
        /// version 2.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write(_Name);
            w.write(_Comment);
            w.write(_Flags);
            Streaming.writeSmallDate(_FromDate, w);
            Streaming.writeSmallDate(_ToDate, w);
            Streaming.writeString(_BaseBudget, w);
            if (SaveVersion >= 2)
                w.write(AttachmentFlags);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions above 2 are rejected here.
            if (SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // A cached budget with the same company and row id, or else this instance, supplies
            // the current name and comment passed to the string reads.
            var def = (GLBudget)Company.GetRecordFromCache(_CompanyId, typeof(GLBudget), _RowId) ?? this;
            _Name = Streaming.readString(r, def._Name, 40);
            _Comment = Streaming.readString(r, def._Comment, 60);
            _Flags = r.readByte();
            _FromDate = Streaming.readSmallDateNull(r);
            _ToDate = Streaming.readSmallDateNull(r);
            _BaseBudget = Streaming.ReadKeyStr(r, typeof(GLBudget));
            if (SavedWithVersion >= 2)
                AttachmentFlags = r.readByte();
            else
                AttachmentFlags = 0;
        }
    }

    /// <summary>
    /// Links a budget to a sub-budget; both are budget names read as GLBudget keys.
    /// </summary>
    public class GLBudgetBudget : TorlatecChildEntity
    {
        private int _CompanyId;
        public string _BudgetId;
        public string _SubBudget;

        public bool HasValues()
        {
            return Streaming.HasValue(_SubBudget);
        }

        /// <summary>
        /// The link counts as attached once the parent budget name is set.
        /// </summary>
        public bool MasterIsSet()
        {
            return Streaming.HasValue(_BudgetId);
        }

        public Type GetMaster()
        {
            return typeof(GLBudget);
        }

        /// <summary>
        /// Any master supplies the company, but only a GLBudget supplies the parent budget name.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is GLBudget account)
            {
                _BudgetId = account._Name;
            }
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public Type BaseEntityType()
        {
            return typeof(GLBudgetBudget);
        }

        /// <summary>
        /// When either side has a parent budget, links match on both names; otherwise only the same
        /// instance is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var model = obj as GLBudgetBudget;
            if (model != null)
            {
                if (Streaming.HasValue(model._BudgetId) || Streaming.HasValue(_BudgetId))
                    return _SubBudget == model._SubBudget && _BudgetId == model._BudgetId;
            }
            return ReferenceEquals(this, model);
        }

        public override int GetHashCode()
        {
            return Util.GetHashCode(_SubBudget) * Util.GetHashCode(_BudgetId);
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 171;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_BudgetId, w);
            Streaming.writeString(_SubBudget, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 exists for this class.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _BudgetId = Streaming.ReadKeyStr(r, typeof(GLBudget));
            _SubBudget = Streaming.ReadKeyStr(r, typeof(GLBudget));
        }
    }

    /// <summary>
    /// A budget line tied to a budget by name and, when its master is an account, to that account.
    /// </summary>
    public class GLBudgetLine : TorlatecChildEntity
    {
        private int _CompanyId;
        /// <summary>
        /// The row id is written with every record, whatever the field mask says.
        /// </summary>
        protected internal int _RowId;
        public byte _Flags;
        public string _Comment;
        public string _BudgetId;
        public string _Account;
        public double _Amount;
        public double _Regulate;
        public double _Qty;
        public DateTime _Date;
        public DateTime _ToDate;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;

        public bool HasValues()
        {
            return _Comment != null || Streaming.HasValue(_Amount);
        }

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_BudgetId);
        }

        public Type GetMaster()
        {
            return typeof(GLBudget);
        }

        /// <summary>
        /// A null master is ignored. A GLBudget master sets the budget name and clears the row id,
        /// while a GLAccount master only sets the account.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity == null)
                return;
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is GLBudget budget)
            {
                _BudgetId = budget._Name;
                _RowId = 0;  // make sure not to use the same _RowId as master
            }
            else if (MasterEntity is GLAccount account)
            {
                _Account = account._Account;
            }
        }

        /// <summary>
        /// The low four bits hold the recurring method and 0x10 holds the disable flag. The setter
        /// masks the method to 4 bits, so 17 would store 1.
        /// </summary>
        public RecurringMethod _Recurring { get { return (RecurringMethod)(_Flags & 0x0f); } set { _Flags = (byte)((_Flags & ~0x0f) | ((int)value & 0x0f)); } }
        public bool _Disable { get { return (_Flags & 0x10) != 0; } set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0x10 : 0)); } }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        public Type BaseEntityType()
        {
            return typeof(GLBudgetLine);
        }

        /// <summary>
        /// With a row id on either side, equality needs both the row id and the budget name to
        /// match.
        /// </summary>
        public override bool Equals(object obj)
        {
            GLBudgetLine model = obj as GLBudgetLine;
            if (model != null)
            {
                if (model._RowId != 0 || _RowId != 0)
                    return _RowId == model._RowId && _BudgetId == model._BudgetId;
            }
            return ReferenceEquals(this, model);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Clients below API 82 get version 1, which has no quantity.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 82)
                return 1;
            return 2;
        }

        public int ClassId()
        {
            return 124;
        }

        /// <summary>
        /// Delta-encodes against the previous line written to the same stream, taken from
        /// w.clientParm. A mask bit is set only for a column that changed, and only those columns
        /// follow. For example, if the previous line differs only in amount, 100 against 200,
        /// fields is 0x4 and the record holds mask, row id, amount, comment and flags.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            var budgetLine = w.clientParm as GLBudgetLine;
            int fields;
            if (budgetLine != null)
            {
                fields = 0;
                if (_BudgetId != budgetLine._BudgetId)
                    fields |= 0x1;
                if (_Account != budgetLine._Account)
                    fields |= 0x2;
                if (_Amount != budgetLine._Amount)
                    fields |= 0x4;
                if (_Regulate != budgetLine._Regulate)
                    fields |= 0x8;
                if (_Date != budgetLine._Date)
                    fields |= 0x10;
                if (_ToDate != budgetLine._ToDate)
                    fields |= 0x20;
                if (_Dim1 != budgetLine._Dim1)
                    fields |= 0x100;
                if (_Dim2 != budgetLine._Dim2)
                    fields |= 0x200;
                if (_Dim3 != budgetLine._Dim3)
                    fields |= 0x400;
                if (_Dim4 != budgetLine._Dim4)
                    fields |= 0x800;
                if (_Dim5 != budgetLine._Dim5)
                    fields |= 0x1000;
                if (_Qty != budgetLine._Qty)
                    fields |= 0x2000;
            }
            else
            {
                // With no previous line, 0x1F3F selects budget, account, amount, regulate, both
                // dates and the five dimensions; quantity is added only when nonzero and the
                // target version has it.
                fields = (int)0x1F3F;
                if (Streaming.HasValue(_Qty))
                {
                    if (SaveVersion >= 2)
                        fields |= 0x2000; // _Qty added in version 2
                }
            }
            w.writeNum(fields);
            w.writeNum(_RowId);
            if ((fields & 0x1) != 0)
                Streaming.writeString(_BudgetId, w);
            if ((fields & 0x2) != 0)
                Streaming.writeString(_Account, w);
            if ((fields & 0x100) != 0)
                Streaming.writeString(_Dim1, w);
            if ((fields & 0x200) != 0)
                Streaming.writeString(_Dim2, w);
            if ((fields & 0x400) != 0)
                Streaming.writeString(_Dim3, w);
            if ((fields & 0x800) != 0)
                Streaming.writeString(_Dim4, w);
            if ((fields & 0x1000) != 0)
                Streaming.writeString(_Dim5, w);
            if ((fields & 0x4) != 0)
                Streaming.writeMoney(_Amount, w);
            if ((fields & 0x8) != 0)
                Streaming.writeMoney(_Regulate, w);
            if ((fields & 0x10) != 0)
                Streaming.writeSmallDate(_Date, w);
            if ((fields & 0x20) != 0)
                Streaming.writeSmallDate(_ToDate, w);
            if ((fields & 0x2000) != 0)
                Streaming.writeMoney(_Qty, w);
            // Comment and flags are outside the mask and always written.
            Streaming.writeString(_Comment, w);
            w.writeByte(_Flags);
            w.clientParm = this; // next record is relative to this
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2) // print error message if version of class is saved with is later than this program
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            // The previous line of the stream, or null for the first record; each column missing
            // from the mask is copied from it.
            var budgetLine = r.clientParm as GLBudgetLine;
            var fields = (int)r.readNum();
            _RowId = (int)r.readNum();

            if ((fields & 0x1) != 0)
                _BudgetId = Streaming.ReadKeyStr(r, typeof(GLBudget));
            else
                _BudgetId = budgetLine._BudgetId;

            if ((fields & 0x2) != 0)
                _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            else
                _Account = budgetLine._Account;

            if ((fields & 0x100) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = budgetLine._Dim1;

            if ((fields & 0x200) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = budgetLine._Dim2;

            if ((fields & 0x400) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = budgetLine._Dim3;

            if ((fields & 0x800) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = budgetLine._Dim4;

            if ((fields & 0x1000) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = budgetLine._Dim5;

            if ((fields & 0x4) != 0)
                _Amount = Streaming.readMoney(r);
            else
                _Amount = budgetLine._Amount;

            if ((fields & 0x8) != 0)
                _Regulate = Streaming.readMoney16Null(r);
            else
                _Regulate = budgetLine._Regulate;

            if ((fields & 0x10) != 0)
                _Date = Streaming.readSmallDate(r);
            else
                _Date = budgetLine._Date;

            if ((fields & 0x20) != 0)
                _ToDate = Streaming.readSmallDateNull(r);
            else
                _ToDate = budgetLine._ToDate;

            // Quantity falls back to 0 when there is no previous line, as for a first record saved
            // without it.
            if ((fields & 0x2000) != 0)
                _Qty = Streaming.readMoney32Null(r);
            else if (budgetLine != null)
                _Qty = budgetLine._Qty;
            else
                _Qty = 0d;

            _Comment = Streaming.readStringClientOrg(r, _Comment, 40);
            _Flags = r.readByte();
            r.clientParm = this; // next record is relative to this
        }
    }
}
