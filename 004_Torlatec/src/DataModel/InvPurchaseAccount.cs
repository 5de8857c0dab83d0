/*
 * Links an item to a creditor's purchase account, with purchase currency, price, quantity, EAN and
 * flags. SetMaster fills the item or the creditor account from its master, and saveFields and
 * loadFields stream every field in one fixed order with no mask or delta coding.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class InvPurchaseAccount : TorlatecChildEntity
    {
        int _CompanyId;
        public string _Item;
        public string _PurchaseAccount;
        public string _EAN;
        public Currencies _PurchaseCurrency;
        byte _Flags;
        public double _PurchasePrice;
        public double _PurchaseQty;

        public bool MasterIsSet()
        {
            // Both the creditor account and the item must be set.
            return Streaming.HasValue(_PurchaseAccount) && Streaming.HasValue(_Item);
        }

        public Type GetMaster()
        {
            return typeof(InvPurchaseAccount);
        }

        /// <summary>
        /// An item master sets the item and a creditor master the account; any other master only
        /// sets the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var invItem = MasterEntity as InvItem;
            if (invItem != null)
            {
                _Item = invItem._Item;
                return;
            }

            var cred = MasterEntity as Creditor;
            if (cred != null)
                _PurchaseAccount = cred._Account;
        }

        public Type BaseEntityType()
        {
            return typeof(InvPurchaseAccount);
        }

        public override bool Equals(object obj)
        {
            var o = obj as InvPurchaseAccount;
            if (o != null)
            {
                // The item plus account pair is the key once the other line has an account or this
                // line has an item; otherwise equality is by reference.
                if (Streaming.HasValue(o._PurchaseAccount) || Streaming.HasValue(_Item))
                {
                    return (_Item == o._Item && _PurchaseAccount == o._PurchaseAccount);
                }
            }
            return this == o;
        }
        public override int GetHashCode()
        {
            // Multiplies the two key hashes, so lines equal by key hash alike.
            return Util.GetHashCode(_PurchaseAccount) * Util.GetHashCode(_Item);
        }
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 244;
        }
        /// <summary>
        /// Field order here must match loadFields exactly.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_PurchaseAccount, w);
            Streaming.writeString(_Item, w);
            w.write((byte)_PurchaseCurrency);
            Streaming.writeNum(_Flags, w);
            Streaming.writeString(_EAN, w);
            Streaming.writeMoney(_PurchaseQty, w);
            StreamingManager.writeDouble(_PurchasePrice, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layout 1 is accepted.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _PurchaseAccount = Streaming.ReadKeyStr(r, typeof(Creditor));
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            _PurchaseCurrency = (Currencies)r.readByte();
            _Flags = Streaming.readByteNull(r);
            _EAN = Streaming.readStringClientOrg(r, _EAN, 20);
            _PurchaseQty = Streaming.readMoney32Null(r);
            _PurchasePrice = Streaming.readDoubleNull(r);
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
