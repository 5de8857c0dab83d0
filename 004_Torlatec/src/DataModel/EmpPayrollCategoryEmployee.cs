/*
 * Describes a rate row that ties a payroll category to an employee, optionally with project,
 * category, debtor account, item, dimensions and validity dates. It is streamed in layouts 1 to 4,
 * picked from the client API version, and fields were added in the middle of the layout as well as
 * at its end. Equality depends on the row id together with both master keys.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class EmpPayrollCategoryEmployee : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        private int _RowId;
        public string _PayrollCategory;
        public string _Project;
        public string _PrCategory;
        public string _DCAccount;
        public string _Employee;
        public string _Item;
        private byte _Flags;
        public double _Rate;
        public double _SalesPrice;
        public double _CostPrice;
        public DateTime _ValidFrom;
        public DateTime _ValidTo;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;

        /// <summary>
        /// Both the category and the employee key must be present before the row counts as
        /// attached.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_PayrollCategory) && Streaming.HasValue(_Employee); }
        public Type GetMaster() { return typeof(EmpPayrollCategory); }
        /// <summary>
        /// A category master sets _PayrollCategory and an employee master sets _Employee, and each
        /// resets the row id to 0. An InvItem master sets only _Item and keeps the row id. Any
        /// other master copies only the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity) { _CompanyId = MasterEntity.CompanyId; var EmpPayrollCategory = MasterEntity as EmpPayrollCategory; if (EmpPayrollCategory != null) { _PayrollCategory = EmpPayrollCategory._Number;  _RowId = 0; return; }  var Employee = MasterEntity as Employee; if (Employee != null) { _CompanyId = Employee.CompanyId; _Employee = Employee._Number;  _RowId = 0; return; }  var InvItem = MasterEntity as InvItem; if (InvItem != null) { _CompanyId = InvItem.CompanyId; _Item = InvItem._Item; } }
        public Type BaseEntityType() { return typeof(EmpPayrollCategoryEmployee); }
        /// <summary>
        /// Only when this row's id is nonzero are the row id and both keys compared. If this row id
        /// is 0, equality falls back to object identity even when the other row has an id.
        /// </summary>
        public override bool Equals(object obj) { var Row = obj as EmpPayrollCategoryEmployee; if (Row != null) { if (this._RowId != 0) return this._RowId == Row._RowId && this._PayrollCategory == Row._PayrollCategory && this._Employee == Row._Employee; } return Object.ReferenceEquals(this, Row); }
        /// <summary>
        /// Product of the key hashes and the row id, so every row with id 0 hashes to 0.
        /// </summary>
        public override int GetHashCode() { return Util.GetHashCode(_PayrollCategory) * Util.GetHashCode(_Employee) * _RowId; }
        /// <summary>
        /// Client API below 55 gives layout 1, 55 to 75 gives 2, 76 to 80 gives 3, and 81 or higher
        /// gives 4. For example, client 60 gets cost price but no row id or dates.
        /// </summary>
        public int Version(int ClientAPIVersion) { if (ClientAPIVersion < 55) return 1; if (ClientAPIVersion < 76) return 2; if (ClientAPIVersion < 81) return 3; return 4; }
        public int ClassId() { return 162; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_PayrollCategory, w);
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_Item, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
            // The row id, project and category are written from version 3 and the debtor account
            // from version 4, matching the reads in loadFields.
            if (SaveVersion >= 3)
            {
                StreamingManager.writeNum(_RowId, w);
                Streaming.writeString(_Project, w);
                Streaming.writeString(_PrCategory, w);
                if (SaveVersion >= 4)
                    Streaming.writeString(_DCAccount, w);
            }
            // Flags and prices follow the version-gated block, so loadFields must gate the same
            // fields at the same positions.
            w.write(_Flags);
            Streaming.writeMoney(_Rate, w);
            Streaming.writeMoney(_SalesPrice, w);
            // Cost price exists from layout 2 on.
            if (SaveVersion >= 2)
                Streaming.writeMoney(_CostPrice, w);
            // Validity dates exist from layout 3 on and use the small date encoding.
            if (SaveVersion >= 3)
            {
                Streaming.writeSmallDate(_ValidFrom, w);
                Streaming.writeSmallDate(_ValidTo, w);
            }
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Layouts 1 to 4 are accepted, and any other is passed to VersionException.Exit.
            if (SavedWithVersion < 1 || SavedWithVersion > 4) VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory));
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            if (SavedWithVersion >= 3)
            {
                // Row id, project, category and account are not assigned for layouts below 3, so
                // they keep whatever values the object already held.
                _RowId = (int)r.readNum();
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
                if (SavedWithVersion >= 4)
                    _DCAccount = Streaming.ReadKeyStr(r, typeof(Debtor));
            }
            _Flags = r.readByte();
            _Rate = Streaming.readMoney32Null(r);
            _SalesPrice = Streaming.readMoney32Null(r);
            if (SavedWithVersion >= 2)
                _CostPrice = Streaming.readMoney32Null(r);
            if (SavedWithVersion >= 3)
            {
                // Dates are read with the nullable small-date reader, matching writeSmallDate in
                // saveFields.
                _ValidFrom = Streaming.readSmallDateNull(r);
                _ValidTo = Streaming.readSmallDateNull(r);
            }
        }
        [Key]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        /// <summary>
        /// Part of the key together with CompanyId, and SetMaster resets it to 0 for category or
        /// employee masters.
        /// </summary>
        [Key]
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
