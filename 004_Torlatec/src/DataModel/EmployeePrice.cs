/*
 * Describes a cost and sales price for an employee under a project category, with an invoice text
 * and a flags byte. It has one stream layout, version 1, with the employee written before the
 * category. Equality and hashing use the category and employee pair.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class EmployeePrice : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        public string _PrCategory;
        public string _Employee;
        public string _InvoiceText;
        private byte _Flags;
        public double _CostPrice;
        public double _SalesPrice;

        /// <summary>
        /// The row counts as attached only when both the category and the employee key are present.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_PrCategory) && Streaming.HasValue(_Employee); }
        public Type GetMaster() { return typeof(Employee); }
        /// <summary>
        /// A PrCategory master sets _PrCategory. An Employee master sets _Employee and its company
        /// id. Any other master copies only the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity) { _CompanyId = MasterEntity.CompanyId; var PrCategory = MasterEntity as PrCategory; if (PrCategory != null) { _PrCategory = PrCategory._Number; return; } var Employee = MasterEntity as Employee; if (Employee != null) { _CompanyId = Employee.CompanyId; _Employee = Employee._Number; } }
        public Type BaseEntityType() { return typeof(EmployeePrice); }
        /// <summary>
        /// Keys are compared when either row has a category. Two rows without categories are equal
        /// only if they are the same object.
        /// </summary>
        public override bool Equals(object obj) { var Row = obj as EmployeePrice; if (Row != null) { if (Streaming.HasValue(Row._PrCategory) || Streaming.HasValue(this._PrCategory)) return this._PrCategory == Row._PrCategory && this._Employee == Row._Employee; } return Object.ReferenceEquals(this, Row); }
        /// <summary>
        /// Product of the two key hashes, matching the pair compared in Equals.
        /// </summary>
        public override int GetHashCode() { return Util.GetHashCode(_PrCategory) * Util.GetHashCode(_Employee); }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 195; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_PrCategory, w);
            w.write(_Flags);
            Streaming.writeString(_InvoiceText, w);
            Streaming.writeMoney(_CostPrice, w);
            Streaming.writeMoney(_SalesPrice, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any version other than 1 is passed to VersionException.Exit.
            if (SavedWithVersion != 1) VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            _Flags = r.readByte();
            // The price's own current _InvoiceText is passed to the reader along with the value
            // 50.
            _InvoiceText = Streaming.readStringClientOrg(r, _InvoiceText, 50);
            // Cost and sales price are read in the order saveFields writes them, after the invoice
            // text.
            _CostPrice = Streaming.readMoney32Null(r);
            _SalesPrice = Streaming.readMoney32Null(r);
        }
        [Key]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
