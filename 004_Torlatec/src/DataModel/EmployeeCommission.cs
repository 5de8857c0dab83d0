/*
 * Holds one commission rule for an employee: a rate and a fixed price that apply between two
 * dates, optionally narrowed by item, item group, debtor group and account. SetMaster fills the
 * key fields from whichever parent record it is given. Four booleans share one flags byte.
 * saveFields and loadFields stream the fields in one fixed order, so the two must change together.
 * Equality and hashing rest on the row id.
 */
namespace Torlatec.DataModel
{
    using System;
    using Torlatec.Common;

    [Serializable]
    public class EmployeeCommission : TorlatecChildEntity
    {
        public int _CompanyId;
        protected internal int _RowId;
        public string _Item;
        public string _ItemGroup;
        public string _DebGroup;
        public string _Account;
        public string _Employee;
        public DateTime _FromDate;
        public DateTime _ToDate;
        public double _Rate;
        public double _FixedPrice;
        /// <summary>
        /// Bit 1 is _Disabled, 2 is _PerLine, 4 is _IsRevenue and 8 is _KeepLooking, so a stored
        /// value of 5 reads as disabled and revenue.
        /// </summary>
        private byte _Flags;

        /// <summary>
        /// If the source below is set, return true if the master is Set 
        /// </summary>
        public bool MasterIsSet() { return _Employee != null; }
        public Type GetMaster() { return typeof(Torlatec.DataModel.Employee); }
        /// <summary>
        /// The company id is copied first. Then the first matching type among InvTrans, Employee,
        /// InvItem and Debtor decides which keys are filled: an InvTrans fills employee, item and
        /// account together, and each of the others fills one key. Any other type leaves only the
        /// company id set.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var trans = MasterEntity as Torlatec.DataModel.InvTrans;
            if (trans != null)
            {
                _Employee = trans._Employee;
                _Item = trans._Item;
                _Account = trans._DCAccount;
                return;
            }
            var emp = MasterEntity as Torlatec.DataModel.Employee;
            if (emp != null)
            {
                _Employee = emp._Number;
                return;
            }
            var inv = MasterEntity as Torlatec.DataModel.InvItem;
            if (inv != null)
            {
                _Item = inv._Item;
                return;
            }
            var deb = MasterEntity as Torlatec.DataModel.Debtor;
            if (deb != null)
            {
                _Account = deb._Account;
                return;
            }
        }

        /// <summary>
        /// Each setter clears its own bit and ORs in the new value, leaving the other bits alone:
        /// with _Flags at 5, setting _PerLine true gives 7 and setting _Disabled false gives 4.
        /// </summary>
        public bool _Disabled { get { return (_Flags & 1) != 0; } set { _Flags = (byte)(_Flags & ~1 | (value ? 1 : 0)); } }
        public bool _PerLine { get { return (_Flags & 2) != 0; } set { _Flags = (byte)(_Flags & ~2 | (value ? 2 : 0)); } }
        public bool _IsRevenue { get { return (_Flags & 4) != 0; } set { _Flags = (byte)(_Flags & ~4 | (value ? 4 : 0)); } }
        public bool _KeepLooking { get { return (_Flags & 8) != 0; } set { _Flags = (byte)(_Flags & ~8 | (value ? 8 : 0)); } }

        public Type BaseEntityType() { return typeof(Torlatec.DataModel.EmployeeCommission); }
        /// <summary>
        /// A non-zero row id on either side makes the comparison by row id. When both ids are 0,
        /// only the same instance is equal, and null or another type never is.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as EmployeeCommission;
            if (other != null)
            {
                if (other._RowId != 0 || this._RowId != 0)
                    return this._RowId == other._RowId;
            }
            return object.ReferenceEquals(this, other);
        }
        public override int GetHashCode() { return _RowId; }

        public int Version(int ClientAPIVersion) { return 1; }

        public int ClassId() { return 169; }

        /// <summary>
        /// Writes the row id, rate, fixed price, the two dates and the flags byte, then the five
        /// key strings. loadFields reads them back in this exact order, so adding or moving a field
        /// means changing both methods.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            Streaming.writeMoney(_Rate, w);
            Streaming.writeMoney(_FixedPrice, w);
            Streaming.writeSmallDate(_FromDate, w);
            Streaming.writeSmallDate(_ToDate, w);
            w.writeByte(_Flags);
            Streaming.writeString(_Item, w);
            Streaming.writeString(_ItemGroup, w);
            Streaming.writeString(_DebGroup, w);
            Streaming.writeString(_Account, w);
            Streaming.writeString(_Employee, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any saved version other than 1, the value Version returns, is handed to
            // VersionException.Exit before anything is read.
            if (SavedWithVersion != 1)
                Torlatec.Common.VersionException.Exit(this, SavedWithVersion);

            // The company id comes from the reader, because the stream does not hold one.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Rate = Streaming.readMoney16Null(r);
            _FixedPrice = Streaming.readMoney32Null(r);
            _FromDate = Streaming.readSmallDateNull(r);
            _ToDate = Streaming.readSmallDateNull(r);
            _Flags = r.readByte();
            _Item = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvItem));
            _ItemGroup = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvGroup));
            _DebGroup = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.DebtorGroup));
            _Account = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Debtor));
            _Employee = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Employee));
        }

        /// <summary>
        /// The company id can be set only while it is 0; later assignments are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
