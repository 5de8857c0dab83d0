/*
 * Holds an approval rule identified by a row id. It names an employee, an approver, an employee
 * group, five dimension values and a validity date range. saveFields and loadFields stream these
 * in one fixed order. On reading, the employee and the approver are both resolved as employee
 * keys, and each dimension is resolved against its own dimension type.
 */
using System;
using Torlatec.Common;

#nullable enable
namespace Torlatec.DataModel
{
    [Serializable]
    public class TMApprovalSetup : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        int _RowId;
        public DateTime _ValidFrom;
        public DateTime _ValidTo;
        public string _Approver;
        public string _EmployeeGroup;

        public string _Employee;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;

        /// <summary>
        /// Only the company id is taken from the master; no key is copied.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
        }

        public Type BaseEntityType() { return typeof(TMApprovalSetup); }

        /// <summary>
        /// A nonzero row id on either side decides equality by row id; otherwise only the same
        /// instance is equal, matching the row-id hash.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as TMApprovalSetup;
            if (other != null && (other._RowId != 0 || _RowId != 0))
                return _RowId == other._RowId;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return _RowId; }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 249; }

        /// <summary>
        /// The order must match loadFields: row id, employee, approver, group, dimensions 1 to 5,
        /// then valid-from and valid-to.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_Approver, w);
            Streaming.writeString(_EmployeeGroup, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
            Streaming.writeSmallDate(_ValidFrom, w);
            Streaming.writeSmallDate(_ValidTo, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            _Approver = Streaming.ReadKeyStr(r, typeof(Employee));
            _EmployeeGroup = Streaming.ReadKeyStr(r, typeof(EmployeeGroup));
            _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            _ValidFrom = Streaming.readSmallDateNull(r);
            _ValidTo = Streaming.readSmallDateNull(r);
        }

        /// <summary>
        /// After the first nonzero company id, further assignments are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
