using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
#if CLIENT_TORLATEC || SERVER_TORLATEC
    public class ProjectInvoiceLineCat : TorlatecChildEntity
    {
        public const int CLASS_ID = 154;
        int _CompanyId;
        int _InvoiceRowId;
        public DateTime _Date;
        public short _LineNumber;
        public byte _Flags;
        public byte _Unit;
        public byte _Origin;
        public double _Qty, _Duty, _CostPrice, _Amount;
        public double _Price, _DiscountPct;
        public int _Voucher, _JournalPostedId;
        public string _Text, _TransType;
        public int _DocumentRef;
        public string _Project, _Item;
        public string _Category;
        public string _InvoiceCategory;
        public string _Employee;
        public string _Dim1, _Dim2, _Dim3, _Dim4, _Dim5;

        public double _SalesAmount { get { return GLVat.Round(_Price * _Qty * (100.0d - _DiscountPct) / 100.0d); } }

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Project);
        }

        public Type GetMaster()
        {
            return typeof(Project);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            var m = MasterEntity as Project;
            if (m != null)
            {
                this._Project = m._Number;
                this._LineNumber = 0;
            }
        }

        public Type BaseEntityType()
        {
            return typeof(ProjectInvoiceLineCat);
        }
        public override bool Equals(object obj)
        {
            var other = obj as ProjectInvoiceLineCat;
            if (other == null)
                return false;
            return (_LineNumber == other._LineNumber) &&
                    (_InvoiceRowId == other._InvoiceRowId) &&
                    (_Project == other._Project) &&
                    (_Employee == other._Employee) &&
                    (_Category == other._Category) &&
                    (_Item == other._Item);
        }

        public override int GetHashCode()
        {
            return (1 + _LineNumber) *
                Util.GetHashCode(_Category) *
                      Util.GetHashCode(_Item);
        }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return CLASS_ID; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int fieldSet = 0;
            if (Streaming.HasValue(_Item)) fieldSet |= 1;
            if (Streaming.HasValue(_Date)) fieldSet |= 4;
            if (Streaming.HasValue(_Category)) fieldSet |= 32;
            if (Streaming.HasValue(_Employee)) fieldSet |= 64;
            if (_Text != null) fieldSet |= 128;
            if (Streaming.HasValue(_InvoiceCategory)) fieldSet |= 256;
            if (Streaming.HasValue(_DiscountPct)) fieldSet |= 512;
            if (Streaming.HasValue(_Qty)) fieldSet |= 1024;
            if (Streaming.HasValue(_Unit)) fieldSet |= 4096;
            if (Streaming.HasValue(_Dim1)) fieldSet |= (1 << 24);
            if (Streaming.HasValue(_Dim2)) fieldSet |= (2 << 24);
            if (Streaming.HasValue(_Dim3)) fieldSet |= (4 << 24);
            if (Streaming.HasValue(_Dim4)) fieldSet |= (8 << 24);
            if (Streaming.HasValue(_Dim5)) fieldSet |= (16 << 24);
            if (Streaming.HasValue(_Duty)) fieldSet |= (1 << 17);
            if (Streaming.HasValue(_Price)) fieldSet |= (1 << 18);
            if (Streaming.HasValue(_Amount)) fieldSet |= (1 << 19);

            StreamingManager.writeNum(fieldSet, w);
            StreamingManager.writeNum(_InvoiceRowId, w);
            StreamingManager.writeNum(_LineNumber, w);
            w.write(_Flags);
            if ((fieldSet & (1 << 2)) != 0) Streaming.writeSmallDate(_Date, w);
            if ((fieldSet & (1 << 18)) != 0) Streaming.writeMoney(_Price, w);
            if ((fieldSet & (1 << 19)) != 0) Streaming.writeMoney(_Amount, w);
            if ((fieldSet & (1 << 7)) != 0) Streaming.writeString(_Text, w);
            if ((fieldSet & (1 << 10)) != 0) Streaming.writeMoney(_Qty, w);
            if ((fieldSet & (1 << 12)) != 0) Streaming.writeNum(_Unit, w);
            if ((fieldSet & (1 << 17)) != 0) Streaming.writeMoney(_Duty, w);
            if ((fieldSet & (1 << 9)) != 0) Streaming.writeMoney(_DiscountPct, w);
            if ((fieldSet & (1 << 0)) != 0) Streaming.writeString(_Item, w);
            Streaming.writeString(_Project, w);
            if ((fieldSet & (1 << 5)) != 0) Streaming.writeString(_Category, w);
            if ((fieldSet & (1 << 6)) != 0) Streaming.writeString(_Employee, w);
            if ((fieldSet & (1 << 8)) != 0) Streaming.writeString(_InvoiceCategory, w);
            if ((fieldSet & (1 << 24)) != 0) Streaming.writeString(_Dim1, w);
            if ((fieldSet & (2 << 24)) != 0) Streaming.writeString(_Dim2, w);
            if ((fieldSet & (4 << 24)) != 0) Streaming.writeString(_Dim3, w);
            if ((fieldSet & (8 << 24)) != 0) Streaming.writeString(_Dim4, w);
            if ((fieldSet & (16 << 24)) != 0) Streaming.writeString(_Dim5, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            int fieldSet = (int)r.readNum();
            _InvoiceRowId = (int)r.readNum();
            _LineNumber = (short)r.readNum();
            _Flags = r.readByte();

            if ((fieldSet & (1 << 2)) != 0) _Date = Streaming.readSmallDate(r);
            if ((fieldSet & (1 << 18)) != 0) _Price = Streaming.readMoney(r);
            if ((fieldSet & (1 << 19)) != 0) _Amount = Streaming.readMoney(r);
            if ((fieldSet & (1 << 7)) != 0) _Text = r.readString(1000);
            if ((fieldSet & (1 << 10)) != 0) _Qty = Streaming.readMoney(r);
            if ((fieldSet & (1 << 12)) != 0) _Unit = Streaming.readByte(r);
            _CompanyId = r.CompanyId;
            if ((fieldSet & (1 << 17)) != 0) _Duty = Streaming.readMoney(r);
            if ((fieldSet & (1 << 9)) != 0) _DiscountPct = Streaming.readMoney(r);
            if ((fieldSet & (1 << 0)) != 0) _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            _Project = Streaming.ReadKeyStr(r, typeof(Project));
            if ((fieldSet & (1 << 5)) != 0) _Category = r.readString();
            if ((fieldSet & (1 << 6)) != 0) _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            if ((fieldSet & (1 << 8)) != 0) _InvoiceCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            if ((fieldSet & (1 << 24)) != 0) _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            if ((fieldSet & (2 << 24)) != 0) _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            if ((fieldSet & (4 << 24)) != 0) _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            if ((fieldSet & (8 << 24)) != 0) _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            if ((fieldSet & (16 << 24)) != 0) _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
        }

        public ProjectInvoiceLineCat() { }

        public int CompanyId { 
            get { return _CompanyId; }
            set { if (_CompanyId == 0) _CompanyId = value; }
        }
    }
#endif
}
