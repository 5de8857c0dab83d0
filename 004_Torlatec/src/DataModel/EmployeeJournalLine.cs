/*
 * Describes a journal line for an employee: text, time span, quantity, cost, sales and discount
 * values, cost category and project. It has one stream layout, version 1, in which the row id
 * comes first and the quantity last. Equality and hashing use only the row id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class EmployeeJournalLine : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        protected internal int _RowId;
        public string _Text;
        public string _Employee;
        public string _CostCategory;
        public string _Project;
        public DateTime _FromTime;
        public DateTime _ToTime;
        private byte _Flags;
        public double _Qty;
        public double _CostPrice;
        public double _SalesPrice;
        public double _DiscountPct;

        public bool MasterIsSet() { return Streaming.HasValue(_Employee); }
        public Type GetMaster() { return typeof(Employee); }
        /// <summary>
        /// Only an Employee master sets the employee key and resets the row id to 0. Any other
        /// master copies only the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity) { _CompanyId = MasterEntity.CompanyId; var Employee = MasterEntity as Employee; if (Employee != null) { _Employee = Employee._Number;  _RowId = 0; return; } }
        public Type BaseEntityType() { return typeof(EmployeeJournalLine); }
        /// <summary>
        /// If either row id is nonzero, only row ids are compared. Two rows with id 0 are equal
        /// only if they are the same object.
        /// </summary>
        public override bool Equals(object obj) { var Row = obj as EmployeeJournalLine; if (Row != null) { if ((Row._RowId != 0) || (this._RowId != 0)) return this._RowId == Row._RowId; } return Object.ReferenceEquals(this, Row); }
        /// <summary>
        /// Consistent with Equals, and every unsaved row hashes to 0.
        /// </summary>
        public override int GetHashCode() { return _RowId; }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 97; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            w.write(_Flags);
            Streaming.writeString(_Text, w);
            StreamingManager.writeSmallDateTime(_FromTime, w);
            StreamingManager.writeSmallDateTime(_ToTime, w);
            Streaming.writeMoney(_CostPrice, w);
            Streaming.writeMoney(_SalesPrice, w);
            Streaming.writeMoney(_DiscountPct, w);
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_CostCategory, w);
            Streaming.writeString(_Project, w);
            // Quantity is written as a raw double rather than a money value, and is matched by
            // readDouble at the end of loadFields.
            w.write(_Qty);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any version other than 1 throws a VersionException.
            if (SavedWithVersion != 1) throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Flags = r.readByte();
            // The line's own current _Text is passed to the reader along with the value 40.
            _Text = Streaming.readStringClientOrg(r, _Text, 40);
            _FromTime = StreamingManager.readSmallDateTime(r);
            _ToTime = StreamingManager.readSmallDateTime(r);
            _CostPrice = Streaming.readMoney(r);
            _SalesPrice = Streaming.readMoney(r);
            _DiscountPct = Streaming.readMoney(r);
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            // The cost category is read as a PrCategory key.
            _CostCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            _Project = Streaming.ReadKeyStr(r, typeof(Project));
            _Qty = (double)r.readDouble();
        }
        [Key]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        /// <summary>
        /// Sole field used by Equals and GetHashCode, so changing it changes the row's identity in
        /// hashed collections.
        /// </summary>
        [Key]
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
