/*
 * Holds a reference made of an item key and an InvSerieBatch row id, streamed in a single format,
 * version 1. saveFields writes the item and then the row id, and loadFields reads them back in
 * that order, rejecting any other version.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
namespace Torlatec.DataModel
{
    public class InvSerieBatchOpen : TorlatecChildEntity
    {
        int _CompanyId;
        public int CompanyId { get => _CompanyId; set { if (_CompanyId == 0) _CompanyId = value; } }
        public bool MasterIsSet() { return Streaming.HasValue(_Item); }
        public System.Type GetMaster() { return typeof(InvItem); }
        /// <summary>
        /// Takes the item key from an InvItem or InvSerieBatch master and resets the row id to 0
        /// rather than copying the batch's RowId. Other master types only set the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            InvItem invSer = MasterEntity as InvItem;
            if (invSer != null)
            {
                _Item = invSer._Item;
                _InvSerieBatchRowId = 0;
                return;
            }
            else
            {
                var serie = MasterEntity as InvSerieBatch;
                if (serie != null)
                {
                    _Item = serie._Item;
                    _InvSerieBatchRowId = 0;
                    return;
                }
            }
        }
        public int _InvSerieBatchRowId;
        public string _Item;
        /// <summary>
        /// Equal when the other has an item key and both item and row id match. Otherwise only the
        /// same instance is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            InvSerieBatchOpen o = obj as InvSerieBatchOpen;
            if (o != null && Streaming.HasValue(o._Item))
                return ((_InvSerieBatchRowId == o._InvSerieBatchRowId) && (_Item == o._Item));
            else
                return (object)this == o;
        }
        /// <summary>
        /// Product of the item and row id hashes, matching the fields Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return Util.GetHashCode(_Item) * Util.GetHashCode(_InvSerieBatchRowId);
        }
        public System.Type BaseEntityType() { return typeof(InvSerieBatchOpen); }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 149; }
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Item, w);
            w.writeNum(_InvSerieBatchRowId);
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                Common.VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _Item = (string)Streaming.ReadKeyStr(r, typeof(InvItem));
            _InvSerieBatchRowId = (int)r.readNum();
        }
    }
}
