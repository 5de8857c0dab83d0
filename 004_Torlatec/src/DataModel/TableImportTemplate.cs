/*
 * Holds a named import template for a table, optionally owned by one user. It is stored as a byte
 * blob together with a flags byte, and it is identified by user id, table id and name.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class TableImportTemplate : TorlatecChildEntity
    {
        private int _CompanyId;
        private int _Uid;
        public int _TableId;
        public string _Name;
        public byte[] _Template;
        private byte _Flags;

        public bool MasterIsSet()
        {
            return _TableId != 0;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // The table id is the master's class id, and the user id is set only when the master
            // is a User.
            _TableId = ((TorlatecStreamableEntity)MasterEntity).ClassId();
            _CompanyId = MasterEntity.CompanyId;
            var user = MasterEntity as User;
            if (user != null)
                _Uid = user.Uid;
        }

        public override bool Equals(object obj)
        {
            var inst = obj as TableImportTemplate;
            // When the other template has a name, equality compares user, table and name;
            // otherwise the comparison falls back to ==.
            if (inst != null && inst._Name != null)
                return _Uid == inst._Uid && _TableId == inst._TableId && _Name == inst._Name;
            return this == inst;
        }

        public override int GetHashCode()
        {
            // Adding 1 keeps a zero user or table id from zeroing the hash. For example, user 0
            // and table 5 give 1 × 6 × the name's hash.
            return (_Uid + 1) * (_TableId + 1) * Util.GetHashCode(_Name);
        }

        public Type BaseEntityType()
        {
            return typeof(TableImportTemplate);
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 395;
        }

        /// <summary>
        /// loadFields reads the fields back in the same order: user, table, name, flags, template.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_Uid);
            w.writeNum(_TableId);
            w.write(_Name);
            w.writeByte(_Flags);
            w.writeBytes(_Template);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _Uid = (int)r.readNum();
            _TableId = (int)r.readNum();
            string tmp = r.readString(_Name);
            if (tmp != null)
                _Name = string.IsInterned(tmp) ?? tmp;
            _Flags = r.readByte();
            _Template = r.readBytes();
        }

        /// <summary>
        /// Unlike Uid, which assigns only while it is zero, CompanyId always assigns.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }
        public int Uid { get { return _Uid; } set { if (_Uid == 0) _Uid = value; } }
    }
}
