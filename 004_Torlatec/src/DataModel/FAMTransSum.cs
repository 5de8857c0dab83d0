/*
 * Holds one fixed-asset sum row and streams it as version 1. saveFields writes the asset, the post
 * type as a byte, the primo and the amount, and loadFields reads them back in the same order.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Fixed asset balance per asset and posting type: the opening balance and the movements,
    /// both in cents.
    /// </summary>
    public class FAMTransSum : TorlatecBaseEntity
    {
        public const int CLASSID = 266;

        protected internal int _CompanyId;
        public string _Asset;
        public FAMTransCodes _AssetPostType;
        public long _Primo;
        public long _Amount;

        /// <summary>
        /// The company id can be set only once: a set is ignored while the value is already
        /// nonzero.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(FAMTransSum); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_Asset);
            w.write((byte)_AssetPostType);
            w.writeNum(_Primo);
            w.writeNum(_Amount);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is known; any other version goes to VersionException.Exit before a
            // field is read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            // The company id is not in the stream; it is taken from the reader.
            _CompanyId = r.CompanyId;
            _Asset = r.readString();
            _AssetPostType = (FAMTransCodes)r.readByte();
            _Primo = r.readNum();
            _Amount = r.readNum();
        }
    }
}
