/*
 * Holds an inventory transaction total keyed by date, item, item type, account, VAT code,
 * employee, variants, warehouse and location, and reads a run of them from a delta-coded stream.
 * loadFields compares against the previous record kept in the reader's clientParm, or against
 * itself when there is none, and reads only flagged fields. Quantity, cost and sales are read for
 * every record and are negated for DC type 1. saveFields writes only SumVersion.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class InvSum : TorlatecBaseEntity, TorlatecStreamableEntity 
    {
        public int _CompanyId;
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public byte _DCType;
        public DateTime _Date;
        public byte _ItemType;
        public string _Item;
        public string _Account;
        public string _Vat;
        public string _Employee;
        public double _Qty;
        public double _Cost;
        public double _Sales;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _Warehouse;
        public string _Location;

        /// <summary>
        /// _DCType and the amounts don't take part. A null or non-InvSum argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            InvSum S = obj as InvSum;
            if (S != null)
                return _Date == S._Date && _ItemType == S._ItemType && _Item == S._Item &&
                    _Account == S._Account && _Vat == S._Vat && _Variant1 == S._Variant1 && 
                    _Variant2 == S._Variant2 && _Variant3 == S._Variant3 && _Variant4 == S._Variant4 && _Variant5 == S._Variant5 &&
                    _Warehouse == S._Warehouse && _Location == S._Location && _Employee == S._Employee;
            else return ReferenceEquals(this, S);
        }

        /// <summary>
        /// The +1 keeps an item type of 0 from zeroing the whole product.
        /// </summary>
        public override int GetHashCode()
        {
            return Util.GetHashCode(_Item) * Util.GetHashCode(_Account) * Util.GetHashCode(_Vat) * Util.GetHashCode(_Employee) *
                Util.GetHashCode(_Variant1) * Util.GetHashCode(_Variant2) * Util.GetHashCode(_Variant3) * Util.GetHashCode(_Variant4) * Util.GetHashCode(_Variant5) *
                Util.GetHashCode(_Warehouse) * Util.GetHashCode(_Location) * _Date.GetHashCode() * (_ItemType + 1);
        }

        #region TorlatecChildEntity Members

        public Type BaseEntityType() {
            return typeof(InvSum);
        }
        public virtual int SumVersion {
            get { return 1; }
        }

        #endregion

        /// <summary>
        /// Below API 77 gives version 1, below 80 version 2, otherwise 3. loadFields accepts all
        /// three.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
                return 1;
            if (ClientAPIVersion < 80)
                return 2;
            return 3;
        }

        public const int CLASS_ID = 251;

        public int ClassId()
        {
            return CLASS_ID;
        }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(SumVersion, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            // Falling back to this means a clear flag on the first record keeps this object's own
            // current value.
            var parent = (r.clientParm as InvSum) ?? this;
            _CompanyId = r.CompanyId;
            var fieldsSaved = StreamingManager.readShortId(r);

            if ((fieldsSaved & 1) != 0)
                _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = parent._Item;
            // The account's key type comes from the previous record's DC type, because this
            // record's own DC type is read later under bit 64. A value of 2 reads a creditor key,
            // and anything else a debtor key.
            if ((fieldsSaved & 2) != 0)
            {
                if (parent != null)
                {
                    if (parent._DCType == 2)
                        _Account = Streaming.ReadKeyStr(r, typeof(Creditor));
                    else
                        _Account = Streaming.ReadKeyStr(r, typeof(Debtor));
                }
                else
                    _Account = r.readString();
            }
            else
                _Account = parent._Account;
            if ((fieldsSaved & 4) != 0)
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            else
                _Vat = parent._Vat;
            if ((fieldsSaved & 8) != 0)
                _Date = Streaming.readSmallDate(r);
            else
                _Date = parent._Date;

            if ((fieldsSaved & 16) != 0)
                _ItemType = r.readByte();
            else
                _ItemType = parent._ItemType;
            if ((fieldsSaved & 32) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = parent._Employee;

            if ((fieldsSaved & 64) != 0)
                _DCType = r.readByte();
            else
                _DCType = parent._DCType;

            // Variants, warehouse and location are not inherited: a clear bit 256 or 512 leaves
            // them null.
            _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;
            if ((fieldsSaved & 256) != 0)
            {
                // Version 1 streams hold no count and always carry two variants. Later versions
                // store the count in a byte.
                var saveCnt = SavedWithVersion >= 2 ? (int)r.readByte() : 2;
                if (saveCnt >= 1)
                {
                    this._Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                    if (saveCnt >= 2)
                    {
                        this._Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                        if (saveCnt >= 3)
                        {
                            this._Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                            if (saveCnt >= 4)
                            {
                                this._Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                                if (saveCnt >= 5)
                                    this._Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                            }
                        }
                    }
                }
            }
            if ((fieldsSaved & 512) != 0)
            {
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                if (_Warehouse != null)
                    _Location = r.readString(this._Location);
                else
                    _Location = null;
            }
            else
                this._Warehouse = this._Location = null;

            // From version 3 the quantity is an integer divided by InvItem.DecimalFactor at the
            // stored scale index. Older streams hold a double.
            if (SavedWithVersion >= 3)
            {
                var scale = r.readByte();
                var decimalFactor = InvItem.DecimalFactor[scale];
                _Qty = (double)r.readNum() / decimalFactor;
            }
            else
                _Qty = r.readDouble();
            _Cost = Streaming.readMoney(r);
            _Sales = Streaming.readMoney(r);

            // DC type 1 flips the signs, so a read quantity 5 and cost 20 become -5 and -20.
            if (_DCType == 1)
            {
                _Qty = -_Qty;
                _Cost = -_Cost;
                _Sales = -_Sales;
            }

            r.clientParm = this; // cache last object read
        }
    }
}
