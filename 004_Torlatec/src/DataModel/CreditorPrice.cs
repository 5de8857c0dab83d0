/*
 * Holds a price row tied to two master records, a PrCategory number and a Creditor account, with a
 * flags byte, invoice text, cost price and sales price. SetMaster fills the two keys one master at
 * a time, and the keys then identify the row in Equals and GetHashCode. saveFields streams the
 * keys first and loadFields reads the fields back in the same order, taking the company id from
 * the reader instead of the saved data.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class CreditorPrice : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Filter Optimization classes

        int _CompanyId;

        public string _PrCategory;

        public string _Creditor;

        public string _InvoiceText;

        byte _Flags;

        public double _CostPrice;

        public double _SalesPrice;

        #endregion

        public int CompanyId
        {
            get { return _CompanyId; }
            // Write-once: only the first nonzero value is kept, and later assignments are ignored
            // while the id is nonzero.
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        #region IMaster

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_PrCategory) && Streaming.HasValue(_Creditor);
        }
        public Type GetMaster() { return typeof(Creditor); }
        /// <summary>
        /// Each call copies the master's company id, then fills only the key that matches the
        /// master's type; any other entity type changes just the company id, so both a PrCategory
        /// and a Creditor must be passed before MasterIsSet returns true.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var DbMaster = MasterEntity as PrCategory;
            if (DbMaster != null)
            {
                _PrCategory = DbMaster._Number;
                return ;
            }
            var DbMaster2 = MasterEntity as Creditor;
            if (DbMaster2 != null)
            {
                _Creditor = DbMaster2._Account;
                return ;
            }
        }
        #endregion

        #region Sorting
        public Type BaseEntityType() { return typeof(CreditorPrice); }

        public override bool Equals(object obj)
        {
            var q = obj as CreditorPrice;
            if (q != null)
            {
                // When either side has a category, both keys decide equality; otherwise it falls
                // back to this == q, which gives false for a null or non-CreditorPrice argument.
                if (Streaming.HasValue(q._PrCategory) || Streaming.HasValue(_PrCategory))             
                    return (_PrCategory == q._PrCategory) && (_Creditor == q._Creditor);
            }
            return this == q;
        }

        public override int GetHashCode()
        {
            // Built only from the two keys, so rows that are equal by key get the same hash.
            return Util.GetHashCode(_PrCategory) * Util.GetHashCode(_Creditor);
        }

        #endregion

        #region Serialization
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 199;
        }

        /// <summary>
        /// The order of writes must match the reads in loadFields exactly; the company id is not
        /// written.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Creditor, w);
            Streaming.writeString(_PrCategory, w);
            ((Unistream)w).write(_Flags);
            Streaming.writeString(_InvoiceText, w);
            Streaming.writeMoney(_CostPrice, w);
            Streaming.writeMoney(_SalesPrice, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is understood; any other saved version is passed to
            // VersionException.Exit.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = ((Unistream)r).CompanyId;
            _Creditor = Streaming.ReadKeyStr(r, typeof(Creditor));
            _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            _Flags = ((Unistream)r).readByte();
            _InvoiceText = Streaming.readStringClientOrg(r, _InvoiceText, 50);
            _CostPrice = Streaming.readMoney32Null(r);
            _SalesPrice = Streaming.readMoney32Null(r);
        }
        #endregion
    }
}
