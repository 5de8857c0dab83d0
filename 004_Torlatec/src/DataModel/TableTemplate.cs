/*
 * Holds a named template blob for a table, keyed by table id and name, with one flag bit that
 * marks the default template. Version 2 adds a flags byte to the stream.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class TableTemplate : TorlatecChildEntity
    {
        private int _CompanyId;
        /// <summary>
        /// Table id and name together form the key, which matches what Equals compares.
        /// </summary>
        [Key]
        public int _TableId;
        [Key]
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
            _TableId = ((TorlatecStreamableEntity)MasterEntity).ClassId();
            _CompanyId = MasterEntity.CompanyId;
        }

        /// <summary>
        /// Only bit 0x01 of _Flags is read or changed; the other bits are kept.
        /// </summary>
        public bool _Default { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & ~0x01) | (value ? 0x01 : 0)); } }
        public override bool Equals(object obj)
        {
            var inst = obj as TableTemplate;
            if (inst != null && inst._Name != null)
                return _TableId == inst._TableId && _Name == inst._Name;
            return this == inst;
        }

        public override int GetHashCode()
        {
            // Adding 1 keeps table id 0 from giving a zero hash for every name.
            return (_TableId+1) * Util.GetHashCode(_Name);
        }

        public Type BaseEntityType()
        {
            return typeof(TableTemplate);
        }

        public int Version(int ClientAPIVersion)
        {
            // Clients below API 70 get version 1, which carries no flags byte.
            if (ClientAPIVersion < 70)
                return 1;
            return 2;
        }

        public int ClassId()
        {
            return 146;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_TableId);
            w.write(_Name);
            w.writeBytes(_Template);
            if (SaveVersion >= 2)
                w.writeByte(_Flags);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _TableId = (int)r.readNum();
            string tmp = r.readString(_Name);
            if (tmp != null)
                _Name = string.IsInterned(tmp) ?? tmp;
            _Template = r.readBytes();
            // Reading version 1 data leaves _Flags as it was.
            if (SavedWithVersion >= 2)
                _Flags = r.readByte();
        }

        /// <summary>
        /// The setter assigns only while the company id is zero.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
