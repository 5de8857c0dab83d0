/*
 * Abstract base for a stock-on-hand profile of one item, variant combination and warehouse,
 * holding a quantity and an optional array of further amounts. It streams itself with a variant
 * count that drops trailing null variants. SetValues switches the amount array between separate
 * per-slot changes and running totals built on the quantity. Equality and hashing use item,
 * warehouse and variants only.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
namespace Torlatec.DataModel
{
    public abstract class InvStorageProfile : TorlatecBaseEntity, TorlatecStreamableEntity {
        public int _CompanyId;
        /// <summary>
        /// True while _Amount holds running totals. SetValues checks it, so repeated calls in the
        /// same direction change nothing.
        /// </summary>
        bool isAccumulado;
        public string _Item;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _Warehouse;
        public long _Qty;
        public long[] _Amount;

        public Type BaseEntityType()
        {
            return typeof(InvStorageProfile);
        }

        /// <summary>
        /// When neither side has an item, only the same instance is equal, so item-less profiles
        /// don't merge into one key.
        /// </summary>
        public override bool Equals(object obj)
        {
            var prof = obj as InvStorageProfile;
            if (prof != null && (Streaming.HasValue(prof._Item)
                || Streaming.HasValue(_Item)))
            {
                return _Item == prof._Item && 
                    _Warehouse == prof._Warehouse && 
                    _Variant1 == prof._Variant1 &&
                    _Variant2 == prof._Variant2 &&
                    _Variant3 == prof._Variant3 &&
                    _Variant4 == prof._Variant4 &&
                    _Variant5 == prof._Variant5;
            }
            else
                return ReferenceEquals(this, prof);
        }

        public override int GetHashCode()
        {
            return Util.GetHashCode(_Item) *
                Util.GetHashCode(_Variant1) *
                Util.GetHashCode(_Variant2) *
                Util.GetHashCode(_Variant3) *
                Util.GetHashCode(_Variant4) *
                Util.GetHashCode(_Variant5) *
                Util.GetHashCode(_Warehouse);
        }
        /// <summary>
        /// Clients below API version 88 get version 1. The stream layout written and read is the
        /// same for both versions.
        /// </summary>
        public int Version(int ClientAPIVersion){
            
            if (ClientAPIVersion < 88)
                return 1;

            return 2;
        }

        public int ClassId(){
            return 567;
        }

        public void saveFields(CustomWriter w, int SaveVersion) {
            w.write(_Item);
            // vct is the position of the last non-null variant, so trailing nulls are not written
            // while nulls before it are. Example: only Variant1 and Variant3 set gives vct 3, and
            // three strings are written.
            int vct;
            if (this._Variant5 != null)
                vct = 5;
            else if (this._Variant4 != null)
                vct = 4;
            else if (this._Variant3 != null)
                vct = 3;
            else if (this._Variant2 != null)
                vct = 2;
            else if (this._Variant1 != null)
                vct = 1;
            else
                vct = 0;
            w.write((byte)vct);
            if (vct >= 1)
                Streaming.writeString(this._Variant1, w);
            if (vct >= 2)
                Streaming.writeString(this._Variant2, w);
            if (vct >= 3)
                Streaming.writeString(this._Variant3, w);
            if (vct >= 4)
                Streaming.writeString(this._Variant4, w);
            if (vct >= 5)
                Streaming.writeString(this._Variant5, w);
            w.write(this._Warehouse);
            w.writeNum(_Qty);
            // The length goes out as a single byte, so the array must hold at most 255 entries to
            // read back the same. A null array writes a zero count.
            if (_Amount != null) {
                int c = _Amount.Length;
                w.writeByte((byte)c);
                for (int i = 0; i < c; i++)
                    w.writeNum(_Amount[i]);
            }
            else
                w.writeByte0();
        }
        public void loadFields(CustomReader r, int SavedWithVersion) {
            if (SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            int vct = r.readByte();
            if (vct >= 1){
                this._Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                if (vct >= 2)
                    this._Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                if (vct >= 3)
                    this._Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                if (vct >= 4)
                    this._Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                if (vct >= 5)
                    this._Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
            }
            _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
            _Qty = r.readNum();
            // A zero count leaves _Amount as it was rather than clearing it; unread variants
            // likewise keep their earlier values.
            int amts = r.readByte();
            if (amts > 0)
            {
                _Amount = new long[amts];
                for (int i = 0; i < amts; i++)
                    _Amount[i] = r.readNum();
            }
        }

        /// <summary>
        /// Unlike the set-once CompanyId on the other totals, this setter assigns every time.
        /// </summary>
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                _CompanyId = value;
            }
        }

        /// <summary>
        /// Passing true turns per-slot changes into running totals starting from _Qty, and passing
        /// false undoes that. Example: _Qty 10 and _Amount [2, 3] become [12, 15]; going back gives
        /// [12-10, 15-12] = [2, 3]. Either conversion needs a non-null _Amount.
        /// </summary>
        public void SetValues(bool SetAccumulado) {
            if (SetAccumulado) {
                if (!isAccumulado) {
                    isAccumulado = true;
                    var lastQty = _Qty;
                    for (int x = 0; x < _Amount.Length; x++) {
                        lastQty += _Amount[x];
                        _Amount[x] = lastQty;
                    }
                }
            }
            else if (isAccumulado) {
                isAccumulado = false;
                var qty = _Qty;
                for (int x = 0; x < _Amount.Length; x++) {
                    var newQty = _Amount[x] - qty;
                    qty = _Amount[x];
                    _Amount[x] = newQty;
                }
            }
        }
    }
}
