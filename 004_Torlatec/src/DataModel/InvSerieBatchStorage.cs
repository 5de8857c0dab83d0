/*
 * Records a quantity of one serial or batch, identified by item key and batch RowId, held at a
 * warehouse and location. It is streamed in format version 1, with fields in the order item,
 * warehouse, location, row id, quantity for both writing and reading.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
namespace Torlatec.DataModel
{
    public class InvSerieBatchStorage : TorlatecChildEntity
    {
        int _RowId;
        /// <summary>
        /// Read-only from outside. Only SetMaster and loadFields assign it.
        /// </summary>
        public int RowId { get { return _RowId; } }
        int _CompanyId;
        public int CompanyId { get => _CompanyId; set { if (_CompanyId == 0) _CompanyId = value; } }
        public string _Item;
        public string _Warehouse;
        public string _Location;
        public double _Qty;

        public bool MasterIsSet() { return Streaming.HasValue(_Item); }
        public System.Type GetMaster() { return typeof(InvSerieBatch); }
        /// <summary>
        /// Takes both the item key and the RowId from the parent InvSerieBatch, so the storage row
        /// points at that batch. Other master types only set the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            InvSerieBatch serie = MasterEntity as InvSerieBatch;
            if (serie != null)
            {
                _Item = serie._Item;
                _RowId = serie.RowId;
                return;
            }
        }
        /// <summary>
        /// Identity includes warehouse and location, so rows of the same batch at different
        /// locations are not equal. Without an item key on the other side, only the same instance
        /// matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            InvSerieBatchStorage o = obj as InvSerieBatchStorage;
            if (o != null && Streaming.HasValue(o._Item))
                return ((_RowId == o._RowId) && (_Item == o._Item) && (_Warehouse == o._Warehouse) && (_Location == o._Location));
            else
                return (object)this == o;
        }
        public override int GetHashCode()
        {
            return Util.GetHashCode(_Item) * Util.GetHashCode(_RowId) * Util.GetHashCode(_Warehouse) * Util.GetHashCode(_Location);
        }
        public System.Type BaseEntityType() { return typeof(InvSerieBatchStorage); }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 342; }
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            w.write(_Item);
            w.write(_Warehouse);
            w.write(_Location);
            w.writeNum(_RowId);
            StreamingManager.writeDouble(_Qty, w);
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Any version other than 1 goes to VersionException.Exit before reading.
            if (SavedWithVersion != 1)
                Common.VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _Item = (string)Streaming.ReadKeyStr(r, typeof(InvItem));
            _Warehouse = (string)Streaming.ReadKeyStr(r, typeof(InvWarehouse));
            _Location = r.readString(_Location);
            _RowId = (int)r.readNum();
            _Qty = StreamingManager.readDouble(r);
        }
    }
}
