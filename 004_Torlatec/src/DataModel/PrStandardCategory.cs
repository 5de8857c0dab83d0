/*
 * Defines two child records: a pairing of a pricing standard with a category that carries cost and
 * sales charges, and a charge row under that pairing. SetMaster stamps each one with its company
 * and parent keys. Each compares by those keys, and charges also compare by row id. Each streams
 * its fields in a fixed order that loadFields must read back identically. Pair records shorten
 * runs of rows that share one standard: the writer and the reader each remember the last record
 * through clientParm, so a batch must be written and read in the same order.
 */
using Torlatec.Common;
using System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
#nullable enable
namespace Torlatec.DataModel
{
    public class PrStandardCategory : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        public string _PrStandard;
        public string _PrCategory;

        public double _CostPctCharge;
        public double _CostAmountCharge;
        public double _SalesPctCharge;
        public double _SalesAmountCharge;
        byte _Flags;

        /// <summary>
        /// The pair counts as attached once its standard key has a value; the category key is not
        /// checked.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_PrStandard); }
        public Type GetMaster() { return typeof(PrStandard); }

        /// <summary>
        /// Only a PrStandard or PrCategory master fills a key; any other master type sets just the
        /// company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is PrStandard standard)
                _PrStandard = standard._Name;
            else if (MasterEntity is PrCategory category)
                _PrCategory = category._Number;
        }

        public Type BaseEntityType() { return typeof(PrStandardCategory); }

        public override bool Equals(object? obj)
        {
            var other = obj as PrStandardCategory;
            // The key comparison applies only when the other record has a standard; otherwise only
            // the same instance is equal.
            if (other != null && other._PrStandard != null)
                return _PrStandard == other._PrStandard && _PrCategory == other._PrCategory;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return Util.GetHashCode(_PrStandard) * Util.GetHashCode(_PrCategory); }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 105; }

        /// <summary>
        /// Example: rows for standards A, A, B write A, then a zero byte, then B, because the
        /// second row matches the previous record's standard. The first row of a batch has no
        /// previous record, so a null standard there also writes a zero byte.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            var previous = w.clientParm as PrStandardCategory;
            if (previous?._PrStandard != _PrStandard)
                Streaming.writeString(_PrStandard, w);
            else
                w.writeByte0();
            Streaming.writeString(_PrCategory, w);
            w.write(_Flags);
            Streaming.writeMoney(_CostPctCharge, w);
            Streaming.writeMoney(_CostAmountCharge, w);
            Streaming.writeMoney(_SalesPctCharge, w);
            Streaming.writeMoney(_SalesAmountCharge, w);
            // Remembered for the next call on this writer, which is what drives the
            // repeated-standard shortcut above.
            w.clientParm = this;
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            var previous = r.clientParm as PrStandardCategory;
            _PrStandard = Streaming.ReadKeyStr(r, typeof(PrStandard));
            // Counterpart of the writer's shortcut: a null standard key is filled from the
            // previously read record, if there is one.
            if (_PrStandard == null && previous != null)
                _PrStandard = previous._PrStandard;
            _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            _Flags = r.readByte();
            _CostPctCharge = Streaming.readMoney32Null(r);
            _CostAmountCharge = Streaming.readMoney32Null(r);
            _SalesPctCharge = Streaming.readMoney32Null(r);
            _SalesAmountCharge = Streaming.readMoney32Null(r);
            r.clientParm = this;
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }

    public class PrStandardCategoryCharge : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        protected internal int _RowId;
        public string _PrStandard;
        public string _PrCategory;
        public string _Name;
        byte _Flags;
        
        public double _Value;

        /// <summary>
        /// A charge counts as attached once its category key has a value.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_PrCategory); }
        public Type GetMaster() { return typeof(PrStandardCategory); }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is PrStandardCategory category)
            {
                _PrCategory = category._PrCategory;
                _PrStandard = category._PrStandard;
            }
        }
        
        /// <summary>
        /// The charge type lives in the low two bits of _Flags, and the setter leaves the other
        /// bits untouched. Example: with _Flags = 6, setting type 1 gives (6 &amp; ~3) | 1 = 5, and
        /// a value of 5 is masked to 1.
        /// </summary>
        public PrCategoryChargeType _ChargeType
        {
            get { return (PrCategoryChargeType)(_Flags & 3); }
            set { _Flags = (byte)((_Flags & ~3) | ((byte)value & 3)); }
        }

        public Type BaseEntityType() { return typeof(PrStandardCategoryCharge); }

        /// <summary>
        /// With a nonzero row id on either side, the row id and both parent keys must all match.
        /// Hashing on the row id alone stays consistent, because equal records share it.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as PrStandardCategoryCharge;
            if (other != null && (other._RowId != 0 || _RowId != 0))
                return _RowId == other._RowId && _PrStandard == other._PrStandard && _PrCategory == other._PrCategory;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return _RowId; }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 100; }

        /// <summary>
        /// The order must match loadFields: row id, standard, category, value, name, flags.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            Streaming.writeString(_PrStandard, w);
            Streaming.writeString(_PrCategory, w);
            Streaming.writeMoney(_Value, w);
            Streaming.writeString(_Name, w);
            w.write(_Flags);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _PrStandard = Streaming.ReadKeyStr(r, typeof(PrStandard));
            _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            _Value = Streaming.readMoney(r);
            // The name read is given this object's own current name, not a cached record's.
            _Name = Streaming.readStringClientOrg(r, _Name, 40);
            _Flags = r.readByte();
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
