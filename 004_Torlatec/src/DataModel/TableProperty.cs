/*
 * Defines a user-declared property on a table: its name, prompt, format, group, script, change
 * script and type code. SetMaster binds the property to a table id resolved from the master and
 * resets _RowId to 0. Four bits of _Flags hold the boolean options. Version 2, used for client API
 * 49 and above, adds _OnPropertyChange to the stream. expr, LastType, LastValue and HasException
 * are never written or read by saveFields or loadFields. ScriptType turns the stored type code
 * into a script value category.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.API.Plugin;
using Torlatec.Script;
using ValueType = Torlatec.Script.ValueType;

namespace Torlatec.DataModel
{
    public class TableProperty : TorlatecChildEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Runtime-only fields, excluded from the streamed layout.
        /// </summary>
        public TorlatecCompileResult expr;
        internal Type LastType;
        internal Object LastValue;
        public bool HasException;
        int _CompanyId;
        int _TableId;
        int _RowId;
        byte _Flags;
        public CustomTypeCode _PropertyType;
        public string _Name;
        public string _Prompt;
        public string _Format;
        public string _GroupName;
        public string _Script;
        public string _OnPropertyChange;

        public bool MasterIsSet() { return _TableId != 0; }

        public Type GetMaster()
        {
            return typeof(TableData);
        }
        /// <summary>
        /// _RowId is cleared on every call, so rebinding a property drops its row number.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            _TableId = MasterEntity.ClassId();
            _RowId = 0;
            // TableData and TableTrans masters contribute their user-field table id, and a
            // TableHeader contributes its data class id. If a type cast fails, the master's class
            // id stays as the table id.
            if (_TableId == 61)
            {
                var tbl = MasterEntity as TableData;
                if (tbl != null)
                {
                     _TableId = tbl.UserFieldTableId();
                    return;
                }
            }
            else if (_TableId == TableTrans.CLASS_ID)
            {
                var tblTrans = MasterEntity as TableTrans;
                if(tblTrans != null)
                {
                    _TableId = tblTrans.UserFieldTableId();
                    return;
                }
            }
            else if (_TableId == 64)
            {
                var tblTrans = MasterEntity as TableHeader;
                if(tblTrans != null) 
                {
                    _TableId = tblTrans.ClassIdForTableData();
                }
            }
        }

        /// <summary>
        /// These flags use bits 4, 8, 16 and 32, each set or cleared without touching the other
        /// bits.
        /// </summary>
        public bool _Hide 
        { 
            get { return (_Flags & 4) != 0; }
            set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0 )); }
        }

        public bool _OnlyRunOnPropertyChange
        {
            get { return (_Flags & 8) != 0; }
            set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); }
        }

        public bool _IsCSharp
        {
            get { return (_Flags & 16) != 0; }
            set { _Flags = (byte)((_Flags & ~16) | (value ? 16 : 0)); }
        }

        public bool _Trigger
        {
            get { return (_Flags & 32) != 0; }
            set { _Flags = (byte)((_Flags & ~32) | (value ? 32 : 0)); }
        }

        /// <summary>
        /// Key equality applies only when the other side has both a nonzero table id and a nonzero
        /// row id. Otherwise base equality decides.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as TableProperty;
            if (other != null && other._TableId != 0 && other._RowId != 0)
                return (_TableId == other._TableId && _RowId == other._RowId);
            return base.Equals(obj);
        }

        /// <summary>
        /// The +1 keeps row 0 from zeroing the hash. For example, table 5 and row 2 give 15, and
        /// table 5 and row 0 give 5. Table id 0 always hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (_TableId * (_RowId + 1));
        }

        public Type BaseEntityType()
        {
            return typeof(TableProperty);
        }

        public int Version(int ClientAPIVersion)
        {
            // API 48 gets version 1, without _OnPropertyChange. API 49 and above get version 2.
            if (ClientAPIVersion < 49)
                return 1;
            return 2;
        }
        public int ClassId()
        {
            return 151;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_TableId);
            w.writeNum(_RowId);
            w.write(_Flags);
            // Spaces in the name are stored as underscores, so "Unit price" is written as
            // "Unit_price". A null name is written through writeByte0 instead.
            if (_Name != null)
                w.writeNotNullStr(_Name.Replace(' ', '_'));
            else
                w.writeByte0();
            w.writeString(_Prompt);
            w.writeString(_Format);
            w.writeString(_GroupName);
            w.writeString(_Script);
            if (SaveVersion >= 2) w.writeString(_OnPropertyChange);
            // The type code is written last, as a single byte; loadFields reads it back at the
            // same position.
            w.write((byte)_PropertyType);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layouts 1 and 2 are accepted.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            
            _CompanyId = r.CompanyId;
            _TableId = (int)r.readNum();
            _RowId = (int)r.readNum();
            _Flags = r.readByte();
            // The strings are read in the same order saveFields writes them, and each read is
            // passed the field's current value.
            _Name = r.readStringClientOrg(_Name, 20);
            _Prompt = r.readStringClientOrg(_Prompt, 50);
            _Format = r.readStringClientOrg(_Format, 20);
            _GroupName = r.readStringClientOrg(_GroupName, 30);
            _Script = r.readStringClientOrg(_Script, 2000);
            // Version 1 data leaves _OnPropertyChange at its current value.
            if (SavedWithVersion >= 2)
                _OnPropertyChange = r.readStringClientOrg(_OnPropertyChange, 200);
            _PropertyType = (CustomTypeCode)r.readByte();
        }

        internal byte fieldtype { get { return (byte)_PropertyType; } }

        /// <summary>
        /// Codes 5 and 6 map to PropertyOfEntity, 1 and 9 to DateTime, and 4, 7 and 8 to Number.
        /// Every other code, for example 0, 2 or 3, maps to String.
        /// </summary>
        public ValueType ScriptType
        {
            get
            {
                switch ((byte)_PropertyType)
                {
                    case 5:
                    case 6:
                        return ValueType.PropertyOfEntity;
                    case 1:
                    case 9:
                        return ValueType.DateTime;
                    case 4:
                    case 7:
                    case 8:
                        return ValueType.Number;
                }
                return ValueType.String;
            }
        }

        /// <summary>
        /// Write-once: ignored once a nonzero company is set.
        /// </summary>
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
        public int TableId
        {
            get
            {
                return _TableId;
            }
            set
            {
                _TableId = value;
            }
        }
        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                _RowId = value;
            }
        }
    }
}
