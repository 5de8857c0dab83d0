using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using static Torlatec.Script.parser;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A budget line is written as class 118 in versions 1..8. From version 4 on, each line in a
    /// sequence stores only the key fields that differ from the previous line.
    /// </summary>
    [Serializable]
    public class ProjectBudgetLine : ITableFieldData, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASSID = 118;
        TableFieldDataRow userFields;

        int _CompanyId;
        protected internal int _BudgetId;
        protected internal int _RowId;

        public String _Project;
        public String _PrCategory;
        public String _WorkSpace;
        public double _Qty;
        public double _Completed;
        public double _CostPrice;
        public double _SalesPrice;
        public String _Text;
        public String _ReferenceNumber;
        public String _Comment;
        public byte _Revision;
        public float _LineNumber;
        public String _Task;
        public int _FromTime;
        public int _ToTime;
        public DateTime _Date;
        public ItemUnit _Unit;
        byte _Flags;
        public String _Dim1;
        public String _Dim2;
        public String _Dim3;
        public String _Dim4;
        public String _Dim5;
        public String _CreditorAccount;
        public String _Employee;
        public String _Item;
        public String _PayrollCategory;
        public String _Variant1;
        public String _Variant2;
        public String _Variant3;
        public String _Variant4;
        public String _Variant5;
        byte[] _CustomFields;

        #region GetMaster, SetMaster, ParentMaster

        /// <summary>
        /// The line counts as attached only once it has a budget RowId. Project or employee alone
        /// is not enough.
        /// </summary>
        public bool MasterIsSet() { return _BudgetId != 0; }

        public Type GetMaster()
        {
            return typeof(ProjectBudget);
        }

        public void SetMaster(Common.TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var lmet = MasterEntity as ProjectBudget;
            // Attaching to a budget also copies its revision and project, so the line stays
            // consistent with that budget's revision.
            if (lmet != null) { _BudgetId = lmet.RowId; _Revision = lmet._Revision; _Project = lmet._Project; return; }
            var emp = MasterEntity as Employee;
            if (emp != null) { _Employee = emp._Number; return; }
        }
        #endregion

        #region BaseEntityType
        public Type BaseEntityType() { return typeof(ProjectBudgetLine); }
        #endregion

        #region Equals && GetHashCode

        /// <summary>
        /// Lines that both have a RowId compare by RowId. Otherwise they compare by line number,
        /// budget, revision, date, prices, quantity, item, project, category and text.
        /// </summary>
        public override bool Equals(object obj)
        {
            var eq = obj as ProjectBudgetLine;
            if (eq == null)
                return false;
            if (eq._RowId != 0 && _RowId != 0)
                return (_RowId == eq._RowId);
            return (_LineNumber == eq._LineNumber && _BudgetId == eq._BudgetId && _Revision == eq._Revision
                 && _Date == eq._Date && _SalesPrice == eq._SalesPrice && _CostPrice == eq._CostPrice
                 && _Qty == eq._Qty && _Item == eq._Item && _Project == eq._Project && _PrCategory == eq._PrCategory && _Text == eq._Text);
        }

        /// <summary>
        /// Gets a unique HashCode for the dataobject, based Rowid
        /// </summary>
        public override int GetHashCode()
        {
            // Unsaved lines all hash to 0, so they fall into one bucket. Equal lines still hash
            // alike.
            return _RowId;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Bit 0 of _Flags.
        /// </summary>
        [UserColumn]
        public bool _AnchorBudget
        {
            get { return (_Flags & 0x1) != 0; }
            set { _Flags = (byte)((_Flags & ~0x1) | (value ? 0x1 : 0)); } 
        }

        [Browsable(false)]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        [Browsable(false)]
        public int BudgetId { get { return _BudgetId; } }

        [Browsable(false)]
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        #endregion

        #region Write Methods

        /// <summary>
        /// Maps the client API version to the stream version. For example, API 66 gives version 3
        /// and API 88 or later gives version 8.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 88) 
            {
                if (ClientAPIVersion < 77)
                { 
                    if (ClientAPIVersion < 71)
                    { 
                        if (ClientAPIVersion < 70)
                        {
                            if (ClientAPIVersion < 67) 
                            {
                                if (ClientAPIVersion < 65)
                                {
                                    if (ClientAPIVersion < 60)
                                        return 1;
                                    return 2;
                                }
                                return 3;
                            }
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

        public int ClassId() { return CLASSID; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int loadMask;
            // From version 4 on, a bit mask says which keys follow. w.clientParm holds the
            // previous line so unchanged keys can be left out, and the reader restores them from
            // its own previous line.
            if (SaveVersion >= 4)
            {
                ProjectBudgetLine prev = w.clientParm as ProjectBudgetLine;
                w.clientParm = this;
                if (prev != null)
                {
                    // Bits: 1 item, 2 variants, 4 project, 8 category, 16 creditor, 32 employee,
                    // 64 date, 128 reference, 256 payroll category, 512 task, 1024..16384
                    // dimensions 1..5, 65536 workspace, 131072 comment, 262144 custom fields.
                    loadMask = 0;
                    if (_Item != prev._Item) loadMask |= 1;
                    if (_Variant1 != prev._Variant1 || _Variant2 != prev._Variant2 || _Variant3 != prev._Variant3 || _Variant4 != prev._Variant4 || _Variant5 != prev._Variant5)
                        loadMask |= 2;
                    if (_Project != prev._Project) loadMask |= 4;
                    if (_PrCategory != prev._PrCategory) loadMask |= 8;
                    if (_CreditorAccount != prev._CreditorAccount) loadMask |= 16;
                    if (_Employee != prev._Employee) loadMask |= 32;
                    // Task and payroll category are only compared from the versions that can carry
                    // them. For older versions they are never written.
                    if (_Task != prev._Task && SaveVersion >= 5) loadMask |= 512;
                    if (_PayrollCategory != prev._PayrollCategory && SaveVersion >= 6) loadMask |= 256;
                    if (_Dim1 != prev._Dim1) loadMask |= 1024;
                    if (_Dim2 != prev._Dim2) loadMask |= 2048;
                    if (_Dim3 != prev._Dim3) loadMask |= 4096;
                    if (_Dim4 != prev._Dim4) loadMask |= 8192;
                    if (_Dim5 != prev._Dim5) loadMask |= 16384;
                    if (_Date != prev._Date) loadMask |= 64;
                    if (_WorkSpace != prev._WorkSpace && SaveVersion >= 8) loadMask |= 65536;
                }
                else
                {
                    // 0x7f7f is bits 0..6 and 8..14, which is every key plus the date. For
                    // example, version 4 drops 512 and 256, giving 0x7c7f.
                    loadMask = 0x7f7f;
                    if (SaveVersion < 5)
                        loadMask -= 512;
                    if (SaveVersion < 6)
                        loadMask -= 256;
                    if (_WorkSpace != null && SaveVersion >= 8) loadMask |= 65536;
                }
                // Reference, comment and custom fields are not delta-coded. They are flagged
                // whenever present, even if unchanged from the previous line.
                if (_ReferenceNumber != null && SaveVersion >= 7) loadMask |= 128;
                if (_Comment != null && SaveVersion >= 8) loadMask |= 131072;
                if (_CustomFields != null || userFields != null)
                {
                    if (SaveVersion >= 8) loadMask |= 262144;
                }
                w.writeNum(loadMask);
            }
            else
                loadMask = 12;

            // RowId and BudgetId are always written and never delta-coded.
            w.writeNum(_RowId);
            w.writeNum(_BudgetId);
            if ((loadMask & 4) != 0) Streaming.writeString(_Project, w);
            if ((loadMask & 8) != 0) Streaming.writeString(_PrCategory, w);
            if ((loadMask & 1) != 0) Streaming.writeString(_Item, w);

            if ((loadMask & 2) != 0)
            {
                // From version 7 on, only the variants up to the last non-null one are written.
                // For example, variants 1 and 3 set gives a count of 3, with variant 2 written as
                // null. Older versions always write exactly two variants with no count byte.
                int varcnt;
                if (SaveVersion < 7) varcnt = 2;
                else if (_Variant5 != null) varcnt = 5;
                else if (_Variant4 != null) varcnt = 4;
                else if (_Variant3 != null) varcnt = 3;
                else if (_Variant2 != null) varcnt = 2;
                else if (_Variant1 != null) varcnt = 1;
                else varcnt = 0;
                if (SaveVersion >= 7)
                    w.write((byte)varcnt);
                if (varcnt >= 1)
                {
                    Streaming.writeString(_Variant1, w);
                    if (varcnt >= 2)
                    {
                        Streaming.writeString(_Variant2, w);
                        if (varcnt >= 3)
                        {
                            Streaming.writeString(_Variant3, w);
                            if (varcnt >= 4)
                            {
                                Streaming.writeString(_Variant4, w);
                                if (varcnt >= 5)
                                    Streaming.writeString(_Variant5, w);
                            }
                        }
                    }
                }
            }

            if ((loadMask & 16) != 0) Streaming.writeString(_CreditorAccount, w);
            if ((loadMask & 32) != 0) Streaming.writeString(_Employee, w);
            if ((loadMask & 1024) != 0) Streaming.writeString(_Dim1, w);
            if ((loadMask & 2048) != 0) Streaming.writeString(_Dim2, w);
            if ((loadMask & 4096) != 0) Streaming.writeString(_Dim3, w);
            if ((loadMask & 8192) != 0) Streaming.writeString(_Dim4, w);
            if ((loadMask & 16384) != 0) Streaming.writeString(_Dim5, w);
            if ((loadMask & 512) != 0) Streaming.writeString(_Task, w);
            if ((loadMask & 256) != 0) Streaming.writeString(_PayrollCategory, w);
            if ((loadMask & 65536) != 0) Streaming.writeString(_WorkSpace, w);

            w.write(_Revision);
            w.write(_LineNumber);
            Streaming.writeString(_Text, w);
            // Placeholder bytes keep the layout of versions below 6. The reader skips them with
            // readNum at the same positions.
            if (SaveVersion < 6)
                w.writeByte0(); // OLD CODE for integer
            if (SaveVersion >= 7)
                StreamingManager.writeDouble(_Qty, w);
            else
                Streaming.writeMoney(_Qty, w);
            if (SaveVersion >= 2)
            {
                if (SaveVersion < 6)
                    w.writeByte0(); // OLD CODE for integer
                Streaming.writeMoney(_Completed, w);
            }
            // Versions 3 and 4 carry one more placeholder byte, and the reader skips it the same
            // way.
            if (SaveVersion >= 3 && SaveVersion < 5)
                w.writeByte0();
            if (SaveVersion >= 4)
            {
                Streaming.writeMoney(_CostPrice, w);
                Streaming.writeMoney(_SalesPrice, w);
                if (SaveVersion < 6)
                    w.writeByte0(); // OLD CODE for integer
                Streaming.writeNum(_FromTime, w);
                Streaming.writeNum(_ToTime, w);
                w.write(_Flags);
                w.write((byte)_Unit);
                if ((loadMask & 64) != 0) Streaming.writeSmallDate(_Date, w);
                if ((loadMask & 128) != 0) w.writeNotNullStr(_ReferenceNumber);
                if ((loadMask & 131072) != 0) w.writeNotNullStr(_Comment);
                if ((loadMask & 262144) != 0)
                {
                    // The company is taken from the writer so that UserFieldDef resolves the field
                    // definitions for the right company.
                    _CompanyId = w.CompanyId;
                    // An unpacked userFields row takes precedence. The raw _CustomFields bytes are
                    // written only when there is no row.
                    var mgr = userFields?.PackFieldsInStreamingManager(UserFieldDef());
                    if (mgr != null)
                    {
                        w.writeBytes(mgr);
                        mgr.Release();
                    }
                    else
                        Streaming.writeBytes(_CustomFields, w);
                }
            }
        }
        #endregion

        #region Read Methods
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 8)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            // For the first line, prev is this instance itself. Any keys missing from the stream
            // then keep the values this object already holds.
            var prev = r.clientParm as ProjectBudgetLine ?? this;
            r.clientParm = this;

            int loadMask;
            if (SavedWithVersion >= 4)
                loadMask = (int)r.readNum();
            else
                loadMask = 12;

            _RowId = (int)r.readNum();
            _BudgetId = (int)r.readNum();

            if ((loadMask & 4) != 0)
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
            else
                _Project = prev._Project;

            if ((loadMask & 8) != 0)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else
                _PrCategory = prev._PrCategory;

            if ((loadMask & 1) != 0)
                _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = prev._Item;

            if ((loadMask & 2) != 0)
            {
                // Before version 7, a variant block always holds exactly two variants, with no
                // count byte.
                int varcnt = SavedWithVersion >= 7 ? r.readByte() : 2;
                if (varcnt >= 1)
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                else
                    _Variant1 = null;
                if (varcnt >= 2)
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                else
                    _Variant2 = null;
                if (varcnt >= 3)
                    _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                else
                    _Variant3 = null;
                if (varcnt >= 4)
                    _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                else
                    _Variant4 = null;
                if (varcnt >= 5)
                    _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                else
                    _Variant5 = null;
            }
            else if (prev != null)
            {
                _Variant1 = prev._Variant1;
                _Variant2 = prev._Variant2;
                _Variant3 = prev._Variant3;
                _Variant4 = prev._Variant4;
                _Variant5 = prev._Variant5;
            }
            else
                _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;

            if ((loadMask & 16) != 0)
                _CreditorAccount = Streaming.ReadKeyStr(r, typeof(Creditor));
            else
                _CreditorAccount = prev._CreditorAccount;

            if ((loadMask & 32) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = prev._Employee;

            if ((loadMask & 1024) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = prev._Dim1;

            if ((loadMask & 2048) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = prev._Dim2;

            if ((loadMask & 4096) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = prev._Dim3;

            if ((loadMask & 8192) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = prev._Dim4;

            if ((loadMask & 16384) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = prev._Dim5;

            // The task is read as a plain string, not as a key of another table.
            if ((loadMask & 512) != 0)
                _Task = r.readString();
            else
                _Task = prev._Task;

            if ((loadMask & 256) != 0)
                _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory));
            else
                _PayrollCategory = prev._PayrollCategory;

            if ((loadMask & 65536) != 0)
                _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace));
            else
                _WorkSpace = prev._WorkSpace;

            _Revision = r.readByte();
            _LineNumber = r.readSingle();
            // The text is capped at 40 characters, the reference at 20 and the comment at 2000.
            _Text = Streaming.readStringClientOrg(r, _Text, 40);
            if (SavedWithVersion < 6)
                r.readNum(); // OLD CODE for integer
            // From version 7 on, quantity is read as a double. Earlier versions read it as money.
            if (SavedWithVersion >= 7)
                _Qty = Streaming.readDoubleNull(r);
            else
                _Qty = Streaming.readMoneyNull(r);
            if (SavedWithVersion >= 2)
            {
                if (SavedWithVersion < 6)
                    r.readNum(); // OLD CODE for integer
                _Completed = Streaming.readMoney16Null(r);
            }
            if (SavedWithVersion >= 3 && SavedWithVersion < 5)
                r.readNum();
            if (SavedWithVersion >= 4)
            {
                _CostPrice = Streaming.readMoneyNull(r);
                _SalesPrice = Streaming.readMoneyNull(r);
                if (SavedWithVersion < 6)
                    r.readNum(); // OLD CODE for integer
                _FromTime = Streaming.readNum16Null(r);
                _ToTime = Streaming.readNum16Null(r);
                _Flags = r.readByte();
                _Unit = (ItemUnit)r.readByte();
                if ((loadMask & 64) != 0)
                    _Date = Streaming.readSmallDate(r);
                else if (prev != null)
                    _Date = prev._Date;
                else
                    _Date = DateTime.MinValue;

                // A reference or comment missing from the mask becomes null. Unlike keys, they are
                // not inherited from the previous line.
                if ((loadMask & 128) != 0)
                    _ReferenceNumber = Streaming.readStringClientOrg(r, _ReferenceNumber, 20);
                else
                    _ReferenceNumber = null;

                if ((loadMask & 131072) != 0)
                    _Comment = Streaming.readStringClientOrg(r, _Comment, 2000);
                else
                    _Comment = null;
                if ((loadMask & 262144) != 0)
                {
                    _CustomFields = Streaming.readBytes(_CustomFields, r, out bool unchanged);
                    // An unpacked userFields row is dropped so that the freshly read bytes take
                    // effect. It is kept only outside internal use when the bytes are
                    // unchanged.
                    if (r.InternalUse || !unchanged)
                        userFields = null;
                }
                else
                {
                    _CustomFields = null;
                    userFields = null;
                }
            }
        }
        #endregion
        #region User defined fields

        /// <summary>
        /// Get UserField by index
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>User field</returns>
        public object GetUserFieldIdx(int index)
        {
            // Custom field values live either in raw bytes (_CustomFields) or in the unpacked
            // userFields row, never both.
            if (userFields == null)
            {
                // Reading through UserField unpacks the bytes into userFields and clears
                // _CustomFields.
                if (_CustomFields != null)
                    return UserField[index];
                return null;
            }
            return userFields[index];
        }

        /// <summary>
        /// Function for quickly getting a long and avoid boxing
        /// </summary>
        /// <param name="index">Column in the array</param>
        /// <returns>long</returns>
        public long GetUserFieldInt64(int index)
        {
            // With no custom data at all, a null row is passed to the typed getter.
            return TableFieldDataRow._getInt64(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Function for quickly getting a DateTime and avoid boxing
        /// </summary>
        /// <param name="index">Column in the array</param>
        /// <returns>DateTime</returns>
        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Function for quickly getting a DateTime? and avoid boxing
        /// </summary>
        /// <param name="index">Column in the array</param>
        /// <returns>DateTime?</returns>
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Function for quickly getting a double and avoid boxing
        /// </summary>
        /// <param name="index">Column in the array</param>
        /// <returns>double</returns>
        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRow._getDouble(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Function for quickly getting a single and avoid boxing
        /// </summary>
        /// <param name="index">Column in the array</param>
        /// <returns>single</returns>
        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRow._getSingle(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Function for quickly getting a boolean and avoid boxing
        /// </summary>
        /// <param name="index">Column in the array</param>
        /// <returns>boolean</returns>
        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Function for quickly getting a string and avoid boxing
        /// </summary>
        /// <param name="index">Column in the array</param>
        /// <returns>string</returns>
        public string GetUserFieldString(int index)
        {
            return TableFieldDataRow._getString(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Function for quickly getting a long and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <returns>long</returns>
        public long GetUserFieldInt64(string Name)
        {
            return GetUserFieldInt64(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Function for quickly getting a DateTime and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <returns>DateTime</returns>
        public DateTime GetUserFieldDateTime(string Name)
        {
            return GetUserFieldDateTime(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Function for quickly getting a DateTime? and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <returns>DateTime?</returns>
        public DateTime? GetUserFieldDateTimeNull(string Name)
        {
            return GetUserFieldDateTimeNull(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Function for quickly getting a double and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <returns>double</returns>
        public double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Function for quickly getting a single and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <returns>single</returns>
        public float GetUserFieldSingle(string Name)
        {
            return GetUserFieldSingle(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Function for quickly getting a boolean and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <returns>boolean</returns>
        public bool GetUserFieldBoolean(string Name)
        {
            return GetUserFieldBoolean(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Function for quickly getting a string and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <returns>string</returns>
        public string GetUserFieldString(string Name)
        {
            return GetUserFieldString(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Function for quickly setting a long and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <param name="value">Value in the array</param>
        public void SetUserFieldInt64(string Name, long value)
        {
            SetUserFieldInt64(GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// Function for quickly setting a DateTime and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <param name="value">Value in the array</param>
        public void SetUserFieldDateTime(string Name, DateTime value)
        {
            SetUserFieldDateTime(GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// Function for quickly setting a DateTime? and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <param name="value">Value in the array</param>
        public void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// Function for quickly setting a double and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <param name="value">Value in the array</param>
        public void SetUserFieldDouble(string Name, double value)
        {
            SetUserFieldDouble(GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// Function for quickly setting a single and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <param name="value">Value in the array</param>
        public void SetUserFieldSingle(string Name, float value)
        {
            SetUserFieldSingle(GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// Function for quickly setting a boolean and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <param name="value">Value in the array</param>
        public void SetUserFieldBoolean(string Name, bool value)
        {
            SetUserFieldBoolean(GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// Function for quickly setting a string and avoid boxing
        /// </summary>
        /// <param name="Name">Column name in Table</param>
        /// <param name="value">Value in the array</param>
        public void SetUserFieldString(string Name, string value)
        {
            SetUserFieldString(GetUserFieldIndex(Name), value);
        }
        
        /// <summary>
        /// Function for quickly setting a long and avoid boxing
        /// </summary>
        /// <param name="index">id</param>
        /// <param name="value">value</param>
        public void SetUserFieldInt64(int index, long value)
        {
            // When no custom data exists yet, writing a default value (0, MinValue, null, false or
            // empty) creates nothing. Any other value unpacks or creates the row.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Function for quickly setting a DateTime and avoid boxing
        /// </summary>
        /// <param name="index">id</param>
        /// <param name="value">value</param>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Function for quickly setting a DateTime? and avoid boxing
        /// </summary>
        /// <param name="index">id</param>
        /// <param name="value">value</param>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Function for quickly setting a double and avoid boxing
        /// </summary>
        /// <param name="index">id</param>
        /// <param name="value">value</param>
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Function for quickly setting a single and avoid boxing
        /// </summary>
        /// <param name="index">id</param>
        /// <param name="value">value</param>
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Function for quickly setting a boolean and avoid boxing
        /// </summary>
        /// <param name="index">id</param>
        /// <param name="value">value</param>
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Function for quickly setting a string and avoid boxing
        /// </summary>
        /// <param name="index">id</param>
        /// <param name="value">value</param>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        public int UserFieldTableId()
        {
          return CLASSID;
        }

        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }

        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }

        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<UserDefinedField> UserFields
        {
            get
            {
                return UserFieldDef();
            }
        }

        public Common.IdKey FieldUserMasterRef (int index, int TableId)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, (string)GetUserFieldString(index));
        }

        public Common.IdKey FieldMasterRef(int index, Type RefType)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, (string)GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces all custom field values and drops any raw bytes, so the next save packs the
        /// given values.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            _CustomFields = null;
            userFields = new TableFieldDataRow(Values);
        }

        /// <summary>
        /// First access turns _CustomFields into a row for this company and class 118. After that,
        /// the raw bytes are gone.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID);
                    _CustomFields = null;
                }
                return userFields;
            }
            set
            {
                userFields = value;
            }
        }

#endregion
    }
}
