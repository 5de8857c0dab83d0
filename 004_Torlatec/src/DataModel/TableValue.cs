/*
 * Stores a per-table setting for one named property: a value string plus six display and edit flag
 * bits. SetMaster binds the setting to a table id resolved from the master, and equality and
 * hashing combine that table id with the property name. The stream holds table id, property, flags
 * and value in version 1. prop is never written or read by saveFields or loadFields.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using System.Reflection;

namespace Torlatec.DataModel
{
    public class TableValue : TorlatecChildEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        protected int _TableId;
        public string _Property;
        public string _Value;
        byte _Flags;

        /// <summary>
        /// Not part of the streamed layout.
        /// </summary>
        public PropertyInfo prop;

        public bool MasterIsSet() { return _TableId != 0; }

        public Type GetMaster()
        {
            return typeof(TableData);
        }
        /// <summary>
        /// Unlike sibling classes, _TableId is not preset to the master's class id. A failed cast
        /// for classes 61, 400 or 64 leaves the previous table id unchanged.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var classId = MasterEntity.ClassId();
            if (classId == 61)
            {
                var tbl = MasterEntity as TableData;
                if (tbl != null)
                {
                    _TableId = tbl.UserFieldTableId();
                    return;
                }
            }
            else if (classId == TableTrans.CLASS_ID)
            {
                var tblTrans = MasterEntity as TableTrans;
                if (tblTrans != null)
                {
                    _TableId = tblTrans.UserFieldTableId();
                    return;
                }
            }
            else if (classId == 64)
            {
                var tblTrans = MasterEntity as TableHeader;
                if (tblTrans != null)
                {
                    _TableId = tblTrans.ClassIdForTableData();
                    return;
                }
            }
            else if (classId != 1)
                _TableId = classId;
        }

        /// <summary>
        /// The flags occupy bits 1 through 32, each set or cleared without touching the others.
        /// </summary>
        public bool _Mandatory
        {
            get { return (_Flags & 1) != 0; }
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        public bool _Hide
        {
            get { return (_Flags & 2) != 0; }
            set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); }
        }

        public bool _MultiLine
        {
            get { return (_Flags & 4) != 0; }
            set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0)); }
        }

        public bool _ShowInDropdown
        {
            get { return (_Flags & 8) != 0; }
            set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); }
        }

        public bool _BlockedOnEdit
        {
            get { return (_Flags & 16) != 0; }
            set { _Flags = (byte)((_Flags & ~16) | (value ? 16 : 0)); }
        }

        public bool _RemoveCheckmarkInHeader
        {
            get { return (_Flags & 32) != 0; }
            set { _Flags = (byte)((_Flags & ~32) | (value ? 32 : 0)); }
        }

        /// <summary>
        /// When the other side has a nonzero table id, equality means the same table and a
        /// case-sensitive match on the property name. Otherwise base equality decides.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as TableValue;
            if (other != null && other._TableId != 0)
                return (_TableId == other._TableId && _Property == other._Property);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // A table id of 0 makes the hash 0 whatever the property name.
            return (_TableId * Util.GetHashCode(_Property));
        }

        public Type BaseEntityType()
        {
            return typeof(TableValue);
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 157;
        }

        /// <summary>
        /// The field order must match loadFields, which reads positionally.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_TableId);
            w.writeString(_Property);
            w.write(_Flags);
            w.writeString(_Value);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layout 1 is accepted.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            
            _CompanyId = r.CompanyId;
            _TableId = (int)r.readNum();
            _Property = r.readString(50);
            _Flags = r.readByte();
            _Value = r.readString(50);
        }

     
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
        /// <summary>
        /// Read-only here; only SetMaster and loadFields assign it.
        /// </summary>
        public int TableId
        {
            get
            {
                return _TableId;
            }
        }
    }
}
