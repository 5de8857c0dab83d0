/*
 * Describes the link between an employee and a payroll category, with a rate, an item and a
 * primary flag. It has one stream layout, version 1, and saveFields and loadFields use the same
 * field order. Equality and hashing use the employee and category keys.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    [Serializable]
    public class EmpPayrollLine: TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        public string _Employee;
        public string _EmpPayrollCat;
        private byte _Flags;
        public double _Rate;
        public string _Item;

        public bool MasterIsSet() { return Streaming.HasValue(_Employee); }
        public Type GetMaster() { return typeof(Employee); }
        /// <summary>
        /// An employee master sets _Employee. A category master sets _EmpPayrollCat and takes that
        /// category's company id. Any other master copies only the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity) { _CompanyId = MasterEntity.CompanyId; var Employee = MasterEntity as Employee; if (Employee != null) { _Employee = Employee._Number; return; } var EmpPayrollCategory = MasterEntity as EmpPayrollCategory; if (EmpPayrollCategory != null) { _EmpPayrollCat = EmpPayrollCategory._Number; _CompanyId = EmpPayrollCategory.CompanyId; } }
        /// <summary>
        /// Bit 0x01 of _Flags; setting true or false changes only that bit.
        /// </summary>
        public bool _Primary { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)(value == true ? _Flags | 0x01 : _Flags & ~0x01); } }
        public Type BaseEntityType() { return typeof(EmpPayrollLine); }
        /// <summary>
        /// Keys are compared only when the other row has an employee. Otherwise equality falls back
        /// to object identity.
        /// </summary>
        public override bool Equals(object obj) { var Row = obj as EmpPayrollLine; if (Row != null) { if (Row._Employee != null) return this._Employee == Row._Employee && this._EmpPayrollCat == Row._EmpPayrollCat; } return Object.ReferenceEquals(this, Row); }
        /// <summary>
        /// Product of the two key hashes, consistent with Equals, which compares the same two keys.
        /// </summary>
        public override int GetHashCode() { return Util.GetHashCode(_Employee) * Util.GetHashCode(_EmpPayrollCat); }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 99; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_EmpPayrollCat, w);
            Streaming.writeString(_Item, w);
            Streaming.writeMoney(_Rate, w);
            w.write(_Flags);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layout 1 is accepted, and any other version throws a VersionException here.
            if (SavedWithVersion != 1) throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            _EmpPayrollCat = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory));
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            // Rate is read with readMoney, in the same position saveFields writes it, just before
            // the flags.
            _Rate = Streaming.readMoney(r);
            _Flags = r.readByte();
        }
        [Key]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
