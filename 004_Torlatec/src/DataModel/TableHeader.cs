/*
 * Describes a user-defined table of a company: its row id, names and prompts, access and menu
 * settings, an optional master table name, and a bit-packed _Flags short whose bits 10 and 11 hold
 * the table type. The flags choose which base record class the table's rows use.
 * ClassIdForTableData gives the table id that TableField.SetMaster assigns to fields mastered by a
 * header. saveFields and loadFields stream the header for versions 3 to 6, and UserType builds and
 * caches the generated row type through the company.
 */
using System;
using Torlatec.Common;
using Torlatec.API.Service;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class TableHeader : TorlatecChildEntity
    {
        public int _MasterTableId;

        public const int CLASS_ID = 64;
        int _CompanyId;
        int _RowId;
        public byte _MenuPosition;
        public byte _AccessGroup;
        short _Flags;
        public string _Name;
        public string _Prompt;
        public string _PKprompt;
        public string _AutoNumber;
        public string _MasterTable;
        public int _UserDefinedId;
        public int _SharedFromCompanyId;

        internal Type _generatedType;

        public bool MasterIsSet()
        {
            return true;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            this._RowId = 0;
        }

        /// <summary>
        /// Rows of a table with a primary key use TableDataWithKey. Without a key, a Transaction
        /// table uses TableTrans and every other type uses TableData.
        /// </summary>
        public Type BaseTable
        {
            get
            {
                if (!_HasPrimaryKey)
                {
                    if (this._TableType != TableBaseType.Transaction)
                        return typeof(TableData);
                    else
                        return typeof(TableTrans);
                }
                return typeof(TableDataWithKey);
            }
        }

        public bool _Delete
        {
            get
            {
                return (_Flags & 1) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~1) | (value ? 1 : 0));
            }
        }
        public bool _Detail
        {
            get
            {
                return (_Flags & 2) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~2) | (value ? 2 : 0));
            }
        }
        public bool _Hide
        {
            get
            {
                return (_Flags & 4) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~4) | (value ? 4 : 0));
            }
        }
        public bool _ReadOnly
        {
            get
            {
                return (_Flags & 8) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~8) | (value ? 8 : 0));
            }
        }
        public bool _Attachment
        {
            get
            {
                return (_Flags & 16) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~16) | (value ? 16 : 0));
            }
        }
        public bool _EditLines
        {
            get
            {
                return (_Flags & 32) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~32) | (value ? 32 : 0));
            }
        }
        /// <summary>
        /// True only when key bit 64 is set and both table-type bits (1024 and 2048; with 64 they
        /// make 3136) are clear. Any non-zero table type therefore reads as having no primary key,
        /// even with the bit set.
        /// </summary>
        public bool _HasPrimaryKey
        {
            get
            {
                return (_Flags & 3136) == 64;
            }
            set
            {
                _Flags = (short)((_Flags & ~64) | (value ? 64 : 0));
            }
        }
        /// <summary>
        /// Uses the same pattern as _HasPrimaryKey: bit 128 counts only while the table-type bits
        /// are zero (mask 3200 = 128 + 3072).
        /// </summary>
        public bool _AutoKey
        {
            get
            {
                return (_Flags & 3200) == 128;
            }
            set
            {
                _Flags = (short)((_Flags & ~128) | (value ? 128 : 0));
            }
        }
        public bool _SQLIdent
        {
            get
            {
                return (_Flags & 256) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~256) | (value ? 256 : 0));
            }
        }
        public bool _MandatoryMaster
        {
            get
            {
                return (_Flags & 512) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~512) | (value ? 512 : 0));
            }
        }

        /// <summary>
        /// Two-bit type in bits 10 and 11. The setter masks the value to 0 to 3 before shifting, so
        /// type 1 is stored as 1024.
        /// </summary>
        public TableBaseType _TableType
        {
            get { return (TableBaseType)((_Flags >> 10) & 0x3); }
            set { _Flags = (short)((_Flags & ~3072) | (((Byte)value) & 3) << 10); }
        }
        /// <summary>
        /// Headers compare by row id once either side has one. Two headers that both have row id 0
        /// are equal only if they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            TableHeader other = obj as TableHeader;
            if (other != null && (other._RowId != 0 || this._RowId != 0))
                return _RowId == other._RowId;
            return this == other;
        }
        public override int GetHashCode()
        {
            return _RowId;
        }

        public Type BaseEntityType()
        {
            return typeof(TableHeader);
        }

        /// <summary>
        /// Picks the stream layout for a client: below 64 (the CLASS_ID value, used here as a
        /// threshold) gives 3, 64 to 69 gives 4, 70 to 76 gives 5, and 77 or above gives 6.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
            {
                if (ClientAPIVersion < 70)
                {
                    if (ClientAPIVersion < CLASS_ID)
                        return 3;
                    else
                        return 4;
                }
                else
                    return 5;
            }
            else
                return 6;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        /// <summary>
        /// Example: row 12 gives 12 + 65536 = 65548. TableField.SetMaster uses this value as the
        /// table id of a header's fields.
        /// </summary>
        public int ClassIdForTableData()
        {
            return RowId + 65536;
        }
        /// <summary>
        /// Clears the delete flag before writing, so it is never part of the stored flags. Version
        /// 4 adds the full flags and the auto-number, version 6 adds the shared-from company, and
        /// version 5 adds the master table name, where older versions write a zero byte instead.
        /// Name, prompt, access group, menu position, user-defined id and key prompt follow in
        /// every version.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            _Delete = false;
            w.writeNum(this._RowId);
            if (SaveVersion >= 4)
            {
                w.writeNum(_Flags);
                w.write(_AutoNumber);
                if (SaveVersion >= 6)
                    w.writeNum(_SharedFromCompanyId);
            }
            else
                w.write((byte)_Flags);
            if (SaveVersion >= 5)
                w.write(this._MasterTable);
            else
                w.writeByte0();
            w.write(this._Name);
            w.write(this._Prompt);
            w.write(_AccessGroup);
            w.write(_MenuPosition);
            Streaming.writeNum(_UserDefinedId, w);
            w.write(this._PKprompt);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 3 || SavedWithVersion > 6)
                VersionException.Exit(this, SavedWithVersion);

            this._CompanyId = r.CompanyId;
            this._RowId = (Int32)r.readNum();
            // defaultv is this same instance, so its current texts are passed to each readString
            // call below.
            var defaultv = this;
            if (SavedWithVersion >= 4)
            {
                this._Flags = (Int16)r.readNum();
                this._Delete = false;
                this._AutoNumber = Streaming.ReadKeyStr(r, typeof(NumberSerie));
                if (SavedWithVersion >= 6)
                    this._SharedFromCompanyId = (Int32)r.readNum();
            }
            else
                this._Flags = r.readByte();
            if (SavedWithVersion >= 5)
                this._MasterTable = Streaming.readString(r, defaultv._MasterTable, 30);
            else
                r.readNum();
            this._Name = Streaming.readString(r, defaultv._Name, 20);
            this._Prompt = Streaming.readString(r, defaultv._Prompt, 50);
            // An access group above 3 is ignored, and the previous value is kept.
            var access = r.readByte();
            if (access <= 3)
                this._AccessGroup = access;
            this._MenuPosition = r.readByte();
            this._UserDefinedId = Streaming.readNum32Null(r);
            this._PKprompt = Streaming.readString(r, defaultv._PKprompt, 30);
        }

        /// <summary>
        /// Resolves the master name inside the Torlatec.DataModel namespace. Returns null when there
        /// is no master, the name does not resolve, or the lookup throws.
        /// </summary>
        public Type GetMasterType()
        {
            try
            {
                if (_MasterTable != null)
                    return Type.GetType("Torlatec.DataModel." + _MasterTable);
                return null;
            }
            catch {
                return null;
            }
        }

        public int CompanyId
        {
            get { return _CompanyId; }
            set { if (_CompanyId == 0) _CompanyId = value; }
        }
        public int RowId
        {
            get { return _RowId; }
            set { _RowId = value; }
        }

        // helper function
        public System.Type UserType
        {
            // The generated type is cached after the first successful build. When the company is
            // not found, null is returned and nothing is cached, so a later call tries again.
            get
            {
                if (_generatedType != null)
                    return _generatedType;
                var c = Company.Get(_CompanyId);
                if (c != null)
                    return _generatedType = Torlatec.ClientTools.DataModel.Global.GetUserTable(c, this);
                return null;
            }
        }

    }
}
