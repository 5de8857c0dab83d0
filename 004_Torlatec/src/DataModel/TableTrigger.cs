/*
 * Stores a script trigger on a table, keyed by table id and a one-byte _RowNo. That byte serves
 * both as RowId and, through _Trigger, as the TriggerType. SetMaster resolves the table id from
 * the master entity, and two bits of _Flags mark disabled and C# scripts. The stream holds table
 * id, row number, flags and script in version 1 only. expr and LastType are not streamed.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.API.Plugin;

namespace Torlatec.DataModel
{
    public class TableTrigger : TorlatecChildEntity, TorlatecStreamableEntity, IRowId
    {
        public TorlatecCompileResult expr;
        public Type LastType;

        int _CompanyId;
        int _TableId;
        byte _RowNo;
        byte _Flags;

        public string _Script;

        /// <summary>
        /// Values are truncated to a byte, so setting 300 stores 44 (300 - 256).
        /// </summary>
        public int RowId
        {
            get { return _RowNo; }
            set { _RowNo = (byte)value; }
        }
        public bool MasterIsSet() { return _TableId != 0; }

        public Type GetMaster()
        {
            return typeof(TableData);
        }
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            _TableId = MasterEntity.ClassId();
            // Unlike the else-if chains elsewhere, these checks run one after another. A failed
            // cast falls through, but the table id still equals the one value just tested, so no
            // later branch matches.
            if (_TableId == 61)
            {
                var tbl = MasterEntity as TableData;
                if (tbl != null)
                {
                    _TableId = tbl.UserFieldTableId();
                    return;
                }
            }
            if (_TableId == TableTrans.CLASS_ID)
            {
                var tbl = MasterEntity as TableTrans;
                if (tbl != null)
                {
                    _TableId = tbl.UserFieldTableId();
                    return;
                }
            }
            if (_TableId == 64)
            {
                var tbl = MasterEntity as TableHeader;
                if (tbl != null)
                {
                    _TableId = tbl.ClassIdForTableData();
                    return;
                }
            }
        }

        public bool _Disable
        {
            get { return (_Flags & 1) != 0; }
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        public bool _IsCSharp
        {
            get { return (_Flags & 2) != 0; }
            set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); }
        }

        /// <summary>
        /// Key equality applies only when the other side has a nonzero table id and _RowNo. A
        /// trigger type stored as 0 falls back to base equality.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as TableTrigger;
            if (other != null && other._TableId != 0 && other._RowNo != 0)
                return (_TableId == other._TableId && _RowNo == other._RowNo);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // For example, table 7 and row number 3 give 28. A table id of 0 always hashes to 0.
            return (_TableId * (_RowNo + 1));
        }

        public Type BaseEntityType()
        {
            return typeof(TableTrigger);
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 272;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The row number is written as one byte and read back with readByte in the same
            // position.
            w.writeNum(_TableId);
            w.writeByte(_RowNo);
            w.write(_Flags);
            w.write(_Script);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layout 1 is accepted.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            
            _CompanyId = r.CompanyId;
            _TableId = (int)r.readNum();
            _RowNo = (byte)r.readByte();
            _Flags = r.readByte();
            // The script read is passed the current value and int.MaxValue.
            _Script = r.readStringClientOrg(_Script, int.MaxValue);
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

        /// <summary>
        /// This shares _RowNo with RowId, so setting either one changes both.
        /// </summary>
        public TriggerType _Trigger
        {
            get
            {
                return (TriggerType)_RowNo;
            }
            set
            {
                _RowNo = (byte)value;
            }
        }
    }
}
