/*
 * Holds one priced entry of a subscription pricelist: a package and product pair with a price, a
 * unit size and a text. The entry is a child entity, and its parent number _Pid ties it to its
 * master. SetMaster fills in the company and the parent from the master. Once a parent is set,
 * Equals and GetHashCode identify a line by parent, package and product. saveFields and loadFields
 * stream the fields in one fixed order for format version 1.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class SubscriptionPricelistLine : TorlatecChildEntity, TorlatecStreamableEntity
    {
        #region Variables
        #pragma warning disable 169
        int _CompanyId;
        int _Pid;
        public SubscriptionPackage _Package;
        public SubscriptionProduct _Product;
        public double _Price;
        public int _UnitSize;
        public string _Text;
        #pragma warning restore 169
        #endregion
        /// <summary>
        /// A line counts as attached once SetMaster or loadFields has given it a nonzero parent
        /// number.
        /// </summary>
        public bool MasterIsSet()
        {
            return _Pid != 0;
        }

        public Type GetMaster()
        {
            return typeof(SubscriptionPricelist);
        }

        /// <summary>
        /// The company is copied from any master. The parent number comes from a
        /// SubscriptionPricelist, or from a Partner whose __PType() returns 3; any other master
        /// leaves it as it was.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            SubscriptionPricelist m = MasterEntity as SubscriptionPricelist;
            if (m != null)
            {
                _Pid = m.Pid;
                return;
            }
            Partner p = MasterEntity as Partner;
            if (p != null && p.__PType() == 3)
            {
                _Pid = p.Pid;
            }
        }
        #region Equals
        override public bool Equals(Object obj)
        {
            SubscriptionPricelistLine other = obj as SubscriptionPricelistLine;
            // Until both lines have a parent, only the same instance is equal, so two unattached
            // lines with the same package and product stay distinct.
            if (other == null || _Pid == 0 || other._Pid == 0)
                return this == other;
            return _Pid == other._Pid && _Package == other._Package && _Product == other._Product;
        }
        public override int GetHashCode()
        {
            // Adding one to each enum keeps a zero package or product from zeroing the hash; for
            // example _Pid 5, package 1 and product 2 give 5 * 2 * 3 = 30. An unattached line with
            // _Pid 0 hashes to 0, which agrees with the reference rule in Equals.
            return (_Pid * (int)(_Package+1) * (int)(_Product+1));
        }
        #endregion
        public Type BaseEntityType()
        {
            return typeof(SubscriptionPricelistLine);
        }

        #region Read Write
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 318;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_Pid);
            // Package and product travel as one byte each, so their enum values must lie in
            // 0..255, and loadFields reads them back in this same order.
            w.write((byte)_Package);
            w.write((byte)_Product);
            Streaming.writeMoney(_Price, w);
            Streaming.writeNum(_UnitSize, w);
            Streaming.writeString(_Text, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _Pid = (int)r.readNum();
            // The company is not in the stream; it is taken from the reader.
            _CompanyId = r.CompanyId;
            _Package = (SubscriptionPackage)r.readByte();
            _Product = (SubscriptionProduct)r.readByte();
            _Price = StreamingManager.readMoney(r);
            _UnitSize = Streaming.readNum32Null(r);
            _Text = r.readString(100);
        }
        #endregion
        /// <summary>
        /// The setter only takes effect while the company is still 0, so once SetMaster, loadFields
        /// or a caller has set it, it stays fixed.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int Pid { get { return _Pid; } }
    }
}
